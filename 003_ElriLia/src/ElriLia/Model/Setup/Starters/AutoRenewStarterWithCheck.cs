/*
 * Runs an automatic renewal of an installed program and applies it only when distribution files
 * are available. It loads the first .lst list found in the install directory, or in StartupPath
 * when that directory is missing, and keeps its file hashes. It then checks the renewal process
 * and application versions before downloading the last version, if IsLastVersionDownladed returns
 * one. When an update is possible, a BuildDistribStarter either builds a full distribution or
 * selects files from the downloaded version. The DistribFiles flag, set along this path, decides
 * whether the renewal is applied, and old backups are removed in every case.
 */
using MileRex.Model.Setup.AutoRenew;
using MileRex.Model.Shared;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using ElriLia.Model.Shared.Setup.Starters;
using MileRex.Model.Shared.UIInteraction;
using MileRex.Model.Setup.Checking;
using MileRex.Lst;
using MileRex.Model.Shared.InstallationData;

namespace ElriLia.Model.Setup.Starters;

public class AutoRenewStarterWithCheck : AutoRenewStarterWithCheckBase
{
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
        // The renewal journal is created before any step runs, so every later step of autoRenewApp
        // can log into it.
        var autoRenewApp = new AutoRenewAppVerChecker( Progress, curInstallDirectory);
        autoRenewApp.CreateRenewTaskJournal();
        var installableLstFile = new InstallableLstFile();
        DirectoryInfo directory;
        // The directory chosen here is used for every later lst read, the process check and the
        // backup, not only for this load.
        if (Directory.Exists(curInstallDirectory))
        {
            directory = new DirectoryInfo(curInstallDirectory);
            installableLstFile.LoadLstSimpleList((from m in Directory.GetFiles(directory.FullName, "*.lst")
                                                  select Path.GetFileName(m)).FirstOrDefault(), directory.FullName);
        }
        else
        {
            directory = new DirectoryInfo(StartupPath);
            string startUpLstName = (from m in directory.GetFiles("*.lst")
                                     select Path.GetFileName(m.FullName)).FirstOrDefault();
            installableLstFile.LoadLstSimpleList(startUpLstName, directory.FullName);
        }
        // Maps each list item's full name to its hash; ToDictionary throws if two items share the
        // same full name.
        var instHashDic = installableLstFile.ItemsDict.ToDictionary(m => m.Value.FullName, m => m.Value.Hash);
        // Only the last path segment is kept, for example C:\Apps\Prog gives Prog, which
        // GetExeFilesFromLst turns into Prog.lst inside the chosen directory, even when that
        // directory is StartupPath.
        var installDirName = new DirectoryInfo(curInstallDirectory).Name;
        CheckRenewAppProcess(directory.FullName);
        var lstApps = GetExeFilesFromLst(directory.FullName, installDirName);
        new PreRenewAppVerChecker(directory.FullName, curInstallDirectory, Progress).CheckAppVer(lstApps);
        var lastDownloadedVersion = autoRenewApp.IsLastVersionDownladed();
        // DistribFiles becomes true when a downloaded version exists and false otherwise, and the
        // setup ini is fetched only in the first case.
        if (lastDownloadedVersion != null)
        {
            autoRenewApp.DownloadDistr(false, lastDownloadedVersion.isRepo, null, FirstPackageSettings, false, UIInteractionClass.NoInteraction,
            true, InstallableLstFile.BackPackEmpty, true, true);
            DistribFiles = true;
        }
        if (lastDownloadedVersion != null)
            autoRenewApp.DownloadSetupIni(false);
        else
            DistribFiles = false;
        BackupFiles(installDirName, directory.FullName, backupFiles);
        // The builder is configured without compression and gets a copy of the old hashes, keyed
        // without regard to case. Without a downloaded version it builds a whole distribution and
        // turns DistribFiles on; with one, it only selects files from that version's program info.
        if (autoRenewApp.UpdatePossibility(false) == AutoRenewPossibilityEnum.UpdatePossible)
        {
            var buildDistribStarter = new BuildDistribStarter();
            buildDistribStarter.SetupInitValues(autoRenewCheckOn: false);
            buildDistribStarter.DistribFilters(false, false, true);
            buildDistribStarter.DistribFilesOf(false, true);
            buildDistribStarter.SkipCompress();
            buildDistribStarter.OldInstHashDic = new Dictionary<string, string>(instHashDic, StringComparer.OrdinalIgnoreCase);
            buildDistribStarter.OmitWarnAboutBackingSetupFile();
            if (lastDownloadedVersion == null)
            {
                buildDistribStarter.SkipCreatingPackagesInfoLst();
                buildDistribStarter.Start();
                DistribFiles = true;
            }
            else
            {
                buildDistribStarter.CreateSelectedFilesDict(lastDownloadedVersion.NewSetupProgramInfo);
            }
        }
        // The renewal runs only with distribution files; it is passed the executable set and the
        // additional list names, and the counted-changes file is deleted before success is
        // recorded.
        if (DistribFiles)
        {
            autoRenewApp.Start(lstApps, GetAddLstNames());
            NeedShowFileReport = false;
            File.Delete(autoRenewApp.UpdateFileDbChanges.CountedChangesFileName);
            IsSuccessfulAutoRenew = true;
        }
        // Runs whether or not a renewal happened.
        RemoveOldBackups();
    }


    /// <summary>
    /// Loads lstFileName plus .lst from programPath and returns the upper-cased full names of items
    /// whose Exe field equals the string 1, as a set, so callers can compare names
    /// case-insensitively by upper-casing their own.
    /// </summary>
    protected override IEnumerable<string> GetExeFilesFromLst(string programPath, string lstFileName)
    {
        var installableLstFile = new InstallableLstFile();
        installableLstFile.LoadLst(lstFileName + ".lst", programPath);
        return (from m in installableLstFile.ItemsDict
                where m.Value.Exe.Equals("1")
                select m.Value.FullName.ToUpper()).ToHashSet();
    }
}
