using System.Diagnostics;

/// <summary>The server stand-in, started on a free loopback port for one test; with a storage
/// file it keeps its players there, else in memory.</summary>
public sealed class ServerRun : IDisposable {
    private readonly Process server;
    private readonly List<string> lines = new List<string>();
    public readonly string url;

    public ServerRun(string store = null) {
        var info = new ProcessStartInfo("dotnet") { RedirectStandardOutput = true, RedirectStandardInput = true };
        info.ArgumentList.Add(Path.Combine(AppContext.BaseDirectory, "GameServer.dll"));
        info.ArgumentList.Add("0");
        if (store != null) info.ArgumentList.Add(store);
        server = Process.Start(info);
        url = server.StandardOutput.ReadLine().Substring("listening ".Length).TrimEnd('/');
        // The first line was read synchronously, so the rest is read on a thread of its own.
        new Thread(() => { string line; while ((line = server.StandardOutput.ReadLine()) != null) lock (lines) lines.Add(line); }) { IsBackground = true }.Start();
    }

    /// <summary>The request lines the server has printed so far.</summary>
    public List<string> requests {
        get { lock (lines) return new List<string>(lines); }
    }

    public void Dispose() {
        server.Kill();
        server.WaitForExit();
    }
}
