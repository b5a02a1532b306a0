/*
 * Copies each listed file from the source folder to the same relative path under the target
 * folder, one file at a time. Before every file it reads the shared cancel flag of the progress
 * UI, and it stops there when the flag is set. A copy that throws IOException is reported through
 * the UI action, and the loop goes on. The journal line is written only when the loop reaches the
 * end.
 */
using System;
using System.Collections.Generic;
using System.IO;
using MileRex.Lst;
using MileRex.Model.Shared.Helpers;
using MileRex.Model.Shared.LogJournals;
using MileRex.Model.Shared.UIInteraction;

namespace MileRex.Model.Setup.AutoRenew.FileLoader
{
    /// <summary>
    /// Copies listed files between folders with progress; a cancel stops it.
    /// </summary>
    public class FileLoaderManager
    {
        private readonly Action<UIInteractionCmd, MessageEventArgs> _uiAction;
        private readonly LogJournalItem _journal;
        private readonly Progress _progress;

        public FileLoaderManager(Action<UIInteractionCmd, MessageEventArgs> uiAction, LogJournalItem journal, Progress progress)
        {
            _uiAction = uiAction;
            _journal = journal;
            _progress = progress;
        }

        public bool IsAborted { get; private set; }

        public void Copy(IReadOnlyList<LstItem> items, string sourceDirectory, string targetDirectory)
        {
            for (var i = 0; i < items.Count; i++)
            {
                // Checked before each file, so a cancel takes effect before the next copy starts.
                // An aborted run returns without a journal entry, and callers read IsAborted to
                // tell it apart.
                if (_progress.UI.ProgressInteraction.IsCancelled)
                {
                    IsAborted = true;
                    return;
                }
                var target = items[i].PathIn(targetDirectory);
                try
                {
                    IOHelperShared.CopyFile(items[i].PathIn(sourceDirectory), target, true);
                }
                catch (IOException e)
                {
                    _uiAction(UIInteractionCmd.ReportError, new MessageEventArgs(e.Message) { MessageType = MessageType.Error });
                }
                // The step advances even after a failed copy. With 3 items it goes 1/3, 2/3, 3/3.
                _progress.ChangeStep(i + 1, items.Count);
            }
            _journal.Write($"{items.Count} file(s) to {targetDirectory}");
        }
    }
}
