/*
 * Starter for a station install. Without a UI, or in service mode, it corrects the distribution
 * folder of the current version in place. Otherwise it opens the splash and hides it from a
 * background task. It then sets the local ini's version name, and rewrites the download path, to
 * the version found in the temp STSetup folder. CorrectDistribution grants access to the versioned
 * Updates folder beside the program folder and runs DistribCorrector on it. It then sends a final
 * message and sleeps five seconds.
 */
using System;
using System.IO;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Threading.Tasks;
using MileRex.Model.Shared.Agents;
using MileRex.Model.Shared.Exceptions;
using MileRex.Model.Shared.FileServices;
using MileRex.Model.Shared.Ini;
using MileRex.Model.Shared.UIInteraction;
using ElriLia.Model.Shared.Setup.Starters.Runner;

namespace ElriLia.Model.Shared.Setup.Starters
{
	public abstract class StationInstallStarterBase : StarterBase
	{
		/// <summary>
		/// Resolved once per instance, when the starter is created.
		/// </summary>
		private string _tempDirectory = Path.GetTempPath();

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override async Task<int> Start()
		{
			try
			{
				var uiInteractionClass = new UIInteractionClass(_uiInteraction);

				// No splash is used here; the correction runs at once on the calling thread.
				if (_uiInteraction == null || _uiInteraction.IsServiceMode)
				{
					CorrectDistribution(uiInteractionClass);

					return 0;
				}

				using (var vaShowSplash = _windowManager.Get(ViewNameDefinitions.ProgressViewName))
				{
					uiInteractionClass.SendData(ActionReceiverNames.NameOfActualAction, "Подождите: выполняется поиск нового обновления");

					var hideStartProductDistribPackSetupFormProgressTask = Task.Run(async () =>
					{
						try
						{
							while (!vaShowSplash.IsFormLoaded)
							{
							}

							var bloaded = uiInteractionClass.TryWaitToContinue();

							if (!bloaded) return;

							await uiInteractionClass.InvokeAsync(() =>
							{
								var delegateFuncHideForm = () =>
								{
									vaShowSplash.Hide();
									
									return true;
								};

								var ienvH = new EnvelopedResult2(EnvelopedParamsHelper.OpenEnvelope(EnvelopedParamsHelper.CreateEnvelope(ActionEnum.Func, TaskCrossDomainMethodMap.Build(delegateFuncHideForm), new object[] { "" }), "Func"));

								ienvH.TryCallDelegate(uiInteractionClass);
							});
						}
						catch (Exception exception)
						{
							// A failure while waiting for or hiding the splash runs the correction
							// on the background thread instead.
							CorrectDistribution(uiInteractionClass);
						}
					});

					await hideStartProductDistribPackSetupFormProgressTask;

					// One ini is read from the program path and one from the STSetup folder under
					// the temp path.
					var localAutoRenewIni = AutoRenewIni.Build(_programPath);
					
					var tempAutoRenewIni = AutoRenewIni.Build(Path.Combine(_tempDirectory, "STSetup"));

					var localVersionName = localAutoRenewIni.CurrentProgramVersionName;
					
					// The local ini object takes its version name from the copy under the temp
					// "STSetup" folder; the download path goes from the local version name to that one.
					localAutoRenewIni.CurrentProgramVersionName = tempAutoRenewIni.CurrentProgramVersionName;
					
					// Example: with local version 1.2, temp version 1.3 and path
					// ".../Updates-1.2", the path becomes ".../Updates-1.3". Replace changes every
					// occurrence, and the path is left unchanged when it lacks the local version.
					if (_autoRenewIni.DownloadSource.Path.Contains(localVersionName))
					{
						_autoRenewIni.DownloadSource.Path = _autoRenewIni.DownloadSource.Path.Replace(localVersionName, tempAutoRenewIni.CurrentProgramVersionName);
					}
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
			catch (Exception exc)
			{
				throw new SomeErrorsException(exc);
			}

			return 0;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void CorrectDistribution(UIInteractionClass m)
		{
			m.SendData(ActionReceiverNames.NameOfActualAction, "Выполняется анализ и коррекция рассылки.");

			// Example: program path C:\St\Prog gives C:\St\<main distrib folder>\<update
			// folder>\Updates-<current version>.
			var srcDir = Path.Combine(new DirectoryInfo(_programPath).Parent.FullName, DirectoryMap.DefaultMainFileDistribDirectoryName, DirectoryMap.UpdateDirectory, $"Updates-{_autoRenewIni.CurrentProgramVersionName}");

			SimpleFileAccessRights.GrantAccess(srcDir);

			var distrCorr = new DistribCorrector(_autoRenewIni, DirectoryMap.ExistingSaveDistrPath);

			distrCorr.Correct(srcDir);

			m.SendData(ActionReceiverNames.NameOfActualAction, "Станция успешно загружена, но это не окончательный результат, так как требуется запуск Маркера Загрузки из личного кабинета.");

			// Blocks the calling thread for 5,000 ms after the final message.
			Thread.Sleep(5000);
		}
	}
}
