using System.Text;
using Assets.Resources.Scripts.GameObjects.InterfaceShortScripts;
using Xunit;

/// <summary>
/// The game's server: analytics, the leaderboard and the reachability check, through the start
/// with the server stand-in on a free loopback port; then the rules they rest on.
/// </summary>
public class ServerTests {
    private const string SKIP = "click Пропустить\n";
    private const string SEND = "focus false\nwait 1\nfocus true\n";
    private const string RATING = "InterfaceControl.showHelpMessage 1\nwait 1\n";
    private static readonly HttpClient http = new HttpClient();

    /// <summary>Another phone: registers and uploads its nick, picture and total score.</summary>
    private static void seed(ServerRun server, string id, string nick, int score) {
        string register = http.GetStringAsync(server.url + "/api/v1/register/" + id + "?app_version=2.1.7").Result;
        Assert.Equal("registered", register);
        string batch = "{ \"events\":[{\"event_name\":\"player_info_set\", \"username\":\"" + nick + "\", \"image_id\":\"30\", \"cdate\":\"1\"}, "
            + "{\"event_name\":\"version_updated\", \"current_total_score\":\"" + score + "\", \"cdate\":\"2\"}]}";
        var answer = http.PostAsync(server.url + "/api/v1/event/" + id + "/batch", new StringContent(batch, Encoding.UTF8, "application/json")).Result;
        Assert.True(answer.IsSuccessStatusCode);
    }

    private static void seedPlayers(ServerRun server, int count, int scoreStep) {
        for (int i = 1; i <= count; i++) {
            seed(server, "phone" + scoreStep + "-" + i, "Игрок" + i, i * scoreStep);
        }
    }

    /// <summary>The server's request lines once the condition holds (its output is read aside).</summary>
    private static List<string> lines(ServerRun server, Func<List<string>, bool> done) {
        for (int i = 0; i < 50 && !done(server.requests); i++) {
            Thread.Sleep(100);
        }
        return server.requests;
    }

    private static List<string> events(string line) {
        return line.Split(' ').Last().Split(',').ToList();
    }

    private static List<string> scorePages(ServerRun server) {
        return server.requests.Where(l => l.Contains("/score/")).Select(l => l.Split("page=")[1].Split(' ')[0]).ToList();
    }

    private static bool registered(string data) {
        return SavedGame.prefs(data).Contains("\"USER_REGISTRATED\":\"sTrue\"");
    }

    [Fact]
    public void analyticsQueuesSavesRegistersOnceAndUploads() {
        string data = GameRun.newDataFolder();
        // The server is down: the events stay queued and are saved for the next try, over a corrupt file.
        File.WriteAllText(Path.Combine(data, "SUSPENDED_EVENTS.dat"), "corrupt");
        GameRun.play(data, SKIP + SEND + "quit");
        Assert.False(registered(data));
        Assert.Equal(new[] { "player_info_set", "SESSION" }, SavedGame.unsentEvents(data).Select(e => e.eventName));
        // The first session starts at the launch, when the phone gives the app focus.
        Assert.InRange(DateTime.Parse(SavedGame.unsentEvents(data)[1].parameters["start"], System.Globalization.CultureInfo.InvariantCulture), DateTime.Now.AddMinutes(-2), DateTime.Now);

        // The server is up: a passed quest forces the send; the device registers once and then
        // uploads the saved events with the new ones; a focus loss sends what came after.
        using (var server = new ServerRun()) {
            GameRun.play(data, "InterfaceControl.scenarioClick\nclick Планета Анунак\nclick Начать\nclick Взять снаряжение\n"
                + "click Отогнать зверя выстрелами\nclick Перевязать пилота\nclick Идти к скалам\nclick Закончить квест\nwait 1\n" + SEND + "quit", server.url);
            List<string> seen = lines(server, l => l.Count(x => x.Contains("/batch 200")) >= 2);
            Assert.Single(seen, l => l.StartsWith("GET /api/v1/register/") && l.Contains("?app_version=2.1.7 200"));
            List<string> batches = seen.Where(l => l.StartsWith("POST /api/v1/event/")).ToList();
            Assert.Equal(new[] { "player_info_set", "SESSION", "QUEST_STARTED", "QUEST_PASSED" }, events(batches[0]));
            Assert.Equal(new[] { "SESSION" }, events(batches[1]));
            Assert.All(batches, b => Assert.Contains("/batch 200 ", b));
            Assert.True(registered(data));
            Assert.Empty(SavedGame.unsentEvents(data));
        }

        // A server that does not know the device answers 403: no second register (the flag holds),
        // the batch goes back to the queue with SXSEND_EVENTS_ERROR and its code, and is saved.
        using (var server = new ServerRun()) {
            GameRun.play(data, SEND + "quit", server.url);
            List<string> seen = lines(server, l => l.Count >= 2);
            Assert.DoesNotContain(seen, l => l.Contains("/register/"));
            Assert.Contains(seen, l => l.Contains("/batch 403 SESSION"));
            List<AnalyticsClient.Event> left = SavedGame.unsentEvents(data);
            Assert.Contains(left, e => e.eventName == "SESSION");
            Assert.Contains(left, e => e.eventName == "SXSEND_EVENTS_ERROR" && e.parameters["code"] == "403");
        }
    }

    [Fact]
    public void leaderboardShowsThePlayersPageMovesThroughPagesAndTellsTheMove() {
        using var server = new ServerRun();
        seedPlayers(server, 24, 10);
        string data = GameRun.newDataFolder();
        // Moves stop at the first and last page; a typed page out of range or not a number is clamped.
        string screen = GameRun.play(data, SKIP + SEND + RATING + "look\nclick 21\nlook\nRatingPresenter.requestInfo 1\n"
            + "RatingPresenter.requestInfo -1\nlook\nRatingPresenter.requestInfo 0\nRatingPresenter.requestInfo -1\nRatingPresenter.requestInfo 1\n"
            + "RatingPresenter.requestInfo -2\ntype InputFieldPage 99\ntype InputFieldPage 1\nlook\ntype InputFieldPage 0\ntype InputFieldPage abc\n"
            + "RatingPresenter.buttonBackPressed\nlook\nquit", server.url);
        string[] shown = GameRun.looks(screen);
        // The player is 25th of 25: page 3, own row with the local nick and picture.
        Assert.StartsWith("RatingScene", shown[0]);
        Assert.Contains("input InputFieldPage: 3", shown[0]);
        Assert.Contains("text Position: 21\ntext Score: 40\nimage Image: 30\ntext Name: Игрок4", shown[0]);
        Assert.Contains("text Position: 25\ntext Score: 0\nimage Image: 61\ntext Name: " + PlayerNickSaver.DEFAUL_PLAYER_NICK, shown[0]);
        Assert.DoesNotContain("Position: 20", shown[0]);
        // A row's click opens the profile with the player's stats.
        Assert.Contains("Профиль игрока: Игрок4", shown[1]);
        Assert.Contains("text Name: Очки\ntext Value: 40", shown[1]);
        Assert.Contains("text Position: 11", shown[2]);
        Assert.Contains("input InputFieldPage: 2", shown[2]);
        Assert.DoesNotContain("Профиль игрока", shown[2]);
        Assert.Contains("text Position: 1\ntext Score: 240", shown[3]);
        Assert.StartsWith("ScenarioScene", shown[4]);
        Assert.Equal(new[] { "-1", "2", "1", "2", "3", "3", "1", "1", "1" }, scorePages(server));

        // Three players pass him: the next visit tells he fell by three positions.
        seedPlayers(server, 3, 5);
        screen = GameRun.play(data, RATING + "look\nquit", server.url);
        Assert.Contains("Со своего последнего визита, Вы упали в рейтинге на 3 позиции :(", screen);
        Assert.Contains("text Position: 28", screen);
    }

    [Fact]
    public void leaderboardWithoutPlayersOrForAnExcludedPlayer() {
        using var server = new ServerRun();
        string screen = GameRun.play(GameRun.newDataFolder(), SKIP + RATING + "look\n" + SEND + "quit", server.url);
        Assert.Contains("text Text: Временные неполадки на сервере", screen);
        Assert.Contains(lines(server, l => l.Any(x => x.Contains("/batch"))), l => l.Contains("/batch 200") && events(l).Contains("ERROR"));

        // Caught twice tampering (a clock set back and a balance no play reaches): the server leaves him out; the list is still shown.
        string caught = SavedGame.withSave(SavedGame.dataFolder("\"BOTTLE_SIZE\":\"i5\","), 0, 5000,
            new[] { SavedGame.scenario("ПЛАНЕТА АНУНАК", new[] { "Планета Анунак" }) }, quitTime: DateTime.Now.AddHours(11).ToString("s"));
        screen = GameRun.play(caught, SEND + RATING + "look\nquit", server.url);
        Assert.Contains("text Text: Рейтинг отключен", screen);
        Assert.Contains("text Position: 1\n", screen);
    }

    [Fact]
    public void internetCheckerAnswersFromTheServer() {
        // A page typed before any answer (the first change is the skipped one) is asked for as typed.
        const string CHECK = SKIP + RATING + "look\ntype InputFieldPage 2\ntype InputFieldPage 3\nwait 8\nlook\nquit";
        string url, screen;
        using (var server = new ServerRun()) {
            url = server.url;
            screen = GameRun.play(GameRun.newDataFolder(), CHECK, url);
        }
        Assert.DoesNotContain("Плохое соединение", screen);
        Assert.DoesNotContain("LoadingSymbol", screen);
        // Stopped: the board keeps loading, and after 7 seconds tells of a bad connection.
        string[] shown = GameRun.looks(screen = GameRun.play(GameRun.newDataFolder(), CHECK, url));
        Assert.Contains("image LoadingSymbol: loading", shown[0]);
        Assert.DoesNotContain("LoadingSymbol", shown[1]);
        Assert.Contains("text Text: Плохое соединение", shown[1]);
        Assert.Contains("input InputFieldPage: 3", shown[1]);
    }

    [Fact]
    public void serverKeepsItsPlayersOverARestart() {
        // A player of an earlier version whose nick ends in a backslash.
        string store = Path.Combine(GameRun.newDataFolder(), "game-server.json"), data = GameRun.newDataFolder();
        File.WriteAllText(Path.Combine(data, "PlayerPrefs.json"), """{"NICK":"sAnn\\","PICTURE":"s61","LAST_PLAYED_APP_VERSION":"s2.1.7","START_QUEST_PASSED":"sTrue"}""");
        using (var server = new ServerRun(store)) {
            seed(server, "phone1", "Игрок1", 40);
            GameRun.play(data, SEND + "quit", server.url);
            Assert.Contains(lines(server, l => l.Any(x => x.Contains("/batch"))), l => l.Contains("/batch 200"));
        }
        // Restarted on the same file: the device's batch is taken and both players are ranked.
        using (var server = new ServerRun(store)) {
            string screen = GameRun.play(data, SEND + RATING + "look\nquit", server.url);
            Assert.Contains(lines(server, l => l.Any(x => x.Contains("/batch"))), l => l.Contains("/batch 200 SESSION"));
            Assert.Contains("text Position: 1\ntext Score: 40\nimage Image: 30\ntext Name: Игрок1", screen);
            Assert.Contains("text Position: 2\ntext Score: 0\nimage Image: 61\ntext Name: Ann\\", screen);
            Assert.Contains("\"name\":\"Ann\\\\\"", http.GetStringAsync(server.url + "/api/v1/score/phone1?count=10&page=1").Result);
        }
    }
}
