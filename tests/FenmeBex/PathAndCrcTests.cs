/*
 * Finds an installed program's directory by its id and computes a file's CRC32 through
 * FenmeBexMain.
 */
using System.IO;
using System.Text;
using ElriLia.Model.Shared.UIInteraction;
using FenmeBex.Model;
using Xunit;

namespace Tests.FenmeBexLibrary;

/// <summary>
/// B3: a program's path by its id; the CRC32 of a file.
/// </summary>
[Collection("FenmeBex")]
public class PathAndCrcTests
{
    [Fact]
    public void ProgramPathFoundByIdAndCrcOfAFile()
    {
        using var site = new FenmeBexSite();
        var dir = site.Install("DEMO", "1.0", "DEMO");
        var main = new FenmeBexMain(new SilentWindowManager());

        // The lowercase "demo" still finds DEMO, so the id lookup ignores case.
        Assert.True(main.FindProgram("demo", out var path, (int)PathFlags.C_SFATH_INI));
        Assert.Equal(dir, path);
        // An unknown id gives false and sets the path to an empty string, not null.
        Assert.False(main.FindProgram("NONE", out path, (int)PathFlags.C_SFATH_INI));
        Assert.Equal("", path);

        var file = Path.Combine(dir, "check.txt");
        File.WriteAllText(file, "123456789", Encoding.ASCII);
        // 0xCBF43926 is the standard CRC-32 check value for the ASCII text "123456789".
        Assert.Equal(0xCBF43926u, main.CrcFileGet(file));
    }
}
