/*
 * Hosts RootViewModel for tests by standing in for its view manager, view-model factory and
 * message box at once. The constructor registers the localizer texts, builds a question proxy that
 * points back to this host, and hands the shared Ui to RootViewModel. Shown and Asked are filled
 * as windows open and questions arrive. Drive, Answer and BoxAnswer are the settings a test
 * changes to steer those calls.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Threading.Tasks;
using ElriLia.ViewModel;
using MileRex.Model.Shared.MessageBox;
using MileRex.Model.Shared.UIInteraction;
using MileRex.Model.Shared.UIInteraction.Interfaces;
using MileRex.ViewModels;
using Ralvenor.Model.Shared.Enums;
using Ralvenor.UI.Common.Abstractions;
using Ralvenor.UI.Common.ViewModels;

namespace Tests.Windows;

/// <summary>
/// The window manager as the library's WPF host builds it: RootViewModel over a view manager, a
/// view-model factory and a message box. No window is drawn: the view manager records each view
/// model, lets Drive act on it as a user would, and returns once it closes, as a modal window does.
/// Questions are recorded and get Answer; message boxes are recorded and give BoxAnswer.
/// </summary>
public sealed class RootHost : IViewManager, IViewModelFactory, IMessageBox
{
    public RootHost()
    {
        // The view models read their texts through the shared localizer, so its assembly is
        // registered before any of them is built.
        Ralvenor.Localization.Localizer.Instance.AddAssemblies(Assembly.Load("MileRex.ViewModels"));
        Ralvenor.Localization.Localizer.Instance.SetDefaultAssembly("MileRex.ViewModels");
        var questions = DispatchProxy.Create<IUserQuestionsHandler, Questions>();
        ((Questions)(object)questions).Host = this;
        Ui = new UIInteractionClass(new MileRex.Model.Shared.UIInteraction.ForAuto.ProgressInteractionAuto(), questions);
        // The host fills the view manager, factory and message box roles; the remaining services
        // are null.
        Root = new RootViewModel(this, this, this, null, Ui, null, null);
    }

    public UIInteractionClass Ui { get; }
    public RootViewModel Root { get; }
    public List<ViewModelExt> Shown { get; } = new();
    public List<string> Asked { get; } = new();
    public Func<ViewModelExt, Task> Drive { get; set; }
    public MessageBoxButton Answer { get; set; } = MessageBoxButton.Yes;
    public MessageBoxButton? BoxAnswer { get; set; } = MessageBoxButton.Yes;

    /// <summary>
    /// Closed runs synchronously up to its first await, so the view model is already recorded and
    /// Drive has started when the result is checked. A result other than default(TResult), such as
    /// 1 for an int, returns without waiting for the close.
    /// </summary>
    public async Task<TResult> ShowModalAsync<TResult>(ViewModelExt<TResult> viewModel)
    {
        var closed = Closed(viewModel);
        if (!EqualityComparer<TResult>.Default.Equals(viewModel.DialogResult, default))
            return viewModel.DialogResult;
        await closed;
        return viewModel.DialogResult;
    }

    public Task ShowModalAsync(ViewModelExt viewModel) => Closed(viewModel);

    private async Task Closed(ViewModelExt viewModel)
    {
        // RunContinuationsAsynchronously keeps the awaiting code from running inside the view
        // model's close event when TrySetResult is called.
        var closed = new TaskCompletionSource(TaskCreationOptions.RunContinuationsAsynchronously);
        // The wizard reports its end through OnRequestClose. Every other view model reports it
        // through Closed.
        if (viewModel is MainViewModel wizard)
            wizard.OnRequestClose += (_, _) => closed.TrySetResult();
        else
            viewModel.Closed += (_, _) => closed.TrySetResult();
        // The add is locked, so views recorded by overlapping calls do not collide in the list.
        lock (Shown) Shown.Add(viewModel);
        if (Drive != null)
            await Drive(viewModel);
        await closed.Task;
    }

    public T Create<T>(Action<T> init) where T : ViewModelExt
    {
        // A view model with a constructor taking IUserQuestionsHandler gets Ui's handler, so its
        // questions reach the proxy. Any other view model is built with its parameterless
        // constructor.
        var withHandler = typeof(T).GetConstructor(new[] { typeof(IUserQuestionsHandler) });
        var viewModel = withHandler != null ? (T)withHandler.Invoke(new object[] { Ui.UserQuestionsHandler }) : Activator.CreateInstance<T>();
        init(viewModel);
        return viewModel;
    }

    public Task<MessageBoxButton?> ShowAsync(string message, string title, MessageBoxIcon icon, IntPtr ownerHandle, params MessageBoxButton[] buttons)
    {
        // Each box is recorded as "title: message". A null BoxAnswer makes the result null, which
        // RootViewModelTests uses to see the default button chosen.
        lock (Asked) Asked.Add(title + ": " + message);
        return Task.FromResult(BoxAnswer);
    }

    public Task<MessageBoxButton?> ShowAsync(ViewModelExt owner, string message, string title, MessageBoxIcon icon, IntPtr ownerHandle, params MessageBoxButton[] buttons)
        => ShowAsync(message, title, icon, ownerHandle, buttons);

    public Task<MessageBoxButton?> ShowV2Async(string message, string messageTitle, string title, MessageBoxIcon icon, IntPtr ownerHandle, int minWidth = -1, int maxWidth = -1, params MessageBoxButton[] buttons)
        => ShowAsync(messageTitle + ": " + message, title, icon, ownerHandle, buttons);

    public Task<bool> ShowResultWithConfirmAsync(string resultMessage, string title, string confirmMessage, Action action, ViewModelExt viewModel)
    {
        // The action runs at once and the confirmation is always reported as given.
        action();
        return Task.FromResult(true);
    }

    public Task<KeyValuePair<bool, string[]>> BrowseFileAsync(string ext, string commentPrefix, bool checkFileExists, string defaultFileName, bool multiselect, string title, string filter = "")
        => Task.FromResult(new KeyValuePair<bool, string[]>(false, null));

    public Task<KeyValuePair<bool, string>> BrowseFolderAsync(string defaultFolder, string description = "", bool showNewFolderButton = true)
        => Task.FromResult(new KeyValuePair<bool, string>(false, null));

    /// <summary>The questions handler: the new-style question (the library's) is recorded and answered.</summary>
    public class Questions : DispatchProxy
    {
        public RootHost Host { get; set; }

        protected override object Invoke(MethodInfo targetMethod, object[] args)
        {
            // The first two arguments are read as message and title. The return value is a
            // Task<MessageBoxButton> for any method called on the proxy.
            lock (Host.Asked) Host.Asked.Add(args[1] + ": " + args[0]);
            return Task.FromResult(Host.Answer);
        }
    }
}
