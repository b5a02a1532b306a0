using System;
using System.IO;
using System.Net.Sockets;
using System.Text.Json;
using MileRex.Model.Shared.Enums;
using MileRex.Model.Shared.UIInteraction;
using MileRex.Model.Shared.UIInteraction.Base;
using MileRex.Model.Shared.UIInteraction.MessagesHandler;

namespace MileRex.Model.Shared.MMServices.RenewService;

/// <summary>
/// Client of the renew service, which runs setup tasks with its own rights on this machine. A
/// request is one JSON line; the service answers with one JSON line per message until it closes
/// the connection.
/// </summary>
public static class RenewServiceClient
{
    /// <summary>
    /// Where the service listens on this machine.
    /// </summary>
    public static string Host { get; set; } = "127.0.0.1";
    public static int Port { get; set; } = 48651;

    /// <summary>
    /// The tasks the service runs: install, station setup and update files.
    /// </summary>
    public static bool ShouldUseServer(SetupTaskEnum task, string programId, string directory, bool useRenewSvc)
    {
        if (!useRenewSvc || task is not (SetupTaskEnum.Install or SetupTaskEnum.CreateControlStand or SetupTaskEnum.Renew)
            || string.IsNullOrEmpty(programId) || string.IsNullOrEmpty(directory))
        {
            return false;
        }
        try
        {
            using var client = new TcpClient();
            return client.ConnectAsync(Host, Port).Wait(TimeSpan.FromSeconds(2));
        }
        catch (Exception)
        {
            return false;
        }
    }

    /// <summary>
    /// Sends the request and hands each answer on: a result message to the result messages, a
    /// status or progress to the progress.
    /// </summary>
    public static void Run(RenewServiceRequest request, UIInteractionClass ui)
    {
        using var client = new TcpClient(Host, Port);
        using var stream = client.GetStream();
        using var writer = new StreamWriter(stream) { AutoFlush = true };
        using var reader = new StreamReader(stream);
        writer.WriteLine(JsonSerializer.Serialize(request));
        string line;
        while ((line = reader.ReadLine()) != null)
        {
            var answer = JsonSerializer.Deserialize<RenewServiceAnswer>(line);
            if (answer.Type.HasValue)
            {
                ui.ResultMessagesHandler.HandleMessage(answer.Message, answer.Type.Value);
            }
            else
            {
                ui.HandleMessage(new ExecActionMessage(answer.Action, answer.Message));
            }
        }
    }
}

/// <summary>
/// A task for the renew service, with the parameters of the setup run.
/// </summary>
public class RenewServiceRequest
{
    public SetupTaskEnum Task { get; set; }
    public string Param1 { get; set; }
    public string Param2 { get; set; }
    public bool? AutoRenewCheckOn { get; set; }
    public bool? GrantUserAccess { get; set; }
    public string StartDirectory { get; set; }
    public string CurInstallDirectory { get; set; }
    public string MileRexPath { get; set; }
    public MainFileShortcutLevel ShortcutLevel { get; set; }
    /// <summary>Name of the ServiceEvent the service watches to abort the task.</summary>
    public string AbortEventName { get; set; }
}

/// <summary>
/// One answer of the renew service: a result message when Type is set, otherwise a status or
/// progress.
/// </summary>
public class RenewServiceAnswer
{
    public ResultMessageType? Type { get; set; }
    public ExecAction Action { get; set; }
    public string Message { get; set; }
}
