/*
 * Last step of the support request flow, showing localized text and fixed contact details for the
 * view to bind. Only the Cancel button is made visible, and it is the default button. Cancel and
 * window exit both run the OnCancel action on a thread-pool thread and await it.
 */
using MileRex.Model.Shared;
using MileRex.Model.Shared.InstallationData;
using MileRex.Model.Shared.UIInteraction;
using MileRex.ViewModels.Base;
using MileRex.ViewModels.ModelInteraction;
using Ralvenor.UI.Common.Abstractions;
using System.Threading.Tasks;
using ElriLia.Model.SupportRequest;

namespace MileRex.ViewModels.SupportRequest
{
    public class FinishRequestViewModel : SupportRequestSetupStepBaseViewModel
    {
        readonly SupportRequestParameters _supportRequestParameters;

        public FinishRequestViewModel(MainViewActions mainViewActions, SetupProgramInfo setupProgramInfo, ExecutionSetupParameters executionSetupParameters, UIInteractionClass uiInteraction, IMessageBox messageBoxService, SupportRequestParameters supportRequestParameters)
            : base(mainViewActions, setupProgramInfo, executionSetupParameters, uiInteraction, messageBoxService)
        {
            _supportRequestParameters = supportRequestParameters;
            ButtonVisibleCancel = true;
        }

        public SupportRequestParameters SupportRequestParameters => _supportRequestParameters;

        protected override ISetupStepViewModel CreateViewModelAndFillProps()
        {
            throw new System.NotImplementedException();
        }

        public bool IsRalvenor => false;
        public string IfIssuesStart => ViewModelLocalizer.GetValue("IfIssuesStart");
        public string IfIssuesLink => ViewModelLocalizer.GetValue("IfIssuesLink");
        public string IfIssuesEnd => ViewModelLocalizer.GetValue("IfIssuesEnd");

        public string SupportMail => "support@vendor.example";
        public string SupportMailTo => "mailto:support@vendor.example";

        public string PhoneSPB1 => "+7 (000) 000-00-01";
        public string PhoneSPB2 => "+7 (000) 000-00-01";
        public string PhoneSPB3 => "+7 (000) 000-00-01";
        public string PhoneSPB4 => "+7 (000) 000-00-01";

        public string PhoneMsk1 => "+7 (000) 000-00-02";

        public string PhoneKal1 => "+7 (000) 000-00-03";

        /// <summary>
        /// Puts the short company name into the localized description pattern.
        /// </summary>
        public string Description => string.Format(ViewModelLocalizer.GetValue("Description"), CommonInfo.CompanyNameShortByLang);

        public override string CancelButtonText => ViewModelLocalizer.GetValue("CancelButtonText");
        public override bool IsButtonCancelDefault => true;

        public override async Task OnClickCancelAsync()
        {
            await OnExitAsync();
        }

        public override async Task OnClickExitAsync()
        {
            await OnExitAsync();
        }

        private async Task OnExitAsync()
        {
            // Awaited, so the click handler finishes only after OnCancel has run; a null action
            // does nothing.
            await Task.Run(() => _mainViewActions.OnCancel?.Invoke());
        }
    }
}
