/*
 * Tests the windows RootViewModel opens, each run through a RootHost. A test calls a RootViewModel
 * window method, then checks the recorded view models in Shown, the recorded questions in Asked
 * and the result messages in the shared Ui. Wizard tests set Drive to close each wizard, and use a
 * temp Setup.ini as the program description.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using ElriLia.ViewModel.Progress;
using MileRex.Model.Shared;
using MileRex.Model.Shared.InstallationData;
using MileRex.Model.Shared.MessageBox;
using MileRex.Model.Shared.UIInteraction;
using MileRex.Model.Shared.UIInteraction.Base;
using MileRex.Model.Shared.UIInteraction.MessagesHandler;
using MileRex.ViewModels;
using Ralvenor.Exceptions.MileRex.Model.Shared;
using Ralvenor.Model.Shared.Enums;
using Tests.Wizard;
using Xunit;

namespace Tests.Windows;

/// <summary>
/// C1, C2, C4: the windows the window manager (RootViewModel) opens for the library.
/// </summary>
[Collection("Localizer")]
public class RootViewModelTests
{
    [Fact]
    public async Task ProgressWindowRunsTheActionAndClosesOkErrorOrCancel()
    {
        var host = new RootHost();
        // The action's SplashInfo and Progress messages should reach this first window's Status
        // and ProgressValue.
        Assert.True(await host.Root.ExecInstallProgressWindowAsync(host.Ui, ui =>
        {
            ui.HandleMessage(new ExecActionMessage(ExecAction.SplashInfo, "Copying"));
            ui.HandleMessage(new ExecActionMessage(ExecAction.Progress, "40"));
        }, "Install"));
        Assert.False(await host.Root.ExecDownloadProgressWindowAsync(host.Ui, _ => throw new IOException("no disk"), "Download"));
        Assert.False(host.Root.ExecInstallProgressWindow(host.Ui, _ => throw new UserCancelledException("stopped"), "Install"));

        var windows = host.Shown.Cast<InstallProgressViewModel>().ToList();
        // The DialogResult codes show each ending: 1 for the action that finished, 2 for the
        // IOException and 3 for the cancellation.
        Assert.Equal(new[] { 1, 2, 3 }, windows.Select(m => m.DialogResult));
        Assert.Equal(("Install", "Copying"), (windows[0].ViewData.Title, windows[0].Status));
        // ProgressValue can arrive after the window returns, so it is polled for up to 100 × 20 ms
        // = 2 s.
        for (var i = 0; i < 100 && windows[0].ProgressValue != 40; i++)
            await Task.Delay(20);
        Assert.Equal(40, windows[0].ProgressValue);
        // The IOException is recorded as an Error and the cancellation as a Warning, each with its
        // exception message.
        Assert.Equal(new[] { (ResultMessageType.Error, "no disk"), (ResultMessageType.Warning, "stopped") },
            host.Ui.ResultMessagesHandler.Messages.Select(m => (m.ResultMessageType, m.Message)));
    }

    [Fact]
    public async Task MessageBoxesGiveTheAnswerOrElseTheDefaultButton()
    {
        var host = new RootHost();
        var buttons = new List<MessageBoxButton> { MessageBoxButton.Yes, MessageBoxButton.No };
        host.BoxAnswer = MessageBoxButton.No;
        // A button returned by the box wins over the default. With BoxAnswer null, the default Yes
        // is returned instead.
        Assert.Equal(MessageBoxButton.No, await host.Root.MsgBoxAsync("Setup", "Delete?", MessageBoxIcon.Question, buttons, MessageBoxButton.Yes));
        host.BoxAnswer = null;
        Assert.Equal(MessageBoxButton.Yes, await host.Root.MsgBoxV2Async("Setup", "Files", "Delete?", MessageBoxIcon.Question, buttons, MessageBoxButton.Yes, StartupPosition.Center));
        // The V2 box adds its message title between the title and the message.
        Assert.Equal(new[] { "Setup: Delete?", "Setup: Files: Delete?" }, host.Asked);
    }

    [Fact]
    public async Task WizardRunsTheActionThenOpensTheRenewSettings()
    {
        var dir = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "root-" + Guid.NewGuid().ToString("N"))).FullName;
        // A minimal Setup.ini in a unique temp folder gives SetupProgramInfo.Load one program to
        // describe.
        File.WriteAllText(Path.Combine(dir, "Setup.ini"), "[Program]\nId=ROOTDEMO\nName=Root demo\nVersion=1.0\n");
        var info = SetupProgramInfo.Load(null, dir);
        var host = new RootHost();
        // Drive closes each wizard by the cancel action of its FinishViewModel page, so the wizard
        // returns after the action has run.
        host.Drive = async vm => await (await WizardRun.Page<FinishViewModel>((MainViewModel)vm)).OnClickCancelAsync();
        var ran = false;

        // WaitAsync makes a wizard that never closes fail after a minute rather than hang the run.
        Assert.True(await host.Root.ExecProgressWindowAsync(host.Ui, _ => ran = true, SetupTaskEnum.Repair, info).WaitAsync(TimeSpan.FromMinutes(1)));
        Assert.True(ran);
        // The action's exception makes the call return false.
        Assert.False(await host.Root.ExecProgressWindowAsync(host.Ui, _ => throw new IOException("no disk"), SetupTaskEnum.Repair, info).WaitAsync(TimeSpan.FromMinutes(1)));

        // The renew settings wizard is closed straight away through Exit.
        host.Drive = vm => ((MainViewModel)vm).Exit();
        await host.Root.ExecAutoRenewSetupWindowAsync(host.Ui, info, new MileRex.Model.Shared.SpecialTaskData.SpecialDataRenewSettings(
            new MileRex.Model.Shared.Ini.AutoRenew.AutoRenewIniRegistryProgram(dir), new MileRex.Model.Shared.Ini.InstCfgIni(dir))).WaitAsync(TimeSpan.FromMinutes(1));
        // The last window shown is the wizard, and its first step must be the renew settings page.
        Assert.IsType<MileRex.ViewModels.RenewSettings.RenewSettingsMainViewModel>(((MainViewModel)host.Shown.Last()).Steps[0]);
        Directory.Delete(dir, true);
    }
}
