namespace MileRex.Model.Shared.UIInteraction;

/// <summary>
/// The answers a question offers (combined as flags) and the one given. Zero is no answer.
/// </summary>
[System.Flags]
public enum UserQuestionResult
{
    Ok = 1,
    Cancel = 2,
    Retry = 4,
    Skip = 8,
    Yes = 16,
    No = 32,
}
