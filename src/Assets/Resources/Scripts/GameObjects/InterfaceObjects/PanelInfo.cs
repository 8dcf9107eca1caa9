/*
 * Drives the scenario description window. Start looks up its child widgets once and stores them in
 * static fields, so the static methods can be called from anywhere but do nothing useful until an
 * instance has started. updateScenarioInfo fills in the description, scrolls to the top and sets
 * the open button from the scenario's cost and purchase state. The button either opens the
 * scenario's quests for free or, for an unbought paid scenario, asks for confirmation, charges
 * essence, records the purchase in player prefs and switches itself to free access.
 */
using Assets.Resources.Scripts.Sources;
using Assets.Resources.Scripts.Utils;
using Assets.Resources.Scripts.Controls;
using UnityEngine;
using UnityEngine.UI;
using System;
using Assets.Resources.Scripts.SaveLoad;
using System.Collections.Generic;
using Resources.Scripts.Server.Analytics;

namespace Assets.Resources.Scripts.GameObjects.InterfaceObjects
{
    /// <summary>
    /// Класс отвечает за логику отображения окна с описанием истории
    /// </summary>
    public class PanelInfo : MonoBehaviour
    {
        /// <summary>
        /// Widget references are static and shared by every instance; whichever Start runs last
        /// overwrites them.
        /// </summary>
        private static Text textInfo;
        private static Text textButton;
        private static Image imageMoney;
        private static Animator animator;
        private static Button button;
        private static Image buttonImage;
        private static readonly Color FREE_BUTTON_COLOR = HelpingUtil.hexToColor("80FF70FF");
        private static readonly Color PAY_BUTTON_COLOR = HelpingUtil.hexToColor("F7FF69FF");

        private static Scrollbar scrollbar;

        private const string START_PLAY_TEXT = "Играть";
        private const string BUY_TEXT = "Получить пропуск за {0}";

        /// <summary>
        /// Child paths are fixed relative to this object. A missing child makes Find return null
        /// and the following gameObject access throw, which the catch logs, leaving the fields
        /// after it unset.
        /// </summary>
        void Start()
        {
            try
            {
                textInfo = transform.Find("PanelInfo/Panel/TextInfo").gameObject.GetComponent<Text>();
                textButton = transform.Find("ButtonOpenScenario/Text").gameObject.GetComponent<Text>();
                imageMoney = transform.Find("ButtonOpenScenario/Image").gameObject.GetComponent<Image>();
                button = transform.Find("ButtonOpenScenario").gameObject.GetComponent<Button>();
                buttonImage = transform.Find("ButtonOpenScenario").gameObject.GetComponent<Image>();
                scrollbar = transform.Find("PanelInfo/Scrollbar").gameObject.GetComponent<Scrollbar>();

                animator = gameObject.GetComponent<Animator>();

                ErrorUtil.isNotNull(textInfo, "Scenario description text object not found");
                ErrorUtil.isNotNull(buttonImage, "Scenario button image object not found");
                ErrorUtil.isNotNull(textButton, "Scenario info button text object not found");
                ErrorUtil.isNotNull(imageMoney, "Scenario info image money obect not found");
                ErrorUtil.isNotNull(button, "Scenario info button obect not found");
                ErrorUtil.isNotNull(animator, "Scenario info animator obect not found");
            }
            catch (Exception ex)
            {
                SimpleLogger.Error(ex);
            }
        }

        /// <summary>
        /// Скрывает окно с описанием истории
        /// </summary>
        public static void hideScenarioInfo()
        {
            // Clears the same "show" parameter that AnimStarter.showScenarioInfo toggles; the null
            // check covers calls made before Start.
            if (animator != null)
            {
                animator.SetBool("show", false);
            }
        }

        /// <summary>
        /// Обновляет информацию в окне о выбраной истории
        /// </summary>
        /// <param name="scenarioName">Имя истории</param>
        /// <param name="clickButtonEvent">Событие, которое нужно выполнить по нажатию на подверждающую кнопку</param>
        public static void updateScenarioInfo(string scenarioName, UnityEngine.Events.UnityAction clickButtonEvent)
        {
            // Text and button each have their own catch, so a failure in one still lets the other
            // and the scroll reset run.
            updateInfoText(scenarioName);
            updateButton(scenarioName);
            
            if (scrollbar != null)
            {
                scrollbar.value = 1; // сдвиг скроллбара в самый верх
            }
        }

        /// <summary>
        /// Делает так, чтобы по нажатию кнопки происходил бесплатный переход в историю
        /// </summary>
        /// <param name="scenarioName">Название истории</param>
        private static void makeButtonFreeAccess(string scenarioName)
        {
            if (textButton != null)
            {
                textButton.text = START_PLAY_TEXT;
            }

            if (imageMoney != null)
            {
                imageMoney.enabled = false;
            }

            if (button != null)
            {
                buttonImage.color = FREE_BUTTON_COLOR;
                // Clearing first keeps a single handler even though the button is reconfigured on
                // every selection and after a purchase.
                button.onClick.RemoveAllListeners();
                button.onClick.AddListener(
                    delegate
                    {
                        // Hides this window, then asks GameControl to show the current scenario's
                        // quests; the handler does not use scenarioName.
                        hideScenarioInfo();
                        GameControl.showQuestsOfCurrentScenario();
                    }
                );
            }
        }

        /// <summary>
        /// Делает так, чтобы по нажатию кнопки произходил платный переход в историю: спрашиваем пользователя о желании купить
        /// </summary>
        /// <param name="scenarioName">Название истории</param>
        /// <param name="cost">Цена за доступ</param>
        private static void makeButtonPayAccess(string scenarioName, int cost)
        {
            if (textButton != null)
            {
                // For example, a cost of 150 reads "Получить пропуск за 150".
                textButton.text = string.Format(BUY_TEXT, cost);
            }

            if (imageMoney != null)
            {
                imageMoney.enabled = true;
            }

            if (button != null)
            {
                buttonImage.color = PAY_BUTTON_COLOR;
                button.onClick.RemoveAllListeners();
            }

            // The handler only opens a confirmation dialog; charging happens in the dialog's
            // confirm callback below.
            button.onClick.AddListener(
                delegate
                {
                    // getCorrectPostfix receives three endings for the word эссенция, and its
                    // result is appended so the question agrees with the number.
                    string title = string.Format("Вы хотите получить доступ к этой истории за {0} эссенци{1}?", cost, cost.getCorrectPostfix("ю", "и", "й"));
                    MessageControl.showDialog("Открыть историю", title,
                        delegate
                        {
                            // The balance is checked when the player confirms, not when the button
                            // was set up. With 100 essence and a cost of 150, only the shortage
                            // message appears and nothing is saved.
                            if (GameControl.getMoney() < cost)
                            {
                                MessageControl.showMessage("Недостаточно эссенции");
                            }
                            else
                            {
                                var eventData = new Dictionary<string, string>();
                                eventData.Add("name", scenarioName);
                                eventData.Add("cost", cost.ToString());
                                // The purchase is reported to analytics before the pref is saved
                                // and the money is taken.
                                AnalyticsClient.sendEvent(EventEnum.SCENARIO_PURCHASE, eventData);

                                // The pref key is the scenario name itself; updateButton reads the
                                // same key to decide that a paid scenario is already bought.
                                SaveLoader.savePlayerPref(scenarioName, true);
                                // Cost is subtracted by adding its negative: with 200 essence and
                                // a cost of 150, the balance becomes 50.
                                GameControl.addMoney(-1 * cost);
                                MessageControl.showMessage("Пропуск получен!");

                                ScenarioLockPanel.hide();

                                // Switching to free access replaces this handler, so a second
                                // click opens the quests instead of offering the purchase again.
                                makeButtonFreeAccess(scenarioName); // Теперь мы можем историю просто открывать
                            }
                        },
                        DialogBoxImageEnum.MONEY);
                }
            );
        }

        /// <summary>
        /// Обновляет кнопку в зависимости от того куплена ли история
        /// </summary>
        /// <param name="scenarioName">Имя истории</param>
        private static void updateButton(string scenarioName)
        {
            try
            {
                // An exception from the cost lookup or the button setup is logged and leaves the
                // button configured as it was for the previous scenario.
                int cost = ScenarioStaticData.getCostOfScenario(scenarioName);
                
                if (cost == 0)
                {
                    makeButtonFreeAccess(scenarioName); // Истории без цены подразумеваю, что они бесплатные
                }
                else
                {
                    // Only paid scenarios consult the pref that the purchase callback saves under
                    // the scenario's name.
                    bool isBought = SaveLoader.getPlayerPrefBool(scenarioName);
                    if (isBought)
                    {
                        makeButtonFreeAccess(scenarioName); // История куплена
                    }
                    else
                    {
                        makeButtonPayAccess(scenarioName, cost); // История не куплена
                    }
                }
            }
            catch (Exception ex)
            {
                SimpleLogger.Error(ex);
            }
        }

        /// <summary>
        /// Обновляет описание выбранной истории
        /// </summary>
        /// <param name="scenarioName">Имя истории</param>
        private static void updateInfoText(string scenarioName)
        {
            try
            {
                // Returns quietly when Start has not found the text widget.
                if (textInfo == null)
                {
                    return;
                }

                string description = ScenarioStaticData.getScenarioDescription(scenarioName);
                textInfo.text = description;
            }
            catch (Exception ex)
            {
                SimpleLogger.Error(ex);
            }
        }
    }
}
