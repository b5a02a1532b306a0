using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using ElriLia.Model.Shared.Setup;

namespace MileRex.Model.Setup.CMT
{
    public static class CumulativeManager
    {
        /// <summary>The zips the run's distribution is packed into.</summary>
        public static IEnumerable<string> ReadCmt()
        {
            var directory = Controller.Run.SetupDirectory;
            return Directory.Exists(directory) ? Directory.GetFiles(directory, "*.zip") : Enumerable.Empty<string>();
        }
    }

    public class CmtLoader
    {
        /// <summary>
        /// Lists the files of the zip in "{zip}.names" beside it; pathOnlyForLog keeps the progress
        /// text to the zip's name.
        /// </summary>
        public void CreateZipFilesNamesFile(string zipFile, Progress progress, bool pathOnlyForLog = false)
        {
            using (var zip = ZipFile.OpenRead(zipFile))
                File.WriteAllLines(zipFile + ".names", zip.Entries.Select(m => m.FullName));
            progress.ChangeDescription(pathOnlyForLog ? Path.GetFileName(zipFile) : zipFile + ".names");
        }
    }
}
