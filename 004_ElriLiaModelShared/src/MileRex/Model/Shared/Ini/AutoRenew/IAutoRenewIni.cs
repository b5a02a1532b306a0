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
    }
}
