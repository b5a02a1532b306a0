using System;
using System.Collections.Generic;
using System.Linq;

namespace MileRex.Model.Shared.UIInteraction.MessagesHandler;

/// <summary>
/// Collects the result messages of a run. Messages may come from any thread.
/// </summary>
public class ResultMessagesHandler
{
    private readonly List<ResultMessage> _messages = new List<ResultMessage>();

    /// <summary>
    /// Raised on the reporting thread after each message is kept.
    /// </summary>
    public event Action<ResultMessage> NewMessage;

    /// <summary>
    /// A copy of the messages so far, in the order they came.
    /// </summary>
    public IEnumerable<ResultMessage> Messages
    {
        get
        {
            lock (_messages)
            {
                return _messages.ToList();
            }
        }
    }

    public bool ContainsErrors => Messages.Any(m => m.ResultMessageType is ResultMessageType.Error or ResultMessageType.WarningError);

    public void HandleMessage(string message, ResultMessageType resultMessageType)
    {
        var resultMessage = new ResultMessage(message, resultMessageType);
        lock (_messages)
        {
            _messages.Add(resultMessage);
        }

        NewMessage?.Invoke(resultMessage);
    }
}
