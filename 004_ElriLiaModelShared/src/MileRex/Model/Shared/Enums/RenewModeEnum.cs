namespace MileRex.Model.Shared.Enums
{
    /// <summary>
    /// Where a program's updates come from: its FTP distribution on the Internet or a local folder.
    /// </summary>
    public enum RenewModeEnum
    {
        Internet,
        Local
    }
}
