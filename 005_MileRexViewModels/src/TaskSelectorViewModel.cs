/*
 * Lets the user pick a maintenance task and stores the choice directly in the shared execution
 * parameters as SetupTask, so later pages and rebuilt pages see it. On construction, a task still
 * NotSelected defaults to Install when a separate distribution folder is available, and otherwise
 * to Renew. OnClickNext maps each task to its page. Delete first asks for confirmation and stays
 * on this page unless the answer is Yes.
 */
using MileRex.Model.Shared;
using MileRex.Model.Shared.InstallationData;
using MileRex.Model.Shared.MessageBox;
using MileRex.Model.Shared.UIInteraction;
using MileRex.ViewModels.Base;
using MileRex.ViewModels.ModelInteraction;
using Ralvenor.UI.Common.Abstractions;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;



namespace MileRex.ViewModels
{
    public class TaskSelectorViewModel : SetupStepViewModelBase
    {
        public TaskSelectorViewModel(bool showPrevButton, MainViewActions mainViewActions, SetupProgramInfo programInfo, 
            ExecutionSetupParameters executionSetupParameters, UIInteractionClass uIInteraction, IMessageBox messageBoxService)
            : base(mainViewActions, programInfo, executionSetupParameters, uIInteraction, messageBoxService)
        {
            // Prev is shown only when the caller asks for it and the program is not installed. The
            // start page passes true only for installed programs, so coming from there Prev stays
            // hidden.
            ButtonVisiblePrev = showPrevButton && !programInfo.IsProgramInstalled;
            if (SelectedTask == SetupTaskEnum.NotSelected)
            {
                // A task already chosen earlier in the shared parameters is kept; only NotSelected
                // is replaced by the default.
                SelectedTask = IsDistribAvailable ? SetupTaskEnum.Install : SetupTaskEnum.Renew;
            }

            ButtonVisibleNext = ButtonVisibleCancel = true;
        }


        #region Properties
        /// <summary>
        /// The getter and setter go straight to the shared parameters, and setting the current
        /// value again does nothing.
        /// </summary>
        public SetupTaskEnum SelectedTask
        {
            get { return _executionSetupParameters.SetupTask; }
            set
            {
                if (_executionSetupParameters.SetupTask == value) return;

                _executionSetupParameters.SetupTask = value;
                OnPropertyChanged(nameof(SelectedTask));
            }
        }

        /// <summary>
        /// A distribution counts as available only when a setup directory is set and differs,
        /// ignoring case, from the install directory. Example: when the setup directory equals the
        /// install directory, this is false and the default becomes Renew.
        /// </summary>
        public bool IsDistribAvailable => !string.IsNullOrEmpty(_setupProgramInfo.SetupDirectory) &&
            !string.Equals(_setupProgramInfo.InstallDirectory, _setupProgramInfo.SetupDirectory, StringComparison.OrdinalIgnoreCase);

        /// <summary>
        /// The file check runs on every read, so the result follows the current contents of the
        /// setup directory.
        /// </summary>
        public bool IsStationAllowed => !string.IsNullOrEmpty(_setupProgramInfo.SetupDirectory)
            && System.IO.File.Exists(System.IO.Path.Combine(_setupProgramInfo.SetupDirectory, "InstCfg.ini"));

        #endregion

        #region Button clicks
        public override async Task OnClickNext()
        {
			// Any value not listed here does nothing and leaves the page open.
			switch (SelectedTask)
			{
				case SetupTaskEnum.Install:
					await Task.Run(() => _mainViewActions.OnNext?.Invoke(new InstallViewModel(_mainViewActions, _setupProgramInfo, _executionSetupParameters, _uiInteraction, _messageBoxService)));
					break;
				case SetupTaskEnum.Renew:
					await Task.Run(() => _mainViewActions.OnNext?.Invoke(new RenewViewModel(_mainViewActions, _setupProgramInfo, _executionSetupParameters, _uiInteraction, _messageBoxService)));
					break;
				case SetupTaskEnum.CreateDistrib:
				// CreateDistrib and SetAutorenewService open the same execution page and differ
				// only in the SetupTask value already stored in the shared parameters.
				case SetupTaskEnum.SetAutorenewService:
					await Task.Run(() => _mainViewActions.OnNext?.Invoke(new ExecViewModel(_mainViewActions, _setupProgramInfo, _executionSetupParameters, _uiInteraction, _messageBoxService)));
					break;
				case SetupTaskEnum.CreateControlStand:
					await Task.Run(() => _mainViewActions.OnNext?.Invoke(new StartStationViewModel(_mainViewActions, _setupProgramInfo, _executionSetupParameters, _uiInteraction, _messageBoxService)));
					break;
				case SetupTaskEnum.CreateShortcuts:
					await Task.Run(() => _mainViewActions.OnNext?.Invoke(new ShortcutsViewModel(_mainViewActions, _setupProgramInfo, _executionSetupParameters, _uiInteraction, _messageBoxService)));
					break;
				case SetupTaskEnum.Delete:
					var result = await _uiInteraction.UserQuestionsHandler.AskUserNewAsync(
						String.Format(ViewModelLocalizer.GetValue("DeleteConfirmMessage"), _setupProgramInfo.ProgramName),
						ViewModelLocalizer.GetValue("DeleteConfirmTitle"),
						Ralvenor.Model.Shared.Enums.MessageBoxIcon.Question, new List<MessageBoxButton> { MessageBoxButton.Yes, MessageBoxButton.No },
						false, _mainViewActions.GetHandle());

					// Any answer other than Yes leaves the user on this page.
					if (result == MessageBoxButton.Yes)
					{
						await Task.Run(() => _mainViewActions.OnNext?.Invoke(new ExecViewModel(_mainViewActions, _setupProgramInfo, _executionSetupParameters, _uiInteraction, _messageBoxService)));
					}

					break;
			}

		}
		
		#endregion


		/// <summary>
		/// SelectedTask is backed by the shared parameters, so the new constructor already sees the
		/// task, and the initializer assigns the same value, which the setter ignores.
		/// </summary>
		protected override ISetupStepViewModel CreateViewModelAndFillProps()
        {
            var selectedTask = SelectedTask;

            return new TaskSelectorViewModel(ButtonVisiblePrev, _mainViewActions, _setupProgramInfo, _executionSetupParameters, _uiInteraction, _messageBoxService)
            {
                SelectedTask = selectedTask,
            };
        }
    }
}
