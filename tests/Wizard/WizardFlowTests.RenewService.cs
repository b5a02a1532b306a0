/*
 * Runs wizard tasks through the renew service process. StartRenewService launches the service,
 * reads the port it prints as its first output line, and points the static RenewServiceClient at
 * it. RunThroughService then drives one wizard run with UseRenewSvc set and reads exactly one more
 * output line, the task the service ran. Every call therefore uses up one line, and calls on one
 * process must follow the order in which tasks run. Both tests kill the process tree in finally,
 * so the service never outlives a failed assertion.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.IO.Compression;
using System.Threading.Tasks;
using MileRex.Impl;
using MileRex.Model.Shared;
using MileRex.Model.Shared.Enums;
using MileRex.Model.Shared.InstallationData;
using MileRex.Model.Shared.Localization;
using MileRex.Model.Shared.MMServices.RenewService;
using MileRex.Model.Shared.MMServices.RenewService.Events;
using MileRex.Model.Shared.UIInteraction;
using MileRex.Model.Shared.UIInteraction.ForAuto;
using MileRex.Model.Shared.UIInteraction.MessagesHandler;
using MileRex.ViewModels;
using Xunit;

namespace Tests.Wizard;

/// <summary>
/// The tasks the wizard hands to the renew service (its stand-in, as a process on 127.0.0.1).
/// </summary>
public partial class WizardFlowTests
{
    /// <summary>
    /// Starts the service on a free port (it ends by itself after two minutes) and points the client at it.
    /// </summary>
    static Process StartRenewService()
    {
        var service = Process.Start(new ProcessStartInfo("timeout", $"120 dotnet \"{Path.Combine(AppContext.BaseDirectory, "RenewService.dll")}\" 0")
            { RedirectStandardOutput = true });
        RenewServiceClient.Host = "127.0.0.1";
        // ReadLine blocks until the service has written its first line, the port. Host and Port
        // are static, so they stay set for any later code in the same test process.
        RenewServiceClient.Port = int.Parse(service.StandardOutput.ReadLine());
        return service;
    }

    static async Task RunThroughService(Process service, SetupProgramInfo info, SetupAutoRunDetails details, string status)
    {
        // With UseRenewSvc set, the assertion below expects the service, not the test process, to
        // report the task it ran.
        details.UseRenewSvc = true;
        var run = new WizardRun(info, details);
        // The exec page is awaited before the finish page. Each Page call fails after WizardRun's
        // one-minute timeout if that page never appears.
        var exec = await run.Page<ExecViewModel>();
        var finish = await run.Page<FinishViewModel>();
        // The service writes each task it runs as one line holding a SetupTaskEnum name. Parsing
        // that line back checks that AutoStartType reached the service.
        Assert.Equal(details.AutoStartType, Enum.Parse<SetupTaskEnum>(service.StandardOutput.ReadLine()));
        // The service ran the task, and its status is the wizard's current action.
        Assert.Equal(status, exec.RunningAction);
        Assert.False(finish.ErrorExists);
        Assert.True(run.Vm.ExecutionSetupResults.Success);
    }

    [Fact]
    public async Task InstallUpdateFileAndStationSetupThroughTheRenewService()
    {
        using var service = StartRenewService();
        try
        {
            // The install comes first because the renew step below needs version 1.0 installed in
            // InstallDir.
            var install = Auto(SetupTaskEnum.Install);
            install.TargetDir = InstallDir;
            install.TargetGroup = "Group " + _id;
            await RunThroughService(service, SetupProgramInfo.Load(null, SetupDir), install, Msg.Install);
            var installed = Setup.GetProgramInfo(InstallDir);
            Assert.Equal("1.0", installed.ProgramVersionInstalled);
            Assert.Equal("Group " + _id, installed.TargetGroup);

            var renewDir = Path.Combine(_root, "renew");
            // The update distribution goes from 1.0 to 1.1, matching the version just installed.
            // It is zipped into a .rnw file whose name joins the id with both versions, e.g.
            // 1_0-1_1.
            WriteDistribution(renewDir, "1.1", "1.0", ("data/readme.txt", "text 1.1"));
            var renew = Auto(SetupTaskEnum.Renew);
            renew.RenewFileName = Path.Combine(_root, $"{_id}1_0-1_1.rnw");
            ZipFile.CreateFromDirectory(renewDir, renew.RenewFileName);
            // Loading with InstallDir as the installed folder lets the renew task find the 1.0
            // install it updates.
            await RunThroughService(service, SetupProgramInfo.Load(InstallDir, SetupDir), renew, Msg.Renew);
            Assert.Equal("text 1.1", File.ReadAllText(Path.Combine(InstallDir, "data", "readme.txt")));
            Assert.Equal("1.1", Setup.GetProgramInfo(InstallDir).ProgramVersionInstalled);

            WriteStationConfig();
            await RunThroughService(service, SetupProgramInfo.Load(null, SetupDir), Auto(SetupTaskEnum.CreateControlStand), Msg.StationSetup);
            Assert.True(File.Exists(Path.Combine(StationDir, "data", "readme.txt")));
        }
        finally
        {
            // Kill(true) ends the whole tree, both timeout and its dotnet child, so the service
            // does not keep running for the rest of its two minutes.
            service.Kill(true);
        }
    }

    [Fact]
    public void SetAbortEventStopsTheServiceTask()
    {
        using var service = StartRenewService();
        using var abort = new ServiceEvent("MileRex_" + Guid.NewGuid(), true);
        // The event is set before the task starts, so the service meets a cancel at once. The
        // assertions below expect a cancelled-by-user error and nothing installed.
        abort.Set();
        var ui = new UIInteractionClass(new ProgressInteractionAuto(), new UserQuestionsHandlerAuto());
        try
        {
            // The call runs synchronously. Its last argument, the event name, is how the service
            // finds the abort signal.
            new Executor().ExecuteFromRalvenorRenewService(SetupTaskEnum.Install, InstallDir, null, true, null, SetupDir, null, ui, null,
                MainFileShortcutLevel.None, abort.Name);
        }
        finally
        {
            service.Kill(true);
        }
        // This is checked after the kill. By then the executor has returned, and its messages must
        // show the cancellation as an error.
        Assert.Contains(ui.ResultMessagesHandler.Messages, m => m.Message == Msg.CancelledByUser && m.ResultMessageType == ResultMessageType.Error);
        Assert.False(File.Exists(Path.Combine(InstallDir, "data", "readme.txt")));
        Assert.False(Setup.GetProgramInfo(InstallDir).IsProgramInstalled);
    }
}
