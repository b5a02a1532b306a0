using System.Diagnostics;
using System.IO;

namespace MileRex.Model.Shared.Helpers;

/// <summary>
/// Starts outside programs and documents.
/// </summary>
public static class CmdHelper
{
    /// <summary>
    /// Starts the file through the shell, in the file's own folder when it has one, and returns
    /// without waiting for it.
    /// </summary>
    public static void RunCmd(string fileName, string arguments)
    {
        // A program found on the PATH (explorer.exe) runs in the current folder.
        var startInfo = new ProcessStartInfo(fileName, arguments ?? string.Empty)
        {
            UseShellExecute = true,
            WorkingDirectory = File.Exists(fileName) ? Path.GetDirectoryName(Path.GetFullPath(fileName)) : string.Empty
        };
        using var process = Process.Start(startInfo);
    }
}
