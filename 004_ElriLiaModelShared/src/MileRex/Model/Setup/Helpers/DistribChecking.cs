using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using MileRex.Lst;
using MileRex.Model.Shared.Localization;
using MileRex.Model.Shared.Setup.SetupFilters;
using ElriLia.Model.Shared.Setup;

namespace MileRex.Model.Setup.Helpers
{
    /// <summary>
    /// Checks the distribution of the run: every listed file is there with its listed content.
    /// </summary>
    public static class DistribChecking
    {
        /// <summary>
        /// The listed files that are missing or changed; localOnly checks only the local setup directory's
        /// own files (the update packages are left out).
        /// </summary>
        public static List<string> DistribIsCorrect(bool localOnly)
        {
            var directory = Controller.Run.SetupDirectory;
            var lst = new InstallableLstFile();
            if (!lst.LoadLst(InstallableLstFile.LstBagFileName, directory))
                return new List<string> { InstallableLstFile.LstBagFileName };
            return lst.ItemsDict.Values
                .Where(m => !localOnly || SetupFilters.BaseNameFilter.IfFit(m.FileNameOnly))
                .Where(m => !File.Exists(m.PathIn(directory)) || !string.Equals(InstallableLstFile.FileHash(m.PathIn(directory)), m.Hash, System.StringComparison.OrdinalIgnoreCase))
                .Select(m => m.FullName).ToList();
        }
    }

    /// <summary>
    /// The files of a distribution list that have the same content.
    /// </summary>
    public class HashCheckerProcesser
    {
        public HashCheckerProcesser(InstallableLst lst, Progress progress)
        {
            Progress = progress;
            Repeated = (lst?.LstList ?? new List<LstItem>()).Where(m => !string.IsNullOrEmpty(m.Hash)).GroupBy(m => m.Hash.ToUpperInvariant())
                .Where(g => g.Count() > 1).Select(g => g.Select(m => m.FullName).ToList()).ToList();
        }

        public Progress Progress { get; }

        public List<List<string>> Repeated { get; }
    }

    public class CheckingRepeatedHashs
    {
        /// <summary>
        /// Fills the bag, then hands the run's installed files whose content is no longer the listed
        /// one to onConflict.
        /// </summary>
        public void CheckWithCallback(Action initBag, Action<List<string>> onConflict)
        {
            initBag();
            var errors = ElriLia.Model.Setup.Installing.Installer.Check(Controller.Run.InstallDirectory, new Progress(Controller.Run.UIInteraction))
                .OfType<MileRex.CheckVersion.ErrorResults.FileChangedError>().Select(m => m.FileName).ToList();
            if (errors.Any())
                onConflict(errors);
        }

        /// <summary>
        /// Files listed twice with the same content are installed each; the user is told which they are.
        /// </summary>
        public static void ResolveErrorAfterCheckStatic(HashCheckerProcesser processer)
        {
            foreach (var files in processer.Repeated)
                processer.Progress.Warning(Msg.SameContentFiles(string.Join(", ", files)));
        }
    }
}
