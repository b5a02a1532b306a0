using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using FluentFTP;
using FluentFTP.Exceptions;
using MileRex.Model.Shared.Enums;
using MileRex.Model.Shared.Exceptions;
using MileRex.Model.Shared.Ini.AutoRenew;
using MileRex.Model.Shared.Localization;

namespace MileRex.Model.Shared.Ftp
{
    /// <summary>
    /// Reads and downloads the files of a distribution on its FTP server (FluentFTP).
    /// </summary>
    public class FtpDistribNavigator : IDisposable
    {
        /// <summary>Name of the versions list at the root of a distribution.</summary>
        public const string ListFileName = "Versions.ini";

        private AsyncFtpClient _client;

        public FtpDistribNavigator(HostDistribSource host)
        {
            SwitchToHost(host);
        }

        public FtpDistribNavigator(IAutoRenewIni autoRenewIni) : this(HostDistribSource.BuildFromSource(autoRenewIni.DownloadSource, OSRouteMode.OSRouteModeOff))
        {
        }

        public HostDistribSource DistribHost { get; private set; }

        public FtpTransfer CurrentTransfer { get; } = new FtpTransfer();

        public void SwitchToHost(HostDistribSource host)
        {
            _client?.Dispose();
            DistribHost = host;
            _client = new AsyncFtpClient(host.Host, host.Login, host.Password, host.Port);
        }

        /// <summary>Drops the connection; the next call connects again.</summary>
        public void ReloadConnection() => SwitchToHost(DistribHost);

        /// <summary>
        /// Paths of all files under the folder, relative to it. isTimeout tells that the server did not
        /// answer in time; the list is then empty.
        /// </summary>
        public IEnumerable<string> GetAllFilesNamesIn(string folder, out bool isTimeout)
        {
            isTimeout = false;
            try
            {
                using var cancel = new CancellationTokenSource(_client.Config.ReadTimeout);
                Connect(cancel.Token);
                var root = folder.TrimEnd('/') + "/";
                return _client.GetListing(folder, FtpListOption.Recursive, cancel.Token).GetAwaiter().GetResult()
                    .Where(m => m.Type == FtpObjectType.File)
                    .Select(m => m.FullName.StartsWith(root) ? m.FullName.Substring(root.Length) : m.Name).ToList();
            }
            catch (OperationCanceledException)
            {
                isTimeout = true;
                return new List<string>();
            }
        }

        /// <summary>The folders named name in the folder source.</summary>
        public IEnumerable<string> GetDirectoriesNamesIn(string source, string name) =>
            GetDirectoriesInfosIn(source).Where(m => m.FileName == name).Select(m => m.FullPath).ToList();

        /// <summary>The folders in the folder.</summary>
        public IEnumerable<FtpDirectoryItem> GetDirectoriesInfosIn(string folder)
        {
            Connect(CancellationToken.None);
            return _client.GetListing(folder).GetAwaiter().GetResult().Where(m => m.Type == FtpObjectType.Directory)
                .Select(m => new FtpDirectoryItem(m.Name, m.FullName, m.Modified == DateTime.MinValue ? null : m.Modified)).ToList();
        }

        /// <summary>The count folders in the folder changed last, the latest first.</summary>
        public IEnumerable<FtpDirectoryItem> GetLastDirectoriesPathsWithModifyDatesAsync(string folder, int count) =>
            GetDirectoriesInfosIn(folder).OrderByDescending(m => m.ModifyDate).Take(count).ToList();

        /// <summary>
        /// The files on the server for the item, relative to the folder; with mustExist a missing one
        /// is a DownloadException.
        /// </summary>
        public IEnumerable<string> GetSourceFilesFrom(string folder, IFileItem file, bool mustExist)
        {
            Connect(CancellationToken.None);
            var name = file.IsRemote && !string.IsNullOrEmpty(file.FullPath) ? file.FullPath : file.FileName;
            if (_client.FileExists(folder.TrimEnd('/') + "/" + name).GetAwaiter().GetResult())
                return new[] { name };
            if (mustExist)
                throw new DownloadException(Msg.RemoteFileAbsent(name));
            return Enumerable.Empty<string>();
        }

        /// <summary>
        /// Downloads a file of the distribution into the target folder. False when it failed or took
        /// longer than timeOut milliseconds; onCompleted runs after a download that succeeded.
        /// </summary>
        public bool DownloadFileWithTimeOut(string name, string targetDirectory, int timeOut, Action onCompleted)
        {
            var target = Path.Combine(targetDirectory, name);
            Directory.CreateDirectory(Path.GetDirectoryName(target));
            using var cancel = new CancellationTokenSource(timeOut);
            try
            {
                Connect(cancel.Token);
                var status = _client.DownloadFile(target, DistribHost.Source.TrimEnd('/') + "/" + name, FtpLocalExists.Overwrite, FtpVerify.None,
                    new ProgressReport(p => CurrentTransfer.Report((int)p.Progress, name)), cancel.Token).GetAwaiter().GetResult();
                if (status != FtpStatus.Success)
                    return false;
            }
            catch (Exception e) when (e is OperationCanceledException || e is FtpException || e is IOException || e is TimeoutException)
            {
                CurrentTransfer.Report(-1, name);
                if (File.Exists(target))
                    File.Delete(target);
                return false;
            }
            onCompleted?.Invoke();
            return true;
        }

        /// <summary>
        /// Downloads the versions list of the distribution into a temp file and gives its path.
        /// </summary>
        public string GetListFileFullPath()
        {
            var directory = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
            if (!DownloadFileWithTimeOut(ListFileName, directory, _client.Config.ReadTimeout, null))
                throw new DownloadException(Msg.RemoteFileAbsent(ListFileName));
            return Path.Combine(directory, ListFileName);
        }

        private void Connect(CancellationToken token)
        {
            if (!_client.IsConnected)
                _client.Connect(token).GetAwaiter().GetResult();
        }

        public void Dispose()
        {
            _client?.Dispose();
            _client = null;
        }

        private class ProgressReport : IProgress<FtpProgress>
        {
            private readonly Action<FtpProgress> _report;

            public ProgressReport(Action<FtpProgress> report) => _report = report;

            public void Report(FtpProgress value) => _report(value);
        }
    }

    public record FtpDirectoryItem(string FileName, string FullPath, DateTime? ModifyDate);

    /// <summary>
    /// The download under way: its progress in percent (100 done, -1 cancelled) by file name.
    /// </summary>
    public class FtpTransfer
    {
        public event EventHandler<DownloadProgressEventArgs> AsyncDownloadProgressChanged;

        internal void Report(int progressPercentage, string fileName) =>
            AsyncDownloadProgressChanged?.Invoke(this, new DownloadProgressEventArgs(progressPercentage, fileName));
    }

    public class DownloadProgressEventArgs : EventArgs
    {
        public DownloadProgressEventArgs(int progressPercentage, string fileName)
        {
            ProgressPercentage = progressPercentage;
            FileName = fileName;
        }

        public int ProgressPercentage { get; }

        public string FileName { get; }
    }
}
