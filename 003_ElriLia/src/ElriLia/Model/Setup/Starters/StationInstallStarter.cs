/*
 * Installs the program into a station. It installs a distribution through InstallDistribStarter,
 * reads its lst bag into StarterFile, and stops with an error when either step fails or the list
 * is empty. It then asks for a station name, checks whether that station exists, and installs into
 * it with a full setup task. It writes the station tool settings file next. Finally it deletes the
 * backpack timestamp file when the main action succeeded, or clears and records an error when it
 * did not.
 */
using System;
using System.Collections.Generic;
using System.IO;

using MileRex.Model.Setup.Setup;
using MileRex.Model.Shared.LogJournals;
using MileRex.Model.Shared.UIInteraction;
using ElriLia.Model.Setup.Installing;
using ElriLia.Model.Shared.Setup.Starters;
using MileRex.Model.Shared;
using MileRex.Model.Shared.Localization;
using MileRex.Lst;
using MileRex.Model.Setup.InstallVecr.Station;
using MileRex.Model.Setup.StationNameManag;

namespace ElriLia.Model.Setup.Starters
{
    public class StationInstallStarter : StationInstallStarterBase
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
            // Sets the check-phase progress range to 20.
            ProgressBar.ProgrStep.CheckStep = 20;
            CheckDuplicate(curInstallDirectory);
            var installDistribStarter = new InstallDistribStarter();
            // A failed distribution install stops the setup before any station work.
            if (!installDistribStarter.Start())
            {
                SetError(Msg.DistribCantInstall);
                return;
            }
            // AfterInit fills StarterFile from the distribution's lst bag, and a true result ends
            // the setup here.
            if (AfterInit(Path.Combine(installDistribStarter.InstallDirectory, InstallableLstFile.LstBagFileName), out StarterFile))
                return;
            installFiles = installDistribStarter.InstallFiles;
            var remoteVer = installDistribData?.ProgramInfo.DistribVersion;
            if (remoteVer != null)
            {
                LastRemoteVer = remoteVer;
                SetAllDescriptions(Msg.InitProgramVer(LastRemoteVer));
            }
            if (StarterFile is null)
            {
                SetError(Msg.IniFileUpdateError);
                return;
            }
            // StarterFile is non-null here because of the return above, so only an empty LstList
            // stops the setup.
            if (StarterFile != null && StarterFile.LstList != null && StarterFile.LstList.Count == 0)
            {
                SetError(Msg.OffAcces);
                return;
            }

            Progress.EndPartialPerc();
            Progress.EndPartialPerc();

            // The result is taken before the station prompt and only decides the closing steps.
            var mainAction = Action(setupTask);

            string newStationName = null;


            var nc = new NameChecker();
            // newStationName comes from CheckName's out parameter and is used for the path check,
            // the install and the settings file.
            nc.CheckName(new MessageEventArgs(), UIActionSilent, out newStationName);

            // The station path is the installer's station root plus the station's name.
            var declined = false;
            // declined reflects the answer only if CheckStationExist has run the callback before
            // it returns, because the flag is read right after the call.
            nc.CheckStationExist(Path.Combine(((IInstaller)new Installer()).StationRootDirectory, newStationName), (a, r) =>
            {
                if (r != Results.Yes) { SetError(Msg.InstallNotComplete); declined = true; return; }
                    UIAction(UIInteractionCmd.ReportWarning,
                    new MessageEventArgs(Msg.OldFilesLeave) { MessageType = MessageType.Warning });
            });
            // A user who does not want the existing station installed into stops the setup here.
            if (declined)
                return;

            // Installs with a full setup task, whatever setupTask was passed in.
            new Installer().InstalInStation(1, curInstallDirectory, ProgramInfo,
                Progress, ProgressBar, MileRex.Model.Shared.SetupTaskEnum.Full, newStationName);

            // The settings file is written before mainAction's result is acted on, so it is
            // written even when that action failed.
            new StationVecrInstaller().CreateStationToolSettingsFile(newStationName, backupFiles);
            if (mainAction)
                File.Delete(LogJournalItem.BackPackTimeStampFile);
            if (!mainAction)
            {
                Clear();
                SetError(Msg.InstallNotComplete);
            }

        }
    }
}
