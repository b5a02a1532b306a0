namespace MileRex.Model.Shared.MessageBox;

/// <summary>
/// A button of a message box, and the answer given by pressing it. None is no answer.
/// </summary>
public enum MessageBoxButton
{
    None,
    Ok,
    OK = Ok,
    Cancel,
    Retry,
    Close,
    Yes,
    No,
}
