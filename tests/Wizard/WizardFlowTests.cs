/*
 * Drives each wizard flow end to end. Every test writes a distribution under a fresh temp root,
 * builds a WizardRun, and awaits pages in the order the wizard shows them. It sets the fields a
 * user would, clicks Next, and then checks both the finish page and the files the engine left on
 * disk. The constructor selects English and writes version 1.0 with a launchable script and a data
 * file. Dispose deletes the shortcuts SetupIni reports for every folder under the root before
 * removing the root. Tests share the Localizer instance, so they sit in the Localizer collection
 * and switch back to English after changing language.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net;
using System.Reflection;
using System.Threading.Tasks;
using ElriLia.Model.SupportRequest;
using MileRex.Impl;
using MileRex.Model.Shared;
using MileRex.Model.Shared.Enums;
using MileRex.Model.Shared.Helpers;
using MileRex.Model.Shared.Ini;
using MileRex.Model.Shared.Ini.AutoRenew;
using MileRex.Model.Shared.InstallationData;
using MileRex.Model.Shared.Localization;
using MileRex.Model.Shared.SpecialTaskData;
using MileRex.Model.Shared.UIInteraction;
using MileRex.Model.Shared.UIInteraction.ForAuto;
using MileRex.ViewModels;
using MileRex.ViewModels.Enums;
using MileRex.ViewModels.RenewSettings;
using MileRex.ViewModels.SupportRequest;
using netDumbster.smtp;
using Ralvenor.Localization;
using Xunit;

namespace Tests.Wizard;

/// <summary>
/// Each wizard flow from MainViewModel to its last page, on a distribution written into a temp folder.
/// </summary>
[Collection("Localizer")]
public partial class WizardFlowTests : IDisposable
{
    /// <summary>
    /// xUnit builds a new instance per test, so each test gets its own root folder on disk.
    /// </summary>
    readonly string _root = Path.Combine(Path.GetTempPath(), "wizard-" + Guid.NewGuid().ToString("N"));
    /// <summary>
    /// The short id serves as the program id. It makes shortcut names, groups and station names
    /// differ between tests, e.g. "W" followed by the first eight hex digits of a new GUID.
    /// </summary>
    readonly string _id = "W" + Guid.NewGuid().ToString("N").Substring(0, 8);
    string SetupDir => Path.Combine(_root, "setup");
    string InstallDir => Path.Combine(_root, "program");
    /// <summary>
    /// DoNotVerify returns the desktop path even where that folder does not exist. The shortcut
    /// checks below can then build the path on any machine.
    /// </summary>
    string Desktop => Environment.GetFolderPath(Environment.SpecialFolder.DesktopDirectory, Environment.SpecialFolderOption.DoNotVerify);

    public WizardFlowTests()
    {
        Localizer.Instance.AddAssemblies(Assembly.Load("MileRex.ViewModels"));
        Localizer.Instance.SetDefaultAssembly("MileRex.ViewModels");
        // The result strings asserted below are English text, so every test starts in English.
        Localizer.Instance.SelectLang(LocalizationLanguage.English);
        // The script writes started.txt next to itself. InstallFromTheStartPageThenRunTheProgram
        // waits for that file to prove the program was launched after setup.
        WriteDistribution(SetupDir, "1.0", null, ("demo.exe", "#!/bin/sh\necho started > \"$(dirname \"$0\")/started.txt\"\n"), ("data/readme.txt", "text"));
        // The script gets its Unix mode set here; without it, the launch after the finish page
        // could not start it.
        File.SetUnixFileMode(Path.Combine(SetupDir, "demo.exe"), (UnixFileMode)0b111_101_101);
    }

    public void Dispose()
    {
        // The root itself is appended to its subfolders, so a SetupIni in the root is read as
        // well. Shortcuts such as desktop links lie outside the root and would survive the Delete
        // below.
        foreach (var dir in Directory.GetDirectories(_root, "*", SearchOption.AllDirectories).Append(_root))
        {
            // A folder without shortcuts yields null, which becomes an empty string. The list is
            // split on '|', and empty entries are dropped.
            foreach (var shortcut in (new SetupIni(null, dir).Shortcuts ?? string.Empty).Split('|', StringSplitOptions.RemoveEmptyEntries))
                File.Delete(shortcut);
        }
        Directory.Delete(_root, true);
    }

    /// <summary>
    /// Every distribution written through this helper gets AutoRenew=1 and the test's program id.
    /// </summary>
    void WriteDistribution(string dir, string version, string versionFrom, params (string Name, string Text)[] files) =>
        Tests.Engine.Distribution.Write(dir, _id, "AutoRenew=1\n", version, versionFrom, files);

    /// <summary>
    /// Root places stations under the temp root, so StationDir below is the folder the station
    /// setup fills, named "ST" plus the id. Tools.ini is the tool settings file the station tests
    /// look for.
    /// </summary>
    void WriteStationConfig() =>
        File.WriteAllText(Path.Combine(SetupDir, "InstCfg.ini"), $"[Station]\nName=ST{_id}\nToolSettings=Tools.ini\nRoot={Path.Combine(_root, "stations")}\n");

    string StationDir => Path.Combine(_root, "stations", "ST" + _id);

    /// <summary>
    /// Installs through the engine, as an earlier wizard run would have.
    /// </summary>
    void InstallBefore(MainFileShortcutLevel level = MainFileShortcutLevel.None)
    {
        // Runs the engine directly with automatic UI. The test fails at once if the engine
        // reported errors, so any later failure belongs to the wizard flow.
        var ui = new UIInteractionClass(new ProgressInteractionAuto(), new UserQuestionsHandlerAuto());
        new Setup(RunMode.Interactive, level, true, false, false, ui).RunSetup(InstallDir, SetupDir, false, false, false, string.Empty, "Group " + _id, false);
        Assert.False(ui.ResultMessagesHandler.ContainsErrors);
    }

    /// <summary>
    /// AutoMode with NotSet leaves the first page to the wizard: the tests show the start page for
    /// a new install and the task selector for an installed program. A set task goes straight to
    /// that task.
    /// </summary>
    static SetupAutoRunDetails Auto(SetupTaskEnum task = SetupTaskEnum.NotSet) => new() { AutoMode = true, AutoStartType = task };

    [Fact]
    public async Task InstallFromTheStartPageThenRunTheProgram()
    {
        var run = new WizardRun(SetupProgramInfo.Load(null, SetupDir), Auto());
        // A start without launch options opens the same page.
        Assert.IsType<StartViewModel>(new MainViewModel(SetupProgramInfo.Load(null, SetupDir), run.Ui, run, run).SelectedViewModel);
        var start = await run.Page<StartViewModel>();
        // Next stays unavailable until a folder, a group and the agreement are given; the
        // assertion after setting all three shows it becomes available.
        Assert.True(start.NextNotAvailable);
        start.SetupInstallSettingsViewModel.SelectedFolder = InstallDir;
        start.SetupInstallSettingsViewModel.SelectedGroup = "Group " + _id;
        start.CheckAgreementViewModel.UserApprovedAgreement = true;
        Assert.False(start.NextNotAvailable);
        await start.OnClickNext();

        var shortcuts = await run.Page<ShortcutsViewModel>();
        // The desktop shortcut chosen here is the .url file asserted after the finish page.
        shortcuts.IsShortcutDesktopChecked = true;
        await shortcuts.OnClickNext();

        var finish = await run.Page<FinishViewModel>();
        Assert.False(finish.ErrorExists);
        Assert.Equal("Setup completed successfully.", finish.ResultString);
        Assert.True(finish.ButtonVisibleNext);
        Assert.True(run.Vm.ExecutionSetupResults.Success);
        var installed = Setup.GetProgramInfo(InstallDir);
        Assert.Equal("1.0", installed.ProgramVersionInstalled);
        Assert.Equal("Group " + _id, installed.TargetGroup);
        Assert.True(File.Exists(Path.Combine(Desktop, $"Demo {_id}.url")));

        // The finish page offers to start the program with the box checked. Cancel closes the
        // wizard, and only then is the script launched.
        Assert.True(finish.ShowExecCheckBox && finish.DoStartProgram);
        await finish.OnClickCancelAsync();
        await run.Closed();
        var started = Path.Combine(InstallDir, "started.txt");
        // Polls up to 200 times at 50 ms, about ten seconds, because the program runs in its own
        // process and writes its file later.
        for (var i = 0; i < 200 && !File.Exists(started); i++)
            await Task.Delay(50);
        Assert.True(File.Exists(started));
    }

    [Fact]
    public async Task ReinstallFromANewerDistributionKeepsUserFiles()
    {
        // The program is installed first, then a user file is added that the newer setup must
        // keep.
        InstallBefore();
        File.WriteAllText(Path.Combine(InstallDir, "user.txt"), "mine");
        var newDir = Path.Combine(_root, "setup2");
        // Directory= names the existing install, so this distribution opens on the task selector
        // rather than the start page, as the next awaited page shows.
        Tests.Engine.Distribution.Write(newDir, _id, $"AutoRenew=1\nDirectory={InstallDir}\n", "2.0", null, ("demo.exe", "2.0"), ("data/readme.txt", "text 2.0"));

        var run = new WizardRun(SetupProgramInfo.Load(null, newDir), Auto());
        var selector = await run.Page<TaskSelectorViewModel>();
        await selector.OnClickNext();
        var install = await run.Page<InstallViewModel>();
        // The install page defaults to keeping user files; user.txt surviving is checked at the
        // end.
        Assert.True(install.SaveUserFiles);
        install.CheckAgreementViewModel.UserApprovedAgreement = true;
        await install.OnClickNext();
        await (await run.Page<ShortcutsViewModel>()).OnClickNext();

        var finish = await run.Page<FinishViewModel>();
        Assert.Equal("Setup completed successfully.", finish.ResultString);
        Assert.Equal("2.0", Setup.GetProgramInfo(InstallDir).ProgramVersionInstalled);
        Assert.Equal("text 2.0", File.ReadAllText(Path.Combine(InstallDir, "data", "readme.txt")));
        Assert.Equal("mine", File.ReadAllText(Path.Combine(InstallDir, "user.txt")));
    }

    [Fact]
    public async Task InstallIntoAFolderOfAnotherProgramAsksFirst()
    {
        // A non-empty folder with another program's file makes the full validation ask the user.
        Directory.CreateDirectory(InstallDir);
        File.WriteAllText(Path.Combine(InstallDir, "other.txt"), "other");
        var run = new WizardRun(SetupProgramInfo.Load(null, SetupDir), Auto());
        var start = await run.Page<StartViewModel>();
        // A relative folder is rejected by the quick check before the full validation is tried.
        start.SetupInstallSettingsViewModel.SelectedFolder = "relative";
        Assert.False(start.SetupInstallSettingsViewModel.IsValid);
        start.SetupInstallSettingsViewModel.SelectedFolder = InstallDir;
        // A group name holding a slash still passes, since the full check below returns true.
        start.SetupInstallSettingsViewModel.SelectedGroup = "Group/" + _id;

        // WizardRun answers Yes to the "is not empty" question, so validation passes and the
        // question is recorded in Shown.
        Assert.True(await start.SetupInstallSettingsViewModel.CheckIfValidTotallyAsync());
        Assert.Contains(run.Shown, m => m.Contains("is not empty"));
    }

    [Fact]
    public async Task StationSetup()
    {
        WriteStationConfig();
        var run = new WizardRun(SetupProgramInfo.Load(null, SetupDir), Auto());
        var station = await run.Page<StartStationViewModel>();
        // Next stays unavailable on the station page until the agreement is approved.
        Assert.True(station.NextNotAvailable);
        station.IsShortcutDesktopChecked = false;
        // Back from the next page rebuilds the step with the user's choice.
        Assert.False(((StartStationViewModel)station.Clone()).IsShortcutDesktopChecked);
        station.CheckAgreementViewModel.UserApprovedAgreement = true;
        await station.OnClickNext();

        var finish = await run.Page<FinishViewModel>();
        Assert.Equal("The workstation was set up successfully.", finish.ResultString);
        Assert.True(File.Exists(Path.Combine(StationDir, "data", "readme.txt")));
        // Tools.ini in the station folder must hold the station name from InstCfg.ini.
        Assert.Contains($"ST{_id}", File.ReadAllText(Path.Combine(StationDir, "Tools.ini")));
    }

    [Fact]
    public async Task UpdateFileChosenAfterTheTaskSelector()
    {
        InstallBefore();
        var renewDir = Path.Combine(_root, "renew");
        WriteDistribution(renewDir, "1.1", "1.0", ("data/readme.txt", "text 1.1"));
        var renewFile = Path.Combine(_root, $"{_id}1_0-1_1.rnw");
        ZipFile.CreateFromDirectory(renewDir, renewFile);

        var run = new WizardRun(SetupProgramInfo.Load(InstallDir, SetupDir), Auto());
        var selector = await run.Page<TaskSelectorViewModel>();
        // The selector preselects Install even for an installed program. Renew has to be chosen to
        // reach the page that takes an update file.
        Assert.Equal(SetupTaskEnum.Install, selector.SelectedTask);
        selector.SelectedTask = SetupTaskEnum.Renew;
        await selector.OnClickNext();
        var renew = await run.Page<RenewViewModel>();
        // SelectedFile is set directly, so no file browsing is involved; WizardRun's
        // BrowseFileAsync would report a cancel.
        renew.SelectedFile = renewFile;
        await renew.OnClickNext();

        var finish = await run.Page<FinishViewModel>();
        Assert.False(finish.ErrorExists);
        Assert.Equal("text 1.1", File.ReadAllText(Path.Combine(InstallDir, "data", "readme.txt")));
        Assert.Equal("1.1", Setup.GetProgramInfo(InstallDir).ProgramVersionInstalled);
    }

    [Fact]
    public async Task CheckThenRepairTheErrorsFound()
    {
        InstallBefore();
        // Changing the installed data file gives the check exactly one integrity error to find and
        // repair.
        File.WriteAllText(Path.Combine(InstallDir, "data", "readme.txt"), "changed");

        var run = new WizardRun(SetupProgramInfo.Load(InstallDir, SetupDir), Auto(SetupTaskEnum.Check));
        var results = await run.Page<CheckResultsViewModel>();
        Assert.True(results.ErrorExists);
        Assert.Contains(results.ErrorList, m => m.Contains("data/readme.txt"));
        // Next from the results page runs a repair, which restores the file's original text from
        // the setup folder.
        await results.OnClickNext();

        var finish = await run.Page<FinishViewModel>();
        Assert.True(finish.RepairSuccess);
        Assert.Equal("Integrity errors were repaired successfully.", finish.ResultString);
        Assert.Equal("text", File.ReadAllText(Path.Combine(InstallDir, "data", "readme.txt")));
    }

    [Fact]
    public async Task UpdateRepairsAndSetsUpTheStationAgainOnlyAfterErrors()
    {
        WriteStationConfig();
        var ui = new UIInteractionClass(new ProgressInteractionAuto(), new UserQuestionsHandlerAuto());
        // The station is set up once directly through the engine. Then Tools.ini is removed and
        // demo.exe altered, so the Update task has errors to repair and the station setup has to
        // run again.
        new Setup(RunMode.Interactive, MainFileShortcutLevel.None, true, false, false, ui).RunStationSetup(SetupDir);
        File.Delete(Path.Combine(StationDir, "Tools.ini"));
        File.WriteAllText(Path.Combine(StationDir, "demo.exe"), "changed");

        var run = new WizardRun(SetupProgramInfo.Load(StationDir, SetupDir), Auto(SetupTaskEnum.Update));
        var finish = await run.Page<FinishViewModel>();

        Assert.Equal("The program was updated to version 1.0.", finish.ResultString);
        Assert.True(run.Vm.ExecutionSetupResults.Success);
        // The repaired demo.exe is the setup copy again, which starts with the script's shebang
        // line.
        Assert.StartsWith("#!/bin/sh", File.ReadAllText(Path.Combine(StationDir, "demo.exe")));
        Assert.True(File.Exists(Path.Combine(StationDir, "Tools.ini")));
    }

    [Fact]
    public async Task Delete()
    {
        // The install is made with a desktop shortcut, so the delete task can be checked for
        // removing it.
        InstallBefore(MainFileShortcutLevel.Desktop);
        var run = new WizardRun(SetupProgramInfo.Load(InstallDir, SetupDir), Auto(SetupTaskEnum.Delete));
        var finish = await run.Page<FinishViewModel>();

        Assert.Equal("The program was removed.", finish.ResultString);
        // After a delete there is nothing to start and no Next button.
        Assert.False(finish.ShowExecCheckBox || finish.ButtonVisibleNext);
        Assert.False(Directory.Exists(InstallDir));
        Assert.False(File.Exists(Path.Combine(Desktop, $"Demo {_id}.url")));
    }

    [Fact]
    public async Task UnpackHandsTheUnpackedProgramBack()
    {
        var packed = Path.Combine(_root, "demo.zip");
        // The whole setup folder is zipped, and that zip is given to the wizard as its setup
        // directory.
        ZipFile.CreateFromDirectory(SetupDir, packed);
        var run = new WizardRun(SetupProgramInfo.Load(null, packed), Auto());
        var unpack = await run.Page<UnpackViewModel>();
        // Without browsing, the target is the downloads install folder plus "UP_", the id and the
        // version with '_' for '.', e.g. "UP_" + id + ".1_0" for version 1.0.
        Assert.Equal(Path.Combine(IOHelperShared.GetDownloadsRalvenorInstFolder(), $"UP_{_id}.1_0"), unpack.SelectedFolder);
        run.BrowsedFolder = Path.Combine(_root, "unpacked");
        // WizardRun returns BrowsedFolder. The UP_ folder name is kept below the chosen folder, as
        // the final assertion shows.
        await unpack.BrowseFolderAsync();
        await unpack.OnClickNext();

        await run.Closed();
        var result = run.Vm.ExecutionSetupResults;
        // The unpack ends by closing the wizard with a result whose program info points at the
        // unpacked folder.
        Assert.True(result.Success);
        Assert.Equal(_id, result.ResultProgramInfo.ProgramId);
        Assert.Equal(Path.Combine(_root, "unpacked", $"UP_{_id}.1_0"), result.ResultProgramInfo.SetupDirectory);
    }

    [Fact]
    public async Task CallersActionRunsAndItsResultGoesBack()
    {
        var details = Auto(SetupTaskEnum.Install);
        UIInteractionClass actionUi = null;
        // The action receives the wizard's UIInteractionClass. The assertion below only checks
        // that it was called and that the run then closed successfully.
        details.RunAction = ui => actionUi = ui;
        var run = new WizardRun(SetupProgramInfo.Load(null, SetupDir), details);
        await run.Closed();
        Assert.NotNull(actionUi);
        Assert.True(run.Vm.ExecutionSetupResults.Success);

        var failing = Auto(SetupTaskEnum.Check);
        // An exception thrown by the action does not escape. Its message becomes the single error
        // on the finish page, and the result is a failure.
        failing.RunAction = _ => throw new InvalidOperationException("action failed");
        run = new WizardRun(SetupProgramInfo.Load(null, SetupDir), failing);
        var finish = await run.Page<FinishViewModel>();
        Assert.Equal(new[] { "action failed" }, finish.ErrorList);
        Assert.Equal("Setup finished with errors.", finish.ResultString);
        Assert.True(run.Ui.ResultMessagesHandler.ContainsErrors);
        Assert.False(run.Vm.ExecutionSetupResults.Success);
    }

    [Fact]
    public async Task TaskSelectorChoicesReachTheEngine()
    {
        InstallBefore();
        var run = new WizardRun(SetupProgramInfo.Load(InstallDir, SetupDir), Auto());
        var selector = await run.Page<TaskSelectorViewModel>();
        selector.SelectedTask = SetupTaskEnum.CreateShortcuts;
        await selector.OnClickNext();
        var shortcuts = await run.Page<ShortcutsViewModel>();
        shortcuts.IsShortcutDesktopChecked = true;
        // Auto-renew turned off here is read back from the installed program info. The next run
        // turns it on again through SetAutorenewService.
        shortcuts.IsAutoRenewActiveChecked = false;
        await shortcuts.OnClickNext();
        Assert.False((await run.Page<FinishViewModel>()).ErrorExists);
        Assert.True(File.Exists(Path.Combine(Desktop, $"Demo {_id}.url")));
        Assert.False(Setup.GetProgramInfo(InstallDir).AutoRenewActive);

        run = new WizardRun(SetupProgramInfo.Load(InstallDir, SetupDir), Auto());
        selector = await run.Page<TaskSelectorViewModel>();
        selector.SelectedTask = SetupTaskEnum.SetAutorenewService;
        await selector.OnClickNext();
        Assert.False((await run.Page<FinishViewModel>()).ErrorExists);
        Assert.True(Setup.GetProgramInfo(InstallDir).AutoRenewActive);

        run = new WizardRun(SetupProgramInfo.Load(InstallDir, SetupDir), Auto());
        selector = await run.Page<TaskSelectorViewModel>();
        selector.SelectedTask = SetupTaskEnum.CreateDistrib;
        await selector.OnClickNext();
        var finish = await run.Page<FinishViewModel>();
        // Building a distribution from setup ends with one error whose text says it is not
        // available in setup.
        Assert.Equal("Building the distribution finished with errors.", finish.ResultString);
        Assert.Contains("not available in setup", finish.ErrorList.Single());

        // Writing the station config is what makes the station task selectable in a fresh run.
        // Choosing it opens the station start page.
        WriteStationConfig();
        run = new WizardRun(SetupProgramInfo.Load(InstallDir, SetupDir), Auto());
        selector = await run.Page<TaskSelectorViewModel>();
        Assert.True(selector.IsStationAllowed);
        selector.SelectedTask = SetupTaskEnum.CreateControlStand;
        await selector.OnClickNext();
        await run.Page<StartStationViewModel>();
    }

    [Fact]
    public async Task CancelAndExitWhileWorkRuns()
    {
        // Both cases use the same setup: the action signals that it has started and then blocks on
        // release, so the click arrives while work is running.
        foreach (var exit in new[] { false, true })
        {
            var started = new TaskCompletionSource();
            var release = new TaskCompletionSource();
            var details = Auto(SetupTaskEnum.Repair);
            details.RunAction = _ => { started.SetResult(); release.Task.Wait(); };
            var run = new WizardRun(SetupProgramInfo.Load(null, SetupDir), details);
            var exec = await run.Page<ExecViewModel>();
            await started.Task;
            // release is set only after the click, so the action cannot finish before the cancel
            // or exit has been handled.
            await (exit ? exec.OnClickExitAsync() : exec.OnClickCancelAsync());
            release.SetResult();

            if (exit)
            {
                await run.Closed();
                // Exit closes the wizard without ever adding a finish page, while cancel still
                // reaches it. Both branches leave an unsuccessful result.
                Assert.DoesNotContain(run.Vm.Steps, m => m is FinishViewModel);
            }
            else
            {
                await run.Page<FinishViewModel>();
            }
            Assert.False(run.Vm.ExecutionSetupResults.Success);
        }
    }

    [Fact]
    public async Task CancelledInstallEndsNotCompleted()
    {
        // The second file is a pipe that the test holds open: its copy waits until the test has cancelled.
        WriteDistribution(SetupDir, "1.0", null, ("demo.exe", "main"), ("data/wait.txt", ""), ("data/readme.txt", "text"));
        var pipe = Path.Combine(SetupDir, "data", "wait.txt");
        File.Delete(pipe);
        // The data file is replaced by a FIFO. A copy that reads it gets no data until a writer
        // closes.
        System.Diagnostics.Process.Start("mkfifo", pipe).WaitForExit();
        // Opening for reading and writing does not wait for a reader. The test holds the write
        // end, so the engine's copy blocks on this file until the writer is disposed.
        var writer = new FileStream(pipe, FileMode.Open, FileAccess.ReadWrite);
        var run = new WizardRun(SetupProgramInfo.Load(null, SetupDir), Auto());
        var start = await run.Page<StartViewModel>();
        start.SetupInstallSettingsViewModel.SelectedFolder = InstallDir;
        start.SetupInstallSettingsViewModel.SelectedGroup = "Group " + _id;
        start.CheckAgreementViewModel.UserApprovedAgreement = true;
        await start.OnClickNext();
        await (await run.Page<ShortcutsViewModel>()).OnClickNext();
        await (await run.Page<ExecViewModel>()).OnClickCancelAsync();
        // Disposing the writer gives the blocked copy end of file. The engine then sees the cancel
        // that was already requested.
        writer.Dispose();

        var finish = await run.Page<FinishViewModel>();
        Assert.Equal("Setup finished with errors.", finish.ResultString);
        Assert.Equal(new[] { Msg.CancelledByUser }, finish.ErrorList);
        Assert.False(finish.ShowExecCheckBox);
        // The cancelled install leaves neither the later data file nor an installed program
        // behind.
        Assert.False(File.Exists(Path.Combine(InstallDir, "data", "readme.txt")));
        Assert.False(Setup.GetProgramInfo(InstallDir).IsProgramInstalled);
        Assert.True(run.Ui.ResultMessagesHandler.ContainsErrors);
    }

    [Fact]
    public async Task SupportRequestIsMailedWithTheCheckAndTheAttachment()
    {
        InstallBefore();
        // Removing the data file gives the diagnostics one error, which must appear both on the
        // results page and in the mail.
        File.Delete(Path.Combine(InstallDir, "data", "readme.txt"));
        var attachment = Path.Combine(_root, "log.txt");
        File.WriteAllText(attachment, "log");
        // The SMTP server listens on loopback at a random port. The static sender host and port
        // are pointed at it just below.
        using var smtp = Configuration.Configure().WithAddress(IPAddress.Loopback).WithRandomPort().Build();
        SupportRequestSender.SmtpHost = "127.0.0.1";
        SupportRequestSender.SmtpPort = smtp.Configuration.Port;
        var details = Auto();
        details.SpecialTask = SpecialTaskEnum.Support;
        // One installed program and one attachment are passed in. The selector preselects that
        // program's folder, and the description page reports files as selected.
        details.SpecialTaskData = new SpecialDataSupportRequest { InstalledPrograms = new[] { KeyValuePair.Create($"Demo {_id}", InstallDir) }, Files = new[] { attachment } };

        var run = new WizardRun(SetupProgramInfo.Load(InstallDir, SetupDir), details);
        var select = await run.Page<SelectProgramViewModel>();
        Assert.Equal(InstallDir, select.SelectedProgram.Value);
        await select.OnClickNext();
        var results = await run.Page<DiagnosticResultsViewModel>();
        Assert.Contains(results.ErrorList, m => m.Message.Contains("data/readme.txt"));
        await results.OnClickNext();
        var description = await run.Page<RequestDescriptionViewModel>();
        Assert.True(description.FilesSelected);
        description.Description = "It fails";
        await description.OnClickNext();
        var contacts = await run.Page<ContactDetailsViewModel>();
        contacts.FIO = "Ann";
        contacts.Company = "ACME";
        // Next stays unavailable until an email is given, even with name and company filled in.
        Assert.True(contacts.NextNotAvailable);
        contacts.Email = "ann@acme.example";
        await contacts.OnClickNext();

        var finish = await run.Page<FinishRequestViewModel>();
        // The whole flow ran without any message box.
        Assert.Empty(run.Shown);
        var mail = Assert.Single(smtp.ReceivedEmail);
        Assert.Contains("It fails", mail.MessageParts[0].BodyData);
        Assert.Contains("data/readme.txt", mail.MessageParts[0].BodyData);
        // The mail has two parts: the body and a part for the attached log.
        Assert.Equal(2, mail.MessageParts.Length);
        // The company is not checked in the mail body, only in the body the finish page's
        // parameters build.
        Assert.Contains("ACME", finish.SupportRequestParameters.BuildBody(false));
    }

    [Fact]
    public async Task AutoRenewFromALocalFolderIsSavedAfterConfirmation()
    {
        InstallBefore();
        var details = Auto();
        details.SpecialTask = SpecialTaskEnum.Renew;
        details.SpecialTaskData = new SpecialDataRenewSettings(new AutoRenewIniRegistryProgram(InstallDir), new InstCfgIni(SetupDir));
        var run = new WizardRun(SetupProgramInfo.Load(InstallDir, SetupDir), details);
        var settings = await run.Page<RenewSettingsMainViewModel>();
        // The settings open on the Internet tab, so switching to local storage needs the tab click
        // below.
        Assert.Equal(RenewSettingsTabIndexEnum.Internet, settings.SelectedTab);

        settings.LocalTab.IsSelected = true; // a click on the tab, which the view binds to IsSelected
        ((RenewSettingsLocalViewModel)settings.LocalTab).LocalRootDir = Path.Combine(_root, "updates");
        // Next saves the settings after a confirmation. WizardRun's ShowResultWithConfirmAsync
        // runs the save at once and accepts, and then the wizard closes.
        await settings.OnClickNext();

        await run.Closed();
        // A new object reads the saved settings back, rather than reusing the one the wizard
        // edited.
        var saved = new AutoRenewIniRegistryProgram(InstallDir);
        Assert.True(saved.IsRenewModeLocal);
        Assert.Equal(Path.Combine(_root, "updates"), saved.LocalRootDir);
    }

    [Fact]
    public async Task HelpInTheLanguageIsCopiedFromANetworkPath()
    {
        // A help file named for the Russian language is placed in the setup folder; ShowHelp is
        // called in that language below.
        File.WriteAllText(Path.Combine(SetupDir, "setup_Russian.chm"), "help");
        var info = SetupProgramInfo.Load(null, SetupDir);
        info.SetupDirectory = "/" + info.SetupDirectory; // a UNC-style path (//...), the same folder here
        var run = new WizardRun(info, Auto());
        await run.Page<StartViewModel>();
        // Help on a network path is copied into the current directory before it is shown, and
        // opened at the start.htm topic.
        var local = Path.Combine(Directory.GetCurrentDirectory(), "setup_Russian.chm");
        // The language is switched only around ShowHelp and restored in finally, because the
        // Localizer is shared by the other tests in the collection.
        Localizer.Instance.SelectLang(LocalizationLanguage.Russian);
        try
        {
            run.Vm.ShowHelp();
        }
        finally
        {
            Localizer.Instance.SelectLang(LocalizationLanguage.English);
        }
        Assert.Equal(local + "#start.htm", run.HelpShown);
        Assert.Equal("help", File.ReadAllText(local));
        // The copied help file lies outside the temp root, so Dispose would not remove it.
        File.Delete(local);
    }

    [Fact]
    public async Task ProgramWithoutIdGetsTheErrorPage()
    {
        // Setup.ini is replaced with one that has a name but no id, which the wizard treats as a
        // setup it cannot identify.
        File.WriteAllText(Path.Combine(SetupDir, "Setup.ini"), "[Program]\nName=Nameless\n");
        var run = new WizardRun(SetupProgramInfo.Load(null, SetupDir), Auto(SetupTaskEnum.Install));

        var error = await run.Page<ErrorViewModel>();
        Assert.Equal("The program to set up could not be identified.", error.ErrorMessage);
        Assert.False(run.Vm.IsSetupValid);
        // Cancel asks "Exit the setup?". WizardRun answers Yes, so the wizard closes, and that
        // question is the only message shown.
        await error.OnClickCancelAsync();
        await run.Closed();
        Assert.Equal(new[] { "Exit the setup?" }, run.Shown);
    }
}
