namespace MileRex.Model.Shared.UIInteraction;

public static class UIInteractionResult
{
    /// <summary>
    /// Asks the user a yes/no question.
    /// </summary>
    public static Results Result(this UIInteractionClass uiInteraction, string question) =>
        uiInteraction.UserQuestionsHandler.AskUser(question, UserQuestionResult.Yes | UserQuestionResult.No, false, uiInteraction.OwnerHandle) == UserQuestionResult.Yes ? Results.Yes : Results.No;

    /// <summary>
    /// Reports a warning among the result messages.
    /// </summary>
    public static void ReportWarning(this UIInteractionClass uiInteraction, string text) =>
        uiInteraction.ResultMessagesHandler.HandleMessage(text, MessagesHandler.ResultMessageType.Warning);

    /// <summary>
    /// Reports among the result messages as its message type says.
    /// </summary>
    public static void ReportError(this UIInteractionClass uiInteraction, MessageEventArgs args) =>
        uiInteraction.ResultMessagesHandler.HandleMessage(args.Message, args.MessageType switch
        {
            MessageType.Error => MessagesHandler.ResultMessageType.Error,
            MessageType.Warning => MessagesHandler.ResultMessageType.Warning,
            _ => MessagesHandler.ResultMessageType.Information
        });
}
