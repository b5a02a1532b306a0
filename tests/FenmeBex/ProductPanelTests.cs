using System;
using System.Diagnostics;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using ElriLia.Model.Shared.UIInteraction;
using ElriLia.ViewModel;
using Xunit;

namespace Tests.FenmeBexLibrary;

/// <summary>
/// C5: the product panel loads the installed products with the updates that start from their
/// version; a product's check runs the installer and its errors show on the panel.
/// </summary>
[Collection("FenmeBex")]
public class ProductPanelTests
{
    [Fact]
    public async Task PanelLoadsTheProductsAndChecksOne()
    {
        using var site = new FenmeBexSite();
        var distrib = Directory.CreateDirectory(Path.Combine(site.Root, "distrib")).FullName;
        File.WriteAllText(Path.Combine(distrib, "DEMO1_0-1_1.rnw"), "1.1");
        site.Install("DEMO", "1.0", "DEMO", distrib);
        var windowManager = new SilentWindowManager();
        var root = new RootViewModel(null, null, null, null, windowManager.UiInteraction, windowManager, null);

        var product = Assert.Single(await root.LoadProgramsAsync());
        Assert.Equal(("DEMO", "DEMO program", "1.1"), (product.ProgramId, product.ProgramName, product.SelectedUpdate.VersionTo));
        Assert.True(product.IsUpdateAvailable);

        product.CheckProgramCommand.Execute(null);
        var watch = Stopwatch.StartNew();
        while (!product.ProgramHasErrors && watch.Elapsed < TimeSpan.FromSeconds(10))
            Thread.Sleep(20);
        Assert.True(product.ProgramHasErrors);
    }
}
