namespace MileRex.ViewModels.Enums
{
    /// <summary>
    /// Tabs of the auto-renew settings page; the values are the tab indexes.
    /// </summary>
    public enum RenewSettingsTabIndexEnum
    {
        Internet = 0,
        Local = 1,
        Off = 2
    }
}
