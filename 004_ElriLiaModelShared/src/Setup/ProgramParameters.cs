using MileRex.Model.Shared.LogJournals;

namespace ElriLia.Model.Shared.Setup
{
    /// <summary>
    /// The parameters of the current setup run as the renew tools read them.
    /// </summary>
    public static class ProgramParameters
    {
        public static string ProgramId => Controller.Run.ProgramId;

        public static bool DebugEmulation => Controller.Run.DebugEmulation;

        public static int RenewWaitTimeout => Controller.Run.RenewWaitTimeout;

        public static string CloseLinkedApps => Controller.Run.CloseLinkedApps;

        /// <summary>Writes the request of a task to the journal (the log).</summary>
        public static void SaveEventLog(LogJournalItem logJournalItem) =>
            logJournalItem.Write($"{logJournalItem.RequestName}: {string.Join("; ", logJournalItem.Request)}");
    }
}
