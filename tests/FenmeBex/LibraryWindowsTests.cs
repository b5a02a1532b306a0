/*
 * Drives the library's windows through a RootHost. Its Root is the window manager given to the
 * wrapper or to FenmeBexMain. When Drive is set, it acts on each view model the host shows, Shown
 * records those view models, and Answer and Asked stand in for message boxes. Waits are bounded
 * with WaitAsync or a polling limit, so a window that never closes fails the test instead of
 * hanging it. Process-wide state the tests change is put back: the UI culture, the localizer's
 * language, SupportRequestSender.SupportMail and the prerequisite files.
 */
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using ElriLia.Model.SupportRequest;
using ElriLia.ViewModel.ImageBased;
using ElriLia.ViewModel.News;
using FenmeBex.Model;
using ElriLia.Model.Shared.UIInteraction;
using MileRex.Model.Shared.Ini.AutoRenew;
using MileRex.Model.Shared.MessageBox;
using MileRex.ViewModels;
using MileRex.ViewModels.RenewSettings;
using MileRex.ViewModels.SupportRequest;
using Ralvenor.Localization;
using Tests.Windows;
using Tests.Wizard;
using Xunit;

namespace Tests.FenmeBexLibrary;

/// <summary>
/// B1, B6-B9: the library as a host joins it, with the WPF host's window manager (RootViewModel).
/// </summary>
[Collection("FenmeBex")]
public class LibraryWindowsTests
{
    [Fact]
    public void StartupWithTheWindowManagerLanguageHandleAndProgramId()
    {
        using var site = new FenmeBexSite();
        site.Install("DEMO", "1.0", "DEMO");
        var host = new RootHost();
        using var wrapper = new FenmeBexWrapper(host.Root);
        // The culture is saved because SetLanguge changes CultureInfo.CurrentUICulture, and it is
        // put back below so later tests run in it again.
        var culture = CultureInfo.CurrentUICulture;

        wrapper.ToolsStartup();
        FenmeBexMain.Instance.SetLanguge("ru-RU");
        Assert.Equal("ru-RU", CultureInfo.CurrentUICulture.Name);
        Assert.Equal(LocalizationLanguage.Russian, Localizer.Instance.CurrentLang);
        CultureInfo.CurrentUICulture = culture;
        // The localizer is switched back to English, since SetLanguge also moved it to Russian.
        Localizer.Instance.SelectLang(LocalizationLanguage.English);
        // SetApplicationHandle returns the previous handle: zero the first time, then 5. The
        // latest value, 7, ends up as the root's MainWindowHandle.
        Assert.Equal(IntPtr.Zero, wrapper.SetApplicationHandle(5));
        Assert.Equal(5, wrapper.SetApplicationHandle(7));
        Assert.Equal(7, host.Root.MainWindowHandle);
        Assert.Equal("DEMO", FenmeBexMain.Instance.ProgramId);
        // Shutdown after startup is expected to report true.
        Assert.True(wrapper.ToolsShutdown());
    }

    [Fact]
    public async Task SupportRequestOpensTheWizardOnTheProgram()
    {
        using var site = new FenmeBexSite();
        // TOOLS is installed as well, so the wizard's program list has two entries.
        site.Install("TOOLS", "1.0", "TOOLS");
        var dir = site.Install("DEMO", "1.0", "DEMO");
        var host = new RootHost();
        SelectProgramViewModel select = null;
        // Drive waits for the wizard to reach its program selection page, keeps that page, then
        // exits the wizard so the support request call can complete.
        host.Drive = async vm =>
        {
            select = await WizardRun.Page<SelectProgramViewModel>((MainViewModel)vm);
            await ((MainViewModel)vm).Exit();
        };
        using var wrapper = new FenmeBexWrapper(host.Root);

        await FenmeBexMain.Instance.SupportRequestAsync(dir, "a.log;b.log").WaitAsync(TimeSpan.FromMinutes(1));

        Assert.Equal(dir, select.SelectedProgram.Value);
        // The keys are the programs' names in sorted order, and the selected value is the
        // directory that was passed in.
        Assert.Equal(new[] { "DEMO program", "TOOLS program" }, select.Programs.Select(m => m.Key));

        // The synchronous form returns once the wizard has closed.
        select = null;
        // The blocking form runs on a pool thread so the test can bound it with WaitAsync. Drive
        // runs again and sets select.
        await Task.Run(() => FenmeBexMain.Instance.SupportRequest(dir, "")).WaitAsync(TimeSpan.FromMinutes(1));
        Assert.Equal(dir, select?.SelectedProgram.Value);

        // The external support: the program's Support.ini names where the request goes.
        var mail = SupportRequestSender.SupportMail;
        // A Support.ini in the program directory gives the mail address the request is sent to.
        File.WriteAllText(Path.Combine(dir, SupportHelper.ExternalSupportIni), "[Support]\nMail=help@demo.example\n");
        await FenmeBexMain.Instance.SupportRequestAsync(dir, "").WaitAsync(TimeSpan.FromMinutes(1));
        // SupportMail takes the ini's address. Three windows have now been shown: the two wizard
        // runs and this one.
        Assert.Equal(("help@demo.example", 3), (SupportRequestSender.SupportMail, host.Shown.Count));
        // The static SupportMail is restored so later tests see the default again.
        SupportRequestSender.SupportMail = mail;
    }

    [Fact]
    public async Task ErrorReportThenNewsAreShown()
    {
        using var site = new FenmeBexSite();
        var dir = site.Install("DEMO", "1.0", "DEMO");
        File.WriteAllText(Path.Combine(dir, HtmlError.ErrorNewsFile), "<p>a.dll is damaged</p>");
        File.WriteAllText(Path.Combine(dir, HtmlNews.NewsFile), "<p>Version 1.1</p>");
        // Drive closes each shown view model at once, so both windows open and close in turn.
        var host = new RootHost { Drive = vm => Task.Run(vm.Close) };
        using var wrapper = new FenmeBexWrapper(host.Root);

        await FenmeBexMain.Instance.NewsShowForProgramAsync(dir, "Editor's comments", false, IntPtr.Zero);

        // The error report is shown before the news, and each view model's file holds its text.
        Assert.Equal(new[] { "<p>a.dll is damaged</p>", "<p>Version 1.1</p>" }, host.Shown.Cast<NewsViewModel>().Select(m => File.ReadAllText(m.FileName)));
        Assert.All(host.Shown, m => Assert.Equal("Editor's comments", m.ViewData.Title));
    }

    [Fact]
    public async Task SplashShowsProgressAndStatusUntilClosedAndShowsAgain()
    {
        using var site = new FenmeBexSite();
        var host = new RootHost();
        using var wrapper = new FenmeBexWrapper(host.Root);
        // One FenmeBexMain is made here the way the product panel's load makes one, before any
        // splash call.
        _ = new FenmeBexMain(new SilentWindowManager()); // as the product panel's load makes one

        // SplashShow runs on a pool thread. The loop then polls for up to about 2 seconds (100
        // times 20 ms) for the splash to appear.
        await Task.Run(() => wrapper.SplashShow("Demo", 0, true)).WaitAsync(TimeSpan.FromSeconds(30));
        for (var i = 0; i < 100 && host.Shown.Count == 0; i++)
            await Task.Delay(20);
        var splash = Assert.IsType<SplashViewModel>(Assert.Single(host.Shown));
        var closed = false;
        splash.Closed += (_, _) => closed = true;
        Assert.True(wrapper.SplashVisible());
        wrapper.SplashProgress(40);
        await FenmeBexMain.Instance.SplashStatusAsync("Loading data");
        // The name comes from SplashShow, 40 from SplashProgress and the status from
        // SplashStatusAsync.
        Assert.Equal(("Demo", 40, "Loading data"), (splash.ProgramName, splash.Progress, splash.Status));

        wrapper.SplashProgress(100); // full progress closes the splash by itself
        // Closed has already fired when SplashProgress(100) returns, because the test checks it at
        // once.
        Assert.True(closed);
        Assert.False(wrapper.SplashVisible());

        await Task.Run(() => wrapper.SplashShow("Demo", 0, true)).WaitAsync(TimeSpan.FromSeconds(30));
        // A second show must add a new view model; the closed one is not reused.
        for (var i = 0; i < 100 && host.Shown.Count < 2; i++)
            await Task.Delay(20);
        var second = Assert.IsType<SplashViewModel>(host.Shown[^1]);
        Assert.NotSame(splash, second);
        Assert.True(wrapper.SplashVisible());

        // SplashHide closes the second splash and leaves none visible.
        wrapper.SplashHide();
        Assert.False(wrapper.SplashVisible());
        Assert.True(second.IsClosed);
    }

    [Fact]
    public async Task RenewSettingsThroughTheWrapperAreSaved()
    {
        using var site = new FenmeBexSite();
        var dir = site.Install("DEMO", "1.0", "DEMO");
        var host = new RootHost();
        // Drive selects the local tab, points it at an updates folder under the site and presses
        // Next. The settings must then be saved where AutoRenewIniRegistryProgram reads them back.
        host.Drive = async vm =>
        {
            var settings = await WizardRun.Page<RenewSettingsMainViewModel>((MainViewModel)vm);
            settings.LocalTab.IsSelected = true;
            ((RenewSettingsLocalViewModel)settings.LocalTab).LocalRootDir = Path.Combine(site.Root, "updates");
            await settings.OnClickNext();
        };
        using var wrapper = new FenmeBexWrapper(host.Root);

        await Task.Run(() => wrapper.RenewSettings(dir)).WaitAsync(TimeSpan.FromMinutes(1));

        var saved = new AutoRenewIniRegistryProgram(dir);
        Assert.True(saved.IsRenewModeLocal);
        Assert.Equal(Path.Combine(site.Root, "updates"), saved.LocalRootDir);
    }

    [Fact]
    public void PrerequisitesAskOnlyWhenSomethingIsMissing()
    {
        using var site = new FenmeBexSite();
        // The prerequisite folder lies outside the site's root, so the finally block deletes it
        // and the results ini itself.
        var prereq = Directory.CreateDirectory(SupportHelper.PrereqExtraPath).FullName;
        File.WriteAllText(Path.Combine(prereq, "runtime.so"), "");
        File.WriteAllText(Path.Combine(prereq, "fonts.ttf"), "");
        // Each Lang section names a file and an English prompt; that prompt is asked only when its
        // file is missing.
        File.WriteAllText(IniGeneralRoot.FilePath, "[Lang.Runtime]\nFile=runtime.so\nEn=Install the runtime\n[Lang.Fonts]\nFile=fonts.ttf\nEn=Install the fonts\n");
        // The host answers No to every question.
        var host = new RootHost { Answer = MessageBoxButton.No };
        var main = new FenmeBexMain(host.Root);
        try
        {
            // With both files present, the check returns 0 without asking anything.
            Assert.Equal(0, main.CheckPrerequisites(true));
            Assert.Empty(host.Asked);

            File.Delete(Path.Combine(prereq, "fonts.ttf"));
            // Once fonts.ttf is gone, exactly one question is asked, holding the fonts prompt, and
            // the No answer gives UserCancelled.
            Assert.Equal((int)ErrorCodes.UserCancelled, main.CheckPrerequisites(true));
            Assert.Contains("Install the fonts", Assert.Single(host.Asked));
        }
        finally
        {
            Directory.Delete(prereq, true);
            File.Delete(SupportHelper.GetResultsIniFile());
        }
    }
}
