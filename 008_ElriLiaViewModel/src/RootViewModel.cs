/*
 * Serves as the service window's view model and as an IWindowManager that opens dialogs on the
 * host's behalf. Each Exec method builds a view model through the factory, prepares it with the
 * caller's interaction and data, and shows it modally through the view manager. Async variants
 * await the modal call, while synchronous ones block on it. Progress windows succeed when their
 * dialog result is 1. Windows backed by MainViewModel succeed when the interaction's message
 * handler holds no errors. The class also loads the program list for display and answers display
 * and handle queries with fixed values or the stored WindowHandle.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Ralvenor.Localization;
using Ralvenor.UI.Common.Abstractions;
using Ralvenor.UI.Common.Commands;
using Ralvenor.UI.Common.ViewModels;
using MileRex.Model.Shared;
using MileRex.Model.Shared.InstallationData;
using MileRex.Model.Shared.MessageBox;
using MileRex.Model.Shared.SpecialTaskData;
using MileRex.Model.Shared.UIInteraction;
using MileRex.ViewModels;
using FenmeBex.Model;
using ElriLia.Model.Shared.ProgramInfo;
using ElriLia.ViewModel.ImageBased;
using ElriLia.ViewModel.News;
using ElriLia.ViewModel.Progress;
using IWindowManager = MileRex.Model.Shared.IWindowManager;

namespace ElriLia.ViewModel {
    public class RootViewModel: ViewModelExt, IWindowManager {
        readonly IMessageBox _messageBox;

        private readonly IViewModelFactory _viewModelFactory;

        private readonly IViewManager _viewManager;

        private readonly ILocalizer _localizer;

        /// <summary>
        /// The main interaction given at construction, exposed through UiInteraction.
        /// </summary>
        private readonly UIInteractionClass _uiInteractionMain;

        /// <summary>
        /// The host's own window manager. Program loading and program view models receive it, and
        /// Get delegates to it, even though this class also implements IWindowManager.
        /// </summary>
        private readonly IWindowManager _windowManager;

        private readonly IHelpService _helpService;

        /// <summary>
        /// Null until LoadPrograms first runs; each load replaces the whole collection.
        /// </summary>
        private ObservableCollection<ProgramInfoFullViewModel> _programInfoFullViewModels;

        private ProgramInfoFullViewModel _selectedItem;

        public RootViewModel(IMessageBox messageBox, IViewModelFactory viewModelFactory, IViewManager viewManager, ILocalizer localizer, UIInteractionClass uiInteractionMain, IWindowManager windowManager, IHelpService helpService) {
            _uiInteractionMain = uiInteractionMain;
            _messageBox = messageBox;
            _viewModelFactory = viewModelFactory;
            _viewManager = viewManager;
            _localizer = localizer;
            _windowManager = windowManager;
            _helpService = helpService;

            ViewData.SizeToContent = true;
            ViewData.Title = "Сервисное окно (Avalonia)";
        }

        public ProgramInfoFullViewModel SelectedItem {
            get => _selectedItem;
            set => SetAndRaise(ref _selectedItem, value);
        }

        public ObservableCollection<ProgramInfoFullViewModel> Programs {
            get => _programInfoFullViewModels;
            set => SetAndRaise(ref _programInfoFullViewModels, value);
        }

        /// <summary>
        /// Set by the host, directly or through SetMainWindow. It is read when program view models
        /// are created, so it should be set before loading programs.
        /// </summary>
        public IntPtr WindowHandle { get; set; }


        /// <summary>
        /// Blocks the caller until loading ends. Task.Run keeps the awaits inside LoadProgramsAsync
        /// off the caller's synchronization context while this thread waits. Load exceptions
        /// surface here.
        /// </summary>
        public void LoadPrograms() {
            Programs = new ObservableCollection<ProgramInfoFullViewModel>(Task.Run(() => LoadProgramsAsync()).ConfigureAwait(false).GetAwaiter().GetResult());
        }

        /// <summary>
        /// Creates a new FenmeBexMain on every call. Select is lazy, so the view models, and the
        /// WindowHandle they capture, come into being when the ObservableCollection constructor
        /// enumerates the result.
        /// </summary>
        public async Task<IEnumerable<ProgramInfoFullViewModel>> LoadProgramsAsync() {
            FenmeBexMain m = new FenmeBexMain(_windowManager, true);
            IEnumerable<ProgramInfoFull> programs = await m.GetProgramsInfoAsync(null, true);
            return programs.Select(p => new ProgramInfoFullViewModel(p, _windowManager, WindowHandle));
        }

        /// <summary>
        /// Each read of this property returns a new RelayCommand.
        /// </summary>
        public ICommand CloseCommand {
            get { return new RelayCommand(m => Close()); }
        }

        public ICommand LoadProgramsCommand {
            get { return new RelayCommand(m => LoadPrograms()); }
        }

        /// <summary>
        /// The window is visible only when the entry assembly's full name begins with that exact
        /// name followed by a comma. The comma rules out longer names such as
        /// "ElriLia.UI.Avalonia.Desktop.Extra".
        /// </summary>
        public override bool IsHidden =>!System.Reflection.Assembly.GetEntryAssembly().FullName.StartsWith("ElriLia.UI.Avalonia.Desktop,");

        public UIInteractionClass UiInteraction =>_uiInteractionMain;

        /// <summary>
        /// Starts the action before the modal view is shown, so the action can be reporting before
        /// the window appears. DoAutoHide is set to true so the window closes itself, and the value
        /// passed to Close becomes the result. Blocks until that happens and returns true only when
        /// the action returned without throwing.
        /// </summary>
        private bool StartProgressWindow(UIInteractionClass mainUiInteraction,Action<UIInteractionClass> runAction,string title) {
            InstallProgressViewModel vm = _viewModelFactory.Create<InstallProgressViewModel>(m => {
                m.MainInteractionClass = mainUiInteraction;
                m.RunAction = runAction;
                m.DoAutoHide = true;
                m.ViewData.Title = title;
            });
            vm.Run();

            int result = Task.Run(() => _viewManager.ShowModalAsync<int>(vm)).ConfigureAwait(false).GetAwaiter().GetResult();
            return result == 1;
        }

        /// <summary>
        /// Same steps as StartProgressWindow, except that the modal result is awaited instead of
        /// blocked on.
        /// </summary>
        private async Task<bool> StartProgressWindowAsync(UIInteractionClass mainUiInteraction, Action<UIInteractionClass> runAction, string title) {
            InstallProgressViewModel vm = _viewModelFactory.Create<InstallProgressViewModel>(m => {
                m.MainInteractionClass = mainUiInteraction;
                m.RunAction = runAction;
                m.DoAutoHide = true;
                m.ViewData.Title = title;
            });
            vm.Run();

            int result = await _viewManager.ShowModalAsync<int>(vm);
            return result == 1;
        }

        /// <summary>
        /// Installs and downloads share the same progress window; only the action and title differ.
        /// </summary>
        public bool ExecInstallProgressWindow(UIInteractionClass mainUiInteraction, Action<UIInteractionClass> installAction, string title) => StartProgressWindow(mainUiInteraction, installAction, title);

        public async Task<bool> ExecInstallProgressWindowAsync(UIInteractionClass mainUiInteraction, Action<UIInteractionClass> installAction, string title) => await StartProgressWindowAsync(mainUiInteraction, installAction, title);

        public bool ExecDownloadProgressWindow(UIInteractionClass mainUiInteraction, Action<UIInteractionClass> downloadingAction, string title) => StartProgressWindow(mainUiInteraction, downloadingAction, title);

        public async Task<bool> ExecDownloadProgressWindowAsync(UIInteractionClass mainUiInteraction, Action<UIInteractionClass> downloadingAction, string title) => await StartProgressWindowAsync(mainUiInteraction, downloadingAction, title);

        /// <summary>
        /// Unlike the other progress calls, this one goes through MainViewModel driven by the task
        /// type and setup info.
        /// </summary>
        public async Task<bool> ExecProgressWindowAsync(UIInteractionClass mainUiInteraction, Action<UIInteractionClass> action, SetupTaskEnum actionType, SetupProgramInfo setupProgramInfo) => await StartProgressWindowRalvenorAsync(mainUiInteraction, action, actionType, setupProgramInfo);

        /// <summary>
        /// The action runs inside MainViewModel as an auto-start task with AutoMode off. Success is
        /// judged by whether the main interaction's handler holds errors once the window closes, so
        /// warnings do not make it false.
        /// </summary>
        private async Task<bool> StartProgressWindowRalvenorAsync(UIInteractionClass mainUiInteraction, Action<UIInteractionClass> action, SetupTaskEnum actionType, SetupProgramInfo setupProgramInfo) {

            SetupAutoRunDetails setupAutoRunDetails = new SetupAutoRunDetails {
                AutoStartType = actionType,
                AutoMode = false,
                RunAction = action,
            };

            MainViewModel vm = _viewModelFactory.Create<MainViewModel>(
                m => m.Prepare(setupProgramInfo, setupAutoRunDetails, mainUiInteraction, _messageBox, _helpService));

            await _viewManager.ShowModalAsync(vm);
            return !mainUiInteraction.ResultMessagesHandler.ContainsErrors;
        }

        /// <summary>
        /// Sets no RunAction. MainViewModel is steered by SpecAutoRenew and its data, and nothing
        /// is returned to the caller.
        /// </summary>
        public async Task ExecAutoRenewSetupWindowAsync(UIInteractionClass mainUiInteraction, SetupProgramInfo setupProgramInfo, SpecialDataRenewSettings autoRenewIni) {

            SetupAutoRunDetails setupAutoRunDetails = new SetupAutoRunDetails {
                AutoMode = false,
                SpecialTask = SpecialTaskEnum.SpecAutoRenew,
                SpecialTaskData = autoRenewIni,
            };

            MainViewModel vm = _viewModelFactory.Create<MainViewModel>(m => m.Prepare(setupProgramInfo, setupAutoRunDetails, mainUiInteraction, _messageBox, _helpService));

            await _viewManager.ShowModalAsync(vm);
        }

        /// <summary>
        /// Same setup as the auto-renew window, but with the support-request task and a help file
        /// name passed along.
        /// </summary>
        public async Task ExecSupportRequestWindowAsync(UIInteractionClass mainUiInteraction, SetupProgramInfo programInfo, SpecialDataSupportRequest specialDataSupportRequest) {

            SetupAutoRunDetails setupAutoRunDetails = new SetupAutoRunDetails {
                AutoMode = false,
                SpecialTask = SpecialTaskEnum.SpecSupportRequest,
                SpecialTaskData = specialDataSupportRequest,
                HelpFileName = "fenmebex.chm",
            };

            MainViewModel vm = _viewModelFactory.Create<MainViewModel>(m => m.Prepare(programInfo, setupAutoRunDetails, mainUiInteraction, _messageBox, _helpService));

            await _viewManager.ShowModalAsync(vm);
        }

        /// <summary>
        /// Blocks the calling thread until the window closes. Unlike LoadPrograms, the modal call
        /// is made directly rather than through Task.Run.
        /// </summary>
        public void ExecSupportRequestWindow(UIInteractionClass uiInteraction, SetupProgramInfo programInfo, SpecialDataSupportRequest specialDataSupportRequest) {
            SetupAutoRunDetails setupAutoRunDetails = new SetupAutoRunDetails {
                AutoMode = false,
                SpecialTask = SpecialTaskEnum.SpecSupportRequest,
                SpecialTaskData = specialDataSupportRequest,
                HelpFileName = "fenmebex.chm",
            };

            MainViewModel vm = _viewModelFactory.Create<MainViewModel>(m => m.Prepare(programInfo, setupAutoRunDetails, uiInteraction, _messageBox, _helpService));

            _viewManager.ShowModalAsync(vm).ConfigureAwait(false).GetAwaiter().GetResult();
        }

        /// <summary>
        /// Runs the synchronous splash method and wraps its result in an already completed task.
        /// </summary>
        public Task<UIInteractionClass> ExecSplashWindowAsync(UIInteractionClass uiInteraction,string programId,string programName,string status,int showMiliseconds,bool showStatusPanel) {
            return Task.FromResult(ExecSplashWindow(uiInteraction, programId, programName, status, showMiliseconds, showStatusPanel));
        }

        /// <summary>
        /// The interaction this returns is the splash view model's own, not the uiInteraction that
        /// was passed in.
        /// </summary>
        public UIInteractionClass ExecSplashWindow(UIInteractionClass uiInteraction,string programId,string programName,string status,int showMiliseconds,bool showStatusPanel) {
            SplashViewModel mvm = _viewModelFactory.Create<SplashViewModel>(
                m=>m.Prepare(uiInteraction,programId,programName,status,showMiliseconds,showStatusPanel));

            // The splash stays open while the caller reports through its interaction, so the
            // window is not waited for.
            _ = Task.Run(() => _viewManager.ShowModalAsync(mvm));
            return mvm.SplashInteraction;
        }
        /// <summary>
        /// Waits until the about box is closed.
        /// </summary>
        public async Task ExecAboutBoxWindowAsync(UIInteractionClass uiInteraction,string programId,string programName,string programVersion, string developYears,string supportEmail) {
            AboutViewModel mvm = _viewModelFactory.Create<AboutViewModel>(
                m=>m.Prepare(uiInteraction, programId, programName, programVersion, developYears, supportEmail));

            await _viewManager.ShowModalAsync(mvm);
        }

        /// <summary>
        /// Blocking counterpart of ExecAboutBoxWindowAsync, built with the same preparation.
        /// </summary>
        public void ExecAboutBoxWindow(UIInteractionClass uiInteraction,string programId,string programName,string programVersion, string developYears,string supportEmail) {
            AboutViewModel mvm = _viewModelFactory.Create<AboutViewModel>(
                m=>m.Prepare(uiInteraction, programId, programName, programVersion, developYears, supportEmail));

            _viewManager.ShowModalAsync(mvm).ConfigureAwait(false).GetAwaiter().GetResult();

        }

        /// <summary>
        /// The hide-message handle and document callback are handed to NewsViewModel unchanged.
        /// </summary>
        public async Task ExecNewsWindowAsync(UIInteractionClass uiInteraction,string fileName,string caption,bool oemToAnsi, IntPtr pHideMessage, ShowDocumentCallbackDelegate showDocCallback) {
            NewsViewModel vm = _viewModelFactory.Create<NewsViewModel>(
                m=>m.Prepare(uiInteraction, fileName, caption, oemToAnsi, pHideMessage, showDocCallback));

            await _viewManager.ShowModalAsync(vm);
        }

        /// <summary>
        /// Blocking counterpart of ExecNewsWindowAsync.
        /// </summary>
        public void ExecNewsWindow(UIInteractionClass uiInteraction,string fileName,string caption,bool oemToAnsi, IntPtr pHideMessage, ShowDocumentCallbackDelegate showDocCallback) {
            NewsViewModel vm = _viewModelFactory.Create<NewsViewModel>(
                m=>m.Prepare(uiInteraction, fileName, caption, oemToAnsi, pHideMessage, showDocCallback));

            _viewManager.ShowModalAsync(vm).ConfigureAwait(false).GetAwaiter().GetResult();
        }

        public async Task<MessageBoxButton> MsgBoxAsync(string caption, string message, Ralvenor.Model.Shared.Enums.MessageBoxIcon icon,
            List<MessageBoxButton> buttons, MessageBoxButton defaultButton = MessageBoxButton.None, Ralvenor.Model.Shared.Enums.StartupPosition startupPosition = Ralvenor.Model.Shared.Enums.StartupPosition.Center,
            IntPtr ownerHwnd = new IntPtr()
            ) {

            // The shared message box takes the message before the caption, which reverses this
            // method's parameter order.
            MessageBoxButton? res = await _messageBox.ShowAsync(message, caption, icon, ownerHwnd, buttons.ToArray());
            // When the box yields no button, the caller's default is returned; that is None if the
            // caller did not pass one.
            return res ?? defaultButton;
        }

        public async Task<MessageBoxButton> MsgBoxV2Async(string caption, string messageTitle, string message, Ralvenor.Model.Shared.Enums.MessageBoxIcon icon, List<MessageBoxButton> buttons, MessageBoxButton defaultButton, Ralvenor.Model.Shared.Enums.StartupPosition startupPosition, int minWidth = -1, int maxWidth = -1, IntPtr ownerHwnd = new IntPtr()) {
            // minWidth and maxWidth default to -1 and are passed through as given.
            MessageBoxButton? res = await _messageBox.ShowV2Async(message, messageTitle, caption, icon, ownerHwnd, minWidth, maxWidth, buttons.ToArray());
            return res ?? defaultButton;
        }

        public void GetMonitorInfo(out int xres, out int yres, out int xdpi, out int ydpi) {
            // Reports zero for every value, which is why GetCurrentResolution yields "0x0" and
            // GetPixelDensity yields "0x0".
            xres = yres = xdpi = ydpi = 0;
        }

        public void SetApplicationHandler(IntPtr ownerHandler) {

        }

        /// <summary>
        /// Reports a zero handle rather than any stored owner.
        /// </summary>
        public IntPtr OwnerHandle => IntPtr.Zero;

        /// <summary>
        /// The service window, as set by the host.
        /// </summary>
        public IntPtr MainWindowHandle => WindowHandle;

        /// <summary>
        /// Stores the handle used by MainWindowHandle and by program view models created after this
        /// call.
        /// </summary>
        public void SetMainWindow(IntPtr handle) => WindowHandle = handle;

        /// <summary>
        /// Views by name are the host's: they are opened through its window manager.
        /// </summary>
        public IWindowView Get(string viewName) => _windowManager.Get(viewName);

        /// <summary>
        /// Taken from the .NET runtime's description of the operating system.
        /// </summary>
        public string GetOsName() => System.Runtime.InteropServices.RuntimeInformation.OSDescription;

        public string GetCurrentResolution() {
            // Width and height are joined as "{x}x{y}"; with the zero values from GetMonitorInfo
            // this gives "0x0".
            GetMonitorInfo(out int xres, out int yres, out _, out _);
            return $"{xres}x{yres}";
        }

        public string GetPixelDensity() {
            // Same format as the resolution, built from the horizontal and vertical DPI.
            GetMonitorInfo(out _, out _, out int xdpi, out int ydpi);
            return $"{xdpi}x{ydpi}";
        }
    }
}
