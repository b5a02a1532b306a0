using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using MileRex.CheckVersion.ErrorResults;
using MileRex.Model.Shared;
using MileRex.Model.Shared.Enums;
using MileRex.Model.Shared.Ini;
using MileRex.Model.Shared.InstallationData;
using MileRex.Model.Shared.Localization;
using MileRex.Model.Shared.UIInteraction;
using MileRex.Model.Shared.UIInteraction.MessagesHandler;
using MileRex.Model.Shared.VersionsStuff;
using ElriLia.Model.Setup.Installing;
using ElriLia.Model.Setup.Starters;
using ElriLia.Model.Shared.Setup;
using ElriLia.Model.Shared.Setup.Starters;
using ElriLia.Model.Shared.UIInteraction;
using Ralvenor.Exceptions.MileRex.Model.Shared;

namespace MileRex.Impl
{
    /// <summary>
    /// The wizard's door to the setup engine. Each run states what it was asked for
    /// (Setup.Controller.Run) and hands the task to its starter, or to the installer the starters
    /// install with. Failures end as error messages of the interaction, not as exceptions.
    /// </summary>
    public class Setup
    {
        private readonly MainFileShortcutLevel _shortcutLevel;
        private readonly bool _grantUserAccess;
        private readonly bool _autoRenewActive;
        private readonly UIInteractionClass _uiInteraction;

        public Setup(RunMode runMode, MainFileShortcutLevel shortcutLevel, bool grantUserAccess, bool doRalvenorRenewService, bool autoRenewActive, UIInteractionClass uiInteraction)
        {
            _shortcutLevel = shortcutLevel;
            _grantUserAccess = grantUserAccess;
            _autoRenewActive = autoRenewActive;
            _uiInteraction = uiInteraction;
        }

        public static SetupProgramInfo GetProgramInfo(string installDirectory) => SetupProgramInfo.Load(installDirectory, null);

        public void RunSetup(string installDirectory, string setupDirectory, bool saveUserFiles, bool hideForm, bool backupFiles,
            string mileRexPath, string targetGroup, bool grantUserAccess)
        {
            Execute(installDirectory, setupDirectory, Msg.Install, run =>
            {
                run.SaveUserFiles = saveUserFiles;
                run.TargetGroup = string.IsNullOrEmpty(targetGroup) ? null : targetGroup;
                run.GrantUserAccess = grantUserAccess;
            }, (info, progress) =>
            {
                using var starter = new InstallStarter();
                return starter.Start().GetAwaiter().GetResult() == 0;
            });
        }

        public IEnumerable<ICheckVerError> RunCheck(string installDirectory, string setupDirectory)
        {
            IEnumerable<ICheckVerError> errors = new List<ICheckVerError>();
            if (!Execute(installDirectory, setupDirectory, Msg.Check, null, (info, progress) =>
                {
                    using var starter = new CheckStarter();
                    starter.Start().GetAwaiter().GetResult();
                    errors = starter.CheckVerErrors;
                    return true;
                }) && _uiInteraction.ProgressInteraction.IsCancelled)
                return new List<ICheckVerError> { new CheckVerErrorUserCancelled() };
            return errors;
        }

        /// <summary>
        /// Restores the files the errors of an earlier check name, through RepairStarter (which then
        /// rebuilds the distribution from the program folder when the program's settings ask for it).
        /// </summary>
        public void RunRepair(string installDirectory, IEnumerable<ICheckVerError> errors, string setupDirectory)
        {
            Execute(installDirectory, setupDirectory, Msg.Repair, run => run.CheckVerErrors = errors, (info, progress) =>
            {
                using var starter = new RepairStarter();
                starter.Run(SetupTaskEnum.Repair, Msg.Repair);
                return true;
            });
        }

        /// <summary>
        /// Restores every missing or changed file.
        /// </summary>
        public void RunRepair(string installDirectory, string setupDirectory) => RunRepair(installDirectory, null, setupDirectory);

        public void RunDelete(string installDirectory, string setupDirectory)
        {
            Execute(installDirectory, setupDirectory, Msg.Delete, null, (info, progress) =>
            {
                using var starter = new DeleteStarter();
                return starter.Start().GetAwaiter().GetResult() == 0;
            });
        }

        /// <summary>
        /// Applies an update file: a zip of the changed files with their Setup.lst and a Setup.ini
        /// whose [Renew] From is the installed version, named "{RenewMask}{version mask}*.rn?". A file
        /// that fits is handed on to UpdateStarter, which installs it.
        /// </summary>
        public void RunRenew(string installDirectory, string renewFileName)
        {
            Execute(installDirectory, null, Msg.Renew, null, (info, progress) =>
            {
                var name = Path.GetFileName(renewFileName);
                if (!info.IsProgramInstalled || !name.StartsWith((info.RenewMask ?? string.Empty) + VersionMaskHelper.ConvertVersionToRenewMask(info.ProgramVersionInstalled), StringComparison.OrdinalIgnoreCase))
                {
                    progress.Error(Msg.RenewFileDoesNotFit(name, info.ProgramVersionInstalled));
                    return false;
                }
                var renewDirectory = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
                try
                {
                    ZipFile.ExtractToDirectory(renewFileName, renewDirectory);
                    var renewIni = new SetupIni(null, renewDirectory);
                    if (!string.Equals(renewIni.ProgramId, info.ProgramId, StringComparison.OrdinalIgnoreCase)
                        || !string.Equals(renewIni.VersionFrom, info.ProgramVersionInstalled, StringComparison.OrdinalIgnoreCase))
                    {
                        progress.Error(Msg.RenewFileDoesNotFit(name, info.ProgramVersionInstalled));
                        return false;
                    }
                    Controller.Run.SetupDirectory = renewDirectory;
                    Controller.Run.GrantUserAccess = _grantUserAccess;
                    using var starter = new UpdateStarter();
                    starter.Run(SetupTaskEnum.Renew, Msg.Renew);
                    return true;
                }
                finally
                {
                    if (Directory.Exists(renewDirectory))
                        Directory.Delete(renewDirectory, true);
                }
            });
        }

        /// <summary>
        /// Auto renewal of an installed program: the update packages of its distribution (AutoRenew.ini)
        /// from the installed version to the latest are downloaded and applied in order. With check,
        /// the program's files are then checked, those found damaged restored, and the program renewed
        /// from its distribution, which is first rebuilt from the program's files.
        /// </summary>
        public void RunAutoRenew(string installDirectory, bool withCheck = false)
        {
            Execute(installDirectory, null, Msg.Renew, null, (info, progress) =>
            {
                using AutoRenewStarterBase starter = withCheck ? new AutoRenewStarterWithCheck() : new AutoRenewStarter();
                return starter.Start().GetAwaiter().GetResult() == 0;
            });
        }

        /// <summary>
        /// Extracts a packed distribution (a zip of a setup directory) into targetDirectory and
        /// returns the info of the distribution there.
        /// </summary>
        public SetupProgramInfo RunUnpack(string packedMainFile, string targetDirectory)
        {
            SetupProgramInfo unpacked = null;
            Execute(null, null, Msg.Unpack, null, (info, progress) =>
            {
                ZipFile.ExtractToDirectory(packedMainFile, targetDirectory, true);
                unpacked = SetupProgramInfo.Load(null, targetDirectory);
                if (string.IsNullOrEmpty(unpacked.SetupDirectory))
                    progress.Error(Msg.DistribNotFound(targetDirectory));
                return true;
            });
            return unpacked;
        }

        /// <summary>
        /// Sets up the workstation that InstCfg.ini of the distribution describes.
        /// </summary>
        public void RunStationSetup(string setupDirectory)
        {
            Execute(null, setupDirectory, Msg.StationSetup, run =>
            {
                run.SaveUserFiles = true;
                run.Destination = Destinations.Station;
                run.InstallDirectory = setupDirectory;
            }, (info, progress) =>
            {
                using var starter = new StationInstallStarter();
                starter.Run(SetupTaskEnum.Full, Msg.StationSetup);
                return true;
            });
        }

        /// <summary>
        /// The task selector's create-shortcuts and auto-renew-service tasks: the installed
        /// program's shortcuts are made again at this run's level and its auto-renew choice is
        /// recorded.
        /// </summary>
        public void RunChangeInstallSettings(string installDirectory)
        {
            Execute(installDirectory, null, Msg.Install, null, (info, progress) =>
                Installer.ChangeInstallSettings(installDirectory, _shortcutLevel, _autoRenewActive, progress));
        }

        /// <summary>
        /// Runs one task for the program of the given folders; false when it failed or was cancelled.
        /// </summary>
        private bool Execute(string installDirectory, string setupDirectory, string title, Action<Controller.RunParameters> prepare,
            Func<SetupProgramInfo, MileRex.Progress, bool> task)
        {
            try
            {
                var info = SetupProgramInfo.Load(installDirectory, setupDirectory);
                var run = new Controller.RunParameters
                {
                    ProgramId = info.ProgramId,
                    SetupDirectory = setupDirectory ?? info.SetupDirectory,
                    InstallDirectory = installDirectory,
                    ShortcutLevel = _shortcutLevel,
                    AutoRenewActive = _autoRenewActive,
                    UIInteraction = _uiInteraction,
                    WindowManager = new SilentWindowManager()
                };
                prepare?.Invoke(run);
                Controller.Run = run;
                var progress = new MileRex.Progress(_uiInteraction);
                progress.ChangeDescription(title);
                var ok = task(info, progress);
                progress.EndAction();
                return ok;
            }
            catch (UserCancelledException e)
            {
                _uiInteraction.ResultMessagesHandler.HandleMessage(e.Message, ResultMessageType.WarningError);
            }
            catch (Exception e)
            {
                _uiInteraction.ResultMessagesHandler.HandleMessage(e.Message, ResultMessageType.Error);
            }
            return false;
        }
    }
}
