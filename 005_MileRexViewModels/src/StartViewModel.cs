/*
 * Builds the first wizard page, which branches on whether the program is already installed. When
 * it is not, the constructor creates an install-settings child and an agreement child. Each child
 * gets a callback that re-raises NextNotAvailable and the two tooltip properties, so the Next
 * button is re-evaluated whenever a child changes. When the program is installed, both children
 * stay null and SkipStep is set. OnClickNext then either opens the task selector, or validates the
 * settings in full, writes the chosen folder, group and Install task into the shared execution
 * parameters, and opens the shortcuts page.
 */
using MileRex.Model.Shared;
using MileRex.Model.Shared.InstallationData;
using MileRex.Model.Shared.UIInteraction;
using MileRex.Model.Shared.UIInteraction.Interfaces;
using MileRex.ViewModels.Base;
using System;
using System.Threading.Tasks;
using MileRex.ViewModels.ModelInteraction;
using MileRex.ViewModels.Controls;
using Ralvenor.UI.Common.Abstractions;

namespace MileRex.ViewModels
{
    public class StartViewModel : SetupStepViewModelBase
    {
        public StartViewModel(MainViewActions mainViewActions, SetupProgramInfo programInfo, ExecutionSetupParameters executionSetupParameters, UIInteractionClass uiInteraction, IMessageBox messageBoxService)
            : base(mainViewActions, programInfo, executionSetupParameters, uiInteraction, messageBoxService)
        {
            ButtonVisiblePrev = false;
            ButtonVisibleNext = true;
            ButtonVisibleCancel = true;

            // The group and folder start from the execution parameters when those are non-empty,
            // and otherwise fall back to the program info values.
            SetupInstallSettingsViewModel = !IsProgramInstalled
                ? new InstallSettingsViewModel(
                    !string.IsNullOrEmpty(_executionSetupParameters.TargetGroup)
                        ? _executionSetupParameters.TargetGroup
                        : _setupProgramInfo.TargetGroup,
                    !string.IsNullOrEmpty(_executionSetupParameters.InstallDirectory)
                        ? _executionSetupParameters.InstallDirectory
                        : _setupProgramInfo.TargetInstallDirectory,
                    () =>
                    {
                        OnPropertyChanged(nameof(NextNotAvailable));
                        OnPropertyChanged(nameof(ShowNextButtonToolTip));
                        OnPropertyChanged(nameof(NextButtonInvalidToolTip));
                    }, _messageBoxService, _mainViewActions.GetHandle(), _setupProgramInfo.InstallDirectory,
                    _setupProgramInfo.TargetInstallDirectory, _setupProgramInfo.ProgramId) : null;

            // The same re-notification callback is given to the agreement child, so approving or
            // withdrawing the agreement also refreshes the Next button state and its tooltip.
            CheckAgreementViewModel = !IsProgramInstalled
                ? new CheckAgreementViewModel(_setupProgramInfo.SetupDirectory, _setupProgramInfo.InstallDirectory,
                    () =>
                    {
                        OnPropertyChanged(nameof(NextNotAvailable));
                        OnPropertyChanged(nameof(ShowNextButtonToolTip));
                        OnPropertyChanged(nameof(NextButtonInvalidToolTip));
                    }, _messageBoxService, _mainViewActions.GetHandle()) : null;

            // SkipStep is true only for an installed program, which is exactly the case where
            // neither child view model exists.
            SkipStep = IsProgramInstalled;
	    }
        
        public InstallSettingsViewModel SetupInstallSettingsViewModel { get; }

        public CheckAgreementViewModel CheckAgreementViewModel { get; }

        public bool IsProgramInstalled => _setupProgramInfo.IsProgramInstalled;

        public string ProgramName => _setupProgramInfo.ProgramName;

        #region Button Clicks

        public override async Task OnClickNext()
        {
            // With an installed program the task selector is opened with showPrevButton true, but
            // TaskSelectorViewModel still hides Prev because it also requires the program not to
            // be installed.
            if (IsProgramInstalled)
            {
                //Запуск окна с выбором задачи
                await Task.Run(() => _mainViewActions.OnNext?.Invoke(new TaskSelectorViewModel(true,_mainViewActions, _setupProgramInfo, _executionSetupParameters, _uiInteraction, _messageBoxService)));
            }
            else
            {
                //Запуск окна с выбором ярлыков
                if (!await SetupInstallSettingsViewModel.CheckIfValidTotallyAsync()) return;

                // This is reached only after the asynchronous full validation succeeds; on failure
                // the method returns and the page stays open. The choices are stored in the shared
                // parameters before navigating, so the shortcuts page receives them.
                _executionSetupParameters.InstallDirectory = SetupInstallSettingsViewModel.SelectedFolder;
                _executionSetupParameters.TargetGroup = SetupInstallSettingsViewModel.SelectedGroup;
                _executionSetupParameters.SetupTask = SetupTaskEnum.Install;
                await Task.Run(() => _mainViewActions.OnNext?.Invoke(new ShortcutsViewModel(_mainViewActions, _setupProgramInfo, _executionSetupParameters, _uiInteraction, _messageBoxService)));
            }
        }

        /// <summary>
        /// Next is blocked while navigation is hidden, when an existing settings child is invalid,
        /// or when an existing agreement child is unapproved. A null child counts as satisfied, so
        /// for an installed program only IsNavigationHided matters.
        /// </summary>
        public override bool NextNotAvailable =>
            IsNavigationHided
            || !((SetupInstallSettingsViewModel == null || SetupInstallSettingsViewModel.IsValid)
            && (CheckAgreementViewModel == null || CheckAgreementViewModel.UserApprovedAgreement));

        /// <summary>
        /// The agreement tooltip takes precedence: it is shown whenever the agreement child exists
        /// and is unapproved, even if the settings are also invalid. In every other case the base
        /// text is used.
        /// </summary>
        public override string NextButtonInvalidToolTip =>
            CheckAgreementViewModel != null && !CheckAgreementViewModel.UserApprovedAgreement ?
                string.Format(ViewModelLocalizer.GetValue("NextButtonInvalidToolTip"), CommonInfo.CompanyNameByLang)
            : base.NextButtonInvalidToolTip;
        #endregion

        /// <summary>
        /// Rebuilds the page and carries over the agreement approval and the chosen group and
        /// folder. Each copy happens only when both the old and the new page have that child.
        /// </summary>
        protected override ISetupStepViewModel CreateViewModelAndFillProps()
        {
            var vm = new StartViewModel(_mainViewActions, _setupProgramInfo, _executionSetupParameters, _uiInteraction, _messageBoxService);
            if (vm.CheckAgreementViewModel != null && CheckAgreementViewModel != null)
            {
                vm.CheckAgreementViewModel.UserApprovedAgreement = CheckAgreementViewModel.UserApprovedAgreement;
            }
            if (vm.SetupInstallSettingsViewModel != null && SetupInstallSettingsViewModel != null)
            {
                vm.SetupInstallSettingsViewModel.SelectedGroup = SetupInstallSettingsViewModel.SelectedGroup;
                vm.SetupInstallSettingsViewModel.SelectedFolder = SetupInstallSettingsViewModel.SelectedFolder;
            }
            return vm;
        }

        #region Тексты
        /// <summary>
        /// The localized template comes from the Global scope and receives the program name as its
        /// only format argument.
        /// </summary>
        public string WelcomeSetupText => string.Format(ViewModelLocalizer.GetValueByScope("Global", "WelcomeSetupText"), ProgramName);

        /// <summary>
        /// This text uses the same single-argument template pattern as WelcomeSetupText, but reads
        /// it from the default scope.
        /// </summary>
        public string AlreadyInstalledDescriptionOne => string.Format(ViewModelLocalizer.GetValue("AlreadyInstalledDescriptionOne"), ProgramName);
        #endregion
    }
}
