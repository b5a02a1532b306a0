using System;
using System.Collections.Generic;
using System.Threading;
using MileRex.Model.Shared.Enums;
using MileRex.Model.Shared.Localization;
using MileRex.Model.Shared.UIInteraction;
using MileRex.Model.Shared.UIInteraction.MessagesHandler;
using Ralvenor.Exceptions.MileRex.Model.Shared;

namespace MileRex
{
    /// <summary>
    /// The progress of a setup task on its interaction: percents inside nested partial ranges,
    /// the current status text, and the task's result messages.
    /// </summary>
    public class Progress
    {
        private static readonly AsyncLocal<Progress> _current = new AsyncLocal<Progress>();
        private readonly Stack<(int Start, int End)> _ranges = new Stack<(int Start, int End)>();
        private int _lastReport = Environment.TickCount;

        public Progress(UIInteractionClass ui)
        {
            UI = ui;
            _current.Value = this;
            UI.ProgressInteraction.SetPartDetails(100);
            _ranges.Push((0, 100));
        }

        public UIInteractionClass UI { get; set; }

        public ProgressTimer Timer { get; } = new ProgressTimer();

        /// <summary>Span in percent of one closing step of a task.</summary>
        public int PercStep { get; set; } = 10;

        /// <summary>Moves the bar to the given percent of the current range.</summary>
        public int BasePerc
        {
            set => Report(value, 100);
        }

        /// <summary>
        /// Stops the task of this flow when its user cancelled it.
        /// </summary>
        public static void CancelByUser()
        {
            if (_current.Value?.UI.ProgressInteraction.IsCancelled == true)
                throw new UserCancelledException(Msg.CancelledByUser);
        }

        public void ChangeMainStatus(SetupStepEnum step) => ChangeDescription(step switch
        {
            SetupStepEnum.Install => Msg.Install,
            SetupStepEnum.VerChecking => Msg.Check,
            _ => Msg.DistribConstructing
        });

        public void ChangeDescription(string text) => UI.ProgressInteraction.SetText(text);

        /// <summary>
        /// The next steps and ranges run inside [start, end] percent of the current range.
        /// </summary>
        public void StartPartialPerc(int start, int end = 100)
        {
            // A negative start counts back from the end: the last -start percent.
            if (start < 0)
                start += 100;
            var (s, e) = _ranges.Peek();
            _ranges.Push((s + (e - s) * start / 100, s + (e - s) * end / 100));
            Report(0, 1);
        }

        public void EndPartialPerc()
        {
            Report(1, 1);
            if (_ranges.Count > 1)
                _ranges.Pop();
        }

        /// <summary>
        /// Step of count done in the current range. Within the timer's limit only the last step is shown.
        /// </summary>
        public void ChangeStep(int step, int count = 1)
        {
            if (step < count && Environment.TickCount - _lastReport < Timer.TimeLimit)
                return;
            Report(step, count);
        }

        public void EndAction() => UI.ProgressInteraction.ReportProgressMax();

        public void Error(string text) => UI.ResultMessagesHandler.HandleMessage(text, ResultMessageType.Error);

        public void Warning(string text) => UI.ResultMessagesHandler.HandleMessage(text, ResultMessageType.Warning);

        private void Report(int step, int count)
        {
            var (s, e) = _ranges.Peek();
            var percent = s + (count > 0 ? (e - s) * step / count : 0);
            _lastReport = Environment.TickCount;
            if (percent > UI.ProgressInteraction.CurValue)
                UI.ProgressInteraction.Next(percent - UI.ProgressInteraction.CurValue);
        }

        public class ProgressTimer
        {
            /// <summary>Shortest time between two shown steps, in milliseconds.</summary>
            public int TimeLimit { get; private set; }

            public void ChangeTimeLimit(int milliseconds) => TimeLimit = milliseconds;

            /// <summary>When each event of the task happened (Environment.TickCount), by event number.</summary>
            public Dictionary<int, int> Events { get; } = new Dictionary<int, int>();

            public void Elapsed(int eventNumber) => Events[eventNumber] = Environment.TickCount;
        }
    }
}
