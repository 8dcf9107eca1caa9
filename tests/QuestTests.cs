using System.Reflection;
using Assets.Resources.Scripts.MiniQuest;
using Assets.Resources.Scripts.MiniQuest.Structure;
using Xunit;

/// <summary>
/// The quest jobs from the start: starting a quest, playing, finishing (success, loss, error),
/// resuming after a quit, the prologue and the Testing helpers; then the items rules of the
/// answers.
/// </summary>
public class QuestTests {
    private const string ANUNAK = "ПЛАНЕТА АНУНАК";
    private const string SILENCE = "ТАЙНОЕ БЕЗМОЛВИЕ";
    private static readonly string[] ANUNAK_QUESTS = { "Планета Анунак", "Ночные страхи", "Остывший след" };
    private static readonly string[] SILENCE_QUESTS = { "Предыстория рождения", "За стенами замка" };

    /// <summary>Prefs of an earlier launch (prologue and tutorial done, the nick saved) and a save:
    /// the first `passed` quests of ПЛАНЕТА АНУНАК and `silencePassed` of ТАЙНОЕ БЕЗМОЛВИЕ passed
    /// at the first attempt.</summary>
    private static string saved(int ink, int money, int passed, int silencePassed = 0, string prefs = "") {
        string path = SavedGame.dataFolder("\"FIRST_START\":\"sFalse\",\"BOTTLE_SIZE\":\"i5\",\"TIME_RELOAD\":\"i7200\",\"NICK\":\"sИрвин\","
            + prefs);
        return SavedGame.withSave(path, ink, money, new[] {
            SavedGame.scenario(ANUNAK, ANUNAK_QUESTS, passed), SavedGame.scenario(SILENCE, SILENCE_QUESTS, silencePassed)
        });
    }

    /// <summary>Opens the quest list of the shown scenario and starts the quest (again: the list is open).</summary>
    private static string start(string quest) {
        return "InterfaceControl.scenarioClick\n" + again(quest);
    }

    private static string again(string quest) {
        return "click " + quest + "\nclick Начать\n";
    }

    private static string clicks(params string[] labels) {
        return string.Concat(labels.Select(l => "click " + l + "\n"));
    }

    /// <summary>Plays a launch: the screens that look printed, in order; every command went through.</summary>
    private static string[] play(string data, string commands, string serverUrl = GameRun.NO_SERVER, params (string, string)[] settings) {
        string output = GameRun.play(data, commands, serverUrl, settings);
        Assert.DoesNotMatch("(?m)^error: ", output);
        return GameRun.looks(output);
    }

    private const string ANUNAK_WIN = "click Взять снаряжение\nclick Отогнать зверя выстрелами\nclick Перевязать пилота\n"
        + "click Идти к скалам\nclick Закончить квест\n";
    private const string BASE_WIN = "click Обыскать караульную\nclick Забрать все\nclick Вставить батареи в замок\n"
        + "click Доложить на корабль\nclick Закончить квест\n";

    [Fact]
    public void startingAQuestSpendsInkCountsTheAttemptAndAReplayIsFree() {
        string data = GameRun.newDataFolder();
        string[] screens = play(data, "click Пропустить\nInterfaceControl.scenarioClick\nclick Планета Анунак\nlook\n"
            + "click Начать\nlook\nclick BackButton\nclick Да\nlook\n" + again("Планета Анунак") + ANUNAK_WIN + "look\n"
            + "click Ok\nclick ButtonClose\nclick Планета Анунак\nlook\nclick Да\nlook\nclick BackButton\nclick Да\nlook\n");
        Assert.Contains("(Старт за единицу чернил)", screens[0]);
        Assert.StartsWith("QuestScene", screens[1]);
        Assert.Contains("text IncText: 4/5", screens[2]);
        Assert.Contains("text MessageText: Вы проиграли. Попробуйте другой путь", screens[2]);
        // The second attempt: 2 attempts at difficulty 2 give 180 of 200.
        Assert.Contains("с 2 попыток, поэтому получаете 180 очков из 200", screens[3]);
        Assert.Contains("text IncText: 3/5", screens[3]);
        Assert.Contains("можно изменить предметы, чернила не требуются)", screens[4]);
        Assert.StartsWith("QuestScene", screens[5]);
        Assert.Contains("text IncText: 3/5", screens[6]);
        Assert.Contains("text ScoreText: 180", screens[6]);

        // Without ink: the ad for essence while an ad is allowed, else the shop.
        string dry = saved(ink: 0, money: 0, passed: 0);
        screens = play(dry, "InterfaceControl.scenarioClick\nclick Планета Анунак\nlook\nclick Смотреть\nlook\n"
            + "click Планета Анунак\nlook\nclick Да\nlook\n");
        Assert.Contains("Вы хотите получить эссенцию за просмотр рекламы?", screens[0]);
        Assert.Contains("text Amount: +5", screens[1]);
        Assert.Contains("Вы хотите перейти в магазин для покупки?", screens[2]);
        Assert.StartsWith("ShopScene", screens[3]);
    }

    [Fact]
    public void playingShowsTheNickConditionsItemsPagesHistoryReportsAndSettings() {
        string data = saved(ink: 5, money: 20, passed: 0);
        string[] screens = play(data, start("Планета Анунак") + "look\nMQR.switchTextPage true\nlook\n"
            + "click Взять снаряжение\nlook\nclick Отогнать зверя выстрелами\nlook\nMQR.switchTextPage false\nlook\n"
            + "MQR.sendErrorMessage\nlook\nclick Отправить\nlook\nMQR.sendErrorMessage\nlook\n"
            + "QuestStyleSetting.changeStyleClicked\nlook\nQuestStyleSetting.changeStyleClicked\nlook\n"
            + "QuestTextSizeSetting.fontSizeIncreased\nQuestTextSizeSetting.fontSizeIncreased\nQuestTextSizeSetting.fontSizeDecreased\n"
            + "click BackButton\nlook\nclick Да\nlook\n" + again("Планета Анунак") + "click Спуститься налегке\nlook\n");
        // The first step: the nick in place, two pages.
        Assert.Contains("text Description Text: \tЛейтенант Ирвин, говорит капитан", screens[0]);
        Assert.Contains("Удачи. [page 1/2]", screens[0]);
        Assert.Contains("button PrevPage [] disabled", screens[0]);
        Assert.Contains("Удачи. [page 2/2]", screens[1]);
        // Items gained: the message and the panel; the answer behind "I2:2" (two cartridges) shows.
        Assert.Contains("text MessageText: Вы получили Аптечка \\nВы получили Патроны +3 шт.", screens[2]);
        Assert.Contains("text Text: Патроны 3 шт.", screens[2]);
        Assert.Contains("[Отогнать зверя выстрелами]", screens[2]);
        Assert.Contains("text MessageText: Вы потеряли Патроны -2 шт.", screens[3]);
        Assert.Contains("text Text: Патроны 1 шт.", screens[3]);
        Assert.Contains("button PrevPage []\n", screens[3]);
        // Back from page 1: the history before the step, with the chosen answers.
        Assert.Contains("<color=#3b5998>-> Отогнать зверя выстрелами</color>", screens[4]);
        // One error report a step.
        Assert.Contains("text Text: Нашли ошибку?", screens[5]);
        Assert.Contains("text MessageText: Сообщение отправлено", screens[6]);
        Assert.Contains("text MessageText: Вы уже отправляли отчет", screens[7]);
        // The themes: textured (the button shows night), night (shows the sun), day.
        Assert.Contains("image ChangeStyleBut: night_style_img", screens[0]);
        Assert.Contains("image ChangeStyleBut: sun_style_img", screens[8]);
        Assert.Contains("image ChangeStyleBut: normal_style_img", screens[9]);
        Assert.Contains("\"QUEST_STYLE\":\"i2\"", SavedGame.prefs(data));
        Assert.Contains("\"TEXT_SIZE\":\"i47\"", SavedGame.prefs(data));
        // The back button asks, then the menu with nothing passed.
        Assert.Contains("text Text: Вернуться в меню", screens[10]);
        Assert.StartsWith("ScenarioScene", screens[11]);
        Assert.Contains("text IncText: 4/5", screens[11]);
        // No cartridges: no button for the answer behind "I2:2"; the day theme is kept.
        Assert.DoesNotContain("Отогнать", screens[12]);
        Assert.Contains("image ChangeStyleBut: normal_style_img", screens[12]);
    }

    [Fact]
    public void successScoresUnlocksCarriesItemsAndRates() {
        string data = saved(ink: 5, money: 20, passed: 0);
        string[] screens = play(data, start("Планета Анунак") + ANUNAK_WIN + "look\nclick Ok\nlook\n"
            + "click Star4\nclick ButtonOk\nlook\nclick Ночные страхи\nclick Начать\nclick Сделать факел\nclick Идти по следам\nlook\n"
            + "click Показать жетон пилота\nclick Отдать факел охраннику\nclick Закончить квест\nclick Ok\nclick ButtonClose\n"
            + again("Остывший след") + BASE_WIN + "click Ok\nclick ButtonClose\nlook\nfocus false\nwait 1\n");
        Assert.Contains("с первого раза и получаете 200 очков из 200", screens[0]);
        Assert.Contains("text ScoreText: 200", screens[0]);
        Assert.Contains("text ScenarioScore: 200", screens[0]);
        Assert.Contains("Оцените квест:", screens[1]);
        Assert.Contains("button Star5 []", screens[1]);
        Assert.Contains("text Amount: +15", screens[2]);
        // The next quest is open and starts with the shared items left: the badge, a cartridge.
        Assert.Contains("[Показать жетон пилота]", screens[3]);
        Assert.Contains("text Text: Жетон пилота \n", screens[3]);
        Assert.Contains("text Text: Патроны 1 шт.", screens[3]);
        Assert.DoesNotContain("Поднять руки", screens[3]);
        // The last quest of the line gives 40.
        Assert.Contains("text Amount: +40", screens[4]);
        Assert.Contains("text MoneyText: 90 x", screens[4]);
        Assert.Contains("text ScoreText: 400", screens[4]);
        // The ratings wait in the data folder for the server (down): 4 stars, then closed unrated.
        Assert.Equal(new[] { "Планета Анунак 4", "Ночные страхи -1", "Остывший след -1" }, SavedGame.unsentEvents(data)
            .Where(e => e.eventName == "QUEST_RATED").Select(e => e.parameters["questName"] + " " + e.parameters["rating"]));
    }

    [Fact]
    public void fromATotalOf450OnlineTheRateUsOfferReplacesTheRating() {
        using var server = new ServerRun();
        const string LAST = "click Остывший след\nclick Начать\n" + BASE_WIN + "click Ok\n";
        string data = saved(ink: 5, money: 0, passed: 2, silencePassed: 1);
        string[] screens = play(data, "InterfaceControl.scenarioClick\n" + LAST + "look\nclick Image\n"
            + "InterfaceControl.buttonBackClick\nInterfaceControl.switchScenario 1\nInterfaceControl.scenarioClick\n"
            + "click За стенами замка\nclick Начать\nclick Связать веревку из простыней\nclick Спуститься по веревке\n"
            + "click Перебросить веревку через стену\nclick Закончить квест\nclick Ok\nlook\nclick Оценить\nlook\n", server.url);
        Assert.Contains("text ScoreText: 500", screens[0]);
        Assert.Contains("button Text [Оценить]", screens[0]);
        Assert.DoesNotContain("Оцените квест", screens[0]);
        // Later: offered again after the next pass; rating gives 30 and no more offers.
        Assert.Contains("button Text [Оценить]", screens[1]);
        Assert.Contains("text Amount: +30", screens[2]);
        Assert.Contains("\"PLAYER_ALREADY_RATE\":\"sTrue\"", SavedGame.prefs(data));

        data = saved(ink: 5, money: 0, passed: 2, silencePassed: 1);
        screens = play(data, "InterfaceControl.scenarioClick\n" + LAST + "click Никогда\nlook\n", server.url);
        Assert.DoesNotContain("Amount", screens[0]);
        Assert.Contains("\"PLAYER_ALREADY_RATE\":\"sTrue\"", SavedGame.prefs(data));
    }

    [Fact]
    public void aLosingEndOffersTheLastForkForEssenceAnAdOrAPurchase() {
        // Each visit of the first step is one more passed step: the cost of going back to it.
        string data = saved(ink: 5, money: 33, passed: 1);
        string[] screens = play(data, start("Ночные страхи") + clicks(Enumerable.Repeat("Прислушаться к джунглям", 31).ToArray())
            + clicks("Ждать рассвета", "Закончить квест") + "look\nclick Продолжить\nlook\n"
            + clicks("Ждать рассвета", "Закончить квест") + "look\nclick Нет\nlook\n"
            + again("Ночные страхи") + clicks("Ждать рассвета", "Закончить квест") + "look\nclick Продолжить\n"
            + clicks("Прислушаться к джунглям", "Прислушаться к джунглям") + clicks("Ждать рассвета", "Закончить квест") + "look\n"
            + "click Посмотреть\nlook\n");
        Assert.Contains("за <color=#22179e><b>30</b></color> эссенций?", screens[0]);
        Assert.Contains("text Description Text: \tНочь застает отряд в джунглях.", screens[1]);
        // 3 left: more than 8 to pay offers a purchase; declined, the quest is lost.
        Assert.Contains("Недостаточно ресурсов", screens[2]);
        Assert.Contains("text MoneyText: 3 x", screens[3]);
        Assert.Contains("text MessageText: Вы проиграли.", screens[3]);
        // A new attempt: one step back costs 1; then 3 of 2 left, up to 8: an ad.
        Assert.Contains("за <color=#22179e><b>1</b></color> эссенцию?", screens[4]);
        Assert.Contains("посмотреть рекламу, чтобы продолжить квест", screens[5]);
        Assert.Contains("text Description Text: \tНочь застает отряд в джунглях.", screens[6]);

        // Going back gives the items held at the fork, every time; the back key asks before leaving.
        string carried = saved(ink: 5, money: 20, passed: 0);
        string[] forks = play(carried, start("Планета Анунак") + ANUNAK_WIN + "click Ok\nclick ButtonClose\n" + again("Ночные страхи")
            + clicks("Сделать факел", "Идти по следам", "Выстрелить в воздух", "Закончить квест", "Продолжить") + "look\n"
            + clicks("Выстрелить в воздух", "Закончить квест", "Продолжить") + "look\nkey Escape\nlook\n");
        Assert.Contains("text Text: Патроны 1 шт.", forks[0]);
        Assert.Contains("text Text: Патроны 1 шт.", forks[1]);
        Assert.Contains("text Text: Вернуться в меню", forks[2]);
    }

    [Fact]
    public void theErrorButtonRefundsTheInkAndUndoesTheAttempt() {
        string data = saved(ink: 5, money: 0, passed: 2);
        string[] screens = play(data, start("Остывший след") + clicks("Обыскать караульную", "Взять только карту")
            + "look\nclick [Возникла непредвиденная ошибка]\nlook\n" + again("Остывший след") + BASE_WIN + "look\n");
        Assert.Contains("button ActionButton_0(Clone) [[Возникла непредвиденная ошибка]]", screens[0]);
        Assert.Contains("непредвиденная ошибка! Чернила возвращены.", screens[1]);
        Assert.Contains("text IncText: 5/5", screens[1]);
        Assert.Contains("с первого раза и получаете 100 очков из 100", screens[2]);
    }

    [Fact]
    public void aQuitQuestReopensAtItsStepWithItemsAndHistoryAndEndsAsUsual() {
        string data = saved(ink: 5, money: 0, passed: 2);
        GameRun.play(data, start("Остывший след") + clicks("Обыскать караульную", "Забрать все") + "quit\n");
        string[] screens = play(data, "look\nMQR.switchTextPage false\nlook\n"
            + clicks("Вставить батареи в замок", "Доложить на корабль", "Закончить квест") + "look\n");
        // Step 3 again: the passed step 1 and the two batteries let the lock open.
        Assert.StartsWith("QuestScene", screens[0]);
        Assert.Contains("text Description Text: \tВы у ворот. Замок питается от батарей.", screens[0]);
        Assert.Contains("[Вставить батареи в замок]", screens[0]);
        Assert.DoesNotContain("Лезть через стену", screens[0]);
        Assert.Contains("text Text: Батарея 2 шт.", screens[0]);
        Assert.Contains("<color=#3b5998>-> Обыскать караульную</color>", screens[1]);
        Assert.Contains("с первого раза и получаете 100 очков из 100", screens[2]);
        Assert.Contains("text IncText: 4/5", screens[2]);
        Assert.StartsWith("ScenarioScene", play(data, "look\n")[0]);
    }

    [Fact]
    public void thePrologueSetsThePlayerAndIsOfferedAgainForEssence() {
        using var server = new ServerRun();
        string data = GameRun.newDataFolder();
        string[] screens = play(data, "click Пройти\nlook\nwait 3\nTextAnimationControl.blackPanelClicked\nwait 1.5\n"
            + "look\nclick Прислушаться\nclick меня зовут...\ntype TextPlayerName Борис\nclick Button\nlook\n"
            + clicks("Назвать имя голосу", "Маневрируете на космическом истребителе", "Парня") + "look\n"
            + clicks("Шагнуть в зеркало", "Закончить квест") + "look\nInterfaceControl.showOfferRepeatPreQuest\nlook\nclick Да\nlook\n"
            + "focus false\nwait 1\n", server.url);
        Assert.StartsWith("StartQuestScene", screens[0]);
        Assert.Contains("button ButtonPass [] disabled", screens[0]);
        Assert.Contains("text StartingText: Что происходит?", screens[1]);
        // The nick and the dream come before the gender, whose answer sends them; the skip only after.
        Assert.Contains("надпись: \"Борис\"", screens[2]);
        Assert.Contains("button ButtonPass [] disabled", screens[2]);
        Assert.Contains("button ButtonPass []\n", screens[3]);
        Assert.StartsWith("ScenarioScene", screens[4]);
        Assert.Contains("button IconAward(Clone) []", screens[4]);
        Assert.Contains("image PlayerIcon: 21", screens[4]);
        Assert.Contains("\"START_QUEST_PASSED\":\"sTrue\"", SavedGame.prefs(data));
        // Another phone's leaderboard shows the player by the nick and picture that user_info sent.
        string board = new HttpClient().GetStringAsync(server.url + "/api/v1/score/other?count=10&page=1").Result;
        Assert.Contains("\"name\":\"Борис\",\"imageId\":21", board);
        // From the settings for 30 essence: 20 is too little.
        Assert.Contains("Стоимость 30 эссенций.", screens[5]);
        Assert.Contains("text MessageText: Недостаточно эссенции", screens[6]);

        data = saved(ink: 5, money: 40, passed: 0, prefs: "\"GENDER\":\"s2\",\"PREFERRED_GENRE\":\"s3\",");
        screens = play(data, "InterfaceControl.showOfferRepeatPreQuest\nclick Да\nlook\n"
            + clicks("Прислушаться", "меня зовут...", "Button", "Промолчать", "Мчитесь верхом по прерии", "Парня", "ButtonPass", "Да") + "look\n");
        Assert.StartsWith("StartQuestScene", screens[0]);
        Assert.Contains("image PlayerIcon: 11", screens[1]);
        Assert.Contains("text MoneyText: 10 x", screens[1]);
    }

    [Fact]
    public void theTestingHelpersStartTheirQuest() {
        string data = saved(ink: 5, money: 0, passed: 0);
        string[] screens = play(data, "look\nclick Сделать факел\nlook\n" + clicks("Идти по следам", "Поднять руки", "Отдать факел охраннику")
            + "look\n", GameRun.NO_SERVER, ("TEST_QUEST", "Ночные страхи"));
        Assert.Contains("text Description Text: \tНочь застает отряд в джунглях.", screens[0]);
        Assert.Contains("text MessageText: Вы получили Факел ", screens[1]);
        Assert.Contains("text Text: Факел ", screens[1]);
        // The last item given away leaves the items panel empty.
        Assert.Contains("text MessageText: Вы потеряли Факел ", screens[2]);
        Assert.DoesNotContain("text Text: Факел ", screens[2]);
        screens = play(saved(ink: 5, money: 0, passed: 0), "look\nwait 1.5\nlook\n", GameRun.NO_SERVER,
            ("TEST_RANDOM_QUEST", "1"));
        Assert.StartsWith("ScenarioScene", screens[0]);
        Assert.StartsWith("QuestScene", screens[1]);
        Assert.Contains("button ActionButton_0(Clone) [", screens[1]);
    }

    /// <summary>An answer's action on the items held; it then moves to the next step, which needs
    /// the quest screen (missing here): the message of what stopped it.</summary>
    private static string answer(List<ChangedItemObj> have, params ChangedItemObj[] changes) {
        var descriptions = new[] {
            new ItemObj("", "Ключ", 0, 1, "true", "false", "false"),
            new ItemObj("шт.", "Монета", 0, 2, "false", "false", "false"),
        };
        MethodInfo action = typeof(MiniQuestCatalog).GetMethod("actionOnClick", BindingFlags.NonPublic | BindingFlags.Static);
        var run = (Action<List<ChangedItemObj>>)action.Invoke(null, new object[] { changes, new MiniStep(1), descriptions });
        return Assert.ThrowsAny<Exception>(() => run(have)).Message;
    }

    private static string after(List<ChangedItemObj> have, params ChangedItemObj[] changes) {
        Assert.Equal("Can't find MQR in scene", answer(have, changes));
        return string.Join(",", have.Select(i => i.name + i.number));
    }

    private static List<ChangedItemObj> holding(string name, int number) {
        return new List<ChangedItemObj> { new ChangedItemObj(name, number) };
    }

    [Fact]
    public void answerItemsAreNewSingularCountedAndLostBelowZero() {
        var none = new List<ChangedItemObj>();
        // New: added with its number; nothing to lose is ignored.
        Assert.Equal("Ключ1,Монета3", after(none, new ChangedItemObj("Ключ", 1), new ChangedItemObj("Монета", 3)));
        Assert.Equal("", after(new List<ChangedItemObj>(), new ChangedItemObj("Монета", -2), new ChangedItemObj("Ключ", 0)));
        // Singular: held once; a change of 0 or less takes it.
        Assert.Equal("Ключ1", after(holding("Ключ", 1), new ChangedItemObj("Ключ", 1)));
        Assert.Equal("", after(holding("Ключ", 1), new ChangedItemObj("Ключ", 0)));
        // Counted: summed; at 0 or below it is gone.
        Assert.Equal("Монета5", after(holding("Монета", 3), new ChangedItemObj("Монета", 2)));
        Assert.Equal("", after(holding("Монета", 3), new ChangedItemObj("Монета", -5)));
        // An item the quest does not describe stops the answer.
        Assert.StartsWith("Unknown item in answer", answer(new List<ChangedItemObj>(), new ChangedItemObj("Меч", 1)));
    }
}
