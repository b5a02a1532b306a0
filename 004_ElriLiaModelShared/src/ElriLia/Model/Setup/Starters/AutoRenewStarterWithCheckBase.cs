using MileRex.Exceptions.Models.Shared;
using MileRex.Model.Shared;
using MileRex.Model.Shared.ApiInvoke;
using MileRex.Model.Shared.Ftp;
using MileRex.Model.Shared.Ini;
using MileRex.Model.Shared.NLog;
using MileRex.Model.Shared.Starters;
using ElriLia.Code.Model.Shared.ProgramInfo.FileItems;
using ElriLia.Code.Model.Shared.Setup.FilesBags;
using ElriLia.Model.Setup.Starters.Models;
using ElriLia.Model.Shared;
using ElriLia.Model.Shared.Enums;
using ElriLia.Model.Shared.ProgramInfo.FileItems;
using ElriLia.Model.Shared.Requests;
using ElriLia.Model.Shared.Setup;
using ElriLia.Model.Shared.Setup.FilesBags;
using ElriLia.Model.Shared.Setup.Starters;
using Pages.Ini;
using System.IO.Compression;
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

    /// <summary>
    /// Runs the base start first, then forces an update check when the options demand it or when
    /// the configured number of days since the last update has passed.
    /// </summary>
    public override async Task<int> Start()
    {
        int result = await base.Start();
        DateTime lastUpdateDateTime = _setupIni.LastUpdateDateTime;
        double daysAfterUpdateCheck = _daysAfterUpdateCheck;
        TimeSpan timeAfterUpdateCheck = TimeSpan.FromDays(daysAfterUpdateCheck);
        // Equality counts as due: with 7 days and a last update at day 1 noon, the check becomes
        // due at day 8 noon.
        bool needForceUpdateCheck = lastUpdateDateTime + timeAfterUpdateCheck <= DateTime.Now;

        if (RenewOptions == RenewOptionsEnum.Force || needForceUpdateCheck)
        {
            // The forced check's result replaces the base result.
            return await ForceUpdateCheck();
        }

        return result;
    }
}
