using System;
using System.Diagnostics;
using System.Net;
using System.Net.Sockets;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// The stand-in server on a free loopback port, with the users ann, bob and cyd.
public class Server : IDisposable
{
    public string url;
    Process process;

    public Server()
    {
        // Port 0 lets the system pick a free port, and the listener is stopped so the server can
        // bind it.
        var listener = new TcpListener(IPAddress.Loopback, 0);
        listener.Start();
        int port = ((IPEndPoint)listener.LocalEndpoint).Port;
        listener.Stop();
        process = Launch("WatchlistServer.dll", port + " ann:pw1 bob:pw2 cyd:pw3", null);
        // Waits for the "listening" line, so the server is up before any request.
        process.StandardOutput.ReadLine();
        url = "http://127.0.0.1:" + port;
    }

    public static Process Launch(string dll, string args, string configHome, string locale = null)
    {
        var info = new ProcessStartInfo("dotnet", dll + " " + args);
        info.WorkingDirectory = AppContext.BaseDirectory;
        info.RedirectStandardInput = info.RedirectStandardOutput = info.RedirectStandardError = true;
        if (configHome != null)
            info.Environment["XDG_CONFIG_HOME"] = configHome;
        if (locale != null)
            info.Environment["LC_ALL"] = locale;
        return Process.Start(info);
    }

    public void Dispose()
    {
        process.Kill();
    }
}
