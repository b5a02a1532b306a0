namespace MileRex.Model.Setup.Setup
{
    /// <summary>
    /// Spans of the progress bar given to the phases of a task, in percent.
    /// </summary>
    public class ProgressBar
    {
        public ProgrStepSpans ProgrStep { get; } = new ProgrStepSpans();

        public class ProgrStepSpans
        {
            /// <summary>Span of the checking phase.</summary>
            public int CheckStep { get; set; }

            /// <summary>Span of the main action.</summary>
            public int ActionPercStep { get; set; }
        }
    }
}
