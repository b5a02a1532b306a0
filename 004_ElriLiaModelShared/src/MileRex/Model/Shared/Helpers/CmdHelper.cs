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
    public static Process RunCmd(string fileName, string arguments)
    {
        var startInfo = new ProcessStartInfo(fileName, arguments ?? string.Empty)
        {
            UseShellExecute = true,
            WorkingDirectory = Path.GetDirectoryName(Path.GetFullPath(fileName)) ?? string.Empty
        };
        if (!File.Exists(fileName))
        {
            // A program found on the PATH (explorer.exe) runs in the current folder.
            startInfo.WorkingDirectory = string.Empty;
        }
        return Process.Start(startInfo);
    }
}
