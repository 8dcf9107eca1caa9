/*
 * Tests the game's update path and its helper calculators. Most facts build a player data folder
 * through SavedGame, run the game through GameRun with scripted input, then check the screen text,
 * the rewritten save and the prefs. Other facts call library code in process after the shared
 * engine setup held in the lazy field. The first-quest table ties each scenario name given to
 * dataFolder to its opening quest.
 */
using Assets.Resources.Scripts.Controls;
using Assets.Resources.Scripts.GameObjects.DeserializeClasses.till213;
using Assets.Resources.Scripts.SaveLoad;
using Assets.Resources.Scripts.Sources;
using Resources.Scripts.UpdateContent.UpdateScripts;
using Xunit;

/// <summary>
/// New content on update, the game-logic update at launch, the library calls and their rules.
/// In-process tests here set the engine's data folder and resources root (EngineHost.setup).
/// </summary>
[Collection("engine")]
public class UpdateTests {
    private const string NEW_SCENARIO = "ТАЙНОЕ БЕЗМОЛВИЕ";
    /// <summary>
    /// Each scenario name maps to the one quest its saved copy starts with; dataFolder looks names
    /// up here, so a name missing from it throws KeyNotFoundException.
    /// </summary>
    private static readonly Dictionary<string, string> FIRST_QUEST = new Dictionary<string, string> {
        {"ПЛАНЕТА АНУНАК", "Планета Анунак"}, {"ПОСЛЕДНИЙ КОНФЕДЕРАТ", "Конфедерат"}, {NEW_SCENARIO, "Предыстория рождения"}
    };

    /// <summary>A data folder as a player of that version leaves it: prefs and a save.</summary>
    private static string dataFolder(string version, int ink, int money, string limits, params string[] scenarios) {
        // Each scenario is written with its first quest only, a 1 and two attempts; limits carries
        // extra prefs entries as raw fragments, each ending in a comma, as the facts pass them.
        return SavedGame.withSave(SavedGame.dataFolder(limits, version), ink, money,
            scenarios.Select(name => SavedGame.scenario(name, new[] { FIRST_QUEST[name] }, 1, attempts: 2)).ToArray());
    }

    private static GameDataFrom213 saved(string path) {
        // Reads back the save the game wrote under SaveLoader.FILE_NAME as GameDataFrom213.
        return SavedGame.read<GameDataFrom213>(path, SaveLoader.FILE_NAME);
    }

    private static string[] savedNames(string path) {
        // Names in saved order, so the facts comparing whole arrays check both order and
        // duplicates.
        return saved(path).scenarios.Select(s => s.name).ToArray();
    }

    /// <summary>
    /// Runs on first Value only: sets engine version 2.1.7, the bundle id, the resources root
    /// beside the test binaries and a fresh data folder, and returns that folder so saved files can
    /// be checked on disk.
    /// </summary>
    private static readonly Lazy<string> engine = new Lazy<string>(() => {
        string path = GameRun.newDataFolder();
        UnityEngine.EngineHost.setup("2.1.7", "com.example.storygame", Path.Combine(AppContext.BaseDirectory, "Resources"), path);
        return path;
    });

    [Fact]
    public void olderSaveGainsTheUpdateScenarioOnceWithItsQuests() {
        // Data from 2.1.6 should gain the new scenario at launch, placed first, with both of its
        // quests, and the prefs should record 2.1.7 as last played.
        string older = dataFolder("2.1.6", 5, 20, "", "ПЛАНЕТА АНУНАК", "ПОСЛЕДНИЙ КОНФЕДЕРАТ");
        string screen = GameRun.play(older, "click Играть\nlook\nquit");
        Assert.Contains("text ScenarioName: " + NEW_SCENARIO, screen);
        Assert.Contains("button Quest(Clone) [Предыстория рождения]", screen);
        Assert.Contains("button Quest(Clone) [За стенами замка]", screen);
        Assert.Equal(new[] { NEW_SCENARIO, "ПЛАНЕТА АНУНАК", "ПОСЛЕДНИЙ КОНФЕДЕРАТ" }, savedNames(older));
        // Index 0 is the added scenario; it holds two quests, where the saved ones hold one.
        Assert.Equal(2, saved(older).scenarios[0].quests.Length);
        Assert.Contains("\"LAST_PLAYED_APP_VERSION\":\"s2.1.7\"", SavedGame.prefs(older));

        // Data already at 2.1.7 gets no new content, so the list stays as written.
        string current = dataFolder("2.1.7", 5, 20, "", "ПЛАНЕТА АНУНАК");
        GameRun.play(current, "quit");
        Assert.Equal(new[] { "ПЛАНЕТА АНУНАК" }, savedNames(current));

        // An older save that already holds the scenario keeps one copy (ScenarioObjFrom213 compares by name).
        string holding = dataFolder("2.1.6", 5, 20, "", "ПЛАНЕТА АНУНАК", NEW_SCENARIO);
        GameRun.play(holding, "quit");
        Assert.Equal(new[] { NEW_SCENARIO, "ПЛАНЕТА АНУНАК" }, savedNames(holding));
    }

    [Fact]
    public void launchCutsCheatedBalancesAndWarns() {
        // Ink 600 and money 5000 with bottle size 1000 and reload 10, and no purchase flag, count
        // as a violation: the launch warns, sets both balances to 0, and rewrites bottle size to
        // 20 and reload to 1800.
        string data = dataFolder("2.1.7", 600, 5000, "\"BOTTLE_SIZE\":\"i1000\",\"TIME_RELOAD\":\"i10\",", "ПЛАНЕТА АНУНАК");
        string screen = GameRun.play(data, "look\nquit");
        Assert.Contains("text Text: Обнаружено нарушение", screen);
        Assert.Contains("text IncText: 0/20", screen);
        Assert.Contains("text MoneyText: 0 x", screen);
        Assert.Contains("\"BOTTLE_SIZE\":\"i20\"", SavedGame.prefs(data));
        Assert.Contains("\"TIME_RELOAD\":\"i1800\"", SavedGame.prefs(data));
        Assert.Equal(0, saved(data).money);
        Assert.Equal(0, saved(data).inc);

        // A player who bought essence keeps it.
        string paying = dataFolder("2.1.7", 5, 5000, "\"PURCHASING_PLAYER\":\"sTrue\",", "ПЛАНЕТА АНУНАК");
        // With the purchasing flag set, the same 5000 money is shown unchanged.
        Assert.Contains("text MoneyText: 5000 x", GameRun.play(paying, "look\nquit"));

        // A damaged save with no backup: the launch warns and starts from the first-start data, the bought bottle kept.
        string damaged = dataFolder("2.1.7", 3, 5000, "\"BOTTLE_SIZE\":\"i20\",\"TIME_RELOAD\":\"i1800\",", "ПЛАНЕТА АНУНАК");
        // Plain text in place of the save makes it unreadable, forcing the load error path; the
        // screen then shows 5 of 20 ink and 20 money rather than the saved 3 and 5000.
        File.WriteAllText(Path.Combine(damaged, SaveLoader.FILE_NAME), "damaged");
        screen = GameRun.play(damaged, "look\nquit");
        Assert.Contains("text Text: Возникла ошибка при загрузке данных игры", screen);
        Assert.Contains("text IncText: 5/20", screen);
        Assert.Contains("text MoneyText: 20 x", screen);
    }

    [Fact]
    public void libraryCallsSaveLoadTextsAndFps() {
        string folder = engine.Value;
        bool fellBack = false;
        // A missing file makes load call the fallback and return its value; the flag proves the
        // fallback ran.
        Assert.Equal(new List<string> { "нет" }, UniversalSaveLoad.load("absent.dat", () => { fellBack = true; return new List<string> { "нет" }; }));
        Assert.True(fellBack);
        UniversalSaveLoad.save(new Dictionary<string, int> { {"ключ", 3} }, "any.dat");
        // Saves land in the data folder the engine setup returned.
        Assert.True(File.Exists(Path.Combine(folder, "any.dat")));
        // The file now exists, so load must not reach this fallback, which would throw.
        Assert.Equal(3, UniversalSaveLoad.load<Dictionary<string, int>>("any.dat", () => throw new Exception("no fallback"))["ключ"]);
    }

    [Fact]
    public void updateListVersionWindow() {
        _ = engine.Value;
        // Versions are passed as integers; 216 to 217 yields just the new scenario with its two
        // quests in order.
        var added = UpdateContentControl.getListOfNewContent(216, 217);
        Assert.Equal(NEW_SCENARIO, Assert.Single(added).name);
        Assert.Equal(new[] { "Предыстория рождения", "За стенами замка" }, added.First.Value.quests.Select(q => q.name));
        // A wide window still yields that single entry, while a window ending at 216 or one with
        // both ends at 217 yields none.
        Assert.Single(UpdateContentControl.getListOfNewContent(100, 300));
        Assert.Empty(UpdateContentControl.getListOfNewContent(217, 217));
        Assert.Empty(UpdateContentControl.getListOfNewContent(200, 216));
    }

    [Fact]
    public void scoreCalculatorCapsAttemptsAndRejectsBadDifficulty() {
        // First attempt at difficulty 3 scores 300 and the fourth 210; at difficulty 5 attempts 10
        // and 25 both score 50, so the drop stops at a floor.
        Assert.Equal(300, ScoreCalculator.getScore(1, 3));
        Assert.Equal(210, ScoreCalculator.getScore(4, 3));
        Assert.Equal(50, ScoreCalculator.getScore(10, 5));
        Assert.Equal(50, ScoreCalculator.getScore(25, 5));
        // Difficulty 0 for getScore and 6 for getMaxScore must throw exactly Exception, not a
        // subtype.
        Assert.Throws<Exception>(() => ScoreCalculator.getScore(1, 0));
        Assert.Throws<Exception>(() => ScoreCalculator.getMaxScore(6));
    }

    [Fact]
    public void questDelayCalculatorStepsAndNegativeAttempt() {
        // Delays for attempts 0 to 8 rise from 0 to 18000 and hold at 18000 from attempt 7 on.
        Assert.Equal(new[] { 0, 15, 60, 300, 1200, 3600, 10800, 18000, 18000 },
            Enumerable.Range(0, 9).Select(QuestDelayCalculator.getDelayTime));
        Assert.Throws<Exception>(() => QuestDelayCalculator.getDelayTime(-1));
    }

    [Fact]
    public void statModifierRejectsARepeatedName() {
        // checkAndChangeItem records the item twice: a check of -2 and a change of +2.
        var modifier = new StatModifier().checkAndChangeItem("ключ", 2).changeStat(TStats.Strength, 1);
        Assert.Equal(-2, modifier.checkingItems["ключ"]);
        Assert.Equal(2, modifier.changedItems["ключ"]);
        // A name already used, whether the stat set by enum or the item, throws ArgumentException
        // on a second change; reset clears them so the item can be changed again.
        Assert.Throws<ArgumentException>(() => modifier.changeStat("Strength", 2));
        Assert.Throws<ArgumentException>(() => modifier.changeItem("ключ", 1));
        modifier.reset().changeItem("ключ", 1);
        Assert.Equal(1, modifier.changedItems["ключ"]);
    }
}
