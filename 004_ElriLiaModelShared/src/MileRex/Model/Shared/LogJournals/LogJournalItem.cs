using NLog;

namespace MileRex.Model.Shared.LogJournals
{
    public enum TaskType
    {
        Process,
        VerCheck,
        DistribBuild
    }

    /// <summary>
    /// One task in the setup journal (the log).
    /// </summary>
    public class LogJournalItem
    {
        private static readonly Logger logger = LogManager.GetCurrentClassLogger();

        /// <summary>Marks an install under way; it stays behind when the install did not end well.</summary>
        public static string BackPackTimeStampFile => System.IO.Path.Combine(System.IO.Path.GetTempPath(), "MileRex.backpack");

        public TaskType TaskType { get; set; }
        public string Title { get; set; }

        /// <summary>A request the task carried out, and its lines.</summary>
        public string RequestName { get; set; }
        public System.Collections.Generic.IEnumerable<string> Request { get; set; }

        public void Write(string text) => logger.Info($"{TaskType} {Title}: {text}");
    }

    /// <summary>
    /// A journal holding only the current task.
    /// </summary>
    public class EmptyJournalWrapper
    {
        public LogJournalItem CurTask { get; } = new LogJournalItem();

        public string TaskDycTitle
        {
            set => CurTask.Title = value;
        }
    }
}
