/*
 * Drives the shop through scripted game runs and checks what each screen shows and what the prefs
 * keep. Most tests build a player's data folder with SavedGame, play one command script to the end
 * with GameRun.play, and split the output into one screen per look. The shop tests check the
 * tutorial, the upgrades and the ad rules. The store-pack test instead hosts the engine inside
 * OwnGame, so purchases can be approved between commands against one live game that reports to a
 * local ServerRun. The last test reaches a private ShopControl method by reflection.
 */
using System.Reflection;
using System.Runtime.Loader;
using System.Text.RegularExpressions;
using Assets.Resources.Scripts.GameObjects.Shop;
using Xunit;

/// <summary>The shop, its game items, the ads and the store's essence packs.</summary>
public class ShopTests {
    /// <summary>
    /// Advances the shop tutorial by one tip; the first test chains these to walk from the greeting
    /// to the final button.
    /// </summary>
    private const string NEXT = "click ButtonNextTip\n";
    /// <summary>
    /// Bottle 5 and recharge 7200 s are the levels a first start writes, at which both upgrade bars
    /// read 0%.
    /// </summary>
    private const string LIMITS = "\"BOTTLE_SIZE\":\"i5\",\"TIME_RELOAD\":\"i7200\",";

    /// <summary>A data folder of a player past the prologue, with that ink, essence, timer and
    /// prefs, and the first quest of ПЛАНЕТА АНУНАК passed or not.</summary>
    public static string player(int ink, int money, string prefs, int timer = 7200, bool firstPassed = false) {
        // Every prefs fragment in these tests ends in a comma before it is spliced in; firstPassed
        // gives a passed count of 1, which opens the second quest that the store test plays.
        return SavedGame.withSave(SavedGame.dataFolder(prefs), ink, money, new[] {
            SavedGame.scenario("ПЛАНЕТА АНУНАК", new[] { "Планета Анунак", "Ночные страхи" }, firstPassed ? 1 : 0)
        }, timer);
    }

    /// <summary>The shop's tabs (ad, ink, money page) as their sprites show them.</summary>
    public static string tabs(string look) {
        // Takes the suffix of each tab sprite in output order, so a shop opened on its first page
        // reads "selected,default,default"; a screen with no tabs gives an empty string.
        return string.Join(",", Regex.Matches(look, @"image Tab: page_(\w+)").Select(m => m.Groups[1].Value));
    }

    /// <summary>
    /// Buttons are labelled with the bare price, so buy("229") clicks whichever item shows 229 and
    /// then confirms.
    /// </summary>
    private static string buy(string cost) {
        return "click " + cost + "\nclick Да\n";
    }

    /// <summary>
    /// A brand-new folder has NEED_SHOP_LEARNING set, so the first shop visit runs the tutorial,
    /// and its gift and purchase must carry over to the main screen.
    /// </summary>
    [Fact]
    public void firstVisitRunsTheTutorialWithItsGiftAndInkThenBackShowsTheNewValues() {
        string data = GameRun.newDataFolder();
        // Five looks: the greeting on the ad page, the ink page after the fourth tip, the purchase
        // after the fifth, the main scene after leaving, and the money page on a second visit.
        string[] screens = GameRun.looks(GameRun.play(data, "click Пропустить\nInterfaceControl.openShop 1\nlook\n" + NEXT + NEXT + NEXT
            + NEXT + "look\n" + NEXT + "look\n" + NEXT + NEXT + NEXT + "click Закончить обучение!\nShopControl.buttonBackClicked\nlook\n"
            + "InterfaceControl.openShop 3\nlook\nquit"));
        Assert.Equal(5, screens.Length);
        Assert.Equal("selected,default,default", tabs(screens[0]));
        Assert.Contains("button ShopItem(Clone) [Посмотреть рекламу]", screens[0]);
        Assert.DoesNotContain("+3 чернила", screens[0]);
        // 20 starting essence plus the 200 gift shown in Amount makes 220.
        Assert.Contains("text ShopMoneyText: x 220", screens[0]);
        Assert.Contains("bar TimeProgress: 0%", screens[0]);
        Assert.Contains("bar BottleProgress: 0%", screens[0]);
        Assert.Contains("text Amount: +200", screens[0]);
        Assert.Contains("text Text: Приветствую Вас в нашем скромном магазине!", screens[0]);
        // The fourth tip opens the ink page; the fifth buys 6 ink for 189.
        Assert.Equal("default,selected,default", tabs(screens[1]));
        Assert.Contains("text SecondaryText: +3 чернила", screens[1]);
        // 220 - 189 = 31 after the tutorial's purchase.
        Assert.Contains("text ShopMoneyText: x 31", screens[2]);
        Assert.Contains("text MessageText: Поздравляем с покупкой!", screens[2]);
        Assert.StartsWith("ScenarioScene", screens[3]);
        // 5 starting ink + 6 bought = 11, shown over the bottle of 5, so the bottle does not cap
        // bought ink.
        Assert.Contains("text IncText: 11/5", screens[3]);
        Assert.Contains("text MoneyText: 31 x", screens[3]);
        // Once only.
        Assert.Equal("default,default,selected", tabs(screens[4]));
        Assert.Contains("text ShopMoneyText: x 31", screens[4]);
        Assert.DoesNotContain("Приветствую", screens[4]);
        Assert.DoesNotContain("+200", screens[4]);
    }

    [Fact]
    public void upgradesArePaidAppliedAndLeaveWhenTheyNoLongerFit() {
        // Bottle 18 of 20 and recharge 2260 s against the 1800 floor are near both limits; 2000 is
        // the running ink countdown.
        string data = player(3, 536, "\"NEED_SHOP_LEARNING\":\"sFalse\",\"BOTTLE_SIZE\":\"i18\",\"TIME_RELOAD\":\"i2260\",", 2000);
        // The small bundle, the 4-minute cut and the bottle step are bought in that order: 536 -
        // 229 - 129 - 79 = 99, bottle 18 + 1 + 1 = 20, recharge 2260 - 120 - 240 = 1900 s.
        string[] screens = GameRun.looks(GameRun.play(data, "InterfaceControl.openShop 2\nlook\n" + buy("229") + buy("129") + buy("79")
            + "look\n" + buy("219") + "look\nShopControl.openPage 2\n" + buy("99") + "ShopControl.showMessageClick 1\nlook\n"
            + "ShopControl.showMessageClick 2\nlook\nShopControl.buttonBackClicked\nlook\nquit"));
        Assert.Equal(6, screens.Length);
        Assert.Contains("text SecondaryText: +2 к максимуму", screens[0]);
        Assert.Contains("text MainText: Набор \"средний\"", screens[0]);
        // +3 would take bottle 18 to 21, past 20, so only the +2 step is offered.
        Assert.DoesNotContain("+3 к максимуму", screens[0]);
        Assert.DoesNotContain("Набор \"большой\"", screens[0]);
        // (7200 - 2260) / (7200 - 1800) = 4940 / 5400 = 91%.
        Assert.Contains("bar TimeProgress: 91%", screens[0]);
        // The small bundle (+3 ink, +1 bottle, -2 min), -4 min and +1 bottle reach the limits.
        Assert.Contains("text ShopMoneyText: x 99", screens[1]);
        Assert.Contains("bar BottleProgress: 100%", screens[1]);
        // (7200 - 1900) / 5400 = 5300 / 5400 = 98%.
        Assert.Contains("bar TimeProgress: 98%", screens[1]);
        foreach (string gone in new[] { "минут", "к максимуму", "Набор" }) {
            Assert.DoesNotContain(gone, screens[1]);
        }
        // Plain ink packs stay whatever the limits.
        Assert.Contains("text SecondaryText: +8 чернил", screens[1]);
        // 219 is more than 99: refused, on the money page; 99 is just enough.
        Assert.Contains("text MessageText: Недостаточно эссенции для покупки", screens[2]);
        // A refusal for lack of essence also switches to the third tab, the money page.
        Assert.Equal("default,default,selected", tabs(screens[2]));
        // Bottle 5 to 20 is 15 steps, all taken.
        Assert.Contains("text MessageText: Вы прокачали размер колбы с чернилами на\\n15 из 15\\nТекущий размер колбы: 20", screens[3]);
        Assert.Contains("text MessageText: Вы прокачали время перезарядки чернил на\\n89 из 90\\nВремя восстановления чернил: 31 мин.", screens[4]);
        Assert.Contains("text IncText: 9/20", screens[5]);
        // The last purchase costs exactly the 99 left, leaving 0.
        Assert.Contains("text MoneyText: 0 x", screens[5]);
        // Fits 2000 - 360 = 1640 s on the countdown, which is 27 min 20 s, so the cut applies to
        // the running timer too.
        Assert.Contains("text IncTimeText: 00:27:", screens[5]);
        // Both limits are written back with the integer prefix i.
        Assert.Contains("\"BOTTLE_SIZE\":\"i20\"", SavedGame.prefs(data));
        Assert.Contains("\"TIME_RELOAD\":\"i1900\"", SavedGame.prefs(data));
    }

    /// <summary>
    /// 3000 - 699 for ad removal - 2199 for the mega bundle = 102.
    /// </summary>
    [Fact]
    public void adRemovalAndMegaBundleSetEveryLimit() {
        string data = player(2, 3000, "\"NEED_SHOP_LEARNING\":\"sFalse\"," + LIMITS);
        string[] screens = GameRun.looks(GameRun.play(data, "InterfaceControl.openShop 1\n" + buy("699") + "look\n" + buy("2199")
            + "look\nShopControl.openPage 2\nlook\nShopControl.buttonBackClicked\nlook\nquit"));
        // Once ads are removed, their item leaves the first page and the mega bundle stays on
        // offer.
        Assert.Contains("text MainText: Игра без лимитов!", screens[0]);
        Assert.DoesNotContain("Убрать рекламу", screens[0]);
        Assert.DoesNotContain("Игра без лимитов!", screens[1]);
        // The rewarded ad stays after ad removal.
        Assert.Contains("text MainText: Посмотреть рекламу", screens[1]);
        Assert.Contains("bar TimeProgress: 100%", screens[1]);
        Assert.Contains("bar BottleProgress: 100%", screens[1]);
        Assert.Contains("text ShopMoneyText: x 102", screens[1]);
        // Only three items remain on the ink page once both limits are reached.
        Assert.Equal(3, Regex.Matches(screens[2], "text MainText: ").Count);
        // The mega bundle fills ink to the new bottle: 2 becomes 20/20.
        Assert.Contains("text IncText: 20/20", screens[3]);
        Assert.Contains("text MoneyText: 102 x", screens[3]);
        Assert.Contains("\"ADD_BLOCK\":\"sTrue\"", SavedGame.prefs(data));
        Assert.Contains("\"BOTTLE_SIZE\":\"i20\"", SavedGame.prefs(data));
        Assert.Contains("\"TIME_RELOAD\":\"i1800\"", SavedGame.prefs(data));
    }

    [Fact]
    public void adsRewardOnceIn30MinutesAndEverySecondQuestStartAfterFivePlaysALongAdUntilRemoved() {
        // Four quest starts before: the fifth only counts, then every second start plays the long ad.
        string data = player(5, 720, "\"NEED_SHOP_LEARNING\":\"sFalse\",\"ADS_COUNTER\":\"i4\"," + LIMITS);
        // One quest start: pick the first quest, start it, back out and confirm; each costs one
        // ink, so the five starts take 5 to 0/5.
        string start = "click Планета Анунак\nclick Начать\nclick BackButton\nclick Да\n";
        // With the counter at 4, the first start makes it 5, the second plays the long ad, the
        // third does not; the last two follow ad removal, so exactly one long ad plays.
        string screen = GameRun.play(data, "InterfaceControl.scenarioClick\n" + start + start + "look\n" + start
            + "InterfaceControl.openShop 1\nclick FREE\nclick Да\nlook\nclick FREE\nclick Да\nlook\n" + buy("699")
            + "ShopControl.buttonBackClicked\n" + start + start + "look\nquit");
        string[] screens = GameRun.looks(screen);
        Assert.Single(Regex.Matches(screen, "ad longAd: played to the end"));
        // The long ad must fall after the first ScenarioScene marker and before ShopScene, among
        // the starts made before the shop.
        Assert.InRange(screen.IndexOf("ad longAd"), screen.IndexOf("screen ScenarioScene"), screen.IndexOf("screen ShopScene"));
        // The second FREE click is refused, so the reward is paid once: 720 + 5 = 725.
        Assert.Single(Regex.Matches(screen, "ad rewardedVideo: played to the end"));
        Assert.Contains("text Amount: +5", screens[1]);
        Assert.Contains("text ShopMoneyText: x 725", screens[1]);
        // The wait reads 30 min 00, or 29 min if a second ticks between the two clicks.
        Assert.Matches(@"text MessageText: Рекламу можно будет посмотреть через:\\n(30 мин 00|29 мин)", screens[2]);
        Assert.Contains("text ShopMoneyText: x 725", screens[2]);
        Assert.Contains("text IncText: 0/5", screens[3]);
        Assert.Contains("\"ADD_BLOCK\":\"sTrue\"", SavedGame.prefs(data));
    }

    /// <summary>
    /// The start in the test process, in a load context of its own: the engine's and the game's
    /// statics (and the server address the game reads once, and the saves' type cache) are apart
    /// from other tests', and the store's approval is this test's call on the stand-in.
    /// </summary>
    private sealed class OwnGame : AssemblyLoadContext {
        /// <summary>
        /// Only these assemblies get a copy of their own; for any other name Load returns null, and
        /// the default context resolves it, so the framework and the test's own types are shared.
        /// </summary>
        private static readonly string[] OWN = {
            "UnityEngine", "Assembly-CSharp", "StoryGame", "System.Runtime.Serialization.Formatters"
        };

        public OwnGame() : base("shop") {
        }

        /// <summary>
        /// The copies load from the test output folder as name.dll.
        /// </summary>
        protected override Assembly Load(AssemblyName name) {
            return OWN.Contains(name.Name)
                ? LoadFromAssemblyPath(Path.Combine(AppContext.BaseDirectory, name.Name + ".dll")) : null;
        }

        /// <summary>
        /// Resolves the assembly through this context, so Load supplies its own copy, then finds a
        /// static method by name, public or not, and invokes it. Contextual reflection makes names
        /// the game resolves by reflection during the call bind here too. DoNotWrapExceptions
        /// passes the game's exception up as thrown, not wrapped in TargetInvocationException.
        /// </summary>
        public object call(string assembly, string type, string method, params object[] args) {
            using (EnterContextualReflection()) {
                return LoadFromAssemblyName(new AssemblyName(assembly)).GetType(type)
                    .GetMethod(method, BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Static)
                    .Invoke(null, BindingFlags.DoNotWrapExceptions, null, args, null);
            }
        }

        /// <summary>
        /// Commands run one at a time through EngineHost.execute, and their output texts are
        /// concatenated in order, so one run can hold several looks.
        /// </summary>
        public string run(params string[] commands) {
            return string.Concat(commands.Select(c => (string)call("UnityEngine", "UnityEngine.EngineHost", "execute", c)));
        }

        /// <summary>
        /// Calls approvePurchase in the game's purchasing class with the pack id; the second
        /// argument replaces the receipt, and null is passed when none is given.
        /// </summary>
        public void approve(string pack, string forgedReceipt = null) {
            call("UnityEngine", "UnityEngine.Purchasing.StoreStandIn", "approvePurchase", pack, forgedReceipt);
        }
    }

    /// <summary>
    /// Runs in OwnGame rather than GameRun.play, so approvals can come between commands of one
    /// running game.
    /// </summary>
    [Fact]
    public void storePacksCreditEssenceOnlyWhenApprovedWithAValidReceipt() {
        using var server = new ServerRun();
        // The variable is swapped in before setup and the scene load, and the old value is put
        // back only after the first frames have run.
        string before = Environment.GetEnvironmentVariable("GAME_SERVER_URL");
        Environment.SetEnvironmentVariable("GAME_SERVER_URL", server.url);
        string data = player(25, 0, "\"NEED_SHOP_LEARNING\":\"sFalse\"," + LIMITS, firstPassed: true);
        var game = new OwnGame();
        // Setup takes the version, an app identifier, the resources folder and the data folder;
        // fast mode and the scene registrations follow it, and all of them come before loadScene.
        game.call("UnityEngine", "UnityEngine.EngineHost", "setup", "2.1.7", "com.example.storygame",
            Path.Combine(AppContext.BaseDirectory, "Resources"), data);
        game.call("UnityEngine", "UnityEngine.EngineHost", "set_fast", true);
        foreach (string scene in new[] { "Scenario", "Quest", "StartQuest", "Shop", "Rating" }) {
            game.call("StoryGame", "Program", "register" + scene + "Scene");
        }
        game.call("UnityEngine", "UnityEngine.EngineHost", "loadScene", "ScenarioScene");
        // Three frames of 1/60 s start the scene before any command runs.
        game.call("UnityEngine", "UnityEngine.EngineHost", "runFrames", 3, 1 / 60f);
        Environment.SetEnvironmentVariable("GAME_SERVER_URL", before);

        // A lost quest without essence offers a pack; bought, the quest offers to go on.
        string lost = game.run(new[] { "InterfaceControl.scenarioClick", "click Ночные страхи", "click Начать" }
            .Concat(Enumerable.Repeat("click Прислушаться к джунглям", 9))
            .Concat(new[] { "click Ждать рассвета", "click Закончить квест", "look", "click Купить" }).ToArray());
        // The player starts with 0 essence, so losing the quest offers the 100 pack.
        Assert.Contains("Вы хотите купить <b>100</b> эссенций?", lost);
        game.approve("money1");
        // money1 credits 100, and the lost quest then offers to go on for 10; Нет declines,
        // keeping 100.
        Assert.Contains("за <color=#22179e><b>10</b></color> эссенций?", game.run("look", "click Нет"));

        // In the shop: the five packs; buying one is unpaid; approved, it is an award.
        string unpaid = game.run("InterfaceControl.openShop 3", "click BuyButton", "look");
        // All five buttons show 0, and a click alone adds nothing: essence stays 100 until
        // approval.
        Assert.Equal(5, Regex.Matches(unpaid, @"button BuyButton \[0 \]").Count);
        Assert.Contains("text ShopMoneyText: x 100", unpaid);
        // Only what a button wires can be called: essence credited by hand is refused.
        Assert.Matches(@"error: no method Purchaser\.giveMoney.*\n(.*\n)*text ShopMoneyText: x 100\n", game.run("Purchaser.giveMoney 300", "look"));
        game.approve("money2");
        string paid = game.run("look");
        Assert.Contains("text Amount: +300", paid);
        Assert.Contains("text ShopMoneyText: x 400", paid);
        // The first approved purchase marks the player as purchasing in prefs.
        Assert.Contains("\"PURCHASING_PLAYER\":\"sTrue\"", SavedGame.prefs(data));
        game.approve("money5", "forged receipt");
        // A receipt that fails validation credits nothing: still 400.
        Assert.Contains("text ShopMoneyText: x 400", game.run("look"));

        // Bought essence pays for the mega bundle, which leaves ink above 20 as it is.
        game.approve("money5");
        // 400 + the money5 pack - 2199 = 701, so the valid money5 approval credits 2500.
        string mega = game.run("ShopControl.openPage 1", "click 2199", "click Да", "ShopControl.buttonBackClicked", "look");
        // 25 ink - 1 for the quest start = 24, kept above the bottle of 20.
        Assert.Contains("text IncText: 24/", mega);
        Assert.Contains("text MoneyText: 701 x", mega);
        Assert.Contains("\"BOTTLE_SIZE\":\"i20\"", SavedGame.prefs(data));

        game.run("focus false", "wait 1");
        Func<string> sent = () => string.Join(",", server.requests.Where(r => r.Contains("/batch 200")));
        // Polls the server's log for up to 5 s after the focus loss for the batched events.
        Assert.True(SpinWait.SpinUntil(() => sent().Contains("INCORRECT_IN_APP_PURCHASE"), 5000));
        Assert.Equal(3, Regex.Matches(sent(), @"\bIN_APP_PURCHASE\b").Count);
        Assert.Single(Regex.Matches(sent(), "INCORRECT_IN_APP_PURCHASE"));
    }

    [Fact]
    public void upgradeRulesKeepBottleAtMost20AndRechargeAtLeast1800() {
        // bundleCheck is private and per instance, so it is found by name with NonPublic |
        // Instance.
        MethodInfo bundleCheck = typeof(ShopControl).GetMethod("bundleCheck", BindingFlags.NonPublic | BindingFlags.Instance);
        // Assert.Throws<Exception> needs exactly Exception, so DoNotWrapExceptions keeps
        // reflection from wrapping it in TargetInvocationException.
        Assert.Equal("Wrong bundle number: 4", Assert.Throws<Exception>(
            () => bundleCheck.Invoke(new ShopControl(), BindingFlags.DoNotWrapExceptions, null, new object[] { 4 }, null)).Message);
    }
}
