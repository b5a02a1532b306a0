/*
 * Update starter. In automation mode it only checks whether the download-install button applies;
 * otherwise it shows the update form and waits. Outside automation it loops: it reads the remote
 * list and downloads files, and while the ini says another renew follows, it runs the renew setup
 * and reloads the ini. Every exception leaving Start first calls SendAutomationData on _updateItem
 * when that field is not null. Known types are then rethrown and the rest wrapped in
 * SomeErrorsException. PrepareRenewStatus builds a waiting message and, in history-update mode,
 * may rewrite the next ini from server folder dates.
 */
using System;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using MileRex.Model.Shared;
using MileRex.Model.Shared.Agents;
using MileRex.Model.Shared.Enums;
using MileRex.Model.Shared.Exceptions;
using MileRex.Model.Shared.Ftp;
using MileRex.Model.Shared.UIInteraction;
using ElriLia.Model.Shared.Automation;
using ElriLia.Model.Shared.ProgramInfo.FileItems;
using ElriLia.Model.Shared.Setup.FilesBags;
using ElriLia.Model.Shared.Setup.Starters.Runner;
using ElriLia.Shared.Extensions;

namespace ElriLia.Model.Shared.Setup.Starters
{
    public abstract class UpdateStarterBase : RemotableStarterBase<AutoRenewFilesBag, UpdateItem, UpdateItemsList>
    {
	    private readonly UpdateItem _updateItem;

        /// <summary>
        /// Returns 1 after showing the update form in automation mode, and 0 otherwise.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override async Task<int> Start()
        {
            try
            {
				var uiInteractionClass = new UIInteractionClass(_uiInteraction);

				if (uiInteractionClass.IsAutomationMode)
				{
					try
					{
						// When the button is enabled for this version with routing on, UI data is
						// cleared and 0 is returned without showing the form.
						if (ActionDefinitions.IsDownloadInstallButtonEnabledOnAutomationMode(_programPath, _autoRenewIni.CurrentProgramVersionName, OSRouteMode.OSRouteModeOn))
						{
							_uiInteraction.ClearData();

							return 0;
						}

						// The form name is sent inside angle brackets.
						_uiInteraction.SendData(ActionReceiverNames.ShowForm, "<" + ProgramInformation.UpdateFormName + ">");

						_uiInteraction.SendData(ActionReceiverNames.AbortServiceEvent, ActionDefinitions.AbortEventName.CannotBeNull());

						// Blocks until the UI allows continuing; the result is not checked.
						_uiInteraction.TryWaitToContinue();

						_uiInteraction.ClearData();

						return 1;
					}
					catch (ProgramCloseException)
					{

						throw;
					}
					catch (Exception exc)
					{
						throw new SomeErrorsException(exc);
					}
				}
				
				DownloadAndRenew(uiInteractionClass);
			}
			catch (ApiRetryConnectException exc)
			{
				_updateItem?.SendAutomationData();

				throw;
			}
			catch (ApiConnectException exc)
			{
				_updateItem?.SendAutomationData();

				throw;
			}
			catch (ConnectException exc)
			{
				_updateItem?.SendAutomationData();

				throw;
			}
			catch (ProgramCloseException exc)
            {
				_updateItem?.SendAutomationData();

				throw;
			}
			catch (RenewOriginException exc)
			{
				_updateItem?.SendAutomationData();

				throw;
			}
			catch (NotEnoughDiskSpaceOnExecutableDriveException exc)
			{
				_updateItem?.SendAutomationData();

				throw;
			}
			catch (NotEnoughDiskSpaceException exc)
			{
				_updateItem?.SendAutomationData();

				throw;
			}
			catch (DownloadException exc)
			{
				_updateItem?.SendAutomationData();

				throw;
			}
			catch (SetupParamException exc)
			{
				_updateItem?.SendAutomationData();

				throw;
			}
			catch (Exception exc)
            {
	            _updateItem?.SendAutomationData();

				throw new SomeErrorsException(exc);
            }

            return 0;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void DownloadAndRenew(UIInteractionClass actionInteraction)
        {
	        // At least one download pass always runs; the loop repeats only while RenewNext stays
	        // true after each reload.
	        while (true)
	        {
		        // The timeout flag from listing is discarded.
		        _filesBag.ReadRemoteFilesList(out _);

		        _filesBag.DownloadRemoteFiles(actionInteraction);

		        var isNextRenew = _autoRenewIni.RenewNext; // Признак, что это цикл обновления, а не просто загрузки.

		        _uiInteraction?.ClearData();

		        if (!isNextRenew) break;

		        // param1 is the executable path when the renew service is used, otherwise the
		        // null-value marker. autoRenewCheckOn follows UseRenewService, the start directory
		        // is RootLocation\MileRex, and the install directory is the current context path.
		        ExecuteSetup(_autoRenewIni.UseRenewService, SetupTaskEnum.RenewDistributionFiles, _autoRenewIni.UseRenewService ? ActionReceiverNames.ExecutableFilePath : ActionDefinitions.NullVlaue, string.Empty, _autoRenewIni.UseRenewService, true, Path.Combine(_autoRenewIni.RootLocation, "MileRex"), Runtime.Current.DirectoryProcessing.ContextPath, actionInteraction);

		        _autoRenewIni.ReLoad(); // Нужно, так как файл автообновления обновился.
	        }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void PrepareRenewStatus(UIInteractionClass m)
        {
	        // RenewNext selects the check message; otherwise the preparation message is used.
	        var status = _autoRenewIni.RenewNext ? "Подождите: выполняется проверка нового обновления" : "Подождите: выполняется подготовка обновления";

	        // Download-only mode is detected by comparing the history update file name to the
	        // origin name, ignoring case.
	        var isDownloadOnly = ProgramInformation.HistoryUpdateFileName.EqualsIgnoreCase(_autoRenewIni.OriginUpdatesFileName);

	        if (isDownloadOnly)
	        {
		        status = "Подождите: выполняется подготовка к установке";
	        }

	        // Status and the two flags are sent before any network call, so the UI updates even if
	        // the lookups below fail.
	        m.SendData(ActionReceiverNames.NameOfActualAction, status);
	        m.SendData(ActionReceiverNames.IsDownloadInstallButtonVisible, "0");
	        m.SendData(ActionReceiverNames.IsForcedServiceMode, "1");

	        // A separate navigator is built on the server distribution path with the ini's login
	        // and password.
	        var FtpNavigator = RemoteFtpClientProducer.Default.BuildDistribFtpNavigator(new FtpDistribSourceExtended(ActionDefinitions.ServerDistribPath, _autoRenewIni.DownloadSource.Login, _autoRenewIni.DownloadSource.Password), _oSRouteMode);

	        // Case-sensitive comparisons against lowercased constants, so OriginUpdatesFileName
	        // matches only if it is lowercase. The case runs only for the history name; every
	        // other value falls to default.
	        switch (ProgramInformation.NewUpdatesFileName.ToLower() == _autoRenewIni.OriginUpdatesFileName)
	        {
		        default:
			        break;

		        case false when ProgramInformation.HistoryUpdateFileName.ToLower() == _autoRenewIni.OriginUpdatesFileName:
		        {
			        // The first directory listed under the install versions folder is used; none
			        // leaves the status unchanged.
			        var remotePath = FtpNavigator.GetDirectoriesNamesIn(FtpNavigator.DistribHost.Source, ActionDefinitions.InstallVersionsDirectory24).FirstOrDefault();

			        if (string.IsNullOrWhiteSpace(remotePath)) break;

			        // The local list is reread so that ComputedRemoteUpdateMasterVersion reflects
			        // the current folder.
			        _filesBag.ReadExistingFilesList();

			        var remoteMasterVersion = _filesBag.ExistingFiles.ComputedRemoteUpdateMasterVersion;

			        var remoteMasterDirectory = FtpNavigator.GetDirectoriesInfosIn(remotePath).FirstOrDefault(m => m.FileName == remoteMasterVersion);

			        if (remoteMasterDirectory == null) break;

			        // Looks at the last two subfolders and takes the first one that has a modify
			        // date.
			        var remoteDirs = FtpNavigator.GetLastDirectoriesPathsWithModifyDatesAsync(remoteMasterDirectory.FullPath, 2);

			        var lastModifyDate = remoteDirs.FirstOrDefault(j => j.ModifyDate != null)?.ModifyDate;

			        if (lastModifyDate == null) break;

			        var currentModifyDate = AutoRenewServices.FetchCurUpdateDate(_autoRenewIni.ProgramPath24);

			        if (currentModifyDate == null) break;

			        // Example: on the same day, server 10:00:45 against local 10:00:10 differs by
			        // 35 s, which is over 30, so the folder counts as rewritten; a 20 s gap does
			        // not. Any later server date counts whatever the time.
			        var isRewrittenByServer = lastModifyDate.Value.Date > currentModifyDate.Value.Date || 
			                                 (lastModifyDate.Value.Date == currentModifyDate.Value.Date && (lastModifyDate.Value.TimeOfDay - currentModifyDate.Value.TimeOfDay).TotalSeconds > 30);

			        if (isRewrittenByServer)
			        {
				        status = "Подождите: выполняется подготовка к повторной установке";

				        // Switches the next ini to the new updates file name, so a reinstall
				        // follows.
				        _autoRenewIni.RewriteNextIni(ProgramInformation.NewUpdatesFileName);
			        }

			        break;
		        }
	        }

	        // Sent again, since the reinstall branch may have changed the status.
	        m.SendData(ActionReceiverNames.NameOfActualAction, status);
        }
	}
}
