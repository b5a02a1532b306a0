using System;
using System.Diagnostics;
using System.Net;
using System.Net.Sockets;
using System.Threading;

namespace Tests.Engine;

/// <summary>
/// An FTP server (pyftpdlib) on 127.0.0.1 over a folder, on a free port, answering once the
/// constructor returns. It ends by itself after two minutes even when the test run dies.
/// </summary>
public sealed class FtpServer : IDisposable
{
    private readonly Process _process;

    public FtpServer(string folder)
    {
        var listener = new TcpListener(IPAddress.Loopback, 0);
        listener.Start();
        var port = ((IPEndPoint)listener.LocalEndpoint).Port;
        listener.Stop();
        Url = $"ftp://127.0.0.1:{port}/";
        _process = Process.Start(new ProcessStartInfo("timeout", $"120 /usr/bin/python3 -m pyftpdlib -i 127.0.0.1 -p {port} -d {folder}") { RedirectStandardError = true });
        _process.BeginErrorReadLine();
        for (var i = 0; i < 100; i++, Thread.Sleep(100))
        {
            try
            {
                new TcpClient("127.0.0.1", port).Dispose();
                return;
            }
            catch (SocketException)
            {
            }
        }
        throw new TimeoutException("FTP server did not start");
    }

    public string Url { get; }

    public void Dispose()
    {
        _process.Kill(true);
        _process.Dispose();
    }
}
