using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using MileRex.Model.Shared.MessageBox;
using Ralvenor.Model.Shared.Enums;

namespace MileRex.Model.Shared.UIInteraction.Interfaces;

/// <summary>
/// Asks the user: in message boxes of the wizard, or, in unattended runs, by the default answer.
/// An owner handle of zero means there is no owner window.
/// </summary>
public interface IUserQuestionsHandler
{
    UserQuestionResult AskUser(string message, UserQuestionResult userQuestionResult, bool usePrevAnswer = false, IntPtr ownerHwnd = default);

    Task<UserQuestionResult> AskUserAsync(string message, UserQuestionResult userQuestionResult, bool usePrevAnswer = false, IntPtr ownerHwnd = default);

    UserQuestionResult AskUser(string message, string caption, UserQuestionResult userQuestionResult,
        bool usePrevAnswer = false, UserQuestionResult defaultResult = UserQuestionResult.Cancel, IntPtr ownerHwnd = default);

    Task<UserQuestionResult> AskUserAsync(string message, string caption, UserQuestionResult userQuestionResult,
        bool usePrevAnswer = false, IntPtr ownerHwnd = default);

    /// <summary>
    /// Shows a result and asks to confirm; on confirmation the action runs and the result is true.
    /// </summary>
    Task<bool> ShowResultWithConfirmAsync(string resultMessage, string title, string confirmMessage, Action action, object owner);

    Task InformationAsync(string message, string caption, IntPtr ownerHwnd = default);

    Task<MessageBoxButton> AskUserNewAsync(string message, string caption, MessageBoxIcon icon, List<MessageBoxButton> messageBoxButtons,
        bool usePrevAnswer = false, IntPtr ownerHwnd = default, MessageBoxButton defaultButton = MessageBoxButton.Cancel);

    Task<MessageBoxButton?> AskUserV2Async(string message, string messageTitle, string caption, MessageBoxIcon icon,
        List<MessageBoxButton> messageBoxButtons, bool usePrevAnswer = false, IntPtr ownerHwnd = default, MessageBoxButton defaultButton = MessageBoxButton.Cancel,
        int minWidth = -1, int maxWidth = -1);

    MessageBoxButton? AskUserV2(string message, string messageTitle, string caption, MessageBoxIcon icon,
        List<MessageBoxButton> messageBoxButtons, bool usePrevAnswer = false, IntPtr ownerHwnd = default, MessageBoxButton defaultButton = MessageBoxButton.Cancel,
        int minWidth = -1, int maxWidth = -1);
}
