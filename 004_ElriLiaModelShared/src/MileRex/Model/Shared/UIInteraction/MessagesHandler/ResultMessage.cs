namespace MileRex.Model.Shared.UIInteraction.MessagesHandler;

/// <summary>
/// One message a run leaves for its result.
/// </summary>
public class ResultMessage
{
    public ResultMessage(string message, ResultMessageType resultMessageType)
    {
        Message = message;
        ResultMessageType = resultMessageType;
    }

    public string Message { get; }

    public ResultMessageType ResultMessageType { get; }

    /// <summary>
    /// The text, so a list of messages joins into readable lines.
    /// </summary>
    public override string ToString() => Message;
}
