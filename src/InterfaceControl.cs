/*
 * Drives the main menu screen: Start looks up its UI objects by name, runs a one-time compensation
 * check, loads the game, applies saved picture, volume and toggle settings, then either offers the
 * prequel or fills in player info, and finally records a version change. The looked-up objects sit
 * in static fields so static methods such as setPlayerPicture and setButtonInfoInteractivity can
 * be called from elsewhere once Start has run. The loading flag is true until Start finishes;
 * volume handlers and focus changes check it. Back navigation, from the Escape key or a button,
 * closes the topmost of settings, info or quest panel, or asks to quit. Losing focus or quitting
 * schedules an Android notification for when ink is full again.
 */
using Assets.Resources.Scripts.Controls;
using Assets.Resources.Scripts.GameObjects.Enums;
using Assets.Resources.Scripts.GameObjects.InterfaceObjects;
using Assets.Resources.Scripts.GameObjects.InterfaceShortScripts;
using Assets.Resources.Scripts.GameObjects.Shop;
using Assets.Resources.Scripts.MiniQuest;
using Assets.Resources.Scripts.SaveLoad;
using Assets.Resources.Scripts.Sources;
using Assets.Resources.Scripts.Utils;
using JetBrains.Annotations;
using Resources.Scripts.Server.Analytics;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class InterfaceControl : MonoBehaviour
{
    /// <summary>
    /// Static references are null until Start assigns them. Only some static methods check for null
    /// first; the others catch the exception and log it.
    /// </summary>
    private static GameObject panelQuest;
    private static GameObject panelChoose;
    private static GameObject playerNick;
    private static GameObject playerIcon;
    private static GameObject textComingSoon;
    private static GameObject buttonInfo;
    private static Animator settingsAnimator;
    private static Animator infoAnimator;
    private static MusicControl musicControl;

    /// <summary>
    /// Stays true until Start has applied the saved settings. musicVolumeUpdated,
    /// soundVolumeUpdated and the GameControl call in OnApplicationFocus do nothing while it is
    /// true.
    /// </summary>
    private bool loading = true;

    /// <summary>
    /// The order matters. errorRecovery reads LAST_PLAYED_APP_VERSION before checkVersionAndUpdate
    /// overwrites it at the end. The panels and icon must be found before setPlayerPicture or the
    /// quest offer use them.
    /// </summary>
    [UsedImplicitly]
    private void Start()
    {
        bool preQuestShowed = false;
        // A player who has not passed the prequel gets the loading screen first; it stays up until
        // the skip branch of the offer dialog hides it.
        if (!SaveLoader.getPlayerPrefBool(PrefsEnum.START_QUEST_PASSED))
        {
            LoadingScreen.show(GameObject.Find("CanvasMain"));
            preQuestShowed = true;
        }
        // Keeps the screen from dimming or locking while the menu is open.
        Screen.sleepTimeout = SleepTimeout.NeverSleep;
        panelQuest = GameObject.Find("PanelQuest");
        panelChoose = GameObject.Find("PanelChoose");
        playerIcon = GameObject.Find("PlayerIcon");
        playerNick = GameObject.Find("PlayerNickText");
        textComingSoon = GameObject.Find("TextComingSoon");
        buttonInfo = GameObject.Find("ButtonInfo");
        Application.targetFrameRate = 35;
        // A pointer must move 44 pixels before a drag starts, so a touch that shifts slightly
        // still counts as a click.
        GameObject.Find("EventSystem").GetComponent<UnityEngine.EventSystems.EventSystem>().pixelDragThreshold = 44;
        errorRecovery();
        GameControl.loadGame(this);
        setPlayerPicture();
        setVolumeSettings();
        setShowRatingUpdatesFlag();
        settingsAnimator = GameObject.Find("PanelSettings").GetComponent<Animator>();
        infoAnimator = GameObject.Find("CanvasInfo").GetComponent<Animator>();
        // Cleared here so that from now on slider changes are saved and focus changes reach
        // GameControl.
        loading = false;
        // When the prequel offer is shown, the user-info block is skipped; both dialog branches
        // handle the player's settings themselves.
        if (preQuestShowed)
        {
            showFirstTimePassStartQuestOffer();
        }
        else
        {
            // Runs once per install. It takes genre and gender from the stored PICTURE value and
            // saves them as separate prefs, then sets the flag so this never repeats.
            if(!SaveLoader.getPlayerPrefBool(PrefsEnum.USER_INFO_ALREADY_FORCED))
            {
                String picString = SaveLoader.getPlayerPrefString(PrefsEnum.PICTURE);
                // The first character of PICTURE is read as the genre and the second as the
                // gender. For example, "61" gives genre "6" and gender "1".
                String genreString = picString.Substring(0, 1);
                String genderString = picString.Substring(1, 1);
                SaveLoader.savePlayerPref(PrefsEnum.PREFERRED_GENRE, genreString);
                SaveLoader.savePlayerPref(PrefsEnum.GENDER, genderString);
                setPlayerPicture();
                IDictionary<string, string> parameters = new Dictionary<string, string>();
                parameters.Add("username", SaveLoader.getPlayerPrefString(PrefsEnum.NICK));
                parameters.Add("image_id", genreString + genderString);
                parameters.Add("gender", genderString);
                AnalyticsClient.sendEvent(EventEnum.player_info_set, parameters);
                SaveLoader.savePlayerPref(PrefsEnum.USER_INFO_ALREADY_FORCED, true);
            }            
        }
        // Runs last, after GameControl.loadGame, so getScore reports the loaded total.
        checkVersionAndUpdate();
    }

    public void showLoveMessage()
    {
        MessageControl.showMessageBox("Дорогой друг", "<b><link=\"id_1\">VK : <color=#3b5998>Перейти</link></b></color>, <b><link=\"id_2\">FaceBook : <color=#3b5998>Перейти</link></b></color>\nМы - небольшая команда энтузиастов, состоящая из 2 разработчиков и 5 писателей, трудились больше года, чтобы сделать что-то, что на наш взгляд могло оказаться интересным и полезным для Вас. Наша игра почти полностью бесплатная. Чтобы продолжать работать над ней и радовать Вас новыми историями - нам необходимо наличие в ней рекламы. Ее мало. Это не позволяет окупить и денежных затрат на проект, но в совокупности с Вашими отзывами (в основном только благодаря им:) придает нам сил и мотивации развивать приложение дальше. Искренне надеемся, что наличие рекламы не ухудшит Ваше впечатление от игры. Также, обращаем внимание на то, что Вы можете навсегда отключить рекламу в магазине.\n" +
"Мы с радостью приглашаем Вас в наши сообщества, чтобы Вы могли делиться впечатлениями и пожеланиями, обсуждать прохождение квестов, узнавать новости, а также, в скором времени, участвовать в розыгрышах эссенции и многое другое!\n" +
            "Желаем приятной игры,\nКоманда Квестоманьяк.\n<b><link=\"id_1\">VK : <color=#3b5998>Перейти</link></b></color>, <b><link=\"id_2\">FaceBook : <color=#3b5998>Перейти</link></b></color>\n");
        AwardControl.awardPlayerOnce("CanvasMain", "Спасибо за то, что вы с нами!", 30, PrefsEnum.GOT_LOVE_BONUS);
    }

    /// <summary>
    /// Can be called before Start or after the button is gone; the null check and the catch both
    /// keep the call from throwing.
    /// </summary>
    public static void setButtonInfoInteractivity(bool interactable)
    {
        try
        {
            if (buttonInfo != null)
            {
                buttonInfo.GetComponent<Button>().interactable = interactable;
            }
        }
        catch (Exception ex)
        {
            SimpleLogger.Error(ex);
        }
    }

    /// <summary>
    /// Pays a one-time award of 100 to players whose recorded last version is the one checked here.
    /// BONUS_FROM_213_PAYED stops a second payout. This depends on running before
    /// checkVersionAndUpdate replaces the stored version.
    /// </summary>
    private void errorRecovery()
    {
        String lastPlayedAppVersion = SaveLoader.getPlayerPrefString(PrefsEnum.LAST_PLAYED_APP_VERSION);
        bool bonusPayed = SaveLoader.getPlayerPrefBool(PrefsEnum.BONUS_FROM_213_PAYED);
        if(lastPlayedAppVersion == "2.1.4" && !bonusPayed)
        {
            AwardControl.awardPlayer("CanvasMain", "В результате небольшой ошибки, вы ушли в минус. Приносим свои извинения!", 100);
            SaveLoader.savePlayerPref(PrefsEnum.BONUS_FROM_213_PAYED, true);
        }
    }

    /// <summary>
    /// Stops the music while the dialog is open. Choosing to play pauses this scene for the
    /// prequel. Choosing to skip saves default settings and restarts the music.
    /// </summary>
    private void showFirstTimePassStartQuestOffer()
    {
        MusicControl.stop();
        MessageControl.showDialog("Как все началось...", "Вы хотите пройти предысторию игры (20-30 мин) и определить своего персонажа? (Рекомендуется)\nВы cможете запустить ее позже из настроек за 30 эссенций.", "Пройти", "Пропустить",
            new UnityEngine.Events.UnityAction(() =>
            {
                // Leaves the loading screen up while the prequel scene runs.
                SceneControl.pauseGameWithScene(TScenes.StartQuestScene);
            }),
            new UnityEngine.Events.UnityAction(() =>
            {
                // These defaults, gender "1" and genre "6", make picture "61", which matches the
                // image_id sent below and the sprite setPlayerPicture loads.
                SaveLoader.savePlayerPref(PrefsEnum.GENDER, "1");
                SaveLoader.savePlayerPref(PrefsEnum.PREFERRED_GENRE, "6");
                SaveLoader.savePlayerPref(PrefsEnum.NICK, PlayerNickSaver.DEFAUL_PLAYER_NICK);
                SaveLoader.savePlayerPref(PrefsEnum.START_QUEST_PASSED, true);
                IDictionary<string, string> parameters = new Dictionary<string, string>();
                parameters.Add("username", SaveLoader.getPlayerPrefString(PrefsEnum.NICK));
                parameters.Add("image_id", "61");
                parameters.Add("gender", "1");
                AnalyticsClient.sendEvent(EventEnum.player_info_set, parameters);
                SaveLoader.savePlayerPref(PrefsEnum.USER_INFO_ALREADY_FORCED, true);
                setPlayerPicture();
                MusicControl.playMusic("wild_west");
                LoadingScreen.hide();
            }));
    }

    /// <summary>
    /// Sends a version_updated event whenever the stored app version differs from
    /// Application.version, and stores the new version first. If the older LAST_PLAYED_VERSION key
    /// holds anything but "false", that value is reported as "old" and the key is reset to "false",
    /// so it is used only once. Example: stored app version A, legacy key B, current C gives old=B
    /// and new=C, and the legacy key becomes "false".
    /// </summary>
    private void checkVersionAndUpdate()
    {
        string oldPlayedVersion = SaveLoader.getPlayerPrefString(PrefsEnum.LAST_PLAYED_APP_VERSION);
        string appVersion = Application.version;

        SimpleLogger.Log(LogType.TRACE_DEBUG, "App version: " + appVersion);

        if (oldPlayedVersion != appVersion || oldPlayedVersion == "false")
        {
            SaveLoader.savePlayerPref(PrefsEnum.LAST_PLAYED_APP_VERSION, appVersion);
            string lastPlayedVersion = SaveLoader.getPlayerPrefString(PrefsEnum.LAST_PLAYED_VERSION);
            if(lastPlayedVersion != "false")
            {
                oldPlayedVersion = lastPlayedVersion;
                SaveLoader.savePlayerPref(PrefsEnum.LAST_PLAYED_VERSION, "false");
            }
            IDictionary<string, string> parameters = new Dictionary<string, string>();
            parameters.Add("old", oldPlayedVersion);
            parameters.Add("new", appVersion);
            // The score is read after loadGame, so the event carries the player's loaded total.
            parameters.Add("current_total_score", GameControl.getScore().ToString());
            AnalyticsClient.sendEvent(EventEnum.version_updated, parameters);
        }
    }

    /// <summary>
    /// Only sets the toggle from the pref. Changes go back through
    /// onPlayerSwitchShowRatingUpdatesFlag.
    /// </summary>
    private void setShowRatingUpdatesFlag()
    {
        try
        {
            GameObject.Find("ToggleShowRatingChanges").GetComponent<Toggle>().isOn = SaveLoader.getPlayerPrefBool(PrefsEnum.SHOW_PLAYER_POSITION_CHANGES);
        }
        catch (Exception ex)
        {
            SimpleLogger.Error(ex);
        }
    }

    /// <summary>
    /// Does nothing before Start has found TextComingSoon or if it was not found.
    /// </summary>
    public static void setComingSoonVisiability(bool visible)
    {
        if(textComingSoon != null)
        {
            textComingSoon.SetActive(visible);
        }
    }

    /// <summary>
    /// The sprite path is the genre pref followed by the gender pref. Genre "6" and gender "1" load
    /// PlayerIcons/61. A missing icon object is caught and logged.
    /// </summary>
    public static void setPlayerPicture()
    {
        try
        {
            String picture = "" + SaveLoader.getPlayerPrefString(PrefsEnum.PREFERRED_GENRE) + SaveLoader.getPlayerPrefString(PrefsEnum.GENDER);

            SimpleLogger.Log(LogType.UI_DEBUG, "Path to player picture: Images/Interface/RatingScene/PlayerIcons/" + picture);

            playerIcon.GetComponent<Image>().sprite = UnityEngine.Resources.Load<Sprite>("Images/Interface/RatingScene/PlayerIcons/" + picture);
        }
        catch (Exception ex)
        {
            SimpleLogger.Error(ex);
        }
    }

    /// <summary>
    /// Shows the stored nick. It is not called in Start, so the label changes only when another
    /// caller runs this.
    /// </summary>
    public static void setPlayerNick()
    {
        try
        {
            String nick = SaveLoader.getPlayerPrefString(PrefsEnum.NICK);
            playerNick.GetComponent<Text>().text = nick;
            SimpleLogger.Log(LogType.UI_DEBUG, "Player nick set: " + nick);
        }
        catch (Exception ex)
        {
            SimpleLogger.Error(ex);
        }
    }

    /// <summary>
    /// Pushes the saved volumes to the sliders and to MusicControl. A stored -1 is treated as 0.5.
    /// </summary>
    private void setVolumeSettings()
    {
        try
        {
            musicControl = FindObjectOfType<MusicControl>();
            ErrorUtil.isNotNull(musicControl, "Music control not found!");
            float musicVolume = SaveLoader.getPlayerPrefFloat(PrefsEnum.MUSIC_VOLUME);
            float soundsVolume = SaveLoader.getPlayerPrefFloat(PrefsEnum.SOUNDS_VOLUME);
            // -1 means nothing has been saved yet; both sliders then show the 0.5 applied below.
            GameObject.Find("SliderMusicVolume").GetComponent<Slider>().value = musicVolume == -1 ? 0.5f : musicVolume;
            GameObject.Find("SliderSoundsVolume").GetComponent<Slider>().value = soundsVolume == -1 ? 0.5f : soundsVolume;
            // MusicControl gets the same defaulted values as the sliders, so what is heard matches
            // what is shown.
            musicControl.setMusicVolume(musicVolume == -1 ? 0.5f : musicVolume);
            musicControl.setSoundVolume(soundsVolume == -1 ? 0.5f : soundsVolume);
        }
        catch (Exception ex)
        {
            SimpleLogger.Error(ex);
        }
    }
    
    /// <summary>
    /// Escape acts according to SceneControl.pausingScene. In the start quest scene it does
    /// nothing, so the prequel cannot be left this way.
    /// </summary>
    void Update()
    {
        // GetKeyDown is true only on the frame the key goes down, so a held key acts once.
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            // During a quest, leaving it asks for confirmation and resets the isPassed and
            // isError params first.
            if (SceneControl.pausingScene == TScenes.QuestScene)
            {
                SceneControl.setStringParam(SceneParameterEnum.isPassed, "false");
                SceneControl.setStringParam(SceneParameterEnum.isError, "false");
                MessageControl.showDialog("Вернуться в меню", "Вы уверены что хотите сбросить текущий прогресс и вернуться в главное меню? (внимание - чернила не возвращаются. Если хотите продолжить квест с текущим прогрессом позже, просто сверните игру)", SceneControl.resumeMainScene);
            }
            else if (SceneControl.pausingScene == TScenes.RatingScene)
            {
                // In the rating scene and in the final else, Escape does the same thing as the
                // on-screen back button.
                buttonBackClick();
            }
            else if (SceneControl.pausingScene == TScenes.StartQuestScene)
            {
            }
            else
            {
                buttonBackClick();
            }
        }
        else
        {

        }       
    }

    /// <summary>
    /// Notification handling happens even while loading. Regaining focus cancels and clears pending
    /// notifications. Losing focus schedules a fresh one.
    /// </summary>
    void OnApplicationFocus(bool hasFocus)
    {

        if (hasFocus)
        {
            Area730.Notifications.AndroidNotifications.cancelAll();
            Area730.Notifications.AndroidNotifications.clearAll();
        }
        else
        {
            createNotificationAboutInksRefil();
        }
        // Only the GameControl focus call waits until Start has finished.
        if (loading)
        {
            return;
        }
        GameControl.applicationChangedFocus(hasFocus);
    }

    /// <summary>
    /// Saves before scheduling the notification. The notification reads ink through GameControl.
    /// </summary>
    void OnApplicationQuit()
    {
        GameControl.saveGameDataWithCondition(true);
        createNotificationAboutInksRefil();
    }

    /// <summary>
    /// Only schedules when ink is below Settings.inkBottleNum, so a full player gets no
    /// notification.
    /// </summary>
    private void createNotificationAboutInksRefil()
    {
        if (GameControl.getInk() < Settings.inkBottleNum)
        {
            // The delay is (missing bottles − 1) × reload seconds + Timer.getSecondsLeft() + 1,
            // floored to whole seconds and turned into milliseconds. With 5 bottles, 2 ink, 600 s
            // reload and 120.5 s left, it is 2×600+120.5+1 = 1321.5, which floors to 1321, giving
            // 1321000 ms.
            long ticksTimeMs = Mathf.FloorToInt((Settings.inkBottleNum - GameControl.getInk() - 1) * Settings.inkReloadTimeSeconds + Timer.getSecondsLeft() + 1f) * 1000;
            SimpleLogger.Log(LogType.TRACE_DEBUG, "Notification time will be: " + ticksTimeMs + " ms");
            Area730.Notifications.NotificationBuilder builder = new Area730.Notifications.NotificationBuilder(1, "Чернила восстановились", "Questomaniac - приключения ждут!")
            .setTicker("Чернила восстановились. Новые приключения ждут!")
            .setAlertOnlyOnce(true)
            .setDelay(ticksTimeMs)
            .setLargeIcon("notify_icon")
            .setSmallIcon("small_notify_icon")
            .setAutoCancel(true);
            // Uses id 1 each time; focus regain cancels all pending notifications before a new one
            // is scheduled.
            Area730.Notifications.AndroidNotifications.scheduleNotification(builder.build());
        }
    }

    /// <summary>
    /// Passes the UI step value straight to GameControl.
    /// </summary>
    public void switchScenario(int step)
    {
        GameControl.switchScenario(step);
    }

    #region Interface
    /// <summary>
    /// Reads the toggle's current state and saves it, the reverse of setShowRatingUpdatesFlag.
    /// </summary>
    public void onPlayerSwitchShowRatingUpdatesFlag()
    {
        try
        {
            SaveLoader.savePlayerPref(PrefsEnum.SHOW_PLAYER_POSITION_CHANGES, GameObject.Find("ToggleShowRatingChanges").GetComponent<Toggle>().isOn);
        }
        catch (Exception ex)
        {
            SimpleLogger.Error(ex);
        }
    }

    /// <summary>
    /// onClick.Invoke calls the listeners directly, so this works even when
    /// setButtonInfoInteractivity has made the button non-interactable.
    /// </summary>
    public static void tryClickButtonInfo()
    {
        if (buttonInfo != null)
        {
            buttonInfo.GetComponent<Button>().onClick.Invoke();
        }
    }

    /// <summary>
    /// A free scenario switches to the quest panel and opens it. Otherwise the info button's click
    /// is simulated. If the button is missing or anything throws, a restart message is shown.
    /// </summary>
    public void scenarioClick()
    {
        try
        {
            if (GameControl.isCurrentScenarioFree())
            {
                showQuestsScreen(true);
                GameControl.openCurrentScenario();
            }
            else
            {
                if (buttonInfo != null)
                {
                    buttonInfo.GetComponent<Button>().onClick.Invoke();
                }
                else
                {
                    MessageControl.showMessage("Возникла непредвиденная ошибка. Попробуйте перезапустить приложение. Отчет отправлен, уже работаем над этим!");
                }
            }
        }
        catch(Exception ex)
        {
            SimpleLogger.Error(ex);
            MessageControl.showMessage("Возникла непредвиденная ошибка. Попробуйте перезапустить приложение. Отчет отправлен, уже работаем над этим!");
        }
    }

    /// <summary>
    /// The animator's "isOpen" bool is the open state. If it fails, the result is false, so
    /// buttonBackClick moves on to the next check.
    /// </summary>
    private bool isSettingsOpened()
    {
        try
        {
            return settingsAnimator.GetBool("isOpen");
        }
        catch (Exception ex)
        {
            SimpleLogger.Error(ex);
            return false;
        }
    }

    private bool isInfoOpened()
    {
        try
        {
            return infoAnimator.GetBool("show");
        }
        catch(Exception ex)
        {
            SimpleLogger.Error(ex);
            return false;
        }
    }

    /// <summary>
    /// Closes only the first open layer in this order: settings, then info, then the quest panel.
    /// The quit dialog appears only when none of these is open.
    /// </summary>
    public void buttonBackClick()
    {
        if (isSettingsOpened())
        {
            settingsAnimator.SetBool("isOpen", false);
        }
        else if(isInfoOpened())
        {
            tryClickButtonInfo();
        }
        else if (panelQuest.activeSelf)
        {
            // Quests are disposed before the panel hides, the same order restartLearning uses.
            GameControl.callDisposeQuests();
            showQuestsScreen(false);
        }
        else
        {
            MessageControl.showDialog("Выход", "Вы уверены, что хотите выйти?", Application.Quit);
        }
    }

    /// <summary>
    /// The choose and quest panels always have opposite visibility. Showing quests also hides
    /// scenario info and the info button.
    /// </summary>
    public void showQuestsScreen(bool show)
    {
        panelChoose.SetActive(!show);
        panelQuest.SetActive(show);
        if (show)
        {
            PanelInfo.hideScenarioInfo();
        }
        buttonInfo.SetActive(!show);
        // The background button is disabled while quests are shown and enabled again when they
        // hide.
        GameObject.Find("BackgroundImage").GetComponent<Button>().interactable = !show;
        SimpleLogger.Log(LogType.TRACE_DEBUG, show ? "Quest panel shown" : "Quest panel hiden");
    }

    /// <summary>
    /// Reads the slider again instead of taking an argument, saves it under the enum's name as a
    /// string, and applies it.
    /// </summary>
    public void musicVolumeUpdated()
    {
        if(loading)
        {
            return;
        }
        float value = GameObject.Find("SliderMusicVolume").GetComponent<Slider>().value;
        SaveLoader.savePlayerPref(PrefsEnum.MUSIC_VOLUME.ToString(), value);
        musicControl.setMusicVolume(value);
    }

    /// <summary>
    /// Same as musicVolumeUpdated, for the sound effects slider.
    /// </summary>
    public void soundVolumeUpdated()
    {
        if (loading)
        {
            return;
        }
        float value = GameObject.Find("SliderSoundsVolume").GetComponent<Slider>().value;
        SaveLoader.savePlayerPref(PrefsEnum.SOUNDS_VOLUME.ToString(), value);
        musicControl.setSoundVolume(value);
    }

    /// <summary>
    /// Cases 1 and 5 act instead of showing text, and performed stops the message box. Every other
    /// case shows its text in a message box.
    /// </summary>
    public void showHelpMessage(int idx)
    {
        String message = String.Empty;
        bool performed = false;
        switch (idx)
        {
            //  Clicked on position button
            case 1: 
                performed = true;
                SceneControl.pauseGameWithScene(TScenes.RatingScene);
                break;
            //  Clicked on player total score help
            case 2: 
                message = "Общее количество очков";
                break;
            //  Clicked on player current score help
            case 4:
                message = "Ваши очки за все пройденные квесты в этой истории";
                break;
            //  Clicked on learning button
            case 5: 
                performed = true;
                MessageControl.showDialog("Обучение", "Вы уверены, что хотите пройти обучение еще раз?", new UnityEngine.Events.UnityAction(restartLearning));
                break;
            //  Clicked on scenario lock
            case 6: 
                message = "Доступ к этой истории заблокирован, необходимо купить пропуск.\nП.С.: Чтобы продолжать работать над игрой - нам нужна Ваша поддержка! Покупая историю - Вы не только получаете доступ к лучшим квестам нашей игры, но и поддерживаете её автора и мотивируете нас создавать новые.";
                break;
            // Any unlisted index, such as 3 or 0, shows this text with the number appended.
            default: message = "Неправильный индекс " + idx;
                break;
        }
        if (!performed)
        {
            MessageControl.showMessage(message);
        }
    }

    /// <summary>
    /// The cost of 30 is checked inside the confirm callback, when the player accepts, and not when
    /// the dialog opens.
    /// </summary>
    public void showOfferRepeatPreQuest()
    {
        MessageControl.showDialog("Предыстория", "Вы хотите повторно пройти предысторию? Стоимость 30 эссенций.", new UnityEngine.Events.UnityAction(() =>
        {
            // The balance is checked before addMoney(-30), so a player below 30 is told and
            // nothing is deducted.
            if (GameControl.getMoney() < 30)
            {
                MessageControl.showMessage("Недостаточно эссенции");
                return;
            }
            else
            {
                AnalyticsClient.sendEvent(EventEnum.start_quest_repeat, new Dictionary<string, string>());
                GameControl.addMoney(-30);
                SceneControl.pauseGameWithScene(TScenes.StartQuestScene);
            }
            return;

        }), DialogBoxImageEnum.MONEY);
    }

    /// <summary>
    /// The page index is set before the shop scene is loaded so the shop can read it when it
    /// starts.
    /// </summary>
    public void openShop(int startPageIdx)
    {
        ShopControl.startPageIdx = startPageIdx;
        SceneControl.pauseGameWithScene(TScenes.ShopScene, null);
    }
    #endregion

    /// <summary>
    /// Ends the menu state before the tutorial starts: it simulates the Settings button click,
    /// disposes and hides any open quest panel, hides scenario info, selects the scenario by title,
    /// and then starts learning.
    /// </summary>
    private void restartLearning()
    {
        // Runs from the confirm dialog of showHelpMessage case 5; the Settings button's own click
        // listeners are what run here.
        GameObject.Find("Settings").GetComponent<Button>().onClick.Invoke();
        if (panelQuest.activeSelf)
        {
            GameControl.callDisposeQuests();
            showQuestsScreen(false);
        }
        PanelInfo.hideScenarioInfo();
        GameControl.showScenario("ПЛАНЕТА АНУНАК");
        PlayerLearning.instance.startLearning();
    }

    /// <summary>
    /// Looks up MoneyText by name on each call. A count of 25 shows "25 x".
    /// </summary>
    public static void setMoneyText(int count)
    {
        GameObject.Find("MoneyText").GetComponent<Text>().text = count + " x";
    }
}
