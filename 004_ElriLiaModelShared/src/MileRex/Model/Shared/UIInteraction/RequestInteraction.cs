using System;
using FenmeBex.WpfMessageBox;
using MileRex.Model.Shared.MessageBox;

namespace MileRex.Model.Shared.UIInteraction;

/// <summary>
/// Questions of the tools library that decide whether a setup goes on.
/// </summary>
public class RequestInteraction
{
    /// <summary>
    /// True when the user answers Yes through the given way of asking.
    /// </summary>
    public bool ConfirmSetup(MessageBoxRequestEventArgs request, Func<MessageBoxRequestEventArgs, MessageBoxButton> askUser)
    {
        return askUser(request) == MessageBoxButton.Yes;
    }
}
