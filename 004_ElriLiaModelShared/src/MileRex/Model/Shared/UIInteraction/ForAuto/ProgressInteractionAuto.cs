using System;
using MileRex.Model.Shared.UIInteraction.Base;

namespace MileRex.Model.Shared.UIInteraction.ForAuto;

/// <summary>
/// The progress of a run without a progress window: values go to OnApplyReportProgress.
/// </summary>
public class ProgressInteractionAuto : ProgressInteractionBase
{
    public ProgressInteractionAuto() : this(100)
    {
    }

    public ProgressInteractionAuto(int maximum) : base(maximum)
    {
    }

    /// <summary>
    /// Raised with each value, between 0 and Maximum.
    /// </summary>
    public event Action<int> OnApplyReportProgress;

    protected override void ApplyReportProgress(int value)
    {
        OnApplyReportProgress?.Invoke(value);
    }
}
