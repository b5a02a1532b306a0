using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using MileRex;
using MileRex.CheckVersion.ErrorResults;
using MileRex.Lst;
using MileRex.Model.Setup.CMT;
using MileRex.Model.Setup.Helpers;
using MileRex.Model.Setup.UpdDb;
using MileRex.Model.Setup.Setup;
using MileRex.Model.Shared;
using MileRex.Model.Shared.Enums;
using MileRex.Model.Shared.Exceptions;
using MileRex.Model.Shared.Setup.SetupFilters;
using MileRex.Model.Shared.Ini;
using MileRex.Model.Shared.InstallationData;
using MileRex.Model.Shared.Localization;
using MileRex.Model.Shared.LogJournals;
using MileRex.Model.Shared.MMServices.RenewService.Events;
using MileRex.Model.Shared.UIInteraction;
using MileRex.Model.Shared.UIInteraction.MessagesHandler;
using ElriLia.Model.Setup.Installing;
using Ralvenor.Exceptions.MileRex.Model.Shared;

namespace ElriLia.Model.Shared.Setup.Starters
{
    /// <summary>
    /// What the task starters share: the run they were built for (Setup.Controller), its
    /// progress, program info and messages.
    /// </summary>
    public abstract partial class StarterBase
    {
        /// <summary>
        /// A starter for the program and interaction of the current setup run, with the auto-renew
        /// settings of its program folder.
        /// </summary>
        protected StarterBase() : this(Controller.Run.ProgramId, Controller.Run.InstallDirectory, Controller.Run.UIInteraction, Controller.Run.WindowManager, AutoRenewIni.Build(Controller.Run.InstallDirectory))
        {
        }

        protected string installDirectory;

        protected string ProgramId => _programId;

        protected Progress Progress { get; private set; }

        protected ProgressBar ProgressBar { get; } = new ProgressBar();

        protected UIInteractionClass UI { get; set; }

        protected SetupProgramInfo ProgramInfo { get; private set; }

        /// <summary>
        /// Prepares a task: its interaction and progress, and the program info of the run's folders.
        /// </summary>
        protected void InitStart()
        {
            UI = CreateUIInteraction();
            Progress = new Progress(UI);
            installDirectory = _programPath;
            ProgramInfo = SetupProgramInfo.Load(_programPath, Controller.Run.SetupDirectory);
            StarterFile = InstallableLst.Load(Controller.Run.SetupDirectory);
            DistribFiles = !string.IsNullOrEmpty(Controller.Run.SetupDirectory);
        }

        /// <summary>
        /// A second interaction on the starter's progress, questions and messages.
        /// </summary>
        protected UIInteractionClass CreateUIInteraction() => new UIInteractionClass(_uiInteraction);

        protected IEnumerable<ICheckVerError> CheckAppVersions(UIInteractionClass uiInteraction, LogJournalItem task)
        {
            var errors = Installer.Check(installDirectory, Progress);
            task.Write($"{errors.Count} error(s) in {installDirectory}");
            return errors;
        }

        /// <summary>
        /// Shows a text to the user of the given interaction.
        /// </summary>
        protected void UIAction(UIInteractionClass uiInteraction, object data, string message) =>
            uiInteraction.ResultMessagesHandler.HandleMessage(message, ResultMessageType.Warning);

        /// <summary>Version of the distribution being installed.</summary>
        protected string LastRemoteVer { get; set; }

        /// <summary>
        /// Prepares a repair or update: the task's progress shows baseProgressStatus, and a set
        /// abort event stops it before it starts.
        /// </summary>
        protected void ActionOfRecovery(string abortEventName, string baseProgressStatus, Dictionary<IntPtr, string> numberedStatusesDic, bool hideForm)
        {
            InitStart();
            if (!string.IsNullOrEmpty(baseProgressStatus))
                Progress.ChangeDescription(baseProgressStatus);
            if (!string.IsNullOrEmpty(abortEventName) && new ServiceEvent(abortEventName).IsSet)
                throw new UserCancelledException(Msg.CancelledByUser);
        }

        /// <summary>
        /// Stops an install into a folder that holds another program's install.
        /// </summary>
        protected void CheckDuplicate(string curInstallDirectory)
        {
            var installed = new SetupIni(null, curInstallDirectory);
            if (installed.IsInstalled && !string.Equals(installed.ProgramId, ProgramInfo.ProgramId, StringComparison.OrdinalIgnoreCase))
                throw new SetupParamException(Msg.FolderHoldsOtherProgram(Path.GetFullPath(curInstallDirectory), installed.ProgramName));
        }

        /// <summary>
        /// Installs the distribution of the run into the starter's folder.
        /// </summary>
        protected bool MainInstallAction(SetupTaskEnum setupTask, UIInteractionClass uiInteraction) =>
            ((IInstaller)new Installer()).InstalInSetup(setupTask, null, null, Controller.Run.SetupDirectory, ProgramInfo,
                new Progress(uiInteraction), ProgressBar, SetupTaskEnum.Full, installDirectory, null, Controller.Run.ShortcutLevel);

        protected Destinations Destination => Controller.Run.Destination;

        /// <summary>The files the install takes from the distribution.</summary>
        protected List<LstItem> installFiles = new List<LstItem>();

        /// <summary>A distribution downloaded for this task; null when it installs from the setup directory.</summary>
        protected InstallDistribData installDistribData;

        /// <summary>The file list of the distribution; null when it has none.</summary>
        protected InstallableLst StarterFile;

        /// <summary>Whether the task has distribution files (the run's setup directory) or builds them from the program folder.</summary>
        protected bool DistribFiles { get; set; }

        protected string RepositoryDirect => Controller.Run.SetupDirectory;

        protected bool Access => Controller.Run.GrantUserAccess;

        protected InstallFilesUpdateChecker InstallFilesUpdateChecker { get; set; }

        protected HashCheckerProcesser HashCheckerProcesser => new HashCheckerProcesser(StarterFile, Progress);

        /// <summary>
        /// Takes the version of the distribution as the version being installed.
        /// </summary>
        protected void UpdatingAppVer(LogJournalItem task)
        {
            LastRemoteVer = ProgramInfo.DistribVersion;
            task.Write($"version {LastRemoteVer}");
            Progress.ChangeDescription(Msg.InitProgramVer(LastRemoteVer));
        }

        /// <summary>
        /// Runs the task of the starter (its ExecuteSetup) for the run's folders and choices. The
        /// backpack time stamp marks the install as under way until it ends well.
        /// </summary>
        protected void InstallTask(LogJournalItem task)
        {
            File.WriteAllText(LogJournalItem.BackPackTimeStampFile, DateTime.Now.ToString("o"));
            var run = Controller.Run;
            ExecuteSetup(false, run.SetupTask, null, string.Empty, run.AutoRenewActive, run.GrantUserAccess, run.SetupDirectory, installDirectory, UI,
                string.Empty, run.ShortcutLevel);
            task.Write($"{run.SetupTask} {installDirectory}");
        }

        protected bool OneOrSeveralZipsWhileReinstall { get; set; }

        /// <summary>The station the task works on.</summary>
        protected string StationName { get; set; }

        /// <summary>Whether the files of the distribution's zips are listed beside them.</summary>
        protected bool CalculateZipFilesNames => CumulativeManager.ReadCmt().Any();

        /// <summary>Whether a distribution built from disk takes its files from the program's list.</summary>
        protected bool UsePackagesInfoLst { get; set; } = true;

        /// <summary>What is said when no distribution can be had.</summary>
        protected string NoDistribErrorMsg { get; set; } = string.Empty;

        protected UpdateQueue UpdateQueue { get; private set; }

        /// <summary>Whether the update queue's file stays in the program folder after the update.</summary>
        protected bool NotDeleteUpdateQueue { get; set; }

        /// <summary>
        /// The distribution's files are the program folder's own listed files (fromDisk) or the run's
        /// distribution's; with setupOnly only the program's own files, no update files.
        /// </summary>
        public void DistribFilters(bool setupOnly, bool distribFiles, bool fromDisk)
        {
            var lst = InstallableLst.Load(fromDisk ? _programPath : Controller.Run.SetupDirectory);
            installFiles = (lst?.LstList ?? new List<LstItem>()).Where(m => !setupOnly || SetupFilters.BaseNameFilter.IfFit(m.FileNameOnly)).ToList();
            DistribFiles = distribFiles;
        }

        /// <summary>
        /// Unless they come from a packages list, the distribution's files take the contents they have
        /// in the program folder.
        /// </summary>
        public void DistribFilesOf(bool fromPackagesInfoLst, bool distribFiles)
        {
            if (!fromPackagesInfoLst)
                installFiles.Where(m => File.Exists(m.PathIn(_programPath))).ToList().ForEach(m => m.Hash = InstallableLstFile.FileHash(m.PathIn(_programPath)));
            DistribFiles = distribFiles;
        }

        #region Distribution build

        private ArchiveProcesser _archiveProcesser;

        /// <summary>Whether the build leaves out the packed distribution.</summary>
        protected bool IsSkipCompress { get; private set; }

        /// <summary>Whether the packed distribution holds the distribution's files for a reinstall.</summary>
        protected bool DistribFilesInArchive => OneOrSeveralZipsWhileReinstall;

        /// <summary>False once the task was cancelled.</summary>
        protected bool ContinueStep => !UI.ProgressInteraction.IsCancelled;

        protected ArchiveProcesser ArchiveProcesser => IsSkipCompress ? null : _archiveProcesser ??= new ArchiveProcesser(installDirectory, RepositoryDirect);

        public void SkipCompress() => IsSkipCompress = true;

        public void SkipMainFileSetup() => Controller.Run.SkipMainFileSetup = true;

        public void SkipSetOldVer() => Controller.Run.SkipSetOldVer = true;

        /// <param name="autoRenewCheckOn">The build's auto-renew check choice; the built distribution keeps the program's AutoRenew flag.</param>
        public void SetupInitValues(bool? autoRenewCheckOn = null) => Controller.Run.AutoRenewCheckOn = autoRenewCheckOn;

        /// <summary>
        /// Writes the distribution's file list from the files taken from disk, so the build takes them.
        /// </summary>
        public void CreateFolderBagFromDisk()
        {
            var lst = new InstallableLstFile();
            foreach (var item in installFiles)
                lst.ItemsDict[item.FullName] = item;
            Directory.CreateDirectory(RepositoryDirect);
            lst.Save(Path.Combine(RepositoryDirect, InstallableLstFile.LstBagFileName));
        }

        /// <summary>
        /// The named files of the bag take the contents they have on disk.
        /// </summary>
        protected void InitFilesBag(List<string> conflict)
        {
            foreach (var item in installFiles.Where(m => conflict.Contains(m.FullName)))
                item.Hash = InstallableLstFile.FileHash(item.PathIn(installDirectory));
        }

        #endregion

        /// <summary>
        /// The queue of this update: the files of the run's distribution.
        /// </summary>
        protected void ResetNewQueue() =>
            UpdateQueue = new UpdateQueue(installDirectory, (StarterFile?.LstList ?? new List<LstItem>()).Select(m => m.FullName));

        /// <summary>
        /// A queue file left by an update that did not end: its files join this queue, and the user is told.
        /// </summary>
        protected void CheckCorruptedUpdateQueue()
        {
            var path = UpdateQueue.FilePath(UpdateQueue.UpdQueueFileName);
            if (!File.Exists(path))
                return;
            var left = File.ReadAllLines(path).Where(m => m.Length > 0 && !UpdateQueue.FullList.Contains(m)).ToList();
            UpdateQueue.FullList.AddRange(left);
            File.Delete(path);
            if (left.Any())
                Progress.Warning(Msg.UnfinishedUpdate(string.Join(", ", left)));
        }

        /// <summary>
        /// Runs the starter's task (its ExecuteSetup) for the current run, from the run's setup
        /// directory into the starter's folder, as the progress view shows it.
        /// </summary>
        public void Run(SetupTaskEnum task, string status)
        {
            InitStart();
            DoExecution(task, null, Controller.Run.SetupDirectory, _programPath, status, UI);
        }

        /// <summary>
        /// Reads the file list the distribution was installed with; true when the task was cancelled
        /// meanwhile and stops here.
        /// </summary>
        protected bool AfterInit(string lstFilePath, out InstallableLst starterFile)
        {
            starterFile = InstallableLst.Load(Path.GetDirectoryName(lstFilePath));
            return UI.ProgressInteraction.IsCancelled;
        }

        /// <summary>
        /// The main action of the task: the install into the starter's folder, or for a station the
        /// check that the distribution is one (has InstCfg.ini).
        /// </summary>
        protected bool Action(SetupTaskEnum setupTask) =>
            Destination == Destinations.Station ? ProgramInfo.InstCfgSetupExists : MainInstallAction(setupTask, UI);

        /// <summary>
        /// After a failed install into a folder that holds no install, removes the distribution's files it copied there.
        /// </summary>
        protected void Clear()
        {
            if (StarterFile?.LstList == null || string.IsNullOrEmpty(installDirectory) || new SetupIni(null, installDirectory).IsInstalled)
                return;
            foreach (var file in StarterFile.LstList.Select(m => m.PathIn(installDirectory)).Where(File.Exists))
                File.Delete(file);
        }

        /// <summary>
        /// Reads the program info again from the install record, keeping the files the update checker found.
        /// </summary>
        protected void ResetInstallDb()
        {
            var updateFiles = ProgramInfo.UpdateFilesList;
            ProgramInfo = SetupProgramInfo.Load(installDirectory, Controller.Run.SetupDirectory);
            ProgramInfo.UpdateFilesList = updateFiles;
        }

        protected void SetAllDescriptions(string text) => Progress.ChangeDescription(text);

        protected void SetError(string text) => Progress.Error(text);

        protected void UIAction(string message) => Progress.Error(message);

        /// <summary>
        /// Reports to the user; a yes/no question gets the user's answer in the event's message type
        /// (Messaging for yes, Warning for no).
        /// </summary>
        protected void UIAction(UIInteractionCmd cmd, MessageEventArgs args)
        {
            if (cmd != UIInteractionCmd.GetResultMimicYesNo)
            {
                UIActionSilent(cmd, args);
                return;
            }
            args.MessageType = UI.Result(args.Message) == Results.Yes ? MessageType.Messaging : MessageType.Warning;
        }

        /// <summary>
        /// Reports without asking: errors to the errors of the result messages, the rest to the warnings.
        /// </summary>
        protected void UIActionSilent(UIInteractionCmd cmd, MessageEventArgs args)
        {
            if (cmd == UIInteractionCmd.ReportError || args.MessageType == MessageType.Error)
                Progress.Error(args.Message);
            else
                Progress.Warning(args.Message);
        }
    }
}
