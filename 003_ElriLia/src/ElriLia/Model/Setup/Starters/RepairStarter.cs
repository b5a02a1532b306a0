/*
 * Repairs an installation. It runs the recovery action and reads the program settings, where
 * DistribPackagingMethod decides whether distribution files exist. It then reinstalls into a setup
 * or a station; any other destination reports an error and returns. It next either rebuilds the
 * distribution from disk or records the zip setting, writing zip-name files for every cmt when
 * CalculateZipFilesNames is set. Clear runs at the end of every path that reaches it.
 */
using MileRex.Model.Setup.Settings;
using MileRex.Model.Setup.StationNameManag;
using MileRex.Model.Setup.Setup;
using MileRex.Model.Shared.Enums;
using MileRex.Model.Shared.UIInteraction;
using MileRex.Model.Shared;
using System;
using System.Collections.Generic;
using System.Linq;
using ElriLia.Model.Setup.Installing;
using ElriLia.Model.Shared.Setup.Starters;
using MileRex.Model.Setup.CMT;
using MileRex.Model.Shared.Localization;

namespace ElriLia.Model.Setup.Starters;

public class RepairStarter : RepairStarterBase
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
        var progrSettings = (new ProgramSettingsManager(installDirectory)).ReadProgramSettingsFile();
        // For example a method of 0 or 2 gives true, and only 1 gives false.
        DistribFiles = progrSettings.DistribPackagingMethod != 1;
        ProgressBar.ProgrStep.ActionPercStep = 30;
        switch (Destination)
        {
            case Destinations.Setup:
                new Installer().InstalInSetup(ProgramInfo, Progress, ProgressBar, setupTask);
                break;
            case Destinations.Station:
                // The station name is read from curInstallDirectory and stored in StationName
                // before the station install.
                StationName = new StationNameManag(curInstallDirectory).ReadStationName();
                new Installer().InstalInStation(ProgramInfo, Progress, ProgressBar, setupTask, StationName);
                break;
            // Other destinations return here, so neither the distribution step nor Clear runs.
            default:
                UIActionSilent(UIInteractionCmd.ReportError,
                    new MessageEventArgs(Msg.SetupToolIncorrect) { MessageType = MessageType.Error });
                return;
        }
        if (DistribFiles)
        {
            // The builder skips compression, main-file setup and setting the old version, and it
            // builds its bag from the files already on disk.
            var buildDistribStarter = StarterBase.CreateDistribBuilder();
            buildDistribStarter.SetupInitValues(autoRenewCheckOn: false);
            buildDistribStarter.DistribFilters(false, false, true);
            buildDistribStarter.DistribFilesOf(false, true);
            buildDistribStarter.SkipCompress();
            buildDistribStarter.SkipMainFileSetup();
            buildDistribStarter.SkipSetOldVer();
            buildDistribStarter.CreateFolderBagFromDisk();
            buildDistribStarter.Start();
        }
        else if (!progrSettings.OneOrSeveralZipsWhileReinstall && OneOrSeveralZipsWhileReinstall)
        {
            new ProgramSettingsManager(curInstallDirectory).RecordOneOrSeveralZipsWhileReinstall(OneOrSeveralZipsWhileReinstall);
            if (CalculateZipFilesNames)
            {
                // One zip-names file is created for each cmt name, and the base percentage is then
                // set to 30.
                var cmtNames = CumulativeManager.ReadCmt().ToList();
                cmtNames.ForEach(name =>
                {
                    new CmtLoader().CreateZipFilesNamesFile(name, Progress, pathOnlyForLog: true);
                });
                Progress.BasePerc = 30;
            }
        }
        Clear();
    }
}
