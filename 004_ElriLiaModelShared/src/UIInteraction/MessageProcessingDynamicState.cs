using MileRex.Model.Shared.UIInteraction.Base;

namespace ElriLia.Model.Shared.UIInteraction;

/// <summary>
/// The last action message sent to the splash; a hidden splash keeps none.
/// </summary>
public static class MessageProcessingDynamicState
{
    public static ExecActionMessage LastMessage { get; set; }

    public static void ResetMessageCall() => LastMessage = null;
}
