/*
 * Base for holding local and remote distribution file lists and downloading the remote files
 * through a distribution navigator. A derived class supplies the remote source, the target folder
 * and the factories that turn names into items and lists. ExistingFiles reads the local list
 * lazily. RemoteFiles is filled only by ReadRemoteFilesList, and DownloadRemoteFiles reads it, so
 * the remote list must be read first. Files already present or marked deleted are skipped, and a
 * failed download ends the run with a TimeoutException. Dispose releases the navigator.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text.RegularExpressions;
using MileRex.Model.Shared.Ext;
using MileRex.Model.Shared;
using MileRex.Model.Shared.Agents;
using MileRex.Model.Shared.Agents.Handlers;
using MileRex.Model.Shared.Enums;
using MileRex.Model.Shared.Ftp;
using MileRex.Model.Shared.Ini;
using MileRex.Model.Shared.Ini.AutoRenew;
using MileRex.Model.Shared.UIInteraction;
using ElriLia.Model.Shared.Logger;
using ElriLia.Model.Shared.ProgramInfo.FileItems;

namespace ElriLia.Model.Shared.Setup.FilesBags
{
    /// <summary>
    /// T is the file item type; TList is the list type that the factory overrides build.
    /// </summary>
    public abstract class FilesBagBase<T, TList> : IDisposable
		where T : IFileItem
		where TList : FileItemsListBase<T>, new()
	{
		private static readonly NLog.Logger logger = SimpleLogger.Default;
		private TList _existingUpdateItems;
		private TList _remoteUpdateItems;
		protected DirectoryMap _directoryMap;
        protected FtpDistribNavigator _distribNavigator;
        protected UIInteractionClass _uiInteraction;
        private OSRouteMode _oSRouteMode;
        protected IAutoRenewIni _autoRenewIni;
        protected string _programId;
        private EventHandler<DownloadProgressEventArgs> _progressHandler;

        public abstract string TargetSaveDirectory { get; }

        protected abstract FtpDistribSource FtpDistribSource { get; }

        protected abstract TList BuildFileItemsList(IEnumerable<T> items);

        protected abstract T BuildFileItem(string fileName, bool isRemote, string fullPath);

		[MethodImpl(MethodImplOptions.NoInlining)]
		public FilesBagBase(string programId, string programLastVersion, DirectoryMap directoryMap, IAutoRenewIni autoRenewIni, RenewIniList renewIniList, UIInteractionClass uiInteraction, OSRouteMode oSRouteMode)
        {
	        _directoryMap = directoryMap;

	        _programId = programId;

	        ProgramLastVersion = programLastVersion;

	        _autoRenewIni = autoRenewIni;

	        _oSRouteMode = oSRouteMode;

			_uiInteraction = uiInteraction;


			// FtpDistribSource is read only after the other fields are assigned, so an override
			// may use _autoRenewIni or _directoryMap.
			_distribNavigator = new FtpDistribNavigator(HostDistribSource.BuildFromSource(FtpDistribSource, oSRouteMode));
		}

		public string ProgramLastVersion { get; }

		public TList ExistingFiles
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				// Loaded on first access only; after that the cached list is returned until
				// ReadExistingFilesList is called again.
				if (_existingUpdateItems ==null)
				{
					ReadExistingFilesList();
				}

				return _existingUpdateItems;
			}
		}

        public TList RemoteFiles
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				// Null until ReadRemoteFilesList has run.
				return _remoteUpdateItems;
			}
		}

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void ReadExistingFilesList()
        {
	        // Replaces the cached local list, so callers use this to refresh ExistingFiles after
	        // the folder changes.
	        _existingUpdateItems = DoReadExistingFilesList();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        protected virtual TList DoReadExistingFilesList()
        {
			var fileListProvider = new FileListProvider();

			// The base reader scans the main distribution folder, not TargetSaveDirectory. Each
			// item is named by its bare file name and keeps the full path.
			var locFiles = fileListProvider.GetFiles(_directoryMap.TargetSaveDistrMainDirectory);

			var listForPack = from f in locFiles let fileItemBag = BuildFileItem(Path.GetFileName(f), false, f) select fileItemBag;

			return BuildFileItemsList(listForPack.ToList());
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		protected virtual TList DoReadExistingFilesList(string targetSaveDirectory)
		{
			// Ignores the folder argument and returns an empty list.
			return BuildFileItemsList(new List<T>());
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void ReadRemoteFilesList(out bool isTimeout)
		{
			// The host source is rebuilt on every call, so changes to FtpDistribSource, such as an
			// edited download path, take effect before listing.
			var currentHostDistribSource = HostDistribSource.BuildFromSource(FtpDistribSource, _oSRouteMode);

			_distribNavigator.SwitchToHost(currentHostDistribSource);

			isTimeout = false;

			// Only names matching the OnlyUpdatableFiles pattern are kept; isTimeout is whatever
			// the navigator reports for the listing.
			var remoteFiles = _distribNavigator.GetAllFilesNamesIn(_distribNavigator.DistribHost.Source, out isTimeout).Where(m => Regex.IsMatch(m, ProgramInformation.OnlyUpdatableFiles)).ToList();

			var listForPack = (from f in remoteFiles let fileItemBag = BuildFileItem(Path.GetFileName(f), true, f) select fileItemBag);

			_remoteUpdateItems = BuildFileItemsList(listForPack.ToList());
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void DownloadRemoteFiles(UIInteractionClass actionInteractionClass)
		{
			DownloadRemoteFiles(actionInteractionClass, null);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void DownloadRemoteFiles(UIInteractionClass actionInteractionClass, IEnumerable<T> filesToDownload, bool remoteOnly = false)
		{
			// Reading ExistingFiles here loads the local list if it was not loaded yet, since the
			// download loop below consults it.
			var ft1 = ExistingFiles;

			var rm2 = RemoteFiles;

			// The size shown is the sum of Length over RemoteFiles converted to megabytes;
			// RemoteFiles must already be filled.
			_uiInteraction?.SendData(ActionReceiverNames.NameOfActualAction, "Начало скачивания: " + $"версия установки={_directoryMap.CurrentProgramVersionName} размер файлов для загрузки={Utils.ConvertBytesToMegabytes(RemoteFiles.Sum(m => m.Length))}Mb");

			// forDownload is the RemoteFiles list object itself, so clearing and refilling it also
			// replaces the cached remote list.
			var forDownload = RemoteFiles;

			if (filesToDownload != null)
			{
				forDownload.Clear();

				forDownload.AddRangeRep(filesToDownload);
			}

			// Progress callback: 100 selects the completed text, -1 the canceled text, and any
			// other value the per-file progress text. The percentage and file name are also sent
			// to the UI. It always returns 0.
			var funcAsyncFileDownloadProgressCallback = new Func<int, string, int>((progressPercentage, fileName) =>
			{
				var completedModifiedStr = $".actualAction.Download.{ProgramInformation.AsyncDownloadCompleted}";

				var canceledModifiedStr = $".actualAction.Download.{ProgramInformation.AsyncDownloadCanceled}";

				var actionStr = $".actualAction.Download.{ProgramInformation.DownloadProgressChanged}_{fileName}";

				// The per-file resource key is used only for names containing the updater package
				// name; other files use the generic actual-action key.
				if (!fileName.ToLower().Contains(ProgramInformation.RalvenorUpdaterPackageFileName))
				{
					actionStr = ActionReceiverNames.NameOfActualAction;
				}

				var completedStr = ActionResourceMan.Instance.GetString(completedModifiedStr);

				var canceledStr = ActionResourceMan.Instance.GetString(canceledModifiedStr);

				var mes = ActionResourceMan.Instance.GetString(actionStr);

                mes = mes.TieToDelimited(fileName).TieToSpaceDelimited();

                // Example: progressPercentage 100 gives completedStr, -1 gives canceledStr, and 42
                // gives the progress message built for fileName.
                var mesDelimited = progressPercentage == 100 ? completedStr : (progressPercentage == -1 ? canceledStr : mes);

                _uiInteraction.SendData(ActionReceiverNames.NameOfActualAction, mesDelimited);
                _uiInteraction.SendData(ActionReceiverNames.ExtendedDownloadPercentage, progressPercentage.ToString());
                _uiInteraction.SendData(ActionReceiverNames.CurrentDownloadedFile, fileName);

				if (_uiInteraction.IsServiceMode)
				{
					logger.Debug($"{progressPercentage} {fileName}");
				}

				return 0;
			});

			// The previous handler is detached before the new one is attached, so repeated calls
			// never leave more than one of these handlers on the transfer.
			if (_distribNavigator.CurrentTransfer != null)
			{
				_distribNavigator.CurrentTransfer.AsyncDownloadProgressChanged -= _progressHandler;
				_progressHandler = (s, e) => funcAsyncFileDownloadProgressCallback(e.ProgressPercentage, e.FileName);
				_distribNavigator.CurrentTransfer.AsyncDownloadProgressChanged += _progressHandler;
			}

			foreach (var file in forDownload)
			{
				// Each source file name returned for the item by the navigator is downloaded in
				// turn.
				foreach (var updatesIni in remoteOnly ? _distribNavigator.GetSourceFilesFrom(_distribNavigator.DistribHost.Source, file, true) : ExistingFiles.All(m => m.ShortName != file.ShortName) ? _distribNavigator.GetSourceFilesFrom(_distribNavigator.DistribHost.Source, file, true) : _distribNavigator.GetSourceFilesFrom(_distribNavigator.DistribHost.Source, file, true))
				{
					bool result;

					// The timeout is 60,000 ms normally and 300,000 ms in service mode.
					var timeOut = !_uiInteraction.IsServiceMode ? 60 * 1000 : 5 * 60 * 1000;

					// A file already present in the update folder is skipped, so a repeated run
					// fetches only what is missing.
					if (File.Exists(Path.Combine(_directoryMap.TargetSaveDistrUpdateDirectory15.EnsureNotNull(), updatesIni)))
					{
						continue;
					}

					if (_directoryMap.IsFileDeleted(updatesIni))
					{
						continue;
					}

					logger.Debug($"скачивается файл={updatesIni} -> {_directoryMap.TargetSaveDistrUpdateDirectory15}");

					// On completion the callback is invoked with 100, which shows the completed
					// text for this file.
					result = _distribNavigator.DownloadFileWithTimeOut(updatesIni, _directoryMap.TargetSaveDistrUpdateDirectory15, timeOut, () =>
					{
						const int completed = 100;

						logger.Debug($"загрузка файла={updatesIni} окончена");

						funcAsyncFileDownloadProgressCallback(completed, updatesIni);
					});

					// A failed download ends the whole run with a TimeoutException, and later
					// files are not fetched.
					if (!result)
					{
						throw new TimeoutException();
					}
				}
			}
		}

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void Dispose()
        {
            _distribNavigator?.Dispose();
        }
    }
}
