using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using MileRex.Model.Shared.InstallationData;
using MileRex.Model.Shared.MessageBox;
using MileRex.Model.Shared.SpecialTaskData;
using MileRex.Model.Shared.UIInteraction;
using Ralvenor.Model.Shared.Enums;

namespace MileRex.Model.Shared;

/// <summary>
/// Opens the windows of the tools library and the setup: progress, setup, support, splash, about
/// and news windows, message boxes, and views by name. The progress windows run the action given
/// and report its result: true when it ran to the end.
/// </summary>
public interface IWindowManager
{
    /// <summary>
    /// The interaction of the host: its questions and its result messages.
    /// </summary>
    UIInteractionClass UiInteraction { get; }

    IntPtr MainWindowHandle { get; }

    IntPtr OwnerHandle { get; }

    void SetMainWindow(IntPtr handle);

    void SetApplicationHandler(IntPtr ownerHandler);

    /// <summary>
    /// Opens the view of the given name (such as the progress view).
    /// </summary>
    IWindowView Get(string viewName);

    bool ExecInstallProgressWindow(UIInteractionClass mainUiInteraction, Action<UIInteractionClass> installAction, string title);

    Task<bool> ExecInstallProgressWindowAsync(UIInteractionClass mainUiInteraction, Action<UIInteractionClass> installAction, string title);

    bool ExecDownloadProgressWindow(UIInteractionClass mainUiInteraction, Action<UIInteractionClass> downloadingAction, string title);

    Task<bool> ExecDownloadProgressWindowAsync(UIInteractionClass mainUiInteraction, Action<UIInteractionClass> downloadingAction, string title);

    Task<bool> ExecProgressWindowAsync(UIInteractionClass mainUiInteraction, Action<UIInteractionClass> action, SetupTaskEnum actionType, SetupProgramInfo setupProgramInfo);

    Task ExecAutoRenewSetupWindowAsync(UIInteractionClass mainUiInteraction, SetupProgramInfo setupProgramInfo, SpecialDataRenewSettings autoRenewIni);

    Task ExecSupportRequestWindowAsync(UIInteractionClass mainUiInteraction, SetupProgramInfo programInfo, SpecialDataSupportRequest specialDataSupportRequest);

    void ExecSupportRequestWindow(UIInteractionClass uiInteraction, SetupProgramInfo programInfo, SpecialDataSupportRequest specialDataSupportRequest);

    Task<UIInteractionClass> ExecSplashWindowAsync(UIInteractionClass uiInteraction, string programId, string programName, string status, int showMiliseconds, bool showStatusPanel);

    UIInteractionClass ExecSplashWindow(UIInteractionClass uiInteraction, string programId, string programName, string status, int showMiliseconds, bool showStatusPanel);

    Task ExecAboutBoxWindowAsync(UIInteractionClass uiInteraction, string programId, string programName, string programVersion, string developYears, string supportEmail);

    void ExecAboutBoxWindow(UIInteractionClass uiInteraction, string programId, string programName, string programVersion, string developYears, string supportEmail);

    Task ExecNewsWindowAsync(UIInteractionClass uiInteraction, string fileName, string caption, bool oemToAnsi, IntPtr pHideMessage, ShowDocumentCallbackDelegate showDocCallback);

    void ExecNewsWindow(UIInteractionClass uiInteraction, string fileName, string caption, bool oemToAnsi, IntPtr pHideMessage, ShowDocumentCallbackDelegate showDocCallback);

    /// <summary>
    /// The button pressed, or defaultButton when the box is closed without one.
    /// </summary>
    Task<MessageBoxButton> MsgBoxAsync(string caption, string message, MessageBoxIcon icon, List<MessageBoxButton> buttons,
        MessageBoxButton defaultButton = MessageBoxButton.None, StartupPosition startupPosition = StartupPosition.Center, IntPtr ownerHwnd = new IntPtr());

    Task<MessageBoxButton> MsgBoxV2Async(string caption, string messageTitle, string message, MessageBoxIcon icon, List<MessageBoxButton> buttons,
        MessageBoxButton defaultButton, StartupPosition startupPosition, int minWidth = -1, int maxWidth = -1, IntPtr ownerHwnd = new IntPtr());

    void GetMonitorInfo(out int xres, out int yres, out int xdpi, out int ydpi);

    string GetOsName();

    /// <summary>
    /// The screen size, as width x height.
    /// </summary>
    string GetCurrentResolution();

    /// <summary>
    /// The pixel density, as horizontal x vertical dots per inch.
    /// </summary>
    string GetPixelDensity();
}
