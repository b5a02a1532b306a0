using System.Collections.Generic;
using System.Linq;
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
}
