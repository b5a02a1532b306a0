/*
 * Builds a distribution package. Start loads the program info on a background task, asks it
 * whether a build can happen, and either runs BuildDistr or reports the too-short error; it
 * returns 0 only when a build ran. BuildDistr drives a cmt builder in order through bag creation,
 * a duplicate-hash check, optional compression, the program info file, the lst file and the main
 * file, wrapping each phase in partial progress ranges. Flags that callers set before Start, such
 * as IsSkipCompress and IsOmitWarnAboutBackingSetupFile, decide which of these steps run.
 */
using MileRex.Model.Shared;
using System;
using System.Threading.Tasks;
using MileRex.Model.Setup.CMT;
using MileRex.Model.Shared.Enums;
using MileRex.Model.Setup.AutoRenew.FileLoader;
using MileRex.Model.Setup.Helpers;
using MileRex.Model.Shared.InstallationData;
using ElriLia.Model.Shared.Setup.Starters;
using MileRex.Model.Shared.UIInteraction;
using MileRex.Lst;
using MileRex.Model.Setup.Setup;
using MileRex.Model.Shared.LogJournals;
using MileRex.Model.Shared.Localization;

namespace ElriLia.Model.Setup.Starters;

public class BuildDistribStarter : StarterBase
{
    public override Task<int> Start()
    {
        InitStart();
        Progress.ChangeMainStatus(SetupStepEnum.DistribConstructing);
        MileRex.Progress.CancelByUser();
        var programInfo = BuildProgramInfo();
        // Reading Result blocks until the background program-info task has finished.
        var canBuildDistrib = programInfo.Result.CanBuildDistrib();
        // Conditions other than CanBuild and TooShort do nothing here and still give the return
        // value 1.
        switch (canBuildDistrib)
        {
            case BuildDistribCondition.CanBuild:
                Progress.ChangeStep(1, 2);
                Progress.StartPartialPerc(50);
                // The journal's current task, typed as a distribution build, becomes the log item
                // for the file loader and the archive step.
                var jrnl = new EmptyJournalWrapper();
                jrnl.TaskDycTitle = MileRex.Model.Shared.Localization.Msg.UpdgeDistrib;
                jrnl.CurTask.TaskType = TaskType.DistribBuild;
                jrnl.TaskDycTitle = MileRex.Model.Shared.Localization.Msg.UpdgeDistrib;
                BuildDistr(UIActionSilent, programInfo.Result.ProgrInstData.InstalableLstFile, jrnl.CurTask);
                Progress.EndPartialPerc();
                break;
            case BuildDistribCondition.TooShort:
                UIAction(Msg.BuildDistrTooShortErr);
                break;
        }
        // For example CanBuild gives 0, and TooShort gives 1 after its message.
        return Task.FromResult(canBuildDistrib == BuildDistribCondition.CanBuild ? 0 : 1);
    }

    private Task<SetupProgramInfo> BuildProgramInfo()
    {
        return Task.Run(() =>
        {
            var programInfo = DB.SetupProgrammInfoGetter.Value.GetProgramInfo(this.RepositoryDirect, this.RepositoryDirect, FirstPackageSettings.InternetAccessPossibility, true, buildFilesBag: true);
            // The progress step is 0 when the program is in the NoBuild state and 1 otherwise.
            Progress.ChangeStep(programInfo.ProgrSettings.ProgramInstallState == ProgramInstallState.NoBuild ? 0 : 1);
            return programInfo;
        });
    }

    private void BuildDistr(Action<UIInteractionCmd, MessageEventArgs> actionUIInteraction, InstallableLstFile lst, LogJournalItem logJournalItem)
    {
        // From here on, Progress reports on the starter's interaction, as the given callback does.
        Progress.UI = new UIInteractionClass(UI);

        var fileLoaderManager = new FileLoaderManager(actionUIInteraction, logJournalItem, Progress);

        var timerController = StandardFactory.CreateTimerController();
        var cmtBuilder = StandardFactory.CreateCmtBuilder(timerController, lst, fileLoaderManager);
        // Timer may be null, in which case no timer event is raised.
        Progress.Timer?.Elapsed((int)TimerEvents.CmtLoaded);

        Progress.StartPartialPerc(85);
        var cmtTimerController = StandardFactory.CreateTimerController();
        // The inner timer's events are numbered from one past CmtComplete.
        cmtTimerController.CreateInnerTimerController(Progress.Timer, (int)TimerEvents.CmtComplete + 1);
        cmtBuilder.CreateBag();
        // Whenever the duplicate-hash check reports a conflict, the starter's bag is rebuilt for
        // it first and then the builder's bag; the compress manager gets the same callback.
        new CheckingRepeatedHashs().CheckWithCallback(cmtBuilder.InitFilesBag, (conflict) =>
        {
            InitFilesBag(conflict);
            cmtBuilder.InitFilesBag();
        });
        Progress.EndPartialPerc();
        // The compression phase is skipped when IsSkipCompress is set, and its archive calls are
        // skipped when ArchiveProcesser is null.
        if (!IsSkipCompress)
        {
            Progress.StartPartialPerc(-Progress.PercStep);
            ArchiveProcesser?.InstantiateCompressManager(cmtTimerController, (conflict) =>
            {
                InitFilesBag(conflict);
                cmtBuilder.InitFilesBag();
            });
            Progress.StartPartialPerc(15);
            // The program info file begun here is ended after the branch, and
            // EndCreateProgramInfoFile runs whether or not compression ran.
            cmtBuilder.StartCreateProgramInfoFile();
            Progress.EndPartialPerc();
            cmtTimerController.InitChangeTimerController(true);
            if (!IsOmitWarnAboutBackingSetupFile)
                UI.ReportError(new MessageEventArgs(Msg.DistribConstructing) { MessageType = MessageType.Messaging });
            // The message is passed only when DistribFilesInArchive is set; otherwise null is
            // passed.
            ArchiveProcesser?.AddToCompressManager(DistribFilesInArchive ? Msg.DistribConstructing : null);
            Progress.Timer?.Elapsed((int)TimerEvents.CmtComplete);
            ArchiveProcesser?.ArchiveAll(actionUIInteraction, logJournalItem);
        }
        cmtBuilder.EndCreateProgramInfoFile();
        Progress.StartPartialPerc(-Progress.PercStep);
        cmtBuilder.CreateLstFile();
        Progress.EndPartialPerc();
        cmtBuilder.CreateMain();
        Progress.EndPartialPerc();

        // After all files are written, a cleared ContinueStep or an aborted builder throws
        // BreakException, so EndAction and the last EndPartialPerc do not run.
        if (!ContinueStep || cmtBuilder.IsAborted)
            throw new BreakException();
        Progress.EndAction();
        Progress.EndPartialPerc();
    }
}
