/*
 * Shows yes/no-style questions and notices to the user and turns the clicked button into a
 * UserQuestionResult or MessageBoxButton. When there is no owner window handle, the question goes
 * to a Windows Forms MessageBox; with a handle, it goes to a WPF MessageBoxWindow run through
 * WpfDialogHelperBase. Because the two paths use different button types, private mappers convert
 * between UserQuestionResult flags, Windows Forms button sets and DialogResult, and
 * MessageBoxButton lists. The async methods mostly wrap the synchronous ones in Task.Run. The
 * AskUser path keeps earlier answers per message text so a repeated question can be answered
 * without showing a dialog.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Forms;
using System.Windows.Threading;
using Ralvenor.UI.Common.ViewModels;
using MileRex.Model.Shared.UIInteraction;
using MileRex.Model.Shared.UIInteraction.Interfaces;
using MessageBoxButton = MileRex.Model.Shared.MessageBox.MessageBoxButton;
using MessageBoxIcon = Ralvenor.Model.Shared.Enums.MessageBoxIcon;

namespace Ralvenor.UI.Wpf;

/// <summary>
/// Implements IUserQuestionsHandler on top of both Windows Forms and WPF message boxes, picking one
/// per call by whether an owner handle is given.
/// </summary>
public class UserQuestionsHandlerWpf : IUserQuestionsHandler
{
    /// <summary>
    /// This dictionary is reached from whichever thread calls AskUser, including pool threads from
    /// the async overloads, so it is a concurrent one.
    /// </summary>
    private ConcurrentDictionary<string, UserQuestionResult> _prevAnswers = new ConcurrentDictionary<string, UserQuestionResult>();

    public UserQuestionResult AskUser(string message, UserQuestionResult userQuestionResult, bool usePrevAnswer = false, IntPtr ownerHwnd = default)
    {
        // Uses an empty caption and passes Cancel as the default result, then takes the full
        // AskUser path, including the answer cache.
        return AskUser(message, string.Empty, userQuestionResult, usePrevAnswer, UserQuestionResult.Cancel, ownerHwnd);
    }

    public async Task<UserQuestionResult> AskUserAsync(string message, UserQuestionResult userQuestionResult, bool usePrevAnswer = false,
        IntPtr ownerHwnd = default)
    {
        // Delegates with an empty caption, so the dialog is shown on a pool thread by the full
        // async overload.
        return await AskUserAsync(message, string.Empty, userQuestionResult, usePrevAnswer, ownerHwnd);
    }


    public UserQuestionResult AskUser(string message, string caption, UserQuestionResult userQuestionResult,
        bool usePrevAnswer = false, UserQuestionResult defaultResult = UserQuestionResult.Cancel, IntPtr ownerHwnd = default)
    {
        // The cache is keyed by message text alone, so two questions with the same text but a
        // different caption or button set share one stored answer.
        if (usePrevAnswer)
        {
            if (_prevAnswers.TryGetValue(message, out UserQuestionResult prevAnswer))
            {
                return prevAnswer;
            }
        }

        UserQuestionResult result;

        // A zero handle means no owner window, so the Windows Forms box is shown on the dispatcher
        // of the calling thread instead of a WPF window.
        if (ownerHwnd == IntPtr.Zero)
        {
            result = UserQuestionResultFromDialogResult(Dispatcher.CurrentDispatcher.Invoke(() =>
            {
                return global::System.Windows.Forms.MessageBox.Show(message, caption, MessageBoxButtonsFromUserQuestionResult(userQuestionResult),
                    global::System.Windows.Forms.MessageBoxIcon.Question);
            }));
        }
        else
        {
            // With an owner handle the WPF window is built and run by RunUsingDispatcher, and its
            // nullable button result is mapped back to a flag.
            result = UserQuestionResultFromDialogResult2(WpfDialogHelperBase
                .RunUsingDispatcher<MessageBoxWindow, MessageBoxViewModel>(() => new MessageBoxWindow(),
                    () =>
                    {
                        MessageBoxViewModel messageBoxViewModel = new MessageBoxViewModel();
                        messageBoxViewModel.Prepare(caption, message, MessageBoxIcon.Question, MessageBoxButtonsFromUserQuestionResult2(userQuestionResult));
                        return messageBoxViewModel;
                    }, ownerHwnd: ownerHwnd).DialogResult);
        }

        // Every shown answer is stored, even when usePrevAnswer is false; TryAdd keeps the first
        // answer for a message, so later answers never replace it.
        _prevAnswers.TryAdd(message, result);

        return result;
    }

    public async Task<UserQuestionResult> AskUserAsync(string message, string caption, UserQuestionResult userQuestionResult,
        bool usePrevAnswer = false, IntPtr ownerHwnd = default)
    {
        // Runs the synchronous AskUser on a pool thread, so callers do not block while the dialog
        // is open.
        return await Task
            .Run(() => { return AskUser(message, caption, userQuestionResult, usePrevAnswer, UserQuestionResult.Cancel, ownerHwnd); });
    }


    /// <summary>
    /// Only these six exact flag combinations are accepted; for example Yes | No gives YesNo, while
    /// Ok | Yes matches no case and throws.
    /// </summary>
    private MessageBoxButtons MessageBoxButtonsFromUserQuestionResult(UserQuestionResult userQuestionResult)
    {
        switch (userQuestionResult)
        {
            case UserQuestionResult.Ok:
                return MessageBoxButtons.OK;

            case UserQuestionResult.Ok | UserQuestionResult.Cancel:
                return MessageBoxButtons.OKCancel;

            // Cancel, Retry and Skip together stand for the Abort, Retry and Ignore buttons; the
            // reverse mapping turns Abort back into Cancel and Ignore into Skip.
            case UserQuestionResult.Cancel | UserQuestionResult.Retry | UserQuestionResult.Skip:
                return MessageBoxButtons.AbortRetryIgnore;

            case UserQuestionResult.Yes | UserQuestionResult.No | UserQuestionResult.Cancel:
                return MessageBoxButtons.YesNoCancel;

            case UserQuestionResult.Yes | UserQuestionResult.No:
                return MessageBoxButtons.YesNo;

            case UserQuestionResult.Retry | UserQuestionResult.Cancel:
                return MessageBoxButtons.RetryCancel;

            default:
                throw new ArgumentOutOfRangeException("Невозможно обработать userQuestionResult");
        }
    }

    /// <summary>
    /// Builds one button per set flag in a fixed order (Ok, Cancel, Retry, Close, Yes, No),
    /// whatever order the caller had in mind; a value with none of these flags gives an empty list.
    /// </summary>
    private List<MessageBoxButton> MessageBoxButtonsFromUserQuestionResult2(UserQuestionResult userQuestionResult)
    {
        var result = new List<MessageBoxButton>();
        if ((userQuestionResult & UserQuestionResult.Ok) == UserQuestionResult.Ok)
        {
            result.Add(MessageBoxButton.Ok);
        }

        if ((userQuestionResult & UserQuestionResult.Cancel) == UserQuestionResult.Cancel)
        {
            result.Add(MessageBoxButton.Cancel);
        }

        if ((userQuestionResult & UserQuestionResult.Retry) == UserQuestionResult.Retry)
        {
            result.Add(MessageBoxButton.Retry);
        }

        // Skip has no button of its own on this side and is shown as Close;
        // UserQuestionResultFromDialogResult2 maps Close back to Skip.
        if ((userQuestionResult & UserQuestionResult.Skip) == UserQuestionResult.Skip)
        {
            result.Add(MessageBoxButton.Close);
        }

        if ((userQuestionResult & UserQuestionResult.Yes) == UserQuestionResult.Yes)
        {
            result.Add(MessageBoxButton.Yes);
        }

        if ((userQuestionResult & UserQuestionResult.No) == UserQuestionResult.No)
        {
            result.Add(MessageBoxButton.No);
        }

        return result;
    }

    /// <summary>
    /// Maps a Windows Forms result to one flag; Abort folds into Cancel and TryAgain into Retry,
    /// and any other value returns the enum default.
    /// </summary>
    private UserQuestionResult UserQuestionResultFromDialogResult(DialogResult dialogResult)
    {
        switch (dialogResult)
        {
            case DialogResult.OK:
                return UserQuestionResult.Ok;

            case DialogResult.Cancel:
            case DialogResult.Abort:
                return UserQuestionResult.Cancel;

            case DialogResult.Retry:
                return UserQuestionResult.Retry;

            case DialogResult.Ignore:
                return UserQuestionResult.Skip;

            case DialogResult.Yes:
                return UserQuestionResult.Yes;

            case DialogResult.No:
                return UserQuestionResult.No;

            case DialogResult.TryAgain:
                return UserQuestionResult.Retry;

            default:
                return default;
        }
    }

    /// <summary>
    /// A null button, or one not listed below, returns the enum default rather than throwing.
    /// </summary>
    private UserQuestionResult UserQuestionResultFromDialogResult2(MessageBoxButton? dialogResult)
    {
        if (dialogResult != null)
        {
            switch (dialogResult)
            {
                case MessageBoxButton.Ok:
                    return UserQuestionResult.Ok;

                case MessageBoxButton.Cancel:
                    return UserQuestionResult.Cancel;

                case MessageBoxButton.Retry:
                    return UserQuestionResult.Retry;

                case MessageBoxButton.Close:
                    return UserQuestionResult.Skip;

                case MessageBoxButton.Yes:
                    return UserQuestionResult.Yes;

                case MessageBoxButton.No:
                    return UserQuestionResult.No;
            }
        }

        return default;
    }

    /// <summary>
    /// Builds the window and its view model inside the current dispatcher and waits for the modal
    /// dialog, then returns the result captured in the closure.
    /// </summary>
    public async Task<bool> ShowResultWithConfirmAsync(string resultMessage, string title, string confirmMessage,
        Action action, object owner)
    {
        Window? window = null;
        ResultWithConfirmViewModel vm = null;
        bool result = false;

        await Dispatcher.CurrentDispatcher.InvokeAsync(() =>
        {
            window = new ResultWithConfirmWindow();
            vm = new ResultWithConfirmViewModel(resultMessage, title, confirmMessage, action);
            // The owner is used only if it is a ViewModelExt; any other object passes null to the
            // helper.
            var pr = new WpfDialogHelper<ResultWithConfirmViewModel>(vm, window, owner as ViewModelExt);
            result = pr.ShowDialog().DialogResult;
        });

        return result;
    }

    #region Новые функции

    /// <summary>
    /// Shows a notice with no answer to return; both branches run on a pool thread and their dialog
    /// results are discarded.
    /// </summary>
    public async Task InformationAsync(string message, string caption, IntPtr ownerHwnd = default)
    {
        if (ownerHwnd == IntPtr.Zero)
        {
            await Task.Run(() => { return global::System.Windows.Forms.MessageBox.Show(message, caption); });
        }
        else
        {
            await Task.Run(() =>
            {
                Func<MessageBoxWindow> mbw = () => new MessageBoxWindow();

                var messageBoxViewModelFunc = () =>
                {
                    MessageBoxViewModel messageBoxViewModel = new MessageBoxViewModel();

                    // The WPF notice always has the Information icon and a single Ok button.
                    messageBoxViewModel.Prepare(caption, message, MessageBoxIcon.Information, new List<MessageBoxButton> { MessageBoxButton.Ok });
                    return messageBoxViewModel;
                };

                WpfDialogHelperBase.RunUsingDispatcher<MessageBoxWindow, MessageBoxViewModel>(mbw, messageBoxViewModelFunc, ownerHwnd: ownerHwnd);
            });
        }
    }

    public async Task<MessageBoxButton> AskUserNewAsync(string message, string caption, MessageBoxIcon icon, List<MessageBoxButton> messageBoxButtons,
        bool usePrevAnswer = false, IntPtr ownerHwnd = default, MessageBoxButton defaultResult = MessageBoxButton.Cancel)
    {
        // Without an owner, the requested buttons are folded into UserQuestionResult flags so the
        // Windows Forms path of AskUserAsync can be reused; the combination must match a case in
        // MessageBoxButtonsFromUserQuestionResult or it throws.
        if (ownerHwnd == IntPtr.Zero)
        {
            UserQuestionResult messageBoxButton = 0;
            foreach (var item in messageBoxButtons)
            {
                messageBoxButton = messageBoxButton | UserQuestionResultFromDialogResult2(item);
            }

            // Only this branch passes usePrevAnswer on to the answer cache; the WPF branch below
            // always shows the dialog.
            var result = await AskUserAsync(message, caption, messageBoxButton, usePrevAnswer, ownerHwnd);

            // The answer holds one flag, so the rebuilt list has one entry; for example buttons
            // [Yes, No], user clicks No, DialogResult.No becomes UserQuestionResult.No, the list
            // is [No] and No is returned.
            return MessageBoxButtonsFromUserQuestionResult2(result).FirstOrDefault();
        }

        return await Task.Run(() =>
        {
            Func<MessageBoxWindow> mbw = () => new MessageBoxWindow();

            var messageBoxViewModelFunc = () =>
            {
                MessageBoxViewModel messageBoxViewModel = new MessageBoxViewModel();
                messageBoxViewModel.Prepare(caption, message, icon, messageBoxButtons);
                return messageBoxViewModel;
            };

            var dialogResult = WpfDialogHelperBase.RunUsingDispatcher<MessageBoxWindow, MessageBoxViewModel>(mbw, messageBoxViewModelFunc,
                ownerHwnd: ownerHwnd).DialogResult;

            // A null dialog result is reported as Cancel.
            return dialogResult ?? MessageBoxButton.Cancel;
        });
    }
    #endregion
    public async Task<MessageBoxButton?> AskUserV2Async(string message, string messageTitle, string caption, MessageBoxIcon icon,
        List<MessageBoxButton> messageBoxButtons, bool usePrevAnswer = false, IntPtr ownerHwnd = default, MessageBoxButton defaultResult = MessageBoxButton.Cancel,
        int minWidth = -1, int maxWidth = -1)
    {
        // Runs AskUserV2 on a pool thread so the caller can await the dialog without blocking.
        return await Task.Run(() =>
        {
            return AskUserV2(message, messageTitle, caption, icon, messageBoxButtons, usePrevAnswer, ownerHwnd, defaultResult, minWidth, maxWidth);
        });
    }

    /// <summary>
    /// Shows the MessageBoxV2Window, which also takes a separate message title, the default button
    /// and width limits that are handed to Prepare as given.
    /// </summary>
    public MessageBoxButton? AskUserV2(string message, string messageTitle, string caption, MessageBoxIcon icon,
        List<MessageBoxButton> messageBoxButtons, bool usePrevAnswer = false, IntPtr ownerHwnd = default, MessageBoxButton defaultResult = MessageBoxButton.Cancel,
        int minWidth = -1, int maxWidth = -1)
    {
        Func<MessageBoxV2Window> mbw = () => new MessageBoxV2Window();

        var messageBoxViewModelFunc = () =>
        {
            MessageBoxViewModel messageBoxViewModel = new MessageBoxViewModel();
            messageBoxViewModel.Prepare(caption, messageTitle, message, icon, messageBoxButtons, defaultResult, default, minWidth, maxWidth);
            return messageBoxViewModel;
        };

        var dialogResult = WpfDialogHelperBase.RunUsingDispatcher<MessageBoxV2Window, MessageBoxViewModel>(mbw, messageBoxViewModelFunc,
            ownerHwnd: ownerHwnd).DialogResult;

        // As in AskUserNewAsync, a null result becomes Cancel, so this method does not return null
        // despite its nullable return type.
        return dialogResult ?? MessageBoxButton.Cancel;
    }
    
    /// <summary>
    /// Wraps a raw window handle in the Windows Forms IWin32Window interface; the handle given to
    /// the constructor is returned unchanged by Handle.
    /// </summary>
    private class WindowWrapper : global::System.Windows.Forms.IWin32Window
    {
        private IntPtr _handle;

        public WindowWrapper(IntPtr handle)
        {
            _handle = handle;
        }

        public IntPtr Handle
        {
            get { return _handle; }
        }
    }
}
