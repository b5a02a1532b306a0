using System;
using System.Runtime.InteropServices;

namespace MileRex.Model.Shared.Helpers;

public static class PlatformsHelper
{
    /// <summary>
    /// True when the program runs on Windows as emulated by Wine, whose ntdll exports
    /// wine_get_version.
    /// </summary>
    public static bool IsRunningUnderWine()
    {
        return OperatingSystem.IsWindows()
            && NativeLibrary.TryLoad("ntdll.dll", out IntPtr ntdll)
            && NativeLibrary.TryGetExport(ntdll, "wine_get_version", out _);
    }
}
