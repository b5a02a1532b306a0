using System.IO;

namespace MileRex.Model.Setup.StationNameManag
{
    public class StationNameManag
    {
        private readonly string _stationDirectory;

        public StationNameManag(string stationDirectory)
        {
            _stationDirectory = stationDirectory;
        }

        public string ReadStationName() => ReadSAtationName(_stationDirectory);

        /// <summary>
        /// The name of the station installed in the folder: a station lies in the folder of its name.
        /// </summary>
        public static string ReadSAtationName(string stationDirectory) =>
            Path.GetFileName(Path.GetFullPath(stationDirectory).TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar));
    }
}
