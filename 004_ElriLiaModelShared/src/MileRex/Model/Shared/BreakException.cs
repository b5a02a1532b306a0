using System;

namespace MileRex.Model.Shared
{
    /// <summary>
    /// Unwinds a task that was aborted part way.
    /// </summary>
    public class BreakException : Exception
    {
        public BreakException() : base(Localization.Msg.CancelledByUser) { }
    }
}
