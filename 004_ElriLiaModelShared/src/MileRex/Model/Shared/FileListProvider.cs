using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace MileRex.Model.Shared
{
    /// <summary>
    /// The files of a local folder and its subfolders; none for a folder that is not there.
    /// </summary>
    public class FileListProvider
    {
        public IEnumerable<string> GetFiles(string directory) =>
            Directory.Exists(directory) ? Directory.GetFiles(directory, "*", SearchOption.AllDirectories) : Enumerable.Empty<string>();
    }

    public static class Utils
    {
        public static string ConvertBytesToMegabytes(long bytes) => (bytes / 1024.0 / 1024.0).ToString("0.##");
    }

    /// <summary>
    /// Names the distributions and their downloads use.
    /// </summary>
    public static class ProgramInformation
    {
        /// <summary>The files of an FTP distribution that updates are made of: update packages.</summary>
        public const string OnlyUpdatableFiles = @"(?i)\.rn.$";

        public const string AsyncDownloadCompleted = "AsyncDownloadCompleted";

        public const string AsyncDownloadCanceled = "AsyncDownloadCanceled";

        public const string DownloadProgressChanged = "DownloadProgressChanged";

        /// <summary>The package that updates the updater itself; its progress is shown by file.</summary>
        public const string RalvenorUpdaterPackageFileName = "updater";

        /// <summary>The updates list of a new install version, as the auto-renew settings name it.</summary>
        public const string NewUpdatesFileName = "updates.ini";

        /// <summary>The updates list of the versions installed before.</summary>
        public const string HistoryUpdateFileName = "history.ini";

        public const string UpdateFormName = "UpdateForm";

        /// <summary>The list of what an update brings, kept beside the update files.</summary>
        public const string ManifestFileName = "Manifest.ini";

        /// <summary>The update files that make up the structure of a master version.</summary>
        public static readonly (string ShortenName, string Version) StructureUpdateMasterVersion = ("Structure", null);
    }
}
