/*
 * Holds one scenario's quests and running score and draws the scenario on the main screen. Quests
 * are looked up by id, and the code expects ids 1 to n: load walks ids 1 to Count, and
 * getQuest(int) throws on a missing id. show fills the background, name, author and score, then
 * switches between the available and coming-soon states and updates the lock panel. load builds
 * the quest rows and unlocks quest 1. questPassed adds to both the global score and the scenario
 * score and unlocks the next quest.
 */
using System;
using System.Collections.Generic;
using Assets.Resources.Scripts.Controls;
using Assets.Resources.Scripts.GameObjects.InterfaceObjects;
using Assets.Resources.Scripts.MiniQuest;
using Assets.Resources.Scripts.SaveLoad;
using Assets.Resources.Scripts.Sources;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace Assets.Resources.Scripts.GameObjects
{
    public class Scenario
    {
        private static readonly Color COOMING_SOON_COLOR = new Color(0.882f, 0.6745f, 0.6745f);

        private string author;

        private string imageName;

        private string name;
        private List<Quest> quests;
        private int score;

        /// <summary>
        /// The image name and the author are looked up once by scenario name; quests start empty
        /// and are filled through addQuest.
        /// </summary>
        public Scenario(string name, int score)
        {
            this.name = name;
            this.score = score;
            imageName = ScenarioStaticData.getScenarioImage(name);
            author = ScenarioStaticData.getAuthor(name);
            quests = new List<Quest>();
        }

        /// <summary>
        /// Добавляет квест к сценарию
        /// </summary>
        /// <param name="id"> айдишник</param>
        /// <param name="name">имя</param>
        /// <param name="attempts"> нужные попытки</param>
        /// <param name="isPassed"> пройден? </param>
        /// <param name="items">нужные айтемы</param>
        /// <param name="itemText">нужный текст последней подсказки</param>
        public void addQuest(int id, string name, int attempts, bool isPassed, ChangedItemObj[] items, string itemText)
        {
            // Each quest gets a reference to this scenario, which it can use to report back
            // through questPassed.
            quests.Add(new Quest(id, name, attempts, isPassed, this, items, itemText));
        }

        /// <summary>
        /// Взять квест по имени
        /// </summary>
        /// <param name="name">имя</param>
        /// <returns> квест </returns>
        public Quest getQuest(string name)
        {
            // Returns the first quest with that name, or null when no quest matches.
            if (quests == null) return null;
            foreach (Quest quest in quests)
            {
                if (quest.getName() == name)
                {
                    return quest;
                }
            }
            return null;
        }

        /// <summary>
        /// Взять все измененные айтемы с переходом на новый квест.
        /// </summary>
        /// <param name="id"> айдишник квеста</param>
        /// <returns> массив айтемов</returns>
        public ChangedItemObj[] getQuestStartItems(int id)
        {
            // Quest 1 has no predecessor, so it gets null. Otherwise the items left by the
            // previous quest are returned, e.g. id 3 returns quest 2's items; a missing
            // predecessor throws.
            if (id == 1)
            {
                return null;
            }
            return getQuest(id - 1).getItems();
        }

		/// <summary>
		/// Rebuilds the score from scratch as the sum of the quest scores, replacing whatever
		/// questPassed had added.
		/// </summary>
		public void recalcScenarioScore()
		{
			int result = 0;
			
			foreach (Quest quest in quests) {
				result += quest.getQuestScore();
			}
			
			score = result;
			
			updateScore();
		}

        /// <summary>
        /// Сигнализирует, что квест был пройден
        /// </summary>
        public void questPassed(int id, int score)
        {
            // The score goes to both the game-wide total and this scenario's total, and the screen
            // is refreshed at once.
            GameControl.addScore(score);
            this.score += score;
            updateScore();
            // Example with 5 quests: passing quest 4 unlocks quest 5, and passing quest 5 unlocks
            // nothing.
            if (quests.Count > id)
                getQuest(id + 1).unlock();
        }

        /// <summary>
        /// Взять квест по айди
        /// </summary>
        /// <param name="id"> айдишник</param>
        /// <returns> квест</returns>
        private Quest getQuest(int id)
        {
            foreach (Quest quest in quests)
            {
                if (quest.getId() == id)
                {
                    return quest;
                }
            }
            // Unlike the lookup by name, a missing id throws instead of returning null.
            throw new Exception("Now found quest with id " + id + ", something went wrong");
        }

        public string getName()
        {
            return name;
        }

        public string getImageName()
        {
            return imageName;
        }

        public string getAuthor()
        {
            return author;
        }

        public int getQuestsNum()
        {
            return quests.Count;
        }

        /// <returns>Общий счет сценария</returns>
        public int getScore()
        {
            return score;
        }

        public List<Quest> getQuests()
		{
			return quests;
		}


        /// <summary>
        /// Вывод данных о сценарии на сцену
        /// </summary>
        public void show()
        {
            var background = GameObject.Find("BackgroundImage");
            var image = background.GetComponent<Image>();
            image.sprite =
               UnityEngine.Resources.Load<Sprite>("Images/Interface/MainScreen/ScenarioBackgrounds/" + imageName);
            var nameObject = GameObject.Find("ScenarioName");
            var nameText = nameObject.GetComponent<Text>();
            // One specific scenario name gets a second line appended; every other name is shown as
            // is.
            nameText.text = name != "КАПИТАН КЛАРК" ? name : name + "\n(в разработке)";
            var authorObject = GameObject.Find("AutorName");
            var authorText = authorObject.GetComponent<Text>();
            authorText.text = string.Format("автор: {0}", this.author);
            var backgroundButton = background.GetComponent<Button>();
            updateScore();
            // An unavailable scenario is tinted, its background button is disabled and the info
            // panel is hidden. An available one starts its music and passes load to PanelInfo as a
            // callback.
            if (!ScenarioStaticData.isScenarioAvailable(name))
            {
                image.color = COOMING_SOON_COLOR;
                backgroundButton.interactable = false;
                InterfaceControl.setComingSoonVisiability(true);
                PanelInfo.hideScenarioInfo();
                InterfaceControl.setButtonInfoInteractivity(false);
            }
            else
            {
                image.color = Color.white;
                backgroundButton.interactable = true;
                InterfaceControl.setComingSoonVisiability(false);
                MusicControl.playMusic(ScenarioStaticData.getMusic(name));
                PanelInfo.updateScenarioInfo(name, load);
                InterfaceControl.setButtonInfoInteractivity(true);
            }
            // The lock panel is updated in both branches, so a scenario that is unavailable and
            // paid shows both states.
            updateLockPanel();
        }

        private void updateLockPanel()
        {
            if (!isAccessFree())
            {
                int price = ScenarioStaticData.getCostOfScenario(name);
                ScenarioLockPanel.show(price);
            }
            else
            {
                ScenarioLockPanel.hide();
            }
        }

        /// <summary>
        /// A scenario with cost 0 is free. Otherwise access depends on a bool pref keyed by the
        /// scenario name, and any exception counts as no access.
        /// </summary>
        public bool isAccessFree()
        {
            try
            {
                var costOfScenario = ScenarioStaticData.getCostOfScenario(name);
                if (costOfScenario != 0)
                {
                    return SaveLoader.getPlayerPrefBool(name);
                }
                else
                {
                    return true;
                }
            }
            catch (Exception e)
            {
                Utils.SimpleLogger.Error(e);
                return false;
            }
        }
        /// <summary>
        /// Обновляет счет на экране
        /// </summary>
        private void updateScore()
        {
            // Concatenating with an empty string turns the int into text.
            GameObject.Find("ScenarioScore").GetComponent<Text>().text = string.Empty + score;
        }

        public void dispose()
        {
            // Each quest is disposed in turn; the list itself is kept.
            foreach (var quest in quests)
            {
                quest.dispose();
            }
        }
        /// <summary>
        /// Загружает сценарий на экран.
        /// </summary>
        public void load()
        {
            var scrollQuest = GameObject.Find("ScrollQuest");
            var panelQuest = GameObject.Find("PanelQuest");
            var panelQuestRect = panelQuest.GetComponent<RectTransform>();
            // Each quest row is about 14.86% of the panel height, e.g. a 700-unit panel gives rows
            // of about 104.
            var height = panelQuestRect.GetComponent<RectTransform>().rect.height * 0.1486f;
            var prevIsPassed = false;
            // Quests are loaded in id order, each told whether the one before it is passed; quest
            // 1 is told false.
            for (var i = 0; i < quests.Count; i++)
            {
                var cur = getQuest(i + 1);
                cur.load(scrollQuest, height, prevIsPassed);
                prevIsPassed = cur.getIsPassed();
            }
            // Quest 1 is unlocked after loading whatever its state, so the first quest is always
            // open.
            getQuest(1).unlock();
            // A value of 1 scrolls the list to the top.
            panelQuest.GetComponent<ScrollRect>().verticalNormalizedPosition = 1;
        }
    }
}
