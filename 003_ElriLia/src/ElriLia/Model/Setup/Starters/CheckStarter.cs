/*
 * Checks the installed application versions, keeps the errors in CheckVerErrors and shows them to
 * the user. Start returns 0 when any error other than AppVerDbLostError was found and 1 otherwise.
 * ReportCheckResult shows those other errors one per line, or a fixed three-line message when only
 * lost-database errors exist.
 */
using MileRex.Model.Shared.Enums;
using MileRex.Model.Shared.UIInteraction;
using MileRex.Model.Shared;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using MileRex.CheckVersion.ErrorResults;
using ElriLia.Model.Shared.Setup.Starters;
using MileRex.Model.Shared.LogJournals;
using MileRex.Model.Shared.Localization;

namespace ElriLia.Model.Setup.Starters;

public class CheckStarter : StarterBase
{
    public IEnumerable<ICheckVerError> CheckVerErrors { get; private set; }


    public override Task<int> Start()
    {
        InitStart();

        var jrnl = new EmptyJournalWrapper();

        jrnl.TaskDycTitle = MileRex.Model.Shared.Localization.Msg.Check;
        jrnl.CurTask.TaskType = TaskType.VerCheck;
        jrnl.TaskDycTitle = MileRex.Model.Shared.Localization.Msg.Check;

        Progress.ChangeMainStatus(SetupStepEnum.VerChecking);

        Progress.Timer.ChangeTimeLimit(500);

        // Found errors go to ReportCheckResult, which shows the collected errors.
        UIInteractionClass customUIInteraction = new UIInteractionClass(UI);

        MileRex.Progress.CancelByUser();

        // CheckVerErrors is kept in a property so callers can read the errors after Start returns.
        CheckVerErrors = CheckAppVersions(customUIInteraction, jrnl.CurTask);
        if (CheckVerErrors.Any())
            ReportCheckResult(customUIInteraction);
        Progress.EndAction();

        // For example a single AppVerDbLostError gives 1, while that error plus any other kind
        // gives 0.
        return Task.FromResult(CheckVerErrors.Any(m => !(m is AppVerDbLostError)) ? 0 : 1);
    }

    private void ReportCheckResult(UIInteractionClass m)
    {
        // When errors remain after the filter they are joined with newlines; when every error was
        // AppVerDbLostError, the else branch shows the fixed message instead.
        var errors = CheckVerErrors.Where(m => !(m is AppVerDbLostError));
        if (errors.Any())
        {
            UIAction(m, null, string.Join("\n", errors.Select(m => m.DisplayMessage).ToArray()));
        }
        else
        {
            UIAction(m, null, Msg.CheckVerComplete + Environment.NewLine + Msg.DataBasesFileVerLost + Environment.NewLine + Msg.CheckVerImpossible);
        }
    }
}
