/*
 * Drives the update settings window, where three tabs (internet, local folder, off) edit one
 * auto-renew ini object and one installation config, both taken from the task's special data.
 * SetSettings turns the selected tab into settings. A snapshot cloned at construction lets
 * WasChanged tell whether anything differs. Next confirms and saves when something has changed,
 * while Cancel and Exit ask before dropping changes; both paths end with the window's OnCancel
 * action.
 */
using MileRex.Model.Shared;
using MileRex.Model.Shared.Enums;
using MileRex.Model.Shared.Ini;
using MileRex.Model.Shared.Ini.AutoRenew;
using MileRex.Model.Shared.InstallationData;
using MileRex.Model.Shared.MessageBox;
using MileRex.Model.Shared.SpecialTaskData;
using MileRex.Model.Shared.UIInteraction;
using MileRex.ViewModels.Base;
using MileRex.ViewModels.Enums;
using MileRex.ViewModels.ModelInteraction;
using Ralvenor.UI.Common.Abstractions;
using Ralvenor.UI.Common.ViewModels;
using System;
using System.Linq;
using System.Threading.Tasks;

namespace MileRex.ViewModels.RenewSettings
{
    public class RenewSettingsMainViewModel : SetupStepViewModelBase
    {
        readonly TabViewModelBase[] _viewModels;
        RenewSettingsTabIndexEnum _selectedTab;
        AutoRenewIniRegistry _autoRenewIni;
        InstCfgIni _instCfgIni;
        /// <summary>
        /// Snapshot of the ini taken at construction; WasChanged compares it with the live object.
        /// </summary>
        readonly IAutoRenewIni autoRenewIniFirst;
        readonly int _autoRenewSettingsFirst;

        public RenewSettingsMainViewModel(MainViewActions mainViewActions, SetupProgramInfo setupProgramInfo, ExecutionSetupParameters executionSetupParameters, UIInteractionClass uiInteraction, IMessageBox messageBoxService)
            : base(mainViewActions, setupProgramInfo, executionSetupParameters, uiInteraction, messageBoxService)
        {
            _autoRenewIni = ((SpecialDataRenewSettings)executionSetupParameters.SpecialTaskData).AutoRenewIni;
            autoRenewIniFirst = _autoRenewIni.Clone();
            _instCfgIni = ((SpecialDataRenewSettings)executionSetupParameters.SpecialTaskData).InstCfgIni;
            _autoRenewSettingsFirst = _instCfgIni.AutoRenewActive;

            ViewData.Title = string.Format(ViewModelLocalizer.GetValue("Title"), CommonInfo.CompanyNameShortByLang);

            // Tab order is fixed: SelectedTab's enum value is cast to an index into this array,
            // and InternetTab, LocalTab and OffTab read positions 0, 1 and 2.
            _viewModels = new TabViewModelBase[3];
            _viewModels[0] = new RenewSettingsInternetViewModel(_messageBoxService, _autoRenewIni, () => ViewModelLocalizer.GetValue("RenewSettingsInternetViewTitle"));
            _viewModels[1] = new RenewSettingsLocalViewModel(_autoRenewIni, messageBoxService);
            _viewModels[2] = new RenewSettingsOffViewModel(setupProgramInfo);
            // The tab the user picks (the view binds each tab's IsSelected) becomes the selected tab.
            foreach (var tab in _viewModels)
                tab.PropertyChanged += (s, e) => { if (e.PropertyName == nameof(TabViewModelBase.IsSelected) && tab.IsSelected) { _selectedTab = (RenewSettingsTabIndexEnum)Array.IndexOf(_viewModels, tab); SetSettings(); } };

            // Set through the property so the matching tab is flagged as selected and SetSettings
            // runs for the start state.
            SelectedTab = GetTabFromSettings();

            ButtonVisibleCancel = ButtonVisibleNext = true;
            ButtonVisiblePrev = false;
        }

        /// <summary>
        /// Returns Off when AutoRenewSupport holds and the config does not hold 1, otherwise Local
        /// when the ini is in local mode, and otherwise Internet.
        /// </summary>
        RenewSettingsTabIndexEnum GetTabFromSettings()
        {
            if (AutoRenewSupport && _instCfgIni.AutoRenewActive != 1)
            {
                return RenewSettingsTabIndexEnum.Off;
            }
            else if (((AutoRenewIniRegistryProgram)_autoRenewIni).IsRenewModeLocal)
            {
                return RenewSettingsTabIndexEnum.Local;
            }
            else
            {
                return RenewSettingsTabIndexEnum.Internet;
            }
        }

        protected override ISetupStepViewModel CreateViewModelAndFillProps()
        {
            // The new instance reads the same ini objects and clones the ini again, so its change
            // baseline is the current, possibly edited, state.
            return new RenewSettingsMainViewModel(_mainViewActions, _setupProgramInfo, _executionSetupParameters, _uiInteraction, _messageBoxService);
        }

        public RenewSettingsTabIndexEnum SelectedTab
        {
            get { return _selectedTab; }
            set
            {
                // Other tabs are cleared only on a real change; setting the same value again keeps
                // its flag and just reapplies the settings.
                if (_selectedTab != value)
                {
                    foreach (var tab in _viewModels.Where(m => m.IsSelected))
                    {
                        tab.IsSelected = false;
                    }
                }

                // An out-of-range value is still stored, and SetSettings treats it like a non-Off
                // tab.
                if ((int)value < _viewModels.Length)
                {
                    _viewModels[(int)value].IsSelected = true;
                }

                _selectedTab = value;
                SetSettings();
                OnPropertyChanged(nameof(SelectedTab));
            }
        }

        public TabViewModelBase InternetTab => _viewModels[0];
        public TabViewModelBase LocalTab => _viewModels[1];
        public TabViewModelBase OffTab => _viewModels[2];

        /// <summary>
        /// SetSettings runs first so the objects match the current tab. The ini differing from its
        /// snapshot counts as a change. So does AutoRenewActive differing from its start value, but
        /// only when AutoRenewSupport holds and the config exists; &amp;&amp; binds tighter than
        /// ||.
        /// </summary>
        private bool WasChanged
        {
            get
            {
                SetSettings();
                return AutoRenewSupport && _instCfgIni.Exists() && _instCfgIni.AutoRenewActive != _autoRenewSettingsFirst ||
                    !autoRenewIniFirst.Equals(_autoRenewIni);
            }
        }

        public override string NextButtonText => "Ок";

        public override async Task OnClickNext()
        {
            if (WasChanged)
            {
                // The extra confirmation text is shown only when turning updates off; the other
                // tabs pass an empty string.
                string message = (SelectedTab == RenewSettingsTabIndexEnum.Off) ? ViewModelLocalizer.GetValue("RenewOffConfirm") : string.Empty;
                string title = ViewModelLocalizer.GetValue("Global", (SelectedTab == RenewSettingsTabIndexEnum.Off) ? "ConfirmTitle" : "MessageTitle");

                // SaveSettings is passed as the dialog's action; a false result keeps the window
                // open.
                if (!await _messageBoxService.ShowResultWithConfirmAsync(ViewModelLocalizer.GetValue("Messages", "ChangesSaved"), title, message, SaveSettings, viewModel: _mainViewActions.ViewModel))
                {
                    return;
                }
            }
            else if (!_autoRenewIni.Exists())
            {
                // Nothing changed, but no ini is stored yet, so the current settings are written
                // anyway.
                SaveSettings();
            }

            _mainViewActions.OnCancel?.Invoke();
        }

        protected override string ExitMessage => ViewModelLocalizer.GetValueByScope("Messages", "ExitMessage");

        public override async Task OnClickCancelAsync()
        {
            await OnClickExitAsync();
        }

        public override async Task OnClickExitAsync()
        {
            // No question is asked when nothing changed; otherwise No keeps the window open and
            // Yes closes it without saving.
            bool cancelExit = WasChanged;

            if (cancelExit)
            {
                cancelExit = await _messageBoxService.ShowAsync(ViewModelLocalizer.GetValue("ExitMessage"),
                    ViewModelLocalizer.GetValue("Global", "ConfirmTitle"),
                    Ralvenor.Model.Shared.Enums.MessageBoxIcon.Question,
                    _mainViewActions.GetHandle(),
                    MessageBoxButton.Yes, MessageBoxButton.No) == MessageBoxButton.No;
            }

            if (cancelExit)
            {
                return;
            }

            _mainViewActions.OnCancel?.Invoke();
        }

        void SetSettings()
        {
            if (SelectedTab == RenewSettingsTabIndexEnum.Off)
            {
                // 0 marks updates as off; any other tab sets 1 and tells the internet tab whether
                // local mode is chosen.
                _instCfgIni.AutoRenewActive = 0;
            }
            else
            {
                ((RenewSettingsInternetViewModel)InternetTab).IsRenewModeLocal = SelectedTab == RenewSettingsTabIndexEnum.Local;
                _instCfgIni.AutoRenewActive = 1;
            }
        }

        void SaveSettings()
        {
            // Written outside the try, so a failure here reaches the caller; the config is written
            // only if it exists, and its failures are ignored.
            _autoRenewIni.Write(false);

            try
            {
                if (_instCfgIni.Exists())
                {
                    _instCfgIni.Write(false);
                }
            }
            catch { }
        }

        public bool AutoRenewSupport
        {
            get
            {
                return false;
            }
        }

        public override bool HideProgramInfo => true;
    }
}
