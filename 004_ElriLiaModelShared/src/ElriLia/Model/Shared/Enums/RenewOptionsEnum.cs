namespace ElriLia.Model.Shared.Enums
{
    /// <summary>
    /// What an auto renewal does: Full renews and then renews itself; OnlyRenew skips the self-renew,
    /// OnlyCheck skips the renewal; Force also runs the update check whenever it is due or not.
    /// </summary>
    public enum RenewOptionsEnum
    {
        Full,
        OnlyRenew,
        OnlyCheck,
        Force
    }
}
