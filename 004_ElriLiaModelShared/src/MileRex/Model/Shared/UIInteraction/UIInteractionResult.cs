namespace MileRex.Model.Shared.UIInteraction;

public static class UIInteractionResult
{
    /// <summary>
    /// Asks the user a yes/no question.
    /// </summary>
    public static Results Result(this UIInteractionClass uiInteraction, string question) =>
        uiInteraction.UserQuestionsHandler.AskUser(question, UserQuestionResult.Yes | UserQuestionResult.No, false, uiInteraction.OwnerHandle) == UserQuestionResult.Yes ? Results.Yes : Results.No;
}
