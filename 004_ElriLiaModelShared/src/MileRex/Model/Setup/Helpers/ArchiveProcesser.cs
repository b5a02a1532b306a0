/*
 * Packs the installed program's listed files into a zip whose path is the distribution folder's
 * path plus ".zip". Call InstantiateCompressManager first, since it picks the files and the timer.
 * AddToCompressManager can then set the zip comment, and ArchiveAll writes the archive. Without
 * that first call the item list stays empty and the timer stays null, so ArchiveAll writes a zip
 * with no entries and marks no phase.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using MileRex.Lst;
using MileRex.Model.Setup.CMT;
using MileRex.Model.Shared.LogJournals;
using MileRex.Model.Shared.UIInteraction;

namespace MileRex.Model.Setup.Helpers
{
    /// <summary>
    /// Packs the installed program's listed files into a packed distribution (a zip) beside the
    /// distribution folder.
    /// </summary>
    public class ArchiveProcesser
    {
        private readonly string _sourceDirectory;
        private readonly string _packedFile;
        private List<LstItem> _items = new List<LstItem>();
        private TimerController _timerController;
        private string _title;

        public ArchiveProcesser(string sourceDirectory, string distribDirectory)
        {
            _sourceDirectory = sourceDirectory;
            // The trailing separator is trimmed so that "C:\Dist\" becomes "C:\Dist.zip" rather
            // than "C:\Dist\.zip".
            _packedFile = Path.GetFullPath(distribDirectory).TrimEnd(Path.DirectorySeparatorChar) + ".zip";
        }

        /// <summary>
        /// Takes the listed files of the program; those whose content is no longer the listed one are
        /// handed to onConflict first.
        /// </summary>
        public void InstantiateCompressManager(TimerController timerController, Action<List<string>> onConflict)
        {
            _timerController = timerController;
            var lst = new InstallableLstFile();
            lst.LoadLst(InstallableLstFile.LstBagFileName, _sourceDirectory);
            // Only listed files that exist on disk are packed; missing ones are dropped without
            // notice.
            _items = lst.ItemsDict.Values.Where(m => File.Exists(m.PathIn(_sourceDirectory))).ToList();
            // The hex compare ignores case because FileHash yields uppercase while the list may
            // hold lowercase.
            var changed = _items.Where(m => !string.Equals(InstallableLstFile.FileHash(m.PathIn(_sourceDirectory)), m.Hash, StringComparison.OrdinalIgnoreCase))
                .Select(m => m.FullName).ToList();
            // Changed files are only reported; they stay in the list and are still packed.
            if (changed.Any())
                onConflict(changed);
        }

        /// <summary>The archive's title, kept as its comment; none for null.</summary>
        public void AddToCompressManager(string title) => _title = title;

        public void ArchiveAll(Action<UIInteractionCmd, MessageEventArgs> uiAction, LogJournalItem journal)
        {
            try
            {
                // ZipArchiveMode.Create cannot open a file that already exists, so the old zip is
                // removed first.
                if (File.Exists(_packedFile))
                    File.Delete(_packedFile);
                using (var zip = ZipFile.Open(_packedFile, ZipArchiveMode.Create))
                {
                    foreach (var item in _items)
                        zip.CreateEntryFromFile(item.PathIn(_sourceDirectory), item.FullName);
                    if (_title != null)
                        zip.Comment = _title;
                }
                journal.Write($"{_items.Count} file(s) packed into {_packedFile}");
                // The phase is marked only after the zip has been closed without an IOException.
                _timerController?.InitChangeTimerController(true);
            }
            catch (IOException e)
            {
                uiAction(UIInteractionCmd.ReportError, new MessageEventArgs(e.Message) { MessageType = MessageType.Error });
            }
        }
    }
}
