using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;

// Runs the stand-in server from stubs/KFdEscurServer as its own mono process.
public class Server : IDisposable
{
    readonly Process process;
    readonly List<string> lines = new List<string>();

    public static string FreePort()
    {
        // Port 0 lets the OS pick a free loopback port, which is read back and released.
        TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
        listener.Start();
        int port = ((IPEndPoint)listener.LocalEndpoint).Port;
        listener.Stop();
        return port.ToString();
    }

    public Server() : this(FreePort(), "ana") { }

    internal Server(string port, params string[] users)
    {
        Port = port;
        string exe = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "KFdEscurServer.exe");
        process = Process.Start(new ProcessStartInfo("mono", "\"" + exe + "\" " + port + " " + string.Join(" ", users))
        {
            UseShellExecute = false, RedirectStandardInput = true, RedirectStandardOutput = true
        });
        // Lines arrive on another thread, hence the lock shared with WaitFor.
        process.OutputDataReceived += (sender, e) => { if (e.Data != null) lock (lines) lines.Add(e.Data); };
        process.BeginOutputReadLine();
        WaitFor("Listening on");
    }

    public string Port { get; private set; }

    public bool WaitFor(string text)
    {
        // It makes 100 tries 100 ms apart, about ten seconds, before it returns false.
        for (int i = 0; i < 100; i++)
        {
            lock (lines)
            {
                if (lines.Any(line => line.Contains(text))) return true;
            }
            Thread.Sleep(100);
        }
        return false;
    }

    public void Dispose()
    {
        process.StandardInput.Close();
        process.WaitForExit();
    }
}
