/*
 * Lets the user pick an update file and hands it to execution. The browse dialog filters files by
 * the program's renewal mask plus a mask built from the current version. Next checks that the
 * chosen file exists, stores it in the shared execution parameters and pushes ExecViewModel. A
 * clone made on back navigation keeps the chosen path.
 */
using System.IO;
using System.Threading.Tasks;
using System.Windows.Input;
using MileRex.Model.Shared;
using MileRex.Model.Shared.InstallationData;
using MileRex.Model.Shared.MessageBox;
using MileRex.Model.Shared.UIInteraction;
using MileRex.Model.Shared.VersionsStuff;
using MileRex.ViewModels.Base;
using MileRex.ViewModels.ModelInteraction;
using Ralvenor.Model.Shared.Enums;
using Ralvenor.UI.Common;
using Ralvenor.UI.Common.Abstractions;
using Ralvenor.UI.Common.Commands;

namespace MileRex.ViewModels
{
    public class RenewViewModel : SetupStepViewModelBase
    {
        public RenewViewModel(MainViewActions mainViewActions, SetupProgramInfo programInfo, ExecutionSetupParameters executionSetupParameters,
            UIInteractionClass uIInteraction, IMessageBox messageBoxService) : base(mainViewActions, programInfo, executionSetupParameters, uIInteraction, messageBoxService)
        {
            ButtonVisibleCancel = ButtonVisiblePrev = ButtonVisibleNext = true;
        }

        /// <summary>
        /// This turns true the first time a non-empty path is assigned, and nothing in this class
        /// sets it back to false.
        /// </summary>
        public bool SelectedFileWasEdited { get; set; }

        private string _selectedFile;
        public string SelectedFile
        {
            get => _selectedFile;
            set
            {
                _selectedFile = value;

                if (!SelectedFileWasEdited && !string.IsNullOrEmpty(_selectedFile))
                {
                    SelectedFileWasEdited = true;
                }
                
                OnPropertyChanged();
                // Next availability depends on the path, so it is re-raised with every change.
                OnPropertyChanged(nameof(NextNotAvailable));
                OnPropertyChanged(nameof(SelectedFileWasEdited));
            }
        }
        
        public ICommand BrowseFileCommand => new RelayCommand(m => BrowseFileAsync());

        public async Task BrowseFileAsync()
        {
           // The installed version is preferred, with the package version used when nothing is
           // installed. This same version feeds both the file mask and the filter text.
           var currentVersion = string.IsNullOrEmpty(_setupProgramInfo.ProgramVersionInstalled) 
               ? _setupProgramInfo.ProgramVersion
               : _setupProgramInfo.ProgramVersionInstalled;
           var versionMask = VersionMaskHelper.ConvertVersionToRenewMask(currentVersion);

            // The pattern joins the renewal mask, the version mask and "*.rn?", so with mask "ABC"
            // and version mask "V" it is "ABCV*.rn?". The "?" stands for one character after
            // ".rn".
            var result = await _messageBoxService.BrowseFileAsync($"{_setupProgramInfo.RenewMask}{versionMask}*.rn?",
                string.Empty, true, string.Empty, false, "Выберите файл обновления",
                string.Format(ViewModelLocalizer.GetValue("BrowseFileFilter"), _setupProgramInfo.ProgramName,
                    currentVersion, ".rn", _setupProgramInfo.RenewMask, versionMask, ".rn",
                    ".rnw", ".rnw"));

            // Key reports whether the dialog was confirmed; only the first selected path is used.
            if (result.Key)
            {
                SelectedFile = result.Value[0];
            }
        }

        public override bool NextNotAvailable => IsNavigationHided || string.IsNullOrEmpty(SelectedFile);

        public override async Task OnClickNext()
        {
            // A missing file shows a warning and leaves the wizard on this step, with nothing
            // stored.
            if (!File.Exists(SelectedFile))
            {
                await _messageBoxService.ShowAsync(string.Format(ViewModelLocalizer.GetValue("FileNotFoundMessage"), SelectedFile), 
                    ViewModelLocalizer.GetValue("FileNotFoundTitle"), MessageBoxIcon.Warning, _mainViewActions.GetHandle(), MessageBoxButton.Ok);
                return;
            }
            _executionSetupParameters.RenewFileName = SelectedFile;
            
            // The next step is pushed from a thread-pool thread through the shared OnNext action.
            await Task.Run(() =>
            {
                _mainViewActions.OnNext?.Invoke(new ExecViewModel(_mainViewActions, _setupProgramInfo,
                    _executionSetupParameters, _uiInteraction, _messageBoxService));
            });
        }

        protected override ISetupStepViewModel CreateViewModelAndFillProps()
        {
            return new RenewViewModel(_mainViewActions, _setupProgramInfo, _executionSetupParameters,
                _uiInteraction, _messageBoxService)
            {
                SelectedFile = SelectedFile
            };
        }
    }
}
