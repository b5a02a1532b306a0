using System;
using System.Linq;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using System.Security.Principal;

namespace System2;

public static class _SystemExtension
{
    public static bool IsWindows() => OperatingSystem.IsWindows();

    public static bool IsLinux() => OperatingSystem.IsLinux();
}

public static class SystemExtension
{
    /// <summary>The user as domain\name on Windows, the name elsewhere.</summary>
    public static string GetUser() => OperatingSystem.IsWindows() ? $@"{Environment.UserDomainName}\{Environment.UserName}" : Environment.UserName;
}

public static class _WindowsIdentityExtension
{
    public static bool IsAdmin() =>
        OperatingSystem.IsWindows() && new WindowsPrincipal(WindowsIdentity.GetCurrent()).IsInRole(WindowsBuiltInRole.Administrator);
}

/// <summary>
/// The network facts of the machine: those of its first working network interface.
/// </summary>
public static class Net
{
    private static NetworkInterface FirstInterface() => NetworkInterface.GetAllNetworkInterfaces()
        .FirstOrDefault(n => n.OperationalStatus == OperationalStatus.Up && n.NetworkInterfaceType != NetworkInterfaceType.Loopback);

    /// <summary>Its IPv4 address; empty when there is none.</summary>
    public static string GetLocalIP() => FirstInterface()?.GetIPProperties().UnicastAddresses
        .FirstOrDefault(a => a.Address.AddressFamily == AddressFamily.InterNetwork)?.Address.ToString() ?? "";

    public static string GetMACAddress() => FirstInterface()?.GetPhysicalAddress().ToString() ?? "";
}
