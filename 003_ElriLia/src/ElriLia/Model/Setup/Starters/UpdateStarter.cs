/*
 * Updates an installed program. After recovery it reads the OneOrSeveralZipsWhileReinstall
 * setting. Without distribution files it sets the filters, warns that the distribution will be
 * built from disk and deletes leftover temporary lst files. With distribution files it resets and
 * checks the update queue, installs through IInstaller and can write the queue back. Both paths
 * then record the file names in installDirectory, install to the setup or the station, and delete
 * files that the pre-install list marks as redundant.
 */
using MileRex.Model.Shared.Enums;
using MileRex.Model.Shared;
using ElriLia.Model.Setup.Installing;
using ElriLia.Model.Shared.Setup.Starters;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using NLog;
using MileRex.Model.Setup.Helpers;
using MileRex.Model.Setup.Settings;
using MileRex.Model.Shared.UIInteraction;
using MileRex.Model.Shared.Localization;

namespace ElriLia.Model.Setup.Starters;

public class UpdateStarter : UpdateStarterBase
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
        MileRex.Progress.CancelByUser();
        ActionOfRecovery(abortEventName, baseProgressStatus, numberedStatusesDic, hideForm);
        DirectoryInfo repoDr;
        var logger = LogManager.GetCurrentClassLogger();
        // The setting is read from curInstallDirectory's program settings.
        OneOrSeveralZipsWhileReinstall = new ProgramSettingsManager(curInstallDirectory).ReadProgramSettingsFile().OneOrSeveralZipsWhileReinstall;
        if (!DistribFiles)
        {
            // DistribFiles is false in this branch, so the calls get (Destination == Setup, false,
            // true) and (!UsePackagesInfoLst, false).
            DistribFilters(Destination == Destinations.Setup, DistribFiles, !DistribFiles);
            DistribFilesOf(!UsePackagesInfoLst, DistribFiles);
            Globals.Logger.Info($"Создание дистрибутива не с диска { StackTraceTool.Trace(Globals.StackChecker)}");
            UI.ReportWarning(Msg.BuildDistribFromDisk);
            // The from-disk message is appended to any existing NoDistribErrorMsg.
            NoDistribErrorMsg = NoDistribErrorMsg + Msg.CantBuildDistribFromDsk;
            repoDr = new DirectoryInfo(installDirectory);
            // In .NET each question mark matches zero or one character, so names such as
            // ~00123456.lst match. A file that cannot be deleted is logged, and the others are
            // still tried.
            repoDr.GetFiles("~00??????.lst").ToList().ForEach(m =>
            {
                try
                {
                    File.Delete(m.FullName);
                }
                catch (Exception e)
                {
                    Globals.Logger.Info($"Не удалось удалить файл {m.FullName}" +
                        StackTraceTool.Trace(Globals.StackChecker));
                }
            });
        }
        else
        {
            // The queue is reset and checked before the install; MileRexPath is passed only when
            // hideForm is set.
            ResetNewQueue();
            CheckCorruptedUpdateQueue();

            ((IInstaller)new Installer()).InstalInSetup(setupTask, null, grantUserAccess,
                startDirectory, ProgramInfo, Progress, ProgressBar, MileRex.Model.Shared.SetupTaskEnum.Full, curInstallDirectory, hideForm ? MileRexPath : null, mainShortcutLevel);
            // The queue file is rebuilt from the full list only when NotDeleteUpdateQueue is set.
            if (NotDeleteUpdateQueue)
                UpdateQueue.CreateFileFromList(UpdateQueue.UpdQueueFileName, UpdateQueue.FullList);

            // Both branches use installDirectory for repoDr.
            repoDr = new DirectoryInfo(installDirectory);
        }
        // Snapshot taken before installing, excluding FenmeBex.exe (compared upper-cased).
        // DeleteRedundantFiles needs this pre-install list.
        var allFilesInRepoDir = repoDr.GetFiles()
            .Where(m => m.FullName.ToUpper() != Path.Combine(repoDr.FullName, "FenmeBex.exe").ToUpper())
                      .Select(m => m.Name).ToArray();
        // Setup destinations install into the setup; all others install into a station, and the
        // station name is read only for the Station destination and is null otherwise.
        if (Destination == Destinations.Setup)
        {
            new Installer().InstalInSetup(ProgramInfo, Progress, ProgressBar, setupTask);
            new Unpaker().DeleteRedundantFiles(repoDr, allFilesInRepoDir);
        }
        else
        {
            var stationName = Destination == Destinations.Station ?
                              MileRex.Model.Setup.StationNameManag.StationNameManag.ReadSAtationName(installDirectory) :
                              null;
            new Installer().InstalInStation(1, installDirectory, ProgramInfo, Progress, ProgressBar, setupTask, stationName);
            // Files that are in the pre-install list but are not needed after the install are
            // removed, as in the setup branch.
            new Unpaker().DeleteRedundantFiles(repoDr, allFilesInRepoDir);
        }
    }
}
