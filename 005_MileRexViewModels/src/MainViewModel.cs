/*
 * Runs the setup wizard window and decides which step it opens on. Prepare sizes the window,
 * builds one ExecutionSetupParameters from the program info and the auto-run details, and pushes
 * the first step. Every step gets the same parameters object, so choices made in one step carry
 * into the later ones. Each step also gets a MainViewActions bundle, which it uses to push the
 * next step, go back or cancel. Steps holds the wizard history, with _curStep as the index of the
 * shown step. The window title, icon, navigation buttons, commands and help topic all follow
 * SelectedViewModel.
 */
using System;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using MileRex.Model.Shared;
using MileRex.Model.Shared.Enums;
using MileRex.Model.Shared.Helpers;
using MileRex.Model.Shared.InstallationData;
using MileRex.Model.Shared.MessageBox;
using MileRex.Model.Shared.UIInteraction;
using MileRex.Model.Shared.VersionsStuff;
using MileRex.ViewModels.Base;
using MileRex.ViewModels.Controls;
using MileRex.ViewModels.ModelInteraction;
using MileRex.ViewModels.RenewSettings;
using MileRex.ViewModels.SupportRequest;
using Ralvenor.Localization;
using Ralvenor.Model.Shared.Enums;
using Ralvenor.UI.Common;
using Ralvenor.UI.Common.Abstractions;
using Ralvenor.UI.Common.Commands;
using Ralvenor.UI.Common.ViewModels;


namespace MileRex.ViewModels
{
    public class MainViewModel : ViewModelExt
    {
        private const string ViewName = "MainWindow";
        public event EventHandler OnRequestClose;
        /// <summary>
        /// Starting at -1 lets the first OnNext move to index 0 and append the first step.
        /// </summary>
        private int _curStep = -1;
        private string _programIconSource;
        private SetupProgramInfo _setupProgramInfo;
        private ExecutionSetupParameters _executionSetupParameters;
        private IMessageBox _messageBoxService;
        private UIInteractionClass _uiInteraction;
        private IHelpService _helpService;
        /// <summary>
        /// Entries past _curStep are kept after going back and are only overwritten when OnNext
        /// reaches their slot again.
        /// </summary>
        private ObservableCollection<ISetupStepViewModel> _steps = new();
        /// <summary>
        /// Prepare replaces this default only for a special task whose auto-run details carry a
        /// non-blank HelpFileName.
        /// </summary>
        private string _helpFileName = "setup.chm";
        public MainViewModel() { }

        public void Prepare(SetupProgramInfo setupProgramInfo, SetupAutoRunDetails setupAutoRunDetails, UIInteractionClass uiInteraction, IMessageBox messageBoxService, IHelpService helpService)
        {
            // Swapping in a fresh instance lets every later read of the auto-run details go ahead
            // without a null check.
            setupAutoRunDetails ??= new SetupAutoRunDetails();
            Languages = new ObservableCollection<string>(Enum.GetNames(typeof(LocalizationLanguage)).OrderByDescending(m => m));
            // _selectedLang starts null, so this assignment passes the setter's change check. It
            // therefore also calls SelectLang and saves the current language.
            SelectedLang = Localizer.Instance.CurrentLang.ToString();
            
            // Special tasks get a fixed 474×576 window. Other runs start at 360×555 and let the
            // height follow the content.
            if (setupAutoRunDetails.SpecialTask != SpecialTaskEnum.None)
            {
                ViewData.Height = 474;
                ViewData.Width = 576;
            }else
            {
                ViewData.Height = 360;
                ViewData.Width = 555;
                ViewData.SizeToContentHeight = true;
            }

            ViewData.HasIcon = false;
            ViewData.CanResize = false;
            ViewData.HasMaximizeButton = false;
            ViewData.HasMinimizeButton = false;
            _uiInteraction = uiInteraction;
            _helpService = helpService;
            _messageBoxService = messageBoxService;
            _setupProgramInfo = setupProgramInfo;
            // Renew and Support special tasks skip the identity check. In any other case, missing
            // info or an empty ProgramId shows ErrorViewModel and returns early. IsSetupValid then
            // stays false, and the icon, header and installed-version logic are never set up.
            if (setupAutoRunDetails.SpecialTask != SpecialTaskEnum.Renew && setupAutoRunDetails.SpecialTask != SpecialTaskEnum.Support)
            {
                if (setupProgramInfo == null || string.IsNullOrEmpty(setupProgramInfo.ProgramId))
                {
                    // This default instance keeps members that read the parameters, such as
                    // ExecutionSetupResults and ProgramVersionInstalled, from meeting null on the
                    // error path.
                    _executionSetupParameters = new ExecutionSetupParameters();
                    ProgramIconSource = "Images/error32.png";
                    OnNext(new ErrorViewModel(BuildMainViewActions(), () => ViewModelLocalizer.GetValue("Errors", "ProgramNotIdentified"), _uiInteraction, _messageBoxService));
                    return;
                }
            }

            // IsSetupValid gates ProgramInfoVisible, so program details appear only once identity
            // has been checked or waived.
            IsSetupValid = true;
            // AutoRenewActive falls back to true when the program info has no stored value, and
            // shortcuts start at Menu only.
            _executionSetupParameters = new ExecutionSetupParameters
            {
                SetupDirectory = setupProgramInfo.SetupDirectory,
                InstallDirectory = _setupProgramInfo.TargetInstallDirectory,
                ProgramVersionInstalled = setupProgramInfo.ProgramVersionInstalled,
                DoRalvenorRenewService = true,
                AutoRenewActive = _setupProgramInfo.AutoRenewActive ?? true,
                ShortcutLevel = MainFileShortcutLevel.Menu,
                AutoMode = setupAutoRunDetails.AutoMode,
                NoRenewSvc = setupAutoRunDetails.NoRenewSvc,
                UseRenewSvc = setupAutoRunDetails.UseRenewSvc,
                RunAction = setupAutoRunDetails.RunAction, 
                SpecialTask = setupAutoRunDetails.SpecialTask,
                SpecialTaskData = setupAutoRunDetails.SpecialTaskData
            };
            // The Desktop bit is added when auto-run asks for it, or when the stored preference is
            // unset or true. Only an explicit false leaves it off, so a null preference gives
            // Menu|Desktop.
            if (setupAutoRunDetails.ShortcutDesktop)
            {
                _executionSetupParameters.ShortcutLevel |= MainFileShortcutLevel.Desktop;
            }
            else if (!_setupProgramInfo.ShortcutDesktop.HasValue || _setupProgramInfo.ShortcutDesktop.Value)
            {
                _executionSetupParameters.ShortcutLevel |= MainFileShortcutLevel.Desktop;
            }
          
            _executionSetupParameters.MileRexPath = setupAutoRunDetails.MileRexPath;
            _executionSetupParameters.SetupTask = setupAutoRunDetails.AutoStartType;
            
             // For SetupWithRenew, a non-empty TargetDir overrides the install directory and also
             // decides where TargetGroup comes from. With a TargetDir, the group comes from the
             // auto-run details; without one, it comes from the program info. Renew only records
             // the renewal file name.
             switch (_executionSetupParameters.SetupTask)
            {
                case SetupTaskEnum.SetupWithRenew:
                    if (!string.IsNullOrEmpty(setupAutoRunDetails.TargetDir))
                    {
                        _executionSetupParameters.InstallDirectory = setupAutoRunDetails.TargetDir;
                    }
                    _executionSetupParameters.TargetGroup = !string.IsNullOrEmpty(setupAutoRunDetails.TargetDir)
                        ? setupAutoRunDetails.TargetGroup
                        : _setupProgramInfo.TargetGroup;
                    break;
                case SetupTaskEnum.Renew:
                    _executionSetupParameters.RenewFileName = setupAutoRunDetails.RenewFileName;
                    break;
              }
             
            // The first step is chosen in priority order: special task, then a preset SetupTask,
            // then unpack mode, then a not-installed program with an install config, then the
            // normal start step.
            if (setupAutoRunDetails.SpecialTask != SpecialTaskEnum.None)
            {
                IsSpecialTask = true;
                // The help button shows only when auto-run supplies a help file, and that file
                // then replaces setup.chm.
                HideHelpButton = string.IsNullOrWhiteSpace(setupAutoRunDetails.HelpFileName);
                if (!HideHelpButton)
                {
                    _helpFileName = setupAutoRunDetails.HelpFileName;
                }

                HideLangSelector = true;
                switch (setupAutoRunDetails.SpecialTask)
                {
                    case SpecialTaskEnum.Renew: 
                        OnNext(new RenewSettingsMainViewModel(BuildMainViewActions(), _setupProgramInfo, _executionSetupParameters, _uiInteraction, _messageBoxService));
                        break;
                    case SpecialTaskEnum.Support:
                        OnNext(new SelectProgramViewModel(BuildMainViewActions(), _setupProgramInfo, _executionSetupParameters, _uiInteraction, _messageBoxService));
                        break;
                }
                   
            }else if (_executionSetupParameters.SetupTask != SetupTaskEnum.NotSet)
            {
                // With a preset task, non-manual runs jump straight to ExecViewModel. Manual runs
                // show TaskSelectorViewModel first.
                if (!setupAutoRunDetails.Manual)
                {
                    OnNext(new ExecViewModel(BuildMainViewActions(), _setupProgramInfo, _executionSetupParameters, _uiInteraction, _messageBoxService));
                }else
                {
                    OnNext(new TaskSelectorViewModel(false, BuildMainViewActions(), _setupProgramInfo, _executionSetupParameters, _uiInteraction, _messageBoxService));
                }
            }
            else if (string.IsNullOrEmpty(setupProgramInfo.SetupDirectory) && string.IsNullOrEmpty(setupProgramInfo.InstallDirectory) && 
                     !string.IsNullOrEmpty(setupProgramInfo.MainFile))
            {
                HideHelpButton = true;
                OnNext(new UnpackViewModel(BuildMainViewActions(), _setupProgramInfo, _executionSetupParameters, _uiInteraction, _messageBoxService));
            }
            else if (!_setupProgramInfo.IsProgramInstalled && _setupProgramInfo.InstCfgSetupExists)
            {
                OnNext(new StartStationViewModel(BuildMainViewActions(), _setupProgramInfo, _executionSetupParameters, _uiInteraction, _messageBoxService));
            }
            else
            {
                OnNext(new StartViewModel(BuildMainViewActions(), _setupProgramInfo, _executionSetupParameters, _uiInteraction, _messageBoxService));
            }
            
            // The icon and header are set after the first step exists, because SetWindowHeader may
            // copy the selected step's title.
            SetProgramIconSource();
            SetWindowHeader();
        }
        

        /// <summary>
        /// The header is rebuilt after the base refresh, because it is a localized string computed
        /// once, not a bound property.
        /// </summary>
        public override void RefreshAll()
        {
            base.RefreshAll();
            SetWindowHeader();
        }

        /// <summary>
        /// Chains to the full constructor with null auto-run details, which Prepare takes as the
        /// default launch options.
        /// </summary>
        public MainViewModel(SetupProgramInfo setupProgramInfo, UIInteractionClass uiInteraction, IMessageBox messageBoxService, IHelpService helpService):
            this(setupProgramInfo,null,  uiInteraction, messageBoxService, helpService)
        {
           
        }

        /// <summary>
        /// Prepare runs at once here, while the parameterless constructor leaves it to the caller.
        /// Members that read _executionSetupParameters or SelectedViewModel need Prepare to have
        /// run.
        /// </summary>
        public MainViewModel(SetupProgramInfo setupProgramInfo, SetupAutoRunDetails setupAutoRunDetails,  UIInteractionClass uiInteraction, IMessageBox messageBoxService, IHelpService helpService)
        {
            Prepare(setupProgramInfo, setupAutoRunDetails, uiInteraction, messageBoxService, helpService);
        }

        private MainViewActions BuildMainViewActions()
        {
            // Handle is read through a lambda when a step calls GetHandle, so steps see the window
            // handle even if it is set after they are built.
            return new MainViewActions(OnPrev, OnNext, OnCancel, this, () => Handle);
        }

        /// <summary>
        /// Steps fill the results inside the shared parameters, so this only shows them once
        /// execution has run.
        /// </summary>
        public ExecutionSetupResults ExecutionSetupResults => _executionSetupParameters.ExecutionSetupResults;

        public ObservableCollection<ISetupStepViewModel> Steps
        {
            get => _steps;
            set
            {
                _steps = value;
                OnPropertyChanged();
            }
        }

        private void SetProgramIconSource()
        {
            string strIcoBlack = string.Empty;
            strIcoBlack = "c_";
            // The icon path comes from the lower-cased renewal mask. A mask of "ABC" gives
            // "Images/c_abc.png", and a null mask gives "Images/c_.png".
            ProgramIconSource = "Images/" + strIcoBlack + (_setupProgramInfo.RenewMask ?? string.Empty).ToLower() + ".png";
        }

        public string ProgramIconSource
        {
            get => _programIconSource;
            set
            {
                _programIconSource = value;
                // The Avalonia path is derived from this value, so its change is raised here too.
                OnPropertyChanged();
                OnPropertyChanged(nameof(ProgramIconSourceAvalonia));
            }
        }

        public string ProgramIconSourceAvalonia => "avares://MileRex.UI.Avalonia/" + ProgramIconSource;
        

        /// <summary>
        /// SelectedViewModel is read without a null check, so this is valid only after a step has
        /// been selected.
        /// </summary>
        public bool ProgramIconVisible => !SelectedViewModel.HideProgramInfo;

        public bool ProgramInfoVisible => IsSetupValid && ProgramIconVisible;

        public bool IsSetupValid { get; private set; }



        public string ProgramName => _setupProgramInfo?.ProgramName;

        public string ProgramVersion => _setupProgramInfo?.ProgramVersion;

        public string ProgramVersionInstalled
        {
            get
            {
                // Text appears only when both versions are known and differ, ignoring case. For
                // example, package "2.0" with installed "1.5" formats the localized text with
                // "1.5", while equal versions give an empty string.
                if (!string.IsNullOrEmpty(ProgramVersion) && !string.IsNullOrEmpty(_executionSetupParameters.ProgramVersionInstalled) &&
                    !string.Equals(_executionSetupParameters.ProgramVersionInstalled, _setupProgramInfo.ProgramVersion, StringComparison.OrdinalIgnoreCase))
                {
                    return string.Format(ViewModelLocalizer.GetValueByScope(ViewName,"ProgramVersionInstalled"), _executionSetupParameters.ProgramVersionInstalled);
                }

                return string.Empty;
            }
        }



        public bool HideHelpButton { get; private set; }

        public bool HideLangSelector { get; private set; }

        public IntPtr Handle { get; set; }

        public string CompanyLogo => "Images/priledor.png";
        
        /// <summary>
        /// The installed version is still read from the execution parameters, which this method
        /// leaves unchanged. Only the name, version and icon follow the new info.
        /// </summary>
        public void UpdateProgramInfo(SetupProgramInfo setupProgramInfo)
        {
            _setupProgramInfo = setupProgramInfo;
            SetProgramIconSource();

            this.RaisePropertyChanged(nameof(ProgramName));
            this.RaisePropertyChanged(nameof(ProgramVersion));
            this.RaisePropertyChanged(nameof(VersionTitle));
            this.RaisePropertyChanged(nameof(ProgramVersionInstalled));
        }
        /// <summary>
        /// Moving forward overwrites the next slot if one exists, else appends. From [A,B,C] at
        /// index 0, OnNext(D) gives [A,D,C] at index 1. A step flagged SkipStep has its OnClickNext
        /// called at once, but it still keeps its slot in Steps.
        /// </summary>
        private void OnNext(ISetupStepViewModel nextModel)
        {
            _curStep++;
            if (Steps.Count > _curStep)
            {
                Steps[_curStep] = nextModel;
            }
            else
            {
                Steps.Add(nextModel);
            }

            SelectedViewModel = Steps[_curStep];
            if (SelectedViewModel.SkipStep)
            {
                SelectedViewModel.OnClickNext();
            }
        }

        /// <summary>
        /// Going back swaps the earlier step for its Clone, so the shown instance is rebuilt from
        /// the old one's state rather than reused.
        /// </summary>
        private void OnPrev()
        {
            _curStep--;
            Steps[_curStep] = Steps[_curStep].Clone();
            SelectedViewModel = Steps[_curStep];
        }

        private void OnCancel()
        {
            // The wizard does not close itself; the host window handles this event.
            OnRequestClose?.Invoke(this, new EventArgs());
        }

        public async Task Exit()
        {
            // SelectedViewModel.OnClickExitAsync decides how to wind the wizard down.
            await SelectedViewModel.OnClickExitAsync();
        }

        private ISetupStepViewModel _selectedViewModel;

        public ISetupStepViewModel SelectedViewModel
        {
            get => _selectedViewModel;
            set
            {
                _selectedViewModel = value;
                OnPropertyChanged();
                OnPropertyChanged(nameof(ProgramIconVisible));
                OnPropertyChanged(nameof(ProgramInfoVisible));
                // The installed-version text is refreshed only when the selected step is exactly
                // FinishViewModel, since the type check does not match subclasses.
                if (value != null && value.GetType() == typeof(FinishViewModel))
                {
                    OnPropertyChanged(nameof(ProgramVersionInstalled));
                }
            }
        }

        public bool ButtonVisiblePrev
        {
            // Like ProgramIconVisible, the getter needs a selected step. The setter writes through
            // to the step only when one exists.
            get => SelectedViewModel.ButtonVisiblePrev;

            set
            {
                if (SelectedViewModel != null)
                {
                    SelectedViewModel.ButtonVisiblePrev = value;
                }
                OnPropertyChanged();
            }
        }

        public bool ButtonVisibleNext => SelectedViewModel?.ButtonVisibleNext ?? false;

        public bool ButtonVisibleCancel => SelectedViewModel?.ButtonVisibleCancel ?? false;

        /// <summary>
        /// A new RelayCommand is created on each read, and each command acts on whichever step is
        /// selected when it runs.
        /// </summary>
        public ICommand OnClickPrevCommand => new RelayCommand(m => { SelectedViewModel?.OnClickPrev(); });

        public ICommand OnClickNextCommand => new RelayCommand(m => { SelectedViewModel?.OnClickNext(); });
        
        public ICommand OnClickExitCommand => new RelayCommand(m => { SelectedViewModel?.OnClickExitAsync(); });
        
        public ICommand OnClickCancelCommand => new RelayCommand(m => { SelectedViewModel?.OnClickCancelAsync(); });

        public ICommand ShowHelpCommand => new RelayCommand(m => { ShowHelp(); });

        private string FindHelp(string fileName)
        {
            // The search order is setup directory, then target install directory, then a COMMON
            // folder beside it. An install directory of C:\P\App ends at
            // C:\P\App\..\COMMON\setup.chm. An empty string means no file was found.
            var fullName = Path.Combine(_setupProgramInfo.SetupDirectory, fileName);
            if (!File.Exists(fullName))
            {
                fullName = Path.Combine(_setupProgramInfo.TargetInstallDirectory, fileName);
            }
            if (!File.Exists(fullName))
            {
                fullName = Path.Combine(_setupProgramInfo.TargetInstallDirectory, "..", "COMMON", fileName);
            }
            if (File.Exists(fullName))
            {
                return fullName;
            }
            return string.Empty;
        }
        
        public void ShowHelp()
        {
            try
            {
                var fileName = _helpFileName;
                var path = string.Empty;
                // For a non-English UI, a name like setup_<language>.chm is tried first, and the
                // base name is used if that fails. The chosen name also names the local copy
                // GetLocalHelpFile makes. The error message always quotes the base name.
                var tmpHelpFileName = Path.GetFileNameWithoutExtension(fileName) + "_" +
                                      Localizer.Instance.CurrentLang + Path.GetExtension(fileName);
                if (Localizer.Instance.CurrentLang != LocalizationLanguage.English)
                {
                    path = FindHelp(tmpHelpFileName);
                }
                
                if (string.IsNullOrEmpty(path))
                {
                    tmpHelpFileName = fileName;
                    path = FindHelp(tmpHelpFileName);
                }
                
                if (File.Exists(path))
                {
                    // The help topic comes from the current step, so help opens on the page for
                    // that step.
                    _helpService.ShowHelp(GetLocalHelpFile(path, tmpHelpFileName), SelectedViewModel.HelpTopicName);
                }else
                {
                    _messageBoxService.ShowAsync(this, string.Format(ViewModelLocalizer.GetValue("Errors", "HelpNotFound"), fileName),
                        ViewModelLocalizer.GetValue("Global", "ErrorTitle"), MessageBoxIcon.Error, Handle, MessageBoxButton.Ok);
                }
            }
            catch
            {
                // ignored
            }
        }

        private string GetLocalHelpFile(string path, string fileName)
        {
            // A local path is used as is. A network file is copied into the current directory, or
            // into the setup temp directory if that is also on the network. An existing copy with
            // the same name is reused without copying again.
            if (!IOHelperShared.IsNetworkPath(path))
            {
                return path;
            }

            var tmpDir = IOHelperShared.GetCurrentDirectory();
            
            if (IOHelperShared.IsNetworkPath(tmpDir))
            {
                tmpDir = IOHelperShared.GetSetupTempDirectory();
            }
            
            var locPath = Path.Combine(tmpDir, fileName);
            if (Path.Exists(locPath))
            {
                return locPath;
            }
            IOHelperShared.CopyFile(path, locPath, false);
            return locPath;
        }

        private void SetWindowHeader()
        {
            var extension = string.Empty;
            
            // Actions use the key "Header" plus the task name, such as "HeaderRenew". Special
            // tasks copy the selected step's title, which needs that step to derive from
            // ViewModelExt. Anything else uses the plain "Header" key.
            if (_executionSetupParameters.IsAction)
            {
                extension = _executionSetupParameters.SetupTask.ToString();
            }
            else if (_executionSetupParameters.SpecialTask != SpecialTaskEnum.None)
            {
                ViewData.Title = ((ViewModelExt)SelectedViewModel).ViewData.Title;
                return;
            }

            ViewData.Title = ViewModelLocalizer.GetValue(ViewName, "Header" + extension);
        }

        public override async Task<bool> RequestClose()
        {
            await SelectedViewModel.OnClickExitAsync();
            // Returning false keeps the window open, so closing goes through the step's exit flow.
            return false;
        }

        public string VersionTitle => string.Format(ViewModelLocalizer.GetValueByScope(ViewName, "VersionTitle"), ProgramVersion);

        public string HelpLink => ViewModelLocalizer.GetValueByScope(ViewName, "HelpLink");

        public bool IsSpecialTask { get; private set; }

        public string CloseButtonToolTip => IsSpecialTask? 
            ViewModelLocalizer.GetValueByScope(ViewName, "CloseButtonToolTipSpecTask") : 
            ViewModelLocalizer.GetValueByScope(ViewName, "CloseButtonToolTip");

        public ObservableCollection<string> Languages { get; private set; }

        public string SelectedLang
        {
            get { return _selectedLang; }

            set
            {
                // Unchanged values and names that don't parse as LocalizationLanguage are ignored.
                // A valid change switches the localizer, saves the choice and then notifies.
                if (_selectedLang != value && Enum.TryParse<LocalizationLanguage>(value, out var newLang))
                {
                    _selectedLang = value;
                    Localizer.Instance.SelectLang(newLang, false);
                    LanguageSelectorHelper.SaveSelectedLanguage(newLang);
                    OnPropertyChanged();
                }
            }
        }

        private string _selectedLang;
    }
}
