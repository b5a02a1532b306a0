namespace MileRex.Model.Shared.UIInteraction.Base;

/// <summary>
/// An action message: its kind and its text (for Progress, the value as text).
/// </summary>
public class ExecActionMessage
{
    public ExecActionMessage(ExecAction action, string message)
    {
        Action = action;
        Message = message;
    }

    /// <summary>
    /// A status text shown from the given progress value on.
    /// </summary>
    public ExecActionMessage(string message, int progress) : this(ExecAction.SplashInfo, message)
    {
        Progress = progress;
    }

    public ExecAction Action { get; }

    public string Message { get; }

    public int Progress { get; }
}
