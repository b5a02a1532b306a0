using System.Collections.Generic;
using System.IO;
using System.Linq;
using MileRex.Lst;
using MileRex.Model.Shared.InstallationData;
using ElriLia.Model.Shared.Setup;

namespace MileRex.Model.Setup.Setup
{
    /// <summary>
    /// Prepares the distribution of the run for an install: its files, and a lock that keeps a
    /// second setup from the same distribution while this one runs.
    /// </summary>
    public class InstallDistribStarter
    {
        private const string LockFileName = "Setup.lock";
        private bool _localOnly;
        private FileStream _lock;

        /// <summary>The folder the distribution is installed from.</summary>
        public string InstallDirectory => Controller.Run.SetupDirectory;

        public List<LstItem> InstallFiles { get; private set; } = new List<LstItem>();

        /// <param name="localOnly">Only the program's own files, no update packages.</param>
        public void SetupInitValues(bool localOnly) => _localOnly = localOnly;

        public void CreateLocalFilesBag()
        {
            var lst = InstallableLst.Load(InstallDirectory);
            InstallFiles = (lst?.LstList ?? new List<LstItem>())
                .Where(m => !_localOnly || Shared.Setup.SetupFilters.SetupFilters.BaseNameFilter.IfFit(m.FileNameOnly)).ToList();
        }

        /// <summary>
        /// True when the distribution can be installed: it has its setup ini and file list and all listed files.
        /// </summary>
        public bool Start()
        {
            CreateLocalFilesBag();
            return new Shared.Ini.SetupIni(null, InstallDirectory).Exists && InstallFiles.Count > 0 && InstallFiles.All(m => File.Exists(m.PathIn(InstallDirectory)));
        }

        public void LockTools() => _lock = new FileStream(Path.Combine(InstallDirectory, LockFileName), FileMode.OpenOrCreate, FileAccess.ReadWrite, FileShare.None, 1, FileOptions.DeleteOnClose);

        public void UnLockTools()
        {
            _lock?.Dispose();
            _lock = null;
        }
    }

    /// <summary>
    /// A distribution downloaded for an install, in its own folder.
    /// </summary>
    public class InstallDistribData
    {
        private readonly string _folder;

        public InstallDistribData(string folder)
        {
            _folder = folder;
            ProgramInfo = SetupProgramInfo.Load(null, folder);
        }

        public SetupProgramInfo ProgramInfo { get; }

        public void ClearFolder()
        {
            if (Directory.Exists(_folder))
                Directory.Delete(_folder, true);
        }
    }
}
