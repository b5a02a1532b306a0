using System.Collections.Generic;
using System.IO;
using MileRex.Model.Shared.Localization;
using NLog;

namespace MileRex.Model.Shared.Ftp
{
    /// <summary>
    /// Downloads files of a remote folder of the FTP distribution into a local folder (relative to
    /// RootLocalDir when not rooted).
    /// </summary>
    public class NetFilesReceiver
    {
        private static readonly Logger logger = LogManager.GetCurrentClassLogger();
        private const int TimeOut = 60000;
        private readonly FtpDistribNavigator _netWorker;
        private readonly List<string> _remoteFiles = new List<string>();

        public NetFilesReceiver(FtpDistribNavigator netWorker)
        {
            _netWorker = netWorker;
        }

        public string RemoteFolder { get; set; }

        public string LocalFolder { get; set; }

        public string RootLocalDir { get; set; }

        /// <summary>Logs each file as it is downloaded.</summary>
        public bool NotifyFilesDownloading { get; set; } = true;

        /// <summary>The downloaded files: remote name to local path.</summary>
        public Dictionary<string, string> TempFiles { get; } = new Dictionary<string, string>();

        public string ErrorString { get; private set; }

        /// <summary>
        /// Adds a file that is taken as it comes, with no size or date check: its content carries
        /// its own hash, which its reader checks.
        /// </summary>
        public void AddRemoteFileHashOnly(string fileName) => _remoteFiles.Add(fileName);

        /// <summary>
        /// Downloads the files added; false at the first that cannot be had (ErrorString tells it),
        /// or, unless stopOnError, when any could not.
        /// </summary>
        public bool DownloadFile(bool stopOnError)
        {
            var localFolder = Path.Combine(RootLocalDir ?? string.Empty, LocalFolder ?? string.Empty);
            foreach (var fileName in _remoteFiles)
            {
                var remote = string.IsNullOrEmpty(RemoteFolder) ? fileName : RemoteFolder.Trim('/') + "/" + fileName;
                if (NotifyFilesDownloading)
                    logger.Info($"downloading {remote}");
                if (_netWorker.DownloadFileWithTimeOut(remote, localFolder, TimeOut, null))
                    TempFiles[fileName] = Path.Combine(localFolder, remote);
                else
                {
                    ErrorString = Msg.RemoteFileAbsent(remote);
                    if (stopOnError)
                        return false;
                }
            }
            return ErrorString == null;
        }
    }
}
