/*
 * Checks the main screen end to end: each test writes a data folder with prefs and usually a save
 * through SavedGame, plays a command script with GameRun.play, and asserts on screens, sounds,
 * prefs and the requests a ServerRun logged. A folder keeps its state between plays, so relaunch,
 * backup and once-only bonuses are checked by playing the same folder twice. The helpers give a
 * post-tutorial prefs set, a two-scenario save and a key/value prefs check. The last tests pin the
 * ink timer's arithmetic with worked cases, both while playing and for time spent away.
 */
using System.Text.Json;
using Assets.Resources.Scripts.GameObjects.InterfaceShortScripts;
using Assets.Resources.Scripts.SaveLoad;
using Xunit;

/// <summary>
/// The main screen's jobs from the start: first start, save and relaunch, browsing, the pass for a
/// paid scenario, the quest list, settings and extras, ink; then the rules they rest on.
/// </summary>
public class StartTests {
    private const string ANUNAK = "ПЛАНЕТА АНУНАК";
    private const string CONFEDERATE = "ПОСЛЕДНИЙ КОНФЕДЕРАТ";
    /// <summary>
    /// Quests unlock in this order from the first; with one passed, the second opens and the third
    /// stays locked.
    /// </summary>
    private static readonly string[] ANUNAK_QUESTS = { "Планета Анунак", "Ночные страхи", "Остывший след" };

    /// <summary>Prefs as an earlier launch leaves them (the prologue skipped, the tutorial done).</summary>
    private static string dataFolder(string version = "2.1.7", string reload = "7200") {
        // Prefs values carry a type prefix (s, i, f), and reload is spliced in as the integer text
        // of TIME_RELOAD; the version tells which release wrote the folder, which the conversion
        // test depends on.
        return SavedGame.dataFolder("\"FIRST_START\":\"sFalse\",\"BOTTLE_SIZE\":\"i5\",\"TIME_RELOAD\":\"i" + reload
            + "\",\"MUSIC_VOLUME\":\"f0.3\",\"SOUNDS_VOLUME\":\"f0.3\",", version);
    }

    /// <summary>A save of this version: ПЛАНЕТА АНУНАК with its first quests passed (2 attempts
    /// each, 180 points for the first) and ПОСЛЕДНИЙ КОНФЕДЕРАТ.</summary>
    private static string withSave(string path, int ink, int money, int passed = 0, int timer = 7200, string quitTime = null) {
        // passed counts the first quests of ПЛАНЕТА АНУНАК as passed; ПОСЛЕДНИЙ КОНФЕДЕРАТ is the
        // paid scenario with one quest; quitTime, when given, is a local time in sortable "s"
        // format.
        return SavedGame.withSave(path, ink, money, new[] {
            SavedGame.scenario(ANUNAK, ANUNAK_QUESTS, passed, attempts: 2), SavedGame.scenario(CONFEDERATE, new[] { "Конфедерат" })
        }, timer, quitTime);
    }

    /// <summary>Asserts the prefs file holds these, given as key, stored value, key, stored value...</summary>
    private static void assertPrefs(string path, params string[] pairs) {
        // Values are compared as stored strings, prefix included; an absent key yields null, so
        // passing null asserts the key was never written. An odd count of arguments throws
        // IndexOutOfRangeException at the last key.
        var saved = JsonSerializer.Deserialize<Dictionary<string, string>>(SavedGame.prefs(path));
        for (int i = 0; i < pairs.Length; i += 2) {
            Assert.Equal(pairs[i + 1], saved.GetValueOrDefault(pairs[i]));
        }
    }

    [Fact]
    public void firstStartShowsTheGameTheOfferAndTheTutorial() {
        using var server = new ServerRun();
        string data = GameRun.newDataFolder();
        // The tutorial's tips: those that highlight a button of the screen advance by that button.
        string tips = string.Join("\nlook\n", "NTTNNNNNNTN".Select(t => t == 'N' ? "click ButtonNextTip" : "click ButtonTip"));
        string output = GameRun.play(data, "look\nclick Пропустить\nlook\n" + tips + "\nlook\n"
            + "click Начать свою историю!\nlook\nfocus false\nwait 1\nquit", server.url);
        string[] screens = GameRun.looks(output);
        Assert.Contains("sound MusicObjectContainer: planet_anunak", output);
        Assert.Contains("text Text: Как все началось...", screens[0]);
        // A new player starts at score 0, 5 of 5 ink and 20 essence on the first scenario.
        foreach (string shown in new[] { "text ScenarioName: " + ANUNAK, "text AutorName: автор: Михаил (Орион)", "text ScenarioScore: 0",
                "text ScoreText: 0", "text IncText: 5/5", "text MoneyText: 20 x", "image BackgroundImage: planet_anunak" }) {
            Assert.Contains(shown, screens[0]);
        }
        Assert.DoesNotContain("Как все началось", screens[1]);
        Assert.Contains("text Text: Добро пожаловать в мир свободы", screens[1]);
        Assert.Contains("text Text: Попробуйте переключить текущий портал", screens[2]);
        // Checked over all screens, so the tip that shows the list isn't tied to one index.
        Assert.Contains(screens, s => s.Contains("Это все истории для выбранного портала") && s.Contains("[Предыстория рождения]"));
        Assert.Contains("text Text: Ах да! Загляните в магазин", screens[12]);
        Assert.Contains("button ButtonNextTip [Начать свою историю!]", screens[12]);
        // The final button ends the tutorial.
        Assert.DoesNotContain("ButtonNextTip", screens[13]);
        // NEED_SHOP_LEARNING True here is what makes a first shop visit run its tutorial.
        assertPrefs(data, "GENDER", "s1", "PREFERRED_GENRE", "s6", "NICK", "s" + PlayerNickSaver.DEFAUL_PLAYER_NICK,
            "START_QUEST_PASSED", "sTrue", "FIRST_START", "sFalse", "TEXT_SIZE", "i45", "BOTTLE_SIZE", "i5", "TIME_RELOAD", "i7200",
            "LAST_PLAYED_APP_VERSION", "s2.1.7", "NEED_SHOP_LEARNING", "sTrue");
        Assert.Contains(server.requests, r => r.Contains("/batch 200") && r.Contains("player_info_set"));
    }

    [Fact]
    public void relaunchShowsTheSavedGameAndFallsBackToTheBackup() {
        // One passed quest gives 180 points; the first play claims the 30 love bonus, so 77 + 30 =
        // 107 must survive the relaunch.
        string data = withSave(dataFolder(), 3, 77, 1);
        GameRun.play(data, "InterfaceControl.showLoveMessage\nquit");
        string screen = GameRun.play(data, "InterfaceControl.scenarioClick\nlook\nquit");
        foreach (string shown in new[] { "text MoneyText: 107 x", "text IncText: 3/5", "text ScoreText: 180", "text ScenarioScore: 180", "text TextScore: 180" }) {
            Assert.Contains(shown, screen);
        }
        // A play leaves a backup beside the main save.
        Assert.True(File.Exists(Path.Combine(data, SaveLoader.BACKUP_FILE_NAME)));

        // Damaging the main save makes the next launch report a load error and read the backup,
        // still 107 and 180.
        File.WriteAllText(Path.Combine(data, SaveLoader.FILE_NAME), "damaged");
        screen = GameRun.play(data, "look\nquit");
        Assert.Contains("text Text: Возникла ошибка при загрузке данных игры", screen);
        Assert.Contains("text MoneyText: 107 x", screen);
        Assert.Contains("text ScoreText: 180", screen);
    }

    [Fact]
    public void olderVersionsAreConvertedPaidOnceAndReportedOnce() {
        using var server = new ServerRun();
        // A 2.1.3 save (SaveLoader.GameData): converted, and the pass to the paid scenario granted.
        string old = dataFolder("2.1.3");
        // A 2.1.3 save in the old GameData shape; its last two arguments surface as 4/5 ink and 60
        // essence.
        SavedGame.write(old, new SaveLoader.GameData(DateTime.Now.ToString("s"), 7200, 4, 60) {
            scenarios = new[] {
                new SaveLoader.ScenarioObj(ANUNAK, "", 0, "", "", false, "") {
                    quests = new[] { new SaveLoader.QuestObj(1, ANUNAK_QUESTS[0], 2, 0, "True", null, "", "", "") }
                },
                new SaveLoader.ScenarioObj(CONFEDERATE, "", 0, "", "", false, "") {
                    quests = new[] { new SaveLoader.QuestObj(1, "Конфедерат", 0, 0, "False", null, "", "", "") }
                }
            }
        });
        // The update's new scenario comes first, so the paid one is two steps on.
        string screen = GameRun.play(old, "InterfaceControl.switchScenario 2\nlook\nfocus false\nwait 1\nquit", server.url);
        // Conversion keeps score, ink and essence.
        foreach (string shown in new[] { "text ScoreText: 180", "text IncText: 4/5", "text MoneyText: 60 x", "text ScenarioName: " + CONFEDERATE }) {
            Assert.Contains(shown, screen);
        }
        // Играть instead of a price: the pass to the paid scenario is granted.
        Assert.Contains("button ButtonOpenScenario [Играть]", screen);
        Assert.DoesNotContain("text Text: 350", screen);
        // The pass is stored under the scenario's title as its prefs key.
        assertPrefs(old, CONFEDERATE, "sTrue", "LAST_PLAYED_APP_VERSION", "s2.1.7");
        GameRun.play(old, "look\nfocus false\nwait 1\nquit", server.url);
        // Two launches of the converted folder report version_updated only once.
        Assert.Single(server.requests, r => r.Contains("version_updated"));

        // The last version 2.1.4 pays the 100 bonus once.
        string bonus = withSave(dataFolder("2.1.4"), 5, 20);
        // 20 + 100 = 120 on the first launch from 2.1.4.
        screen = GameRun.play(bonus, "look\nquit");
        Assert.Contains("text Amount: +100", screen);
        Assert.Contains("text MoneyText: 120 x", screen);
        // The second launch finds the version current and pays nothing.
        screen = GameRun.play(bonus, "look\nquit");
        Assert.DoesNotContain("+100", screen);
        Assert.Contains("text MoneyText: 120 x", screen);
    }

    [Fact]
    public void browsingStepsThroughTheScenariosAndWraps() {
        // Last in the save: a title this version does not know.
        string data = SavedGame.withSave(dataFolder(), 5, 20, new[] { SavedGame.scenario(ANUNAK, ANUNAK_QUESTS),
            SavedGame.scenario(CONFEDERATE, new[] { "Конфедерат" }), SavedGame.scenario("ЗАБЫТЫЙ ПОРТАЛ", new string[0]) });
        // -1 from the first wraps to the last, then +1 wraps back to the first and +1 moves on to
        // the paid one.
        string[] screens = GameRun.looks(GameRun.play(data, "InterfaceControl.switchScenario -1\nlook\n"
            + "InterfaceControl.switchScenario 1\nlook\nInterfaceControl.switchScenario 1\nlook\nquit"));
        // Unavailable: tinted, neither the picture nor the info button clickable.
        Assert.Contains("text ScenarioName: ЗАБЫТЫЙ ПОРТАЛ", screens[0]);
        // The unknown title's picture carries a color suffix, the tint.
        Assert.Matches("image BackgroundImage: .* color E1ACACFF", screens[0]);
        Assert.Contains("button BackgroundImage [] disabled", screens[0]);
        Assert.Contains("button ButtonInfo [] disabled", screens[0]);
        Assert.Contains("text ScenarioName: " + ANUNAK, screens[1]);
        // The trailing newline shows a known picture has no color suffix.
        Assert.Contains("image BackgroundImage: planet_anunak\n", screens[1]);
        Assert.Contains("text TextInfo: Жанр - <b>фантастика, будущее</b>", screens[1]);
        Assert.DoesNotContain("text Text: 350", screens[1]);
        // Paid and not bought: the lock panel with its price.
        Assert.Contains("text ScenarioName: " + CONFEDERATE, screens[2]);
        Assert.Contains("text AutorName: автор: Михаил (Орион)", screens[2]);
        // Not bought: the lock panel shows the price.
        Assert.Contains("text Text: 350", screens[2]);
        Assert.Contains("button ButtonOpenScenario [Получить пропуск за 350]", screens[2]);
        Assert.Contains("text TextInfo: Жанр - <b>приключения, вестерн</b>", screens[2]);
    }

    [Fact]
    public void aPaidScenarioOpensOnlyWithAPassBoughtForEssence() {
        using var server = new ServerRun();
        string rich = withSave(dataFolder(), 5, 400);
        // On an unbought paid scenario, scenarioClick opens the info canvas, not the quest list.
        string[] screens = GameRun.looks(GameRun.play(rich, "InterfaceControl.switchScenario 1\nInterfaceControl.scenarioClick\nlook\n"
            + "click Получить пропуск за 350\nlook\nclick Да\nlook\nclick Играть\nlook\nfocus false\nwait 1\nquit", server.url));
        Assert.Contains("animator CanvasInfo: show", screens[0]);
        Assert.DoesNotContain("Quest(Clone)", screens[0]);
        Assert.Contains("text Text: Вы хотите получить доступ к этой истории за 350 эссенций?", screens[1]);
        Assert.Contains("text MessageText: Пропуск получен!", screens[2]);
        // 400 - 350 = 50.
        Assert.Contains("text MoneyText: 50 x", screens[2]);
        Assert.DoesNotContain("text Text: 350", screens[2]);
        Assert.Contains("button ButtonOpenScenario [Играть]", screens[2]);
        Assert.Contains("button Quest(Clone) [Конфедерат]", screens[3]);
        assertPrefs(rich, CONFEDERATE, "sTrue");
        Assert.Contains(server.requests, r => r.Contains("/batch 200") && r.Contains("SCENARIO_PURCHASE"));

        string poor = withSave(dataFolder(), 5, 20);
        // 20 essence against 350: refused with nothing changed.
        string screen = GameRun.play(poor, "InterfaceControl.switchScenario 1\nclick Получить пропуск за 350\nclick Да\nlook\nquit");
        Assert.Contains("text MessageText: Недостаточно эссенции", screen);
        Assert.Contains("text Text: 350", screen);
        // null: the pass key was never written.
        assertPrefs(poor, CONFEDERATE, null);
    }

    [Fact]
    public void questListUnlocksInOrderAndBackClosesLayerByLayer() {
        // Screens: the list, the lock message, the second quest's start dialog, the passed quest's
        // score details, the items message, settings over info, then one back step each.
        string[] screens = GameRun.looks(GameRun.play(withSave(dataFolder(), 5, 20, 1), "InterfaceControl.scenarioClick\nlook\n"
            + "click Остывший след\nlook\nclick Ночные страхи\nlook\nclick Отмена\nclick 180\nlook\nclick Ok\nclick ShowItems\nlook\n"
            + "AnimStarter.showScenarioInfo CanvasInfo\nAnimStarter.settingsClick PanelSettings\nlook\nkey Escape 10\nlook\n"
            + "InterfaceControl.buttonBackClick\nlook\nInterfaceControl.buttonBackClick\nlook\nkey Escape\nlook\nquit"));
        Assert.Contains("text TextScore: 180", screens[0]);
        Assert.Contains("text MessageText: История заблокирована.", screens[1]);
        Assert.Contains("text Text: Вам удалось узнать примерное место падения шатла", screens[2]);
        // Starting a quest costs one ink.
        Assert.Contains("(Старт за единицу чернил)", screens[2]);
        // 180 of 200 and two attempts come from the save's first quest.
        Assert.Contains("text Text: Сложность сюжета: 2 из 5.\\nПройдено с 2 попыток(ки).\\nОчков получено: 180 из 200", screens[3]);
        Assert.Contains("text MessageText: Чтобы вернуть предметы из истории - ее нужно пройти", screens[4]);
        Assert.Contains("animator PanelSettings: isOpen", screens[5]);
        Assert.Contains("animator CanvasInfo: show", screens[5]);
        // Held a moment, the back key still closes one layer.
        Assert.DoesNotContain("PanelSettings", screens[6]);
        Assert.Contains("animator CanvasInfo: show", screens[6]);
        Assert.DoesNotContain("CanvasInfo", screens[7]);
        Assert.Contains("Quest(Clone)", screens[7]);
        // With the list closed, this back step shows no exit dialog; only the Escape after it
        // asks.
        Assert.DoesNotContain("Quest(Clone)", screens[8]);
        Assert.DoesNotContain("text Text: Выход", screens[8]);
        Assert.Contains("text Text: Вы уверены, что хотите выйти?", screens[9]);
    }

    [Fact]
    public void settingsAndExtrasOfTheMainScreen() {
        string data = withSave(dataFolder(), 5, 20);
        // Sliders are set before their handlers run; help index 3 is invalid; help 5, confirmed,
        // restarts the tutorial; the two taps open links; each bonus is claimed, then tried again.
        string output = GameRun.play(data, "set SliderMusicVolume 0.8\nInterfaceControl.musicVolumeUpdated\nMusicControl.getMusicVolume\n"
            + "set SliderSoundsVolume 0.6\nInterfaceControl.soundVolumeUpdated\n"
            + "set ToggleShowRatingChanges false\nInterfaceControl.onPlayerSwitchShowRatingUpdatesFlag\n"
            + "InterfaceControl.showHelpMessage 2\nlook\nInterfaceControl.showHelpMessage 3\nlook\nInterfaceControl.showHelpMessage 5\nclick Да\nlook\n"
            + "InterfaceControl.showLoveMessage\nlook\ntap PanelText/Text 2\ntap PanelText/Text 20\nclick Award(Clone)\nclick Ok\n"
            + "InterfaceControl.showLoveMessage\nlook\nclick Ok\nclick ButtonNewYear\nclick Ok\nlook\n"
            + "type TextPlayerName <\"Ann\">\nclick ButtonSaveNick\nclick Settings\nclick BackgroundImage\nwait 421\n"
            + "InterfaceControl.showHelpMessage 1\nlook\nquit");
        string[] screens = GameRun.looks(output);
        // Either decimal separator is accepted, since the printed float follows the current
        // culture.
        Assert.Matches("result 0[.,]8", output);
        Assert.Contains("text MessageText: Общее количество очков", screens[0]);
        Assert.Contains("text MessageText: Неправильный индекс 3", screens[1]);
        Assert.Contains("text Text: Добро пожаловать в мир свободы", screens[2]);
        Assert.Contains("animator PanelSettings: isOpen", screens[2]);
        Assert.Contains("text Text: Дорогой друг", screens[3]);
        Assert.Contains("text Amount: +30", screens[3]);
        // 20 + 30 love bonus = 50.
        Assert.Contains("text MoneyText: 50 x", screens[3]);
        Assert.Contains("sound Award(Clone): award_sound", output);
        Assert.Contains("open https://community.example/vk", output);
        Assert.Contains("open https://community.example/facebook", output);
        // A second love message pays nothing: still 50.
        Assert.DoesNotContain("Amount", screens[4]);
        Assert.Contains("text MoneyText: 50 x", screens[4]);
        Assert.Contains("text Amount: +80", screens[5]);
        // 50 + 80 new-year bonus = 130, and its button goes away.
        Assert.Contains("text MoneyText: 130 x", screens[5]);
        Assert.DoesNotContain("ButtonNewYear", screens[5]);
        Assert.Contains("sound MusicObjectContainer: might_button_blick", output);
        Assert.Contains("sound MusicObjectContainer: hard_button_click", output);
        Assert.Contains("sleep timeout: as the system sets", output);
        Assert.Contains("screen RatingScene", output);
        // Volumes are stored with the float prefix f, flags and the nick with s.
        assertPrefs(data, "MUSIC_VOLUME", "f0.8", "SOUNDS_VOLUME", "f0.6", "SHOW_PLAYER_POSITION_CHANGES", "sFalse",
            "GOT_LOVE_BONUS", "sTrue", "GOT_NEWYEAR_BONUS", "sTrue", "NICK", "sAnn");
        // A relaunch keeps the new-year button hidden, and an empty nick saved reverts to the
        // default.
        Assert.DoesNotContain("ButtonNewYear", GameRun.play(data, "type TextPlayerName\nclick ButtonSaveNick\nlook\nquit"));
        assertPrefs(data, "NICK", "s" + PlayerNickSaver.DEFAUL_PLAYER_NICK);
    }

    [Fact]
    public void inkRefillsByTheTimerAndIsAnnouncedWhenAway() {
        // Reload 1800 s, 5 s left on the countdown, 3 of 5 ink.
        string data = withSave(dataFolder(reload: "1800"), 3, 20, timer: 5);
        string output = GameRun.play(data, "look\nwait 6\nlook\nfocus false\nfocus true\nwait 1800\nlook\nquit");
        string[] screens = GameRun.looks(output);
        Assert.Contains("text IncText: 3/5", screens[0]);
        // Between 1 and 5 s, allowing for time before the look.
        Assert.Matches("text IncTimeText: 00:00:0[1-5]", screens[0]);
        Assert.Contains("text IncText: 4/5", screens[1]);
        // After 6 s one ink is added, and a fresh 1800 s countdown has run a few seconds:
        // 00:29:5x.
        Assert.Contains("text IncTimeText: 00:29:5", screens[1]);
        // Losing focus schedules the refill notice for the time to a full bottle, here about one
        // period, with 1700 to 1899 s allowed.
        Assert.Matches(@"notification scheduled in 1[78]\d\d s: Чернила восстановились", output);
        // 1800 s more fills 5/5, and the countdown is hidden.
        Assert.Contains("text IncText: 5/5", screens[2]);
        Assert.DoesNotContain("IncTimeText", screens[2]);
    }

    /// <summary>GameControl.loadTimer at launch: whole reload periods away become ink, the rest is
    /// set against the countdown left at quit, the bottle caps it, and a clock far back is cheating.</summary>
    [Fact]
    public void timeAwayAddsWholePeriodsUpToTheBottle() {
        // The quit time is now minus seconds in local "s" format, so a negative value puts the
        // quit in the future.
        string away(int ink, int timer, int seconds) {
            return GameRun.play(withSave(dataFolder(reload: "1800"), ink, 20, timer: timer,
                quitTime: DateTime.Now.AddSeconds(-seconds).ToString("s")), "look\nquit");
        }
        // 3000 s with 600 s left: one period, and the rest (1200 s) covers the 600 s: 2 ink, 1200 s left.
        string screen = away(2, 600, 3000);
        Assert.Contains("text IncText: 4/5", screen);
        // 1200 s is 20:00, read as 00:19: once a second of play has passed.
        Assert.Contains("text IncTimeText: 00:19:", screen);
        // 2000 s with 1000 s left: one period, the rest (200 s) is taken off: 1 ink, 800 s left.
        screen = away(2, 1000, 2000);
        Assert.Contains("text IncText: 3/5", screen);
        // 800 s is 13 min 20 s.
        Assert.Contains("text IncTimeText: 00:13:", screen);
        // Five periods fill the bottle to 5 and no further; the timer stops.
        screen = away(4, 600, 9000);
        // 4 + 5 would be 9, capped at the bottle of 5.
        Assert.Contains("text IncText: 5/5", screen);
        Assert.DoesNotContain("IncTimeText", screen);
        // A clock eleven hours behind the quit time: reported, no ink, a full period left.
        screen = away(2, 600, -11 * 3600);
        Assert.Contains("text Text: Обнаружено нарушение", screen);
        Assert.Contains("text IncText: 2/5", screen);
        // A full 1800 s period reads 00:29: after a moment of play.
        Assert.Contains("text IncTimeText: 00:29:", screen);
    }
}
