using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using MileRex;
using MileRex.Model.Shared.Enums;
using MileRex.Model.Shared.Ini;
using MileRex.Model.Shared.Ini.AutoRenew;
using MileRex.Model.Shared.UIInteraction;
using MileRex.Model.Shared.VersionsStuff;
using ElriLia.Model.Setup.Installing;
using ElriLia.Model.Shared.ProgramInfo.FileItems;
using ElriLia.Model.Shared.Setup.FilesBags;

namespace ElriLia.Model.Shared.Setup;

/// <summary>
/// The renew settings of a program folder (its AutoRenew.ini) with the version the renewals start from.
/// </summary>
public class RenewIni
{
    private RenewIni(string programPath)
    {
        ProgramPath = programPath;
        Settings = AutoRenewIni.Build(programPath);
    }

    public string ProgramPath { get; }

    public AutoRenewIni Settings { get; }

    public static string FileName() => AutoRenewIniRegistry.DefaultFileName;

    public static RenewIni Load(string programPath, string fileName) => new RenewIni(programPath);

    /// <summary>The renewals start from the installed version.</summary>
    public void BuildCurrentProgramVersionName() => Settings.CurrentProgramVersionName = new SetupIni(null, ProgramPath).LastVersion;

    public DirectoryMap BuildDirectoryMap() => new DirectoryMap(new SetupIni(null, ProgramPath).ProgramId, Settings, Settings.CurrentProgramVersionName,
        new RenewIniList(), OSRouteMode.OSRouteModeOff, Path.GetDirectoryName(Path.GetFullPath(ProgramPath)));
}

/// <summary>
/// The update files of a program on its FTP distribution.
/// </summary>
public class RenewFilesInfo
{
    private readonly RenewIni _renewIni;
    private readonly UIInteractionClass _uiInteraction;

    public RenewFilesInfo(RenewIni renewIni, string programPath, UIInteractionClass uiInteraction)
    {
        _renewIni = renewIni;
        _uiInteraction = uiInteraction;
    }

    /// <summary>
    /// Downloads the update files that are not there yet; false when the server did not answer in time.
    /// </summary>
    public Task<bool> DownloadFiles(UIInteractionClass actionInteraction) => Task.Run(() =>
    {
        using var bag = new AutoRenewFilesBag(new SetupIni(null, _renewIni.ProgramPath).ProgramId, _renewIni.Settings.CurrentProgramVersionName, _renewIni.BuildDirectoryMap(),
            _renewIni.Settings, new RenewIniList(), _uiInteraction ?? actionInteraction, OSRouteMode.OSRouteModeOff);
        bag.ReadRemoteFilesList(out var isTimeout);
        if (isTimeout)
            return false;
        bag.DownloadRemoteFiles(actionInteraction);
        return true;
    });
}

/// <summary>
/// The downloaded update files of a program and the chain of them from its installed version.
/// </summary>
public class PatchDump
{
    public PatchDump(RenewIni renewIni, string programPath)
    {
        ProgramPath = programPath;
        var folder = renewIni.BuildDirectoryMap().TargetSaveDistrUpdateDirectory15;
        var files = Directory.Exists(folder) ? Directory.GetFiles(folder, "*.rn?") : new string[0];
        var list = new UpdateItemsList(files.Select(m => new UpdateItem(m, false, m)).Where(m => m.Weight != 0));
        var installed = renewIni.Settings.CurrentProgramVersionName;
        Chain = string.IsNullOrEmpty(installed) || list.All(m => m.VersionTo.CompareTo(new RenewFileVersion(installed)) <= 0)
            ? new List<UpdateItem>()
            : list.BuildUpdateBatch(renewIni.Settings.CurrentProgramVersionName)?.Packages.ToList() ?? new List<UpdateItem>();
    }

    public string ProgramPath { get; }

    /// <summary>The update files to apply, in order.</summary>
    public List<UpdateItem> Chain { get; }
}

/// <summary>
/// Applies the chain of update files of a patch dump to the program folder.
/// </summary>
public class CustomPatch
{
    private readonly PatchDump _dump;
    private readonly UIInteractionClass _uiInteraction;

    public CustomPatch(PatchDump dump, UIInteractionClass uiInteraction)
    {
        _dump = dump;
        _uiInteraction = uiInteraction;
    }

    /// <summary>
    /// Installs each update file in turn; the names of those that did not install are added to errors,
    /// and the first of them stops the patch.
    /// </summary>
    public void Patch(List<string> errors)
    {
        foreach (var item in _dump.Chain)
        {
            if (!Installer.ApplyPackage(item.FullPath, _dump.ProgramPath, new Progress(_uiInteraction)))
            {
                errors.Add(item.FileName);
                return;
            }
        }
    }
}
