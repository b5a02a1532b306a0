/*
 * Offers the desktop-shortcut and auto-renew options before execution. Both checkboxes read and
 * write the shared ExecutionSetupParameters directly, so a change reaches later steps without
 * being copied. The step is skipped for SetupWithoutRenew, or when the program has neither a main
 * file nor auto-renew support. Next pushes ExecViewModel.
 */
using System.Threading.Tasks;
using MileRex.Model.Shared;
using MileRex.Model.Shared.Enums;
using MileRex.Model.Shared.InstallationData;
using MileRex.Model.Shared.MessageBox;
using MileRex.Model.Shared.UIInteraction;
using MileRex.ViewModels.Base;
using MileRex.ViewModels.ModelInteraction;
using Ralvenor.UI.Common.Abstractions;

namespace MileRex.ViewModels
{
    public class ShortcutsViewModel : SetupStepViewModelBase
    {
        public ShortcutsViewModel(MainViewActions mainViewActions, SetupProgramInfo programInfo, ExecutionSetupParameters executionSetupParameters,
            UIInteractionClass uIInteraction, IMessageBox messageBoxService) : base(mainViewActions, programInfo, executionSetupParameters, uIInteraction, messageBoxService)
        {
            ButtonVisibleCancel = ButtonVisiblePrev = ButtonVisibleNext = true;
            // This puts the program's stored preference back into the shared bit every time the
            // step is built, so an unset preference means checked.
            IsShortcutDesktopChecked = !programInfo.ShortcutDesktop.HasValue || programInfo.ShortcutDesktop.Value;
            // When SkipStep is true, MainViewModel.OnNext calls OnClickNext at once, so this step
            // passes straight on to ExecViewModel.
            SkipStep = _executionSetupParameters.SetupTask == SetupTaskEnum.SetupWithoutRenew || (!IsMainFileSet && !IsAutoRenewSupportEnabled);
        }

        public bool IsMainFileSet => !string.IsNullOrWhiteSpace(_setupProgramInfo.MainFile);
        
        public bool IsShortcutDesktopChecked
        {
            // This tests only the Desktop bit of the flags, so the Menu bit has no effect on it.
            get => (_executionSetupParameters.ShortcutLevel & MainFileShortcutLevel.Desktop) == MainFileShortcutLevel.Desktop;
            set
            {
                if (!value)
                {
                    // Clearing with a mask removes Desktop but keeps any other shortcut bits, such
                    // as Menu.
                    _executionSetupParameters.ShortcutLevel = _executionSetupParameters.ShortcutLevel & ~MainFileShortcutLevel.Desktop;
                }
                else
                {
                    _executionSetupParameters.ShortcutLevel |= MainFileShortcutLevel.Desktop;
                }
                OnPropertyChanged();
            }
        }

        public bool IsAutoRenewSupportEnabled => _setupProgramInfo.AutoRenewSupport;
        
        public bool IsAutoRenewActiveChecked
        {
            get => _executionSetupParameters.AutoRenewActive;
            set
            {
                _executionSetupParameters.AutoRenewActive = value;
                OnPropertyChanged();
            }
        }

        public override async Task OnClickNext()
        {
            // The push of ExecViewModel runs on a thread-pool thread.
            await Task.Run(() => OnNext());
        }

        private void OnNext()
        {
            _mainViewActions.OnNext?.Invoke(new ExecViewModel(_mainViewActions, _setupProgramInfo,  
                _executionSetupParameters, _uiInteraction, _messageBoxService));

        }

        protected override ISetupStepViewModel CreateViewModelAndFillProps()
        {
            // The new instance's constructor overwrites the shared Desktop bit, so the current
            // choice is captured first and assigned back afterwards.
            var desktopChecked = IsShortcutDesktopChecked;
            return new ShortcutsViewModel(_mainViewActions, _setupProgramInfo, _executionSetupParameters,
                _uiInteraction, _messageBoxService)
            {
                IsShortcutDesktopChecked = desktopChecked
            };
        }
    }
}
