/*
 * Tracks a run's progress as a row of parts and as steps within the current part. Parts holds each
 * part's end as a cumulative percentage. Report scales the position to a value between 0 and
 * Maximum and hands it to the subclass's ApplyReportProgress. NextPart, SetPartDetails and Next
 * check the cancel flag first, so once a user confirms RequestCancel, the next of these calls
 * throws UserCancelledException.
 */
using System;
using MileRex.Model.Shared.UIInteraction.Interfaces;
using Ralvenor.Exceptions.MileRex.Model.Shared;

namespace MileRex.Model.Shared.UIInteraction.Base;

/// <summary>
/// Parts, steps and scaling shared by the worker-backed and the automatic progress; they differ
/// only in where the scaled value goes.
/// </summary>
public abstract class ProgressInteractionBase : IProgressInteraction
{
    private int[] _parts;
    private int _partIndex;
    private int _partMaximum = 100;
    private volatile bool _isCancelled;
    private ExecActionMessage _executionActionMessage = new ExecActionMessage(string.Empty, 0);

    protected ProgressInteractionBase(int maximum)
    {
        Maximum = maximum;
    }

    /// <summary>
    /// The value reported for a full bar.
    /// </summary>
    public int Maximum { get; }

    public IUserQuestionsHandler UserQuestionsHandler { get; set; }

    public int[] Parts
    {
        get => _parts;
        set
        {
            _parts = value;
            // An index of -1 means no part has started, so Report spans the whole 0–100 range
            // until the first NextPart moves to index 0.
            _partIndex = -1;
        }
    }

    public int CurValue { get; private set; }

    public bool IsCancelled => _isCancelled;

    public ExecActionMessage ExecutionActionMessage
    {
        get => _executionActionMessage;
        set
        {
            _executionActionMessage = value;
            ExecutionActionOnPropertyChange?.Invoke();
        }
    }

    public Action ExecutionActionOnPropertyChange { get; set; }

    public void SetText(string text)
    {
        // Stores the raw step value CurValue, not the scaled one.
        ExecutionActionMessage = new ExecActionMessage(text, CurValue);
    }

    public void NextPart()
    {
        ThrowIfCancelled();
        // Stays on the last part once it is reached, so extra NextPart calls restart that part
        // instead of running past the array.
        if (_parts != null && _partIndex < _parts.Length - 1)
        {
            _partIndex++;
        }

        CurValue = 0;
        Report();
    }

    public void SetPartDetails(int maximum)
    {
        ThrowIfCancelled();
        _partMaximum = maximum;
        CurValue = 0;
        Report();
    }

    public void Next(int step = 1)
    {
        ThrowIfCancelled();
        // Clamped at the part maximum, so oversized steps leave the bar at the part's end.
        CurValue = Math.Min(CurValue + step, _partMaximum);
        Report();
    }

    public void ReportProgressMax()
    {
        ApplyReportProgress(Maximum);
    }

    public void RequestCancel(string message, IntPtr ownerHwnd)
    {
        // Cancels only on a Yes answer. Nothing in this class clears the flag again.
        if (UserQuestionsHandler.AskUser(message, UserQuestionResult.Yes | UserQuestionResult.No, false, ownerHwnd) == UserQuestionResult.Yes)
        {
            _isCancelled = true;
        }
    }

    /// <summary>
    /// Passes on a value between 0 and Maximum.
    /// </summary>
    protected abstract void ApplyReportProgress(int value);

    private void Report()
    {
        var partStart = _parts == null || _partIndex <= 0 ? 0 : _parts[_partIndex - 1];
        var partEnd = _parts == null || _partIndex < 0 ? 100 : _parts[_partIndex];
        // With Parts {30, 100} at index 1, a part maximum of 10, CurValue 5 and Maximum 1000, the
        // percentage is 30 + 70*5/10 = 65, and 650 is reported. Integer division truncates the
        // result. A part maximum of 0 reports the part's start.
        var percent = partStart + (_partMaximum > 0 ? (partEnd - partStart) * CurValue / _partMaximum : 0);
        ApplyReportProgress(Maximum * percent / 100);
    }

    /// <summary>
    /// A cancelled run stops at its next progress step.
    /// </summary>
    private void ThrowIfCancelled()
    {
        if (_isCancelled)
        {
            throw new UserCancelledException("Выполнение прервано пользователем.");
        }
    }
}
