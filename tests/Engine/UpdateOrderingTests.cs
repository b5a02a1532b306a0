/*
 * Builds UpdateItemsList from package names and checks that BuildUpdateBatch picks the chain from
 * the installed version to the target, preferring cumulative packages that cover several steps.
 */
using System.Linq;
using ElriLia.Model.Shared.ProgramInfo.FileItems;
using Xunit;

namespace Tests.Engine;

/// <summary>
/// The chain of update packages from an installed version to the latest one.
/// </summary>
public class UpdateOrderingTests
{
    /// <summary>
    /// Each name gets a path under /updates/.
    /// </summary>
    private static UpdateItemsList Packages(params string[] names) =>
        new UpdateItemsList(names.Select(n => new UpdateItem(n, true, "/updates/" + n)));

    [Fact]
    public void LightestChainSkipsStepsACumulativePackageCovers()
    {
        var list = Packages("DEMO1_0-1_1.rnw", "DEMO1_1-1_2.rnw", "DEMO1_0-1_2.rnw", "DEMO1_2-1_3.rnw");

        // 1.0 to 1.2 in one package plus 1.2 to 1.3 beats three single steps.
        var batch = list.BuildUpdateBatch("1.0", "1.3");

        Assert.Equal(new[] { "DEMO1_0-1_2.rnw", "DEMO1_2-1_3.rnw" }, batch.Packages.Select(p => p.FileName));
        Assert.Equal("1.0", batch.Update.VersionFrom);
        Assert.Equal("1.3", batch.Update.VersionTo);
    }

    [Fact]
    public void ChainStartsAtTheInstalledVersionAndEndsAtTheLatest()
    {
        var list = Packages("DEMO1_0-1_1.rnw", "DEMO1_1-1_2.rnw", "DEMO1_0-1_2.rnw", "DEMO1_2-1_3.rnw");

        // With no target given, the chain ends at the highest version, 1.3, and starts at 1.1.
        var batch = list.BuildUpdateBatch("1.1");

        Assert.Equal(new[] { "DEMO1_1-1_2.rnw", "DEMO1_2-1_3.rnw" }, batch.Packages.Select(p => p.FileName));
    }
}
