/*
 * Runs the starting mini-quest as its own scene. It finds the start quest in
 * StartMiniQuestCatalog, shows each step's description as paged TextMeshPro text, and adds one
 * button per answer whose condition passes. Each button runs the answer's action on the shared
 * currentItems list, while passedSteps grows with every step shown and feeds ConditionChecker.
 * updatePanel redraws the text and buttons for a given step, and endQuest hands the collected
 * items and steps to SceneControl and returns to the main scene. Some step ids add side effects:
 * gender and genre answers are saved to player prefs and sent to analytics, the nick answer first
 * opens an input panel, and step 60 shows the entered nick.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Assets.Resources.Scripts.Controls;
using Assets.Resources.Scripts.GameObjects.InterfaceShortScripts;
using Assets.Resources.Scripts.MiniQuest.Structure;
using Assets.Resources.Scripts.SaveLoad;
using Assets.Resources.Scripts.Sources;
using Assets.Resources.Scripts.Utils;
using JetBrains.Annotations;
using Resources.Scripts.Server;
using Resources.Scripts.Server.Analytics;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using LogType = Assets.Resources.Scripts.Utils.LogType;

namespace Assets.Resources.Scripts.MiniQuest
{
	public class StartQuestMQR : MonoBehaviour
	{
		/// <summary>
		/// The catalog is searched by this display name; if no quest carries it,
		/// getStartQuestNumber throws and Start stops.
		/// </summary>
		private const string START_QUEST_NAME = "Стартовый квест";
		public GameObject questPanel;
		public GameObject descriptionText;
		public GameObject buttonsScroll;
		public GameObject buttonsParent;
		public GameObject nextPageButton;
		public GameObject prevPageButton;
		public GameObject passButton;
		/// <summary>
		/// Answer buttons of the step on screen; destroyAllButtons empties it before each new step
		/// is drawn.
		/// </summary>
		private readonly List<GameObject> buttons = new List<GameObject>();
		/// <summary>
		/// Last genre code picked, also written to the PREFERRED_GENRE pref.
		/// </summary>
		private string iconName = string.Empty;
		/// <summary>
		/// Set in runQuest and used as the minimum layout height of every answer button.
		/// </summary>
		private float buttonHeight;
		private MusicControl musicControl;
		private const string BACKGROUND_MUSIC_NAME = "start_quest_music";
		/// <summary>
		/// currentItems is the item state that answer actions receive; itemsDescriptions comes from
		/// the quest and drives both condition checks and which items endQuest keeps; passedSteps
		/// records every step id shown, in order, repeats included.
		/// </summary>
		private List<ChangedItemObj> currentItems;
		private List<ItemObj> itemsDescriptions;
		private List<int> passedSteps;
		private static StartQuestMQR _instance;


		protected StartQuestMQR() { }

		/// <summary>
		/// Finds the component in the scene on first access and caches it; throws if the scene has
		/// none.
		/// </summary>
		public static StartQuestMQR instance
		{
			get
			{
				if (_instance == null)
				{
					_instance = FindObjectOfType<StartQuestMQR>();
					if (_instance == null) throw new Exception("Can't find StartQuestMQR in scene");
				}
				return _instance;
			}
		}

		/// <summary>
		/// Returns the quest's position in the order questsMap.Values enumerates; Start reuses that
		/// index on questsMap.ToList(), so both enumerations must list entries in the same order.
		/// </summary>
		private int getStartQuestNumber()
		{
			var quests = StartMiniQuestCatalog.instance.questsMap.Values.ToList();
			for (var index = 0; index < quests.Count; index++)
			{
				var quest = quests[index];
				if (quest.name == START_QUEST_NAME)
				{
					return index;
				}
			}
			throw new Exception("Not found quest with nameme Стартовый квест in the list of quests.");
		}

		[UsedImplicitly]
		// Use this for initialization
		private void Start()
		{
			// Each time the scene starts, the quest begins with no items and no passed steps.
			currentItems = new List<ChangedItemObj>();
			passedSteps = new List<int>();
			var indexStartQuest = getStartQuestNumber();
			var startQuest = StartMiniQuestCatalog.instance.questsMap.ToList()[indexStartQuest].Value;
			if (startQuest == null) throw new Exception("Quest not found in questMap by name:Стартовый квест");
			itemsDescriptions = startQuest.getItemsDescriptions();
			setDescriptionFontSize();

			MessageControl.instantiateForNewScene(TScenes.StartQuestScene);

			// Skipping, once confirmed in the dialog, marks the start quest as passed in prefs,
			// restores the player picture and the main music, returns to the main scene and shows
			// the award icon; updatePanel enables this button when step 21 is shown.
			passButton.GetComponent<Button>().onClick.AddListener(() =>
			{
				MessageControl.showDialog(
					"Пропустить предысторию",
					"Вы хотите пропустить предысторию и перейти к игре (Вы сможете перепройти её)?",
					() =>
					{
						SaveLoader.savePlayerPref(PrefsEnum.START_QUEST_PASSED, true);
						InterfaceControl.setPlayerPicture();
						MusicControl.playMusic("wild_west");
						SceneControl.resumeMainScene();
						showIconAward();
					},
					DialogBoxImageEnum.EMPTY);
			});
			// Fetched before runQuest because the first step's buttons subscribe
			// musicControl.playMightClick.
			musicControl = GameObject.Find("MusicObjectContainer").GetComponent<MusicControl>();
			runQuest(startQuest);
			var camera = GameObject.Find("Main Camera");
			if (camera != null)
			{
				camera.SetActive(false);
			}
			LoadingScreen.hide();
			MusicControl.playMusic(BACKGROUND_MUSIC_NAME);
		}

		/// <summary>
		/// Static, so the entered nick outlives this component; it is what step 60's text shows and
		/// stays at this default until savePlayerNick runs.
		/// </summary>
		private static string playerNickName = "Questomaniac";

		/// <summary>
		/// Static and independent of instance state; builds the award popup on CanvasMain, which
		/// destroys itself on click. The sprite name is the genre code followed by the gender code,
		/// so genre 3 and gender 2 load PlayerIcons/32, the same pair sendUserInfo reports as
		/// image_id.
		/// </summary>
		public static void showIconAward()
		{
			try
			{
				var iconAward = (GameObject)Instantiate(UnityEngine.Resources.Load("Prefabs/IconAward"), Vector3.zero, Quaternion.identity);
				iconAward.transform.SetParent(GameObject.Find("CanvasMain").transform);
				var rectT = iconAward.GetComponent<RectTransform>();
				rectT.anchoredPosition3D = Vector3.zero;
				rectT.localScale = Vector3.one;
				rectT.offsetMin = Vector3.zero;
				rectT.offsetMax = Vector3.one;
				var button = iconAward.GetComponent<Button>();
				button.onClick.AddListener(() =>
				{
					Destroy(iconAward);
				});
				var iconImage = iconAward.transform.Find("Panel/Image").gameObject.GetComponent<Image>();
				iconImage.sprite = UnityEngine.Resources.Load<Sprite>("Images/Interface/RatingScene/PlayerIcons/" + 
				                                       SaveLoader.getPlayerPrefString(PrefsEnum.PREFERRED_GENRE) + 
				                                       SaveLoader.getPlayerPrefString(PrefsEnum.GENDER));
			}
			catch (Exception ex)
			{
				//ничего страшного, не будет показа иконки пользователю, так даже лучше :)b
				SimpleLogger.Error(ex);
			}
		}

		/// <summary>
		/// Any exception here, such as a missing component, is written to the Unity log and does
		/// not stop Start.
		/// </summary>
		private void setDescriptionFontSize()
		{
			try
			{
				descriptionText.GetComponent<TextMeshProUGUI>().fontSize = 45;
			}
			catch (Exception ex)
			{
				Debug.Log(ex);
			}
		}

		/// <summary>
		/// Always returns true. Button height is the height of the object named ButtonsParent
		/// divided by 3.3, so a 330-unit parent gives 100-unit buttons; it is computed before
		/// updatePanel so the first step's buttons use it.
		/// </summary>
		public bool runQuest(IMiniQuest startQuest)
		{
			questPanel.SetActive(true);
			buttonHeight = (GameObject.Find("ButtonsParent").GetComponent<RectTransform>().rect.height) / 3.3f;
			updatePanel(startQuest.getStartStep());
			return true;
		}

		/// <summary>
		/// Destroy takes effect at the end of the frame, but the list is cleared at once so the
		/// next step starts empty.
		/// </summary>
		private void destroyAllButtons()
		{
			foreach (var button in buttons)
			{
				Destroy(button);
			}
			buttons.Clear();
		}

		/// <summary>
		/// Runs after new text is laid out: shows page 1, disables Previous, and enables Next only
		/// when there is more than one page.
		/// </summary>
		private void updatePageButtonsCondition()
		{
			var pageCount = descriptionText.GetComponent<TextMeshProUGUI>().textInfo.pageCount;
			descriptionText.GetComponent<TextMeshProUGUI>().pageToDisplay = 1;
			prevPageButton.GetComponent<Button>().interactable = false;
			nextPageButton.GetComponent<Button>().interactable = pageCount != 1;
		}

		/// <summary>
		/// Pages are 1-based. With 3 pages and page 2 showing, Next moves to page 3 and, since 2
		/// equals pageCount minus 1, disables Next; Previous from page 2 moves to page 1 and
		/// disables Previous. Single-page text ignores both buttons.
		/// </summary>
		public void switchTextPage(bool toNext)
		{
			var current = descriptionText.GetComponent<TextMeshProUGUI>().pageToDisplay;
			var pageCount = descriptionText.GetComponent<TextMeshProUGUI>().textInfo.pageCount;
			if (pageCount == 1)
			{
				return;
			}
			if (toNext)
			{
				prevPageButton.GetComponent<Button>().interactable = true;
				if (current != pageCount)
				{
					MusicControl.playPageSlipSound();
					descriptionText.GetComponent<TextMeshProUGUI>().pageToDisplay++;
				}
				if (current == pageCount - 1)
				{
					nextPageButton.GetComponent<Button>().interactable = false;
				}
			}
			else
			{
				nextPageButton.GetComponent<Button>().interactable = true;
				if (current != 1)
				{
					MusicControl.playPageSlipSound();
					descriptionText.GetComponent<TextMeshProUGUI>().pageToDisplay--;
				}
				if (current == 2)
				{
					prevPageButton.GetComponent<Button>().interactable = false;
				}
			}
		}

		public void updatePanel(MiniStep step)
		{
			// The id is recorded first so the conditions of this step's own answers already see
			// it.
			passedSteps.Add(step.id);

			// Scroll back to the top and clear the previous step's buttons before building new
			// ones.
			buttonsParent.GetComponent<ScrollRect>().verticalNormalizedPosition = 1f;
			destroyAllButtons();
			// Step 60's text is rewritten to include the nick stored by savePlayerNick.
			if (step.id == 60)
			{
				step._description = string.Format("Закрыв глаза, вы пытаетесь собраться с мыслями. Осколки памяти формируют образ, он приобретает очертания, образуя собой надпись: \"{0}\", - мысленно прочитав её, вы чувствуете удовлетворённость.", playerNickName);
			}
			descriptionText.GetComponent<TextMeshProUGUI>().text = HelpingUtil.addTabulatingAndRemoveEmptyFromEnd(step._description);
			// Forcing the mesh update lays the new text out now, so textInfo.pageCount is current
			// when updatePageButtonsCondition reads it.
			descriptionText.GetComponent<TextMeshProUGUI>().ForceMeshUpdate();
			updatePageButtonsCondition();
			foreach (var answer in step.answers)
			{
				// Answers whose condition fails get no button at all.
				if (ConditionChecker.checkCondition(answer.condition, passedSteps, currentItems, itemsDescriptions))
				{
					var button = CreateButton(answer.text, buttonsScroll, buttonHeight);
					var answerStepForLoop = answer; // noqa: avoid access to modified closure
					button.GetComponent<Button>().onClick.AddListener(musicControl.playMightClick);
					// For the nick-prompt answer the action is deferred: readPlayerNick opens the
					// input panel and the action runs only when that panel's button is pressed.
					if (answer.text == "меня зовут...")
					{
						button.GetComponent<Button>().onClick.AddListener(() =>
							{
								readPlayerNick(() => answerStepForLoop.action(currentItems));
							});
					}
					else
					{
						button.GetComponent<Button>().onClick.AddListener(() => answerStepForLoop.action(currentItems));
					}

					// Step 1 resets StartQuestTextSource, once for each visible answer.
					if (step.id == 1)
					{
						StartQuestTextSource.reset();
					}
					// Step 20 and step 58 answers go to determinePlayerIcon, which acts only on
					// the gender and genre texts it knows; step 53 answers also report the chosen
					// text to analytics.
					if (step.id == 20)//about gender
					{
						button.GetComponent<Button>().onClick.AddListener(answerClick(answer));
					}
					else if (step.id == 58)
					{
						button.GetComponent<Button>().onClick.AddListener(answerClick(answer));
					}
					else if (step.id == 53)//выбор жанра
					{
						button.GetComponent<Button>().onClick.AddListener(answerClickWithEvent(answer, EventEnum.start_quest_answer));
					}
					else if (step.id == 21)//пропустить может только после первого шага
					{
						passButton.GetComponent<Button>().interactable = true;
					}
					buttons.Add(button);
				}
			}
		}

		/// <summary>
		/// Builds a handler that sends eventName with the answer text under the key text, then
		/// saves any player choice that text encodes.
		/// </summary>
		private UnityAction answerClickWithEvent(Answer answer, EventEnum eventName)
		{
			return () =>
			{
				var text = answer.text;
				var analyticsParams = new Dictionary<string, string>
				{
					{ "text", text }
				};
				AnalyticsClient.sendEvent(eventName, analyticsParams);
				determinePlayerIcon(text);
			};
		}

		private UnityAction answerClick(Answer answer)
		{
			return () =>
			{
				determinePlayerIcon(answer.text);
			};
		}

		/// <summary>
		/// Matches exact answer texts: the two gender answers store 1 or 2 in GENDER and send user
		/// info, and the five genre answers store a code from 1 to 5 in PREFERRED_GENRE. Any other
		/// text is ignored.
		/// </summary>
		private void determinePlayerIcon(string selectedText)
		{
			switch (selectedText)
			{
				case "Парня":
				{
					var gender = "1";
					SimpleLogger.Log(LogType.TRACE_DEBUG, "Save player gender: " + gender);
					SaveLoader.savePlayerPref(PrefsEnum.GENDER, gender);
					sendUserInfo(gender);
					break;
				}
				case "Девушку":
				{
					var gender = "2";
					SimpleLogger.Log(LogType.TRACE_DEBUG, "Save player gender: " + gender);
					SaveLoader.savePlayerPref(PrefsEnum.GENDER, gender);
					sendUserInfo(gender);
					break;
				}
				case "Натягиваете тетиву эльфийского лука":
				{
					SimpleLogger.Log(LogType.TRACE_DEBUG,"Pressed: Натягиваете тетиву эльфийского лука");
					iconName = "3";
					SaveLoader.savePlayerPref(PrefsEnum.PREFERRED_GENRE, iconName);
					break;
				}
				case "Мчитесь верхом по прерии":
				{
					SimpleLogger.Log(LogType.TRACE_DEBUG,"Pressed: Мчитесь верхом по прерии");
					iconName = "1";
					SaveLoader.savePlayerPref(PrefsEnum.PREFERRED_GENRE, iconName);
					break;
				}
				case "Штурмуете средневековый замок":
				{
					SimpleLogger.Log(LogType.TRACE_DEBUG,"Pressed: Штурмуете средневековый замок");
					iconName = "4";
					SaveLoader.savePlayerPref(PrefsEnum.PREFERRED_GENRE, iconName);
					break;
				}
				case "Маневрируете на космическом истребителе":
				{
					SimpleLogger.Log(LogType.TRACE_DEBUG,"Pressed: Маневрируете на космическом истребителе");
					iconName = "2";
					SaveLoader.savePlayerPref(PrefsEnum.PREFERRED_GENRE, iconName);
					break;
				}
				case "Окровавленный, бежите по мрачному коридору":
				{
					SimpleLogger.Log(LogType.TRACE_DEBUG, "Pressed: Окровавленный, бежите по мрачному коридору");
					iconName = "5";
					SaveLoader.savePlayerPref(PrefsEnum.PREFERRED_GENRE, iconName);
					break;
				}
			}
		}

		/// <summary>
		/// image_id joins the genre code already stored with the given gender, so genre 4 and
		/// gender 1 give 41; USER_INFO_ALREADY_FORCED is set after the event is sent.
		/// </summary>
		private static void sendUserInfo(string gender)
		{
			var anlyticsParams = new Dictionary<string, string>
			{
				{ "username", SaveLoader.getPlayerPrefString(PrefsEnum.NICK) },
				{ "image_id", SaveLoader.getPlayerPrefString(PrefsEnum.PREFERRED_GENRE) + gender },
				{ "gender", gender },
			};
			AnalyticsClient.sendEvent(EventEnum.user_info, anlyticsParams);
			SaveLoader.savePlayerPref(PrefsEnum.USER_INFO_ALREADY_FORCED, true);
		}

		/// <summary>
		/// An empty input falls back to PlayerNickSaver.DEFAUL_PLAYER_NICK.
		/// </summary>
		private void savePlayerNick(Text textObj)
		{
			playerNickName = textObj.text == string.Empty ? PlayerNickSaver.DEFAUL_PLAYER_NICK : textObj.text;
		}

		/// <summary>
		/// Opens the nick panel on StartQuestCanvas. Listeners are added in this order: save the
		/// nick, run the deferred answer action, destroy the panel, so the action already sees the
		/// new nick.
		/// </summary>
		private void readPlayerNick(UnityAction action)
		{
			var instance = (GameObject)Instantiate(UnityEngine.Resources.Load("Prefabs/PanelEnterNickName"), Vector3.zero, Quaternion.identity);
			instance.transform.SetParent(GameObject.Find("StartQuestCanvas").transform);
			var rectT = instance.GetComponent<RectTransform>();
			rectT.anchoredPosition3D = Vector3.zero;
			rectT.localScale = Vector3.one;
			rectT.offsetMin = Vector2.zero;
			rectT.offsetMax = Vector2.one;

			var textObj = instance.transform.Find("Panel/InputField/TextPlayerName").gameObject.GetComponent<Text>();
			var buttonEnterNick = instance.transform.Find("Panel/Button").gameObject.GetComponent<Button>();
			buttonEnterNick.onClick.AddListener(() => savePlayerNick(textObj));
			buttonEnterNick.onClick.AddListener(action);
			buttonEnterNick.onClick.AddListener(() => Destroy(instance));
		}

		/// <summary>
		/// On success, passes on only the shared items that currentItems holds, matched by name
		/// with the first match winning, along with all item descriptions and the passed steps. The
		/// isPassed parameter is set in both cases before returning to the main scene.
		/// </summary>
		public void endQuest(bool success)
		{
			if (success)
			{
				var changedItemObjs = new List<ChangedItemObj>();
				foreach (var itemDescription in itemsDescriptions)
				{
					if (itemDescription.isShare())
					{
						var changedItemObj = currentItems.FirstOrDefault(obj => obj.name == itemDescription.name);
						if (changedItemObj != null)
						{
							changedItemObjs.Add(changedItemObj);
						}
					}
				}
				SceneControl.setItemList(changedItemObjs);

				SceneControl.setItemsObjList(itemsDescriptions);
				SceneControl.setPassedSteps(passedSteps);
			}
			SceneControl.setStringParam(Assets.Resources.Scripts.GameObjects.Enums.SceneParameterEnum.isPassed, success ? "true" : "false");
			MusicControl.playMusic("wild_west");
			SceneControl.resumeMainScene();
		}

		/// <summary>
		/// Loads a fresh prefab on each call; the height argument becomes the LayoutElement's
		/// minimum height, so every answer button of a step gets the same height.
		/// </summary>
		public GameObject CreateButton(string textButton, GameObject parent, float buttonHeight)
		{
			var instance = (GameObject)Instantiate(UnityEngine.Resources.Load("Prefabs/QuestStyle/ActionButton_0"), Vector3.zero, Quaternion.identity);
			instance.transform.SetParent(parent.transform);
			instance.GetComponent<LayoutElement>().minHeight = buttonHeight;
			var rectT = instance.GetComponent<RectTransform>();
			rectT.anchoredPosition3D = Vector3.zero;
			rectT.localScale = Vector3.one;
			var textObject = instance.transform.Find("Text").gameObject;
			var buttonText = textObject.GetComponent<Text>();
			buttonText.text = textButton;

			return instance;
		}
	}
}
