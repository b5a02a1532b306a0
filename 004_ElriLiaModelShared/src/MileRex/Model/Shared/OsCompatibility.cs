/*
 * Reports whether the current process runs on Windows.
 */
using System;

namespace MileRex.Model.Shared
{
    public static class OsCompatibility
    {
        public static bool IsWindows => OperatingSystem.IsWindows();
    }
}
