/*
 * Lists the installed programs from the shared programs directory, each with the updates in its
 * SetupDirectory that lead on from its installed version. A program's mask can block its updates.
 */
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using ElriLia.Model.Shared.UIInteraction;
using FenmeBex.Model;
using Xunit;

namespace Tests.FenmeBexLibrary;

/// <summary>
/// B2: the installed programs and their update lists.
/// </summary>
[Collection("FenmeBex")]
public class ProgramsInfoTests
{
    [Fact]
    public async Task InstalledProgramsWithTheUpdatesPastTheirVersion()
    {
        using var site = new FenmeBexSite();
        var distrib = Directory.CreateDirectory(Path.Combine(site.Root, "distrib")).FullName;
        // The update files name the id, then the from and to versions with underscores for dots.
        // DEMO0_9-1_0 starts below the installed 1.0, so it is not counted, while 1.0 to 1.1 and
        // 1.1 to 1.2 are.
        foreach (var name in new[] { "DEMO1_0-1_1.rnw", "DEMO1_1-1_2.rnw", "DEMO0_9-1_0.rnw", "BLK1_0-2_0.rnw" })
            File.WriteAllText(Path.Combine(distrib, name), name);
        // The distribution's Setup.ini gives DEMO's maintenance end date.
        File.WriteAllText(Path.Combine(distrib, "Setup.ini"), "[Program]\nId=DEMO\nMaintenanceEnd=2027-03-01\n");
        site.Install("DEMO", "1.0", "DEMO", distrib);
        // BLK shares the same distribution folder, but its mask "BLK" contains "BL", so its 1.0 to
        // 2.0 update is not offered.
        site.Install("BLK", "1.0", "BLK", distrib);

        var programs = await new FenmeBexMain(new SilentWindowManager()).GetProgramsInfoAsync(null, true);

        // The programs come back sorted by name, which puts BLK first.
        Assert.Equal(new[] { "BLK program", "DEMO program" }, programs.Select(p => p.Name));
        var demo = programs[1];
        Assert.Equal("1.0", demo.InstalledVersion);
        // The versions are sorted before comparing, so the order of the update list does not
        // matter.
        Assert.Equal(new[] { "1.1", "1.2" }, demo.AvailableUpdates.Select(u => u.VersionTo.ToString()).OrderBy(v => v));
        Assert.Equal(2027, demo.MaintenanceEndDate.Year);
        // A mask with "BL" blocks the updates.
        Assert.Empty(programs[0].AvailableUpdates);

        // With an id list, only that program is returned, and its mask comes from RenewMask in its
        // Setup.ini.
        var only = await new FenmeBexMain(new SilentWindowManager()).GetProgramsInfoAsync(new[] { "DEMO" });
        Assert.Equal("DEMO", Assert.Single(only).ProgrammMask);
    }
}
