/*
 * Applies the newest update batch from the files catalog through the setup controller, then runs
 * self-renew unless the renew option forbids it. The apply step logs the request and wraps it in
 * start and finish notifications. Start reads the renew option that Init takes from
 * ProgramParameters, alongside the program path and the linked-app setting. Helpers work out which
 * linked applications to close, taking names from a fixed per-id table or from the configured
 * string, and adjust executable names for Linux.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using MileRex.Core.Routine;
using MileRex.Model.Shared;
using MileRex.Model.Shared.Ini;
using MileRex.Model.Shared.MessageBox;
using MileRex.Model.Shared.VersionsStuff;
using ElriLia.Model.Shared.Enums;
using ElriLia.Model.Shared.ProgramInfo.FileItems;
using ElriLia.Model.Shared.Requests;
using ElriLia.Model.Shared.Setup.FilesBags;
using System.Diagnostics;
using System.Runtime.Versioning;

namespace ElriLia.Model.Shared.Setup.Starters;

public abstract partial class AutoRenewStarterBase : RemotableStarterBase<AutoRenewFilesBag, UpdateItem, UpdateItemsList>
{
    private static readonly NLog.Logger logger = NLog.LogManager.GetCurrentClassLogger();
    private string _programId;
    private RenewOptionsEnum _renewOptions;
    private bool _debugEmulation;
    private string _programPath;
    private bool _closeLinkedApplications;
    private int _renewWaitTimeout;
    private string _closeLinkedAppsString;
    private List<RenewFileVersionPair> _renewFilesBatchesList;

    /// <summary>
    /// Fixed file names per program id. With the !ALL_OTHERS form of the setting, every name listed
    /// here is closed, across all ids and not only those of the current program.
    /// </summary>
    private Dictionary<string, string[]> _closeLinkedApps = new()
    {
        ["RALVENOR"] = new[] { "RALVENOR.exe", "RALVENOR.dll" },
        ["QDAO"] = new[] { "QDAO.exe", "QDAO.dll" },
        ["BAIKAL"] = new[] { "BAIKAL.exe", "BAIKAL.dll" },
        ["QBAIKAL"] = new[] { "QBAIKAL.exe", "QBAIKAL.dll" },
        ["BAIKAL9"] = new[] { "BAIKAL9.exe", "BAIKAL9.dll", "QBAIKAL9.exe" },
    };

    /// <summary>
    /// Ids whose linked apps have already been handled; CloseLinkedApps checks and fills this set,
    /// so each id is processed once per instance.
    /// </summary>
    private HashSet<string> _processedCloseLinkedApps = new();

    protected abstract IEnumerable<string> GetExeFilesFromLst(string programPath, string lstFileName);

    /// <summary>
    /// Loads the setup ini for the current id on each read and returns its last recorded version.
    /// </summary>
    protected override string ProgramLastVersion
    {
        get
        {
            var setupIni = SetupIni.Load(ProgramId);
            return setupIni.LastVersion;
        }
    }

    /// <summary>
    /// Copies settings from ProgramParameters into fields. The program path comes from the install
    /// section of the setup ini, and in debug builds the assert expects that section to be present.
    /// </summary>
    private void Init(RenewOptionsEnum renewOptions)
    {
        _programId = ProgramParameters.ProgramId;
        string programId = _programId;
        var setupIni = SetupIni.Load(programId);
        _renewOptions = renewOptions;
        _debugEmulation = ProgramParameters.DebugEmulation;
        Debug.Assert(setupIni.InstallIni != null, "setupIni.InstallIni != null");
        _programPath = setupIni.InstallIni.GetProgramPath();
        _renewWaitTimeout = ProgramParameters.RenewWaitTimeout;
        _closeLinkedAppsString = ProgramParameters.CloseLinkedApps;
    }
    public List<RenewFileVersionPair> RenewFilesBatchesList
    {
        get
        {
            return _renewFilesBatchesList;
        }

        internal set
        {
            _renewFilesBatchesList = value;
        }
    }

    /// <summary>
    /// Unless the option is OnlyCheck, applies the last update batch, when there is one; unless it
    /// is OnlyRenew, self-renew follows. Any other option runs both steps. Every path returns 0.
    /// </summary>
    public override async Task<int> Start()
    {
        string program = ProgramId;
        var autoRenewIni = SetupIni.Load(program);
        var result = 0;
        // OnlyCheck skips applying, and an empty batch list leaves nothing to apply; in either
        // case only the self-renew step below can still run.
        if (_renewOptions != RenewOptionsEnum.OnlyCheck && FilesCatalog.Catalog.UpdateBatchesList.Length > 0)
        {
            bool isWindowsOs = OsCompatibility.IsWindows;
            var renewOsSettingsAll = _autoRenewIni.RenewOperation.GetRenewOsSettingsAll();
            await Setup.Controller.ApplyOsSettings(renewOsSettingsAll);
            var actionInteraction = CreateUIInteraction();
            // The final entry is the batch that gets applied.
            UpdateItemOrdering.UpdateItemList? updateBatch = FilesCatalog.Catalog.UpdateBatchesList.Last();
            // Missing files or commands become empty arrays and a missing version becomes an empty
            // string, so the request carries no null in these three members.
            var requestRenew = new RequestRenew
            {
                SourceDirectory = _directoryMap.ProgramSubDirectory,
                RenewFiles = updateBatch.RenewFiles ?? new List<RenewFile>(0).ToArray(),
                RenewCommands = updateBatch.RenewCommands ?? new List<RenewCommand>(0).ToArray(),
                MileRexVersion = updateBatch.FileVersion ?? string.Empty,
            };
            var messageBoxConfirm = new MessageBoxConfirm(null);
            messageBoxConfirm.DeletedStillPresentFileNames = requestRenew.DeleteAfterRenewFileNames;
            // The request's items go to the event log before anything is applied, so the journal
            // holds them even when applying throws.
            var logJournalItem = new MileRex.Model.Shared.LogJournals.LogJournalItem
            {
                RequestName = nameof(RequestRenew),
                Request = requestRenew.Items,
            };
            ProgramParameters.SaveEventLog(logJournalItem);
            // The OS flag read above chooses between the Windows and Linux renew-operation
            // sections of the ini.
            var renewOperation = isWindowsOs ? _autoRenewIni.RenewOperation.WindowsRenewOperation : _autoRenewIni.RenewOperation.LinuxRenewOperation;
            // The start notification, the renewal and the finish step run in this order and each
            // one is awaited, so the finish step receives the confirm object only after the
            // renewal has completed.
            await Setup.Controller.NotifyStarted(renewOperation, actionInteraction, transferFilesPath: _autoRenewIni.SaveDirectories.SaveListFullPathLocked, null).ConfigureAwait(false);
            await Setup.Controller.ApplyRenewal(requestRenew, actionInteraction);
            await Setup.Controller.NotifyFinished(actionInteraction, messageBoxConfirm).ConfigureAwait(false);
            // A fixed three-second pause follows each applied batch, before self-renew can start.
            await Task.Delay(TimeSpan.FromSeconds(3));
        }

        if (_renewOptions != RenewOptionsEnum.OnlyRenew)
        {
            await RunSelfRenew();
            return result;
        }

        return result;
    }

    /// <summary>
    /// Narrows the catalog to batches whose FileVersion equals the chosen one and hands the catalog
    /// to the interaction. It then starts the download on the thread pool without awaiting it, so
    /// the method returns at once and download errors do not surface here. A null interaction does
    /// nothing.
    /// </summary>
    private void DownloadAndRenew(MileRex.Model.Shared.UIInteraction.UIInteractionClass actionInteraction, UpdateItemOrdering.UpdateItemList updateBatch)
    {
        if (actionInteraction != null)
        {
            var chosenUpdateBatchesList = FilesCatalog.Catalog.UpdateBatchesList.Where(fl => fl.FileVersion == updateBatch.FileVersion).ToArray();
            FilesCatalog.Catalog.UpdateBatchesList = chosenUpdateBatchesList;
            actionInteraction.RequestItems = FilesCatalog.Catalog;
            _ = Task.Run(async () =>
            {
                _ = await Setup.Controller.ApplyDownload(actionInteraction);
            });
        }
    }

    /// <summary>
    /// Without the "!ALL_OTHERS" prefix, the format is "ID:app1:app2;ID2:app3". For example,
    /// "RALVENOR:X.exe:Y.exe;QDAO:Z.exe" with id RALVENOR yields X.exe and Y.exe. The id is marked before any
    /// work, so repeat calls return early.
    /// </summary>
    private void CloseLinkedApps(string programId)
    {
        if (_processedCloseLinkedApps.Contains(programId))
        {
            return;
        }

        _processedCloseLinkedApps.Add(programId);
        // The !ALL_OTHERS prefix ignores the rest of the string and closes every name from the
        // fixed table.
        if (_closeLinkedAppsString.StartsWith("!ALL_OTHERS"))
        {
            CloseLinkedApps(programId, _closeLinkedApps.SelectMany(lk => lk.Value));
            return;
        }

        // Entries equal to AUTO are dropped. Each entry whose first field is the id adds its
        // remaining fields, and several matching entries add up; an entry holding only the id adds
        // nothing.
        var lstLinkedApplications = _closeLinkedAppsString.Split(';').Where(x => x != "AUTO");
        var lstAdditonalCloseableApplications = new List<string>();
        foreach (var linkedApp in lstLinkedApplications)
        {
            var linkedAppSplit = linkedApp.Split(':');
            if (linkedAppSplit.First() == programId)
            {
                lstAdditonalCloseableApplications.AddRange(linkedAppSplit.Skip(1));
            }
        }

        CloseLinkedApps(programId, lstAdditonalCloseableApplications);
    }

    /// <summary>
    /// Builds the renew-files folder under the program path, its cfg subfolder and a sibling .lst
    /// file of the same name. It asks the derived class for the executables listed there, then
    /// passes each one's full path under the renew-files folder to KillProcessesByPath.
    /// </summary>
    private void CloseProgram(SetupIni setupIni, string programPath)
    {
        string objFilesPathFull = new BufferedPath(programPath).SetSubroutes(setupIni.LastRenewFilesDirectory).ExpandedRoute;
        string cfgFilesFullPath = new BufferedPath(objFilesPathFull).SetSubroutes("cfg").ExpandedRoute;
        string listFile = new BufferedPath(programPath).SetSubroutes(setupIni.LastRenewFilesDirectory + ".lst").ExpandedRoute;
        var lstExeFiles = GetExeFilesFromLst(cfgFilesFullPath, listFile);
        foreach (var exeFile in lstExeFiles)
        {
            string exeFileFullPath = new BufferedPath(objFilesPathFull).SetSubroutes(exeFile).ExpandedRoute;
            bool findKillProc = KillProcessesByPath(exeFileFullPath);
        }
    }

    private bool KillProcessesByPath(string fullExePath)
    {
        return false;
    }

    /// <summary>
    /// Drops the first space-separated token from the process command line: for "app.exe -a -b" the
    /// result is " -a -b", leading space included. A line without spaces is returned whole.
    /// </summary>
    private string GetCmdLine()
    {
        var commandLine = Environment.CommandLine;
        var lstCmdSplitted = commandLine.Split(" ");
        if (lstCmdSplitted.Length > 1)
        {
            commandLine = commandLine.Substring(lstCmdSplitted[0].Length);
        }

        return commandLine;
    }

    /// <summary>
    /// Returns the FileName of the first flagged row whose ExeName equals the given name, or an
    /// empty string when no row matches.
    /// </summary>
    private string FindExecutable(string dllFileName)
    {
        var list = ProgramPresentItemsList.GetAll();
        var row = list.RowList.FirstOrDefault(rl => rl.IsFlag && rl.ExeName == dllFileName);
        if (row != null)
        {
            return row.FileName;
        }

        return string.Empty;
    }

    /// <summary>
    /// For QBAIKAL and QDAO, "Q" is prepended, so under QDAO "RALVENOR.dll" becomes "QDAO.dll". For
    /// QBAIKAL9, "D" is prepended unless the name starts with q in any case. Other ids pass through
    /// unchanged.
    /// </summary>
    private string CorrectExecutableForLinux(string dllFileName)
    {
        string resultFileName = dllFileName;
        string programId = ProgramId;
        object program = programId;
        switch (program)
        {
            case "QBAIKAL9":
                // The name is lowercased before the test, so QBAIKAL9.exe and qtool.dll stay as
                // they are, while BAIKAL9.dll becomes DBAIKAL9.dll.
                if (!resultFileName.ToLower().StartsWith("q"))
                {
                    resultFileName = "D" + resultFileName;
                }

                break;

            case "QBAIKAL":
                resultFileName = "Q" + resultFileName;
                break;

            case "QDAO":
                resultFileName = "Q" + resultFileName;
                break;

            default:
                break;
        }

        return resultFileName;
    }
}
