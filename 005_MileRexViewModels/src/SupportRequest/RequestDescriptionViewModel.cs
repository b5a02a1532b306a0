/*
 * First editing step of the support request: the user writes a description and builds a list of
 * attachments, starting from paths given in the special task data. Description writes straight
 * into the shared request parameters. The list holds FileViewModel wrappers whose remove buttons
 * call back into this view model, and FilesSelected tells the view whether the list is empty. Next
 * stores the attachments and opens the contact details step with the same parameters.
 */
using MileRex.Model.Shared.InstallationData;
using MileRex.Model.Shared.SpecialTaskData;
using MileRex.Model.Shared.UIInteraction;
using MileRex.ViewModels.Base;
using MileRex.ViewModels.ModelInteraction;
using MileRex.ViewModels.ModelViewModels;
using Ralvenor.UI.Common.Abstractions;
using Ralvenor.UI.Common.Commands;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using ElriLia.Model.SupportRequest;

namespace MileRex.ViewModels.SupportRequest
{
    public class RequestDescriptionViewModel : SupportRequestSetupStepBaseViewModel
    {
        SupportRequestParameters _supportRequestParameters;
        ObservableCollection<FileViewModel> _files;

        public RequestDescriptionViewModel(MainViewActions mainViewActions, SetupProgramInfo setupProgramInfo, ExecutionSetupParameters executionSetupParameters, UIInteractionClass uiInteraction, IMessageBox messageBoxService, SupportRequestParameters supportRequestParameters)
            : base(mainViewActions, setupProgramInfo, executionSetupParameters, uiInteraction, messageBoxService)
        {
            _supportRequestParameters = supportRequestParameters;
            _files = new ObservableCollection<FileViewModel>();
            var files = ((SpecialDataSupportRequest)executionSetupParameters.SpecialTaskData).Files;
            if (files != null)
            {
                foreach (var file in files)
                {
                    // Paths that do not exist at construction are dropped without notice.
                    if (File.Exists(file))
                    {
                        _files.Add(new FileViewModel(new SupportRequestAttachment(file), RemoveFile));
                    }
                }
            }

            ButtonVisibleCancel = ButtonVisiblePrev = false;
            ButtonVisibleNext = true;
        }

        public ObservableCollection<FileViewModel> Files
        {
            get { return _files; }
            // FilesSelected is raised as well, because replacing the list can change its count.
            set { SetAndRaise(ref _files, value); RaisePropertyChanged(nameof(FilesSelected)); }
        }

        public bool FilesSelected => Files.Count > 0;

        public string Description
        {
            get { return _supportRequestParameters.Description; }
            set
            {
                _supportRequestParameters.Description = value;
                RaisePropertyChanged(nameof(Description));
            }
        }

        public ICommand SelectFilesCommand => new RelayCommand(m => SelectFilesAsync());
        /// <summary>
        /// It is async void so the command can start it; Key reports whether the user confirmed,
        /// and Value holds the chosen paths.
        /// </summary>
        public async void SelectFilesAsync()
        {
            var result = await _messageBoxService.BrowseFileAsync("*", string.Empty, true, string.Empty, true, ViewModelLocalizer.GetValue("BrowseFilesTitle"));
            if (result.Key)
            {
                AddFiles(result.Value);
            }
        }

        private void AddFiles(string[] filesToAdd)
        {
            foreach (var file in filesToAdd)
            {
                var fileObj = new FileViewModel(new SupportRequestAttachment(file), RemoveFile);
                // Uses FileViewModel.Equals, so "C:\Log.txt" is skipped when "c:\log.TXT" is
                // already listed.
                if (!Files.Any(m => Equals(m, fileObj)))
                {
                    Files.Add(fileObj);
                    // Raised for each added file, so the view's empty-list state changes as soon
                    // as the first file arrives.
                    RaisePropertyChanged(nameof(FilesSelected));
                }
            }
        }

        void RemoveFile(FileViewModel file)
        {
            Files.Remove(file);
            RaisePropertyChanged(nameof(FilesSelected));
        }

        public override async Task OnClickNext()
        {
            // Select is deferred, so AttachedFiles yields whatever Files holds at the time it is
            // enumerated, not a copy made now.
            _supportRequestParameters.AttachedFiles = Files.Select(m => m.Attachment);
            await Task.Run(() => _mainViewActions.OnNext?.Invoke(new ContactDetailsViewModel(_mainViewActions, _setupProgramInfo, _executionSetupParameters, _uiInteraction, _messageBoxService, _supportRequestParameters)));
        }

        protected override ISetupStepViewModel CreateViewModelAndFillProps()
        {
            // The clone shares the parameters object; its files are the same attachments, removed
            // through the clone.
            var vm = new RequestDescriptionViewModel(_mainViewActions, _setupProgramInfo, _executionSetupParameters, _uiInteraction, _messageBoxService, _supportRequestParameters)
            {
                Description = Description
            };
            // Replaces the list the constructor built from the startup paths with wrappers of the
            // current attachments, so files the user added or removed carry over and each remove
            // button acts on the clone's own list.
            vm.Files = new ObservableCollection<FileViewModel>(Files.Select(m => new FileViewModel(m.Attachment, vm.RemoveFile)));
            return vm;
        }
    }
}
