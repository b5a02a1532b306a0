/*
 * Tests ProgressInteractionAuto: scaling steps within parts onto a maximum, and cancelling through
 * a question handler whose answer is fixed. The handler is a DispatchProxy built by Answering, so
 * every question returns the same result. The tests also check that ExecActionMessage items and
 * SendData reach the progress action text and value.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using MileRex.Model.Shared.UIInteraction;
using MileRex.Model.Shared.UIInteraction.ForAuto;
using MileRex.Model.Shared.UIInteraction.Interfaces;
using Ralvenor.Exceptions.MileRex.Model.Shared;
using Xunit;

namespace Tests.UIInteraction;

public class ProgressTests
{
    [Fact]
    public void PartsAreScaledToTheMaximum()
    {
        var progress = new ProgressInteractionAuto(200);
        var reported = new List<int>();
        progress.OnApplyReportProgress += reported.Add;

        // Parts hold cumulative percentages of the maximum 200: 0–30%, 30–60% and 60–100%.
        progress.Parts = new[] { 30, 60, 100 };
        progress.NextPart();
        // Ten details in the first part make each Next worth 3% of the maximum, so Next(5) reports
        // 30. The next NextPart moves to the part's start, 30% of 200, which is 60.
        progress.SetPartDetails(10);
        progress.Next(5);
        progress.NextPart();
        // Four details in the 30–60% part make Next(4) reach 60% of 200, which is 120. The extra
        // Next() stays at 120, and ReportProgressMax reports the full 200.
        progress.SetPartDetails(4);
        progress.Next(4);
        progress.Next();
        progress.ReportProgressMax();

        // 15% of 200, then the second part from 30% to 60%, full at 60% (a step past its end counts no more).
        Assert.Equal(new[] { 0, 0, 30, 60, 60, 120, 120, 200 }, reported);
        // CurValue counts steps within the current part and stops at its detail count: 4 + 1 steps
        // still leave 4.
        Assert.Equal(4, progress.CurValue);
    }

    [Fact]
    public void CancelConfirmedStopsTheRunAtItsNextStep()
    {
        // The question proxy answers Yes, so the cancel request is confirmed.
        var ui = new UIInteractionClass(new ProgressInteractionAuto(), Answering(UserQuestionResult.Yes));

        ui.ProgressInteraction.RequestCancel("Cancel?", IntPtr.Zero);

        Assert.True(ui.ProgressInteraction.IsCancelled);
        // Once cancelled, TryWaitToContinue reports false and the next progress step throws
        // UserCancelledException.
        Assert.False(ui.TryWaitToContinue());
        Assert.Throws<UserCancelledException>(() => ui.ProgressInteraction.Next());
    }

    [Fact]
    public void CancelRefusedLetsTheRunGoOn()
    {
        var ui = new UIInteractionClass(new ProgressInteractionAuto(), Answering(UserQuestionResult.No));

        ui.ProgressInteraction.RequestCancel("Cancel?", IntPtr.Zero);
        // With the cancel refused, a step runs normally and CurValue goes from 0 to 1.
        ui.ProgressInteraction.Next();

        Assert.False(ui.ProgressInteraction.IsCancelled);
        Assert.True(ui.TryWaitToContinue());
        Assert.Equal(1, ui.ProgressInteraction.CurValue);
    }

    [Fact]
    public void ActionTextAndProgressMessagesReachTheProgress()
    {
        var ui = new UIInteractionClass(new ProgressInteractionAuto(), new UserQuestionsHandlerAuto());
        var changes = 0;
        // This counts the callbacks the progress raises on a property change. After both messages
        // it has run once.
        ui.ProgressInteraction.ExecutionActionOnPropertyChange = () => changes++;

        ui.HandleMessage(new MileRex.Model.Shared.UIInteraction.Base.ExecActionMessage(ExecAction.SplashInfo, "Copying"));
        // A Progress message carries its value as text, so "40" sets CurValue to 40.
        ui.HandleMessage(new MileRex.Model.Shared.UIInteraction.Base.ExecActionMessage(ExecAction.Progress, "40"));

        Assert.Equal("Copying", ui.ProgressInteraction.ExecutionActionMessage.Message);
        Assert.Equal(1, changes);
        Assert.Equal(40, ui.ProgressInteraction.CurValue);

        // Data sent under the actual-action name replaces the action text, and ClearData leaves it
        // empty.
        ui.SendData(MileRex.Model.Shared.Agents.ActionReceiverNames.NameOfActualAction, "Downloading");
        Assert.Equal("Downloading", ui.ProgressInteraction.ExecutionActionMessage.Message);
        ui.ClearData();
        Assert.Equal(string.Empty, ui.ProgressInteraction.ExecutionActionMessage.Message);
    }

    /// <summary>
    /// Builds a runtime implementation of IUserQuestionsHandler whose every method returns answer,
    /// whatever its arguments.
    /// </summary>
    internal static IUserQuestionsHandler Answering(UserQuestionResult answer)
    {
        var handler = DispatchProxy.Create<IUserQuestionsHandler, AnswerProxy>();
        ((AnswerProxy)(object)handler).Answer = answer;
        return handler;
    }

    public class AnswerProxy : DispatchProxy
    {
        public UserQuestionResult Answer { get; set; }

        /// <summary>
        /// Every call on the interface returns Answer boxed; the arguments and the method called
        /// are ignored.
        /// </summary>
        protected override object Invoke(MethodInfo targetMethod, object[] args) => Answer;
    }
}
