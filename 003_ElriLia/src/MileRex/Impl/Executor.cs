/*
 * Packs a setup task and its settings into one RenewServiceRequest and passes it, together with
 * the UI interaction, to RenewServiceClient.Run.
 */
using MileRex.Model.Shared;
using MileRex.Model.Shared.Enums;
using MileRex.Model.Shared.MMServices.RenewService;
using MileRex.Model.Shared.UIInteraction;

namespace MileRex.Impl
{
    /// <summary>
    /// Runs a setup task through the renew service instead of in this process.
    /// </summary>
    public class Executor
    {
        /// <summary>
        /// The nullable flags let a caller leave the auto-renew and access options unset rather
        /// than forcing true or false.
        /// </summary>
        public void ExecuteFromRalvenorRenewService(SetupTaskEnum task, string param1, string param2, bool? autoRenewCheckOn, bool? grantUserAccess,
            string startDirectory, string curInstallDirectory, UIInteractionClass ui, string mileRexPath, MainFileShortcutLevel shortcutLevel, string abortEventName)
        {
            // Every parameter except ui is copied onto the request property of the matching name;
            // ui is not part of the request and travels as the second argument instead.
            RenewServiceClient.Run(new RenewServiceRequest
            {
                Task = task,
                Param1 = param1,
                Param2 = param2,
                AutoRenewCheckOn = autoRenewCheckOn,
                GrantUserAccess = grantUserAccess,
                StartDirectory = startDirectory,
                CurInstallDirectory = curInstallDirectory,
                MileRexPath = mileRexPath,
                ShortcutLevel = shortcutLevel,
                AbortEventName = abortEventName
            }, ui);
        }
    }
}
