/*
 * Runs the site's installer script through FenmeBexMain to install, check, repair and delete a
 * program. The script appends its arguments to args.txt and exits with 7 for any /W switch. For /C
 * it writes Errors.ini and exits with 3, and otherwise it exits with 0, so each return value shows
 * which switch reached it. The library's own Setup.ini names the script and its errors file.
 */
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using ElriLia.Model.Shared.UIInteraction;
using FenmeBex.Model;
using MileRex.CheckVersion.ErrorResults;
using MileRex.Model.Shared.Ini;
using Xunit;

namespace Tests.FenmeBexLibrary;

/// <summary>
/// B4: the product's installer (the site's script) started for install, check, repair and delete
/// with its switches; its exit code comes back.
/// </summary>
[Collection("FenmeBex")]
public class InstallerRunTests
{
    [Fact]
    public async Task InstallerGetsTheSwitchesOfEachTaskAndItsExitCodeComesBack()
    {
        using var site = new FenmeBexSite();
        var dir = site.Install("DEMO", "1.0", "DEMO");
        var main = new FenmeBexMain(new SilentWindowManager());

        // Install passes "/W:0,dir", which the script answers with exit code 7.
        Assert.Equal(7, await main.InstallProgramAsync("DEMO", dir));

        // Check passes "/C /S", and the script exits with 3 after writing a.dll=Absent and
        // b.dll=Changed. These come back as errors in that order, and Absent maps to
        // FileAbsentError.
        var check = await main.CheckProgramAsync(dir);
        Assert.Equal(3, check.Key);
        Assert.Equal(new[] { "a.dll", "b.dll" }, check.Value.Select(e => ((CheckVerError)e).FileName));
        Assert.IsType<FileAbsentError>(check.Value.First());

        Assert.Equal(0, await main.RepairProgramAsync(dir));
        Assert.Equal(0, await main.DeleteProgramAsync(dir));

        // There is one line per run, in call order, because the script echoes "$@" joined by
        // spaces. Delete passes the full installer path after /U.
        Assert.Equal(new[] { $"/W:0,{dir}", "/C /S", $"/R{dir}", $"/S /U {dir}/setup.sh" }, File.ReadAllLines(Path.Combine(dir, "args.txt")));
    }

    [Fact]
    public async Task SelfRenewSetupOfAProgramWhosePackageIsThere()
    {
        using var site = new FenmeBexSite();
        var dir = site.Install("DEMO", "1.0", "DEMO");
        // TOOLS.exe is named from the library's Id TOOLS. The self-renew setup must leave the
        // package unchanged and set AutoRenewActive in the program's Setup.ini.
        File.WriteAllText(Path.Combine(dir, "TOOLS.exe"), "package");

        await new FenmeBexMain(new SilentWindowManager()).AutoRenewSetupAsync(dir);

        Assert.Equal("package", File.ReadAllText(Path.Combine(dir, "TOOLS.exe")));
        Assert.True(new SetupIni(null, dir).AutoRenewActive);
    }

    [Fact]
    public async Task MissingInstallerGivesTheExecFailedCode()
    {
        using var site = new FenmeBexSite();
        var dir = site.Install("DEMO", "1.0", "DEMO");
        // With the script deleted, the process cannot start, and the call returns
        // ExecProgramFailed instead of throwing.
        File.Delete(Path.Combine(dir, "setup.sh"));

        Assert.Equal((int)ErrorCodes.ExecProgramFailed, await new FenmeBexMain(new SilentWindowManager()).InstallProgramAsync("DEMO", dir));
    }
}
