using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using NLog;

namespace MileRex.Model.Setup.Helpers
{
    /// <summary>
    /// The files an update brings, in the order they are installed. Its file in the program folder
    /// (UpdQueue.lst) lists what an update that did not end still had to install.
    /// </summary>
    public class UpdateQueue
    {
        public const string UpdQueueFileName = "UpdQueue.lst";
        private readonly string _directory;

        public UpdateQueue(string directory, IEnumerable<string> files)
        {
            _directory = directory;
            FullList = files.ToList();
        }

        public List<string> FullList { get; }

        public string FilePath(string fileName) => Path.Combine(_directory, fileName);

        public void CreateFileFromList(string fileName, IEnumerable<string> list) => File.WriteAllLines(FilePath(fileName), list);
    }

    /// <summary>
    /// Removes what updates leave in a program folder.
    /// </summary>
    public class Unpaker
    {
        /// <summary>
        /// Deletes the leftovers among the named files of the folder: temporary lists (~…) and update
        /// files (*.rn?).
        /// </summary>
        public void DeleteRedundantFiles(DirectoryInfo directory, string[] fileNames)
        {
            foreach (var name in fileNames.Where(m => m.StartsWith("~") || Path.GetExtension(m).StartsWith(".rn", StringComparison.OrdinalIgnoreCase)))
            {
                var path = Path.Combine(directory.FullName, name);
                if (File.Exists(path))
                    File.Delete(path);
            }
        }
    }

    public static class Globals
    {
        public static Logger Logger { get; } = LogManager.GetLogger("Setup");

        /// <summary>Whether log lines carry the stack they were written from.</summary>
        public static bool StackChecker { get; set; }
    }

    public static class StackTraceTool
    {
        public static string Trace(bool withStack) => withStack ? Environment.NewLine + Environment.StackTrace : string.Empty;
    }
}
