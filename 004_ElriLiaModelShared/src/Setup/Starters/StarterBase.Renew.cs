using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using MileRex.Lst;
using MileRex.Model.Setup.Setup;
using MileRex.Model.Shared.Exceptions;
using MileRex.Model.Shared.Helpers;
using MileRex.Model.Shared.InstallationData;

namespace ElriLia.Model.Shared.Setup.Starters
{
    /// <summary>
    /// What an auto renewal with check takes from its starter: the running programs, backups, the
    /// program's file lists and the result.
    /// </summary>
    public abstract partial class StarterBase
    {
        /// <summary>The folder the setup program runs from.</summary>
        protected string StartupPath => AppContext.BaseDirectory;

        protected FirstPackageSettings FirstPackageSettings { get; } = new FirstPackageSettings();

        /// <summary>Whether the end of the task still tells that the check is complete; a renewal that ran has told its own.</summary>
        protected bool NeedShowFileReport { get; set; } = true;

        /// <summary>Set once an auto renewal has ended well.</summary>
        protected bool IsSuccessfulAutoRenew { get; set; }

        private string BackupRoot => Path.Combine(Path.GetDirectoryName(Path.GetFullPath(_programPath)), "Backup");

        /// <summary>
        /// Stops the renewal while a program runs from the folder: its files could not be replaced.
        /// </summary>
        protected void CheckRenewAppProcess(string directory)
        {
            var folder = Path.GetFullPath(directory) + Path.DirectorySeparatorChar;
            foreach (var process in Process.GetProcesses())
            {
                string file;
                try
                {
                    file = process.MainModule?.FileName;
                }
                catch (Exception e) when (e is InvalidOperationException || e is System.ComponentModel.Win32Exception || e is NotSupportedException)
                {
                    continue;
                }
                if (file != null && file.StartsWith(folder, StringComparison.OrdinalIgnoreCase))
                    throw new ProgramCloseException(file);
            }
        }

        /// <summary>
        /// When asked, copies the folder to Backup\name-time beside the program folder.
        /// </summary>
        protected void BackupFiles(string name, string directory, bool backupFiles)
        {
            if (!backupFiles)
                return;
            var target = Path.Combine(BackupRoot, $"{name}-{DateTime.Now:yyyyMMddHHmmss}");
            foreach (var file in Directory.GetFiles(directory, "*", SearchOption.AllDirectories))
            {
                IOHelperShared.CopyFile(file, Path.Combine(target, Path.GetRelativePath(directory, file)), true);
            }
        }

        /// <summary>
        /// Of the program's backups only the newest stays.
        /// </summary>
        protected void RemoveOldBackups()
        {
            if (!Directory.Exists(BackupRoot))
                return;
            foreach (var old in Directory.GetDirectories(BackupRoot, Path.GetFileName(Path.GetFullPath(_programPath).TrimEnd(Path.DirectorySeparatorChar)) + "-*")
                         .OrderByDescending(m => m, StringComparer.Ordinal).Skip(1))
                Directory.Delete(old, true);
        }

        /// <summary>The program's file lists besides its own (Setup.lst).</summary>
        protected IEnumerable<string> GetAddLstNames() =>
            Directory.GetFiles(_programPath, "*.lst").Select(Path.GetFileName)
                .Where(m => !string.Equals(m, InstallableLstFile.LstBagFileName, StringComparison.OrdinalIgnoreCase)).ToList();

        #region Distribution build

        /// <summary>The hashes the program's files had before the renewal, by file.</summary>
        public Dictionary<string, string> OldInstHashDic { get; set; }

        /// <summary>Whether the build leaves out its notice that the distribution is being built.</summary>
        protected bool IsOmitWarnAboutBackingSetupFile { get; private set; }

        public void OmitWarnAboutBackingSetupFile() => IsOmitWarnAboutBackingSetupFile = true;

        /// <summary>The distribution takes the program folder's files, not those of a packages list.</summary>
        public void SkipCreatingPackagesInfoLst() => UsePackagesInfoLst = false;

        /// <summary>
        /// The files a new version brings: those of its list whose content differs from the installed ones.
        /// </summary>
        public void CreateSelectedFilesDict(SetupProgramInfo newSetupProgramInfo)
        {
            var lst = InstallableLst.Load(newSetupProgramInfo.SetupDirectory);
            installFiles = (lst?.LstList ?? new List<LstItem>())
                .Where(m => OldInstHashDic == null || !OldInstHashDic.TryGetValue(m.FullName, out var hash) || hash != m.Hash).ToList();
        }

        #endregion
    }
}
