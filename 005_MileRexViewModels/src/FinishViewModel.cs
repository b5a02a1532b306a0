/*
 * Drives the last step of the setup wizard. It shows a success or an error result taken from a
 * FinishDetails object, offers to start the installed program, and routes the Cancel and Next
 * buttons. The constructor reads the setup task from the shared execution parameters to decide
 * which buttons are visible. After an install or update it refreshes the program info, and when an
 * action run succeeds it invokes the cancel action at once. Result texts come from delegates in
 * FinishDetails, so they are rebuilt each time a bound property is read.
 */
using MileRex.Model.Shared;
using MileRex.Model.Shared.Helpers;
using MileRex.Model.Shared.InstallationData;
using MileRex.Model.Shared.UIInteraction;
using MileRex.ViewModels;
using MileRex.ViewModels.Base;
using MileRex.ViewModels.ModelInteraction;
using Ralvenor.UI.Common.Abstractions;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using MessagesHandler = MileRex.Model.Shared.UIInteraction.MessagesHandler;

namespace MileRex.ViewModels
{
    public class FinishViewModel : SetupStepViewModelBase
    {
        private bool _doStartProgram;
        private string _programMainFileFullName;

        private FinishDetails _finishDetails;

        public IEnumerable<string> ErrorList => _finishDetails.ErrorList.Select(m => m.Message);

        public bool ErrorExists => _finishDetails.ErrorList is not null && _finishDetails.ErrorList.Any();

        /// <summary>
        /// File.Exists returns false for a null path, so the checkbox stays hidden when no install
        /// directory was given and _programMainFileFullName was never set.
        /// </summary>
        public bool ShowExecCheckBox => !ErrorExists && _finishDetails.ShowExecCheckBox && File.Exists(_programMainFileFullName);

        public bool RepairSuccess => _executionSetupParameters.SetupTask is SetupTaskEnum.Repair && !ErrorExists;

        public string ResultString
        {
            get
            {
                if (ErrorExists)
                {
                    return _finishDetails.GetResultStringError();
                }

                return ResultStringSuccess;
            }
        }

        private string ResultStringSuccess
        {
            get
            {
                var iniSectionString = _finishDetails.GetResultStringSuccess();

                // For an update the success text is used as a format string, with "{0}" replaced
                // by ProgramVersionInstalled. For example, "Updated to {0}" becomes "Updated to "
                // followed by that version.
                if (_executionSetupParameters.SetupTask is SetupTaskEnum.Update)
                {
                    iniSectionString = string.Format(iniSectionString, _executionSetupParameters.ProgramVersionInstalled);
                }

                return iniSectionString;
            }
        }

        public string AfterErrorActionText => _finishDetails.GetAfterErrorActionText();

        public override string CancelButtonText => ViewModelLocalizer.GetValue("CancelButtonText");
        public override string NextButtonText => ViewModelLocalizer.GetValue("NextButtonText");

        public override bool IsButtonCancelDefault => true;
        public override bool IsButtonNextDefault => !IsButtonCancelDefault;

        public bool DoStartProgram
        {
            get
            {
                return _doStartProgram;
            }
            set
            {
                _doStartProgram = value;
                OnPropertyChanged(nameof(DoStartProgram));
            }
        }

        public string ProgramName => _setupProgramInfo.ProgramName;

        public FinishViewModel(MainViewActions mainViewActions, SetupProgramInfo programInfo, ExecutionSetupParameters executionSetupParameters, FinishDetails finishDetails, Model.Shared.UIInteraction.UIInteractionClass uiInteraction, IMessageBox _messageBoxService)
            : base(mainViewActions, programInfo, executionSetupParameters, uiInteraction, _messageBoxService)
        {
            ButtonVisiblePrev = false;
            ButtonVisibleCancel = true;

            // After an install or update, the program info is read again from the install and
            // setup directories and passed to the main view model. The cast requires that shared
            // view model to be a MainViewModel.
            if (_executionSetupParameters.SetupTask is SetupTaskEnum.Install or SetupTaskEnum.Update)
            {
                _setupProgramInfo = new MileRex.InstallationData.InstallData(_executionSetupParameters.InstallDirectory, _executionSetupParameters.SetupDirectory).GetProgramInfo();
                ((MainViewModel)_mainViewActions.ViewModel).UpdateProgramInfo(_setupProgramInfo);
            }

            // Next stays hidden for Remove and Restore, and for Install when the program is still
            // not installed afterwards. Update, Repair or Check shows it whatever the install
            // state.
            ButtonVisibleNext = (_setupProgramInfo.IsProgramInstalled || _executionSetupParameters.SetupTask is not SetupTaskEnum.Install) &&
                _executionSetupParameters.SetupTask is not SetupTaskEnum.Remove && _executionSetupParameters.SetupTask is not SetupTaskEnum.Restore;

            DoStartProgram = true;

            // This must be assigned before the ErrorExists check below, which reads
            // _finishDetails.
            _finishDetails = finishDetails;

            if (!String.IsNullOrEmpty(executionSetupParameters.InstallDirectory))
            {
                _programMainFileFullName = Path.Combine(executionSetupParameters.InstallDirectory, programInfo.MainFile ?? string.Empty);
            }

            // In an action run that succeeded, every task except Check invokes the cancel action
            // straight from the constructor instead of waiting for a click.
            if(_executionSetupParameters.IsAction && !ErrorExists && _executionSetupParameters.SetupTask is not SetupTaskEnum.Check)
            {
                _mainViewActions.OnCancel?.Invoke();
            }
        }

        public override async Task OnClickCancelAsync()
        {
            // The flag is set before the await, so a second click while the work runs returns here
            // instead of launching the program twice.
            if (CancelButtonDisabled)
            {
                return;
            }
            CancelButtonDisabled = true;

            await Task.Run(()=> {
                // The program starts only if the checkbox is shown and ticked. The cancel action
                // runs either way, after the launch attempt.
                if (ShowExecCheckBox && DoStartProgram && File.Exists(_programMainFileFullName))
                {
                    CmdHelper.RunCmd(_programMainFileFullName, String.Empty);
                }
                _mainViewActions.OnCancel?.Invoke();
            });
        }

        public override async Task OnClickNext()
        {
            await Task.Run(()=> {
                _mainViewActions.OnNext?.Invoke(new StartViewModel(_mainViewActions, _setupProgramInfo, _executionSetupParameters, _uiInteraction, _messageBoxService));
            });
        }

        public string FinishSetupText
        {
            get
            {
                return String.Format(ViewModelLocalizer.GetValue("FinishSetupText"), this.ProgramName);
            }
        }

        public string RunProgramCaption
        {
            get
            {
                return String.Format(ViewModelLocalizer.GetValue("RunProgramCaption"), this.ProgramName);
            }
        }

        /// <summary>
        /// Builds a fresh instance from the same dependencies. Because the constructor runs again,
        /// DoStartProgram returns to true and the install/update refresh and the auto-cancel check
        /// repeat.
        /// </summary>
        protected override ISetupStepViewModel CreateViewModelAndFillProps()
        {
            return new FinishViewModel(_mainViewActions, _setupProgramInfo, _executionSetupParameters, _finishDetails, _uiInteraction, _messageBoxService);
        }

        /// <summary>
        /// Carries the outcome into the step. Its text delegates are called on every read of
        /// ResultString and AfterErrorActionText, and ErrorList starts empty, so a new instance
        /// means success.
        /// </summary>
        public class FinishDetails
        {
            public FinishDetails()
            {
                ErrorList = new List<MessagesHandler.ResultMessage>();
            }

            public Func<string> GetResultStringSuccess { get; set; }
            public Func<string> GetResultStringError { get; set; }
            public List<MessagesHandler.ResultMessage> ErrorList { get; set; }
            public bool ShowExecCheckBox { get; set; }
            public Func<string> GetAfterErrorActionText { get; set; }
        }    
    }
}
