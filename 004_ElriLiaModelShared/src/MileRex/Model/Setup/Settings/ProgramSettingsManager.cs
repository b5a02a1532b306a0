using System.IO;
using MileRex.Model.Shared.Ini;

namespace MileRex.Model.Setup.Settings
{
    /// <summary>
    /// The distribution settings a program keeps in ProgramSettings.ini in its folder, [Distrib]:
    /// OneOrSeveralZips=1 when a reinstall packs its distribution into one or several zips;
    /// PackagingMethod=1 (when not set) keeps the distribution as it was installed from, any other
    /// value rebuilds it from the program folder after a repair.
    /// </summary>
    public class ProgramSettingsManager
    {
        public const string FileName = "ProgramSettings.ini";
        private readonly string _filePath;

        public ProgramSettingsManager(string programDirectory)
        {
            _filePath = Path.Combine(programDirectory ?? string.Empty, FileName);
        }

        public ProgramSettings ReadProgramSettingsFile()
        {
            var data = IniFile.Read(_filePath);
            return new ProgramSettings
            {
                OneOrSeveralZipsWhileReinstall = data["Distrib"]["OneOrSeveralZips"] == "1",
                DistribPackagingMethod = int.TryParse(data["Distrib"]["PackagingMethod"], out var method) ? method : 1
            };
        }

        public void RecordOneOrSeveralZipsWhileReinstall(bool value)
        {
            var data = IniFile.Read(_filePath);
            data["Distrib"]["OneOrSeveralZips"] = value ? "1" : "0";
            IniFile.Write(_filePath, data);
        }
    }

    public class ProgramSettings
    {
        public bool OneOrSeveralZipsWhileReinstall { get; set; }

        public int DistribPackagingMethod { get; set; }
    }
}
