using System.IO;
using System.Text;
using IniParser;
using IniParser.Model;

namespace MileRex.Model.Shared.Ini;

/// <summary>
/// InstCfg.ini of a distribution: the settings a station install takes over, among them whether
/// auto-renew is active (1) or off (0).
/// </summary>
public class InstCfgIni
{
    public const string DefaultFileName = "InstCfg.ini";
    private const string AutoRenewSection = "AutoRenew";
    private readonly IniData _data;

    public InstCfgIni(string directory)
    {
        FilePath = Path.Combine(directory ?? string.Empty, DefaultFileName);
        _data = File.Exists(FilePath) ? new FileIniDataParser().ReadFile(FilePath, Encoding.UTF8) : new IniData();
    }

    public string FilePath { get; }

    public int AutoRenewActive
    {
        get => int.TryParse(_data[AutoRenewSection]["Active"], out var value) ? value : 1;
        set => _data[AutoRenewSection]["Active"] = value.ToString();
    }

    public bool Exists() => File.Exists(FilePath);

    /// <summary>
    /// Saves the settings; with keepBackup the previous file stays beside it as .bak.
    /// </summary>
    public void Write(bool keepBackup)
    {
        if (keepBackup && Exists())
        {
            File.Copy(FilePath, FilePath + ".bak", true);
        }
        new FileIniDataParser().WriteFile(FilePath, _data, Encoding.UTF8);
    }
}
