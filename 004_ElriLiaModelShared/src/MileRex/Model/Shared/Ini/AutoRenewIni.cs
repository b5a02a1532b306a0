using MileRex.Model.Shared.Ini.AutoRenew;

namespace MileRex.Model.Shared.Ini
{
    /// <summary>
    /// Settings held in memory and filled by Build. The setters change only this object, while
    /// RewriteNextIni writes AutoRenew.ini in ProgramPath24.
    /// </summary>
    public class AutoRenewIni : IAutoRenewIni
    {
        public string CurrentProgramVersionName { get; set; }

        public Ftp.FtpDistribSource DownloadSource { get; set; }

        /// <summary>
        /// Build and ReLoad never set RenewMode, so it keeps what was assigned or the enum default.
        /// </summary>
        public Enums.RenewModeEnum RenewMode { get; set; }

        public string ProgramName { get; set; }

        public string ProgramPath24 { get; set; }

        public bool UseRenewService { get; set; }

        public bool RenewNext { get; set; }

        public string OriginUpdatesFileName { get; set; }

        public string RootLocation { get; set; }

        /// <summary>
        /// Follows another updates list; the settings file of the program folder keeps it.
        /// </summary>
        public void RewriteNextIni(string updatesFileName)
        {
            ((IAutoRenewIni)new AutoRenewIniRegistry(ProgramPath24)).RewriteNextIni(updatesFileName);
            // Reread so this object shows RenewNext as true and the new updates file.
            ReLoad();
        }

        public void ReLoad()
        {
            // ProgramName, PackedProductsIni and RenewMode are not refreshed here.
            var loaded = Build(ProgramPath24);
            CurrentProgramVersionName = loaded.CurrentProgramVersionName;
            // NetWorker, once built, keeps the source it was first built with.
            DownloadSource = loaded.DownloadSource;
            UseRenewService = loaded.UseRenewService;
            RenewNext = loaded.RenewNext;
            OriginUpdatesFileName = loaded.OriginUpdatesFileName;
            RootLocation = loaded.RootLocation;
        }

        public string PackedProductsIni { get; set; }

        /// <summary>The vendor's updates site without a download source.</summary>
        public Ftp.FtpDistribNavigator NetWorker => _netWorker ??= new Ftp.FtpDistribNavigator(Ftp.HostDistribSource.BuildFromSource(
            DownloadSource ?? new Ftp.FtpDistribSource(CommonInfo.UpdatesFtp, null, null), Enums.OSRouteMode.OSRouteModeOff));

        private Ftp.FtpDistribNavigator _netWorker;

        /// <summary>
        /// Reads and writes the RenewMode property only; the file is not touched.
        /// </summary>
        public SoftDistributive SoftDistributive => new SoftDistributive(() => RenewMode, mode => RenewMode = mode);

        /// <summary>
        /// The settings of the program in folder: its version is the installed one, the rest as its
        /// AutoRenew.ini gives them.
        /// </summary>
        public static AutoRenewIni Build(string folder)
        {
            // Typed as the interface to get the FTP source rather than the registry's Source
            // string.
            IAutoRenewIni settings = new AutoRenewIniRegistry(folder);
            var setupIni = new SetupIni(null, folder);
            // The version comes from [Installed] in Setup.ini, so it is null for a folder without
            // an install.
            return new AutoRenewIni { CurrentProgramVersionName = setupIni.LastVersion, ProgramName = setupIni.RenewMask, ProgramPath24 = folder,
                DownloadSource = settings.DownloadSource, UseRenewService = settings.UseRenewService, RenewNext = settings.RenewNext,
                OriginUpdatesFileName = settings.OriginUpdatesFileName, RootLocation = settings.RootLocation };
        }
    }
}
