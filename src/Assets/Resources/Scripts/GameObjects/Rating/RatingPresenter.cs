/*
 * Drives the leaderboard scene. Start finds the profile panel, the score client and the page
 * field, then asks for the player's own page. Every request goes through requestPlayersScore,
 * which shows the loading symbol, starts a connectivity check and asks ScoreClient for ten players
 * with showPlayers as the callback. showPlayers stores the page count and the player's position
 * and rebuilds the rows. The navigation buttons only rewrite the page field, and playerChangedPage
 * turns field changes into requests. firstRatingRequestDuringSession makes playerChangedPage skip
 * one call after a request for the player's own page.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Assets.Resources.Scripts.Controls;
using Assets.Resources.Scripts.SaveLoad;
using Assets.Resources.Scripts.Utils;
using Resources.Scripts.Server.Score;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Resources.Scripts.GameObjects.Rating
{
    public class RatingPresenter : MonoBehaviour
    {
        /// <summary>
        /// Sprite name under the PlayerIcons folder that is loaded when a player's own picture is
        /// not found.
        /// </summary>
        public const string DEFAULT_PICTURE_NAME = "61";

        /// <summary>
        /// Palette for the sticker on each row; setRandomColor picks one entry per row.
        /// </summary>
        private static readonly List<Color> COLORS = new List<Color>
        {
            new Color(197 / 255f, 79 / 255f, 68 / 255f),
            new Color(98 / 255f, 160 / 255f, 179 / 255f),
            new Color(17 / 255f, 216 / 255f, 112 / 255f)
        };

        /// <summary>
        /// Background for the row whose position equals the player's own position.
        /// </summary>
        private static readonly Color PLAYER_HIGHLIGHTING_COLOR = new Color(0.867f, 181 / 255f, 0.478431f);

        /// <summary>
        /// Optional; changeLoadingSymbolCond does nothing when it is unassigned.
        /// </summary>
        public GameObject loadingSymbol;

        // Кол-во игроков на странице
        private const int PLAYERS_ON_PAGE_NUM = 10;

        // Панель с профилем игрока
        private PlayerProfilePanel profilePanel;

        // Кол-во страниц
        private int totalPage = -1;

        // Поле с вводом номера страницы рейтинга
        private InputField pageNumberInputField;

        // Клиент используемый для запросов списка игроков
        private ScoreClient scoreClient;

        /// <summary>
        /// Set before a request for the player's own page. While it is true, playerChangedPage
        /// consumes it and returns without a request. showNotificationAboutRatingChange also clears
        /// it on the first answer.
        /// </summary>
        private bool firstRatingRequestDuringSession;


        // Use this for initialization
        private void Start()
        {
            // An exception from any lookup skips the first request and is logged twice, once as a
            // message and once as an error.
            try
            {
                profilePanel = FindObjectOfType<PlayerProfilePanel>();
                ErrorUtil.isNotNull(profilePanel, "Not found PlayerProfilePanel object!");
                scoreClient = FindObjectOfType<ScoreClient>();
                ErrorUtil.isNotNull(scoreClient, "Score client object not found!");
                pageNumberInputField = GameObject.Find("InputFieldPage").GetComponent<InputField>();
                ErrorUtil.isNotNull(pageNumberInputField, "Rating text object not found!");

                MessageControl.instantiateForNewScene(TScenes.RatingScene);
                firstRatingRequestDuringSession = true;
                // The default page of -1 is sent to ScoreClient; the answer's currentPage then
                // goes into the field because the flag is set.
                requestPlayersScore();
            }
            catch (Exception e)
            {
                SimpleLogger.Error(e.Message);
                Debug.LogError(e);
            }
        }

        public void requestInfo(int direction)
        {
            try
            {
                // Text that is not a number throws here and is logged, so that button press does
                // nothing.
                var page = Convert.ToInt32(pageNumberInputField.text);
                if (page == 0) return;
                // direction selects the move: -1 previous, 1 next, 0 first, -2 last. Only the field text
                // changes here; the request is made when playerChangedPage fires.
                switch (direction)
                {
                    case -1:
                        if (page != 1) pageNumberInputField.text = Convert.ToString(page - 1);
                        break;
                    case 1:
                        // Before the first answer totalPage is -1, so this bound never stops the
                        // move. Example: field 3, totalPage 5 gives 4, and field 5 stays 5.
                        if (page != totalPage) pageNumberInputField.text = Convert.ToString(page + 1);
                        break;
                    case 0:
                        if (page != 1) pageNumberInputField.text = "1";
                        break;
                    case -2:
                        // With totalPage still -1 this writes -1 into the field, and
                        // playerChangedPage then resets the field to 1.
                        if (page != totalPage) pageNumberInputField.text = Convert.ToString(totalPage);
                        break;
                }
            }
            catch (Exception ex)
            {
                SimpleLogger.Error(ex);
            }
        }

        public void buttonBackPressed()
        {
            SceneControl.resumeMainScene();
        }

        public void headerClicked()
        {
            // Re-arms the flag so the answer puts the player's own page back into the field and
            // the session notification logic runs again.
            firstRatingRequestDuringSession = true;
            requestPlayersScore();
        }

        /// <summary>
        /// Вызывается, когда пользователь изменил страницу
        /// </summary>
        public void playerChangedPage()
        {
            if (firstRatingRequestDuringSession)
            {
                firstRatingRequestDuringSession = false;
                return;
            }
            // Closes any open profile before the list is replaced.
            if (profilePanel != null) profilePanel.hide();

            try
            {
                int page;
                try
                {
                    // A number too large for int throws OverflowException, which the inner catch
                    // does not handle; the outer catch logs it and no request is made.
                    page = Convert.ToInt32(pageNumberInputField.text);
                }
                catch (FormatException)
                {
                    // Empty or non-numeric text becomes 1, and this pass makes no request.
                    pageNumberInputField.text = "1";
                    return;
                }
                // Out-of-range input is only corrected in the field; the corrected text fires this
                // handler again and that pass makes the request. Before the first answer the page
                // count is unknown (-1), so no upper bound applies.
                if (totalPage > 0 && page > totalPage)
                {
                    pageNumberInputField.text = Convert.ToString(totalPage);
                }
                else if (page <= 0)
                {
                    pageNumberInputField.text = "1";
                }
                else
                {
                    // Example with totalPage 5: field 7 becomes 5, field 0 becomes 1, and field 3
                    // requests page 3.
                    requestPlayersScore(page);
                }
            }
            catch (Exception e)
            {
                SimpleLogger.Error(e.Message);
            }
        }

        private void changeLoadingSymbolCond(bool active)
        {
            if (loadingSymbol != null)
            {
                loadingSymbol.SetActive(active);
            }
        }

        /// <summary>
        /// Each call starts its own check coroutine, so checks from quick repeated requests can
        /// overlap; the check does not cancel the server request.
        /// </summary>
        private void requestPlayersScore(int page = -1)
        {
            changeLoadingSymbolCond(true);
            StartCoroutine(checkInternetAndDoReaction());
            scoreClient.getScore(PLAYERS_ON_PAGE_NUM, page, showPlayers);
        }

        private IEnumerator checkInternetAndDoReaction()
        {
            // The status is refreshed with a 7-second limit and read only after the same 7
            // seconds, so a bad connection is reported at the earliest 7 seconds after the
            // request.
            const int timeToWait = 7;
            InternetChecker.updateInternetStatus(timeToWait);
            yield return new WaitForSeconds(timeToWait);
            if (!InternetChecker.internetAvailable)
            {
                // The loading symbol is hidden here even if the server answer is still pending.
                loadingSymbol.SetActive(false);
                MessageControl.showMessageBox("Плохое соединение",
                    "Обнаружены неполадки с интернет соединением :( Попробуйте повторить попытку позже.");
            }
        }

        /// <summary>
        /// Коллбек для лоадера из сервера
        /// Вызывается, когда мы получили список игроков для текущей страницы рейтинга
        /// </summary>
        /// <param name="players"> Вернувшиеся игроки </param>
        /// <param name="currentPage"> Текущая страница</param>
        /// <param name="totalPage"> Всего страниц </param>
        /// <param name="playerPosition"> Позиция игрока на экране при последем обновлении страницы рейтинга</param>
        private void showPlayers(List<Player> players, int currentPage, int totalPage, int playerPosition)
        {
            // The loading symbol is hidden first, so it goes away even when a branch below returns
            // or throws.
            try
            {
                changeLoadingSymbolCond(false);
                // A position of -1 marks an excluded player. This branch shows a message but does
                // not return, so the list is still drawn, with no highlighted row and no saved
                // position.
                if (playerPosition == -1)
                {
                    MessageControl.showMessageBox("Рейтинг отключен",
                        "Вы были исключены из рейтинга за попытку взлома игры. Если вы считаете, " +
                        "что произошла ошибка, или у вас есть какие-то вопросы - напишите, пожалуйста, нам на почту, мы все проверим и поможем вам!");
                }
                else if (players == null || players.Count == 0)
                {
                    SimpleLogger.Error("No players returned from server");
                    MessageControl.showMessageBox("Временные неполадки на сервере",
                        "Скоро поправим и все снова заработает :) Приносим свои извинения за предоставленные неудобства!");
                    var eventData = new Dictionary<string, string>();
                    eventData.Add("message", "Returned players from server = 0");
                    AnalyticsClient.sendEvent(EventEnum.ERROR, eventData);
                    // On an empty answer the old rows and totalPage are kept as they were.
                    return;
                }

                this.totalPage = totalPage;
                // This must run before the rows are built and while the flag is still set; it
                // writes currentPage into the page field and compares the saved position with the
                // new one.
                showNotificationAboutRatingChange(currentPage, playerPosition);
                if (playerPosition != -1)
                {
                    //Если ему разрешено появиться в рейтинге
                    SaveLoader.savePlayerPref(PrefsEnum.PLAYER_POSITION.ToString(), playerPosition);
                }

                var playersGameObject = GameObject.Find("Players");

                //Очищаем прошлый контент
                foreach (Transform child in playersGameObject.transform)
                {
                    // Destroy takes effect at the end of the frame, so the old rows are still
                    // children while the new ones are added below.
                    Destroy(child.gameObject);
                }

                //Создаем новый контент
                foreach (var player in players)
                {
                    try
                    {
                        player.ProfilePanel = profilePanel;
                        var playerInstance = (GameObject) Instantiate(UnityEngine.Resources.Load("Prefabs/PlayerInfo"),
                            Vector3.zero, Quaternion.identity);
                        playerInstance.transform.SetParent(playersGameObject.transform);
                        var playerInstanceRect =
                            playerInstance.GetComponent<RectTransform>();
                        //задаем размер панели игрока
                        playerInstance.GetComponent<LayoutElement>().minHeight =
                            playersGameObject.GetComponent<RectTransform>().rect.height / PLAYERS_ON_PAGE_NUM;

                        playerInstanceRect.anchoredPosition3D = Vector3.zero;
                        playerInstanceRect.localScale = Vector3.one;
                        playerInstance.transform.Find("Position").gameObject.GetComponent<Text>().text = player.Position.ToString();
                        playerInstance.transform.Find("Score").gameObject.GetComponent<Text>().text = player.Score.ToString();
                        setRandomColor(playerInstance.transform.Find("sticker").gameObject);
                        // The player's own row is highlighted, and its nick and picture come from
                        // local prefs rather than the server. The picture name is the preferred
                        // genre followed by the gender.
                        if (player.Position == playerPosition)
                        {
                            playerInstance.GetComponent<Image>().color = PLAYER_HIGHLIGHTING_COLOR;
                            player.Nick = SaveLoader.getPlayerPrefString(PrefsEnum.NICK);
                            player.Picture = SaveLoader.getPlayerPrefString(PrefsEnum.PREFERRED_GENRE) +
                                             SaveLoader.getPlayerPrefString(PrefsEnum.GENDER);
                        }

                        var image = UnityEngine.Resources.Load<Sprite>("Images/Interface/RatingScene/PlayerIcons/" + player.Picture);
                        //если по_какой_то причине у игрока нет картинки, ставим заглушку
                        if (image == null)
                        {
                            image = UnityEngine.Resources.Load<Sprite>("Images/Interface/RatingScene/PlayerIcons/" + DEFAULT_PICTURE_NAME);
                        }
                        playerInstance.transform.Find("Image").gameObject.GetComponent<Image>().sprite =
                            image;

                        playerInstance.transform.Find("Name").gameObject.GetComponent<Text>().text = player.Nick;

                        //Добавляем на кнопку действие, если она вообще есть
                        if (profilePanel != null)
                        {
                            // Rows are clickable only when a profile panel exists to show the
                            // profile in.
                            playerInstance.GetComponent<Button>().onClick.AddListener(player.showProfile);
                        }
                    }
                    catch (Exception e)
                    {
                        // A failure on one row is logged and the loop moves on to the next player.
                        SimpleLogger.Error(
                            "Error in loading player " + player.Nick + ". Error: " + e.Message);
                    }
                }
            }
            catch (Exception e)
            {
                SimpleLogger.Error("Error during loading rating. In callback. ", e);
            }
        }

        /// <summary>
        /// Устанавливает случайный цвет на панели игрока
        /// </summary>
        /// <param name="instance"> Панель игркоа</param>
        private void setRandomColor(GameObject instance)
        {
            if (instance == null)
            {
                SimpleLogger.Error("Attempt to set color to null object");
                return;
            }
            // Sorting by a fresh random Guid shuffles the three colors and takes the first one, so
            // each row gets a random entry; the list is never empty, so FirstOrDefault always
            // finds a color.
            instance.GetComponent<Image>().color =
  		COLORS.OrderBy(x => Guid.NewGuid()).FirstOrDefault();
        }

        /// <summary>
        /// Acts only on the first answer after a request for the player's own page. A smaller
        /// position number is higher in the rating, so a saved position of 50 and a new position of
        /// 45 report a rise of 5, and 45 to 50 report a fall of 5. A saved value of 0 is treated as
        /// having no earlier position, and no message is shown.
        /// </summary>
        private void showNotificationAboutRatingChange(int currentPage, int playerPosition)
        {
            if (firstRatingRequestDuringSession)
            {
                if (playerPosition != -1)
                {
                    pageNumberInputField.text = Convert.ToString(currentPage);
                    if (SaveLoader.getPlayerPrefBool(PrefsEnum.SHOW_PLAYER_POSITION_CHANGES)) // включено ли оповещание
                    {
                        var prevPosition =
                            SaveLoader.getPlayerPrefInt(PrefsEnum
                                .PLAYER_POSITION
                                .ToString());
                        if (prevPosition != 0)
                        {
                            if (prevPosition > playerPosition)
                            {
                                int delta = prevPosition - playerPosition;
                                MessageControl.showMessageBox("С возвращением!", "Со своего последнего визита, Вы поднялись в рейтинге на +" +
                                                                              delta + " позици" +
                                                                              HelpingUtil.getCorrectPostfix(delta,
                                                                                  "ю",
                                                                                  "и", "й") + ", поздравляем!");
                            }
                            else if (prevPosition < playerPosition)
                            {
                                int delta = playerPosition - prevPosition;
                                MessageControl.showMessageBox("С возвращением!", "Со своего последнего визита, Вы упали в рейтинге на " + delta + " позици"
                                                                              + HelpingUtil.getCorrectPostfix(delta, "ю",
                                                                                  "и", "й") + " :(");
                            }
                        }
                    }
                }
                // Cleared also when the field was not set (an excluded player, or the same page), so
                // the user's next page change is not skipped.
                firstRatingRequestDuringSession = false;
            }
        }
    }
}
