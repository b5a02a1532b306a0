/*
 * Tests result messages and the answers given when no user is present. ResultMessagesHandler
 * passes each message on through NewMessage and keeps it. UserQuestionsHandlerAuto and the tools
 * library's setup request answer questions without showing anything. SilentWindowManager runs a
 * progress action at once and turns its exception into a result message and a false return.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using ElriLia.Model.Shared.UIInteraction;
using MessageBoxButtons = FenmeBex.WpfMessageBox.MessageBoxButtons;
using MessageBoxRequestEventArgs = FenmeBex.WpfMessageBox.MessageBoxRequestEventArgs;
using MileRex.Model.Shared.MessageBox;
using MileRex.Model.Shared.UIInteraction;
using MileRex.Model.Shared.UIInteraction.ForAuto;
using MileRex.Model.Shared.UIInteraction.MessagesHandler;
using Ralvenor.Exceptions.MileRex.Model.Shared;
using Ralvenor.Model.Shared.Enums;
using Xunit;

namespace Tests.UIInteraction;

public class MessagesAndAnswersTests
{
    [Fact]
    public void OnlyErrorsAndWarningErrorsCountAsErrors()
    {
        var handler = new ResultMessagesHandler();
        var forwarded = new List<string>();
        // Every message, whatever its type, is forwarded in the order it was handled.
        handler.NewMessage += m => forwarded.Add(m.Message);

        handler.HandleMessage("note", ResultMessageType.Information);
        handler.HandleMessage("careful", ResultMessageType.Warning);
        // Information and Warning leave ContainsErrors false; the WarningError that follows sets
        // it.
        Assert.False(handler.ContainsErrors);

        handler.HandleMessage("failed", ResultMessageType.WarningError);
        Assert.True(handler.ContainsErrors);
        Assert.Equal(new[] { "note", "careful", "failed" }, forwarded);
        Assert.Equal("note\ncareful\nfailed", string.Join("\n", handler.Messages));
    }

    [Fact]
    public async Task UnattendedRunsGiveTheDefaultOrTheFirstAnswer()
    {
        var auto = new UserQuestionsHandlerAuto();
        var ran = false;

        // With Retry and Cancel offered and no default given, the unattended answer is Cancel, not
        // the first button in the list.
        Assert.Equal(MessageBoxButton.Cancel, await auto.AskUserNewAsync("?", "", MessageBoxIcon.Question, new List<MessageBoxButton> { MessageBoxButton.Retry, MessageBoxButton.Cancel }));
        Assert.Equal(MessageBoxButton.Yes, auto.AskUserV2("?", "", "", MessageBoxIcon.Question, new List<MessageBoxButton> { MessageBoxButton.Yes, MessageBoxButton.No }));
        // An explicit defaultResult decides among the offered flags.
        Assert.Equal(UserQuestionResult.Retry, auto.AskUser("?", "", UserQuestionResult.Skip | UserQuestionResult.Retry, defaultResult: UserQuestionResult.Retry));
        // With Ok|Yes offered and no default, Ok is returned.
        Assert.Equal(UserQuestionResult.Ok, auto.AskUser("?", UserQuestionResult.Ok | UserQuestionResult.Yes));
        // The action runs immediately, and the confirmation reports true without asking.
        Assert.True(await auto.ShowResultWithConfirmAsync("saved", "", "", () => ran = true, null));
        Assert.True(ran);

        // A setup question of the tools library, unattended: its default button answers.
        var ui = UIInteractionClass.NoInteraction;
        // The last argument selects the default button of YesNo: 0 answers Yes, so true here, and
        // 1 answers No, so false on the next line.
        Assert.True(new RequestInteraction().ConfirmSetup(new MessageBoxRequestEventArgs("Continue?", "", null, null, FenmeBex.WpfMessageBox.MessageBoxIcon.Exclamation, MessageBoxButtons.YesNo, 0), ui.InvokeNavigationLocal));
        Assert.False(new RequestInteraction().ConfirmSetup(new MessageBoxRequestEventArgs("Continue?", "", null, null, FenmeBex.WpfMessageBox.MessageBoxIcon.Exclamation, MessageBoxButtons.YesNo, 1), ui.InvokeNavigationLocal));
    }

    [Fact]
    public async Task SilentWindowManagerRunsProgressActionsAtOnce()
    {
        var windowManager = new SilentWindowManager();
        var main = new UIInteractionClass(windowManager, true);

        // The action receives the window manager's own interaction object, so its message ends up
        // in windowManager.UiInteraction, not in main.
        Assert.True(windowManager.ExecInstallProgressWindow(main, ui =>
        {
            ui.ProgressInteraction.Next();
            ui.ResultMessagesHandler.HandleMessage("installed", ResultMessageType.Information);
        }, "Install"));
        // A UserCancelledException and any other exception both give false. The check below shows
        // the first recorded as a Warning and the second as an Error.
        Assert.False(await windowManager.ExecDownloadProgressWindowAsync(main, ui => throw new UserCancelledException("stopped"), "Download"));
        Assert.False(windowManager.ExecDownloadProgressWindow(main, ui => throw new InvalidOperationException("no server"), "Download"));

        Assert.True(main.IsServiceMode);
        Assert.Equal(new[] { ResultMessageType.Information, ResultMessageType.Warning, ResultMessageType.Error },
            windowManager.UiInteraction.ResultMessagesHandler.Messages.Select(m => m.ResultMessageType));
        // The unattended box returns the given default button, No, even though Yes comes first.
        Assert.Equal(MessageBoxButton.No, await windowManager.MsgBoxAsync("", "?", MessageBoxIcon.Question, new List<MessageBoxButton> { MessageBoxButton.Yes, MessageBoxButton.No }, MessageBoxButton.No));
    }
}
