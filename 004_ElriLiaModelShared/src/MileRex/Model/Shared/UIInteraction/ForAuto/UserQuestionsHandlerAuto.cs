using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using MileRex.Model.Shared.MessageBox;
using MileRex.Model.Shared.UIInteraction.Interfaces;
using Ralvenor.Model.Shared.Enums;

namespace MileRex.Model.Shared.UIInteraction.ForAuto;

/// <summary>
/// The answers of an unattended run: the default answer when it is offered, otherwise the first
/// one offered. Nothing is shown.
/// </summary>
public class UserQuestionsHandlerAuto : IUserQuestionsHandler
{
    public UserQuestionResult AskUser(string message, UserQuestionResult userQuestionResult, bool usePrevAnswer = false, IntPtr ownerHwnd = default)
    {
        return AskUser(message, string.Empty, userQuestionResult, usePrevAnswer, UserQuestionResult.Cancel, ownerHwnd);
    }

    public Task<UserQuestionResult> AskUserAsync(string message, UserQuestionResult userQuestionResult, bool usePrevAnswer = false, IntPtr ownerHwnd = default)
    {
        return Task.FromResult(AskUser(message, userQuestionResult, usePrevAnswer, ownerHwnd));
    }

    public UserQuestionResult AskUser(string message, string caption, UserQuestionResult userQuestionResult,
        bool usePrevAnswer = false, UserQuestionResult defaultResult = UserQuestionResult.Cancel, IntPtr ownerHwnd = default)
    {
        if ((userQuestionResult & defaultResult) == defaultResult)
        {
            return defaultResult;
        }

        // The lowest flag offered.
        return userQuestionResult & (UserQuestionResult)(-(int)userQuestionResult);
    }

    public Task<UserQuestionResult> AskUserAsync(string message, string caption, UserQuestionResult userQuestionResult,
        bool usePrevAnswer = false, IntPtr ownerHwnd = default)
    {
        return Task.FromResult(AskUser(message, caption, userQuestionResult, usePrevAnswer, UserQuestionResult.Cancel, ownerHwnd));
    }

    /// <summary>
    /// Confirms: the action runs.
    /// </summary>
    public Task<bool> ShowResultWithConfirmAsync(string resultMessage, string title, string confirmMessage, Action action, object owner)
    {
        action();
        return Task.FromResult(true);
    }

    public Task InformationAsync(string message, string caption, IntPtr ownerHwnd = default)
    {
        return Task.CompletedTask;
    }

    public Task<MessageBoxButton> AskUserNewAsync(string message, string caption, MessageBoxIcon icon, List<MessageBoxButton> messageBoxButtons,
        bool usePrevAnswer = false, IntPtr ownerHwnd = default, MessageBoxButton defaultButton = MessageBoxButton.Cancel)
    {
        return Task.FromResult(Answer(messageBoxButtons, defaultButton));
    }

    public Task<MessageBoxButton?> AskUserV2Async(string message, string messageTitle, string caption, MessageBoxIcon icon,
        List<MessageBoxButton> messageBoxButtons, bool usePrevAnswer = false, IntPtr ownerHwnd = default, MessageBoxButton defaultButton = MessageBoxButton.Cancel,
        int minWidth = -1, int maxWidth = -1)
    {
        return Task.FromResult(AskUserV2(message, messageTitle, caption, icon, messageBoxButtons, usePrevAnswer, ownerHwnd, defaultButton, minWidth, maxWidth));
    }

    public MessageBoxButton? AskUserV2(string message, string messageTitle, string caption, MessageBoxIcon icon,
        List<MessageBoxButton> messageBoxButtons, bool usePrevAnswer = false, IntPtr ownerHwnd = default, MessageBoxButton defaultButton = MessageBoxButton.Cancel,
        int minWidth = -1, int maxWidth = -1)
    {
        return Answer(messageBoxButtons, defaultButton);
    }

    private static MessageBoxButton Answer(List<MessageBoxButton> messageBoxButtons, MessageBoxButton defaultButton)
    {
        return messageBoxButtons.Contains(defaultButton) ? defaultButton : messageBoxButtons.FirstOrDefault();
    }
}
