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

        public TaskType TaskType { get; set; }
        public string Title { get; set; }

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
