/*
 * Opens a folder to every local user. On Windows it adds an allow rule for the built-in Users
 * group. On other systems it sets Unix mode bits on the folder and on everything beneath it.
 */
using System;
using System.IO;
using System.Security.AccessControl;
using System.Security.Principal;

namespace MileRex.Model.Shared.FileServices
{
    public static class SimpleFileAccessRights
    {
        /// <summary>
        /// Lets every user of the machine read and change the folder and what it holds.
        /// </summary>
        public static void GrantAccess(string directory)
        {
            var info = new DirectoryInfo(directory);
            if (OperatingSystem.IsWindows())
            {
                var security = info.GetAccessControl();
                // Container and object inheritance carry this Modify rule to the subfolders and
                // files, so the Windows branch needs no walk over the contents.
                security.AddAccessRule(new FileSystemAccessRule(new SecurityIdentifier(WellKnownSidType.BuiltinUsersSid, null), FileSystemRights.Modify,
                    InheritanceFlags.ContainerInherit | InheritanceFlags.ObjectInherit, PropagationFlags.None, AccessControlType.Allow));
                info.SetAccessControl(security);
                return;
            }
            const UnixFileMode readWrite = UnixFileMode.UserRead | UnixFileMode.UserWrite | UnixFileMode.GroupRead | UnixFileMode.GroupWrite | UnixFileMode.OtherRead | UnixFileMode.OtherWrite;
            const UnixFileMode execute = UnixFileMode.UserExecute | UnixFileMode.GroupExecute | UnixFileMode.OtherExecute;
            // The folder itself is set before its contents are listed below.
            info.UnixFileMode = readWrite | execute;
            // Folders always get execute, which they need to be entered. Files gain read and write
            // for all but keep only the execute bits they already had.
            foreach (var entry in info.EnumerateFileSystemInfos("*", SearchOption.AllDirectories))
                entry.UnixFileMode = entry is DirectoryInfo ? readWrite | execute : readWrite | (entry.UnixFileMode & execute);
        }
    }
}
