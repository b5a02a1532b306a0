/*
 * Asks for a folder to unpack the distribution into, then opens the execution page. The
 * constructor sets SetupTask to UnZip and proposes a default folder under the downloads location.
 * On Next, a per-program subfolder is appended to the chosen folder unless it already ends with
 * one, and the result becomes InstallDirectory.
 */
using MileRex.Model.Shared;
using MileRex.Model.Shared.Helpers;
using MileRex.Model.Shared.InstallationData;
using MileRex.Model.Shared.MessageBox;
using MileRex.Model.Shared.UIInteraction;
using MileRex.ViewModels.Base;
using MileRex.ViewModels.ModelInteraction;
using Ralvenor.UI.Common.Abstractions;
using Ralvenor.UI.Common.Commands;
using System;
using System.Threading.Tasks;
using System.Windows.Input;
using System.IO;


namespace MileRex.ViewModels
{
    public class UnpackViewModel : SetupStepViewModelBase
    {
		private string _selectedFolder;
        public UnpackViewModel(MainViewActions mainViewActions, SetupProgramInfo setupProgramInfo, ExecutionSetupParameters executionSetupParameters,
            UIInteractionClass uIInteraction, IMessageBox messageBoxService) : base(mainViewActions, setupProgramInfo, executionSetupParameters, uIInteraction, messageBoxService)
        {
            _executionSetupParameters.SetupTask = SetupTaskEnum.UnZip;

            ButtonVisiblePrev = false;
            ButtonVisibleNext = true;
            ButtonVisibleCancel = true;

			//default
			SelectedFolder = Path.Combine(IOHelperShared.GetDownloadsRalvenorInstFolder(), ProgramFolderName);
        }

        /// <summary>
        /// Example: program id "A" with version "1.2.3" gives "UP_A.1_2_3"; a null version gives
        /// "UP_A.".
        /// </summary>
        private string ProgramFolderName => "UP_" + _setupProgramInfo.ProgramId + "." + (_setupProgramInfo.ProgramVersion ?? string.Empty).Replace('.', '_');

        public string ProgramName => _setupProgramInfo.ProgramName;

        public string SelectedFolder
        {
            get { return _selectedFolder; }
            set
            {
                _selectedFolder = value;
                OnPropertyChanged(nameof(SelectedFolder));
                OnPropertyChanged(nameof(NextNotAvailable));
            }
        }

        /// <summary>
        /// Only an empty or null folder blocks Next; a whitespace-only folder passes this check.
        /// </summary>
        public override bool NextNotAvailable => IsNavigationHided || string.IsNullOrEmpty(SelectedFolder);

        public override async Task OnClickNext()
		{
			_executionSetupParameters.InstallDirectory = SelectedFolder;

			// Example: choosing C:\Work gives C:\Work\UP_A.1_2_3. Choosing a folder already named
			// UP_A.1_2_3, in any case, keeps it as it is. A whitespace-only value is stored
			// unchanged.
			if (!String.IsNullOrWhiteSpace(_executionSetupParameters.InstallDirectory)
					&& !String.Equals(Path.GetFileName(_executionSetupParameters.InstallDirectory), ProgramFolderName, StringComparison.OrdinalIgnoreCase))
			{
				_executionSetupParameters.InstallDirectory = Path.Combine(_executionSetupParameters.InstallDirectory, ProgramFolderName);
			}

			//Запуск окна с установкой
			await Task.Run(() => _mainViewActions.OnNext?.Invoke(new ExecViewModel(_mainViewActions, _setupProgramInfo, _executionSetupParameters, _uiInteraction, _messageBoxService)));
        }

		public ICommand BrowseFolderCommand
		{
			get
			{
				// A new command is created on each read, and the task returned by
				// BrowseFolderAsync is not awaited.
				return new RelayCommand(m => BrowseFolderAsync());
			}
		}

		public async Task BrowseFolderAsync()
		{
			var result = await _messageBoxService.BrowseFolderAsync(SelectedFolder, ViewModelLocalizer.GetValue("SelectCatalogCaption"), true);
			// The selected folder is replaced only when the result's Key is true; otherwise the
			// previous folder stays.
			if (result.Key)
			{
				SelectedFolder = result.Value;
			}
		}


		/// <summary>
		/// The constructor resets the folder to the default, so the current choice is copied into
		/// the rebuilt page afterwards.
		/// </summary>
		protected override ISetupStepViewModel CreateViewModelAndFillProps()
		{
			var selectedFolder = SelectedFolder;

			return new UnpackViewModel(_mainViewActions, _setupProgramInfo, _executionSetupParameters, _uiInteraction, _messageBoxService)
			{
				SelectedFolder = selectedFolder,
			};

		}

		#region Тексты
		public string WelcomeSetupText => string.Format(ViewModelLocalizer.GetValueByScope("Global", "WelcomeSetupText"), ProgramName);
		#endregion
	}
}
