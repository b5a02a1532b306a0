using System.Collections.Generic;
using System.IO;
using MileRex.Model.Shared.Enums;

namespace ElriLia.Model.Shared.Setup;

/// <summary>
/// The local folders of a program's distribution, beside the program folder:
/// {base}/Distrib (the distribution) and {base}/Distrib/Updates/Updates-{version} (the update
/// packages downloaded for the installed version).
/// </summary>
public partial class DirectoryMap
{
    public const string DefaultMainFileDistribDirectoryName = "Distrib";
    public const string UpdateDirectory = "Updates";
    private static readonly string ConstantPath = Path.DirectorySeparatorChar + "Setup";
    private readonly HashSet<string> _deletedFiles = new HashSet<string>(System.StringComparer.OrdinalIgnoreCase);

    /// <summary>The distribution the current run installs from.</summary>
    public static string ExistingSaveDistrPath => Controller.Run.SetupDirectory;

    public string CurrentProgramVersionName => _autoRenewIni.CurrentProgramVersionName;

    public string TargetSaveDistrMainDirectory => Path.Combine(_baseDistribDirectory, DefaultMainFileDistribDirectoryName);

    public string TargetSaveDistrUpdateDirectory15 => Path.Combine(TargetSaveDistrMainDirectory, UpdateDirectory, $"Updates-{CurrentProgramVersionName}");

    /// <summary>Where the packages of the installed version are applied from.</summary>
    public string ExistingTempApplyOriginPathUpdate => TargetSaveDistrUpdateDirectory15;

    private (OSRouteMode, RenewModeEnum) GetPathFiltersInit() => (_osRouteMode, _renewMode);

    /// <summary>
    /// Deletes an old version's file; a download skips it from then on.
    /// </summary>
    public void AddToDeleteAllExistingOldVersion(FileInfo file)
    {
        _deletedFiles.Add(file.Name);
        if (file.Exists)
            file.Delete();
    }

    public bool IsFileDeleted(string fileName) => _deletedFiles.Contains(Path.GetFileName(fileName));

    /// <summary>
    /// Removes a folder of the distribution with what it holds.
    /// </summary>
    public void Uninstall(string directory)
    {
        if (Directory.Exists(directory))
            Directory.Delete(directory, true);
    }
}
