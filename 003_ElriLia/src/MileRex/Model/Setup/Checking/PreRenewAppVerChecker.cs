using System.Collections.Generic;
using System.Linq;
using MileRex.Model.Setup.Setup;
using MileRex.Model.Shared;
using MileRex.Model.Shared.InstallationData;
using MileRex.Model.Shared.Localization;
using ElriLia.Model.Setup.Installing;
using ElriLia.Model.Shared.Setup;

namespace MileRex.Model.Setup.Checking
{
    /// <summary>
    /// The check before a renewal: the program's files are checked against its list, and those found
    /// missing or changed are restored from its distribution, as check and repair do.
    /// </summary>
    public class PreRenewAppVerChecker
    {
        private readonly string _directory;
        private readonly string _curInstallDirectory;
        private readonly Progress _progress;

        public PreRenewAppVerChecker(string directory, string curInstallDirectory, Progress progress)
        {
            _directory = directory;
            _curInstallDirectory = curInstallDirectory;
            _progress = progress;
        }

        public void CheckAppVer(IEnumerable<string> apps)
        {
            _progress.ChangeDescription($"{Msg.Check} {string.Join(", ", apps)}");
            var errors = Installer.Check(_directory, _progress);
            if (!errors.Any())
                return;
            Controller.Run.CheckVerErrors = errors;
            _progress.ChangeDescription(Msg.Repair);
            new Installer().InstalInSetup(SetupProgramInfo.Load(_curInstallDirectory, null), _progress, new ProgressBar(), SetupTaskEnum.Repair);
        }
    }
}
