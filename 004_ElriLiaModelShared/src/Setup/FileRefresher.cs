/*
 * Throttles the download of one remote file. Each call fetches the file through a new FTP
 * navigator and writes it to the target path, but only when the refresh interval has passed since
 * the previous write.
 */
using System;
using MileRex.Model.Shared.Ftp;
using MileRex.Model.Shared.Ini.AutoRenew;

namespace ElriLia.Model.Shared.Setup;

public partial class FileRefresher
{
    private readonly TimeSpan _refreshTimeSpan;
    private DateTime _lastDateTime;
    private readonly Func<FtpDistribNavigator, string> _getFileFunc;
    private readonly IAutoRenewIni _autoRenewIni;
    private readonly string _targetFullFileName;
    private object _lockObj;

    public FileRefresher(Func<FtpDistribNavigator, string> getFileFunc, string targetFullFileName, TimeSpan rereshTimeSpan, IAutoRenewIni autoRenewIni)
    {
        _refreshTimeSpan = rereshTimeSpan;
        _getFileFunc = getFileFunc;
        _targetFullFileName = targetFullFileName;
        _autoRenewIni = autoRenewIni;
    }
    public string TargetFullFileName => _targetFullFileName;

    /// <summary>
    /// Returns 0 after a download and 1 when skipped. _lastDateTime starts at DateTime.MinValue, so
    /// the first call always downloads; it is set only after the write, so the interval counts from
    /// the end of the download.
    /// </summary>
    public int AttemptRefresh()
    {
        var nowDateTime = DateTime.Now;
        if (_lastDateTime + _refreshTimeSpan <= nowDateTime)
        {
            string listFullRemoteFilePathLocked = _getFileFunc(new FtpDistribNavigator(_autoRenewIni));
            FileRepair fileRepair = new();
            fileRepair.TryWriteReadOnly(listFullRemoteFilePathLocked, _targetFullFileName);
            _lastDateTime = DateTime.Now;
            return 0;
        }

        return 1;
    }
}
