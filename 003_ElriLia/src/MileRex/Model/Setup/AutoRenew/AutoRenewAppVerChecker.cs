using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using MileRex.Lst;
using MileRex.Model.Setup.AutoRenew.FileLoader;
using MileRex.Model.Setup.Setup;
using MileRex.Model.Shared;
using MileRex.Model.Shared.Exceptions;
using MileRex.Model.Shared.Ini;
using MileRex.Model.Shared.InstallationData;
using MileRex.Model.Shared.Localization;
using MileRex.Model.Shared.LogJournals;
using MileRex.Model.Shared.UIInteraction;
using MileRex.Model.Shared.UIInteraction.MessagesHandler;
using MileRex.Model.Shared.VersionsStuff;
using ElriLia.Model.Setup.Installing;
using ElriLia.Model.Shared.Setup;

namespace MileRex.Model.Setup.AutoRenew
{
    public enum AutoRenewPossibilityEnum
    {
        UpdatePossible,
        UpdateImpossible
    }

    /// <summary>A distribution of a newer version than the installed one, and whether it is the program's own distribution folder.</summary>
    public class LastVersionDownloaded
    {
        public bool isRepo;
        public SetupProgramInfo NewSetupProgramInfo;
    }

    /// <summary>The list of the files a renewal changes, kept while it runs.</summary>
    public class UpdateFileDbChanges
    {
        public UpdateFileDbChanges(string programPath) => CountedChangesFileName = Path.Combine(programPath, "Changes.lst.counted");

        public string CountedChangesFileName { get; }
    }

    /// <summary>
    /// The renewal of an installed program from its distribution folder (the repository it was
    /// installed from), which a newer distribution or the program's own files fill first.
    /// </summary>
    public class AutoRenewAppVerChecker
    {
        private readonly Progress _progress;
        private readonly string _curInstallDirectory;
        private readonly SetupIni _setupIni;
        private LogJournalItem _journal = new LogJournalItem();
        private LastVersionDownloaded _lastVersion;

        public AutoRenewAppVerChecker(Progress progress, string curInstallDirectory)
        {
            _progress = progress;
            _curInstallDirectory = curInstallDirectory;
            _setupIni = new SetupIni(null, curInstallDirectory);
            UpdateFileDbChanges = new UpdateFileDbChanges(curInstallDirectory);
        }

        public UpdateFileDbChanges UpdateFileDbChanges { get; }

        public void CreateRenewTaskJournal()
        {
            _journal = new LogJournalItem { TaskType = TaskType.Process, Title = Msg.Renew };
            _journal.Write(_curInstallDirectory);
        }

        /// <summary>
        /// A distribution of a version newer than the installed one: the repository, else the
        /// distribution downloaded beside the program folder; null when there is none.
        /// </summary>
        public LastVersionDownloaded IsLastVersionDownladed()
        {
            var installed = new RenewFileVersion(_setupIni.LastVersion);
            var downloaded = Path.Combine(Path.GetDirectoryName(Path.GetFullPath(_curInstallDirectory)), DirectoryMap.DefaultMainFileDistribDirectoryName);
            foreach (var (directory, isRepo) in new[] { (_setupIni.SetupDirectory, true), (downloaded, false) })
            {
                var distrib = new SetupIni(null, directory);
                if (distrib.Exists && new RenewFileVersion(distrib.ProgramVersion).CompareTo(installed) > 0)
                    return _lastVersion = new LastVersionDownloaded { isRepo = isRepo, NewSetupProgramInfo = SetupProgramInfo.Load(null, directory) };
            }
            return null;
        }

        /// <summary>
        /// Brings the newer distribution into the repository (repositoryDirectory, the program's when
        /// null) unless it is there already: its listed files but those of the backpack (none with
        /// onlyLst), and with withLst its file list. Without keepOld, files of the old list go.
        /// </summary>
        public void DownloadDistr(bool hideForm, bool isRepo, string repositoryDirectory, FirstPackageSettings firstPackageSettings, bool onlyLst,
            UIInteractionClass uiInteraction, bool withLst, InstallableLstFile backPack, bool overwrite, bool keepOld)
        {
            var source = _lastVersion.NewSetupProgramInfo.SetupDirectory;
            var target = repositoryDirectory ?? _setupIni.SetupDirectory;
            if (isRepo)
                return;
            if (!hideForm)
                _progress.ChangeDescription(Msg.UpdgeDistrib);
            var lst = new InstallableLstFile();
            lst.LoadLst(InstallableLstFile.LstBagFileName, source);
            var old = new InstallableLstFile();
            if (!keepOld && old.LoadLst(InstallableLstFile.LstBagFileName, target))
                foreach (var item in old.ItemsDict.Values.Where(m => !lst.ItemsDict.ContainsKey(m.FullName) && File.Exists(m.PathIn(target))))
                    File.Delete(item.PathIn(target));
            var items = onlyLst ? new List<LstItem>() : lst.ItemsDict.Values.Where(m => !backPack.ItemsDict.ContainsKey(m.FullName)).ToList();
            new FileLoaderManager((cmd, args) => uiInteraction.ResultMessagesHandler.HandleMessage(args.Message, ResultMessageType.Error), _journal, _progress)
                .Copy(items, source, target);
            if (withLst)
                File.Copy(Path.Combine(source, InstallableLstFile.LstBagFileName), Path.Combine(target, InstallableLstFile.LstBagFileName), overwrite);
        }

        /// <summary>
        /// The repository takes the setup ini of the newer distribution; with backup the old one stays as .bak.
        /// </summary>
        public void DownloadSetupIni(bool backup)
        {
            var target = Path.Combine(_setupIni.SetupDirectory, SetupIni.DefaultFileName);
            var source = Path.Combine(_lastVersion.NewSetupProgramInfo.SetupDirectory, SetupIni.DefaultFileName);
            if (string.Equals(Path.GetFullPath(source), Path.GetFullPath(target), StringComparison.OrdinalIgnoreCase))
                return;
            if (backup && File.Exists(target))
                File.Copy(target, target + ".bak", true);
            File.Copy(source, target, true);
        }

        /// <summary>
        /// A renewal needs an installed program with a distribution folder, and with checkNetwork a network.
        /// </summary>
        public AutoRenewPossibilityEnum UpdatePossibility(bool checkNetwork) =>
            _setupIni.IsInstalled && !string.IsNullOrEmpty(_setupIni.SetupDirectory) && (!checkNetwork || FirstPackageSettings.InternetAccessPossibility)
                ? AutoRenewPossibilityEnum.UpdatePossible
                : AutoRenewPossibilityEnum.UpdateImpossible;

        /// <summary>
        /// Renews the program from the repository as an update file is applied; the files whose
        /// content changes are counted in UpdateFileDbChanges first.
        /// </summary>
        public void Start(IEnumerable<string> apps, IEnumerable<string> addLstNames)
        {
            var repository = _setupIni.SetupDirectory;
            var lst = new InstallableLstFile();
            lst.LoadLst(InstallableLstFile.LstBagFileName, repository);
            var installed = new InstallableLstFile();
            installed.LoadLst(InstallableLstFile.LstBagFileName, _curInstallDirectory);
            var changed = lst.ItemsDict.Values.Where(m => !installed.ItemsDict.TryGetValue(m.FullName, out var item) || item.Hash != m.Hash).Select(m => m.FullName).ToList();
            File.WriteAllLines(UpdateFileDbChanges.CountedChangesFileName, changed);
            var run = Controller.Run;
            if (!((IInstaller)new Installer()).InstalInSetup(SetupTaskEnum.Renew, null, run.GrantUserAccess, repository, SetupProgramInfo.Load(_curInstallDirectory, repository),
                    _progress, new ProgressBar(), SetupTaskEnum.Full, _curInstallDirectory, null, run.ShortcutLevel))
                throw new SetupParamException(Msg.InstallNotComplete);
            _journal.Write($"{changed.Count} file(s) renewed; programs: {string.Join(", ", apps)}; other lists: {string.Join(", ", addLstNames)}");
        }
    }
}
