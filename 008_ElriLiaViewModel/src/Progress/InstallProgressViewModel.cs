/*
 * Runs a caller-supplied action on a BackgroundWorker and shows its progress and status text. When
 * auto-hide is on, it also closes the window with a numeric result once the action ends. Run wraps
 * the worker in a ProgressInteractionWorker inside a fresh UIInteractionClass. Progress reported
 * by the action arrives through ProgressChanged, and status text arrives through the
 * ExecutionActionOnPropertyChange callback. Result messages from the action, and exceptions it
 * throws, are passed on to the main interaction's message handler. The run action, the main
 * interaction and the auto-hide flag must be set, by the first constructor or by the setters,
 * before Run is called.
 */
using Ralvenor.UI.Common.Abstractions;
using MileRex.Model.Shared.UIInteraction;
using System;
using System.ComponentModel;
using Ralvenor.UI.Common.ViewModels;
using MileRex.Model.Shared.UIInteraction.Interfaces;
using MileRex.Model.Shared.UIInteraction.MessagesHandler;
using Ralvenor.Exceptions.MileRex.Model.Shared;

namespace ElriLia.ViewModel.Progress {
    /// <summary> Модель представления окна установки программы </summary>
    public class InstallProgressViewModel : ViewModelExt<int>, IExecutableViewModel {
        private int _progressValue;
        /// <summary>
        /// Written by DoWork on the worker thread and read in RunWorkerCompleted: 1 means the
        /// action returned, 2 means it threw, 3 means it was cancelled by the user.
        /// </summary>
        private int _resultStatus;
        private string _status;

        /// <summary>
        /// Invoked once per Run from DoWork, with the worker-side interaction as its argument.
        /// </summary>
        private Action<UIInteractionClass> _runAction;

        /// <summary>
        /// Target for every result message, both those forwarded from the action and those built
        /// from its exceptions.
        /// </summary>
        private UIInteractionClass _mainInteractionClass;
        /// <summary>
        /// Rebuilt on each Run around the current BackgroundWorker, so each run reports through its
        /// own worker.
        /// </summary>
        private UIInteractionClass _actionUiInteraction;

        /// <summary>
        /// Passed into the worker-side interaction, so questions the action asks go through the
        /// same handler.
        /// </summary>
        private IUserQuestionsHandler _userQuestionsHandler;

        /// <summary> Нужно ли автоматическое закрытие при завершении обработки </summary>
        private bool _doAutoHide;

        /// <summary>
        /// Reads UserQuestionsHandler from mainInteractionClass, so that argument must not be null.
        /// Window size and title-bar buttons keep their defaults here.
        /// </summary>
        public InstallProgressViewModel(Action<UIInteractionClass> runAction, UIInteractionClass mainInteractionClass, bool doAutoHide, string title) {
            ProgressMaximum = 100;
            _runAction = runAction;
            _mainInteractionClass = mainInteractionClass;
            _userQuestionsHandler = mainInteractionClass.UserQuestionsHandler;
            _doAutoHide = doAutoHide;

            ViewData.Title = title;
        }

        /// <summary>
        /// Used when the run action, main interaction and auto-hide flag come later through the
        /// setters. The 500x130 window has no close, maximize or minimize button, which leaves
        /// closing to RunWorkerCompleted.
        /// </summary>
        public InstallProgressViewModel(IUserQuestionsHandler userQuestionsHandler){
            ProgressMaximum = 100;

            _userQuestionsHandler = userQuestionsHandler;
            ViewData.Width  = 500;
            ViewData.Height = 130;
            
            ViewData.HasCloseButton = false;
            ViewData.HasMaximizeButton = false;
            ViewData.HasMinimizeButton = false;
        }

        #region initialization of params
        /// <summary> Выполняемое действие после открытия окна (в отдельном потоке) </summary>
        public Action<UIInteractionClass> RunAction { set => _runAction = value; }
        public UIInteractionClass MainInteractionClass { set => _mainInteractionClass = value; }
        /// <summary> Нужно ли автоматическое закрытие при завершении обработки </summary>
        public bool DoAutoHide { set => _doAutoHide = value; }
        #endregion initialization of params
        /// <summary>
        /// Read once in Run and handed to ProgressInteractionWorker, so a change after Run does not
        /// affect the running action.
        /// </summary>
        public int ProgressMaximum { get; set; }

        /// <summary>
        /// Changed only from ProgressChanged, which makes it the single path for progress reaching
        /// the view.
        /// </summary>
        public int ProgressValue {
            get => _progressValue;
            private set => SetAndRaise(ref _progressValue, value);
        }

        public string Status {
            get => _status;
            set => SetAndRaise(ref _status, value);
        }
        /// <summary>
        /// Returns as soon as the worker starts. Completion is reported later through
        /// RunWorkerCompleted, not through this method.
        /// </summary>
        public void Run() {
            // выполняем установку в рабочем потоке
            BackgroundWorker backgroundWorker = new BackgroundWorker();
            // The interaction must exist before the handlers below attach to its message handler
            // and its progress interaction.
            _actionUiInteraction = new UIInteractionClass(new ProgressInteractionWorker(backgroundWorker, ProgressMaximum), _userQuestionsHandler);
            backgroundWorker.WorkerReportsProgress = true;
            backgroundWorker.WorkerSupportsCancellation = true;
            backgroundWorker.DoWork += DoWork;
            backgroundWorker.ProgressChanged += ProgressChanged;
            backgroundWorker.RunWorkerCompleted += RunWorkerCompleted;
            
            // Forwards each message the action reports to the main handler with its original type,
            // so the caller sees them in one place.
            _actionUiInteraction.ResultMessagesHandler.NewMessage += m => {
                _mainInteractionClass.ResultMessagesHandler.HandleMessage(m.Message, m.ResultMessageType);
            };

            // для отображения действия установки
            _actionUiInteraction.ProgressInteraction.ExecutionActionOnPropertyChange = () => {
                // Reads the current execution message whenever the progress interaction signals a
                // change and copies it into Status.
                StatusChanged(_actionUiInteraction.ProgressInteraction.ExecutionActionMessage.Message);
            };

            backgroundWorker.RunWorkerAsync();
        }

        /// <summary>
        /// Catches every exception from the action, so the worker always finishes normally and the
        /// outcome is carried by _resultStatus instead.
        /// </summary>
        private void DoWork(object sender, DoWorkEventArgs e) {
            ResultMessage messageToEmit = null;

            try {
                _runAction(_actionUiInteraction);
                _resultStatus = 1;

                // обработали отмену
            } catch (UserCancelledException duce) {
                messageToEmit = new ResultMessage(duce.Message, ResultMessageType.Warning);
                _resultStatus = 3;

                // обработали ошибку
            }
            catch (Exception exc) {
                messageToEmit = new ResultMessage(exc.Message, ResultMessageType.Error);
                _resultStatus = 2;
            }

            // Set only by the catches, so a successful run adds no message of its own.
            if (messageToEmit != null) {
                _mainInteractionClass.ResultMessagesHandler.HandleMessage(messageToEmit.Message, messageToEmit.ResultMessageType);
            }
        }

        private void ProgressChanged(object sender, ProgressChangedEventArgs e){
            // Negative percentages are ignored: a report of -1 leaves the bar where it was.
            if (e.ProgressPercentage > -1){
                ProgressValue = e.ProgressPercentage;
            }
        }

        private void StatusChanged(string status) {
            Status = status;
        }

        /// <summary>
        /// With auto-hide off, the window stays open after the work ends and the status code is not
        /// delivered.
        /// </summary>
        private void RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e) {
            // если разрешено автоматическое закрытие - закрываем окно формы 
            if (_doAutoHide) {
                // The value passed to Close becomes the modal result; RootViewModel treats only 1
                // as success.
                Close(_resultStatus);	// Result (Ok-1:Error-2:Abort-3)
            }
        }
    }
}
