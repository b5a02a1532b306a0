// Stand-in for the Windows renew service (the service that runs setup tasks for the wizard), which
// cannot be had here. It listens on 127.0.0.1 at the port of its command line (RenewServiceClient.Port
// when none is given; 0 lets the system choose) and prints the port, then each task it runs. One
// connection at a time: it reads one RenewServiceRequest line, runs install, station setup or update
// file with the same engine code the wizard runs in-process (MileRex.Impl.Setup) on an automatic
// interaction, sends each result message, status and progress back as a RenewServiceAnswer line, and
// closes the connection.
// A set abort event (RenewServiceRequest.AbortEventName) cancels the task at its next progress step.
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text.Json;
using MileRex.Impl;
using MileRex.Model.Shared;
using MileRex.Model.Shared.Localization;
using MileRex.Model.Shared.MMServices.RenewService;
using MileRex.Model.Shared.MMServices.RenewService.Events;
using MileRex.Model.Shared.UIInteraction;
using MileRex.Model.Shared.UIInteraction.ForAuto;
using MileRex.Model.Shared.UIInteraction.MessagesHandler;

namespace RenewService;

public static class Program
{
    public static void Main(string[] args)
    {
        var listener = new TcpListener(IPAddress.Loopback, args.Length > 0 ? int.Parse(args[0]) : RenewServiceClient.Port);
        listener.Start();
        Console.WriteLine(((IPEndPoint)listener.LocalEndpoint).Port);
        while (true)
        {
            using var client = listener.AcceptTcpClient();
            using var stream = client.GetStream();
            try
            {
                var line = new StreamReader(stream).ReadLine();
                // The wizard's check that the service answers connects and sends nothing.
                if (line != null)
                {
                    Run(JsonSerializer.Deserialize<RenewServiceRequest>(line), new StreamWriter(stream) { AutoFlush = true });
                }
            }
            catch (IOException)
            {
                // The wizard went away; the next one is served.
            }
        }
    }

    private static void Run(RenewServiceRequest request, StreamWriter writer)
    {
        Console.WriteLine(request.Task);
        void Send(RenewServiceAnswer answer) => writer.WriteLine(JsonSerializer.Serialize(answer));

        var progress = new ProgressInteractionAuto();
        var ui = new UIInteractionClass(progress, new UserQuestionsHandlerAuto());
        var abortEvent = string.IsNullOrEmpty(request.AbortEventName) ? null : new ServiceEvent(request.AbortEventName);
        progress.OnApplyReportProgress += value =>
        {
            // The automatic questions handler confirms the cancel.
            if (abortEvent?.IsSet == true && !progress.IsCancelled)
            {
                progress.RequestCancel(Msg.CancelledByUser, IntPtr.Zero);
            }
            Send(new RenewServiceAnswer { Action = ExecAction.Progress, Message = value.ToString() });
        };
        progress.ExecutionActionOnPropertyChange = () => Send(new RenewServiceAnswer { Action = ExecAction.SplashInfo, Message = progress.ExecutionActionMessage.Message });
        ui.ResultMessagesHandler.NewMessage += m => Send(new RenewServiceAnswer { Type = m.ResultMessageType, Message = m.Message });

        var setup = new Setup(RunMode.Interactive, request.ShortcutLevel, request.GrantUserAccess ?? true, true, request.AutoRenewCheckOn ?? true, ui);
        switch (request.Task)
        {
            case SetupTaskEnum.Install:
                setup.RunSetup(request.Param1, request.StartDirectory, false, false, false, request.MileRexPath, request.Param2, request.GrantUserAccess ?? false);
                break;
            case SetupTaskEnum.CreateControlStand:
                setup.RunStationSetup(request.Param1);
                break;
            case SetupTaskEnum.Renew:
                setup.RunRenew(request.CurInstallDirectory, request.Param1);
                break;
            default:
                Send(new RenewServiceAnswer { Type = ResultMessageType.Error, Message = $"The renew service does not run {request.Task}." });
                break;
        }
        // An aborted task has not done its work: the wizard counts it as failed, as a cancel in its own process.
        if (progress.IsCancelled)
        {
            Send(new RenewServiceAnswer { Type = ResultMessageType.Error, Message = Msg.CancelledByUser });
        }
    }
}
