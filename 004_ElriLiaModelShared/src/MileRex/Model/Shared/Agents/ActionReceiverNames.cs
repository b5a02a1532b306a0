namespace MileRex.Model.Shared.Agents
{
    /// <summary>
    /// Keys of the data a starter sends to its interaction.
    /// </summary>
    public static class ActionReceiverNames
    {
        public const string NameOfActualAction = "NameOfActualAction";
        public const string ExtendedDownloadPercentage = "ExtendedDownloadPercentage";
        public const string CurrentDownloadedFile = "CurrentDownloadedFile";
    }

    public static class ActionDefinitions
    {
        /// <summary>Name of the cross-process event that tells the other side of a setup to abort.</summary>
        public const string AbortEventName = "MileRex_SetupAbort";
    }

    public static class ViewNameDefinitions
    {
        public const string ProgressViewName = "ProgressView";
    }
}
