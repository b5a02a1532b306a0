/*
 * Runs the install-settings step. Two child view models collect the target folder and group and
 * the user's acceptance of the agreement, and each calls back into this step so the Next button's
 * availability and tooltip refresh. SaveUserFiles is stored in the shared execution parameters,
 * and setting it to true resets the child's folder and group to the program's current values. Next
 * validates the settings fully, writes the chosen folder, group and Install task into the
 * parameters, then moves to the shortcuts step.
 */
using MileRex.Model.Shared;
using MileRex.Model.Shared.Helpers;
using MileRex.Model.Shared.InstallationData;
using MileRex.Model.Shared.UIInteraction;
using MileRex.ViewModels;
using MileRex.ViewModels.Base;
using MileRex.ViewModels.Controls;
using MileRex.ViewModels.ModelInteraction;
using Ralvenor.UI.Common.Abstractions;
using System;
using System.Threading.Tasks;
using MessagesHandler = MileRex.Model.Shared.UIInteraction.MessagesHandler;

namespace MileRex.ViewModels
{
    public class InstallViewModel : SetupStepViewModelBase
    {
        public InstallViewModel(MainViewActions mainViewActions, SetupProgramInfo programInfo, ExecutionSetupParameters executionSetupParameters, UIInteractionClass uiInteraction, IMessageBox messageBoxService)
            : base(mainViewActions, programInfo, executionSetupParameters, uiInteraction,  messageBoxService)
        {
            ButtonVisibleNext=ButtonVisiblePrev=ButtonVisibleCancel = true;

            // The callback re-raises NextNotAvailable and both tooltip properties, because their
            // getters read the children's state and the bound view would not otherwise see the
            // change.
            SetupInstallSettingsViewModel = new InstallSettingsViewModel(_setupProgramInfo.TargetGroup, _setupProgramInfo.InstallDirectory,
                () => { OnPropertyChanged(nameof(NextNotAvailable)); OnPropertyChanged(nameof(ShowNextButtonToolTip)); OnPropertyChanged(nameof(NextButtonInvalidToolTip)); }, _messageBoxService,
                _mainViewActions.GetHandle(), _setupProgramInfo.InstallDirectory, _setupProgramInfo.TargetInstallDirectory, _setupProgramInfo.ProgramId);

            CheckAgreementViewModel = new CheckAgreementViewModel(_setupProgramInfo.SetupDirectory, _setupProgramInfo.InstallDirectory,
                () => { OnPropertyChanged(nameof(NextNotAvailable)); OnPropertyChanged(nameof(ShowNextButtonToolTip)); OnPropertyChanged(nameof(NextButtonInvalidToolTip)); }, _messageBoxService, _mainViewActions.GetHandle());

            // This is set last because the setter writes into SetupInstallSettingsViewModel, which
            // must already exist. It starts the step with folder and group at the program's own
            // values.
            SaveUserFiles = true;
        }

        public InstallSettingsViewModel SetupInstallSettingsViewModel { get; }
        public CheckAgreementViewModel CheckAgreementViewModel { get; }

        public bool SaveUserFiles
        {
            get
            {
                return _executionSetupParameters.SaveUserFiles;
            }
            set
            {
                _executionSetupParameters.SaveUserFiles = value;
                if (value == true)
                {
                    SetupInstallSettingsViewModel.SelectedFolder = _setupProgramInfo.InstallDirectory;
                    SetupInstallSettingsViewModel.SelectedGroup = _setupProgramInfo.TargetGroup;
                }
                OnPropertyChanged(nameof(SaveUserFiles));
            }
        }

        public override bool NextNotAvailable
        {
            get
            {
                // While navigation is hidden, Next is always unavailable. Otherwise it needs valid
                // settings and an accepted agreement.
                if (!IsNavigationHided)
                {
                    if (SetupInstallSettingsViewModel is not null && !SetupInstallSettingsViewModel.IsValid)
                    {
                        return true;
                    }
                    if (CheckAgreementViewModel is not null && !CheckAgreementViewModel.UserApprovedAgreement)
                    {
                        return true;
                    }
                    return false;
                }

                return true;
            }
        }

        public override async Task OnClickNext()
        {
            // Full validation runs only here. If it fails, nothing is written to the parameters
            // and the step stays where it is.
            if (!await SetupInstallSettingsViewModel.CheckIfValidTotallyAsync())
            {
                return;
            }

            _executionSetupParameters.InstallDirectory = SetupInstallSettingsViewModel.SelectedFolder;
            _executionSetupParameters.TargetGroup = SetupInstallSettingsViewModel.SelectedGroup;
            _executionSetupParameters.SetupTask = SetupTaskEnum.Install;

            await Task.Run(()=> {
                // The shortcuts step receives the same parameters object, which now holds the
                // chosen folder, group and task.
                _mainViewActions.OnNext(new ShortcutsViewModel(_mainViewActions, _setupProgramInfo, _executionSetupParameters, _uiInteraction, _messageBoxService));
            });
        }

        protected override ISetupStepViewModel CreateViewModelAndFillProps()
        {
            // This is read before constructing, because the new instance's constructor sets
            // SaveUserFiles to true on the parameters object it is given, which would overwrite a
            // false value chosen here.
            bool saveUserFiles = this.SaveUserFiles;

            InstallViewModel installViewModelNew = new InstallViewModel(_mainViewActions, _setupProgramInfo, _executionSetupParameters, _uiInteraction, _messageBoxService)
            {
                SaveUserFiles = saveUserFiles
            };

            // These copies happen after the initializer, because setting SaveUserFiles to true
            // there resets folder and group. Copying afterwards keeps the user's agreement, group
            // and folder choices.
            if(installViewModelNew.CheckAgreementViewModel is not null && CheckAgreementViewModel is not null)
            {
                installViewModelNew.CheckAgreementViewModel.UserApprovedAgreement = this.CheckAgreementViewModel.UserApprovedAgreement;
            }
            if(installViewModelNew.SetupInstallSettingsViewModel is not null && SetupInstallSettingsViewModel is not null)
            {
                installViewModelNew.SetupInstallSettingsViewModel.SelectedGroup = this.SetupInstallSettingsViewModel.SelectedGroup;
                installViewModelNew.SetupInstallSettingsViewModel.SelectedFolder = this.SetupInstallSettingsViewModel.SelectedFolder;
            }

            return installViewModelNew;
        }

        public override string NextButtonInvalidToolTip
        {
            get
            {
                // An unaccepted agreement gets its own localized message containing the company
                // name. Any other reason falls back to the base tooltip.
                if(CheckAgreementViewModel is not null && !CheckAgreementViewModel.UserApprovedAgreement)
                {
                    return String.Format(ViewModelLocalizer.GetValue("NextButtonInvalidToolTip"), CommonInfo.CompanyNameByLang);
                }
                return base.NextButtonInvalidToolTip;
            }
        }
    }
}
