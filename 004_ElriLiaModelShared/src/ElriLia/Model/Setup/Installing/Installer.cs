/*
 * Copies a distribution's listed files into a program or station folder, applies zipped update
 * packages, repairs, checks and removes installed programs, and rewrites their shortcut settings.
 * A full install reads Setup.ini and the file list from the distribution, refuses to start unless
 * every listed file is present, copies the files through CopyFiles, and then writes the record
 * into the target. A renewal copies the same way but merges the new entries into the installed
 * list and only moves the version forward. Check compares each listed file's hash with the list,
 * and repair restores the files named by an earlier check in Controller.Run.CheckVerErrors, or
 * else those a fresh check finds. Shortcut paths are stored in the record joined with '|', and
 * DeleteShortcuts reads them back from there.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using MileRex;
using MileRex.CheckVersion.ErrorResults;
using MileRex.Lst;
using MileRex.Model.Setup.Setup;
using MileRex.Model.Shared;
using MileRex.Model.Shared.Enums;
using MileRex.Model.Shared.Helpers;
using MileRex.Model.Shared.Ini;
using MileRex.Model.Shared.InstallationData;
using MileRex.Model.Shared.Localization;
using ElriLia.Model.Shared.Setup;

namespace ElriLia.Model.Setup.Installing
{
    /// <summary>
    /// InstalInStation calls the full install through this interface.
    /// </summary>
    public interface IInstaller
    {
        /// <summary>
        /// Installs the distribution in startDirectory into curInstallDirectory; with
        /// SetupTaskEnum.Renew it applies an update instead (the old files and user files stay).
        /// </summary>
        bool InstalInSetup(SetupTaskEnum setupTask, object starterFile, bool? grantUserAccess, string startDirectory,
            SetupProgramInfo programInfo, Progress progress, ProgressBar progressBar, SetupTaskEnum mainTask,
            string curInstallDirectory, string mileRexPath, MainFileShortcutLevel mainShortcutLevel);

        string StationRootDirectory { get; }
    }

    /// <summary>
    /// Copies a distribution's listed files into a program folder and keeps the install record
    /// (Setup.ini with its [Installed] section and Setup.lst) and the shortcuts it made.
    /// </summary>
    public class Installer : IInstaller
    {
        /// <summary>
        /// Folder of the stations: InstCfg.ini's Root in the setup directory of the run, under the
        /// user's local application data when relative.
        /// </summary>
        public string StationRootDirectory => Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData),
            new InstCfgIni(Controller.Run.SetupDirectory).StationRoot ?? "Stations");

        /// <summary>
        /// Returns false, after reporting to progress, when the distribution has no Setup.ini or
        /// list, when any listed file is absent, or when a copy fails. Before any of those checks
        /// pass, nothing in the target is touched.
        /// </summary>
        public bool InstalInSetup(SetupTaskEnum setupTask, object starterFile, bool? grantUserAccess, string startDirectory,
            SetupProgramInfo programInfo, Progress progress, ProgressBar progressBar, SetupTaskEnum mainTask,
            string curInstallDirectory, string mileRexPath, MainFileShortcutLevel mainShortcutLevel)
        {
            // Only setupTask decides between renewal and full install; mainTask is not consulted.
            var renew = setupTask == SetupTaskEnum.Renew;
            var setupIni = new SetupIni(null, startDirectory);
            var lst = new InstallableLstFile();
            // The condition short-circuits, so the list is loaded only when Setup.ini exists.
            if (!setupIni.Exists || !lst.LoadLst(InstallableLstFile.LstBagFileName, startDirectory))
            {
                progress.Error(Msg.DistribNotFound(startDirectory));
                return false;
            }
            // Every listed source is checked before anything is deleted or copied, so an
            // incomplete distribution leaves the target folder as it was.
            var absent = lst.ItemsDict.Values.Where(m => !File.Exists(m.PathIn(startDirectory))).Select(m => m.FullName).ToList();
            if (absent.Any())
            {
                progress.Error(Msg.SomeFilesAreAbsent + " " + string.Join(", ", absent));
                return false;
            }
            // The load result of the installed list is not checked; the list is used only on the
            // renew path.
            var oldIni = new SetupIni(null, curInstallDirectory);
            var installedLst = new InstallableLstFile();
            installedLst.LoadLst(InstallableLstFile.LstBagFileName, curInstallDirectory);
            // Files are cleaned out only when the same ProgramId is reinstalled and user files are
            // not to be kept. In every other case, files missing from the new list stay in the
            // folder.
            if (!renew && oldIni.IsInstalled && oldIni.ProgramId == setupIni.ProgramId && !Controller.Run.SaveUserFiles)
            {
                // Reinstall of the program without keeping user files: what is not in the new list goes.
                foreach (var file in Directory.GetFiles(curInstallDirectory, "*", SearchOption.AllDirectories)
                             .Where(m => !lst.ItemsDict.ContainsKey(LstItem.Normalize(Path.GetRelativePath(curInstallDirectory, m)))))
                    File.Delete(file);
                // With false, the install folder itself stays, but subfolders emptied by the
                // deletion go.
                RemoveEmptyDirectories(curInstallDirectory, false);
                // The old record's shortcuts are removed before MakeShortcuts makes the new ones
                // below.
                DeleteShortcuts(oldIni);
            }
            // Makes the folder for a first install, such as a new station folder.
            Directory.CreateDirectory(curInstallDirectory);
            // A copy failure returns before any record is written, so the previous Setup.ini and
            // list stay in the folder.
            if (!CopyFiles(startDirectory, curInstallDirectory, lst.ItemsDict.Values, progress))
                return false;

            if (renew)
            {
                // Entries are merged by FullName, and old entries the package lacks stay. For
                // example, an installed list {a, b} and a package {b, c} give {a, b with its new
                // hash, c}.
                foreach (var item in lst.ItemsDict.Values)
                    installedLst.ItemsDict[item.FullName] = item;
                // The old record's shortcuts, group and auto-renew settings are kept; only the
                // versions and the update time change.
                oldIni.ProgramVersion = oldIni.LastVersion = setupIni.ProgramVersion;
                oldIni.LastUpdateDateTime = DateTime.Now;
                installedLst.Save(Path.Combine(curInstallDirectory, InstallableLstFile.LstBagFileName));
                oldIni.Save();
                return true;
            }
            var run = Controller.Run;
            // The record written to the target is the distribution's Setup.ini, completed with
            // this run's choices.
            setupIni.LastVersion = setupIni.ProgramVersion;
            setupIni.SetupDirectory = startDirectory;
            // A target group chosen for the run wins over the distribution's own.
            setupIni.InstalledGroup = run.TargetGroup ?? setupIni.TargetGroup;
            setupIni.ShortcutDesktop = (mainShortcutLevel & MainFileShortcutLevel.Desktop) != 0;
            setupIni.AutoRenewActive = run.AutoRenewActive;
            setupIni.LastUpdateDateTime = DateTime.Now;
            // Shortcuts are made before the record is saved, so their paths can be stored in it.
            setupIni.Shortcuts = string.Join("|", MakeShortcuts(setupIni, curInstallDirectory, mainShortcutLevel, progress));
            lst.Save(Path.Combine(curInstallDirectory, InstallableLstFile.LstBagFileName));
            setupIni.Save(Path.Combine(curInstallDirectory, SetupIni.DefaultFileName));
            return true;
        }

        /// <summary>
        /// Applies an update package (a zipped distribution) to the program folder as Renew does,
        /// unpacked in a temp folder that is removed afterwards.
        /// </summary>
        public static bool ApplyPackage(string package, string programPath, Progress progress)
        {
            // A random name gives each call its own unpack folder.
            var directory = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
            try
            {
                ZipFile.ExtractToDirectory(package, directory);
                // Uses Renew, so only the package's files are copied and merged into the installed
                // list; the shortcut level is not used on that path.
                return new Installer().InstalInSetup(SetupTaskEnum.Renew, null, null, directory, SetupProgramInfo.Load(programPath, directory), progress, new ProgressBar(),
                    SetupTaskEnum.Renew, programPath, null, MainFileShortcutLevel.None);
            }
            finally
            {
                // Runs whether extraction or installation failed or threw; the Exists check covers
                // an extraction that never created the folder.
                if (Directory.Exists(directory))
                    Directory.Delete(directory, true);
            }
        }

        /// <summary>
        /// Repair: restores from the program's setup directory the files an earlier check named,
        /// or, when it named none, every listed file that is missing or changed.
        /// </summary>
        public bool InstalInSetup(SetupProgramInfo programInfo, Progress progress, ProgressBar progressBar, SetupTaskEnum setupTask)
        {
            var lst = new InstallableLstFile();
            // An empty setup directory fails before any list is loaded.
            if (string.IsNullOrEmpty(programInfo.SetupDirectory) || !lst.LoadLst(InstallableLstFile.LstBagFileName, programInfo.SetupDirectory))
            {
                progress.Error(Msg.DistribNotFound(programInfo.SetupDirectory));
                return false;
            }
            // Errors without a file name, such as a lost list or a cancelled check, are skipped.
            // The remaining names are normalized to the list's key form.
            var named = Controller.Run.CheckVerErrors?.Where(m => m.FileName != null).Select(m => LstItem.Normalize(m.FileName)).ToList();
            // Named files are matched to list entries ignoring case, and names not in the
            // distribution's list are dropped. When a fresh check finds the installed list lost,
            // its one error has no file name, so nothing is copied and the result is true.
            var items = named != null && named.Any()
                ? lst.ItemsDict.Values.Where(m => named.Contains(m.FullName, StringComparer.OrdinalIgnoreCase))
                : Check(programInfo.InstallDirectory, progress).Select(m => m.FileName).Where(m => m != null)
                    .Select(m => lst.ItemsDict.TryGetValue(m, out var item) ? item : null).Where(m => m != null);
            return CopyFiles(programInfo.SetupDirectory, programInfo.InstallDirectory, items.ToList(), progress);
        }

        /// <summary>
        /// Uses station index 1 and the program's own setup directory as the distribution.
        /// </summary>
        public bool InstalInStation(SetupProgramInfo programInfo, Progress progress, ProgressBar progressBar, SetupTaskEnum setupTask, string stationName) =>
            InstalInStation(1, programInfo.SetupDirectory, programInfo, progress, progressBar, setupTask, stationName);

        /// <summary>
        /// Installs the distribution in dir as station stationName under StationRootDirectory,
        /// with the shortcuts InstCfg.ini names.
        /// </summary>
        public bool InstalInStation(int stationIndex, string dir, SetupProgramInfo programInfo, Progress progress, ProgressBar progressBar, SetupTaskEnum setupTask, string stationName)
        {
            // The station's folder name is the station name, and StationNameManag reads the name
            // back from that last path part.
            var stationDirectory = Path.Combine(StationRootDirectory, stationName);
            // The shortcut level comes from the InstCfg.ini of the distribution being installed.
            var ok = ((IInstaller)this).InstalInSetup(setupTask, null, null, dir, programInfo, progress, progressBar, SetupTaskEnum.Full,
                stationDirectory, null, new InstCfgIni(dir).Shortcuts);
            // InstallDirectory is changed only after a successful install.
            if (ok)
                programInfo.InstallDirectory = stationDirectory;
            return ok;
        }

        /// <summary>
        /// Compares the files of an installed program with its list.
        /// </summary>
        public static List<ICheckVerError> Check(string installDirectory, Progress progress)
        {
            var errors = new List<ICheckVerError>();
            var lst = new InstallableLstFile();
            // Without a list, the result is a single AppVerDbLostError and no file is examined.
            if (!lst.LoadLst(InstallableLstFile.LstBagFileName, installDirectory))
            {
                errors.Add(new AppVerDbLostError(installDirectory));
                return errors;
            }
            var items = lst.ItemsDict.Values.ToList();
            for (var i = 0; i < items.Count; i++)
            {
                // CancelByUser is consulted before each file, so a long check can be stopped
                // between files.
                Progress.CancelByUser();
                // Progress may be null here, unlike in CopyFiles; steps run from 1 to the item
                // count.
                progress?.ChangeStep(i + 1, items.Count);
                var path = items[i].PathIn(installDirectory);
                // Each file yields at most one error: absent takes precedence over changed. Hashes
                // are compared ignoring case, so hex digits in another case still match.
                if (!File.Exists(path))
                    errors.Add(new FileAbsentError(items[i].FullName));
                else if (!string.Equals(InstallableLstFile.FileHash(path), items[i].Hash, StringComparison.OrdinalIgnoreCase))
                    errors.Add(new FileChangedError(items[i].FullName));
            }
            return errors;
        }

        /// <summary>
        /// Removes the listed files, the shortcuts and the install record; user files stay.
        /// </summary>
        public static bool Delete(string installDirectory, Progress progress)
        {
            var ini = new SetupIni(null, installDirectory);
            var lst = new InstallableLstFile();
            // Both the record and the list are needed, since the list names what to remove.
            if (!ini.IsInstalled || !lst.LoadLst(InstallableLstFile.LstBagFileName, installDirectory))
            {
                progress.Error(Msg.ProgramNotInstalled(installDirectory));
                return false;
            }
            // Only listed files go; any other file, and the folders that hold it, stay.
            foreach (var item in lst.ItemsDict.Values)
                File.Delete(item.PathIn(installDirectory));
            // Shortcuts go before the record, because their paths are read from it.
            DeleteShortcuts(ini);
            File.Delete(ini.FilePath);
            File.Delete(Path.Combine(installDirectory, InstallableLstFile.LstBagFileName));
            // With true, the program folder itself is removed once it is empty.
            RemoveEmptyDirectories(installDirectory, true);
            progress.EndAction();
            return true;
        }

        /// <summary>
        /// Makes the shortcuts of an installed program again at the given level and records the
        /// level and the auto-renew choice in its install record.
        /// </summary>
        public static bool ChangeInstallSettings(string installDirectory, MainFileShortcutLevel level, bool autoRenewActive, Progress progress)
        {
            var ini = new SetupIni(null, installDirectory);
            if (!ini.IsInstalled)
            {
                progress.Error(Msg.ProgramNotInstalled(installDirectory));
                return false;
            }
            // The shortcuts recorded earlier are removed first, so changing the level leaves no
            // stale links.
            DeleteShortcuts(ini);
            ini.ShortcutDesktop = (level & MainFileShortcutLevel.Desktop) != 0;
            ini.AutoRenewActive = autoRenewActive;
            ini.Shortcuts = string.Join("|", MakeShortcuts(ini, installDirectory, level, progress));
            ini.Save();
            return true;
        }

        /// <summary>
        /// An ICollection is taken because its Count is needed for the progress steps. It stops at
        /// the first missing source, and files already copied stay in place.
        /// </summary>
        private static bool CopyFiles(string sourceDirectory, string targetDirectory, ICollection<LstItem> items, Progress progress)
        {
            var i = 0;
            foreach (var item in items)
            {
                Progress.CancelByUser();
                // The pre-increment numbers the steps from 1 to Count.
                progress.ChangeStep(++i, items.Count);
                var source = item.PathIn(sourceDirectory);
                if (!File.Exists(source))
                {
                    progress.Error(Msg.SomeFilesAreAbsent + " " + item.FullName);
                    return false;
                }
                var target = item.PathIn(targetDirectory);
                IOHelperShared.CopyFile(source, target, true);
            }
            return true;
        }

        /// <summary>
        /// Shortcuts are .url files pointing at the main file: in the Start-menu group folder
        /// (Menu) and on the desktop (Desktop). Returns the files made.
        /// </summary>
        private static IEnumerable<string> MakeShortcuts(SetupIni setupIni, string installDirectory, MainFileShortcutLevel level, Progress progress)
        {
            // Without a main file, nothing is made, and the record's Shortcuts becomes an empty
            // string.
            var made = new List<string>();
            if (string.IsNullOrEmpty(setupIni.MainFile))
                return made;
            // The file name comes from ProgramName, or from ProgramId when there is no name.
            var name = (setupIni.ProgramName ?? setupIni.ProgramId) + ".url";
            var folders = new List<string>();
            if ((level & MainFileShortcutLevel.Menu) != 0)
                folders.Add(ShortcutFolder(Environment.SpecialFolder.Programs, setupIni.InstalledGroup ?? setupIni.ProgramName));
            if ((level & MainFileShortcutLevel.Desktop) != 0)
                folders.Add(ShortcutFolder(Environment.SpecialFolder.DesktopDirectory, null));
            var target = new Uri(Path.GetFullPath(Path.Combine(installDirectory, setupIni.MainFile))).AbsoluteUri;
            foreach (var folder in folders)
            {
                // A special folder the platform does not have yields a warning, and that shortcut
                // is skipped.
                if (folder == null)
                {
                    progress.Warning(Msg.ShortcutFolderAbsent);
                    continue;
                }
                Directory.CreateDirectory(folder);
                var file = Path.Combine(folder, name);
                File.WriteAllText(file, "[InternetShortcut]\r\nURL=" + target + "\r\n");
                made.Add(file);
            }
            return made;
        }

        private static string ShortcutFolder(Environment.SpecialFolder specialFolder, string group)
        {
            // DoNotVerify returns the path even when the folder does not exist yet, and an empty
            // string when the platform has no such folder.
            var root = Environment.GetFolderPath(specialFolder, Environment.SpecialFolderOption.DoNotVerify);
            // A null group means the shortcut goes directly into the special folder, as with the
            // desktop.
            return string.IsNullOrEmpty(root) ? null : group == null ? root : Path.Combine(root, group);
        }

        private static void DeleteShortcuts(SetupIni ini)
        {
            // A null or empty Shortcuts value gives no entries, so nothing is deleted.
            foreach (var file in (ini.Shortcuts ?? string.Empty).Split('|', StringSplitOptions.RemoveEmptyEntries))
            {
                File.Delete(file);
                var folder = Path.GetDirectoryName(file);
                // A group folder left empty is removed, but the desktop folder never is.
                if (Directory.Exists(folder) && !Directory.EnumerateFileSystemEntries(folder).Any()
                    && folder != Environment.GetFolderPath(Environment.SpecialFolder.DesktopDirectory, Environment.SpecialFolderOption.DoNotVerify))
                    Directory.Delete(folder);
            }
        }

        /// <summary>
        /// Works depth-first: subfolders are always removed when empty, and the starting folder
        /// only with includingRoot.
        /// </summary>
        private static void RemoveEmptyDirectories(string directory, bool includingRoot)
        {
            if (!Directory.Exists(directory))
                return;
            foreach (var sub in Directory.GetDirectories(directory))
                RemoveEmptyDirectories(sub, true);
            if (includingRoot && !Directory.EnumerateFileSystemEntries(directory).Any())
                Directory.Delete(directory);
        }
    }
}
