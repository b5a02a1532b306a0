namespace MileRex.Model.Shared.Enums
{
    /// <summary>
    /// Where a setup task installs: a program folder, a workstation, or a copy of the distribution.
    /// </summary>
    public enum Destinations
    {
        Setup,
        Station,
        Copy
    }
}
