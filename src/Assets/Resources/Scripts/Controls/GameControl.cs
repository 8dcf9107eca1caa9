/*
 * Central static game state for a Unity game: it holds the scenario list, the index of the shown
 * scenario, and the score, money and ink, and keeps the on-screen texts in step whenever these
 * change. Scenarios are swapped in through updateScenarios and then shown, loaded or disposed by
 * index. Money and ink live in HackSecureObject wrappers that check every read and write against a
 * stored hash. When focus is lost the quit time is stored and progress saved; when focus returns,
 * loadTimer credits the ink earned in the time away and resets the countdown.
 */
using System;
using System.Collections.Generic;
using Assets.Resources.Scripts.GameObjects;
using Assets.Resources.Scripts.GameObjects.Enums;
using Assets.Resources.Scripts.GameObjects.InterfaceShortScripts;
using Assets.Resources.Scripts.MiniQuest;
using Assets.Resources.Scripts.SaveLoad;
using Assets.Resources.Scripts.Sources;
using Assets.Resources.Scripts.Utils;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Resources.Scripts.Controls {
    public class GameControl {
        private static List<Scenario> scenarios;
        private static DateTime quitTime;
        /// <summary>
        /// Looked up once, when the class is first used, so an InterfaceControl must already exist
        /// in the scene by then.
        /// </summary>
        private static readonly InterfaceControl interfaceControl = UnityEngine.Object.FindObjectOfType<InterfaceControl>();
        /// <summary>
        /// Stays -1 until a scenario is shown, so callers that index scenarios with it need
        /// showScenario to have run first.
        /// </summary>
        private static int currentScenarioIdx = -1;
        private static int score;
        private static readonly HackSecureObject money = new HackSecureObject();
        private static readonly HackSecureObject ink = new HackSecureObject();

        public static int getScore() {
            return score;
        }

        public static int getInk() {
            return ink.getValue();
        }

        public static void loadGame(InterfaceControl ic) {
            // The save is loaded before the first-start flag is read, so the flag comes from
            // stored preferences.
            SaveLoader.load(false);
            if (SaveLoader.getPlayerPrefBool(PrefsEnum.FIRST_START)) {
                showScenario("ПЛАНЕТА АНУНАК");
                PlayerLearning.instance.startLearning();
            }
        }

        public static int getIndexOfScenarioByName(string name) {
            for (int i = 0; i < scenarios.Count; i++) {
                if (scenarios[i].getName() == name) {
                    return i;
                }
            }
            // A missing name yields 0, so callers fall back to the first scenario rather than
            // failing.
            return 0;
        }

        public static void updateScenarios(List<Scenario> newScenarios) {
            scenarios = newScenarios;
        }

        public static void callDisposeQuests() {
            scenarios[currentScenarioIdx].dispose();
        }

        public static void openCurrentScenario() {
            scenarios[currentScenarioIdx].load();
        }

        /// <summary>
        /// Wraps at both ends: from the last index a step of +1 goes to 0, and from index 0 a step
        /// of -1 goes to the last scenario. An overshoot past the end always lands on 0 rather than
        /// wrapping by the remainder.
        /// </summary>
        public static void switchScenario(int number) {
            if (currentScenarioIdx + number >= scenarios.Count) {
                showScenario(0);
            }
            else if (currentScenarioIdx + number < 0) {
                showScenario(scenarios.Count - 1);
            }
            else {
                showScenario(currentScenarioIdx + number);
            }
        }

        public static Quest getQuestByName(string name) {
            foreach (Scenario scenario in scenarios) {
                foreach (Quest quest in scenario.getQuests()) {
                    if (quest.getName() == name) {
                        return quest;
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Losing focus stamps the quit time and saves. Regaining focus rounds the remaining
        /// countdown up and uses it to credit ink for the time away.
        /// </summary>
        public static void applicationChangedFocus(Boolean hasFocus) {
            if (hasFocus) {
                int secondsLeft = Mathf.CeilToInt(Timer.getSecondsLeft());
                loadTimer(quitTime, secondsLeft);
            }
            else {
                quitTime = DateTime.Now;
                SaveLoader.save(scenarios);
            }
        }

        public static void releaseMoney() {
            // Adds the negated balance, which brings money to zero and refreshes the money texts
            // through addMoney.
            addMoney(-money.getValue());
        }

        public static void releseInk() {
            // ignoreLimit is irrelevant here because negative amounts skip the limit branch.
            addInk(-ink.getValue(), false);
        }

        public static void saveGameDataWithCondition(Boolean force = false) {
            // Saves only while the quest scene is the paused scene, unless force is set.
            if (SceneControl.pausingScene == TScenes.QuestScene || force) {
                SaveLoader.save(scenarios);
            }
        }

        public static bool isCurrentScenarioFree() {
            // Returns false when no scenario has been shown yet, when the list is unset, or when
            // the lookup throws; the exception is logged.
            if (currentScenarioIdx >= 0 && scenarios != null) {
                try {
                    return scenarios[currentScenarioIdx].isAccessFree();
                }
                catch (Exception ex) {
                    SimpleLogger.Error(ex);
                }
            }
            return false;
        }

        /// <summary>
        /// The quests screen is hidden before the scenario is shown, and the current index changes
        /// only after show succeeds.
        /// </summary>
        public static void showScenario(int index) {
            interfaceControl.showQuestsScreen(false);
            scenarios[index].show();
            currentScenarioIdx = index;
        }

        public static void showScenario(string name) {
            int index = getIndexOfScenarioByName(name);
            interfaceControl.showQuestsScreen(false);
            scenarios[index].show();
            currentScenarioIdx = index;
        }

        public static void showQuestsOfScenario(string scenarioName) {
            foreach (var scenario in scenarios) {
                if (scenario.getName() == scenarioName) {
                    // Disposes the quests of the current scenario before switching, so a scenario
                    // must already be shown or the -1 index throws.
                    callDisposeQuests();
                    showQuestsOfScenario(scenario);
                    return;
                }
            }
            MessageControl.showMessage("Возникла ошибка отображения. Попробуйте открыть сценарий по клику на картинку. Отчет об ошибке отправлен!");
            SimpleLogger.Error("Error of scenario show: " + scenarioName);
        }

        public static void showQuestsOfCurrentScenario() {
            interfaceControl.showQuestsScreen(true);
            scenarios[currentScenarioIdx].load();
        }

        public static void showQuestsOfScenario(Scenario scenario) {
            // IndexOf relies on the instance being in the list; -1 would make showScenario throw.
            int index = scenarios.IndexOf(scenario);
            SimpleLogger.Log(Utils.LogType.TRACE_DEBUG, scenario.getName() + " scenario index: " + index);
            showScenario(index);
            interfaceControl.showQuestsScreen(true);
            scenario.load();
        }

        public static void loadScore(int newScore) {
            score = newScore;
            GameObject scoreobj = GameObject.Find("ScoreText");
            Text scoretext = scoreobj.GetComponent<Text>();
            scoretext.text = newScore + string.Empty;
        }

        public static void addScore(int addScore) {
            // The compound assignment updates score before loadScore stores the same total again
            // and redraws the text.
            loadScore(score += addScore);
        }

        public static void loadInk(int newInc) {
            // Zeroing first and then adding with ignoreLimit means saved ink above the bottle
            // limit is kept as is.
            ink.setValue(0);
            addInk(newInc, true);
        }

        /// <summary>
        /// Negative amounts are always applied, and setValue clamps the result at 0. Positive
        /// amounts respect the limit unless ignoreLimit is set: ink already above the limit gets
        /// nothing, and otherwise the total is capped. For example, with a limit of 5, holding 4
        /// and adding 3 gives 5.
        /// </summary>
        public static void addInk(int amount, bool ignoreLimit) {
            if (amount != 0) {
                if (amount < 0) {
                    ink.changeValue(amount);
                }
                else {
                    if (!ignoreLimit) {
                        if (ink.getValue() <= Settings.inkBottleNum) {
                            ink.changeValue(amount);
                            if (ink.getValue() > Settings.inkBottleNum) {
                                ink.setValue(Settings.inkBottleNum);
                            }
                        }
                    }
                    else {
                        ink.changeValue(amount);
                    }
                }

                // The timer is told whether the limit is reached only when the amount is non-zero,
                // but the text below is refreshed every time.
                Timer.inksReachedLimit(ink.getValue() >= Settings.inkBottleNum);
            }

            GameObject.Find("IncText").GetComponent<Text>().text = string.Format("{0}/{1}",
                ink, Settings.inkBottleNum);
        }

        public static void loadLastQuest(string questName, string passedSteps,
                List<ChangedItemObj> items, SaveLoader.QuestForkPoint lastForkPoint, string stepHistory) {
            try {
                // The scene parameters are stored before the quest is looked up, so they are set
                // even when the lookup fails.
                LoadingScreen.show(GameObject.Find("CanvasMain"));
                SceneControl.setItemList(items);
                SceneControl.setStringParam(SceneParameterEnum.questName, questName);
                SceneControl.setStringParam(SceneParameterEnum.passedSteps, passedSteps);
                SceneControl.setStringParam(SceneParameterEnum.textHistory, stepHistory);
                SceneControl.setLastQuestForkPoint(lastForkPoint);
                Quest quest = null;
                foreach (Scenario scenario in scenarios) {
                    quest = scenario.getQuest(questName);
                    if (quest != null) {
                        SimpleLogger.Log(Utils.LogType.TRACE_DEBUG, "Found quest in " + scenario.getName() + " name");
                        showQuestsOfScenario(scenario);
                        SceneControl.pauseGameWithScene(TScenes.QuestScene,
                            quest.questEndCallback);
                        return;
                    }
                }
                // Reaching here means no scenario contained the quest; the exception is caught
                // just below and only logged.
                if (quest == null) {
                    throw new Exception("Not found quest for name during loading: " + questName);
                }
            }
            catch (Exception ex) {
                SimpleLogger.Error("Error during quest loading.", ex);
            }
        }

        public static void addMoney(int count) {
            money.changeValue(count);

            InterfaceControl.setMoneyText(money.getValue());

            GameObject shopMoneyText = GameObject.Find("ShopMoneyText");
            if (shopMoneyText != null) {
                // The shop text is optional, so it is updated only when that object exists in the
                // scene.
                shopMoneyText.GetComponent<Text>().text = "x " + money;
            }
        }

        public static int getMoney() {
            return money.getValue();
        }
        
        public static void loadTimer(string quitedDateTime, int secondsLeft) {
            DateTime quitTime = Convert.ToDateTime(quitedDateTime);
            loadTimer(quitTime, secondsLeft);
        }

        /// <summary>
        /// Ink is credited only while below the bottle limit, but the countdown is set in either
        /// case.
        /// </summary>
        public static void loadTimer(DateTime quitTime, int secondsLeft) {
            if (ink.getValue() < Settings.inkBottleNum) {
                int secondsBetween = Mathf.FloorToInt(HelpingUtil.doubleToFloat((DateTime.Now - quitTime).TotalSeconds));
                // A quit time more than ten hours in the future means the clock moved backwards.
                // This is reported, a warning is shown, and the countdown restarts with no ink
                // granted.
                if (secondsBetween < -10 * 60 * 60) {
                    AnalyticsClient.sendEvent(EventEnum.INCOME_CHEATING,
                        new Dictionary<string, string> {
                            {"reason", "3"}
                        });
                    MessageControl.showMessageBox("Обнаружено нарушение",
                        "Внимание, была замечена подозрительная активность в приложении - зафиксирована накрутка чернил. При повторном обнаружении подобной активности Вы будете исключены из рейтинга и будут предприняты меры ограничения доступа к игре.");
                    Timer.setSecondsLeft(Settings.inkReloadTimeSeconds);
                    return;
                }
                // Whole reload periods give one ink each, and the remainder is set against the
                // countdown left at quit. Example with a reload of 600: 1500 seconds away and 200
                // left gives 2 inks and rest 300; because 300 >= 200 that becomes 3 inks with 600
                // - 300 + 200 = 500 seconds left. With rest 100 instead, 100 seconds would be
                // left.
                int inksToAdd = secondsBetween / Settings.inkReloadTimeSeconds;
                int rest = secondsBetween % Settings.inkReloadTimeSeconds;
                if (rest >= secondsLeft) {
                    inksToAdd++;
                    secondsLeft = Settings.inkReloadTimeSeconds - rest + secondsLeft;
                }
                else {
                    secondsLeft -= rest;
                }
                addInk(inksToAdd, false);
            }
            Timer.setSecondsLeft(secondsLeft);
        }
    }

    /// <summary>
    /// Stores an int as text: the value is subtracted from SUBTRACT_VALUE and wrapped in fixed
    /// noise strings. The hash of that text is recorded after each write. For example, a value of 5
    /// is kept as 999999995 between the noise pieces.
    /// </summary>
    class HackSecureObject {
        private int lastValueHash;
        private string value;
        private const int SUBTRACT_VALUE = 1000000000;
        private string noiseValue1 = "1xyu";
        private string noiseValue2 = "#150$";
        private string noiseValue3 = "ˆ100*";

        public HackSecureObject(int value = 0) {
            int toSubtract = SUBTRACT_VALUE - value;
            this.value = string.Format("{0}{1}{2}{3}{4}{5}{6}{7}{8}",
                noiseValue1, noiseValue2, noiseValue3, noiseValue1, toSubtract, noiseValue2, noiseValue2, noiseValue3, noiseValue1);
            lastValueHash = this.value.GetHashCode();
        }

        /// <summary>
        /// A mismatch means the stored text changed without a write through this class, and that
        /// triggers the hack reaction.
        /// </summary>
        private void checkHash() {
            if (lastValueHash != this.value.GetHashCode()) {
                SecurityUtil.hackReaction("2");
            }
        }

        public void setValue(int value) {
            // Negative values are clamped to 0, so balances never go below zero.
            if (value < 0) {
                value = 0;
            }
            checkHash();
            int toSubtract = SUBTRACT_VALUE - value;
            this.value = string.Format("{0}{1}{2}{3}{4}{5}{6}{7}{8}",
            noiseValue1, noiseValue2, noiseValue3, noiseValue1, toSubtract, noiseValue2, noiseValue2, noiseValue3, noiseValue1);
            lastValueHash = this.value.GetHashCode();
        }

        public int getValue() {
            checkHash();
            // Removing every noise piece leaves only the offset number, which is parsed and
            // subtracted back from SUBTRACT_VALUE.
            return SUBTRACT_VALUE - int.Parse(value.Replace(noiseValue1, "").Replace(noiseValue2, "").Replace(noiseValue3, ""));
        }

        public void changeValue(int value) {
            checkHash();
            // The sum goes through setValue, so the clamp at zero and the hash refresh apply here
            // as well.
            setValue(getValue() + value);
        }

        public override string ToString() {
            // Formatting the object prints the decoded value, as the ink and money texts do.
            return getValue().ToString();
        }
    }
}
