using MileRex.Core.Routine;
using MileRex.Exceptions.Models.Shared;
using MileRex.Model.Shared;
using MileRex.Model.Shared.ApiInvoke;
using MileRex.Model.Shared.CommonEntries;
using MileRex.Model.Shared.Ftp;
using MileRex.Model.Shared.Ini;
using MileRex.Model.Shared.Ini.AutoRenew;
using MileRex.Model.Shared.NLog;
using MileRex.Model.Shared.Starters;
using MileRex.Model.Shared.UIInteraction;
using ElriLia.Model.Shared.Enums;
using ElriLia.Model.Shared.Requests;
using ElriLia.Model.Shared.Setup.FilesBags;
using NLog;
using System.Runtime.Versioning;

namespace ElriLia.Model.Shared.Setup.Starters;

public abstract class DeleteStarterBase : StarterBase
{
    /// <summary>
    /// Only schedules the delete: ApplyDelete runs on an unawaited inner task, so Start returns 0
    /// before deletion finishes and its outcome is discarded.
    /// </summary>
    public override async Task<int> Start()
    {
        await Task.Run(() =>
        {
            var actionInteraction = CreateUIInteraction();
            _ = Task.Run(async () =>
              {
                  _ = await Setup.Controller.ApplyDelete(actionInteraction);
              });
        });
        int result = 0;
        return result;
    }
}
