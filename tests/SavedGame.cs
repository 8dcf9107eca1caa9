using System.Runtime.Serialization.Formatters.Binary;
using Assets.Resources.Scripts.GameObjects.DeserializeClasses.till213;
using Assets.Resources.Scripts.SaveLoad;

/// <summary>
/// A data folder as an earlier launch leaves it: the prefs file and the game's save (written with
/// BinaryFormatter as SaveLoader writes it); and what the game wrote there, read back.
/// </summary>
public static class SavedGame {
    /// <summary>A new data folder with the prefs of an earlier launch of that version (the prologue
    /// passed, the player's info asked) and more: JSON entries, each followed by a comma, each stored
    /// value led by its type letter (s, i, f).</summary>
    public static string dataFolder(string morePrefs = "", string version = "2.1.7") {
        string path = GameRun.newDataFolder();
        File.WriteAllText(Path.Combine(path, "PlayerPrefs.json"), "{" + morePrefs + "\"LAST_PLAYED_APP_VERSION\":\"s" + version
            + "\",\"START_QUEST_PASSED\":\"sTrue\",\"USER_INFO_ALREADY_FORCED\":\"sTrue\"}");
        return path;
    }

    /// <summary>Writes a save of this version into the data folder: that ink and essence, these
    /// scenarios, the ink timer's seconds left and the quit time (now if not given).</summary>
    public static string withSave(string path, int ink, int money, ScenarioObjFrom213[] scenarios, int timer = 7200, string quitTime = null) {
        write(path, new GameDataFrom213(quitTime ?? DateTime.Now.ToString("s"), timer, ink, money, null) { scenarios = scenarios });
        return path;
    }

    /// <summary>A scenario of the save with these quests, the first `passed` of them passed after
    /// `attempts` attempts each.</summary>
    public static ScenarioObjFrom213 scenario(string name, string[] quests, int passed = 0, int attempts = 1) {
        return new ScenarioObjFrom213(name, 0) {
            quests = quests.Select((q, i) => new QuestObjFrom213(i + 1, q, i < passed ? attempts : 0, (i < passed).ToString(), null, null)).ToArray()
        };
    }

    /// <summary>Writes a save object (of this version or an older one) as the game's save file.</summary>
    public static void write(string path, object save) {
        using (FileStream file = File.Create(Path.Combine(path, SaveLoader.FILE_NAME))) {
            new BinaryFormatter().Serialize(file, save);
        }
    }

    /// <summary>A file the game wrote into the data folder with BinaryFormatter.</summary>
    public static T read<T>(string path, string fileName) {
        using (FileStream file = File.OpenRead(Path.Combine(path, fileName))) {
            return (T)new BinaryFormatter().Deserialize(file);
        }
    }

    /// <summary>
    /// The unsent analytics events the game saved in the data folder (the file's name is written out:
    /// reading AnalyticsClient's statics here would fix ServerSettings.SERVER_URL for this test process).
    /// </summary>
    public static List<AnalyticsClient.Event> unsentEvents(string path) {
        return read<AnalyticsClient.AnalyticData>(path, "SUSPENDED_EVENTS.dat").unsendedEventList;
    }

    /// <summary>The prefs file's text.</summary>
    public static string prefs(string path) {
        return File.ReadAllText(Path.Combine(path, "PlayerPrefs.json"));
    }
}
