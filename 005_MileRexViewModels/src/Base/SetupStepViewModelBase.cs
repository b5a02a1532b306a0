/*
 * Gives each wizard page the objects it shares with the main window and the other pages, the
 * button state its view binds to, and the default navigation. Next does nothing unless a page
 * overrides it, and Prev hands control to the main window's OnPrev callback. Cancel goes through
 * the same Yes/No exit question as Exit, and a Yes answer calls OnCancel. Clone delegates to the
 * page's own CreateViewModelAndFillProps.
 */
using System.Threading.Tasks;
using MileRex.Model.Shared.InstallationData;
using MileRex.Model.Shared.MessageBox;
using MileRex.Model.Shared.UIInteraction;
using MileRex.ViewModels.ModelInteraction;
using Ralvenor.Model.Shared.Enums;
using Ralvenor.UI.Common.Abstractions;
using Ralvenor.UI.Common.ViewModels;

namespace MileRex.ViewModels.Base
{
    /// <summary>
    /// Base of every wizard page: the shared run state, the buttons and the default navigation.
    /// </summary>
    public abstract class SetupStepViewModelBase : ViewModelExt, ISetupStepViewModel
    {
        /// <summary>
        /// Holds the callbacks back to the main window; OnPrev and OnCancel are invoked with ?. so
        /// a missing callback makes that click a no-op.
        /// </summary>
        protected readonly MainViewActions _mainViewActions;
        /// <summary>
        /// The only one of these fields that is not readonly, so a derived page may replace it
        /// after construction.
        /// </summary>
        protected SetupProgramInfo _setupProgramInfo;
        protected readonly ExecutionSetupParameters _executionSetupParameters;
        protected readonly UIInteractionClass _uiInteraction;
        protected readonly IMessageBox _messageBoxService;

        private bool _buttonVisiblePrev;
        private bool _buttonVisibleNext;
        private bool _buttonVisibleCancel;
        private bool _isNavigationHided;
        private bool _cancelButtonDisabled;

        protected SetupStepViewModelBase(MainViewActions mainViewActions, SetupProgramInfo programInfo, ExecutionSetupParameters executionSetupParameters,
            UIInteractionClass uiInteraction, IMessageBox messageBoxService)
        {
            _mainViewActions = mainViewActions;
            _setupProgramInfo = programInfo;
            _executionSetupParameters = executionSetupParameters;
            _uiInteraction = uiInteraction;
            _messageBoxService = messageBoxService;
        }

        #region Buttons
        public bool ButtonVisiblePrev
        {
            get => _buttonVisiblePrev;
            // Each button setter stores its value through SetAndRaise; the view binds to these
            // flags.
            set => SetAndRaise(ref _buttonVisiblePrev, value);
        }

        public bool ButtonVisibleNext
        {
            get => _buttonVisibleNext;
            set => SetAndRaise(ref _buttonVisibleNext, value);
        }

        public bool ButtonVisibleCancel
        {
            get => _buttonVisibleCancel;
            set => SetAndRaise(ref _buttonVisibleCancel, value);
        }

        /// <summary>
        /// Set while work runs on the page; Next is unavailable meanwhile.
        /// </summary>
        public bool IsNavigationHided
        {
            get => _isNavigationHided;
            set
            {
                // NextNotAvailable and ShowNextButtonToolTip are computed from this flag, so their
                // change notices are raised here. An override that reads other state must raise
                // them itself.
                SetAndRaise(ref _isNavigationHided, value);
                OnPropertyChanged(nameof(NextNotAvailable));
                OnPropertyChanged(nameof(ShowNextButtonToolTip));
            }
        }

        public bool CancelButtonDisabled
        {
            get => _cancelButtonDisabled;
            set => SetAndRaise(ref _cancelButtonDisabled, value);
        }

        public bool SkipStep { get; protected set; }

        /// <summary>
        /// Pages may override this with more conditions; ShowNextButtonToolTip follows whatever it
        /// returns.
        /// </summary>
        public virtual bool NextNotAvailable => IsNavigationHided;

        /// <summary>
        /// The tooltip explains a disabled Next button.
        /// </summary>
        public virtual bool ShowNextButtonToolTip => NextNotAvailable;

        public virtual string NextButtonInvalidToolTip => string.Empty;

        /// <summary>
        /// The localized text is looked up on every read, not cached.
        /// </summary>
        public virtual string NextButtonText => ViewModelLocalizer.GetValue("Global", "NextButtonText");

        public virtual string CancelButtonText => ViewModelLocalizer.GetValue("Global", "CancelButtonText");

        public virtual bool IsButtonCancelDefault => false;

        /// <summary>
        /// Defined as the negation, so exactly one of Next and Cancel is the default unless both
        /// are overridden. For example, Cancel default true makes Next default false.
        /// </summary>
        public virtual bool IsButtonNextDefault => !IsButtonCancelDefault;
        #endregion

        protected virtual string ExitMessage => ViewModelLocalizer.GetValue("Messages", "ExitMessage");

        /// <summary>
        /// The help topic of a page is its name without "ViewModel", e.g. "start.htm".
        /// </summary>
        public virtual string HelpTopicName => GetType().Name.Replace("ViewModel", string.Empty).ToLowerInvariant() + ".htm";

        public virtual bool HideProgramInfo => false;

        #region Button clicks
        /// <summary>
        /// A page without a next page stays where it is.
        /// </summary>
        public virtual Task OnClickNext() => Task.CompletedTask;

        public void OnClickPrev()
        {
            _mainViewActions.OnPrev?.Invoke();
        }

        public virtual async Task OnClickCancelAsync()
        {
            // Cancel asks the same exit question as Exit, so a page that overrides
            // OnClickExitAsync changes Cancel too.
            await OnClickExitAsync();
        }

        /// <summary>
        /// Closes the wizard once the user confirms the exit message.
        /// </summary>
        public virtual async Task OnClickExitAsync()
        {
            // The question is owned by the main window's handle, and the page waits here until the
            // box closes.
            var answer = await _messageBoxService.ShowAsync(ExitMessage, ViewModelLocalizer.GetValue("Global", "ConfirmTitle"),
                MessageBoxIcon.Question, _mainViewActions.GetHandle(), MessageBoxButton.Yes, MessageBoxButton.No);
            // Any answer other than Yes, including No, leaves the wizard open.
            if (answer == MessageBoxButton.Yes)
            {
                _mainViewActions.OnCancel?.Invoke();
            }
        }
        #endregion

        /// <summary>
        /// Rebuilds the page for back navigation, with the values the user entered.
        /// </summary>
        public ISetupStepViewModel Clone() => CreateViewModelAndFillProps();

        /// <summary>
        /// Implemented by each page; only the values its override copies into the new instance
        /// survive the rebuild.
        /// </summary>
        protected abstract ISetupStepViewModel CreateViewModelAndFillProps();
    }
}
