/*
 * Serves a Versions.ini from a local FTP server and downloads it through FenmeBexMain. The
 * program's AutoRenew ini names the server's URL and the current version 1.0. The template path is
 * set to the program directory, so FenmeBexMain reads that ini. It then checks for a renew against
 * a distribution with a 24-hour interval, which the second call keeps to.
 */
using System.IO;
using System.Threading.Tasks;
using ElriLia.Model.Shared;
using ElriLia.Model.Shared.UIInteraction;
using FenmeBex.Model;
using MileRex.Model.Shared.Ini.AutoRenew;
using Tests.Engine;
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
        using var server = new FtpServer(ftp);
        var dir = site.Install("DEMO", "1.0", "DEMO");
        File.WriteAllText(Path.Combine(dir, AutoRenewIniRegistry.DefaultFileName), $"[AutoRenew]\nServer={server.Url}\nCurrentVersion=1.0\n");
        PathManager.Current.SetTemplatePath(dir);
        var main = new FenmeBexMain(new SilentWindowManager());
        var target = Path.Combine(dir, "tmp", "Versions.ini");

        // The tmp folder does not exist beforehand. A result of 0 and the file's text show the
        // download still lands in it.
        Assert.Equal(0, await main.DownloadVersionsInfoAsync(target));
        Assert.Contains("Last=1.2", File.ReadAllText(target));

        var distrib = Directory.CreateDirectory(Path.Combine(site.Root, "distrib")).FullName;
        // The distribution's version 1.2 is newer than the installed 1.0, so the first check
        // reports a renew with 1.
        File.WriteAllText(Path.Combine(distrib, "Setup.ini"), "[Program]\nId=DEMO\nVersion=1.2\n");
        // The 24 is the interval in hours, and the second call within it returns 0.
        Assert.Equal(1, await main.CheckRenewExAsync(dir, distrib, 24));
        // Checked less than 24 hours ago: not again.
        Assert.Equal(0, await main.CheckRenewExAsync(dir, distrib, 24));
    }
}
