using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using FenmeBex.WpfMessageBox;
using MileRex.Model.Shared.MessageBox;
using MileRex.Model.Shared.UIInteraction.Base;
using MileRex.Model.Shared.UIInteraction.ForAuto;
using MileRex.Model.Shared.UIInteraction.Interfaces;
using MileRex.Model.Shared.UIInteraction.MessagesHandler;

namespace MileRex.Model.Shared.UIInteraction;

/// <summary>
/// What a run reaches the user through: its progress, its questions and its result messages.
/// </summary>
public class UIInteractionClass
{
    public UIInteractionClass(IProgressInteraction progressInteraction, IUserQuestionsHandler userQuestionsHandler)
        : this(progressInteraction, userQuestionsHandler, new ResultMessagesHandler())
    {
    }

    /// <summary>
    /// An interaction of the window manager's host: it asks through the host's questions handler
    /// and leaves its result messages with the host; its progress is automatic, as the window
    /// manager opens the progress windows itself.
    /// </summary>
    public UIInteractionClass(IWindowManager windowManager, bool isAutomationMode = false)
        : this(new ProgressInteractionAuto(), windowManager.UiInteraction.UserQuestionsHandler, windowManager.UiInteraction.ResultMessagesHandler)
    {
        IsAutomationMode = isAutomationMode;
        OwnerHandle = windowManager.OwnerHandle;
    }

    /// <summary>
    /// A second interaction on the same progress, questions and messages. Without one to share,
    /// an unattended one.
    /// </summary>
    public UIInteractionClass(UIInteractionClass uiInteraction)
        : this(uiInteraction?.ProgressInteraction ?? new ProgressInteractionAuto(),
            uiInteraction?.UserQuestionsHandler ?? new UserQuestionsHandlerAuto(),
            uiInteraction?.ResultMessagesHandler ?? new ResultMessagesHandler())
    {
        IsAutomationMode = uiInteraction?.IsAutomationMode ?? false;
        OwnerHandle = uiInteraction?.OwnerHandle ?? IntPtr.Zero;
    }

    private UIInteractionClass(IProgressInteraction progressInteraction, IUserQuestionsHandler userQuestionsHandler, ResultMessagesHandler resultMessagesHandler)
    {
        ProgressInteraction = progressInteraction;
        UserQuestionsHandler = userQuestionsHandler;
        ResultMessagesHandler = resultMessagesHandler;
        ProgressInteraction.UserQuestionsHandler = userQuestionsHandler;
    }

    /// <summary>
    /// An unattended interaction, for runs that ask nobody.
    /// </summary>
    public static UIInteractionClass NoInteraction => new UIInteractionClass((UIInteractionClass)null);

    public IProgressInteraction ProgressInteraction { get; }

    public IUserQuestionsHandler UserQuestionsHandler { get; }

    public ResultMessagesHandler ResultMessagesHandler { get; }

    /// <summary>
    /// The window questions are asked over.
    /// </summary>
    public IntPtr OwnerHandle { get; set; }

    /// <summary>
    /// A result the action leaves for its caller beyond its messages (such as the check errors).
    /// </summary>
    public object SpecialData { get; set; }

    /// <summary>
    /// The items a request works on (such as the update batches to download).
    /// </summary>
    public object RequestItems { get; set; }

    /// <summary>
    /// Driven by a host program through the tools library.
    /// </summary>
    public bool IsAutomationMode { get; }

    /// <summary>
    /// Nobody to ask: questions get their default answers.
    /// </summary>
    public bool IsServiceMode => UserQuestionsHandler is UserQuestionsHandlerAuto;

    /// <summary>
    /// Whether the run may go on: not once it is cancelled.
    /// </summary>
    public bool TryWaitToContinue() => !ProgressInteraction.IsCancelled;

    /// <summary>
    /// Runs the action apart from the run's own thread.
    /// </summary>
    public Task InvokeAsync(Action action) => Task.Run(action);

    /// <summary>
    /// Asks a question of the tools library (a warning with Yes and No, the only kind it asks)
    /// through the questions handler, over the owner window, and waits for the answer.
    /// </summary>
    public MessageBoxButton InvokeNavigationLocal(MessageBoxRequestEventArgs request)
    {
        var buttons = new List<MessageBoxButton> { MessageBoxButton.Yes, MessageBoxButton.No };
        return UserQuestionsHandler.AskUserNewAsync(request.Text, request.Caption, Ralvenor.Model.Shared.Enums.MessageBoxIcon.Warning, buttons, false, OwnerHandle,
            buttons[request.DefaultButtonIndex]).GetAwaiter().GetResult();
    }

    /// <summary>
    /// A progress value (its text a number) moves the current part to it; a status text becomes
    /// the current action.
    /// </summary>
    public void HandleMessage(ExecActionMessage message)
    {
        if (message.Action == UIInteraction.ExecAction.Progress)
        {
            ProgressInteraction.Next(int.Parse(message.Message) - ProgressInteraction.CurValue);
        }
        else
        {
            ProgressInteraction.ExecutionActionMessage = message;
        }
    }

    /// <summary>
    /// An action message of the tools library's subscriptions (progress or status), handled here.
    /// </summary>
    public void ExecAction(ExecActionMessage message) => HandleMessage(message);

    /// <summary>
    /// Keeps the owner window and the current action message while a dialog of the tools library
    /// runs on this interaction; UIRestoreMessageParameters puts them back.
    /// </summary>
    public void UISaveMessageParameters()
    {
        _savedOwnerHandle = OwnerHandle;
        _savedActionMessage = ProgressInteraction.ExecutionActionMessage;
    }

    public void UIRestoreMessageParameters()
    {
        OwnerHandle = _savedOwnerHandle;
        ProgressInteraction.ExecutionActionMessage = _savedActionMessage;
    }

    private IntPtr _savedOwnerHandle;
    private ExecActionMessage _savedActionMessage;

    /// <summary>
    /// Data a starter sends to the interaction; the name of the current action becomes the
    /// progress text.
    /// </summary>
    public void SendData(string key, string value)
    {
        if (key == Agents.ActionReceiverNames.NameOfActualAction)
        {
            ProgressInteraction.SetText(value);
        }
    }

    /// <summary>
    /// Takes back the data sent: the progress text is empty again.
    /// </summary>
    public void ClearData()
    {
        ProgressInteraction.SetText(string.Empty);
    }
}
