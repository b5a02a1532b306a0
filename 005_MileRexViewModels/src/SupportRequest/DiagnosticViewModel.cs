/*
 * Runs the integrity check on a BackgroundWorker as soon as the page is created, then routes to
 * the next page when the check finishes. The constructor wires the DoWork, ProgressChanged and
 * RunWorkerCompleted handlers, wraps the worker in a progress interaction that the check reports
 * through, and starts the worker last. DoExecution records in new support-request parameters
 * whether the check ran and what it found. Next and Exit never stop the worker directly: they
 * request cancellation through the progress interaction, and the completion handler reads that
 * state together with the exit flag.
 */
using System.ComponentModel;

using MileRex.Model.Shared.InstallationData;
using MileRex.Model.Shared.UIInteraction;
using MileRex.Model.Shared.UIInteraction.Interfaces;
using MileRex.Model.Shared.UIInteraction.ForAuto;
using MileRex.ViewModels.Base;
using MileRex.ViewModels.ModelInteraction;
using System.Threading.Tasks;
using MileRex.CheckVersion.ErrorResults;
using System.Collections.Generic;
using System.Linq;
using System;
using Ralvenor.UI.Common.Abstractions;
using MileRex.Impl;

namespace MileRex.ViewModels.SupportRequest
{
    /// <summary>
    /// Вью модель экрана диагностики
    /// </summary>
    public class DiagnosticViewModel : SupportRequestSetupStepBaseViewModel
	{
		#region Переменные
		/// <summary>
		/// Set by Exit and cleared by Next. It is read only when the check ended cancelled, to
		/// choose between leaving the program and continuing without the check.
		/// </summary>
		private bool _isExitClicked;
		private readonly BackgroundWorker worker;
		private readonly UIInteractionClass _actionUiInteration;
		private int _currentProgress;

		/// <summary>
		/// Created fresh in the constructor and handed to whichever page follows.
		/// </summary>
		private ElriLia.Model.SupportRequest.SupportRequestParameters _supportRequestParameters;
		private bool _btnNextDisabled;

		#endregion

		public DiagnosticViewModel(MainViewActions mainViewActions, SetupProgramInfo setupProgramInfo, 
            ExecutionSetupParameters executionSetupParameters, UIInteractionClass uiInteraction, IMessageBox messageBoxService)
            : base(mainViewActions, setupProgramInfo,  executionSetupParameters, uiInteraction, messageBoxService)
        {
			ButtonVisibleCancel = ButtonVisiblePrev = false;
			ButtonVisibleNext = true;

			((MainViewModel)_mainViewActions.ViewModel).UpdateProgramInfo(_setupProgramInfo);

			// The check runs against the installed directory, so that directory is copied into the
			// execution parameters before the worker starts.
			_executionSetupParameters.InstallDirectory = _setupProgramInfo.InstallDirectory;

            worker = new BackgroundWorker();
            worker.WorkerReportsProgress = true;
            worker.WorkerSupportsCancellation = true;
            worker.DoWork += DoExecution;
            worker.ProgressChanged += ProgressChanged;
            worker.RunWorkerCompleted += RunWorkerCompleted;


			// Progress goes through this wrapper, scaled to Maximum. In auto mode, questions go to
			// UserQuestionsHandlerAuto instead of the shared handler.
			var progressInteraction = new ProgressInteractionWorker(worker, Maximum);
			var userQuestionsHandler = !_executionSetupParameters.AutoMode ? uiInteraction.UserQuestionsHandler : new UserQuestionsHandlerAuto();

			_actionUiInteration = new UIInteractionClass(progressInteraction, userQuestionsHandler);

			_supportRequestParameters = new ElriLia.Model.SupportRequest.SupportRequestParameters(setupProgramInfo);

			// The worker is started last, so its handlers, the interaction and the parameters
			// exist before DoExecution runs.
			worker.RunWorkerAsync();
		}

		#region Свойства

		public override string NextButtonText => ViewModelLocalizer.GetValue("NextButtonText");


		public string RunningHeader => ViewModelLocalizer.GetValue("RunningHeader");

		public string RunningAction => ViewModelLocalizer.GetValue("RunningAction");

		public bool BtnNextDisabled { get => _btnNextDisabled;
			set => SetAndRaise(ref _btnNextDisabled, value); }

		public int Maximum => 100;

		public int ProgressValue
		{
			get => _currentProgress;
			private set
			{
				// Unchanged values raise no notification.
				if (_currentProgress == value) return;

				_currentProgress = value;
				OnPropertyChanged(nameof(ProgressValue));
			}
		}

		#endregion


		#region Запуск работы
		/// <summary>
		/// Событие выполнения завершено. Проверка наличия ошибок и перебор на следующий экран
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
		{
			// Если действие выполнилось и не было отменено

			if (!_actionUiInteration.ProgressInteraction.IsCancelled)
			{
				// Without cancellation the results page is shown whether or not errors were found,
				// and it reads the CheckVerErrors set in DoExecution.
				_mainViewActions.OnNext?.Invoke(new DiagnosticResultsViewModel(_mainViewActions, _setupProgramInfo, _executionSetupParameters, 
					_uiInteraction, _messageBoxService, _supportRequestParameters)); 
				return;
			}

			if (_isExitClicked)
			{
				//Кнопка выхода
				_mainViewActions.OnCancel?.Invoke();
				return;
			}

			// A cancel requested through Next leaves the exit flag false, so the results page is
			// skipped and the description page opens with CheckWasExecuted false.
			_mainViewActions.OnNext?.Invoke(new RequestDescriptionViewModel(_mainViewActions, _setupProgramInfo, _executionSetupParameters, _uiInteraction, _messageBoxService, _supportRequestParameters));
		}

		/// <summary>
		/// Обработчик триггера смены процента выполнения. Высчитываем, отображаем процент выполнения
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void ProgressChanged(object sender, ProgressChangedEventArgs e)
		{
			// Negative percentages are ignored, so the bar keeps its last value.
			if (e.ProgressPercentage > -1)
				// отображаем процент выполнения
				ProgressValue = e.ProgressPercentage;
		}

		/// <summary>
		/// Метод выполнения действия
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void DoExecution(object sender, DoWorkEventArgs e)
		{
			// The check runs in CheckIntegrity mode with this page's own interaction, so its
			// progress and cancel requests go through this worker.
			var ivs = new Setup(MileRex.Model.Shared.UIInteraction.RunMode.CheckIntegrity, _executionSetupParameters.ShortcutLevel, true, _executionSetupParameters.DoRalvenorRenewService, _executionSetupParameters.AutoRenewActive, _actionUiInteration);

			IEnumerable<ICheckVerError> checks = ivs.RunCheck(_executionSetupParameters.InstallDirectory, _executionSetupParameters.SetupDirectory);
			// Cancellation entries are ignored. Example: a result holding only a user-cancelled
			// entry gives false.
			bool any = checks.Any(m => !(m is CheckVerErrorUserCancelled));

			//Выполнено, если не был отменен.
			_supportRequestParameters.CheckWasExecuted = !_actionUiInteration.ProgressInteraction.IsCancelled;
			if (_supportRequestParameters.CheckWasExecuted)
			{
				// The same sequence is stored as the remaining errors and as the list the results
				// page displays.
				_supportRequestParameters.LeftErrors = _executionSetupParameters.CheckVerErrors = checks;

				//Ошибки были, без учета отмен
				_supportRequestParameters.WereErrors = any;
            }
            else
            {
				//Отмены не надо выводить на странице об ошибках
				_executionSetupParameters.CheckVerErrors = new List<ICheckVerError>();
			}

		}
		#endregion

		#region Кнопки
		/// <summary>
		/// Exit and Next share RequestCancelAsync, and only the flag distinguishes them afterwards.
		/// </summary>
		public override async Task OnClickExitAsync()
        {
			// The flag is set before the cancel request, so RunWorkerCompleted reads it even when
			// the check ends before the request returns; the last button clicked wins.
			_isExitClicked = true;
			await RequestCancelAsync(ViewModelLocalizer.GetValue("Messages", "ExitMessage"));
		}

		public override async Task OnClickNext()
		{
			// Navigation is hidden and NextNotAvailable is re-raised, so the button state reflects
			// the pending cancellation.
			IsNavigationHided = true;
			OnPropertyChanged(nameof(NextNotAvailable));
			// The flag is cleared so that a cancel caused by Next leads to the description page
			// rather than to exit.
			_isExitClicked = false;
			await RequestCancelAsync(ViewModelLocalizer.GetValue("ContinueWithoutCheck"));
		}

		private async Task RequestCancelAsync(string message)
		{
			// RequestCancel receives the message and the main window handle, and runs on a worker
			// thread off the UI thread.
			await Task.Run(() =>
			{
				_actionUiInteration.ProgressInteraction.RequestCancel(message, _mainViewActions.GetHandle());
			});
		}
		#endregion

		/// <summary>
		/// A rebuilt page constructs and starts a new worker, so the check runs again from the
		/// beginning.
		/// </summary>
		protected override ISetupStepViewModel CreateViewModelAndFillProps()
		{
			return new DiagnosticViewModel(_mainViewActions, _setupProgramInfo, _executionSetupParameters, _uiInteraction, _messageBoxService);
		}
	}
}
