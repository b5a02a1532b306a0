using System.IO;

namespace BatchDTO
{
    /// <summary>
    /// What a batch of updates moves: from which version to which, and the folder its files are in.
    /// </summary>
    public class BatchUpdateInfo
    {
        public string VersionFrom { get; set; }

        public string VersionTo { get; set; }

        public string WorkingPath { get; set; }
    }

    public static class SoftwareModel
    {
        /// <summary>Folder of update files that name none of their own.</summary>
        public static string DefaultTempFolderString => Path.Combine(Path.GetTempPath(), "Updates");
    }
}
