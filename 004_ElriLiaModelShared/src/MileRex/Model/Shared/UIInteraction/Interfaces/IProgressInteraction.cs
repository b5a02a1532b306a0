using System;
using MileRex.Model.Shared.UIInteraction.Base;

namespace MileRex.Model.Shared.UIInteraction.Interfaces;

/// <summary>
/// The progress of a run. The bar is split into parts ending at the given percents; each part
/// counts its own steps, and the value reported is scaled to the bar's maximum.
/// </summary>
public interface IProgressInteraction
{
    /// <summary>
    /// Asked when the user requests a cancel. Set by the interaction that owns this progress.
    /// </summary>
    IUserQuestionsHandler UserQuestionsHandler { get; set; }

    /// <summary>
    /// The percents at which the parts end, ascending, the last one 100.
    /// </summary>
    int[] Parts { get; set; }

    /// <summary>
    /// Steps done in the current part.
    /// </summary>
    int CurValue { get; }

    bool IsCancelled { get; }

    /// <summary>
    /// The current action; setting it calls ExecutionActionOnPropertyChange.
    /// </summary>
    ExecActionMessage ExecutionActionMessage { get; set; }

    Action ExecutionActionOnPropertyChange { get; set; }

    void SetText(string text);

    void NextPart();

    /// <summary>
    /// Starts the current part over with the given number of steps.
    /// </summary>
    void SetPartDetails(int maximum);

    void Next(int step = 1);

    void ReportProgressMax();

    /// <summary>
    /// Asks the user whether to cancel; a Yes cancels the run.
    /// </summary>
    void RequestCancel(string message, IntPtr ownerHwnd);
}
