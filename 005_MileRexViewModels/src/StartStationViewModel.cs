/*
 * Opens the wizard for a program that is not yet installed but has an install config. Next stays
 * disabled until the user accepts the agreement shown by CheckAgreementViewModel. The
 * desktop-shortcut checkbox edits the Desktop bit in the shared execution parameters. Next forces
 * a setup without renewal and pushes ExecViewModel.
 */
using System.Threading.Tasks;
using MileRex.Model.Shared;
using MileRex.Model.Shared.Enums;
using MileRex.Model.Shared.InstallationData;
using MileRex.Model.Shared.MessageBox;
using MileRex.Model.Shared.UIInteraction;
using MileRex.ViewModels.Base;
using MileRex.ViewModels.Controls;
using MileRex.ViewModels.ModelInteraction;
using Ralvenor.UI.Common.Abstractions;

namespace MileRex.ViewModels
{
    public class StartStationViewModel : SetupStepViewModelBase
    {
        public StartStationViewModel(MainViewActions mainViewActions, SetupProgramInfo setupProgramInfo, ExecutionSetupParameters executionSetupParameters,
            UIInteractionClass uiInteraction, IMessageBox messageBoxService) : base(mainViewActions, setupProgramInfo, executionSetupParameters, uiInteraction, messageBoxService)
        {
            ButtonVisibleNext = true;
            ButtonVisibleCancel = true;
            // The callback re-raises Next availability and its tooltips, so the button follows the
            // agreement checkbox as it changes.
            CheckAgreementViewModel = new CheckAgreementViewModel(_setupProgramInfo.SetupDirectory, _setupProgramInfo.InstallDirectory, 
                () =>
                {
                    OnPropertyChanged(nameof(NextNotAvailable));
                    OnPropertyChanged(nameof(ShowNextButtonToolTip));
                    OnPropertyChanged(nameof(NextButtonInvalidToolTip));
                }, _messageBoxService, _mainViewActions.GetHandle());
            // This writes the program's stored desktop preference into the shared parameters each
            // time the step is built; a clone made on back navigation restores the user's choice.
            IsShortcutDesktopChecked = !setupProgramInfo.ShortcutDesktop.HasValue || setupProgramInfo.ShortcutDesktop.Value;
        }

        public CheckAgreementViewModel CheckAgreementViewModel { get; }
        
        
        public bool IsShortcutDesktopChecked
        {
            // This reads only the Desktop flag within ShortcutLevel.
            get => (_executionSetupParameters.ShortcutLevel & MainFileShortcutLevel.Desktop) == MainFileShortcutLevel.Desktop;
            set
            {
                if (!value)
                {
                    // Clearing with a mask leaves the Menu bit and any other flags as they are.
                    _executionSetupParameters.ShortcutLevel = _executionSetupParameters.ShortcutLevel & ~MainFileShortcutLevel.Desktop;
                }
                else
                {
                    _executionSetupParameters.ShortcutLevel |= MainFileShortcutLevel.Desktop;
                }
                OnPropertyChanged();
            }
        }

        protected override ISetupStepViewModel CreateViewModelAndFillProps()
        {
            // The flag is read before construction because the new instance's constructor resets it.
            var desktopChecked = IsShortcutDesktopChecked;
            return new StartStationViewModel(_mainViewActions, _setupProgramInfo, _executionSetupParameters,
                _uiInteraction, _messageBoxService)
            {
                IsShortcutDesktopChecked = desktopChecked
            };
        }
        
        public override async Task OnClickNext()
        {
            // Whatever task was set before is replaced, so execution runs a plain setup without
            // renewal.
            _executionSetupParameters.SetupTask = SetupTaskEnum.SetupWithoutRenew;
            
            await Task.Run(() =>
            {
                // The next step is pushed from a thread-pool thread through the shared OnNext
                // action.
                _mainViewActions.OnNext?.Invoke(new ExecViewModel(_mainViewActions, _setupProgramInfo, 
                                _executionSetupParameters, _uiInteraction, _messageBoxService));
            });
        }

        public string ProgramName => _setupProgramInfo.ProgramName;
        
        /// <summary>
        /// &amp;&amp; binds tighter than ||, so Next is unavailable while navigation is hidden, or
        /// while an agreement exists and is not yet accepted.
        /// </summary>
        public override bool NextNotAvailable => IsNavigationHided || CheckAgreementViewModel != null && !CheckAgreementViewModel.UserApprovedAgreement;

        public override string NextButtonInvalidToolTip
        {
            get
            {
                // While the agreement is unaccepted, a fixed Russian-language tooltip naming the
                // company from CommonInfo.CompanyNameByLang explains why Next is disabled.
                // Otherwise the base tooltip applies.
                if (CheckAgreementViewModel != null && !CheckAgreementViewModel.UserApprovedAgreement)
                {
                    return $"Для установки программы необходимо принять условия «Информированного согласия пользователя программного продукта {CommonInfo.CompanyNameByLang}, поставив галочку в соответствующем поле выше.";
                }
                return base.NextButtonInvalidToolTip;
            }
        }
    }
}
