/*
 * Builds program info objects for a set of product ids, first from the local versions
 * configuration and then, unless only local data is asked for, from a packed products file fetched
 * from the server or read from a configured path. RefreshCommons must run before Load, since Load
 * and FillFromSetupIni index the product dictionary that only RefreshCommons fills. Each Load call
 * asks a temp-folder group under the log directory for a date-time-unique folder, and Dispose
 * disposes that group.
 */
using MileRex.Model.Shared;
using MileRex.Model.Shared.Ftp;
using MileRex.Model.Shared.PackedIniFile.Classes;
using MileRex.Model.Shared.UIInteraction;
using MileRex.Model.Shared.UIInteraction.Interfaces;
using MileRex.Model.Shared.VersionsStuff;
using Ralvenor.Localization;
using ElriLia.Model.Shared.Logger;
using ElriLia.Model.Shared.Setup;
using MileRex.Model.Shared.Ini;
using MileRex.Model.Shared.Ini.AutoRenew;
using MileRex.Model.Shared.VdSettings;
using NLog;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using ElriLia.Model.Shared.ProgramInfo.FileItems;

namespace ElriLia.Model.Shared.ProgramInfo
{
	public class ProgramInfoLoader : IDisposable
	{
		private readonly NLog.Logger logger = LogManager.GetCurrentClassLogger();
		protected readonly TempIOEntityTimedGrouped _logJournalTempDir;
		readonly UIInteractionClass _uiInteraction;
		readonly IAutoRenewIni _autoRenewIni;

		MileRex.Model.Shared.Ini.VersionsIni _versionsIni;
		FileRefresher _verIniRefresher, _prodIniRefresher;
		MileRex.Model.Shared.Ini.RenewIniList _renewIniList;
		bool _loadVersions;
		string _versionsIniFileName;
		GlobalIniList _globalIni, _globalCfg;
		Dictionary<string, ProductsIniItem> _productIniList;

		public ProgramInfoLoader(
			IAutoRenewIni autoRenewIni,
			UIInteractionClass uIInteraction,
			MileRex.Model.Shared.Ini.VersionsIni versionsIni = null)
		{
			// A null auto-renew source falls back to a default one, and a null versions
			// configuration to one built from "~"; the file name is kept to find its template copy
			// later.
			_autoRenewIni = autoRenewIni ?? new AutoRenewIni();
			if (versionsIni == null)
				versionsIni = new MileRex.Model.Shared.Ini.VersionsIni("~");
			_uiInteraction = uIInteraction;
			_versionsIni = versionsIni;
			_versionsIniFileName = Path.GetFileName(versionsIni.FilePath);
			_logJournalTempDir = new TempIOEntityTimedGrouped(SimpleLogger.Default.LogDir);
		}

		public void RefreshCommons()
		{
            // Each part reloads only when its refresher reports a change; the dictionary is keyed
            // by ProductId, so a duplicate id makes ToDictionary throw. The renew list is re-read
            // every call.
            if (VerIniRefresher.NeedRefresh()) _versionsIni.Reload();
			if (ProdIniRefresher.NeedRefresh()) _productIniList = _versionsIni.Load().ToDictionary(x => x.ProductId);

			_renewIniList = _versionsIni.GetIni<RenewIniList>(MileRex.Model.Shared.Ini.VersionsIni.ConfigFileType.Renew);
		}

		/// <summary>
		/// Created on first use and reused after, so the watched paths are those of the
		/// configuration at that moment.
		/// </summary>
		FileRefresher VerIniRefresher => _verIniRefresher ?? (_verIniRefresher = new FileRefresher(Path.Combine(_versionsIni.TemplateDir, _versionsIniFileName)));
		FileRefresher ProdIniRefresher => _prodIniRefresher ?? (_prodIniRefresher = new FileRefresher(_versionsIni.ProductConfigPath));

		public ProgramInfoLoader(UIInteractionClass uIInteraction) : this(null, uIInteraction)
		{ }


		public async Task<T[]> LoadAsync<T>(string[] programIds,
			bool localOnly = false, IProgressInteraction progress=null, bool loadAvailUpdatesList = false,
			List<string> outLoadErrors = null) where T:ProgramInfoLight,new()
		{
			// Runs the synchronous Load on a background task, which also fills any error list
			// passed in.
			return await Task.Factory.StartNew(() =>
			{
				return Load<T>(programIds, localOnly, progress, loadAvailUpdatesList, outLoadErrors);
			});
		}

		public T[] Load<T>(string[] programIds,
			bool localOnly = false, IProgressInteraction progress = null, bool loadAvailUpdatesList=false,
			List<string> outLoadErrors = null) where T : ProgramInfoLight, new()
		{
			var ralvenorTempDirEx = _logJournalTempDir.DateTimeUniqueCreateIfNotExist();

			MileRex.Model.Shared.Ini.VersionsIni versionsIni = _versionsIni;
			string error = null;
			progress?.SetText(Localizer.Instance[MainStringConstant.GettingLocalVersions]);
			var vis = _versionsIni.Load();
			var cubeIni = new GlobalIniList();
			var cubeCfg = new GlobalIniList();

			// cubeCfg is filled only when a version exists and its cube config is found; cubeIni
			// stays empty here.
			if (_versionsIni.VersionExists)
			{
				var ds = _versionsIni.Ds;
				if (_versionsIni.TryGetCubeCfg(null, ds, out string cubeDir, ralvenorTempDirEx))
				{
					cubeCfg = _versionsIni.GetCubeCfg(cubeDir);
				}
			}

			var ret = new List<T>();
			bool ___prepErrors = false;

			foreach(var progid in programIds)
			{

				var pif = ProgramInfoFactory.GetInfo<T>(progid, true);

				// DP4 and HOME are looked up by ProductId, all others by RalvenorProductId; with no
				// entry the factory's name is kept.
				if (pif.ProductId == "DP4")
				{
					if (_productIniList.ContainsKey("DP4"))
					{
						pif.FullName = _productIniList["DP4"].Line_Name;
					}
				}
				else if (pif.ProductId == "HOME")
				{
					if (_productIniList.ContainsKey("HOME"))
					{
						pif.FullName = _productIniList["HOME"].Line_Name;
					}
				}
				else if (_productIniList.ContainsKey(pif.RalvenorProductId))
					pif.FullName = _productIniList[pif.RalvenorProductId].Line_Name;

				// 484 << 20 is 484 MiB, that is 507,510,784 bytes.
				pif.InstalledExtraDiskSpaceRequired = 484 << 20;
				pif.IsABetaVersion = (versionsIni.ExtraInfo & VdSettingsExtraInfoEnum.IsABetaVersion) != 0;

				var instDir = versionsIni.TryGetProgramInstalledDir(pif.ProductId);
				if (!string.IsNullOrWhiteSpace(instDir))
				{
					pif.FullPath = instDir;
					pif.LocalFullPath = instDir;
					pif.IsLocallyInstalled = true;

					// Errors get the product id as prefix, e.g. "<DP4> msg", and are cleared
					// before the next program; without an error list the flag is still set for
					// logging.
					FillFromSetupIni(pif, versionsIni, ralvenorTempDirEx, cubeIni, cubeCfg, out error);

					if (!string.IsNullOrEmpty(error))
					{
						___prepErrors = true;
						if (outLoadErrors != null)
							outLoadErrors.Add($"<{pif.ProductId}> " + error);
						error = null;
					}
				}
				ret.Add(pif);
			}

			if (___prepErrors)
				logger.Error("Some errors, out argument 'loadErrors' is not null");

			if (outLoadErrors!=null && outLoadErrors.Count > 0)
				logger.Error("Some errors, out argument 'loadErrors' is not empty");

			// Local-only callers get the programs without any server access.
			if (localOnly)
				return ret.ToArray();


			var packedProductsIniPath = _autoRenewIni.PackedProductsIni;
			var netWorker = _autoRenewIni.NetWorker;
			progress?.SetText(Localizer.Instance[PIConst.GettingProgramsFromServer]);

			_renewIniList = versionsIni.GetIni<RenewIniList>(MileRex.Model.Shared.Ini.VersionsIni.ConfigFileType.Renew);

			MileRex.Model.Shared.Ini.PackedProductsIni productInfoLine;
			// With no configured local path the packed products file is downloaded from the global
			// config folder into this call's temp folder.
			if (string.IsNullOrEmpty(packedProductsIniPath))
			{
				var fileLoader = new NetFilesReceiver(netWorker);
				fileLoader.RemoteFolder = versionsIni.RootGlobalConfigDir;
				fileLoader.LocalFolder = ralvenorTempDirEx;
				fileLoader.NotifyFilesDownloading = false; //for speed
                fileLoader.AddRemoteFileHashOnly(PackedProductsIni.DefaultIniFileName); //remote file must be hashed
                fileLoader.RootLocalDir = EnvData.WorkingDirectory;
				var ppii = new PackedProductsIni();
				// productInfoLine is the object set as ppii's description before Open reads the
				// downloaded bytes.
				ppii.PackedIniDescription = productInfoLine = new MileRex.Model.Shared.Ini.PackedProductsIni();

				if (fileLoader.DownloadFile(true))
				{
					var kkk = File.ReadAllBytes(fileLoader.TempFiles.First().Value);
					ppii.Open(kkk, true);
				}
				else 
				{
					// On a failed download the connection is reloaded and programs come back with
					// local data only.
					logger.Error(fileLoader.ErrorString);
					netWorker.ReloadConnection();
					return ret.ToArray();
				}
			}
			else
			{
				productInfoLine = new PackedProductsIni();
				if (!productInfoLine.OpenFromFile(packedProductsIniPath, true))
				{
					logger.Error($"cannot load local product info <{packedProductsIniPath}>");
					return ret.ToArray();
				}
			}


			foreach (var item in ret)
			{
                // Products missing from the packed file are logged and skipped, keeping any
                // PackedProductIni set locally; found ones replace it before gp runs.
                var pii0 = productInfoLine[item.ProductId];
                if (pii0 == null)
                {
					logger.Error($"cannot find product id <{item.ProductId}>");
					continue;
				}
                item.PackedProductIni = pii0;
                item.gp();
			}

			return ret.ToArray();
		}

		private void FillFromSetupIni<T>(T programInfo, 
			MileRex.Model.Shared.Ini.VersionsIni versionsIni,
			string RALVENORDriveEx,
			GlobalIniList ralvenorIni, GlobalIniList ralvenorCfg,
			out string error) where T : ProgramInfoLight
		{
			
			// Only the dictionary entry for the ProductId is used; error is always null on return.
			if (_productIniList.TryGetValue(programInfo.ProductId, out var p))
            {
				programInfo.PackedProductIni = p;
			}
			error = null;
		}

		public void Dispose()
		{
			_logJournalTempDir.Dispose();
		}
    }

}
