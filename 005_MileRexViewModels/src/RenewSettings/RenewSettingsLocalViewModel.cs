/*
 * Tab for taking updates from a local folder. LocalRootDir reads and writes the shared auto-renew
 * ini object directly, so the main settings view model holding the same instance sees each edit.
 * SelectFolderAsync opens a folder browser at the current path and stores the chosen path only
 * when Key reports success.
 */
using MileRex.Model.Shared.Ini.AutoRenew;
using Ralvenor.UI.Common.Abstractions;
using Ralvenor.UI.Common.Commands;
using Ralvenor.UI.Common.ViewModels;
using System.Threading.Tasks;
using System.Windows.Input;

namespace MileRex.ViewModels.RenewSettings
{
    public class RenewSettingsLocalViewModel : TabViewModelBase
    {
        readonly AutoRenewIniRegistry _autoRenewIni;
        readonly IMessageBox _messageBoxService;

        public RenewSettingsLocalViewModel(AutoRenewIniRegistry autoRenewIni, IMessageBox messageBoxService)
        {
            _autoRenewIni = autoRenewIni;
            _messageBoxService = messageBoxService;
        }

        public string LocalRootDir
        {
            get { return _autoRenewIni.LocalRootDir; }
            set { _autoRenewIni.LocalRootDir = value; OnPropertyChanged(nameof(LocalRootDir)); }
        }

        /// <summary>
        /// The returned task is discarded, so the command does not wait for the dialog.
        /// </summary>
        public ICommand SelectFolderCommand => new RelayCommand(m => SelectFolderAsync());
        public async Task SelectFolderAsync()
        {
            var result = await _messageBoxService.BrowseFolderAsync(LocalRootDir, ViewModelLocalizer.GetValue("BrowseFolderTitle"));
            if (result.Key)
            {
                LocalRootDir = result.Value;
            }
        }
    }
}
