using System.IO;

namespace ElriLia.Model.Shared
{
    public class FileRepair
    {
        /// <summary>
        /// Copies source over target (a read-only target too) and leaves the target read-only.
        /// </summary>
        public void TryWriteReadOnly(string source, string target)
        {
            Directory.CreateDirectory(Path.GetDirectoryName(target));
            if (File.Exists(target))
                File.SetAttributes(target, FileAttributes.Normal);
            File.Copy(source, target, true);
            File.SetAttributes(target, FileAttributes.ReadOnly);
        }
    }
}
