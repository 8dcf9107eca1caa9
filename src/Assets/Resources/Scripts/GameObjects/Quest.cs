/*
 * Holds one quest's saved progress (attempts, passed flag, carried items and their text) and
 * builds its row from the Quest prefab under a given parent, wiring the row's name, score and
 * items buttons. Clicking the row goes through verifyMessage, which checks the lock and the ink
 * balance; onStartQuestClick then hands start items to startQuest, which charges ink, sends a
 * start event and pauses into the quest scene with questEndCallback. That callback updates items,
 * score and the parent Scenario, then chains into a rating prompt and an award. load must run
 * before unlock, setScore or any handler, since they all read instance.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Assets.Resources.Scripts.Controls;
using Assets.Resources.Scripts.GameObjects.Enums;
using Assets.Resources.Scripts.GameObjects.Rating.RateUsWindow;
using Assets.Resources.Scripts.MiniQuest;
using Assets.Resources.Scripts.MiniQuest.Structure;
using Assets.Resources.Scripts.SaveLoad;
using Assets.Resources.Scripts.Sources;
using Assets.Resources.Scripts.Utils;
using JetBrains.Annotations;
using Resources.Scripts.Controls;
using Resources.Scripts.GameObjects.InterfaceObjects;
using Resources.Scripts.GameObjects.InterfaceShortScripts;
using Resources.Scripts.Server.Analytics;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using Object = UnityEngine.Object;

namespace Assets.Resources.Scripts.GameObjects {
	public class Quest {
		private readonly string name;
		private readonly string description;
		/// <summary>
		/// Counts started runs while the quest is unpassed; with difficulty it feeds
		/// ScoreCalculator, so it is frozen once isPassed is set.
		/// </summary>
		private int attempts;
		private readonly int difficulty;
		private readonly int id;
		private bool isPassed;
		private readonly bool isSharing;
		private GameObject instance;
		/// <summary>
		/// Items carried out of the latest passed run; replaced on every passed run, replays
		/// included, and described by itemsText.
		/// </summary>
		private ChangedItemObj[] items;
		private string itemsText;
		/// <summary>
		/// Starts true and only unlock clears it; while set, verifyMessage refuses to start the
		/// quest.
		/// </summary>
		private bool isLocked = true;
		private Scenario parent;

		public Quest(int id, string name, int attempts, bool isPassed, Scenario parent, ChangedItemObj[] items, string itemsText) {
			// One exact stored name is rewritten before the fields are set: the player gets 3 ink
			// ignoring the limit, attempts restart at 0 and a message is shown, on every
			// construction with that name.
			if (name == "Игра в \"кошки-мышки\"") {
				name = "Игра в Кошки-Мышки";
				GameControl.addInk(amount: 3, ignoreLimit: true);
				attempts = 0;
				MessageControl.showMessage("Вы получили подарок +3 чернила. Приносим свои извинения за возникшие проблемы с квестом \"Кошки-Мышки\"");
			}
			this.id = id;
			this.name = name;
			this.attempts = attempts;
			this.isPassed = isPassed;
			this.parent = parent;
			this.items = items;
			this.itemsText = itemsText;

			// Static data is looked up by the possibly rewritten name, so difficulty, sharing and
			// description follow the name rather than the id.
			difficulty = QuestStaticData.getQuestDifficulty(name);
			isSharing = QuestStaticData.isQuestShareItems(name);
			description = QuestStaticData.getQuestDescription(name);
		}

		public int getId() {
			return id;
		}

		public bool getIsPassed() {
			return isPassed;
		}

		public int getAttempts() {
			return attempts;
		}

		public string getName() {
			return name;
		}

		public string getItemsText() {
			return itemsText;
		}

		public ChangedItemObj[] getItems() {
			// An empty array is reported as null so callers need only one check; the field itself
			// keeps the empty array.
			return items == null ? null : items.Length == 0 ? null : items;
		}

		public int getQuestScore() {
			// An unpassed quest is worth 0 whatever its attempt count.
			return !isPassed ? 0 : ScoreCalculator.getScore(attempts, difficulty);
		}

		/// <summary>
		/// SetParent keeps world placement by default, so anchored position and scale are reset
		/// afterwards to seat the row at its layout slot at unit scale.
		/// </summary>
		public void load(GameObject parent, float height, bool prevPassed = false) {
			instance = Object.Instantiate(UnityEngine.Resources.Load("Prefabs/Quest"), Vector3.zero, Quaternion.identity) as GameObject;
			instance.transform.SetParent(parent.transform);
			instance.GetComponent<LayoutElement>().minHeight = height;
			RectTransform t = instance.GetComponent<RectTransform>();
			t.anchoredPosition3D = Vector3.zero;
			t.localScale = Vector3.one;
			setQuestButton(name);
			setPointsButton();
			setItemButton();
			// An unpassed quest is unlocked only when prevPassed reports the previous quest done;
			// otherwise the row keeps its lock image.
			if (isPassed) {
				// quests are unlocked
				setScore(ScoreCalculator.getScore(attempts, difficulty));
				unlock();
			} else if (prevPassed) {
				unlock();
			}
		}

		/// <summary>
		/// After dispose, unlock still clears isLocked and its null instance access falls into the
		/// catch.
		/// </summary>
		public void dispose() {
			Object.Destroy(instance);
			instance = null;
		}

		public void unlock() {
			// isLocked is cleared first so the quest becomes startable even if the image or
			// LockImage lookup throws; a second call finds no LockImage and the exception is
			// swallowed.
			try {
				isLocked = false;
				instance.GetComponent<Image>().color = Color.white;
				Object.Destroy(instance.transform.Find("LockImage").gameObject);
			} catch (Exception) {
				// ignored
			}
		}

		private void setQuestButton(string questButtonName) {
			GameObject textNameObj = instance.transform.Find("TextName").gameObject;
			Text textName = textNameObj.GetComponent<Text>();
			textName.text = questButtonName;
			
			// press text name
			Button buttonTextName = instance.GetComponent<Button>();
			// The whole row is the button, so a click anywhere on it leads to verifyMessage.
			buttonTextName.onClick.AddListener(verifyMessage);
		}

		private void setPointsButton() {
			GameObject pointsObj = instance.transform.Find("TextScore").gameObject;
			Button pointsButton = pointsObj.GetComponent<Button>();
			pointsButton.onClick.AddListener(showScoreInfo);
		}

		private void showScoreInfo() {
			// Unpassed quests only get a hint; passed ones show difficulty, attempts and score
			// against the maximum for that difficulty.
			if (!isPassed) {
				MessageControl.showMessage("Чтобы получить очки, нужно закончить историю.");
				return;
			}
			MessageControl.showMessageBox(
				name, 
				"Сложность сюжета: " + difficulty + " из 5.\n" +
				"Пройдено с " + attempts + " попыток(ки).\n" +
				"Очков получено: " + ScoreCalculator.getScore(attempts, difficulty) + " из " + ScoreCalculator.getMaxScore(difficulty) + " возможных."
			);
		}

		private void setItemButton() {
			GameObject itemObj = instance.transform.Find("ShowItems").gameObject;
			Button itemButton = itemObj.GetComponent<Button>();
			itemButton.onClick.AddListener(showItems);
			Image itemImage = itemObj.GetComponent<Image>();
			// The icon only reflects isSharing; showItems still answers clicks on either sprite.
			itemImage.sprite = UnityEngine.Resources.Load<Sprite>("Images/Interface/MainScreen/Quest/" + (isSharing ? "inventory_able" : "inventory_unable"));
		}

		private void showItems() {
			// Checks run in order: non-sharing quests never return items, then the quest must be
			// passed, then an empty or null items array gets its own message.
			if (!isSharing) {
				MessageControl.showMessage("Из этой истории предметы не возвращаются");
				return;
			}
			if (!isPassed) {
				MessageControl.showMessage("Чтобы вернуть предметы из истории - ее нужно пройти");
			} else {
				if (items == null || items.Length == 0) {
					MessageControl.showMessage("Из этой истории перенесенных предметов не было");					
				} else {
					MessageControl.showMessage(itemsText);
				}
			}
		}

		/// <summary>
		/// Rebuilds itemsText from items, which must already hold the new result, matching each by
		/// name in the description list. A non-singular item with number 3 prints its name, 3 and
		/// the description text; a singular one prints only its name and a trailing space.
		/// </summary>
		private void generateNewItemText(List<ItemObj> itemsDescription) {
			itemsText = "Предметы, полученные в истории: ";
			
			foreach (var item in items) {
				ItemObj itemDescription = itemsDescription.FirstOrDefault(o => o.name == item.name);
				string itemLine =  String.Format("{0} {1}", 
					item.name, 
					!itemDescription.isSingular() ? 
						item.number + " " + itemDescription.text : 
						""
					);
				itemsText += "\n" + itemLine;
			}
		}

		/// <summary>
		/// Locked rows only explain the lock; passed quests open a replay dialog with no ink cost;
		/// otherwise a zero ink balance offers a rewarded ad when one is allowed, else the shop,
		/// and any other balance opens the start dialog priced at one ink.
		/// </summary>
		private void verifyMessage() {
			if (isLocked) {
				MessageControl.showMessage("История заблокирована. Чтобы её открыть - закончите предыдущую историю.");
			} else {
				if (isPassed)
					MessageControl.showDialog(name, description + "\n(Эта история закончена, но вы можете перепройти ее. Очки не изменятся, можно изменить предметы, чернила не требуются)", onStartQuestClick);
				else {
					if (GameControl.getInk() == 0) {
						if (AdsControl.rewardedAdIsAllowed(false)) {
							MessageControl.showDialog(
								"Закончились чернила", 
								"Чтобы написать новую историю, нужны чернила. Вы хотите получить эссенцию за просмотр рекламы?",
								"Смотреть",
								"Отмена",
								addInkShowAd,
								null,
								DialogBoxImageEnum.TIME
							);
						} else {
							MessageControl.showDialog(
								"Закончились чернила",
								"Чтобы написать новую историю, нужны чернила. Вы хотите перейти в магазин для покупки?",
								"Да",
								"Нет",
								openShop,
								null,
								DialogBoxImageEnum.EMPTY 
							);
						}
					} else {
						MessageControl.showDialog(name, description + " (Старт за единицу чернил)", "Начать", "Отмена", onStartQuestClick, null, DialogBoxImageEnum.INK);
					}
				}
			}
		}

		private void openShop() {
			try {
				// If no InterfaceControl exists the null access is caught, so the player gets a
				// fallback hint and the error is logged.
				InterfaceControl interfaceControl = Object.FindObjectOfType<InterfaceControl>();
				interfaceControl.openShop(2);
			} catch (Exception ex) {
				MessageControl.showMessage("При открытии магазина произошла ошибка. Вы можете перейте в магазин кликнув по картинке с чернилами.");
				SimpleLogger.Error(ex);
			}
		}
		
		private void addInkShowAd() {
			// The first callback shows a could-not-show message; the second awards 5 on CanvasMain
			// with a thank-you text.
			AdsControl.showRewardedAds(() => {
				MessageControl.showMessage(
					"Невозможно отобразить рекламу. Возможно отсутствует подключение к интернету или превышен дневной лимит. " +
					"Пожалуйста, попробуйте повторить попытку позже.");
			}, () => {
				AwardControl.awardPlayer("CanvasMain", "Спасибо за просмотр рекламы. Мы ценим, что вы с нами!", 5);
			});
		}

		/// <summary>
		/// Clamps at 1: attempts 4 minus 2 gives 2, attempts 4 minus 5 gives 1.
		/// </summary>
		public void decreaseAttemptsNumber(int amount) {
			if (attempts - amount >= 1) {
				attempts -= amount;
			} else {
				attempts = 1;
			}
		}
		
		/// <summary>
		/// Searches the catalog values by name and passes the match's index in that list as
		/// questNumber, so the scene depends on the list's order; throws if nothing matches.
		/// </summary>
		public void startQuest([NotNull]string questName, [NotNull]List<ChangedItemObj> startItems, [NotNull]Action<IDictionary<string, string>, List<ChangedItemObj>, List<ItemObj>, List<int>> callback) {
			List<IMiniQuest> quests = MiniQuestCatalog.instance.questsMap.Values.ToList();
			for (int i = 0; i < quests.Count; i++) {
				IMiniQuest quest = quests[i];
				if (quest.name == questName) {
					if (!Settings.adBlocked) {
						AdsControl.showStartQuestAd(name, parent.getAuthor()); // пишем рекламу теперь тут, чтобы не важно какая была история (это потому что мы берем сразу best history, а не какое то конкретное сюжетное ветвление автора)
					}
					if (!isPassed) {
						// Ink is taken before the scene loads; questEndCallback refunds it when
						// the run ends with an error.
						GameControl.addInk(amount: -1, ignoreLimit: false);
						// Incrementing while attempts is at most MAX_ATTEMPTS lets it reach
						// MAX_ATTEMPTS plus one: with a maximum of 5, attempts 5 becomes 6 and
						// then stays 6.
						if (attempts <= Settings.MAX_ATTEMPTS) {
							attempts++;
						}
					}
					IDictionary<string, string> param = new Dictionary<string, string>();
					param.Add("questName", quest.name);
					param.Add("author", parent.getAuthor());
					// bool.ToString gives "True" or "False", so inkUsed is "True" only for
					// unpassed quests.
					param.Add("inkUsed", (!isPassed).ToString());
					param.Add("attempts", attempts.ToString());
					param.Add("isPurchaser", SaveLoader.getPlayerPrefString(PrefsEnum.PURCHASING_PLAYER.ToString()));
					AnalyticsClient.sendEvent(EventEnum.QUEST_STARTED, param);
					// load the quest scene
					SceneControl.setItemList(startItems);
					SceneControl.setStringParam(SceneParameterEnum.questNumber, i.ToString());
					// questNumber comes from the argument's catalog match, questName from this
					// quest's own name; onStartQuestClick passes name for both.
					SceneControl.setStringParam(SceneParameterEnum.questName, name);
					SceneControl.setStringParam(SceneParameterEnum.passedSteps, null);
					SceneControl.pauseGameWithScene(TScenes.QuestScene, callback);
					return;
				}
			}
			throw new Exception("Quest not found: " + questName);
		}

		private void onStartQuestClick() {
			// Start items come from the parent by id; a null result becomes an empty list to
			// honour startQuest's not-null parameter.
			ChangedItemObj[] questItems = parent.getQuestStartItems(id);
			List<ChangedItemObj> items = questItems == null ? new List<ChangedItemObj>() : questItems.ToList();
			startQuest(
				name, 
				items, 
				questEndCallback
			);
		}

		/// <summary>
		/// The local isPassed is this run's result and shadows the stored field. Both isPassed and
		/// isError keys must be present or the lookup throws. A passed run always replaces items;
		/// only a first pass scores and notifies the parent. A failed run while unpassed refunds
		/// ink on error, and on a replay errors are only reported.
		/// </summary>
		public void questEndCallback(IDictionary<string, string> returnedParams, [NotNull]List<ChangedItemObj> resultItems, List<ItemObj> resultItemsDescritions, List<int> passedSteps) {
			bool isPassed = Convert.ToBoolean(returnedParams[SceneParameterEnum.isPassed.ToString()]);
			bool isError = Convert.ToBoolean(returnedParams[SceneParameterEnum.isError.ToString()]);
			if (isPassed) {
				items = resultItems.ToArray();
				generateNewItemText(resultItemsDescritions);
				if (!this.isPassed) {
					// Score uses attempts already raised by startQuest, so a first-try win scores
					// with attempts 1.
					int score = ScoreCalculator.getScore(attempts, difficulty);
					IDictionary<string, string> param = new Dictionary<string, string>();
					param.Add("questName", name);
					param.Add("author", parent.getAuthor());
					param.Add("attempts", attempts.ToString());
					param.Add("score", score.ToString());
					param.Add("step_history", String.Join (",", passedSteps.Select(x => x.ToString()).ToArray ()));
					// The running total is computed before parent.questPassed is called, adding
					// this score to the current game score.
					param.Add("current_total_score", (GameControl.getScore() + score).ToString());
					AnalyticsClient.sendEvent(EventEnum.QUEST_PASSED, param, true);
					setScore(score);
					parent.questPassed(id, score);
					// Set after the parent is notified, so later replays skip this block and
					// cannot score again.
					this.isPassed = true;
					UnityAction afterStoryPassed;
					if (RateUsControl.isTimeToOfferRateUs()) {
						// currently internet can be not available, because next functions write no internet message
						// we want to see after quest passed
						InternetChecker.updateInternetStatus(checkDelay:1f);
						afterStoryPassed = requestForRateApp;
					} else {
						afterStoryPassed = requestForRateQuest;
					}
					// A first-try win quotes the score as both earned and possible; at or past
					// MAX_ATTEMPTS the maximum is quoted; otherwise the attempt count is shown.
					if (this.attempts == 1) {
						MessageControl.showMessageBox(
							"Поздравляем",
							"Отлично сработано! Вы прошли квест с первого раза и получаете " + score + " очков из " + score,
							afterStoryPassed);
					} else if (attempts >= Settings.MAX_ATTEMPTS) {
							MessageControl.showMessageBox(
							"Поздравляем",
							"Это было трудно, но вы закончили историю с " + Settings.MAX_ATTEMPTS +
							" или больше попыток, поэтому получаете " + score + " очков из " +
							ScoreCalculator.getMaxScore(difficulty),
							afterStoryPassed);
					} else {
						MessageControl.showMessageBox(
							"Поздравляем",
							"Вы закончили историю с " + attempts + " попыток, поэтому получаете " + score +
							" очков из " + ScoreCalculator.getMaxScore(difficulty),
							afterStoryPassed);
					}
					GameControl.saveGameDataWithCondition(true); // Вызывать нужно до окна поставить оценку
				}
			} else if (!this.isPassed) {
				if (isError) {
					MessageControl.showMessage("В квесте возникла непредвиденная ошибка! Чернила возвращены. Приносим свои извинения. Вы можете попробовать другой путь. Уже работаем над этим!");
					// Undoes startQuest's increment without the floor of decreaseAttemptsNumber,
					// so attempts 1 becomes 0.
					attempts = attempts - 1;
					GameControl.addInk(amount: 1, ignoreLimit: true);
					IDictionary<string, string> param = new Dictionary<string, string>();
					param.Add("questName", name);
					param.Add("attempts", attempts.ToString());
					param.Add("step_history", String.Join (",", passedSteps.Select(x => x.ToString()).ToArray ()));
					AnalyticsClient.sendEvent(EventEnum.QUEST_ERROR, param, true);
				} else
					MessageControl.showMessage("Вы проиграли. Попробуйте другой путь");
			} else {
				// Replays charged no ink and counted no attempt, so an error only informs the
				// player and sends the event.
				if (isError) {
					MessageControl.showMessage("В квесте возникла непредвиденная ошибка! Приносим свои извинения. Вы можете попробовать другой путь. Уже работаем над этим!");
					IDictionary<string, string> param = new Dictionary<string, string>();
					param.Add("questName", name);
					param.Add("step_history", String.Join (",", passedSteps.Select(x => x.ToString()).ToArray ()));
					AnalyticsClient.sendEvent(EventEnum.QUEST_ERROR, param, true);
				}
			}
			// Runs on every outcome, so a first pass saves twice.
			GameControl.saveGameDataWithCondition(true);
		}

		private void requestForRateApp() {
			// Without internet the app rating offer is replaced by the quest rating window.
			if (InternetChecker.internetAvailable) {
				RateUsControl.showOffer("CanvasMain");
			} else {
				requestForRateQuest();
			}
		}

		private void requestForRateQuest() {
			try {
				// Both rating window callbacks lead to afterQuestBeenPassed, so the award follows
				// any answer.
				ChooseRatingWindow.requestPlayerToRate(
					GameObject.Find("CanvasMain"), 
					"Пожалуйста, помогите нам улучшить игру! Оцените квест:",
					afterQuestBeenPassed,
					afterQuestBeenPassed);
			} catch (Exception e) {
				SimpleLogger.Error(e.Message);
				// window is not shown, but we must show some award to user
				afterQuestBeenPassed(rating: -2);
			}
		}

		private void afterQuestBeenPassed(int rating) {
			sendRateEvent(rating);
			giveQuestPassAward();
		}
		
		private void giveQuestPassAward() {
			// An id at or above the parent's quest count counts as the end of the line and gets
			// 40; with 5 quests, id 5 earns 40 and id 3 earns 15.
			if (parent.getQuestsNum() <= id) {
				AwardControl.awardPlayer("CanvasMain", "За успешное прохождение всей линейки!", 40);
			} else {
				AwardControl.awardPlayer("CanvasMain", "За успешное прохождение квеста!", 15);
			}
		}

		private void sendRateEvent(int rating) {
			IDictionary<string, string> param = new Dictionary<string, string>();
			param.Add("questName", name);
			param.Add("rating", rating.ToString());
			AnalyticsClient.sendEvent(EventEnum.QUEST_RATED, param);
		}

		private void setScore(int score) {
			// TextScore is also the points button wired in setPointsButton, so the score text is
			// its label.
			GameObject textScoreObj = instance.transform.Find("TextScore").gameObject;
			Text textScore = textScoreObj.GetComponent<Text>();
			textScore.text = string.Empty + score;
		}
	}
}
