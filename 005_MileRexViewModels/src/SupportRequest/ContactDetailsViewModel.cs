/*
 * Collects the requester's contact details for a support request and stores each field directly in
 * a shared support-request parameters object. The setters of the required fields FIO, Company and
 * Email also raise NextNotAvailable, so Next becomes enabled once all three hold non-whitespace
 * text. City and Phone are optional. On Next the parameters are saved, the request is sent, and
 * the finish page opens with the same parameters object whether or not sending succeeded.
 */
using Ralvenor.UI.Common.Abstractions;
using MileRex.Model.Shared.Helpers;
using MileRex.Model.Shared.InstallationData;
using MileRex.Model.Shared.MessageBox;
using MileRex.Model.Shared.UIInteraction;
using MileRex.ViewModels.Base;
using MileRex.ViewModels.ModelInteraction;
using ElriLia.Model.SupportRequest;
using System;
using System.Threading.Tasks;

namespace MileRex.ViewModels.SupportRequest
{
	public class ContactDetailsViewModel : SupportRequestSetupStepBaseViewModel
	{
		/// <summary>
		/// The same instance is received from the previous page and handed on to the finish page,
		/// so edits made here are visible there.
		/// </summary>
		private ElriLia.Model.SupportRequest.SupportRequestParameters _supportRequestParameters;

		public ContactDetailsViewModel(MainViewActions mainViewActions, SetupProgramInfo setupProgramInfo, ExecutionSetupParameters executionSetupParameters,
			UIInteractionClass uiInteraction, IMessageBox messageBoxService, SupportRequestParameters supportRequestParameters)
			: base(mainViewActions, setupProgramInfo, executionSetupParameters, uiInteraction, messageBoxService)
		{
			_supportRequestParameters = supportRequestParameters;

			ButtonVisiblePrev = true;
			ButtonVisibleNext = true;
			ButtonVisibleCancel = false;
		}

		/// <summary>
		/// Example: FIO and Company are filled and Email is "  "; the whitespace check still blocks
		/// Next.
		/// </summary>
		public override bool NextNotAvailable => base.NextNotAvailable
			|| string.IsNullOrWhiteSpace(FIO) || string.IsNullOrWhiteSpace(Company) || string.IsNullOrWhiteSpace(Email);

		#region Свойства

		public string FIO
		{
			get
			{
				return _supportRequestParameters.FIO;
			}
			set
			{
				_supportRequestParameters.FIO = value;
				RaisePropertyChanged(nameof(FIO));
				RaisePropertyChanged(nameof(NextNotAvailable));
			}
		}

		public string Company
		{
			get
			{
				return _supportRequestParameters.Company;
			}
			set
			{
				_supportRequestParameters.Company = value;
				RaisePropertyChanged(nameof(Company));
				RaisePropertyChanged(nameof(NextNotAvailable));
			}
		}

		public string City
		{
			get
			{
				return _supportRequestParameters.City;
			}
			set
			{
				_supportRequestParameters.City = value;
				RaisePropertyChanged(nameof(City));
			}
		}

		public string Email
		{
			get
			{
				return _supportRequestParameters.Email;
			}
			set
			{
				_supportRequestParameters.Email = value;
				RaisePropertyChanged(nameof(Email));
				RaisePropertyChanged(nameof(NextNotAvailable));
			}
		}

		public string Phone
		{
			get
			{
				return _supportRequestParameters.Phone;
			}
			set
			{
				_supportRequestParameters.Phone = value;
				RaisePropertyChanged(nameof(Phone));
			}
		}

		public override string CancelButtonText => ViewModelLocalizer.GetValue("CancelButtonText");
		#endregion


		#region Кнопки

		public override async Task OnClickNext()
		{
			// Saving runs on a worker thread and finishes before sending starts, so the save does
			// not depend on the send result.
			await Task.Run(() => _supportRequestParameters.Save());

			// TrySendMail reports a failure itself and does not throw here, so navigation to the
			// finish page always follows.
			await TrySendMail();

			await Task.Run(() => _mainViewActions.OnNext?.Invoke(new FinishRequestViewModel(_mainViewActions, _setupProgramInfo, _executionSetupParameters, 
				_uiInteraction, _messageBoxService, _supportRequestParameters)));
		}
		#endregion

		/// <summary>
		/// Any non-zero result from the sender is treated as a failure and shown as a warning that
		/// includes the code. The method then returns normally, so OnClickNext still continues.
		/// </summary>
		private async Task TrySendMail()
		{

			var result =  await new SupportRequestSender(_supportRequestParameters).Send();

			if(result != 0)
			{
				await _messageBoxService.ShowAsync(
					$"Ошибка отправки запроса в службу технической поддержки.{Environment.NewLine}Код ошибки: {result}.", 
					"Не удалось отправить запрос", Ralvenor.Model.Shared.Enums.MessageBoxIcon.Warning, _mainViewActions.GetHandle(), MessageBoxButton.OK);
			}
		}

		/// <summary>
		/// The page is rebuilt around the same parameters object, so the entered contact fields
		/// survive.
		/// </summary>
		protected override ISetupStepViewModel CreateViewModelAndFillProps()
		{
			return new ContactDetailsViewModel(_mainViewActions, _setupProgramInfo, _executionSetupParameters, _uiInteraction, _messageBoxService, _supportRequestParameters);
		}
	}
}
