/*
 * Hosts a MainViewModel for tests the way the setup start would: it prepares the view model with
 * automatic progress and questions and passes itself as both message box and help service. Tests
 * wait for pages through Page, which watches PropertyChanged for SelectedViewModel, and wait for
 * the end through Closed, which completes when the view model asks to close. Both give up after
 * one minute. Message boxes are recorded in Shown and answered Yes where offered. Folder browsing
 * returns BrowsedFolder, file browsing reports a cancel, and help requests are stored in
 * HelpShown.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Threading.Tasks;
using MileRex.Model.Shared.InstallationData;
using MileRex.Model.Shared.MessageBox;
using MileRex.Model.Shared.UIInteraction;
using MileRex.Model.Shared.UIInteraction.ForAuto;
using MileRex.ViewModels;
using MileRex.ViewModels.Base;
using Ralvenor.Model.Shared.Enums;
using Ralvenor.UI.Common.Abstractions;
using Ralvenor.UI.Common.ViewModels;

namespace Tests.Wizard;

/// <summary>
/// The wizard as the setup program's start builds it, with the automatic questions and progress
/// of an unattended run; message boxes answer Yes and are recorded.
/// </summary>
sealed class WizardRun : IMessageBox, IHelpService
{
    /// <summary>
    /// A wizard that never reaches the awaited page makes WaitAsync throw a TimeoutException after
    /// a minute, instead of hanging the test run.
    /// </summary>
    static readonly TimeSpan Timeout = TimeSpan.FromMinutes(1);
    /// <summary>
    /// RunContinuationsAsynchronously keeps the awaiting test from running inside the view model's
    /// close event handler.
    /// </summary>
    readonly TaskCompletionSource _closed = new(TaskCreationOptions.RunContinuationsAsynchronously);

    public WizardRun(SetupProgramInfo info, SetupAutoRunDetails details)
    {
        Ui = new UIInteractionClass(new ProgressInteractionAuto(), new UserQuestionsHandlerAuto());
        Vm = new MainViewModel();
        // The handler is subscribed before Prepare, because an automatic task can close the wizard
        // during Prepare itself; a later subscription would miss it.
        Vm.OnRequestClose += (_, _) => _closed.TrySetResult();
        Vm.Prepare(info, details, Ui, this, this);
    }

    public UIInteractionClass Ui { get; }
    public MainViewModel Vm { get; }
    public List<string> Shown { get; } = new();
    public string BrowsedFolder { get; set; }
    public string HelpShown { get; private set; }

    /// <summary>
    /// Waits until the wizard shows a page of type T.
    /// </summary>
    public Task<T> Page<T>() where T : class, ISetupStepViewModel => Page<T>(Vm);

    /// <summary>
    /// The same for a wizard another host opened (the window manager).
    /// </summary>
    public static async Task<T> Page<T>(MainViewModel vm) where T : class, ISetupStepViewModel
    {
        var shown = new TaskCompletionSource<T>(TaskCreationOptions.RunContinuationsAsynchronously);
        // The handler ignores which property changed and only tests SelectedViewModel. The first
        // page of type T completes the task, and TrySetResult ignores any later ones.
        PropertyChangedEventHandler handler = (_, _) => { if (vm.SelectedViewModel is T page) shown.TrySetResult(page); };
        vm.PropertyChanged += handler;
        // One call by hand after subscribing finds a page that is already shown. Subscribing first
        // leaves no gap in which a change could be missed.
        handler(null, null);
        try
        {
            return await shown.Task.WaitAsync(Timeout);
        }
        finally
        {
            // Unsubscribing in finally stops a finished or timed-out wait from reacting to later
            // page changes.
            vm.PropertyChanged -= handler;
        }
    }

    public Task Closed() => _closed.Task.WaitAsync(Timeout);

    public Task<KeyValuePair<bool, string[]>> BrowseFileAsync(string ext, string commentPrefix, bool checkFileExists, string defaultFileName, bool multiselect, string title, string filter = "")
        => Task.FromResult(new KeyValuePair<bool, string[]>(false, null));

    public Task<KeyValuePair<bool, string>> BrowseFolderAsync(string defaultFolder, string description = "", bool showNewFolderButton = true)
        => Task.FromResult(new KeyValuePair<bool, string>(BrowsedFolder != null, BrowsedFolder));

    public Task<MessageBoxButton?> ShowAsync(ViewModelExt owner, string message, string title, MessageBoxIcon icon, IntPtr ownerHandle, params MessageBoxButton[] buttons)
        => ShowAsync(message, title, icon, ownerHandle, buttons);

    public Task<MessageBoxButton?> ShowAsync(string message, string title, MessageBoxIcon icon, IntPtr ownerHandle, params MessageBoxButton[] buttons)
    {
        // The lock guards Shown against concurrent ShowAsync calls.
        lock (Shown) Shown.Add(message);
        // Returns Yes when it is offered, otherwise the first button: Yes and No give Yes, and OK
        // alone gives OK.
        return Task.FromResult<MessageBoxButton?>(Array.IndexOf(buttons, MessageBoxButton.Yes) >= 0 ? MessageBoxButton.Yes : buttons[0]);
    }

    public Task<bool> ShowResultWithConfirmAsync(string resultMessage, string title, string confirmMessage, Action action, ViewModelExt viewModel)
    {
        // The action runs at once and the confirmation counts as accepted, so confirmed saves
        // happen without any dialog.
        action();
        return Task.FromResult(true);
    }

    public Task<MessageBoxButton?> ShowV2Async(string message, string messageTitle, string title, MessageBoxIcon icon, IntPtr ownerHandle, int minWidth = -1, int maxWidth = -1, params MessageBoxButton[] buttons)
        => ShowAsync(message, title, icon, ownerHandle, buttons);

    public Task ShowHelp(string helpFileName, string topicName)
    {
        // The help call is recorded as file#topic, e.g. a copied help path followed by
        // "#start.htm".
        HelpShown = helpFileName + "#" + topicName;
        return Task.CompletedTask;
    }
}
