namespace MileRex.Model.Shared.Ini.AutoRenew
{
    /// <summary>
    /// The auto-renew settings of a program; two settings objects are equal when they hold the
    /// same values.
    /// </summary>
    public interface IAutoRenewIni
    {
        /// <summary>Name of the program version the renewals start from.</summary>
        string CurrentProgramVersionName { get; set; }

        /// <summary>The FTP distribution the updates are downloaded from.</summary>
        Ftp.FtpDistribSource DownloadSource { get; }

        SoftDistributive SoftDistributive { get; }

        /// <summary>The renew mask of the program's update files.</summary>
        string ProgramName { get; }

        /// <summary>The program folder.</summary>
        string ProgramPath24 { get; }

        /// <summary>Whether the renew service runs the updates.</summary>
        bool UseRenewService { get; }

        /// <summary>Whether another renew pass follows the download.</summary>
        bool RenewNext { get; }

        /// <summary>The updates list the settings follow (ProgramInformation.NewUpdatesFileName or HistoryUpdateFileName).</summary>
        string OriginUpdatesFileName { get; }

        /// <summary>The folder the renew tools are under.</summary>
        string RootLocation { get; }

        /// <summary>Follows another updates list from the next pass on.</summary>
        void RewriteNextIni(string updatesFileName);

        /// <summary>Reads the settings again.</summary>
        void ReLoad();

        /// <summary>A local packed product catalogue; when not set it is downloaded from the distribution.</summary>
        string PackedProductsIni { get; }

        /// <summary>The connection to the FTP distribution.</summary>
        Ftp.FtpDistribNavigator NetWorker { get; }

        /// <summary>How the renewal runs on each system.</summary>
        RenewOperation RenewOperation => new RenewOperation(this);

        /// <summary>The files the renewal keeps in the program folder.</summary>
        SaveDirectories SaveDirectories => new SaveDirectories(ProgramPath24);
    }
}
