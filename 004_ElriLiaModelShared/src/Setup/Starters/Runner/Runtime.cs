namespace ElriLia.Model.Shared.Setup.Starters.Runner
{
    /// <summary>
    /// What the running setup works on.
    /// </summary>
    public class Runtime
    {
        public static Runtime Current { get; } = new Runtime();

        public DirectoryProcessing DirectoryProcessing { get; } = new DirectoryProcessing();
    }

    public class DirectoryProcessing
    {
        /// <summary>The program folder of the current run.</summary>
        public string ContextPath => Controller.Run.InstallDirectory;
    }
}
