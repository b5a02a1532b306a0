/*
 * Checks that BuildDistribAsync writes a distribution named from the program's id and version into
 * the target folder. The file must be the stub's bytes followed by the program's Setup.ini text
 * with its tab removed. The call must return 0.
 */
using System;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using ElriLia.Model.Shared.UIInteraction;
using FenmeBex.Model;
using Xunit;

namespace Tests.FenmeBexLibrary;

/// <summary>
/// B10: a distribution file is the library's self-extracting stub followed by the program's setup
/// ini (tabs dropped).
/// </summary>
[Collection("FenmeBex")]
public class BuildDistribTests
{
    [Fact]
    public async Task StubFollowedByTheSetupIni()
    {
        using var site = new FenmeBexSite();
        var dir = site.Install("DEMO", "1.2", "DEMO");
        File.WriteAllText(Path.Combine(dir, "Setup.ini"), "[Program]\nId=DEMO\n\tVersion=1.2\n");
        var stub = new byte[] { 0x4D, 0x5A, 0x00, 0x01 };
        // These four bytes are written where the build reads its stub, next to the test assembly.
        // The built file must start with exactly these bytes.
        File.WriteAllBytes(Path.Combine(AppContext.BaseDirectory, "priledor.MetroTestIcon.exe"), stub);
        var target = Path.Combine(site.Root, "out");

        Assert.Equal(0, await new FenmeBexMain(new SilentWindowManager()).BuildDistribAsync(dir, target));

        // The name joins the Id and the version with the dots turned into underscores, so DEMO and
        // "1.2" give DEMO_1_2.exe.
        var built = File.ReadAllBytes(Path.Combine(target, "DEMO_1_2.exe"));
        Assert.Equal(stub, built.Take(4));
        // Everything after the 4 stub bytes is read as UTF-8. It must equal the ini with the tab
        // before Version=1.2 gone.
        Assert.Equal("[Program]\nId=DEMO\nVersion=1.2\n", Encoding.UTF8.GetString(built, 4, built.Length - 4));
    }
}
