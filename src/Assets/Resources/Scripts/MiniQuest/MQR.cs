/*
 * Runs one quest inside the quest scene. Start reads the quest name, carried items, earlier text
 * and passed steps from SceneControl, sizes the item grid, and shows the first step through
 * runQuest and updatePanel. Each shown step appends its id to passedSteps, moves the previous text
 * into textHistory, and creates one button per answer whose condition holds. Clicking a button
 * logs the choice, hides any message box and runs the answer's action. A step with several visible
 * answers is saved as the fork point, so a losing ending can return there, and endQuest writes the
 * results back before resuming the main scene.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Assets.Resources.Scripts.Controls;
using Assets.Resources.Scripts.GameObjects;
using Assets.Resources.Scripts.GameObjects.Enums;
using Assets.Resources.Scripts.GameObjects.InterfaceShortScripts;
using Assets.Resources.Scripts.MiniQuest.Structure;
using Assets.Resources.Scripts.SaveLoad;
using Assets.Resources.Scripts.Sources;
using Assets.Resources.Scripts.Utils;
using CompleteProject;
using JetBrains.Annotations;
using Resources.Scripts.Server.Analytics;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using LogType = Assets.Resources.Scripts.Utils.LogType;
using Object = UnityEngine.Object;

namespace Assets.Resources.Scripts.MiniQuest
{
    public class MQR : MonoBehaviour
    {
        /// <summary>
        /// Placeholder in step and answer text that replaceNickOccurrences swaps for the nickname
        /// read in Start.
        /// </summary>
        private const string PLAYER_NICK_REPLACEMENT = "{player_nick}";

        /// <summary>
        /// Column and row counts of the item grid; Start divides the panel size by them to get the
        /// size of each cell.
        /// </summary>
        private static int COLUMNS_COUNT = 3;
        private static int ROWS_COUNT = 2;

        public GameObject questPanel, descriptionText, buttonsScroll, buttonsParent, panelItems, nextPageButton, prevPageButton;
        /// <summary>
        /// Answer buttons of the shown step; destroyAllButtons empties this list before each
        /// rebuild.
        /// </summary>
        private readonly List<GameObject> buttons = new List<GameObject>();

        private Text stepIdText;

        /// <summary>
        /// Minimum button height, set in runQuest to the height of the buttons area divided by 3.3.
        /// </summary>
        private float buttonHeight;
        private string playeNickName;

        private int
            lastSendedStepId = -1; // id шага, по которому был отправлен отчет (нужно, чтобы не заспамили репортами)

        /// <summary>
        /// Snapshot of items and passed steps at the latest step with more than one visible answer;
        /// read from SceneControl when a run is resumed, and replaced by saveQuestForkCondition.
        /// </summary>
        private SaveLoader.QuestForkPoint forkPoint;
        private IMiniQuest quest;

        private Purchaser purchaser;
        /// <summary>
        /// Text of earlier steps that is no longer in descriptionText; switchTextPage prepends it
        /// when the player pages back past page 1.
        /// </summary>
        private String textHistory;
        /// <summary>
        /// Value of textHistory at the moment the fork point was saved, restored by
        /// loadLastForkPoint.
        /// </summary>
        private String textHistoryOnLastFork = string.Empty;

        private List<ChangedItemObj> currentItems;
        private List<ItemObj> itemsDescriptions;
        /// <summary>
        /// Ids of the steps shown so far; after updatePanel the last entry is the current step.
        /// </summary>
        private List<int> passedSteps;
        /// <summary>
        /// Step currently shown, used by error reports and by updatePanelGraphics.
        /// </summary>
        private MiniStep lastLoadedStep;

        private static MQR _instance;

        public static MQR instance
        {
            // Looks the component up once and caches it; throws if the scene has none.
            get
            {
                if (_instance == null)
                {
                    _instance = Object.FindObjectOfType<MQR>();
                    if (_instance == null)
                    {
                        throw new Exception("Can't find MQR in scene");
                    }
                }

                return _instance;
            }
        }

        protected MQR()
        {
        }

        /// <summary>
        /// Turns a comma list into ids, e.g. "0,4,9" becomes [0, 4, 9]; null gives an empty list,
        /// and a non-numeric entry throws FormatException.
        /// </summary>
        private List<int> parseSteps(string steps)
        {
            return steps == null
                ? new List<int>()
                : new List<string>(steps.Split(',')).ConvertAll(Convert.ToInt32);
        }

        public ChangedItemObj[] getCurrentItems()
        {
            return currentItems.ToArray();
        }

        /// <summary>
        /// Inverse of parseSteps: [0, 4, 9] becomes "0,4,9", the form stored in the fork point.
        /// </summary>
        public string getStringPassedSteps()
        {
            return string.Join(",", passedSteps.ConvertAll(Convert.ToString).ToArray());
        }

        public string getTextHistory()
        {
            return textHistory;
        }

        /// <summary>
        /// Allows one report per page. lastSendedStepId holds only the latest reported id, so a
        /// page can be reported again once another page has been reported. With no step loaded, the
        /// already-sent message is shown.
        /// </summary>
        public void sendErrorMessage()
        {
            if (lastLoadedStep != null && lastLoadedStep.id != lastSendedStepId)
            {
                MessageControl.showDialog(
                    "Нашли ошибку?",
                    "Вы хотите отправить отчет об ошибке на данной странице? (опечатка, логическая ошибка, повторение текста, неправильно работают предметы и тд). Пожалуйста, не шлите отчет, если не уверены в его необходимости. В ином случае - мы обязательно его получим и исправим!",
                    "Отправить",
                    "Нет",
                    () =>
                    {
                        var eventEnum = EventEnum.QUEST_ERROR_REPORT;
                        var properties = new Dictionary<string, string>
                        {
                            {"questName", quest.name},
                            {"step_id", lastLoadedStep.id.ToString()},
                        };
                        AnalyticsClient.sendEvent(eventEnum, properties);

                        // Recorded only inside the confirm callback, so declining the dialog
                        // leaves the page reportable.
                        lastSendedStepId = lastLoadedStep.id;

                        MessageControl.showMessage(
                            "Сообщение отправлено, спасибо! Вы помогаете делать игру лучше :)");
                    },
                    null,
                    DialogBoxImageEnum.EMPTY);
            }
            else
            {
                MessageControl.showMessage("Вы уже отправляли отчет об ошибке на этой странице.");
            }
        }

        [UsedImplicitly]
        private void Start()
        {
            try
            {
                // Items carried into the quest; answer actions change this list, and endQuest
                // hands the shared ones back.
                currentItems = SceneControl.getItemListCopy();
                textHistory = SceneControl.getStringParam(SceneParameterEnum.textHistory);

                passedSteps = parseSteps(SceneControl.getStringParam(SceneParameterEnum.passedSteps));
                purchaser = Object.FindObjectOfType<Purchaser>();

                var startStepNumber = 0;
                var isLoadLastFork = false;
                // A non-empty list means a saved run is resumed. Its last id is the step to show,
                // and that id is removed because updatePanel adds the shown step's id again, which
                // would otherwise repeat it.
                if (passedSteps.Count != 0)
                {
                    isLoadLastFork = true;

                    startStepNumber = passedSteps.Last();
                    forkPoint = SceneControl.getLastQuestForkPoint();

                    passedSteps.RemoveAt(passedSteps.Count - 1);
                }

                var sceneParameters = SceneControl.getSceneParameters();
                if (!sceneParameters.TryGetValue(SceneParameterEnum.questName.ToString(), out var questName))
                {
                    throw new Exception("Can't get questNumber and questName parameters");
                }

                if (questName != null)
                {
                    MiniQuestCatalog.instance.questsMap.TryGetValue(questName, out quest);
                }

                if (quest == null)
                {
                    throw new Exception("Quest not found in questMap by name:" + questName);
                }

                itemsDescriptions = quest.getItemsDescriptions();

                // The main scene's camera is deactivated while the quest canvas is shown.
                GameObject.Find("Main Camera").SetActive(false);

                var questField = GameObject.Find("CanvasMiniQuest").GetComponent<RectTransform>().rect;
                var height = questField.height;
                var width = questField.width;

                panelItems = GameObject.Find("PanelItems");

                // Cells split 12% of the canvas height minus 24 over two rows, and the width minus
                // 46 over three columns; a 1000 by 646 canvas gives 48 by 200 cells.
                var itemHeight = (height * 0.12f - 24) / ROWS_COUNT;
                var itemWidth = (width - 46) / COLUMNS_COUNT;

                var gridLayout = panelItems.GetComponent<GridLayoutGroup>();
                gridLayout.cellSize = new Vector2(itemWidth, itemHeight);

                MessageControl.instantiateForNewScene(TScenes.QuestScene);
                playeNickName = SaveLoader.getPlayerPrefString(PrefsEnum.NICK);

                runQuest(startStepNumber);

                // The loading screen is hidden here only when a saved run was resumed.
                if (isLoadLastFork)
                {
                    LoadingScreen.hide();
                }
            }
            catch (Exception e)
            {
                // Any failure during setup is logged as a critical error instead of propagating
                // out of Start.
                SimpleLogger.CriticalError("Error during start of quest", e);
            }
        }

        public SaveLoader.QuestForkPoint getLastForkPoint()
        {
            return forkPoint;
        }

        /// <summary>
        /// Always returns true. The button height is recomputed from ButtonsParent before the step
        /// is drawn, so CreateButton sizes the new buttons with it.
        /// </summary>
        public bool runQuest(int stepId = 0)
        {
            questPanel.SetActive(true);

            buttonHeight = GameObject.Find("ButtonsParent").GetComponent<RectTransform>().rect.height / 3.3f;
            updatePanel(quest.getStep(stepId));

            return true;
        }

        private void destroyAllButtons()
        {
            foreach (GameObject button in buttons)
            {
                Destroy(button);
            }

            buttons.Clear();
        }

        /// <summary>
        /// Previous stays enabled on page 1 while textHistory still holds earlier text to reveal;
        /// Next is disabled when there is one page or when the last page is shown.
        /// </summary>
        private void updatePageButtonsCondition()
        {
            var numberOfPages = descriptionText.GetComponent<TextMeshProUGUI>().textInfo.pageCount;
            var currentPage = descriptionText.GetComponent<TextMeshProUGUI>().pageToDisplay;

            prevPageButton.GetComponent<Button>().interactable = currentPage != 1 || textHistory != string.Empty;
            nextPageButton.GetComponent<Button>().interactable =
                numberOfPages != 1 && currentPage != numberOfPages;
        }

        [UsedImplicitly]
        public void switchTextPage(bool toNext)
        {
            var descriptionTextComp = descriptionText.GetComponent<TextMeshProUGUI>();
            var currentPage = descriptionTextComp.pageToDisplay;
            var numberOfPages = descriptionTextComp.textInfo.pageCount;

            if (toNext)
            {
                if (currentPage != numberOfPages)
                {
                    MusicControl.playPageSlipSound();
                    prevPageButton.GetComponent<Button>().interactable = true;
                    descriptionTextComp.pageToDisplay += 1;
                }
            }
            else
            {
                if (currentPage == 1)
                {
                    if (textHistory != string.Empty)
                    {
                        MusicControl.playPageSlipSound();
                        descriptionTextComp.text = textHistory + descriptionTextComp.text;
                        descriptionTextComp.ForceMeshUpdate();
                        textHistory = string.Empty;

                        var numOfPageWithHistory = descriptionTextComp.textInfo.pageCount;
                        if (numOfPageWithHistory != 1)
                        {
                            // Lands on the last page of the prepended history: with 2 current
                            // pages and 5 pages after merging, page 3 is shown.
                            descriptionTextComp.pageToDisplay =
                                descriptionTextComp.textInfo.pageCount - numberOfPages;
                        }
                        else // if no description history, but quest history
                        {
                            descriptionTextComp.pageToDisplay = 1;
                        }

                        nextPageButton.GetComponent<Button>().interactable = true;
                    }
                }
                else
                {
                    MusicControl.playPageSlipSound();
                    nextPageButton.GetComponent<Button>().interactable = true;
                    descriptionTextComp.pageToDisplay -= 1;
                }
            }

            // Page state is read again after the change so the buttons at either end are disabled
            // correctly.
            numberOfPages = descriptionTextComp.textInfo.pageCount;
            currentPage = descriptionTextComp.pageToDisplay;

            if (currentPage == 1 && textHistory == string.Empty)
            {
                prevPageButton.GetComponent<Button>().interactable = false;
            }

            if (currentPage == numberOfPages)
            {
                nextPageButton.GetComponent<Button>().interactable = false;
            }
        }

        /// <summary>
        /// Null text yields an empty string, so callers can assign the result directly.
        /// </summary>
        private string replaceNickOccurrences(string text)
        {
            return text == null ? string.Empty : text.Replace(PLAYER_NICK_REPLACEMENT, playeNickName);
        }

        private void instantiateButtons(MiniStep step)
        {
            foreach (var answer in step.answers)
            {
                // Only answers whose condition passes against the passed steps and carried items
                // get a button.
                if (ConditionChecker.checkCondition(answer.condition, passedSteps, currentItems, itemsDescriptions))
                {
                    var new_button = CreateButton(replaceNickOccurrences(answer.text), buttonsScroll, buttonHeight);
                    var answerStepForLoop = answer;
                    // Listeners run in the order they are added. The chosen answer text is
                    // appended to the description, so it becomes history when the next step is
                    // shown. Then any message box is hidden, and the action runs with the live
                    // item list, which it can change in place.
                    new_button.GetComponent<Button>().onClick.AddListener(() => addAnswerTextToHistory(replaceNickOccurrences(answer.text)));
                    new_button.GetComponent<Button>().onClick.AddListener(MessageControl.hideMessageBox);
                    new_button.GetComponent<Button>().onClick.AddListener(() =>
                        answerStepForLoop.action(currentItems));
                    buttons.Add(new_button);
                }
            }
        }

        /// <summary>
        /// Rebuilds the buttons and the item list for lastLoadedStep, evaluating answer conditions
        /// again against the current items. It does not touch passedSteps, the text history or the
        /// fork point. With no visible answer, it shows the fallback error button.
        /// </summary>
        public void updatePanelGraphics()
        {
            buttonsParent.GetComponent<ScrollRect>().verticalNormalizedPosition = 1;

            destroyAllButtons();
            instantiateButtons(lastLoadedStep);

            if (buttons.Count == 0)
            {
                var button = CreateButton("[Возникла непредвиденная ошибка]", buttonsScroll, buttonHeight);
                button.GetComponent<Button>().onClick.AddListener(errorButtonAction);
                buttons.Add(button);
            }

            updateItemsList();
        }

        /// <summary>
        /// A successful end closes the quest at once. A losing end with a fork point offers a
        /// return to that fork; otherwise the quest ends as a loss.
        /// </summary>
        public void showContinueQuestOffer(bool successEnd)
        {
            if (successEnd)
            {
                endQuest(true);
                return;
            }

            if (forkPoint != null)
            {
                var cost = 2; // Default values if unable to determine cost or problems with checking isPassed status
                try
                {
                    var isPassedQuest = GameControl.getQuestByName(quest.name).getIsPassed();
                    if (!isPassedQuest)
                    {
                        // For a quest not yet passed, the cost is the number of steps saved at the
                        // fork, capped at LOAD_LAST_FORK_COST_LIMIT; e.g. "0,4,9" costs 3.
                        cost = parseSteps(forkPoint.passedSteps).Count;
                        cost = cost > Settings.LOAD_LAST_FORK_COST_LIMIT ? Settings.LOAD_LAST_FORK_COST_LIMIT : cost;
                    }
                }
                catch (Exception e)
                {
                    SimpleLogger.Error("Error during determining cost", e);
                }

                // Offers are tried in this order: pay the cost if it is affordable, watch an ad if
                // the cost is within AD_COST_LIMIT, buy currency if a Purchaser exists, and
                // otherwise end as a loss.
                if (GameControl.getMoney() >= cost)
                {
                    MessageControl.showDialog(
                        "Игра окончена",
                        $"Это проигрышная концовка. Вы хотите продолжить квест с последней развилки за <color=#22179e><b>{cost}</b></color> эссенци{cost.getCorrectPostfix("ю", "и", "й")}? (Внимание! Возврат к последней развилке не гарантирует наличие успешного исхода!)",
                        "Продолжить",
                        "Нет",
                        () => { loadLastForkPoint(cost); },
                        () => { endQuest(false); },
                        DialogBoxImageEnum.MONEY);
                }
                else if (cost <= Settings.AD_COST_LIMIT)
                {
                    MessageControl.showDialog(
                        "Игра окончена",
                        "Это проигрышная концовка. Вы хотите посмотреть рекламу, чтобы продолжить квест с последней развилки? (Внимание! Возврат к последней развилке не гарантирует наличие успешного исхода!)",
                        "Посмотреть",
                        "Нет",
                        () =>
                        {
                            // A finished ad reloads the fork for free; a failed ad ends the quest
                            // as a loss after the error box is closed.
                            global::Resources.Scripts.Controls.AdsControl.showRewardedAds(
                                () =>
                                {
                                    // Executed in case user reached daily limit or failed to load Ad (usually, because of no Wifi).
                                    MessageControl.showMessageBox("Ошибка",
                                        "При показе рекламы возникла ошибка. Пожалуйста, проверьте свое подключение к интернету, либо превышен дневной лимит.",
                                        () => { endQuest(false); });
                                },
                                () => { loadLastForkPoint(0); },
                                true);
                        },
                        () => { endQuest(false); },
                        DialogBoxImageEnum.TIME);
                }
                else if (purchaser != null)
                {
                    MessageControl.showDialog(
                        "Игра окончена",
                        $"Это проигрышная концовка. Недостаточно ресурсов, чтобы вернуться к последней развилке. Вы хотите купить <b>{Purchaser.MIN_BUY_ESSENCE_AMOUNT}</b> эссенций?",
                        "Купить",
                        "Нет",
                        () => { purchaser.BuyConsumable(PurchaseItems.money1); },
                        () => { endQuest(false); },
                        DialogBoxImageEnum.MONEY);
                }
                else
                {
                    endQuest(false);
                }
            }
            else
            {
                endQuest(false);
            }
        }

        /// <summary>
        /// Restores the fork snapshot. Items are rebuilt from the saved ones, the steps are parsed,
        /// and the last id is popped as the step to show, because updatePanel adds it again. The
        /// cost is subtracted, and textHistory goes back to its value at the fork.
        /// </summary>
        private void loadLastForkPoint(int cost)
        {
            if (forkPoint != null)
            {
                currentItems.Clear();
                foreach (var item in forkPoint.items)
                {
                    currentItems.Add(new ChangedItemObj(item));
                }

                passedSteps = parseSteps(forkPoint.passedSteps);

                var nextStepId = passedSteps.Last();
                passedSteps.RemoveAt(passedSteps.Count - 1);

                GameControl.addMoney(-cost);

                textHistory = textHistoryOnLastFork;
                // Clearing the description first keeps updatePanel from moving the losing path's
                // last text into the restored history; the saved fork history is reset as well.
                descriptionText.GetComponent<TextMeshProUGUI>().text = textHistoryOnLastFork = string.Empty;

                updatePanel(quest.getStep(nextStepId));

                // Only a paid return is reported; the ad path passes a cost of 0.
                if (cost != 0)
                {
                    var eventEnum = EventEnum.USE_AD_LAST_FORK;
                    var properties = new Dictionary<string, string>
                    {
                        {"questName", quest.name},
                        {"money", cost.ToString()},
                    };
                    AnalyticsClient.sendEvent(eventEnum, properties);
                }
            }
        }

        /// <summary>
        /// Shows a step. It records the step's id, moves the current description (with any appended
        /// answer) into textHistory, renders the new description from page 1, and rebuilds the
        /// buttons.
        /// </summary>
        public void updatePanel(MiniStep step)
        {
            passedSteps.Add(step.id);

            buttonsParent.GetComponent<ScrollRect>().verticalNormalizedPosition = 1;

            destroyAllButtons();

            var descriptionModified = step._description.addTabulatingAndRemoveEmptyFromEnd();

            var descriptionTextComp = descriptionText.GetComponent<TextMeshProUGUI>();
            textHistory += descriptionTextComp.text;
            descriptionTextComp.text = replaceNickOccurrences(descriptionModified);
            descriptionTextComp.ForceMeshUpdate(); // Update number of pages.
            descriptionTextComp.pageToDisplay = 1; // Reset description page to first
            // Must come after ForceMeshUpdate so the page counts match the new text.
            updatePageButtonsCondition();
            instantiateButtons(step);

            // No visible answer gives one fallback button, which ends the quest with the error
            // flag; two or more answers make this step the new fork point.
            if (buttons.Count == 0)
            {
                var button = CreateButton("[Возникла непредвиденная ошибка]", buttonsScroll, buttonHeight);
                button.GetComponent<Button>().onClick.AddListener(errorButtonAction);
                buttons.Add(button);
            }
            else if (buttons.Count > 1)
            {
                saveQuestForkCondition();
            }

            updateItemsList();
            // Set last, so sendErrorMessage and updatePanelGraphics see the fully drawn step.
            lastLoadedStep = step;
        }

        private void addAnswerTextToHistory(string text)
        {
            var descriptionTextComp = descriptionText.GetComponent<TextMeshProUGUI>();
            descriptionTextComp.text += $"\n\n<color=#3b5998>-> {text}</color>\n\n";
        }

        /// <summary>
        /// Called after the step's id was added, so the saved steps end with this fork's own id,
        /// which loadLastForkPoint pops as the step to reopen. The saved history does not include
        /// this step's description, which is drawn again on return.
        /// </summary>
        private void saveQuestForkCondition()
        {
            if (forkPoint == null)
            {
                forkPoint = new SaveLoader.QuestForkPoint();
            }

            // New ChangedItemObj instances are built, so the snapshot does not share the list that
            // answers modify.
            forkPoint.items = currentItems.Select(item => new ChangedItemObj(item)).ToArray();
            forkPoint.passedSteps = getStringPassedSteps();
            textHistoryOnLastFork = textHistory;
        }

        private void errorButtonAction()
        {
            instance.endQuest(false, true);
        }

        /// <summary>
        /// Matches names case-insensitively, so "Key" finds "key"; logs an error and returns null
        /// when nothing matches.
        /// </summary>
        private ItemObj getItemFromDescription(string name)
        {
            foreach (var itemObj in itemsDescriptions)
            {
                if (itemObj.name.ToLower() == name.ToLower())
                {
                    return itemObj;
                }
            }

            SimpleLogger.Log(LogType.ERRORS, "Not found description for item with name: " + name);
            return null;
        }

        /// <summary>
        /// Rebuilds the item panel from scratch: all old entries are destroyed, then each carried
        /// item with a visible description is added.
        /// </summary>
        private void updateItemsList()
        {
            // With no items held and none shown there is nothing to redraw.
            if (currentItems.Count == 0 && !panelItems.transform.Cast<Transform>().Any())
            {
                return;
            }

            foreach (Transform child in panelItems.transform)
            {
                Destroy(child.gameObject);
            }

            foreach (var item in currentItems)
            {
                var itemObj = getItemFromDescription(item.name);
                if (itemObj == null || itemObj.isHidden())
                {
                    continue;
                }

                // Singular items show only the name; others show the name, the count and the
                // description's text, e.g. "Gold 5 coins".
                var itemText = string.Format("{0} {1}", item.name,
                    itemObj.isSingular()
                        ? string.Empty
                        : item.number + " " + itemObj.text);
                addItemToUi(itemText);
            }
        }

        private void addItemToUi(string itemText)
        {
            // The prefab name follows the saved QUEST_STYLE index, e.g. Item_2 for style 2.
            var styleIndex = SaveLoader.getPlayerPrefInt(PrefsEnum.QUEST_STYLE.ToString());
            var itemObject = (GameObject) Instantiate(UnityEngine.Resources.Load("Prefabs/QuestStyle/Item_" + styleIndex), Vector3.zero,
                Quaternion.identity);
            itemObject.transform.SetParent(panelItems.transform);

            var rtr = itemObject.GetComponent<RectTransform>();
            // Position and scale are reset after reparenting, so the entry sits in the grid at
            // unit scale.
            rtr.anchoredPosition3D = Vector3.zero;
            rtr.localScale = Vector3.one;

            var label = itemObject.transform.Find("Text").gameObject.GetComponent<Text>();
            label.text = itemText;
        }

        /// <summary>
        /// Writes the outcome into scene parameters before returning to the main scene. textHistory
        /// is cleared so a later quest starts fresh. On success, only items whose description is
        /// shared and which are still held are returned, matched by exact name.
        /// </summary>
        public void endQuest(bool success, bool error = false)
        {
            SceneControl.setStringParam(SceneParameterEnum.isError, "false");
            SceneControl.setStringParam(SceneParameterEnum.textHistory, string.Empty);

            if (success)
            {
                var resultList = new List<ChangedItemObj>();
                foreach (var itemDescription in itemsDescriptions)
                {
                    if (itemDescription.isShare())
                    {
                        var itemObj = currentItems.FirstOrDefault(item => item.name == itemDescription.name);
                        if (itemObj != null)
                        {
                            resultList.Add(itemObj);
                        }
                    }
                }

                SceneControl.setItemList(resultList);
                SceneControl.setItemsObjList(itemsDescriptions);
                SceneControl.setPassedSteps(passedSteps);
            }

            SceneControl.setStringParam(SceneParameterEnum.isPassed, success ? "true" : "false");

            // An error run also stores the passed steps, even though it is not a success.
            if (error)
            {
                SceneControl.setStringParam(SceneParameterEnum.isError, "true");
                SceneControl.setPassedSteps(passedSteps);
            }

            SceneControl.resumeMainScene();
        }

        /// <summary>
        /// Uses the same style index as the item prefabs; minHeight applies the height computed in
        /// runQuest.
        /// </summary>
        private GameObject CreateButton(string textButton, GameObject parent, float buttonHeight)
        {
            var styleIndex = SaveLoader.getPlayerPrefInt(PrefsEnum.QUEST_STYLE.ToString());
            var button = (GameObject) Instantiate(UnityEngine.Resources.Load("Prefabs/QuestStyle/ActionButton_" + styleIndex),
                Vector3.zero, Quaternion.identity);
            button.transform.SetParent(parent.transform);
            button.GetComponent<LayoutElement>().minHeight = buttonHeight;

            var rtr = button.GetComponent<RectTransform>();
            rtr.anchoredPosition3D = Vector3.zero;
            rtr.localScale = Vector3.one;

            var titleGo = button.transform.Find("Text").gameObject;
            var titleText = titleGo.GetComponent<Text>();
            titleText.text = textButton;
            return button;
        }
    }
}
