/*
 * Runs one chosen setup task on a background worker and shows its progress, then moves the wizard
 * to the check results page, the finish page, or closes it. The constructor builds the worker and
 * its own UI interaction object and starts the run at once. DoExecution, on the worker thread,
 * dispatches on the setup task: to a local Setup run, to a supplied action, or to the renew
 * service. Errors, warnings and progress travel through the shared UI interaction object.
 * RunWorkerCompleted reads the collected messages, the cancel state and the exit flag to choose
 * the next page. Cancel and exit either go through the progress interaction or, for a
 * renew-service run, signal a named abort event.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Threading.Tasks;
using NLog;
using MileRex.Model.Shared;
using MileRex.Model.Shared.UIInteraction;
using MileRex.Model.Shared.UIInteraction.MessagesHandler;
using MileRex.Model.Shared.InstallationData;
using MileRex.Impl;
using MileRex.ViewModels.ModelInteraction;
using MileRex.Model.Shared.MessageBox;
using MileRex.ViewModels.Base;
using System.Runtime.CompilerServices;
using MileRex.Model.Shared.Enums;
using System;
using MileRex.Model.Shared.MMServices.RenewService;
using MileRex.Model.Shared.MMServices.RenewService.Events;
using MileRex.Model.Shared.UIInteraction.ForAuto;
using System.Collections.Concurrent;
using MileRex.CheckVersion.ErrorResults;
using Ralvenor.UI.Common.Abstractions;
using Ralvenor.Model.Shared.Enums;

namespace MileRex.ViewModels
{
    /// <summary>
    /// Wizard step that executes the selected setup task, shows its progress and header texts, and
    /// decides where the wizard goes when the work ends.
    /// </summary>
    public class ExecViewModel : SetupStepViewModelBase
    {
        private readonly Logger logger = LogManager.GetCurrentClassLogger();
        /// <summary>
        /// Backing value of ProgressValue, on the scale 0 to Maximum.
        /// </summary>
        private int _currentProgress;
        /// <summary>
        /// Chooses what happens after a cancelled run: true closes the wizard, false shows the
        /// finish page.
        /// </summary>
        private bool _isExitClicked;
        /// <summary>
        /// Runs DoExecution off the UI thread and raises ProgressChanged and RunWorkerCompleted on
        /// the context that called RunWorkerAsync.
        /// </summary>
        private readonly BackgroundWorker worker;

        /// <summary>
        /// UI interaction handed to every task run here; it is separate from _uiInteraction, and
        /// its result messages are forwarded to it.
        /// </summary>
        private readonly UIInteractionClass _actionUiInteration;

        /// <summary>
        /// Written by the Unpack branch on the worker thread and read by RunWorkerCompleted as the
        /// result program info.
        /// </summary>
        private SetupProgramInfo _unpackedProgramInfo;

        /// <summary>
        /// Assigned only when a task is handed to the renew service; once set, OnCancelAsync
        /// signals it instead of calling RequestCancel.
        /// </summary>
        private ServiceEvent _abortEvent;

        /// <summary>
        /// Built at the start of DoExecution and passed to FinishViewModel, which reads its texts,
        /// error list and checkbox flag.
        /// </summary>
        private FinishViewModel.FinishDetails _finishDetails;

        public ExecViewModel(MainViewActions mainViewActions,
            SetupProgramInfo programInfo,
            ExecutionSetupParameters executionSetupParameters,
            UIInteractionClass uiInteraction,
            IMessageBox messageBoxService)
                : base(mainViewActions, programInfo, executionSetupParameters, uiInteraction, messageBoxService)
        {
            // The worker reports progress and supports cancellation; both are needed by
            // ProgressInteractionWorker, which drives it.
            worker = new BackgroundWorker();
            worker.WorkerReportsProgress = true;
            worker.WorkerSupportsCancellation = true;
            worker.DoWork += DoExecution;
            worker.ProgressChanged += ProgressChanged;
            worker.RunWorkerCompleted += RunWorkerCompleted;
            // Progress reports from the task runs reach the worker through this wrapper, on the
            // scale of Maximum.
            var progress = new ProgressInteractionWorker(worker, Maximum);

            Model.Shared.UIInteraction.Interfaces.IUserQuestionsHandler userQuestionsHandler;
            // In auto mode questions are answered by UserQuestionsHandlerAuto, so the run does not
            // wait on dialogs.
            if (!_executionSetupParameters.AutoMode)
            {
                userQuestionsHandler = uiInteraction.UserQuestionsHandler;
            }
            else
            {
                Model.Shared.UIInteraction.Interfaces.IUserQuestionsHandler uqh = new UserQuestionsHandlerAuto();
                userQuestionsHandler = uqh;
            }
            // The main view's handle becomes the owner of dialogs raised during the run.
            _actionUiInteration = new UIInteractionClass(progress, userQuestionsHandler) { OwnerHandle = _mainViewActions.GetHandle.Invoke() };
            // Lets a new action text from the running task refresh the RunningAction binding.
            _actionUiInteration.ProgressInteraction.ExecutionActionOnPropertyChange = () => OnPropertyChanged(nameof(RunningAction));
            // The run's messages reach the caller's handler, which Starter and RootViewModel read.
            _actionUiInteration.ResultMessagesHandler.NewMessage += m => _uiInteraction.ResultMessagesHandler.HandleMessage(m.Message, m.ResultMessageType);
            // The work starts as soon as the view model is built, before the button flags below
            // are set.
            worker.RunWorkerAsync();

            ButtonVisibleCancel = true;
            // Back and Next are hidden for Repair and for runs of a supplied action; for example,
            // an Install run without an action shows both.
            ButtonVisiblePrev = ButtonVisibleNext = _executionSetupParameters.SetupTask != SetupTaskEnum.Repair && !_executionSetupParameters.IsAction;
            IsNavigationHided = true;
        }

        /// <summary>
        /// Completion handler of the worker; it runs after DoExecution has returned or thrown, and
        /// decides the next wizard page.
        /// </summary>
        private void RunWorkerCompleted(object	sender, RunWorkerCompletedEventArgs e)
        {
            // A failure of the work is an error of the run, shown on the finish page.
            if (e.Error != null)
            {
                // The exception text becomes an Error message, and that last message is also
                // copied into the finish page's error list.
                _actionUiInteration.ResultMessagesHandler.HandleMessage(e.Error.Message, ResultMessageType.Error);
                _finishDetails.ErrorList.Add(_actionUiInteration.ResultMessagesHandler.Messages.Last());
            }
            // A run succeeds only if no errors were collected and it was not cancelled; a
            // cancelled run is false even without any error.
            _executionSetupParameters.ExecutionSetupResults.Success = !_actionUiInteration.ResultMessagesHandler.ContainsErrors && !_actionUiInteration.ProgressInteraction.IsCancelled;
            // Check moves on to its results page, also when it was cancelled; a failed check
            // goes to the finish page with its error.
            if (_executionSetupParameters.SetupTask == Model.Shared.SetupTaskEnum.Check && e.Error == null)
            {
                _mainViewActions.OnNext?.Invoke(new CheckResultsViewModel(_mainViewActions,
                    _setupProgramInfo,
                    _executionSetupParameters,
                    _uiInteraction,
                    _messageBoxService));
            }
            else
            {
                // A run that was not cancelled goes to the finish page, except for an Unpack run
                // without errors.
                if (!_actionUiInteration.ProgressInteraction.IsCancelled)
                {
                    if (_executionSetupParameters.SetupTask == Model.Shared.SetupTaskEnum.Unpack)
                    {
                        if (_actionUiInteration.ResultMessagesHandler.ContainsErrors)
                        {
                            _mainViewActions.OnNext?.Invoke(new FinishViewModel(_mainViewActions,
                                _setupProgramInfo,
                                _executionSetupParameters,
                                _finishDetails,
                                _uiInteraction,
                                _messageBoxService));
                        }
                        else
                        {
                            // A clean unpack ends the wizard at once and hands back the unpacked
                            // program info as the result instead of showing the finish page.
                            _executionSetupParameters.ExecutionSetupResults.Success = true;
                            _executionSetupParameters.ExecutionSetupResults.ResultProgramInfo = _unpackedProgramInfo;
                            _mainViewActions.OnCancel?.Invoke();
                        }
                    }
                    else
                    {
                        _mainViewActions.OnNext?.Invoke(new FinishViewModel(_mainViewActions,
                            _setupProgramInfo,
                            _executionSetupParameters,
                            _finishDetails,
                            _uiInteraction,
                            _messageBoxService));
                    }
                }
                else if (_isExitClicked)
                {
                    _mainViewActions.OnCancel?.Invoke();
                }
                else
                {
                    _mainViewActions.OnNext?.Invoke(new FinishViewModel(_mainViewActions,
                        _setupProgramInfo,
                        _executionSetupParameters,
                        _finishDetails,
                        _uiInteraction,
                        _messageBoxService));
                }
            }
        }

        /// <summary>
        /// Full scale of the progress bar and of each part of the Update task.
        /// </summary>
        public int Maximum
        {
            get
            {
                return 100;
            }
        }

        /// <summary>
        /// Localized title of the step, chosen by the setup task.
        /// </summary>
        public string RunningHeader
        {
            get
            {
                return GetRunningHeader();
            }
        }

        /// <summary>
        /// Raised through ExecutionActionOnPropertyChange and by the Update branch when the action
        /// text changes.
        /// </summary>
        public string RunningAction => GetRunningAction();

        /// <summary>
        /// Prefers the action text that the running task has set; only when that is empty does it
        /// fall back to a localized text chosen by the task.
        /// </summary>
        private string GetRunningAction()
        {
            if (!string.IsNullOrEmpty(_actionUiInteration.ProgressInteraction.ExecutionActionMessage.Message))
            {
                return _actionUiInteration.ProgressInteraction.ExecutionActionMessage.Message;
            }
            else
            {
                // For example Delete gives the key RunningActionDelete, while Install, Update and
                // the settings tasks leave taskName empty and use the plain key RunningAction.
                var taskName = string.Empty;
                switch (_executionSetupParameters.SetupTask)
                {
                    case Model.Shared.SetupTaskEnum.Renew:
                    case Model.Shared.SetupTaskEnum.Check:
                    case Model.Shared.SetupTaskEnum.BuildDistr:
                    case Model.Shared.SetupTaskEnum.CreateControlStand:
                    case Model.Shared.SetupTaskEnum.Delete:
                    case Model.Shared.SetupTaskEnum.Repair:
                    case Model.Shared.SetupTaskEnum.Unpack:
                        taskName = _executionSetupParameters.SetupTask.ToString();
                        break;
                }
                var rentString = ViewModelLocalizer.GetValue("RunningAction" + taskName);

                // The Delete text gets the install directory filled into its format placeholder.
                if (_executionSetupParameters.SetupTask == Model.Shared.SetupTaskEnum.Delete)
                {
                    rentString = string.Format(rentString, _executionSetupParameters.InstallDirectory);
                }
                return rentString;
            }
        }

        /// <summary>
        /// Builds the key RunningHeader plus the task name; this list has Update but not
        /// CreateControlStand, so CreateControlStand, like Install, gets the plain key
        /// RunningHeader.
        /// </summary>
        private string GetRunningHeader()
        {
            var taskName = string.Empty;
            switch (_executionSetupParameters.SetupTask)
            {
                case Model.Shared.SetupTaskEnum.Renew:
                case Model.Shared.SetupTaskEnum.Check:
                case Model.Shared.SetupTaskEnum.BuildDistr:
                case Model.Shared.SetupTaskEnum.Delete:
                case Model.Shared.SetupTaskEnum.Update:
                case Model.Shared.SetupTaskEnum.Repair:
                case Model.Shared.SetupTaskEnum.Unpack:
                    taskName = _executionSetupParameters.SetupTask.ToString();
                    break;
            }
            return ViewModelLocalizer.GetValue("RunningHeader" + taskName);
        }

        /// <summary>
        /// Bound progress value; it raises a change only when the value differs.
        /// </summary>
        public int ProgressValue
        {
            get { return _currentProgress; }
            private set
            {
                if (_currentProgress != value)
                {
                    _currentProgress = value;
                    OnPropertyChanged();
                }
            }
        }

        /// <summary>
        /// Worker body: runs on a background thread, so it touches the UI only through
        /// _actionUiInteration and property change events. Any exception it throws ends the run and
        /// reaches RunWorkerCompleted in e.Error.
        /// </summary>
        private void DoExecution(object sender, DoWorkEventArgs e)
        {
            // The run checkbox on the finish page is shown unless the task is Delete or the
            // program info hides it; some branches below turn it off.
            _finishDetails = new FinishViewModel.FinishDetails()
            {
                ShowExecCheckBox = _executionSetupParameters.SetupTask != SetupTaskEnum.Delete && !_setupProgramInfo.HideExecCheckBox
            };
            // Each postfix starts empty, so a task that sets none, such as Install, gets the plain
            // keys ResultStringSuccess, ResultStringError and AfterErrorActionText.
            string resultStringSuccessPostfix = string.Empty;
            string resultStringErrorPostfix = string.Empty;
            string afterErrorActionTextPostfix = string.Empty;
            // The postfixes are captured by the lambdas, so the finish page builds its texts from
            // the values set by the task branch below, also when the work fails.
            _finishDetails.GetResultStringSuccess = () => ViewModelLocalizer.GetValue("ResultStringSuccess" + resultStringSuccessPostfix);
            _finishDetails.GetResultStringError = () => ViewModelLocalizer.GetValue("ResultStringError" + resultStringErrorPostfix);
            _finishDetails.GetAfterErrorActionText = () => ViewModelLocalizer.GetValue("AfterErrorActionText" + afterErrorActionTextPostfix);

            // The renew service is used only if it is not switched off, is wanted, and
            // ShouldUseServer agrees for this task, program and directory. CreateControlStand is
            // judged by the setup directory, every other task by the install directory. Only
            // CreateControlStand, Renew and Install read this flag.
            var useRService = !_executionSetupParameters.NoRenewSvc && _executionSetupParameters.DoRalvenorRenewService && RenewServiceClient.ShouldUseServer(_executionSetupParameters.SetupTask, _setupProgramInfo.ProgramId,
                _executionSetupParameters.SetupTask == SetupTaskEnum.CreateControlStand ? _executionSetupParameters.SetupDirectory : _executionSetupParameters.InstallDirectory,
                _executionSetupParameters.UseRenewSvc);

            switch (_executionSetupParameters.SetupTask)
            {
                case Model.Shared.SetupTaskEnum.Check:
                    {
                        if (_executionSetupParameters.IsAction)
                        {
                            // The supplied action returns its check errors through SpecialData,
                            // which is cast to the error list.
                            _executionSetupParameters.RunAction(_actionUiInteration);
                            _executionSetupParameters.CheckVerErrors = (IEnumerable<ICheckVerError>)_actionUiInteration.SpecialData;
                        }
                        else
                        {
                            var setup = new Setup(RunMode.Interactive, _executionSetupParameters.ShortcutLevel, true, _executionSetupParameters.DoRalvenorRenewService,
                                _executionSetupParameters.AutoRenewActive, _actionUiInteration);
                            // The check errors are kept in the parameters, where a later Repair
                            // run reads them.
                            _executionSetupParameters.CheckVerErrors = setup.RunCheck(_executionSetupParameters.InstallDirectory, _executionSetupParameters.SetupDirectory);
                        }
                        break;
                    }
                case Model.Shared.SetupTaskEnum.Repair:
                    {
                        // Repair uses Repair keys for all three texts and hides the run checkbox
                        // on the finish page.
                        afterErrorActionTextPostfix = resultStringSuccessPostfix = resultStringErrorPostfix = _executionSetupParameters.SetupTask.ToString();
                        _finishDetails.ShowExecCheckBox = false;
                        if (_executionSetupParameters.IsAction)
                        {
                            _executionSetupParameters.RunAction(_actionUiInteration);
                        }
                        else
                        {
                            var setup = new Setup(RunMode.Interactive, _executionSetupParameters.ShortcutLevel, true, _executionSetupParameters.DoRalvenorRenewService,
                                _executionSetupParameters.AutoRenewActive, _actionUiInteration);
                            // With errors from an earlier check, the repair is limited to them;
                            // with none, or no check at all, the overload without a list is used.
                            if (_executionSetupParameters.CheckVerErrors != null && _executionSetupParameters.CheckVerErrors.Any())
                            {
                                setup.RunRepair(_executionSetupParameters.InstallDirectory, _executionSetupParameters.CheckVerErrors,
                                    _executionSetupParameters.SetupDirectory);
                            }
                            else
                            {
                                setup.RunRepair(_executionSetupParameters.InstallDirectory, _executionSetupParameters.SetupDirectory);
                            }
                        }
                        break;
                    }

                case Model.Shared.SetupTaskEnum.CreateControlStand:
                    {
                        // Only the success text is specific to this task; the error texts keep the
                        // plain keys.
                        resultStringSuccessPostfix = _executionSetupParameters.SetupTask.ToString();
                        if (_executionSetupParameters.IsAction)
                        {
                            _executionSetupParameters.RunAction(_actionUiInteration);
                        }
                        else
                        {
                            if (useRService)
                            {
                                // A named event with a fresh GUID in its name is reset, kept in
                                // _abortEvent for the cancel buttons, and its name is passed to
                                // the service run so a Yes to cancel can signal it.
                                using var abortEvent = _abortEvent = new ServiceEvent("MileRex_" + System.Guid.NewGuid(), true);
                                abortEvent.Reset();
                                Executor  run = new();
                                run.ExecuteFromRalvenorRenewService(_executionSetupParameters.SetupTask,
                                                _executionSetupParameters.SetupDirectory,
                                                _executionSetupParameters.TargetGroup,
                                                _executionSetupParameters.AutoRenewActive,
                                                null,
                                                _setupProgramInfo.SetupDirectory,
                                                _setupProgramInfo.InstallDirectory,
                                                _actionUiInteration,
                                                _executionSetupParameters.MileRexPath,
                                                _executionSetupParameters.ShortcutLevel, 
                                                abortEvent.Name);
                            }
                            else
                            {
                                var setup = new Setup(RunMode.Interactive, _executionSetupParameters.ShortcutLevel, true, _executionSetupParameters.DoRalvenorRenewService,
                                    _executionSetupParameters.AutoRenewActive, _actionUiInteration);
                                // Without the service, the station setup runs locally on the setup
                                // directory.
                                setup.RunStationSetup(_executionSetupParameters.SetupDirectory);
                            }
                        }
                        break;
                    }

                case Model.Shared.SetupTaskEnum.Delete:
                    {
                        // Delete uses Delete keys for all three texts; the run checkbox was
                        // already hidden for Delete above.
                        afterErrorActionTextPostfix = resultStringErrorPostfix = resultStringSuccessPostfix = _executionSetupParameters.SetupTask.ToString();
                        if (_executionSetupParameters.IsAction)
                        {
                            _executionSetupParameters.RunAction(_actionUiInteration);
                        }
                        else
                        {
                            var setup = new Setup(RunMode.Interactive, _executionSetupParameters.ShortcutLevel, true, _executionSetupParameters.DoRalvenorRenewService,
                                _executionSetupParameters.AutoRenewActive, _actionUiInteration);
                            // The local delete is given both the install and the setup directory.
                            setup.RunDelete(_executionSetupParameters.InstallDirectory, _executionSetupParameters.SetupDirectory);
                        }

                        break;
                    }

                case Model.Shared.SetupTaskEnum.Renew:
                    {
                        // Renew has its own success and error texts; the after-error text keeps
                        // the plain key.
                        resultStringErrorPostfix = resultStringSuccessPostfix = _executionSetupParameters.SetupTask.ToString();
                        if (_executionSetupParameters.IsAction)
                        {
                            _executionSetupParameters.RunAction(_actionUiInteration);
                        }
                        else
                        {
                            if (useRService)
                            {
                                using var abortEvent = _abortEvent = new ServiceEvent("MileRex_" + System.Guid.NewGuid(), true);
                                abortEvent.Reset();
                                Executor  run = new();
                                // For Renew the service gets the renew file as its target, an
                                // empty string in place of the target group, and no shortcut
                                // level.
                                run.ExecuteFromRalvenorRenewService(_executionSetupParameters.SetupTask,
                                                _executionSetupParameters.RenewFileName,
                                                string.Empty,
                                                _executionSetupParameters.AutoRenewActive,
                                                null,
                                                _setupProgramInfo.SetupDirectory,
                                                _setupProgramInfo.InstallDirectory,
                                                _actionUiInteration,
                                                _executionSetupParameters.MileRexPath,
                                                Model.Shared.Enums.MainFileShortcutLevel.None, 
                                                abortEvent.Name);
                            }
                            else
                            {
                                var setup = new Setup(RunMode.Interactive, _executionSetupParameters.ShortcutLevel, true, _executionSetupParameters.DoRalvenorRenewService,
                                    _executionSetupParameters.AutoRenewActive, _actionUiInteration);
                                setup.RunRenew(_executionSetupParameters.InstallDirectory, _executionSetupParameters.RenewFileName);
                            }
                            // After either path the installed version is reread, but only when no
                            // error was collected so far.
                            UpdateProgramVersionInstalled();
                        }
                        break;
                    }

                // Install keeps all three plain text keys.
                case Model.Shared.SetupTaskEnum.Install:
                    {
                        if (_executionSetupParameters.IsAction)
                        {
                            _executionSetupParameters.RunAction(_actionUiInteration);
                        }
                        else
                        {

                            if (useRService)
                            {
                                using var abortEvent = _abortEvent = new ServiceEvent("MileRex_" + System.Guid.NewGuid(), true);
                                abortEvent.Reset();
                                Executor  run = new();
                                run.ExecuteFromRalvenorRenewService(_executionSetupParameters.SetupTask,
                                                _executionSetupParameters.InstallDirectory,
                                                _executionSetupParameters.TargetGroup,
                                                _executionSetupParameters.AutoRenewActive,
                                                null,
                                                _setupProgramInfo.SetupDirectory,
                                                _setupProgramInfo.InstallDirectory,
                                                _actionUiInteration,
                                                _executionSetupParameters.MileRexPath,
                                                _executionSetupParameters.ShortcutLevel,
                                                abortEvent.Name);
                            }
                            else
                            {
                                var setup = new Setup(RunMode.Interactive, _executionSetupParameters.ShortcutLevel, true, _executionSetupParameters.DoRalvenorRenewService,
                                    _executionSetupParameters.AutoRenewActive, _actionUiInteration);

                                // The local install takes the install and setup directories, the
                                // keep-user-files choice and the target group; the other arguments
                                // are fixed.
                                setup.RunSetup(_executionSetupParameters.InstallDirectory, _executionSetupParameters.SetupDirectory, _executionSetupParameters.SaveUserFiles, false, false,
                                    string.Empty, _executionSetupParameters.TargetGroup, false);
                            }
                            UpdateProgramVersionInstalled();
                        }
                        break;
                    }
                // Unpack always runs locally; it neither checks IsAction nor uses the renew
                // service.
                case Model.Shared.SetupTaskEnum.Unpack:
                    {
                        //NO REQUEST HANDLING!
                        var setup = new Setup(RunMode.Interactive, _executionSetupParameters.ShortcutLevel, true, _executionSetupParameters.DoRalvenorRenewService,
                            _executionSetupParameters.AutoRenewActive, _actionUiInteration);
                        // The unpacked program info is returned to the caller by
                        // RunWorkerCompleted when no error occurred.
                        _unpackedProgramInfo = setup.RunUnpack(_setupProgramInfo.MainFile, _executionSetupParameters.InstallDirectory);
                        break;
                    }
                case Model.Shared.SetupTaskEnum.BuildDistr:
                    {
                        // BuildDistr works only through a supplied action; its texts use
                        // BuildDistr keys and the run checkbox is hidden.
                        afterErrorActionTextPostfix = resultStringErrorPostfix = resultStringSuccessPostfix = _executionSetupParameters.SetupTask.ToString();
                        _finishDetails.ShowExecCheckBox = false;
                        if (_executionSetupParameters.IsAction)
                        {
                            _executionSetupParameters.RunAction(_actionUiInteration);
                        }
                        else
                        {
                            // This exception ends the worker; RunWorkerCompleted reports it as the
                            // error of the run on the finish page.
                            throw new System.Exception("Distr building is not available in setup.");
                        }
                        break;
                    }
                case Model.Shared.SetupTaskEnum.Update:
                    {
                        // Update shows its own success text but the Repair after-error text; the
                        // error text keeps the plain key.
                        resultStringSuccessPostfix = _executionSetupParameters.SetupTask.ToString();
                        afterErrorActionTextPostfix = Model.Shared.SetupTaskEnum.Repair.ToString();
                        _finishDetails.ShowExecCheckBox = false;

                        // The bar is split into three parts ending at 33, 66 and 100: check,
                        // repair, and station setup.
                        _actionUiInteration.ProgressInteraction.Parts = new int[] { 33, 66, 100 };
                        //check
                        _actionUiInteration.ProgressInteraction.NextPart();
                        _actionUiInteration.ProgressInteraction.SetPartDetails(Maximum);
                        // Inner progress on the same 100 scale; each report p advances the outer
                        // bar by p minus its CurValue.
                        var progressStandard = new ProgressInteractionAuto(Maximum);
                        progressStandard.OnApplyReportProgress += (p) => _actionUiInteration.ProgressInteraction.Next(p - _actionUiInteration.ProgressInteraction.CurValue);

                        // The inner runs use their own UI interaction but share the question
                        // handler, and their messages are forwarded, so their errors count in
                        // ContainsErrors and in the finish page's error list.
                        var ui = new UIInteractionClass(progressStandard, _actionUiInteration.UserQuestionsHandler);
                        ui.ResultMessagesHandler.NewMessage += (m) => _actionUiInteration.ResultMessagesHandler.HandleMessage(m.Message, m.ResultMessageType);

                        var setup = new Setup(RunMode.Interactive, _executionSetupParameters.ShortcutLevel, true, _executionSetupParameters.DoRalvenorRenewService,
                            _executionSetupParameters.AutoRenewActive, ui);
                        IEnumerable<ICheckVerError> checkErrors = setup.RunCheck(_executionSetupParameters.InstallDirectory, _executionSetupParameters.SetupDirectory);
                        
                        // When the check finds nothing, repair and station setup are skipped and
                        // the bar jumps to its end.
                        if (checkErrors.Any())
                        {
                            //repair
                            _actionUiInteration.ProgressInteraction.NextPart();
                            _actionUiInteration.ProgressInteraction.SetPartDetails(Maximum);
                            progressStandard.SetPartDetails(Maximum);
                            // Each later step sets a new action text at progress 0 and raises
                            // RunningAction, so the shown text follows the step.
                            _actionUiInteration.ProgressInteraction.ExecutionActionMessage = new Model.Shared.UIInteraction.Base.ExecActionMessage(ViewModelLocalizer.GetValue("RunningActionRepair"), 0);
                            RaisePropertyChanged(nameof(RunningAction));
                            // Each step gets a new Setup, all built on the same inner UI
                            // interaction.
                            setup = new Setup(RunMode.Interactive, _executionSetupParameters.ShortcutLevel, true, _executionSetupParameters.DoRalvenorRenewService,
                                _executionSetupParameters.AutoRenewActive, ui);
                            setup.RunRepair(_executionSetupParameters.InstallDirectory, checkErrors, _executionSetupParameters.SetupDirectory);

                            //arbeits stand
                            _actionUiInteration.ProgressInteraction.NextPart();
                            _actionUiInteration.ProgressInteraction.SetPartDetails(Maximum);
                            progressStandard.SetPartDetails(Maximum);
                            _actionUiInteration.ProgressInteraction.ExecutionActionMessage = new Model.Shared.UIInteraction.Base.ExecActionMessage(ViewModelLocalizer.GetValue("RunningActionStation"), 0);
                            RaisePropertyChanged(nameof(RunningAction));

                            setup = new Setup(RunMode.Interactive, _executionSetupParameters.ShortcutLevel, true, _executionSetupParameters.DoRalvenorRenewService,
                                    _executionSetupParameters.AutoRenewActive, ui);
                            setup.RunStationSetup(_executionSetupParameters.SetupDirectory);
                        }

                        // Fills the bar whichever path was taken.
                        _actionUiInteration.ProgressInteraction.ReportProgressMax();
                        break;
                    }
                // Both tasks rewrite the install settings of the installed program.
                case Model.Shared.SetupTaskEnum.CreateShortcuts:
                case Model.Shared.SetupTaskEnum.SetAutorenewService:
                    {
                        // Setting the auto-renew service switches auto-renew on; shortcuts keep the choice of the shortcuts page.
                        _executionSetupParameters.AutoRenewActive |= _executionSetupParameters.SetupTask == SetupTaskEnum.SetAutorenewService;
                        var setup = new Setup(RunMode.Interactive, _executionSetupParameters.ShortcutLevel, true, _executionSetupParameters.DoRalvenorRenewService,
                            _executionSetupParameters.AutoRenewActive, _actionUiInteration);
                        setup.RunChangeInstallSettings(_executionSetupParameters.InstallDirectory);
                        break;
                    }
                // Any other task runs nothing; the error list below is then built from the
                // messages gathered so far.
                default:
                    break;
            }

            // Errors and warning errors are collected for the finish page. This runs only when the
            // task branch returns; when it throws, RunWorkerCompleted adds the exception's message
            // to ErrorList instead.
            _finishDetails.ErrorList = _actionUiInteration.ResultMessagesHandler.Messages
                                            .Where(m => m.ResultMessageType == ResultMessageType.Error ||
                                                        m.ResultMessageType == ResultMessageType.WarningError)
                                            .ToList();
        }

        /// <summary>
        /// Called by Renew and Install after their run; with any collected error the stored version
        /// is left as it was.
        /// </summary>
        private void UpdateProgramVersionInstalled()
        {
            if (!_actionUiInteration.ResultMessagesHandler.ContainsErrors)
            {
                _executionSetupParameters.ProgramVersionInstalled = Setup.GetProgramInfo(_executionSetupParameters.InstallDirectory).ProgramVersionInstalled;
            }
        }

        /// <summary>
        /// Runs on the context of the RunWorkerAsync caller; negative percentages such as -1 leave
        /// the bar unchanged.
        /// </summary>
        private void ProgressChanged(object sender, ProgressChangedEventArgs e)
        {
            if (e.ProgressPercentage > -1)
            {
                ProgressValue = e.ProgressPercentage;
            }
        }

        public override async Task OnClickCancelAsync()
        {
            // The flag is written before the confirmation, so RunWorkerCompleted reads whichever
            // button was clicked last, also when the work ends before the confirmation returns;
            // cancel leads to the finish page, exit closes the wizard.
            _isExitClicked = false;
            await OnCancelAsync(ViewModelLocalizer.GetValue("CancelConfirmMessage"));
        }

        /// <summary>
        /// Closing the window goes through the same confirmation as the exit button, and false is
        /// returned whatever the user answers.
        /// </summary>
        public override async Task<bool> RequestClose()
        {
            await OnClickExitAsync();
            return false;
        }

        public override async Task OnClickExitAsync()
        {
            // A cancelled run then closes the wizard instead of showing the finish page.
            _isExitClicked = true;
            await OnCancelAsync(ViewModelLocalizer.GetValue("ExitConfirmMessage"));
        }

        /// <summary>
        /// Without an abort event the progress interaction asks the user and handles the cancel.
        /// For a renew-service run this step asks itself and, on Yes, signals the named event that
        /// the service run received.
        /// </summary>
        private async Task OnCancelAsync(string message)
        {
            if (_abortEvent == null)
            {
                _actionUiInteration.ProgressInteraction.RequestCancel(message, _mainViewActions.GetHandle.Invoke());
            }
            else
            { 
                // kein ProgressInteraction.RequestCancel!
                var res = await _actionUiInteration.UserQuestionsHandler.AskUserNewAsync(message, ViewModelLocalizer.GetValue("Global", "ConfirmTitle"), MessageBoxIcon.Warning, new List<MessageBoxButton> { MessageBoxButton.Yes, MessageBoxButton.No }, false, _mainViewActions.GetHandle.Invoke());
                if (res == MessageBoxButton.Yes)
                {
                    if (_abortEvent != null)
                    {
                        // A failure to signal the event is swallowed, so the dialog closes without
                        // an error.
                        try { _abortEvent.Set(); }
                        catch { }
                    }
                }
            }
        }

        /// <summary>
        /// Builds a fresh step from the same inputs; since the constructor starts the worker, the
        /// new step runs the task again at once.
        /// </summary>
        protected override ISetupStepViewModel CreateViewModelAndFillProps()
        {
            return new ExecViewModel(_mainViewActions,
                _setupProgramInfo,
                _executionSetupParameters,
                _uiInteraction,
                _messageBoxService);
        }

        /// <summary>
        /// This step never shows the tooltip of the Next button.
        /// </summary>
        public override bool ShowNextButtonToolTip
        {
            get
            {
                return false;
            }
        }

    }
}
