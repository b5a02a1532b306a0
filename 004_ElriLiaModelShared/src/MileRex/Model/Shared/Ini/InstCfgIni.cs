using System;
using System.IO;
using IniParser.Model;
using MileRex.Model.Shared.Enums;

namespace MileRex.Model.Shared.Ini;

/// <summary>
/// InstCfg.ini of a distribution: the settings a station install takes over, among them whether
/// auto-renew is active (1) or off (0). Its presence makes the distribution a station distribution;
/// [Station] gives the station name, the station's tool settings file, the shortcuts ("Menu",
/// "Desktop", comma separated) and the folder of the stations.
/// </summary>
public class InstCfgIni
{
    public const string DefaultFileName = "InstCfg.ini";

    /// <summary>Shortest time between two downloads of a distribution's versions list.</summary>
    public static TimeSpan LogJournalRefreshTimeSpan { get; } = TimeSpan.FromMinutes(5);
    private const string AutoRenewSection = "AutoRenew";
    private const string StationSection = "Station";
    private readonly IniData _data;

    public InstCfgIni(string directory)
    {
        FilePath = Path.Combine(directory ?? string.Empty, DefaultFileName);
        _data = IniFile.Read(FilePath);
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
    public void Write(bool keepBackup) => IniFile.Write(FilePath, _data, keepBackup);

    public string StationName => GetStation("Name");

    public string ToolSettingsFile => GetStation("ToolSettings") ?? "Station.ini";

    public string StationRoot => GetStation("Root");

    public MainFileShortcutLevel Shortcuts
    {
        get
        {
            var level = MainFileShortcutLevel.None;
            foreach (var name in (GetStation("Shortcuts") ?? string.Empty).Split(',', StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries))
            {
                if (Enum.TryParse<MainFileShortcutLevel>(name, true, out var flag))
                {
                    level |= flag;
                }
            }
            return level;
        }
    }

    private string GetStation(string key)
    {
        var value = _data.Sections.GetSectionData(StationSection)?.Keys[key];
        return string.IsNullOrEmpty(value) ? null : value;
    }
}
