namespace MileRex.Model.Shared.UIInteraction.MessagesHandler;

/// <summary>
/// The weight of a result message. Error and WarningError count as errors.
/// </summary>
public enum ResultMessageType
{
    Information,
    Warning,
    Error,
    WarningError,
}
