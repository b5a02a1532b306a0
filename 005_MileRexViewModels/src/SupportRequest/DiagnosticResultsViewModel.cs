/*
 * Shows the outcome of the integrity check and then leads to the request-description page. The
 * list is built from the check errors stored in the execution parameters. When there are none, the
 * list holds a single entry whose text depends on whether errors had been found and fixed. Prev is
 * hidden, and cancelling invokes the main OnCancel action.
 */
using MileRex.Model.Shared.InstallationData;
using MileRex.Model.Shared.UIInteraction;
using MileRex.ViewModels.Base;
using MileRex.ViewModels.ModelInteraction;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using MileRex.ViewModels.ModelViewModels;
using System;
using Ralvenor.UI.Common.Abstractions;
using MileRex.CheckVersion.ErrorResults;

namespace MileRex.ViewModels.SupportRequest
{
	public class DiagnosticResultsViewModel : SupportRequestSetupStepBaseViewModel
	{
		private ElriLia.Model.SupportRequest.SupportRequestParameters _supportRequestParameters;

		public DiagnosticResultsViewModel(MainViewActions mainViewActions, SetupProgramInfo setupProgramInfo, ExecutionSetupParameters executionSetupParameters,
			UIInteractionClass uiInteraction, IMessageBox messageBoxService, ElriLia.Model.SupportRequest.SupportRequestParameters supportRequestParameters)
			: base(mainViewActions, setupProgramInfo, executionSetupParameters, uiInteraction, messageBoxService)
		{
			_supportRequestParameters = supportRequestParameters;

			// Example: no errors remain but WereErrors is true, so the list shows the one message
			// saying the integrity repair succeeded.
			if (executionSetupParameters.CheckVerErrors.Any())
			{
				ErrorList = new ObservableCollection<CheckVerErrorViewModel>(executionSetupParameters.CheckVerErrors.Select(m => new CheckVerErrorViewModel(m)));
			}
			else
			{
				ErrorList = new ObservableCollection<CheckVerErrorViewModel>(new[]
				{
					new CheckVerErrorViewModel(supportRequestParameters.WereErrors ? "Исправление ошибок целостности успешно завершено." : "Ошибок не обнаружено.", true)
				});
			}

			ButtonVisiblePrev = false;
			ButtonVisibleNext = true;
			ButtonVisibleCancel = false;
		}

		#region Свойства
		public ObservableCollection<CheckVerErrorViewModel> ErrorList { get; }

		/// <summary>
		/// ErrorExists reads the execution parameters each time rather than the list.
		/// WereErrorsAndFixed is true only when errors had been found but none remain now.
		/// </summary>
		public bool ErrorExists => _executionSetupParameters.CheckVerErrors.Any();

		public bool WereErrorsAndFixed => (!ErrorExists) && _supportRequestParameters.WereErrors;

		public override string CancelButtonText => ViewModelLocalizer.GetValue("CancelButtonText");

		public override bool IsButtonCancelDefault => false;

		#endregion

		#region Кнопки
		/// <summary>
		/// The same support-request parameters are passed on, so the description page receives the
		/// check flags set earlier.
		/// </summary>
		public override async Task OnClickNext()
		{
			await Task.Run(() => _mainViewActions.OnNext?.Invoke(new RequestDescriptionViewModel(_mainViewActions, _setupProgramInfo, _executionSetupParameters, 
				_uiInteraction, _messageBoxService, _supportRequestParameters)));
		}

		public override async Task OnClickCancelAsync()
		{
			await Task.Run(() => _mainViewActions.OnCancel?.Invoke());
		}
		#endregion

		/// <summary>
		/// The page is rebuilt with the same parameters, and the error list is rebuilt from the
		/// current CheckVerErrors.
		/// </summary>
		protected override ISetupStepViewModel CreateViewModelAndFillProps()
		{
			return new DiagnosticResultsViewModel(_mainViewActions, _setupProgramInfo, _executionSetupParameters, _uiInteraction, _messageBoxService, _supportRequestParameters);
		}
	}
}
