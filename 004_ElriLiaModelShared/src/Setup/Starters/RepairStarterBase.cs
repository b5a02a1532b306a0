/*
 * Runs a repair of the installed program. It loads the renew ini from the program path, builds the
 * current version name, downloads the needed files and applies them as a patch. Without a UI, or
 * in service mode, this runs straight away on the calling thread. Otherwise a progress splash is
 * opened, and a background task waits for it and hides it through the UI invoke path. The download
 * and patch then run inside the splash's using block. The listed setup exceptions are rethrown
 * unchanged and any other is wrapped in SomeErrorsException.
 */
using System;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using MileRex.Model.Shared.Agents;
using MileRex.Model.Shared.Exceptions;
using MileRex.Model.Shared.UIInteraction;
using ElriLia.Model.Shared.Setup.Starters.Runner;

namespace ElriLia.Model.Shared.Setup.Starters
{
    public abstract partial class RepairStarterBase : StarterBase
    {
        /// <summary>
        /// Returns 0 on every path that does not throw, including when nothing was downloaded.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override async Task<int> Start()
        {
            try
            {
                var uiInteractionClass = new UIInteractionClass(_uiInteraction);
                
                // With no UI, or in service mode, no splash is shown and the repair runs
                // synchronously.
                if (_uiInteraction == null || _uiInteraction.IsServiceMode)
                {
                    RunRepair(uiInteractionClass);

                    return 0;
                }

                // The splash is disposed only after the download and patch below have finished.
                using (var vaShowSplash = _windowManager.Get(ViewNameDefinitions.ProgressViewName))
                {
                    uiInteractionClass.SendData(ActionReceiverNames.NameOfActualAction, "Подождите: выполняется поиск нового обновления");

                    // The download below starts once this task has ended. It waits for the form
                    // to load and for the UI to allow continuing, then hides the splash on the UI
                    // thread.
                    var hideStartProductDistribPackSetupFormProgressTask = Task.Run(async () =>
                    {
                        try
                        {
                            // Spins until the splash form reports that it has loaded.
                            while (!vaShowSplash.IsFormLoaded)
                            {
                            }

                            // If the UI does not allow continuing, the task ends without hiding
                            // the splash; the download after the await still runs.
                            var bloaded = uiInteractionClass.TryWaitToContinue();

                            if (!bloaded) return;

                            await uiInteractionClass.InvokeAsync(() =>
                            {
                                var delegateFuncHideForm = () =>
                                {
                                    vaShowSplash.Hide();

                                    return true;
                                };

                                // The hide delegate is wrapped in a Func envelope, opened again
                                // under the name "Func", and called through the UI interaction
                                // object.
                                var ienvH = new EnvelopedResult2(EnvelopedParamsHelper.OpenEnvelope(EnvelopedParamsHelper.CreateEnvelope(ActionEnum.Func, TaskCrossDomainMethodMap.Build(delegateFuncHideForm), new object[] { "" }), "Func"));

                                ienvH.TryCallDelegate(uiInteractionClass);
                            });
                        }
                        catch (Exception exception)
                        {
	                        // Any failure while hiding the form starts a repair on this background
	                        // thread, before the download on the calling thread.
	                        RunRepair(uiInteractionClass);
                        }
                    });

                    await hideStartProductDistribPackSetupFormProgressTask;

                    // Loaded only after the hide task has finished, so loading never overlaps the
                    // splash handling.
                    var renewIni = RenewIni.Load(_programPath, RenewIni.FileName());

                    renewIni.BuildCurrentProgramVersionName();

                    var renewFilesInfos = new RenewFilesInfo(renewIni, _programPath, _uiInteraction);

                    // When the download reports false, UI data is cleared and Start returns 0
                    // without patching.
                    var isDownloaded = await renewFilesInfos.DownloadFiles(uiInteractionClass);

                    if (!isDownloaded)
                    {
                        _uiInteraction?.ClearData();

                        return 0;
                    }

                    // UI data is cleared before patching as well, so the patch runs without the
                    // download messages.
                    _uiInteraction?.ClearData();

                    var customPatch = new CustomPatch(new PatchDump(renewIni, _programPath), _uiInteraction);

                    customPatch.Patch(_ecern);
                }
            }
            catch (ConnectException exc)
            {
                throw;
            }
            catch (ProgramCloseException exc)
            {
                throw;
            }
            catch (RenewOriginException exc)
            {
                throw;
            }
            catch (DownloadException exc)
            {
                throw;
            }
            catch (SetupParamException exc)
            {
                throw;
            }
            catch (PatchingException exc)
            {
                throw;
            }
            catch (RepairException exc)
            {
                throw;
            }
            catch (Exception exc)
            {
                // Any exception not listed above, or derived from one of them, is wrapped in
                // SomeErrorsException.
                throw new SomeErrorsException(exc);
            }

            return 0;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void RunRepair(UIInteractionClass m)
        {
	        m.SendData(ActionReceiverNames.NameOfActualAction, "Выполняется анализ и коррекция данных восстановления станции.");

	        var renewIni = RenewIni.Load(_programPath, RenewIni.FileName());

	        renewIni.BuildCurrentProgramVersionName();

	        m.SendData(ActionReceiverNames.NameOfActualAction, "Выполняется загрузка необходимых файлов.");

	        var renewFilesInfos = new RenewFilesInfo(renewIni, _programPath, _uiInteraction);

	        // Blocks on the download task because RunRepair is synchronous and is also called from
	        // the background task.
	        var isDownloaded = renewFilesInfos.DownloadFiles(m).GetAwaiter().GetResult();

	        // Nothing is patched when the download reports false; unlike Start, UI data is not
	        // cleared here.
	        if (!isDownloaded)
	        {
		        return;
	        }

	        m.SendData(ActionReceiverNames.NameOfActualAction, "Выполняется применение патчей.");

	        var customPatch = new CustomPatch(new PatchDump(renewIni, _programPath), _uiInteraction);

	        customPatch.Patch(_ecern);
        }
    }
}
