/*
 * Installs the program. Start resolves hash conflicts, updates the app version and runs
 * InstallTask under a journal task of type Process, and it returns 0 on every path. ExecuteSetup
 * checks for duplicates, takes the remote version and checks StarterFile. When setupTask carries
 * the HardwareSettings flag, it then reloads the distribution and filters its files before
 * MainInstallAction runs. Copy and Setup destinations then reset the install DB. The folder of a
 * reloaded distribution is cleared in a finally block. IsDistrCorrect is a separate check that
 * installs a distribution, loads its lst bag and verifies its files.
 */
using MileRex.Model.Setup.Setup;
using MileRex.Model.Setup.UpdDb;
using MileRex.Model.Shared.Enums;
using MileRex.Model.Shared.UIInteraction;
using MileRex.Model.Shared;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using ElriLia.Model.Shared.Setup.Starters;
using MileRex.Lst;
using MileRex.Model.Setup.Helpers;
using MileRex.Model.Shared.InstallationData;
using MileRex.Model.Shared.Setup.SetupFilters;
using MileRex.Model.Shared.LogJournals;
using MileRex.Model.Shared.Localization;

namespace ElriLia.Model.Setup.Starters;

public sealed class InstallStarter : InstallStarterBase
{
    /// <summary>
    /// For the Setup destination, keeps files whose PathOnly is empty and files whose name passes
    /// BaseNameFilter. For example a.dll in the root stays, and sub\x.dat stays only if the filter
    /// fits x.dat. Other destinations keep the list unchanged.
    /// </summary>
    private void InitFilesBag()
    {
        if (Destination == Destinations.Setup)
        {
            installFiles = installFiles.Where(m => m.PathOnly == "" ||
                SetupFilters.BaseNameFilter.IfFit(m.FileNameOnly)).ToList();
        }
    }

    public override Task<int> Start()
    {
        InitStart();

        // ExecuteSetup later opens its check-phase progress range with this value.
        ProgressBar.ProgrStep.CheckStep = 20;

        var jrnl = new EmptyJournalWrapper();

        jrnl.TaskDycTitle = MileRex.Model.Shared.Localization.Msg.Install;
        jrnl.CurTask.TaskType = TaskType.Process;
        jrnl.TaskDycTitle = MileRex.Model.Shared.Localization.Msg.Install;

        // Hash conflicts are resolved before the version update and the install that use the
        // files.
        CheckingRepeatedHashs.ResolveErrorAfterCheckStatic(HashCheckerProcesser);

        UpdatingAppVer(jrnl.CurTask);

        InstallTask(jrnl.CurTask);
        Progress.EndAction();
        return Task.FromResult(0);
    }

    protected override string ProgramLastVersion
    {
        get
        {
            // Read while the starter is built too, before InitStart has loaded the program info.
            return ProgramInfo?.DistribVersion;
        }
    }

    /// <summary>
    /// Asks on a background task; when UI is null, result is null, which does not equal Yes, so the
    /// answer is false.
    /// </summary>
    private Task<bool> ConfirmReinstall(string lastRemoteVersion)
    {
        return Task.Run(() =>
        {
            var result = UI?.Result(MileRex.Model.Shared.Localization.Msg.ConfirmReinstall(LastRemoteVer, lastRemoteVersion));
            return result == Results.Yes;
        });
    }

    /// <summary>
    /// After the reload, installFiles is replaced with the local file bag of a new
    /// InstallDistribStarter set up with false.
    /// </summary>
    private void DownloadAndInstall(Action<UIInteractionCmd, MessageEventArgs> actionInteraction)
    {

        // UI and Progress.UI both report on the starter's interaction, as actionInteraction does,
        // before the distribution is reloaded.
        UI = new UIInteractionClass(UI);

        Progress.UI = UI;
        ReloadingDistrib();
        var installDistribStarter = new InstallDistribStarter();
        installDistribStarter.SetupInitValues(false);
        installDistribStarter.CreateLocalFilesBag();
        installFiles = installDistribStarter.InstallFiles;
    }

    /// <summary>
    /// Besides returning the program info, the task stores its distribution version in
    /// LastRemoteVer.
    /// </summary>
    private Task<SetupProgramInfo> BuildProgramInfo()
    {
        return Task.Factory.StartNew(() =>
        {
            var programInfo = DB.SetupProgrammInfoGetter.Value.GetProgramInfo(RepositoryDirect, StarterFile, Access, buildLstBag: true);
            LastRemoteVer = programInfo.DistribVersion;
            return programInfo;
        });
    }

    /// <summary>
    /// Returns whether LastRemoteVer is still null and changes no state.
    /// </summary>
    private bool DownloadSetupIni()
    {
        return LastRemoteVer == null;
    }

    /// <summary>
    /// Returns false at the first failing step: the distribution install, then loading the lst bag
    /// from installDirectory with forceOpen, then DistribIsCorrect, where any reported error
    /// counts. The last two steps report a message first.
    /// </summary>
    public bool IsDistrCorrect(bool localOnly)
    {
        var installDistrib = new InstallDistribStarter();

        installDistrib.SetupInitValues(localOnly);
        installDistrib.LockTools();
        if (!installDistrib.Start())
        {
            return false;
        }
        installDistrib.UnLockTools();
        var installable = new InstallableLst();
        if (!installable.LoadLstBag(InstallableLstFile.LstBagFileName, installDirectory, forceOpen: true))
        {
            UIAction(Msg.IniFileUpdateError);
            return false;
        }
        var checkingErrors = DistribChecking.DistribIsCorrect(localOnly);
        if (checkingErrors.Count > 0)
        {
            UIAction(Msg.SomeFilesAreAbsent);
            return false;
        }
        return true;
    }

    protected override void ExecuteSetup(
        bool useRenewService,
        SetupTaskEnum setupTask,
        string param1,
        string param2,
        bool? autoRenewCheckOn,
        bool? grantUserAccess,
        string startDirectory,
        string curInstallDirectory,
        UIInteractionClass uiInteration,
        string MileRexPath = "",
        MileRex.Model.Shared.Enums.MainFileShortcutLevel mainShortcutLevel = MileRex.Model.Shared.Enums.MainFileShortcutLevel.NoPlaceOnParrerntFolder,
        string abortEventName = "",
        string baseProgressStatus = "",
        Dictionary<IntPtr, string>? numberedStatusesDic = null,
        bool hideForm = false,
        bool backupFiles = false)
    {
        Progress.ChangeMainStatus(SetupStepEnum.Install);
        MileRex.Progress.CancelByUser();
        Progress.ChangeStep(0, 1);
        // The two nested ranges opened here are closed by the paired EndPartialPerc calls after
        // the StarterFile checks.
        Progress.StartPartialPerc(0, ProgressBar.ProgrStep.CheckStep);
        CheckDuplicate(curInstallDirectory);
        Progress.ChangeDescription(MileRex.Model.Shared.Localization.Msg.LogTitle);
        Progress.StartPartialPerc(ProgressBar.ProgrStep.CheckStep);
        // LastRemoteVer and the descriptions change only when installDistribData supplies a
        // version.
        var remoteVer = installDistribData?.ProgramInfo.DistribVersion;
        if (remoteVer != null)
        {
            LastRemoteVer = remoteVer;
            SetAllDescriptions(Msg.InitProgramVer(LastRemoteVer));
        }
        // A missing StarterFile on a full setup is reported through UIActionSilent, and setup
        // continues.
        if (StarterFile is null && setupTask == SetupTaskEnum.Full)
        {
            UIActionSilent(UIInteractionCmd.ReportError,
                new MessageEventArgs(Msg.IniFileUpdateError) { MessageType = MessageType.Error });
        }
        // Only a non-null but empty LstList stops the setup; a null list goes on.
        if (StarterFile != null && StarterFile.LstList != null && StarterFile.LstList.Count == 0)
        {
            UIAction(UIInteractionCmd.ReportError,
                new MessageEventArgs(Msg.OffAcces) { MessageType = MessageType.Error });
            return;
        }

        Progress.EndPartialPerc();
        Progress.EndPartialPerc();
        bool withDistribCheck;
        bool needClearFolder = false;
        try
        {
            // setupTask is tested bitwise, so the HardwareSettings bit selects the reload path
            // whatever other bits are set.
            withDistribCheck = (setupTask & SetupTaskEnum.HardwareSettings) != 0;
            if (withDistribCheck)
            {
                DownloadAndInstall(UIActionSilent);
                InitFilesBag();
                // Set only after the reload and the filtering succeed, so the finally block clears
                // the folder only in that case.
                needClearFolder = true;
            }
            else
            {
                DownloadSetupIni();
            }
            Progress.ChangeMainStatus(SetupStepEnum.Install);
            DistribFiles = true;
            // On failure the starter is cleared and the error is recorded; on success the backpack
            // timestamp file is deleted.
            if (!MainInstallAction(setupTask, UI))
            {
                Clear();
                SetError(Msg.InstallNotComplete);
            }
            else
                File.Delete(LogJournalItem.BackPackTimeStampFile);
            if (Destination == Destinations.Copy || Destination == Destinations.Setup)
            {
                // UpdateFilesList is passed by ref, so the checker can replace the list held in
                // ProgramInfo.
                InstallFilesUpdateChecker = new InstallFilesUpdateChecker(ref ProgramInfo.UpdateFilesList, Progress);
                ResetInstallDb();
            }

        }
        finally
        {
            // Runs even when the install throws, so a reloaded distribution folder is cleared.
            if (needClearFolder)
                installDistribData?.ClearFolder();
        }
    }
}
