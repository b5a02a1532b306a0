/*
 * Installed programs are found in two steps that share ListProgramInfo. A LoadLight variant scans
 * the program directory and refills the list, filtered by explicit ids, the stored program id or
 * the support channel. Load, LoadAsync or LoadUpdatesAsync then attach update lists only to
 * entries already in the list, so they must run after a scan. The async variants run the same work
 * on the thread pool.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using ElriLia.Model.Shared.ProgramInfo.FileItems;
using MileRex.Model.Shared.Ini;
using MileRex.Model.Shared.VersionsStuff;

namespace ElriLia.Model.Shared.ProgramInfo;

/// <summary>
/// The installed programs: each subfolder of the standard program directory whose Setup.ini holds
/// an install record, optionally only those of given ids; their update lists are the update files
/// ("{RenewMask}*.rn?") in their renew files or setup directory that lead past the installed version.
/// </summary>
public partial class ProgramInfoLight
{
    /// <summary>
    /// Used only by LoadLightAtClIniByProgramId; null or empty means no filter.
    /// </summary>
    private string _programIdFilter;
    /// <summary>
    /// Used only by LoadSupportChannelAsync; null or empty means every program.
    /// </summary>
    private string _supportChannel;

    public List<ProgramInfoItem> ListProgramInfo { get; } = new List<ProgramInfoItem>();

    /// <summary>
    /// These read the first loaded program, which is the first matching folder in case-insensitive
    /// name order, and are null when nothing was loaded.
    /// </summary>
    public string ProgramId => ListProgramInfo.FirstOrDefault()?.ProgramId;
    public string ProgramName => ListProgramInfo.FirstOrDefault()?.ProgramName;
    public string Version => ListProgramInfo.FirstOrDefault()?.Version;
    public string ProgramPath => ListProgramInfo.FirstOrDefault()?.ProgramPath;
    public string IndexMask => ListProgramInfo.FirstOrDefault()?.IndexMask;

    public void SetProgramIdFilter(string programId) => _programIdFilter = programId;

    public void SetSupportChannel(string supportChannel) => _supportChannel = supportChannel;

    public void LoadLight() => LoadLight(null);

    public Task LoadLightAsync(string[] programIds) => Task.Run(() => LoadLight(programIds));

    public void LoadLightAtClIniByProgramId() => LoadLight(string.IsNullOrEmpty(_programIdFilter) ? null : new[] { _programIdFilter });

    public Task LoadLightAtClIniByProgramIdAsync() => Task.Run(LoadLightAtClIniByProgramId);

    /// <summary>
    /// The program of the support channel (its id); every program when no channel is set or its
    /// program is not installed.
    /// </summary>
    public Task LoadSupportChannelAsync() => Task.Run(() =>
    {
        LoadLight(string.IsNullOrEmpty(_supportChannel) ? null : new[] { _supportChannel });
        // The second, unfiltered scan also runs when no channel was set and nothing is installed,
        // repeating the same search.
        if (ListProgramInfo.Count == 0)
            LoadLight(null);
    });

    /// <summary>
    /// The update lists of the programs loaded.
    /// </summary>
    public void Load()
    {
        // Each entry's update list is replaced, not merged.
        foreach (var item in ListProgramInfo)
            item.UpdatesList = LoadUpdates(item);
    }

    public Task LoadAsync() => Task.Run(Load);

    public Task LoadUpdatesAsync(string[] programIds) => Task.Run(() =>
    {
        // A null programIds means every loaded program; ids match ignoring case.
        foreach (var item in ListProgramInfo.Where(m => programIds == null || programIds.Contains(m.ProgramId, StringComparer.OrdinalIgnoreCase)))
            item.UpdatesList = LoadUpdates(item);
    });

    private void LoadLight(string[] programIds)
    {
        // The list is cleared before the directory check, so a missing root leaves it empty.
        ListProgramInfo.Clear();
        var root = PathManager.Current.ProgramsDirectory;
        if (!Directory.Exists(root))
            return;
        // Sorting fixes the order and so decides which program the first-entry properties report.
        foreach (var dir in Directory.GetDirectories(root).OrderBy(m => m, StringComparer.OrdinalIgnoreCase))
        {
            var ini = new SetupIni(null, dir);
            if (!ini.IsInstalled || (programIds != null && !programIds.Contains(ini.ProgramId, StringComparer.OrdinalIgnoreCase)))
                continue;
            // A missing or unparsable language leaves the code at 0.
            byte.TryParse(ini.Language, NumberStyles.Integer, CultureInfo.InvariantCulture, out var language);
            ListProgramInfo.Add(new ProgramInfoItem
            {
                ProgramId = ini.ProgramId,
                ProgramName = ini.ProgramName,
                Version = ini.LastVersion,
                ProgramPath = dir,
                IndexMask = ini.RenewMask,
                ProgramMask = new ProgramMask(ini.RenewMask, language),
                MaintenanceEndDate = ini.MaintenanceEndDate,
                LastDateEdition = ini.LastDateEdition,
            });
        }
    }

    private static UpdateItemsList LoadUpdates(ProgramInfoItem item)
    {
        var ini = new SetupIni(null, item.ProgramPath);
        // The setup directory is used only when the renew files folder is null; an empty folder
        // name gives an empty list below.
        var dir = ini.LastRenewFilesDirectory ?? ini.SetupDirectory;
        var installed = new RenewFileVersion(item.Version);
        if (string.IsNullOrEmpty(dir) || !Directory.Exists(dir))
            return new UpdateItemsList();
        // A null renew mask makes the pattern "*.rn?", matching every update file. With installed
        // version 2.0, a package leading to 2.1 is kept and one leading to 2.0 is dropped, as is
        // any package of weight 0.
        return new UpdateItemsList(Directory.GetFiles(dir, (ini.RenewMask ?? string.Empty) + "*.rn?")
            .Select(m => new UpdateItem(Path.GetFileName(m), false, m) { Property = ini.ProgrammInstallFile, Guid = Path.GetFileName(m) })
            .Where(m => m.Weight > 0 && m.VersionTo.CompareTo(installed) > 0));
    }
}
