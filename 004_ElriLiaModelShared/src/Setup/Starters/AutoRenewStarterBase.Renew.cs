using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using ElriLia.Model.Shared.Enums;

namespace ElriLia.Model.Shared.Setup.Starters;

public abstract partial class AutoRenewStarterBase
{
    /// <summary>
    /// A renewal of the current run's program with the run's options; it reads which update
    /// packages of the distribution lead from the installed version to the latest one.
    /// </summary>
    protected AutoRenewStarterBase()
    {
        Init(Controller.Run.RenewOptions);
        FilesCatalog.Catalog = FilesCatalog.Read(_filesBag, ProgramLastVersion);
    }

    protected RenewOptionsEnum RenewOptions => _renewOptions;

    /// <summary>
    /// The renew tools renew their own data: the distribution's versions list is fetched again.
    /// </summary>
    protected Task RunSelfRenew() => Task.Run(() => _versionsIniDiscovery.Discover());

    /// <summary>
    /// Closes the running programs with one of the file names and waits for each to end, killing
    /// one that does not end in the renew wait time.
    /// </summary>
    private void CloseLinkedApps(string programId, IEnumerable<string> fileNames)
    {
        var names = new HashSet<string>(fileNames.Select(Path.GetFileNameWithoutExtension), StringComparer.OrdinalIgnoreCase);
        foreach (var process in Process.GetProcesses().Where(m => names.Contains(m.ProcessName)))
        {
            logger.Info($"{programId}: closing {process.ProcessName}");
            process.CloseMainWindow();
            if (!process.WaitForExit(_renewWaitTimeout))
                process.Kill(true);
        }
    }
}
