using MileRex.Model.Shared.Ini.AutoRenew;
using Ralvenor.UI.Common.Abstractions;
using Ralvenor.UI.Common.ViewModels;
using System;

namespace MileRex.ViewModels.RenewSettings
{
    /// <summary>
    /// Tab for updating from the Internet; the page tells it whether the local folder is chosen
    /// instead, which it writes into the shared settings object.
    /// </summary>
    public class RenewSettingsInternetViewModel : TabViewModelBase
    {
        readonly AutoRenewIniRegistry _autoRenewIni;
        readonly Func<string> _getTitle;

        public RenewSettingsInternetViewModel(IMessageBox messageBoxService, AutoRenewIniRegistry autoRenewIni, Func<string> getTitle)
        {
            _autoRenewIni = autoRenewIni;
            _getTitle = getTitle;
        }

        public string Title => _getTitle();

        public bool IsRenewModeLocal
        {
            set => _autoRenewIni.DownloadSource = value ? AutoRenewIniRegistry.SourceLocal : AutoRenewIniRegistry.SourceInternet;
        }
    }
}
