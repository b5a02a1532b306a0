/*
 * Serves the window manager's interface when nothing may be shown on screen. Each progress window
 * runs its action synchronously on the calling thread through RunProgress, which gives the action
 * its own unattended interaction and forwards each result message to the caller's handler. The
 * Async variants do the same work and return a task that has already completed. Message boxes
 * answer with the caller's default button, and monitor queries report zeros. The settings,
 * support, splash, about and news windows return at once, and the two handle setters share one
 * field.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Threading.Tasks;
using MileRex.Model.Shared;
using MileRex.Model.Shared.InstallationData;
using MileRex.Model.Shared.MessageBox;
using MileRex.Model.Shared.SpecialTaskData;
using MileRex.Model.Shared.UIInteraction;
using MileRex.Model.Shared.UIInteraction.ForAuto;
using MileRex.Model.Shared.UIInteraction.MessagesHandler;
using Ralvenor.Exceptions.MileRex.Model.Shared;
using Ralvenor.Model.Shared.Enums;

namespace ElriLia.Model.Shared.UIInteraction;

/// <summary>
/// The window manager of runs without windows: progress actions run at once on the calling thread
/// with an unattended interaction, questions and message boxes get their default answers, and the
/// other windows are not shown.
/// </summary>
public class SilentWindowManager : IWindowManager
{
    /// <summary>
    /// Written by both SetMainWindow and SetApplicationHandler, so whichever was called last wins,
    /// and MainWindowHandle and OwnerHandle always return the same value; it is IntPtr.Zero until
    /// either is called.
    /// </summary>
    private IntPtr _handle;

    public SilentWindowManager()
    {
        // Built once here with the automatic progress and question handlers and never replaced,
        // since the property has no setter.
        UiInteraction = new UIInteractionClass(new ProgressInteractionAuto(), new UserQuestionsHandlerAuto());
    }

    public UIInteractionClass UiInteraction { get; }

    public IntPtr MainWindowHandle => _handle;

    public IntPtr OwnerHandle => _handle;

    public void SetMainWindow(IntPtr handle) => _handle = handle;

    public void SetApplicationHandler(IntPtr ownerHandler) => _handle = ownerHandler;

    /// <summary>
    /// A new SilentView is returned on each call whatever viewName is; nothing is cached.
    /// </summary>
    public IWindowView Get(string viewName) => new SilentView();

    public bool ExecInstallProgressWindow(UIInteractionClass mainUiInteraction, Action<UIInteractionClass> installAction, string title) => RunProgress(mainUiInteraction, installAction);

    /// <summary>
    /// Because of Task.FromResult, RunProgress has already finished before the task is returned, so
    /// awaiting it never lets other work run alongside the action.
    /// </summary>
    public Task<bool> ExecInstallProgressWindowAsync(UIInteractionClass mainUiInteraction, Action<UIInteractionClass> installAction, string title) => Task.FromResult(RunProgress(mainUiInteraction, installAction));

    public bool ExecDownloadProgressWindow(UIInteractionClass mainUiInteraction, Action<UIInteractionClass> downloadingAction, string title) => RunProgress(mainUiInteraction, downloadingAction);

    public Task<bool> ExecDownloadProgressWindowAsync(UIInteractionClass mainUiInteraction, Action<UIInteractionClass> downloadingAction, string title) => Task.FromResult(RunProgress(mainUiInteraction, downloadingAction));

    /// <summary>
    /// As the setup window does, success is read from the main result messages.
    /// </summary>
    public Task<bool> ExecProgressWindowAsync(UIInteractionClass mainUiInteraction, Action<UIInteractionClass> action, SetupTaskEnum actionType, SetupProgramInfo setupProgramInfo)
    {
        // The boolean from RunProgress is discarded. The result comes from ContainsErrors on the
        // main handler, so errors logged there before this call also make it false.
        RunProgress(mainUiInteraction, action);
        return Task.FromResult(!mainUiInteraction.ResultMessagesHandler.ContainsErrors);
    }

    // The auto-renew settings, support request, splash, about and news windows need a user;
    // without windows they are not shown.
    public Task ExecAutoRenewSetupWindowAsync(UIInteractionClass mainUiInteraction, SetupProgramInfo setupProgramInfo, SpecialDataRenewSettings autoRenewIni) => Task.CompletedTask;

    public Task ExecSupportRequestWindowAsync(UIInteractionClass mainUiInteraction, SetupProgramInfo programInfo, SpecialDataSupportRequest specialDataSupportRequest) => Task.CompletedTask;

    public void ExecSupportRequestWindow(UIInteractionClass uiInteraction, SetupProgramInfo programInfo, SpecialDataSupportRequest specialDataSupportRequest)
    {
    }

    /// <summary>
    /// The caller's interaction is handed back unchanged, since no splash runs to produce another.
    /// </summary>
    public Task<UIInteractionClass> ExecSplashWindowAsync(UIInteractionClass uiInteraction, string programId, string programName, string status, int showMiliseconds, bool showStatusPanel) => Task.FromResult(uiInteraction);

    public UIInteractionClass ExecSplashWindow(UIInteractionClass uiInteraction, string programId, string programName, string status, int showMiliseconds, bool showStatusPanel) => uiInteraction;

    public Task ExecAboutBoxWindowAsync(UIInteractionClass uiInteraction, string programId, string programName, string programVersion, string developYears, string supportEmail) => Task.CompletedTask;

    public void ExecAboutBoxWindow(UIInteractionClass uiInteraction, string programId, string programName, string programVersion, string developYears, string supportEmail)
    {
    }

    public Task ExecNewsWindowAsync(UIInteractionClass uiInteraction, string fileName, string caption, bool oemToAnsi, IntPtr pHideMessage, ShowDocumentCallbackDelegate showDocCallback) => Task.CompletedTask;

    public void ExecNewsWindow(UIInteractionClass uiInteraction, string fileName, string caption, bool oemToAnsi, IntPtr pHideMessage, ShowDocumentCallbackDelegate showDocCallback)
    {
    }

    /// <summary>
    /// The button list is ignored and the reply is defaultButton. That is None when the caller
    /// gives no default, even if None is not among the offered buttons.
    /// </summary>
    public Task<MessageBoxButton> MsgBoxAsync(string caption, string message, MessageBoxIcon icon, List<MessageBoxButton> buttons,
        MessageBoxButton defaultButton = MessageBoxButton.None, StartupPosition startupPosition = StartupPosition.Center, IntPtr ownerHwnd = new IntPtr()) => Task.FromResult(defaultButton);

    public Task<MessageBoxButton> MsgBoxV2Async(string caption, string messageTitle, string message, MessageBoxIcon icon, List<MessageBoxButton> buttons,
        MessageBoxButton defaultButton, StartupPosition startupPosition, int minWidth = -1, int maxWidth = -1, IntPtr ownerHwnd = new IntPtr()) => Task.FromResult(defaultButton);

    /// <summary>
    /// There is no screen: every value is 0.
    /// </summary>
    public void GetMonitorInfo(out int xres, out int yres, out int xdpi, out int ydpi)
    {
        xres = yres = xdpi = ydpi = 0;
    }

    public string GetOsName() => RuntimeInformation.OSDescription;

    public string GetCurrentResolution()
    {
        // With GetMonitorInfo zeroing everything this yields "0x0", and GetPixelDensity likewise
        // gives "0x0".
        GetMonitorInfo(out var xres, out var yres, out _, out _);
        return $"{xres}x{yres}";
    }

    public string GetPixelDensity()
    {
        GetMonitorInfo(out _, out _, out var xdpi, out var ydpi);
        return $"{xdpi}x{ydpi}";
    }

    /// <summary>
    /// Runs the action as the progress window does: its messages go to the main handler, a cancel
    /// becomes a warning and a failure an error. True when it ran to the end.
    /// </summary>
    private static bool RunProgress(UIInteractionClass mainUiInteraction, Action<UIInteractionClass> action)
    {
        // Each run gets a new interaction, so the action's progress and questions go to the
        // automatic handlers and never to the main interaction's.
        var actionUiInteraction = new UIInteractionClass(new ProgressInteractionAuto(), new UserQuestionsHandlerAuto());
        // Forwarding keeps both text and type, so a warning raised by the action stays a warning
        // in the main handler.
        actionUiInteraction.ResultMessagesHandler.NewMessage += m => mainUiInteraction.ResultMessagesHandler.HandleMessage(m.Message, m.ResultMessageType);
        try
        {
            // True only when the action returns normally; messages it logged as errors do not
            // change this value.
            action(actionUiInteraction);
            return true;
        }
        catch (UserCancelledException exc)
        {
            // This catch must come before the general one below, which would otherwise record a
            // user cancel as an error; the cancel's message is recorded as a warning instead.
            mainUiInteraction.ResultMessagesHandler.HandleMessage(exc.Message, ResultMessageType.Warning);
        }
        catch (Exception exc)
        {
            // Any other exception is swallowed once its message is recorded as an error; its stack
            // trace is not kept.
            mainUiInteraction.ResultMessagesHandler.HandleMessage(exc.Message, ResultMessageType.Error);
        }

        // Reached only through one of the two catch blocks.
        return false;
    }

    /// <summary>
    /// A view that is never drawn, so it is loaded and shown at once.
    /// </summary>
    private class SilentView : IWindowView
    {
        /// <summary>
        /// Both flags report a loaded view shown on the main thread, since there is no form that
        /// could still be loading.
        /// </summary>
        public bool IsFormLoaded => true;

        public bool IsFormShownInMainThread => true;

        public void Hide()
        {
        }

        public void Dispose()
        {
        }
    }
}
