using System;
using System.IO;

namespace MileRex.Model.Shared
{
    /// <summary>
    /// A temp folder whose files are grouped by the time they were stored: each Store makes a new
    /// group folder and names the file to write there.
    /// </summary>
    public class TempIOEntityTimedGrouped : IDisposable
    {
        private readonly string _root;
        private string _group;

        public TempIOEntityTimedGrouped(string root)
        {
            _root = root;
        }

        /// <summary>The file the last Store named.</summary>
        public string WriteFilePath { get; private set; }

        public void Store()
        {
            _group = Path.Combine(_root, $"{DateTime.Now:yyyyMMdd-HHmmss}-{Guid.NewGuid():N}");
            Directory.CreateDirectory(_group);
            WriteFilePath = Path.Combine(_group, "data");
        }

        /// <summary>A new group folder, as Store makes it.</summary>
        public string DateTimeUniqueCreateIfNotExist()
        {
            Store();
            return _group;
        }

        /// <summary>Removes the group of the last Store.</summary>
        public void Clear()
        {
            if (_group != null && Directory.Exists(_group))
                Directory.Delete(_group, true);
        }

        public void Dispose() => Clear();
    }
}
