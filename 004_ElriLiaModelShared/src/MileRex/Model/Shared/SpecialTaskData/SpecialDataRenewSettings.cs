using MileRex.Model.Shared.Ini;
using MileRex.Model.Shared.Ini.AutoRenew;

namespace MileRex.Model.Shared.SpecialTaskData;

/// <summary>
/// What the auto-renew settings page edits: the program's auto-renew settings and its InstCfg.ini.
/// </summary>
public class SpecialDataRenewSettings
{
    public SpecialDataRenewSettings(AutoRenewIniRegistry autoRenewIni, InstCfgIni instCfgIni)
    {
        AutoRenewIni = autoRenewIni;
        InstCfgIni = instCfgIni;
    }

    public AutoRenewIniRegistry AutoRenewIni { get; }

    public InstCfgIni InstCfgIni { get; }
}
