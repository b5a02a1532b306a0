using System;
using System.IO;
using System.IO.Compression;
using System.Threading.Tasks;
using MileRex.Model.Shared.Ini;

namespace MileRex.Model.Shared.InstallationData
{
    /// <summary>
    /// What the setup knows about a program: read from a setup directory (the distribution), from
    /// an install directory (the install record) or from a packed distribution file.
    /// </summary>
    public class SetupProgramInfo
    {
        public SetupProgramInfo()
        {
        }

        /// <param name="programPath">A setup directory, an install directory or a packed distribution file.</param>
        public SetupProgramInfo(string programPath)
        {
            ProgramPath = programPath;
        }

        public string ProgramPath { get; set; }
        public SetupIni SetupIni { get; private set; }
        public string ProgramId { get; set; }
        public string ProgramName { get; set; }
        /// <summary>Version of the distribution (or of the install when no distribution is known).</summary>
        public string ProgramVersion { get; set; }
        public string ProgramVersionInstalled { get; set; }
        public string DistribVersion => ProgramVersion;
        /// <summary>Installed files that differ from the install's list, as the last install found them.</summary>
        public System.Collections.Generic.List<string> UpdateFilesList = new System.Collections.Generic.List<string>();
        public string MainFile { get; set; }
        public string RenewMask { get; set; }
        public string SetupDirectory { get; set; }
        public string InstallDirectory { get; set; }
        public string TargetInstallDirectory { get; set; }
        public string TargetGroup { get; set; }
        public bool? ShortcutDesktop { get; set; }
        public bool? AutoRenewActive { get; set; }
        public bool AutoRenewSupport { get; set; }
        public bool HideExecCheckBox { get; set; }
        public bool InstCfgSetupExists => !string.IsNullOrEmpty(SetupDirectory) && File.Exists(Path.Combine(SetupDirectory, InstCfgIni.DefaultFileName));
        /// <summary>The file list a distribution is built from.</summary>
        public ProgrInstData ProgrInstData { get; set; } = new ProgrInstData();

        public ProgrSettings ProgrSettings => new ProgrSettings { ProgramInstallState = IsProgramInstalled ? ProgramInstallState.Installed : ProgramInstallState.NoBuild };

        /// <summary>
        /// Whether a distribution can be built from the installed program: it must be installed and
        /// its list must name a file.
        /// </summary>
        public BuildDistribCondition CanBuildDistrib() =>
            !IsProgramInstalled ? BuildDistribCondition.NotInstalled
            : ProgrInstData.InstalableLstFile.ItemsDict.Count == 0 ? BuildDistribCondition.TooShort
            : BuildDistribCondition.CanBuild;

        public bool IsProgramInstalled => !string.IsNullOrEmpty(InstallDirectory) && !string.IsNullOrEmpty(ProgramVersionInstalled);

        /// <summary>
        /// The info of an installed program when installDirectory holds one, otherwise of the
        /// distribution in setupDirectory; a setup directory given fills a missing one.
        /// </summary>
        public static SetupProgramInfo Load(string installDirectory, string setupDirectory)
        {
            var info = new SetupProgramInfo(!string.IsNullOrEmpty(installDirectory) && new SetupIni(null, installDirectory).IsInstalled ? installDirectory : setupDirectory);
            info.Load();
            if (string.IsNullOrEmpty(info.SetupDirectory) && !string.IsNullOrEmpty(setupDirectory) && File.Exists(Path.Combine(setupDirectory, SetupIni.DefaultFileName)))
                info.SetupDirectory = setupDirectory;
            if (string.IsNullOrEmpty(info.InstallDirectory))
                info.InstallDirectory = installDirectory;
            return info;
        }

        public Task LoadAsync() => Task.Run(Load);

        public void Load()
        {
            if (File.Exists(ProgramPath))
            {
                LoadPacked();
                return;
            }
            SetupIni = new SetupIni(null, ProgramPath);
            FillFrom(SetupIni);
            if (SetupIni.IsInstalled)
            {
                FillInstalled(SetupIni, ProgramPath);
                SetupDirectory = File.Exists(Path.Combine(SetupIni.SetupDirectory ?? string.Empty, SetupIni.DefaultFileName)) ? SetupIni.SetupDirectory : null;
                TargetInstallDirectory = ProgramPath;
                return;
            }
            if (!SetupIni.Exists)
                return;
            SetupDirectory = ProgramPath;
            TargetInstallDirectory = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData),
                SetupIni.TargetDirectory ?? ProgramName ?? ProgramId ?? string.Empty);
            var installedIni = new SetupIni(ProgramId, TargetInstallDirectory);
            if (installedIni.IsInstalled && string.Equals(installedIni.ProgramId, ProgramId, StringComparison.OrdinalIgnoreCase))
                FillInstalled(installedIni, TargetInstallDirectory);
        }

        private void FillFrom(SetupIni ini)
        {
            ProgramId = ini.ProgramId;
            ProgramName = ini.ProgramName;
            ProgramVersion = ini.ProgramVersion;
            MainFile = ini.MainFile;
            RenewMask = ini.RenewMask;
            TargetGroup = ini.TargetGroup;
            AutoRenewSupport = ini.AutoRenewSupport;
            HideExecCheckBox = ini.HideExecCheckBox;
        }

        private void FillInstalled(SetupIni ini, string installDirectory)
        {
            InstallDirectory = installDirectory;
            ProgramVersionInstalled = ini.LastVersion;
            TargetGroup = ini.InstalledGroup ?? TargetGroup;
            ShortcutDesktop = ini.ShortcutDesktop;
            AutoRenewActive = ini.AutoRenewActive;
        }

        /// <summary>
        /// A packed distribution is a zip holding a setup directory; its Setup.ini is read from the
        /// archive and MainFile names the archive, which the wizard offers to unpack.
        /// </summary>
        private void LoadPacked()
        {
            var tempDir = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
            Directory.CreateDirectory(tempDir);
            try
            {
                using (var zip = ZipFile.OpenRead(ProgramPath))
                    zip.GetEntry(SetupIni.DefaultFileName)?.ExtractToFile(Path.Combine(tempDir, SetupIni.DefaultFileName));
                FillFrom(new SetupIni(null, tempDir));
                MainFile = ProgramPath;
            }
            finally
            {
                Directory.Delete(tempDir, true);
            }
        }
    }

    public class ProgrInstData
    {
        public MileRex.Lst.InstallableLstFile InstalableLstFile { get; set; } = new MileRex.Lst.InstallableLstFile();
    }

    public class ProgrSettings
    {
        public ProgramInstallState ProgramInstallState { get; set; }
    }

    public enum ProgramInstallState
    {
        NoBuild,
        Installed
    }

    public enum BuildDistribCondition
    {
        CanBuild,
        TooShort,
        NotInstalled
    }
}
