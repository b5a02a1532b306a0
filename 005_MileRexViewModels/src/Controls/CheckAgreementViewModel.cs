/*
 * Backs the license agreement checkbox and link on a setup step. Setting UserApprovedAgreement
 * notifies the view and then runs the callback given to the constructor, so the owner can recheck
 * its state. The agreement command looks for the PDF in the setup directory and then in the
 * install directory. It opens the file through explorer.exe on a worker thread, or shows a
 * localized error if neither file exists.
 */
using MileRex.Model.Shared.Helpers;
using MileRex.Model.Shared.MessageBox;
using Ralvenor.UI.Common.Abstractions;
using Ralvenor.UI.Common.Commands;
using Ralvenor.UI.Common.ViewModels;
using System;
using System.IO;
using System.Threading.Tasks;
using System.Windows.Input;

namespace MileRex.ViewModels.Controls
{
    public class CheckAgreementViewModel : ViewModelExt
    {
        /// <summary>
        /// Runs after every assignment to UserApprovedAgreement, even when the value has not
        /// changed, and may be null.
        /// </summary>
        Action _onValidUpdateAction;
        string _setupDirectory;
        string _installDirectory;
        readonly IntPtr _mainWinHandle;
        readonly IMessageBox _messageBoxService;
        bool _userApprovedAgreement;

        public CheckAgreementViewModel(string setupDirectory, string installDirectory, Action onValidUpdateAction, IMessageBox messageBoxService, IntPtr mainWinHandle)
        {
            _setupDirectory = setupDirectory;
            _installDirectory = installDirectory;
            _onValidUpdateAction = onValidUpdateAction;
            _messageBoxService = messageBoxService;
            _mainWinHandle = mainWinHandle;
        }

        public bool UserApprovedAgreement
        {
            get { return _userApprovedAgreement; }
            set
            {
                _userApprovedAgreement = value;
                RaisePropertyChanged(nameof(UserApprovedAgreement));
                _onValidUpdateAction?.Invoke();
            }
        }

        public ICommand ShowAgreementCommand => new RelayCommand(m => ShowAgreementStart());

        /// <summary>
        /// It is async void so the command can fire it without waiting; ShowAgreement catches its
        /// own exceptions, so none escape here.
        /// </summary>
        public async void ShowAgreementStart()
        {
            await ShowAgreement();
        }

        public async Task ShowAgreement()
        {
            try
            {
                // A null directory becomes an empty string, so the path is the bare file name and
                // File.Exists checks it against the current directory.
                string agreementFullFileName = Path.Combine(_setupDirectory ?? string.Empty, "eula.pdf");
                if (!File.Exists(agreementFullFileName))
                {
                    agreementFullFileName = Path.Combine(_installDirectory ?? string.Empty, "eula.pdf");
                }

                if (File.Exists(agreementFullFileName))
                {
                    await Task.Run(() => CmdHelper.RunCmd("explorer.exe", agreementFullFileName));
                }
                else
                {
                    await _messageBoxService.ShowAsync(this, string.Format(ViewModelLocalizer.GetValue("Errors", "HelpNotFound"), "eula.pdf"), ViewModelLocalizer.GetValue("Global", "ErrorTitle"), Ralvenor.Model.Shared.Enums.MessageBoxIcon.Error, _mainWinHandle, MessageBoxButton.Ok);
                }
            }
            catch { }
        }

        /// <summary>
        /// Puts the company name into the localized title pattern each time it is read.
        /// </summary>
        public string EulaTitle => string.Format(ViewModelLocalizer.GetValue("EulaTitle"), Model.Shared.CommonInfo.CompanyNameByLang);
    }
}
