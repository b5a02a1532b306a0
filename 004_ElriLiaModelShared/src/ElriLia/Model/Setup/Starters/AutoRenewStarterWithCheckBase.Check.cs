using System.Threading.Tasks;
using MileRex.Model.Shared;
using MileRex.Model.Shared.Ini.AutoRenew;
using MileRex.Model.Shared.Localization;

namespace ElriLia.Model.Setup.Starters;

public abstract partial class AutoRenewStarterWithCheckBase
{
    /// <summary>The auto-renew settings' days from the last update to the next check.</summary>
    protected double DaysAfterUpdateCheck => new AutoRenewIniRegistry(_programPath).DaysAfterUpdateCheck;

    /// <summary>
    /// Runs the starter's check and renewal (its ExecuteSetup) as the progress view shows it; 0 when
    /// the renewal ended well.
    /// </summary>
    protected Task<int> ForceUpdateCheck() => Task.Run(() =>
    {
        Run(SetupTaskEnum.Check, Msg.Check);
        if (NeedShowFileReport)
            UIAction(UI, null, Msg.CheckVerComplete);
        return IsSuccessfulAutoRenew ? 0 : 1;
    });
}
