using MileRex.Model.Shared.Ini.AutoRenew;

namespace MileRex.Model.Shared.Ini
{
    public class AutoRenewIni : IAutoRenewIni
    {
        public string CurrentProgramVersionName { get; set; }

        public Ftp.FtpDistribSource DownloadSource { get; set; }

        public Enums.RenewModeEnum RenewMode { get; set; }

        public string ProgramName { get; set; }

        public string ProgramPath24 { get; set; }

        public SoftDistributive SoftDistributive => new SoftDistributive(() => RenewMode, mode => RenewMode = mode);

        /// <summary>
        /// The settings of the program in folder: its version is the installed one, the download
        /// source the one of its AutoRenew.ini.
        /// </summary>
        public static AutoRenewIni Build(string folder) => new AutoRenewIni { CurrentProgramVersionName = new SetupIni(null, folder).LastVersion,
            ProgramName = new SetupIni(null, folder).RenewMask, ProgramPath24 = folder,
            DownloadSource = ((IAutoRenewIni)new AutoRenewIniRegistry(folder)).DownloadSource };
    }
}
