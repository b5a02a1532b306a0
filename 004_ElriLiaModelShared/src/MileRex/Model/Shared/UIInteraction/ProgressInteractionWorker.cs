using System.ComponentModel;
using MileRex.Model.Shared.UIInteraction.Base;

namespace MileRex.Model.Shared.UIInteraction;

/// <summary>
/// The progress of a run on a background worker: values go to the worker's ProgressChanged.
/// </summary>
public class ProgressInteractionWorker : ProgressInteractionBase
{
    private readonly BackgroundWorker _worker;

    public ProgressInteractionWorker(BackgroundWorker worker, int maximum) : base(maximum)
    {
        _worker = worker;
    }

    protected override void ApplyReportProgress(int value)
    {
        _worker.ReportProgress(value);
    }
}
