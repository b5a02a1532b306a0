using System;
using System.Collections.Generic;
using System.Linq;
using MileRex.Lst;
using MileRex.Model.Shared.InstallationData;
using ElriLia.Model.Setup.Installing;
using ElriLia.Model.Shared.Setup;

namespace MileRex.Model.Setup.UpdDb
{
    /// <summary>
    /// Finds the installed files of the run's program that differ from its list.
    /// </summary>
    public class InstallFilesUpdateChecker
    {
        public InstallFilesUpdateChecker(ref List<string> updateFilesList, Progress progress)
        {
            updateFilesList = Installer.Check(Controller.Run.InstallDirectory, progress).Select(m => m.FileName).Where(m => m != null).ToList();
            Count = updateFilesList.Count;
        }

        public int Count { get; }
    }

    public static class DB
    {
        public static Lazy<SetupProgrammInfoGetter> SetupProgrammInfoGetter { get; } = new Lazy<SetupProgrammInfoGetter>(() => new SetupProgrammInfoGetter());
    }

    public class SetupProgrammInfoGetter
    {
        /// <summary>
        /// The program info of a distribution repository; with buildLstBag its file list is written
        /// from the starter file when the repository has none.
        /// </summary>
        public SetupProgramInfo GetProgramInfo(string repositoryDirectory, InstallableLst starterFile, bool access, bool buildLstBag)
        {
            var lstPath = System.IO.Path.Combine(repositoryDirectory, InstallableLstFile.LstBagFileName);
            if (buildLstBag && starterFile?.LstList != null && !System.IO.File.Exists(lstPath))
            {
                var lst = new InstallableLstFile();
                starterFile.LstList.ForEach(m => lst.ItemsDict[m.FullName] = m);
                lst.Save(lstPath);
            }
            return SetupProgramInfo.Load(null, repositoryDirectory);
        }
    }
}
