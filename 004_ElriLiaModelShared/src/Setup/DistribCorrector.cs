using System.IO;
using MileRex.Lst;
using MileRex.Model.Shared.Helpers;
using MileRex.Model.Shared.Ini.AutoRenew;

namespace ElriLia.Model.Shared.Setup;

/// <summary>
/// Brings a saved distribution up to the files of an update folder.
/// </summary>
public class DistribCorrector
{
    private readonly IAutoRenewIni _autoRenewIni;
    private readonly string _saveDistrPath;

    public DistribCorrector(IAutoRenewIni autoRenewIni, string saveDistrPath)
    {
        _autoRenewIni = autoRenewIni;
        _saveDistrPath = saveDistrPath;
    }

    /// <summary>
    /// Copies the files of sourceDirectory that the saved distribution lacks or holds otherwise, and
    /// records the version of the settings as the distribution's.
    /// </summary>
    public void Correct(string sourceDirectory)
    {
        foreach (var file in Directory.GetFiles(sourceDirectory, "*", SearchOption.AllDirectories))
        {
            var target = Path.Combine(_saveDistrPath, Path.GetRelativePath(sourceDirectory, file));
            if (File.Exists(target) && InstallableLstFile.FileHash(target) == InstallableLstFile.FileHash(file))
                continue;
            IOHelperShared.CopyFile(file, target, true);
        }
        var setupIni = new MileRex.Model.Shared.Ini.SetupIni(null, _saveDistrPath);
        if (setupIni.Exists && !string.IsNullOrEmpty(_autoRenewIni.CurrentProgramVersionName))
        {
            setupIni.ProgramVersion = _autoRenewIni.CurrentProgramVersionName;
            setupIni.Save();
        }
    }
}
