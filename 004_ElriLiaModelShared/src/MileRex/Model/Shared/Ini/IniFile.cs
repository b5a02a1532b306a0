using System.IO;
using System.Text;
using IniParser;
using IniParser.Model;

namespace MileRex.Model.Shared.Ini;

/// <summary>
/// Reads and writes the setup's ini files (UTF-8); a missing file reads as an empty one.
/// </summary>
public static class IniFile
{
    public static IniData Read(string filePath) => File.Exists(filePath) ? new FileIniDataParser().ReadFile(filePath, Encoding.UTF8) : new IniData();

    /// <summary>
    /// With keepBackup the previous file stays beside it as .bak.
    /// </summary>
    public static void Write(string filePath, IniData data, bool keepBackup = false)
    {
        if (keepBackup && File.Exists(filePath))
        {
            File.Copy(filePath, filePath + ".bak", true);
        }
        new FileIniDataParser().WriteFile(filePath, data, Encoding.UTF8);
    }
}
