/*
 * Tests the splash and news view models without a window. SplashViewModel is followed through its
 * two closing modes: by progress reaching full, or by a show time. The news test writes a Russian
 * page in code page 866 and checks that the view model shows a converted copy and passes links to
 * the callback it was given.
 */
using System;
using System.Globalization;
using System.IO;
using System.Text;
using System.Threading.Tasks;
using ElriLia.ViewModel.ImageBased;
using ElriLia.ViewModel.News;
using MileRex.Model.Shared.UIInteraction;
using Xunit;

namespace Tests.Windows;

public class SplashAndNewsTests
{
    [Fact]
    public void SplashShowsStatusAndProgressAndClosesWhenFull()
    {
        var vm = new SplashViewModel();
        // With the last argument true and a show time of 0, the splash is type 1 and closes on
        // progress.
        vm.Prepare(UIInteractionClass.NoInteraction, "P1", "Product", "Starting", 0, true);
        var closed = false;
        vm.Closed += (_, _) => closed = true;

        var progress = vm.SplashInteraction.ProgressInteraction;
        progress.SetText("Loading data");
        progress.Next(40);
        Assert.Equal("Loading data", vm.Status);
        Assert.Equal(40, vm.Progress);
        Assert.False(closed);

        // 40 + 60 brings the progress to 100, and the splash closes.
        progress.Next(60);
        Assert.True(closed);
        Assert.True(vm.IsType1);
    }

    [Fact]
    public async Task SplashClosesAfterItsShowTime()
    {
        var vm = new SplashViewModel();
        // With false and a show time of 30, the splash is type 2 and closes on its own after
        // Loaded.
        vm.Prepare(UIInteractionClass.NoInteraction, "P1", "Product", "", 30, false);
        var closed = new TaskCompletionSource();
        vm.Closed += (_, _) => closed.TrySetResult();

        vm.Loaded();

        // The 5-second delay is a limit; the test fails if Closed has not come by then.
        Assert.Same(closed.Task, await Task.WhenAny(closed.Task, Task.Delay(5000)));
        Assert.True(vm.IsType2);
    }

    [Fact]
    public void NewsInTheOemCodePageIsShownConvertedAndLinksGoToTheHost()
    {
        var culture = CultureInfo.CurrentCulture;
        // The view model's conversion is tested under ru-RU. The culture is put back in finally.
        CultureInfo.CurrentCulture = new CultureInfo("ru-RU");
        try
        {
            // .NET needs this provider registered before code page 866 can be used.
            Encoding.RegisterProvider(CodePagesEncodingProvider.Instance);
            var file = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".htm");
            File.WriteAllText(file, "<p>Новости</p>", Encoding.GetEncoding(866));
            string shown = null;

            var vm = new NewsViewModel();
            vm.Prepare(UIInteractionClass.NoInteraction, file, "News", true, IntPtr.Zero, f => shown = f);
            vm.ShowDocument("manual.pdf");

            // FileName points at a converted copy whose text reads back correctly as UTF-8, not at
            // the original file.
            Assert.NotEqual(file, vm.FileName);
            Assert.Equal("<p>Новости</p>", File.ReadAllText(vm.FileName));
            // ShowDocument passes the link to the callback given in Prepare.
            Assert.Equal("manual.pdf", shown);
        }
        finally
        {
            CultureInfo.CurrentCulture = culture;
        }
    }
}
