namespace MileRex.Model.Shared.UIInteraction;

/// <summary>
/// What a starter asks of its interaction: report an error or a warning, or ask a yes/no question.
/// </summary>
public enum UIInteractionCmd
{
    ReportError,
    ReportWarning,
    GetResultMimicYesNo,
}

public enum MessageType
{
    Messaging,
    Warning,
    Error,
}

/// <summary>
/// The answer to a starter's question.
/// </summary>
public enum Results
{
    No,
    Yes,
}

public class MessageEventArgs
{
    public MessageEventArgs()
    {
    }

    public MessageEventArgs(string message)
    {
        Message = message;
    }

    public string Message { get; set; }

    public MessageType MessageType { get; set; }
}
