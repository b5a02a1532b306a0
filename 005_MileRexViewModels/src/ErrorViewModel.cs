/*
 * Shows a setup step with only a Cancel button and a message taken from a supplied delegate. The
 * delegate runs on every read of ErrorMessage, so the message is not captured once. The base
 * receives an empty program info and null execution parameters.
 */
using MileRex.Model.Shared.InstallationData;
using MileRex.Model.Shared.UIInteraction;
using MileRex.ViewModels.Base;
using Ralvenor.UI.Common.Abstractions;
using System;
namespace MileRex.ViewModels;
public class ErrorViewModel : SetupStepViewModelBase
{
	private Func<string> _getErrorMessageFunc;

	public ErrorViewModel(MainViewActions mainViewActions
			, Func<string> getErrorMessageFunc
			, UIInteractionClass uiInteraction
			, IMessageBox messageBoxService
			) : base(mainViewActions, new SetupProgramInfo(), null, uiInteraction, messageBoxService)
	{
		ButtonVisibleCancel = true;
		_getErrorMessageFunc = getErrorMessageFunc;
	}

	public override string CancelButtonText => ViewModelLocalizer.GetValue("CancelButtonText");

	public string ErrorMessage => _getErrorMessageFunc.Invoke();

	/// <summary>
	/// The copy reuses the same delegate, so both instances show the same message source.
	/// </summary>
	protected override ISetupStepViewModel CreateViewModelAndFillProps()
	{
		return new ErrorViewModel(_mainViewActions, _getErrorMessageFunc, _uiInteraction, _messageBoxService);
	}
}
