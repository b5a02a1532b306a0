using System;
using System.IO;

namespace MileRex.Model.Shared.Helpers;

/// <summary>
/// File and folder helpers shared by the setup wizard and the tools library.
/// </summary>
public static class IOHelperShared
{
    /// <summary>
    /// True for a UNC path (\\server\share or //server/share) and for a path on a network drive.
    /// </summary>
    public static bool IsNetworkPath(string path)
    {
        if (string.IsNullOrEmpty(path))
        {
            return false;
        }

        if (path.StartsWith(@"\\") || path.StartsWith("//"))
        {
            return true;
        }

        try
        {
            var root = Path.GetPathRoot(Path.GetFullPath(path));
            return !string.IsNullOrEmpty(root) && new DriveInfo(root).DriveType == DriveType.Network;
        }
        catch
        {
            return false;
        }
    }

    public static string GetCurrentDirectory() => Directory.GetCurrentDirectory();

    /// <summary>
    /// The setup's own folder under the user's temp folder; it is created when missing.
    /// </summary>
    public static string GetSetupTempDirectory()
    {
        return Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "MileRexSetup")).FullName;
    }

    /// <summary>
    /// Copies a file and creates the target folder when it is missing.
    /// </summary>
    public static void CopyFile(string src, string dst, bool overwrite)
    {
        var dir = Path.GetDirectoryName(Path.GetFullPath(dst));
        if (!string.IsNullOrEmpty(dir))
        {
            Directory.CreateDirectory(dir);
        }
        File.Copy(src, dst, overwrite);
    }

    /// <summary>
    /// Downloads\RalvenorInst in the user's profile: the default folder for unpacked and built
    /// distributions.
    /// </summary>
    public static string GetDownloadsRalvenorInstFolder()
    {
        return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), "Downloads", "RalvenorInst");
    }
}
