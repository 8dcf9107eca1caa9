using System.Diagnostics;
using System.Text;
using System.Text.RegularExpressions;

/// <summary>
/// Runs the start (StoryGame.dll) as the player runs it: a data folder, commands on standard
/// input, the screen on standard output; frames take no real time (FRAME_LOOP_FAST).
/// </summary>
public static class GameRun {
    /// <summary>A closed loopback port: the game's server is down unless a test starts it.</summary>
    public const string NO_SERVER = "http://127.0.0.1:9";

    /// <summary>In-process tests too reach no address that the game names.</summary>
    [System.Runtime.CompilerServices.ModuleInitializer]
    internal static void noServerByDefault() {
        Environment.SetEnvironmentVariable("GAME_SERVER_URL", NO_SERVER);
    }

    public static string newDataFolder() {
        string path = Path.Combine(Path.GetTempPath(), "storygame-test-" + Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(path);
        return path;
    }

    /// <summary>Plays the commands on a launch of the game and returns what the screen printed;
    /// settings are more environment settings of the start (name, value).</summary>
    public static string play(string dataFolder, string commands, string serverUrl = NO_SERVER, params (string, string)[] settings) {
        var info = new ProcessStartInfo("dotnet") {
            RedirectStandardInput = true, RedirectStandardOutput = true, RedirectStandardError = true,
            StandardOutputEncoding = Encoding.UTF8, StandardErrorEncoding = Encoding.UTF8, StandardInputEncoding = new UTF8Encoding(false),
        };
        info.ArgumentList.Add(Path.Combine(AppContext.BaseDirectory, "StoryGame.dll"));
        info.ArgumentList.Add(dataFolder);
        info.Environment["FRAME_LOOP_FAST"] = "1";
        info.Environment["GAME_SERVER_URL"] = serverUrl;
        foreach ((string name, string value) in settings) {
            info.Environment[name] = value;
        }
        using Process game = Process.Start(info);
        var log = new StringBuilder();
        game.ErrorDataReceived += (_, e) => { lock (log) log.AppendLine(e.Data); };
        game.BeginErrorReadLine();
        Task<string> screen = game.StandardOutput.ReadToEndAsync();
        game.StandardInput.Write(commands.Replace("\r", "").Trim() + "\n");
        game.StandardInput.Close();
        if (!game.WaitForExit(120_000)) {
            game.Kill(true);
            throw new TimeoutException("the game did not end; log:\n" + log);
        }
        return screen.Result;
    }

    /// <summary>The screens that the look commands printed, in order: each from its scene's name
    /// (the "screen " before it cut off) to the next look, with what the commands between printed.</summary>
    public static string[] looks(string output) {
        return Regex.Split(output, @"^screen (?=\w+Scene\r?$)", RegexOptions.Multiline).Skip(1).ToArray();
    }
}
