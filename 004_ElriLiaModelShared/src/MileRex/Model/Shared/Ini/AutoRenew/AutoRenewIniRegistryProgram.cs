namespace MileRex.Model.Shared.Ini.AutoRenew;

/// <summary>
/// The auto-renew settings of one installed program.
/// </summary>
public class AutoRenewIniRegistryProgram : AutoRenewIniRegistry
{
    public AutoRenewIniRegistryProgram(string programDirectory) : base(programDirectory)
    {
    }

    public bool IsRenewModeLocal => DownloadSource == SourceLocal;
}
