using MileRex.Model.Shared.InstallationData;

namespace MileRex.InstallationData
{
    /// <summary>
    /// A program's install and setup directories, as the wizard knows them.
    /// </summary>
    public class InstallData
    {
        private readonly string _installDirectory;
        private readonly string _setupDirectory;

        public InstallData(string installDirectory, string setupDirectory)
        {
            _installDirectory = installDirectory;
            _setupDirectory = setupDirectory;
        }

        public SetupProgramInfo GetProgramInfo() => SetupProgramInfo.Load(_installDirectory, _setupDirectory);
    }
}
