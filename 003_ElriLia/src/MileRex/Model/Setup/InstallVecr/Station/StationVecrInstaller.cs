using System.IO;
using IniParser.Model;
using MileRex.Model.Shared.Ini;
using ElriLia.Model.Setup.Installing;
using ElriLia.Model.Shared.Setup;

namespace MileRex.Model.Setup.InstallVecr.Station
{
    /// <summary>
    /// Writes a station's tool settings file (named by InstCfg.ini of the run's distribution) in
    /// the station folder: the station name and the folders the station's tools use.
    /// </summary>
    public class StationVecrInstaller
    {
        public void CreateStationToolSettingsFile(string stationName, bool backupFiles)
        {
            var setupDirectory = Controller.Run.SetupDirectory;
            var stationDirectory = Path.Combine(new Installer().StationRootDirectory, stationName);
            var file = Path.Combine(stationDirectory, new InstCfgIni(setupDirectory).ToolSettingsFile);
            var data = new IniData();
            data.Sections.AddSection("Station");
            data["Station"]["Name"] = stationName;
            data["Station"]["ProgramDirectory"] = stationDirectory;
            data["Station"]["SetupDirectory"] = setupDirectory;
            IniFile.Write(file, data, backupFiles);
        }
    }
}
