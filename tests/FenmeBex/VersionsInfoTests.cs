using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using System.Threading.Tasks;
using ElriLia.Model.Shared;
using ElriLia.Model.Shared.UIInteraction;
using FenmeBex.Model;
using MileRex.Model.Shared.Ini.AutoRenew;
using Xunit;

namespace Tests.FenmeBexLibrary;

/// <summary>
/// B5: the versions info downloaded from the program's FTP distribution (pyftpdlib on 127.0.0.1);
/// the renew check against a distribution, kept to its interval.
/// </summary>
[Collection("FenmeBex")]
public class VersionsInfoTests
{
    [Fact]
    public async Task VersionsInfoDownloadedAndRenewCheckedWithItsInterval()
    {
        using var site = new FenmeBexSite();
        var ftp = Directory.CreateDirectory(Path.Combine(site.Root, "ftp")).FullName;
        File.WriteAllText(Path.Combine(ftp, "Versions.ini"), "[Versions]\nLast=1.2\n");
        var listener = new TcpListener(IPAddress.Loopback, 0);
        listener.Start();
        var port = ((IPEndPoint)listener.LocalEndpoint).Port;
        listener.Stop();
        using var server = Process.Start(new ProcessStartInfo("timeout", $"60 /usr/bin/python3 -m pyftpdlib -i 127.0.0.1 -p {port} -d {ftp}") { RedirectStandardError = true });
        server.BeginErrorReadLine();
        try
        {
            var dir = site.Install("DEMO", "1.0", "DEMO");
            File.WriteAllText(Path.Combine(dir, AutoRenewIniRegistry.DefaultFileName), $"[AutoRenew]\nServer=ftp://127.0.0.1:{port}/\nCurrentVersion=1.0\n");
            PathManager.Current.SetTemplatePath(dir);
            var main = new FenmeBexMain(new SilentWindowManager());
            var target = Path.Combine(dir, "tmp", "Versions.ini");

            var result = 1;
            for (var i = 0; i < 50 && result != 0; i++, Thread.Sleep(100))
                result = await main.DownloadVersionsInfoAsync(target);
            Assert.Equal(0, result);
            Assert.Contains("Last=1.2", File.ReadAllText(target));

            var distrib = Directory.CreateDirectory(Path.Combine(site.Root, "distrib")).FullName;
            File.WriteAllText(Path.Combine(distrib, "Setup.ini"), "[Program]\nId=DEMO\nVersion=1.2\n");
            Assert.Equal(1, await main.CheckRenewExAsync(dir, distrib, 24));
            // Checked less than 24 hours ago: not again.
            Assert.Equal(0, await main.CheckRenewExAsync(dir, distrib, 24));
        }
        finally
        {
            server.Kill(true);
        }
    }
}
