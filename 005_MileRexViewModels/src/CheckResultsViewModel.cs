/*
 * Shows the outcome of the version check held in the shared execution parameters and picks the
 * next setup step from it. Each display property is recomputed from CheckVerErrors on every read,
 * so the texts and default button follow the current error list. With errors, Next sets the setup
 * task to rollback and hands an execution step to OnNext; without errors, it hands a start step to
 * OnNext. Cancel forwards to OnCancel.
 */
using MileRex.CheckVersion.ErrorResults;
using MileRex.Model.Shared;
using MileRex.Model.Shared.InstallationData;
using MileRex.Model.Shared.UIInteraction;
using MileRex.ViewModels.Base;
using MileRex.ViewModels.ModelInteraction;
using Ralvenor.UI.Common.Abstractions;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
namespace MileRex.ViewModels;
public class CheckResultsViewModel : SetupStepViewModelBase
{
	public CheckResultsViewModel(MainViewActions mainViewActions
			, SetupProgramInfo programInfo
			, ExecutionSetupParameters executionSetupParameters
			, UIInteractionClass uiInteraction
			, IMessageBox messageBoxService
			) : base(mainViewActions, programInfo, executionSetupParameters, uiInteraction, messageBoxService)
	{
		ButtonVisiblePrev = false;
		// This is evaluated once, in the constructor, so a user-cancelled check hides Next, and
		// errors added later do not change its visibility.
		ButtonVisibleNext = !IsCancelled;
		ButtonVisibleCancel = true;
	}
	/// <summary>
	/// This matches the exact runtime type, so a subclass of CheckVerErrorUserCancelled does not
	/// count as a cancellation.
	/// </summary>
	private bool IsCancelled => _executionSetupParameters.CheckVerErrors.Any(m => m.GetType() == typeof(CheckVerErrorUserCancelled));

	public IEnumerable<string> ErrorList => _executionSetupParameters.CheckVerErrors
		.Select(m => m.GetMessage());

	public bool ErrorExists => _executionSetupParameters.CheckVerErrors.Any();

	/// <summary>
	/// The resource key is built from a suffix: with no errors it reads "ResultStringSuccess".
	/// </summary>
	public string ResultString => ViewModelLocalizer.GetValue("ResultString" + (ErrorExists ? "Error" : "Success"));
	public override string CancelButtonText => ViewModelLocalizer.GetValue("CancelButtonText");
	public override string NextButtonText => ErrorExists ? ViewModelLocalizer.GetValue("NextButtonText") : ViewModelLocalizer.GetValue("Continue");

	public string NextStepString => ViewModelLocalizer.GetValue("NextStepString" + (ErrorExists ? "Error" : "Success"));
	public string ProgramName => _setupProgramInfo.ProgramName;

	/// <summary>
	/// With errors, Next is the default button; with none, Cancel is.
	/// </summary>
	public override bool IsButtonCancelDefault => !ErrorExists;
	public override bool IsButtonNextDefault => !IsButtonCancelDefault;

	public bool NextStepStringVisible => !IsCancelled;

	public override async Task OnClickNext()
	{
		if (ErrorExists)
		{
			// The task must be set before ExecViewModel is built, because that step receives the
			// same parameters object and must see the rollback.
			_executionSetupParameters.SetupTask = SetupTaskEnum.RollBack;

			await Task.Run(() =>
			{
				_mainViewActions.OnNext?.Invoke(new ExecViewModel(_mainViewActions, _setupProgramInfo, _executionSetupParameters, _uiInteraction, _messageBoxService));
			});
		}
		else
		{
			await Task.Run(() =>
			{
				_mainViewActions.OnNext?.Invoke(new StartViewModel(_mainViewActions, _setupProgramInfo, _executionSetupParameters, _uiInteraction, _messageBoxService));
			});
		}
	}

	public override async Task OnClickCancelAsync()
	{
		await Task.Run(() =>
		{
			_mainViewActions.OnCancel?.Invoke();
		});
	}

	protected override ISetupStepViewModel CreateViewModelAndFillProps()
	{
		return new CheckResultsViewModel(_mainViewActions, _setupProgramInfo, _executionSetupParameters, _uiInteraction, _messageBoxService);
	}

	/// <summary>
	/// The program name fills the placeholder in the localized format string.
	/// </summary>
	public string FinishSetupText => string.Format(ViewModelLocalizer.GetValue("FinishSetupText"), ProgramName);
}
