/*
 * Runs the base auto-renew start, then decides whether a forced update check follows. The check
 * runs when the renew option is Force, or when DaysAfterUpdateCheck days have passed since the
 * last recorded update, and its result then replaces the base result.
 */
using System;
using System.Threading.Tasks;
using MileRex.Model.Shared.Ini;
using ElriLia.Model.Shared.Enums;
using ElriLia.Model.Shared.Setup.Starters;
using System.Runtime.Versioning;

namespace ElriLia.Model.Setup.Starters;

public abstract partial class AutoRenewStarterWithCheckBase : AutoRenewStarterBase
{
    private readonly double _daysAfterUpdateCheck;

    public AutoRenewStarterWithCheckBase()
    {
        string programId = ProgramId;
        SetupIni setupIni = SetupIni.Load(programId);
        _daysAfterUpdateCheck = DaysAfterUpdateCheck;
    }

    public override async Task<int> Start()
    {
        int result = await base.Start();
        DateTime lastUpdateDateTime = _setupIni.LastUpdateDateTime;
        double daysAfterUpdateCheck = _daysAfterUpdateCheck;
        TimeSpan timeAfterUpdateCheck = TimeSpan.FromDays(daysAfterUpdateCheck);
        // Suppose the last update was 10 days ago and the interval is 7 days: that moment plus 7
        // days lies 3 days in the past, so the check is due.
        bool needForceUpdateCheck = lastUpdateDateTime + timeAfterUpdateCheck <= DateTime.Now;

        if (RenewOptions == RenewOptionsEnum.Force || needForceUpdateCheck)
        {
            return await ForceUpdateCheck();
        }

        return result;
    }
}
