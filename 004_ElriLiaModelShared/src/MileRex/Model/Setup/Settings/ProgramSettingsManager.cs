using System.IO;
using System.Text;
using IniParser;
using IniParser.Model;

namespace MileRex.Model.Setup.Settings
{
    /// <summary>
    /// The distribution settings a program keeps in ProgramSettings.ini in its folder, [Distrib]:
    /// OneOrSeveralZips=1 when a reinstall packs its distribution into one or several zips.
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
            var data = File.Exists(_filePath) ? new FileIniDataParser().ReadFile(_filePath, Encoding.UTF8) : new IniData();
            return new ProgramSettings { OneOrSeveralZipsWhileReinstall = data["Distrib"]["OneOrSeveralZips"] == "1" };
        }
    }

    public class ProgramSettings
    {
        public bool OneOrSeveralZipsWhileReinstall { get; set; }
    }
}
