/*
 * Runs the shop scene. On start it hides the main camera, fills three tab panels with items and
 * opens the default tab. Each game item is registered on a ShopPanel with two delegates from this
 * class: a check that decides whether the item is offered, and a buy handler that applies it. The
 * trailing number given at registration matches what those handlers read as their argument. The
 * upgrade handlers change the shared Settings values, save them with SaveLoader and redraw the two
 * progress bars. Real-money items are built later, in a coroutine that follows an internet check.
 */
using System;
using System.Collections;
using Assets.Resources.Scripts.Controls;
using Assets.Resources.Scripts.GameObjects.Enums;
using Assets.Resources.Scripts.GameObjects.Shop.Items;
using Assets.Resources.Scripts.SaveLoad;
using Assets.Resources.Scripts.Sources;
using Assets.Resources.Scripts.Utils;
using CompleteProject;
using Resources.Scripts.Controls;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Resources.Scripts.GameObjects.Shop
{
    public class ShopControl : MonoBehaviour
    {
        /// <summary>
        /// Key of the player pref that, when true, makes Start run the shop tutorial once.
        /// </summary>
        public static String NEED_SHOP_LEARNING = "NEED_SHOP_LEARNING";
        public static int COST_6_INKS = 189;
        /// <summary>
        /// Tab index passed to openPage at the end of Start: 1 is ads, 2 is ink, 3 is money.
        /// </summary>
        public static int startPageIdx = 3;

        private Image imgTimeProgress;
        private Image imgBottleProgress;
        private ShopPanel inkPanel;

        // Use this for initialization
        private void Start()
        {
            GameObject.Find("Main Camera").SetActive(false);
            MessageControl.instantiateForNewScene(TScenes.ShopScene);
            instantiateAndSetProgressImages();
            updateMoneyText();
            instantiateItems();
            // The flag is cleared before the tutorial starts, so the tutorial runs only on the
            // first visit that finds it set.
            var needLearning = SaveLoader.getPlayerPrefBool(NEED_SHOP_LEARNING);
            if (needLearning)
            {
                SaveLoader.savePlayerPref(NEED_SHOP_LEARNING, false);
                PlayerShopLearning.instance.startLearning();
            }
            // The tab is opened last, after every panel has been filled.
            openPage(startPageIdx);
        }

        /// <summary>
        /// Opens a tab by invoking the onClick of the "Tab" button under the named control. Any
        /// index other than 1, 2 or 3 does nothing. If a named object or its button is missing, the
        /// resulting exception is logged rather than thrown.
        /// </summary>
        public void openPage(int idx)
        {
            try
            {
                switch (idx)
                {
                    case 1:
                        GameObject.Find("AdControl").transform.Find("Tab").GetComponent<Button>().onClick.Invoke();
                        break;
                    case 2:
                        GameObject.Find("InkControl").transform.Find("Tab").GetComponent<Button>().onClick.Invoke();
                        break;
                    case 3:
                        GameObject.Find("MoneyControl").transform.Find("Tab").GetComponent<Button>().onClick.Invoke();
                        break;
                }
            }
            catch (Exception e)
            {
                SimpleLogger.Error(e.Message);
            }
        }

        /// <summary>
        /// Builds the ad and ink panels synchronously and then starts the coroutine for the money
        /// panel. Items are added first and instantiated in one pass per panel.
        /// </summary>
        private void instantiateItems()
        {
            // Item height comes from the shop's width, so items scale with the screen; for
            // example, a width of 1000 gives 247.5.
            float baseItemHeight = GameObject.Find("Shop").GetComponent<RectTransform>().rect.width * 0.2475f;
            var adPanel = new ShopPanel(GameObject.Find("AdPanel"), baseItemHeight);
            adPanel.addGameItem("Посмотреть рекламу",
                "+ 5 эссенций за просмотр", "Вы хотите получить 5 эссенций за просмотр рекламы?",
                0, GameItems.AdWatch, null, (ignored) =>
                {
                    // The first callback shows a failure message; the second awards 5 essences.
                    AdsControl.showRewardedAds(() =>
                    {
                        MessageControl.showMessage(
                            "Невозможно отобразить рекламу. Возможно отсутствует подключение к интернету или превышен дневной лимит. Пожалуйста, попробуйте повторить попытку позже.");
                    }, () =>
                    {
                        AwardControl.awardPlayer("Shop", "Спасибо за просмотр рекламы. Мы ценим, что вы с нами!", 5);
                    }, false);
                }, 0);
            // addBlocked hides this item once the ad-block pref has been saved, so it can be
            // bought only once.
            adPanel.addGameItem("Убрать рекламу",
                "Навсегда!!!", "Вы хотите купить отключение рекламы перед квестами?", 699,
                GameItems.adBlock, addBlocked, (ignored) =>
                {
                    SaveLoader.savePlayerPref(PrefsEnum.ADD_BLOCK.ToString(), true);
                    Settings.adBlocked = true;
                }, 0);
            // Bundle number 0 makes bundleCheck offer this item while either the bottle or the
            // reload time can still be improved by one step.
            adPanel.addGameItem("Игра без лимитов!",
                "Купить все со скидкой 30%!",
                "Вы хотите отключить рекламу и прокачать время перезарядки и колбу до максимума? + колба будет сразу заполнена до 20 чернил! Забудьте про ограничения по чернилам раз и навсегда!", 2199,
                GameItems.MegaBundle, bundleCheck, megaBundleBought, 0);
            adPanel.instantiateAll();

            inkPanel = new ShopPanel(GameObject.Find("InkPanel"), baseItemHeight);
            // For ink items, the trailing number is the ink count that inkBought adds.
            inkPanel.addGameItem("Чернила", "+3 чернила", "Вы хотите купить 3 чернила?", 99,
                GameItems.Ink3, null, inkBought, 3);
            inkPanel.addGameItem("Чернила", "+6 чернил", "Вы хотите купить 6 чернил?", COST_6_INKS,
                GameItems.Ink6, null, inkBought, 6);
            inkPanel.addGameItem("Чернила", "+8 чернил", "Вы хотите купить 8 чернил?", 219,
                GameItems.Ink8, null, inkBought, 8);
            // For time items, the trailing number is seconds: 120, 240 and 360 give 2, 4 and 6
            // minutes.
            inkPanel.addGameItem("Время", "-2 минуты",
                "Вы хотите навсегда уменьшить время ожидания перезарядки чернил на 2 минуты?", 69,
                GameItems.TimeCut2, canCutTimeOn, timeCutBought, 120);
            inkPanel.addGameItem("Время", "-4 минуты",
                "Вы хотите навсегда уменьшить время ожидания перезарядки чернил на 4 минуты?", 129,
                GameItems.TimeCut4, canCutTimeOn, timeCutBought, 240);
            inkPanel.addGameItem("Время", "-6 минут",
                "Вы хотите навсегда уменьшить время ожидания перезарядки чернил на 6 минут?", 199,
                GameItems.TimeCut6, canCutTimeOn, timeCutBought, 360);
            inkPanel.addGameItem("Колба", "+1 к максимуму",
                "Вы хотите увеличить максимальное число хранимых чернил на 1?", 79,
                GameItems.BottleSize1, canAddToInkMax, bottleExpandBought, 1);
            inkPanel.addGameItem("Колба", "+2 к максимуму",
                "Вы хотите увеличить максимальное число хранимых чернил на 2?", 149,
                GameItems.BottleSize2, canAddToInkMax, bottleExpandBought, 2);
            inkPanel.addGameItem("Колба", "+3 к максимуму",
                "Вы хотите увеличить максимальное число хранимых чернил на 3?", 199,
                GameItems.BottleSize3, canAddToInkMax, bottleExpandBought, 3);
            // For bundles, the trailing number selects the case in bundleCheck and bundleBought,
            // and each case combines the matching ink, time and bottle amounts.
            inkPanel.addGameItem("Набор \"малый\"", "-13% на +3 чернила, -2 минуты, +1 к колбе",
                "Вы хотите купить \"малый\" набор?", 229,
                GameItems.Bundle1, bundleCheck, bundleBought, 1);
            inkPanel.addGameItem("Набор \"средний\"", "-15% на +6 чернил, -4 минуты, +2 к колбе",
                "Вы хотите купить \"средний\" набор?", 419,
                GameItems.Bundle2, bundleCheck, bundleBought, 2);
            inkPanel.addGameItem("Набор \"большой\"", "-20% на +8 чернил, -6 минут, +3 к колбе",
                "Вы хотите купить \"большой\" набор?", 549,
                GameItems.Bundle3, bundleCheck, bundleBought, 3);
            inkPanel.instantiateAll();
            try
            {
                StartCoroutine(instantiatePurchaseItems(baseItemHeight));
            }
            catch (Exception e)
            {
                SimpleLogger.Error("Error during inialization purchase items.", e);
            }
        }

        /// <summary>
        /// Runs the internet check with the value 3 and builds the money panel at once. It waits 3
        /// seconds and, if the check still reports no connection, warns that some items could not
        /// load. Products that fail to load are dropped inside addPurchaseItem.
        /// </summary>
        private IEnumerator instantiatePurchaseItems(float shopItemHeight)
        {
            InternetChecker.updateInternetStatus(3);
            var moneyPanel = new ShopPanel(GameObject.Find("MoneyPanel"), shopItemHeight);
            moneyPanel.addPurchaseItem(PurchaseItems.money1);
            moneyPanel.addPurchaseItem(PurchaseItems.money2);
            moneyPanel.addPurchaseItem(PurchaseItems.money3);
            moneyPanel.addPurchaseItem(PurchaseItems.money4);
            moneyPanel.addPurchaseItem(PurchaseItems.money5);
            moneyPanel.instantiateAll();
            yield return new WaitForSeconds(3);
            if (!InternetChecker.internetAvailable)
            {
                MessageControl.showMessageBox("Плохое соединение",
                    "Проблема с подключением к интернету. Не удалось загрузить некоторые предметы.");
            }
        }

        /// <summary>
        /// Shows upgrade progress: 1 is the bottle, 2 is the reload time. The maxima 15 and 90
        /// match the divisors in the two progress-bar methods.
        /// </summary>
        public void showMessageClick(int idx)
        {
            switch (idx)
            {
                case 1:
                    int bottleUpgrades = Settings.inkBottleNum - Settings.MIN_INK_BOTTLE_NUM;
                    int max = 15;
                    MessageControl.showMessage("Вы прокачали размер колбы с чернилами на\n" + bottleUpgrades +
                                               " из " + max + "\nТекущий размер колбы: " + Settings.inkBottleNum);
                    break;
                case 2:
                    // The reduction rounds up; for example, 150 seconds cut shows as 3 minutes,
                    // while the remaining reload time below rounds down.
                    int timeRedused = Mathf.CeilToInt((Settings.MAX_INK_RELOAD_TIME_SECONDS - Settings.inkReloadTimeSeconds) / 60f);
                    int maxValue = Mathf.CeilToInt(90f);
                    int currentTime = Mathf.FloorToInt((float) Settings.inkReloadTimeSeconds / 60);
                    MessageControl.showMessage("Вы прокачали время перезарядки чернил на\n" +
                                               timeRedused + " из " + maxValue +
                                               "\nВремя восстановления чернил: " + currentTime + " мин.");
                    break;
            }
        }

        /// <summary>
        /// Each image is stored before its update method runs, because both update methods skip a
        /// null image.
        /// </summary>
        private void instantiateAndSetProgressImages()
        {
            imgBottleProgress = GameObject.Find("BottleProgress").GetComponent<Image>();
            updateInkBottleProgressImage();
            imgTimeProgress = GameObject.Find("TimeProgress").GetComponent<Image>();
            updateTimeProgressImage();
        }

        public void buttonBackClicked()
        {
            SceneControl.resumeMainScene();
        }

        /// <summary>
        /// Maxes out both upgrades, turns ads off and saves each change. Ink is raised only when it
        /// is below 20. The progress bars and ink panel are refreshed afterward, so that ink items
        /// whose checks now fail are removed.
        /// </summary>
        private void megaBundleBought(int number)
        {
            SaveLoader.savePlayerPref(PrefsEnum.ADD_BLOCK.ToString(), true);
            Settings.adBlocked = true;
            Settings.inkReloadTimeSeconds = Settings.MIN_INK_RELOAD_TIME_SECONDS;
            SaveLoader.savePlayerPref(PrefsEnum.TIME_RELOAD.ToString(), Settings.MIN_INK_RELOAD_TIME_SECONDS);
            Settings.inkBottleNum = Settings.MAX_INK_BOTTLE_NUM;
            SaveLoader.savePlayerPref(PrefsEnum.BOTTLE_SIZE.ToString(), Settings.MAX_INK_BOTTLE_NUM);
            if (GameControl.getInk() < 20)
            {
                GameControl.addInk(20, false);
            }

            updateTimeProgressImage();
            updateInkBottleProgressImage();
            if (inkPanel != null)
            {
                inkPanel.recheckItemConditions();
            }
            else
            {
                SimpleLogger.Error("Ink panel null, can't call recheck for mega bundle!");
            }
        }

        /// <summary>
        /// Adds the bought amount of ink to the player's ink.
        /// </summary>
        private void inkBought(int inkCount)
        {
            GameControl.addInk(inkCount, true);
        }

        /// <summary>
        /// The bar fills with seconds cut from the maximum over 5400; for example, 1800 seconds cut
        /// gives one third.
        /// </summary>
        private void updateTimeProgressImage()
        {
            if (imgTimeProgress != null)
            {
                imgTimeProgress.fillAmount = (Settings.MAX_INK_RELOAD_TIME_SECONDS - Settings.inkReloadTimeSeconds) / 5400f;
            }
        }

        private void updateInkBottleProgressImage()
        {
            // The bar fills with bottle upgrades over 15; for example, 3 upgrades gives 0.2.
            if (imgBottleProgress != null)
                imgBottleProgress.fillAmount = (Settings.inkBottleNum - Settings.MIN_INK_BOTTLE_NUM) / 15f;
        }

        /// <summary>
        /// Lowers the saved reload time. It also shortens the running timer by the same amount, so
        /// the countdown already in progress gains the cut at once.
        /// </summary>
        private void timeCutBought(int seconds)
        {
            Settings.inkReloadTimeSeconds -= seconds;
            updateTimeProgressImage();
            SaveLoader.savePlayerPref(PrefsEnum.TIME_RELOAD.ToString(), Settings.inkReloadTimeSeconds);
            InterfaceShortScripts.Timer.setSecondsLeft(InterfaceShortScripts.Timer.getSecondsLeft() - seconds);
        }

        /// <summary>
        /// Enlarges the bottle and saves it. It then tells the timer whether the current ink
        /// already fills the new size and rewrites the "ink/max" text.
        /// </summary>
        private void bottleExpandBought(int slots)
        {
            Settings.inkBottleNum += slots;
            updateInkBottleProgressImage();
            SaveLoader.savePlayerPref(PrefsEnum.BOTTLE_SIZE.ToString(), Settings.inkBottleNum);
            InterfaceShortScripts.Timer.inksReachedLimit(GameControl.getInk() >= Settings.inkBottleNum);
            GameObject.Find("IncText").GetComponent<Text>().text = string.Format("{0}/{1}", GameControl.getInk(),
                Settings.inkBottleNum);
        }

        /// <summary>
        /// Applies one bundle by calling the single-item handlers in order. Any number other than 1
        /// to 3 throws.
        /// </summary>
        private void bundleBought(int number)
        {
            switch (number)
            {
                case 1:
                    inkBought(3);
                    bottleExpandBought(1);
                    timeCutBought(120);
                    break;
                case 2:
                    inkBought(6);
                    bottleExpandBought(2);
                    timeCutBought(240);
                    break;
                case 3:
                    inkBought(8);
                    bottleExpandBought(3);
                    timeCutBought(360);
                    break;
                default:
                    throw new Exception("Wrong bundle number: " + number);
            }
        }

        /// <summary>
        /// True while the ad-block pref is unset. The argument is ignored.
        /// </summary>
        public bool addBlocked(int number)
        {
            return !SaveLoader.getPlayerPrefBool(PrefsEnum.ADD_BLOCK.ToString());
        }

        /// <summary>
        /// A bundle is offered only if both of its upgrades still fit within the limits. Case 0 is
        /// used by the mega bundle.
        /// </summary>
        private bool bundleCheck(int number)
        {
            switch (number)
            {
                case 0:
                    return canAddToInkMax(1) || canCutTimeOn(1);
                case 1:
                    return canAddToInkMax(1) && canCutTimeOn(120);
                case 2:
                    return canAddToInkMax(2) && canCutTimeOn(240);
                case 3:
                    return canAddToInkMax(3) && canCutTimeOn(360);
                default:
                    throw new Exception("Wrong bundle number: " + number);
            }
        }

        /// <summary>
        /// True if the bottle plus the given slots stays at or under the maximum.
        /// </summary>
        private bool canAddToInkMax(int number)
        {
            return Settings.MAX_INK_BOTTLE_NUM >= Settings.inkBottleNum + number;
        }

        /// <summary>
        /// True if the reload time minus the given seconds stays at or above the minimum. For
        /// example, with 600 and a minimum of 480, cutting 120 passes and cutting 240 fails.
        /// </summary>
        private bool canCutTimeOn(int number)
        {
            return Settings.MIN_INK_RELOAD_TIME_SECONDS <= Settings.inkReloadTimeSeconds - number;
        }

        /// <summary>
        /// Static, so other code can refresh the coin count. It finds the text object by name on
        /// each call.
        /// </summary>
        public static void updateMoneyText()
        {
            GameObject.Find("ShopMoneyText").GetComponent<Text>().text = "x " + GameControl.getMoney();
        }
    }
}
