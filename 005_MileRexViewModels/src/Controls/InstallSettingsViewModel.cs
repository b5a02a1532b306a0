using MileRex.Model.Shared.Ini;
using MileRex.Model.Shared.MessageBox;
using Ralvenor.UI.Common.Abstractions;
using Ralvenor.UI.Common.Commands;
using Ralvenor.UI.Common.ViewModels;
using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;

namespace MileRex.ViewModels.Controls
{
    /// <summary>
    /// Install folder and program group of the install pages; any change notifies the owner so it
    /// can recheck its buttons.
    /// </summary>
    public class InstallSettingsViewModel : ViewModelExt
    {
        readonly Action _onValidUpdateAction;
        readonly IMessageBox _messageBoxService;
        readonly IntPtr _mainWinHandle;
        readonly string _targetInstallDirectory;
        readonly string _programId;
        string _selectedFolder;
        string _selectedGroup;

        public InstallSettingsViewModel(string selectedGroup, string selectedFolder, Action onValidUpdateAction, IMessageBox messageBoxService,
            IntPtr mainWinHandle, string installDirectory, string targetInstallDirectory, string programId)
        {
            _selectedGroup = selectedGroup;
            _selectedFolder = selectedFolder;
            _onValidUpdateAction = onValidUpdateAction;
            _messageBoxService = messageBoxService;
            _mainWinHandle = mainWinHandle;
            _targetInstallDirectory = targetInstallDirectory;
            _programId = programId;
        }

        public string SelectedFolder
        {
            get => _selectedFolder;
            set
            {
                _selectedFolder = value;
                OnPropertyChanged();
                OnPropertyChanged(nameof(IsValid));
                _onValidUpdateAction?.Invoke();
            }
        }

        public string SelectedGroup
        {
            get => _selectedGroup;
            set
            {
                _selectedGroup = value;
                OnPropertyChanged();
                OnPropertyChanged(nameof(IsValid));
                _onValidUpdateAction?.Invoke();
            }
        }

        /// <summary>
        /// The folder is a full path and the group a menu folder name, nested with \ or /, both
        /// without characters a file name cannot hold.
        /// </summary>
        public bool IsValid => IsFolderValid(SelectedFolder) && IsGroupValid(SelectedGroup);

        static bool IsFolderValid(string folder) =>
            !string.IsNullOrWhiteSpace(folder) && folder.IndexOfAny(Path.GetInvalidPathChars()) < 0 && Path.IsPathFullyQualified(folder);

        static bool IsGroupValid(string group) =>
            !string.IsNullOrWhiteSpace(group) && group.Split('\\', '/').All(m => m.Trim().Length > 0 && m.IndexOfAny(Path.GetInvalidFileNameChars()) < 0);

        /// <summary>
        /// Besides IsValid, the folder's drive must exist, and a folder that already holds files
        /// other than this program's install is used only when the user agrees.
        /// </summary>
        public async Task<bool> CheckIfValidTotallyAsync()
        {
            if (!IsValid || !Directory.Exists(Path.GetPathRoot(SelectedFolder)))
            {
                await _messageBoxService.ShowAsync(this, string.Format(ViewModelLocalizer.GetValue("InvalidSettingsMessage"), SelectedFolder, SelectedGroup),
                    ViewModelLocalizer.GetValue("Global", "ErrorTitle"), Ralvenor.Model.Shared.Enums.MessageBoxIcon.Error, _mainWinHandle, MessageBoxButton.Ok);
                return false;
            }

            // A folder holding this program's own install record is its install folder.
            var folderIni = new SetupIni(_programId, SelectedFolder);
            var isOwnFolder = folderIni.IsInstalled && string.Equals(folderIni.ProgramId, _programId, StringComparison.OrdinalIgnoreCase);
            if (!isOwnFolder && Directory.Exists(SelectedFolder) && Directory.EnumerateFileSystemEntries(SelectedFolder).Any())
            {
                var answer = await _messageBoxService.ShowAsync(this, string.Format(ViewModelLocalizer.GetValue("FolderNotEmptyMessage"), SelectedFolder),
                    ViewModelLocalizer.GetValue("Global", "ConfirmTitle"), Ralvenor.Model.Shared.Enums.MessageBoxIcon.Question, _mainWinHandle, MessageBoxButton.Yes, MessageBoxButton.No);
                return answer == MessageBoxButton.Yes;
            }
            return true;
        }

        public ICommand BrowseFolderCommand => new RelayCommand(m => BrowseFolderAsync());

        /// <summary>
        /// The program's own folder name (from the default target) is added to a chosen folder
        /// that does not already end with it.
        /// </summary>
        public async Task BrowseFolderAsync()
        {
            var result = await _messageBoxService.BrowseFolderAsync(SelectedFolder, ViewModelLocalizer.GetValue("BrowseFolderTitle"), true);
            if (!result.Key)
            {
                return;
            }
            var programFolderName = Path.GetFileName((_targetInstallDirectory ?? string.Empty).TrimEnd('\\', '/'));
            SelectedFolder = string.IsNullOrEmpty(programFolderName) || string.Equals(Path.GetFileName(result.Value.TrimEnd('\\', '/')), programFolderName, StringComparison.OrdinalIgnoreCase)
                ? result.Value
                : Path.Combine(result.Value, programFolderName);
        }
    }
}
