using System.Linq;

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
        public const string ShowForm = "ShowForm";
        public const string AbortServiceEvent = "AbortServiceEvent";
        public const string IsDownloadInstallButtonVisible = "IsDownloadInstallButtonVisible";
        public const string IsForcedServiceMode = "IsForcedServiceMode";
        public const string ExecutableFilePath = "ExecutableFilePath";
    }

    public static class ActionDefinitions
    {
        /// <summary>Name of the cross-process event that tells the other side of a setup to abort.</summary>
        public const string AbortEventName = "MileRex_SetupAbort";

        /// <summary>The first setup parameter when there is none.</summary>
        public const string NullVlaue = "-";

        /// <summary>The folder of the install versions on the distribution server.</summary>
        public const string InstallVersionsDirectory24 = "versions";

        /// <summary>The vendor's distribution server.</summary>
        public static string ServerDistribPath => CommonInfo.UpdatesFtp;

        /// <summary>
        /// True when the updates of the version are downloaded already (beside the program folder), so
        /// they can be installed without showing the update form.
        /// </summary>
        public static bool IsDownloadInstallButtonEnabledOnAutomationMode(string programPath, string version, Enums.OSRouteMode oSRouteMode)
        {
            var updates = System.IO.Path.Combine(System.IO.Path.GetDirectoryName(System.IO.Path.GetFullPath(programPath)), ElriLia.Model.Shared.Setup.DirectoryMap.DefaultMainFileDistribDirectoryName,
                ElriLia.Model.Shared.Setup.DirectoryMap.UpdateDirectory, $"Updates-{version}", oSRouteMode == Enums.OSRouteMode.OSRouteModeOn ? (System.OperatingSystem.IsWindows() ? "windows" : "linux") : string.Empty);
            return System.IO.Directory.Exists(updates) && System.IO.Directory.EnumerateFiles(updates, "*.rn?").Any();
        }
    }

    public static class ViewNameDefinitions
    {
        public const string ProgressViewName = "ProgressView";
    }
}
