using System;
using System.Globalization;
using System.IO;
using IniParser.Model;

namespace MileRex.Model.Shared.Ini
{
    /// <summary>
    /// Setup.ini of a program folder. In a setup directory the [Program] section describes the
    /// distribution; install copies it into the install directory and adds the [Installed] record.
    /// </summary>
    public class SetupIni
    {
        public const string DefaultFileName = "Setup.ini";
        private const string ProgramSection = "Program";
        private const string InstalledSection = "Installed";
        private const string RenewSection = "Renew";
        private readonly IniData _data;

        public SetupIni(string programId, string programPath)
        {
            ProgramPath = programPath;
            FilePath = string.IsNullOrEmpty(programPath) ? null : Path.Combine(programPath, DefaultFileName);
            _data = IniFile.Read(FilePath);
            if (string.IsNullOrEmpty(ProgramId))
                ProgramId = programId;
        }

        public string ProgramPath { get; }
        public string FilePath { get; }
        public bool Exists => File.Exists(FilePath);

        public string ProgramId { get => Get(ProgramSection, "Id"); set => Set(ProgramSection, "Id", value); }
        public string ProgramName { get => Get(ProgramSection, "Name"); set => Set(ProgramSection, "Name", value); }
        public string ProgramVersion { get => Get(ProgramSection, "Version"); set => Set(ProgramSection, "Version", value); }
        public string MainFile { get => Get(ProgramSection, "MainFile"); set => Set(ProgramSection, "MainFile", value); }
        public string RenewMask { get => Get(ProgramSection, "RenewMask"); set => Set(ProgramSection, "RenewMask", value); }
        public string TargetGroup { get => Get(ProgramSection, "Group"); set => Set(ProgramSection, "Group", value); }
        /// <summary>Default install folder; a relative one lies under the user's local application data.</summary>
        public string TargetDirectory { get => Get(ProgramSection, "Directory"); set => Set(ProgramSection, "Directory", value); }
        public bool AutoRenewSupport { get => Get(ProgramSection, "AutoRenew") == "1"; set => Set(ProgramSection, "AutoRenew", value ? "1" : "0"); }
        public bool HideExecCheckBox { get => Get(ProgramSection, "HideExec") == "1"; set => Set(ProgramSection, "HideExec", value ? "1" : "0"); }

        /// <summary>The installer program of the folder and the files it leaves (tools library).</summary>
        public string ProgrammInstallFile { get => Get(ProgramSection, "InstallFile"); set => Set(ProgramSection, "InstallFile", value); }
        public string ProgrammErrorsIni { get => Get(ProgramSection, "ErrorsIni"); set => Set(ProgramSection, "ErrorsIni", value); }
        /// <summary>"2": an uninstall program of its own (ProgrammUninstallFile, else "un" + ProgrammInstallFile) removes the program.</summary>
        public string ProgramMethodUninstall { get => Get(ProgramSection, "UninstallMethod"); set => Set(ProgramSection, "UninstallMethod", value); }
        public string ProgrammUninstallFile { get => Get(ProgramSection, "UninstallFile") ?? string.Empty; set => Set(ProgramSection, "UninstallFile", value); }
        /// <summary>The language code of the program (0 default, 1 English).</summary>
        public string Language { get => Get(ProgramSection, "Language"); set => Set(ProgramSection, "Language", value); }
        public DateTime MaintenanceEndDate => GetDate(ProgramSection, "MaintenanceEnd");
        public DateTime LastDateEdition => GetDate(ProgramSection, "LastEdition");
        public DateTime PersonalCertificateStartDate => GetDate(ProgramSection, "CertificateStart");
        public DateTime PersonalCertificateEndDate => GetDate(ProgramSection, "CertificateEnd");
        public StandardToolsSection ProgramStandardTools => new StandardToolsSection(Get("StandardTools", "Broker") ?? string.Empty);

        public class StandardToolsSection
        {
            public StandardToolsSection(string broker) => Broker = broker;

            /// <summary>The package broker; a name with a dot is a server, one without names the package by program id.</summary>
            public string Broker { get; }
        }

        /// <summary>In an update file: the installed version the update applies to.</summary>
        public string VersionFrom { get => Get(RenewSection, "From"); set => Set(RenewSection, "From", value); }

        /// <summary>Installed version; empty when the folder holds no install.</summary>
        public string LastVersion { get => Get(InstalledSection, "Version"); set => Set(InstalledSection, "Version", value); }
        public string SetupDirectory { get => Get(InstalledSection, "SetupDirectory"); set => Set(InstalledSection, "SetupDirectory", value); }
        public string InstalledGroup { get => Get(InstalledSection, "Group"); set => Set(InstalledSection, "Group", value); }
        public string LastRenewFilesDirectory { get => Get(InstalledSection, "RenewFilesDirectory"); set => Set(InstalledSection, "RenewFilesDirectory", value); }
        public bool? ShortcutDesktop { get => GetBool(InstalledSection, "ShortcutDesktop"); set => Set(InstalledSection, "ShortcutDesktop", value.HasValue ? (value.Value ? "1" : "0") : null); }
        public bool? AutoRenewActive { get => GetBool(InstalledSection, "AutoRenewActive"); set => Set(InstalledSection, "AutoRenewActive", value.HasValue ? (value.Value ? "1" : "0") : null); }
        /// <summary>Shortcut files made by install, separated by '|'.</summary>
        public string Shortcuts { get => Get(InstalledSection, "Shortcuts"); set => Set(InstalledSection, "Shortcuts", value); }

        public DateTime LastUpdateDateTime
        {
            get => DateTime.TryParse(Get(InstalledSection, "UpdateDate"), CultureInfo.InvariantCulture, DateTimeStyles.RoundtripKind, out var d) ? d : DateTime.MinValue;
            set => Set(InstalledSection, "UpdateDate", value.ToString("o", CultureInfo.InvariantCulture));
        }

        public bool IsInstalled => !string.IsNullOrEmpty(LastVersion);

        /// <summary>
        /// The setup ini of the program the current setup run works on; the id stands when its folder names none.
        /// </summary>
        public static SetupIni Load(string programId) => new SetupIni(programId, ElriLia.Model.Shared.Setup.Controller.Run.InstallDirectory);

        /// <summary>The install record; null when the folder holds no install.</summary>
        public SetupIni InstallIni => IsInstalled ? this : null;

        public string GetProgramPath() => ProgramPath;

        /// <summary>
        /// Drops the install record, leaving the distribution description.
        /// </summary>
        public void ClearInstalled() => _data.Sections.RemoveSection(InstalledSection);

        public void Save() => Save(FilePath);

        public void Save(string filePath) => IniFile.Write(filePath, _data);

        protected string Get(string section, string key)
        {
            var value = _data.Sections.GetSectionData(section)?.Keys[key];
            return string.IsNullOrEmpty(value) ? null : value;
        }

        private DateTime GetDate(string section, string key) =>
            DateTime.TryParse(Get(section, key), CultureInfo.InvariantCulture, DateTimeStyles.None, out var d) ? d : default;

        private bool? GetBool(string section, string key)
        {
            var value = Get(section, key);
            return value == null ? null : value == "1";
        }

        private void Set(string section, string key, string value)
        {
            if (value == null)
            {
                _data.Sections.GetSectionData(section)?.Keys.RemoveKey(key);
                return;
            }
            _data.Sections.AddSection(section);
            _data[section][key] = value;
        }
    }
}
