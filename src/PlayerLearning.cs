/*
 * Runs a step-by-step tutorial over the main screen using a list of tips, each pointing a
 * highlight frame at a named scene object. startLearning builds the tips panel under "CanvasMain",
 * fills the tip list in a fixed order and shows tip 0. showTip either delays a tip through a
 * coroutine, or moves the highlight over the tip's target and wires one button. That button is the
 * highlight frame for clickable tips and the Next button for the others. A click runs the tip's
 * own action, clears all listeners and shows the next index. Passing the end destroys the panel
 * and empties the list.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Assets.Resources.Scripts.SaveLoad;

public class PlayerLearning : MonoBehaviour
{
    private GameObject learnPanel;
    private GameObject textObject;
    private GameObject highlightObject;
    private GameObject buttonNextObject;
    private IList<TipObject> tips = new List<TipObject>();
    /// <summary>
    /// Cached instance, found lazily by the instance property.
    /// </summary>
    private static PlayerLearning _instance;

    /// <summary>
    /// Protected constructor: Unity creates MonoBehaviours, and the instance property looks up an
    /// existing one.
    /// </summary>
    protected PlayerLearning()
    {
    }

    /// <summary>
    /// instantiateObjects must run before showTip, which positions and fills objects inside the
    /// panel.
    /// </summary>
    public void startLearning()
    {
        instantiateObjects();
        instantiateTips();
        showTip(0);
    }

    /// <summary>
    /// Tips are shown in the order they are added. A tip with true is clickable, meaning the player
    /// must press the highlighted target to continue. The others advance with the Next button.
    /// </summary>
    public void instantiateTips()
    {
        addNextTip("Добро пожаловать в мир свободы и воображения! Я рад приветствовать Вас в этом увлекательном приключении Questomaniac!", "ButtonNextTip");
        addNextTip("Попробуйте переключить текущий портал с помощью стрелки.", "ImageRight", true);
        addNextTip("Отлично! Остановимся пока на этом. Давайте посмотрим, какие истории он скрывает. Для этого нажмите на картинку. ", "BackgroundImage", true);
        addNextTip("Это все истории для выбранного портала. Вы можете попытаться пройти любую из открытых. Если Вам это удастся - откроется следующая.", "ButtonNextTip");
        addNextTip("Для того чтобы активировать портал, Вам нужны чернила.", "IncText");
        addNextTip("За каждую пройденную историю Вы получаете очки. Чем меньше неудач Вы потерпели, тем больше очков получите.", "ScoreText");
        addNextTip("Чуть не забыл! Вы можете переносить некоторые предметы из предыдущей истории, в следующую по списку. Чтобы узнать, какие предметы перенесутся, используйте кнопку в виде рюкзака.", "ShowItems");
        addNextTip("А здесь можно посмотреть список лучших из лучших. Людей, кто без труда раскрывает даже самые запутанные истории! Сможете ли Вы стать одним из них?", "RecordsImage");
        addNextTip("СОВЕТ: Чтобы получить подсказку о чем-то - просто кликните на это! Кликайте везде!", "ButtonNextTip");
        addNextTip("Давайте теперь вернемся назад, к экрану выбора истории", "BackButton", true);
        addNextTip("Ну, вот и все. Как просто, правда? Желаем приятной игры! Команда Questomaniac."
    , "ButtonNextTip");
        addNextTip("Ах да! Загляните в магазин, там Вас ждет небольшой подарок!\n" +
            "Примечание: Вы можете повторно запустить обучение на панели настроек.", "MoneyImage");
    }

    /// <summary>
    /// Searches the scene only while no instance is cached.
    /// </summary>
    public static PlayerLearning instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = FindObjectOfType<PlayerLearning>();
            }
            return _instance;
        }
    }

    /// <summary>
    /// The overloads differ only in which TipObject constructor they call. Variants with separate
    /// names use one object to receive the click and another to be highlighted.
    /// </summary>
    public void addNextTip(string text, string clickObject, string highlightedObject)
    {
        TipObject tip = new TipObject(text, clickObject, highlightedObject);
        tips.Add(tip);
    }

    public void addNextTip(string text, string clickObject, string highlightedObject, bool isClickable)
    {
        TipObject tip = new TipObject(text, clickObject, highlightedObject, isClickable);
        tips.Add(tip);
    }

    public void addNextTip(string text, string clickObject, string highlightedObject, float timeAwaiting)
    {
        TipObject tip = new TipObject(text, clickObject, highlightedObject, timeAwaiting);
        tips.Add(tip);
    }

    public void addNextTip(string text, string clickObject, string highlightedObject, float timeAwaiting, bool isClickable)
    {
        TipObject tip = new TipObject(text, clickObject, highlightedObject, timeAwaiting, isClickable);
        tips.Add(tip);
    }

    /// <summary>
    /// The single-name overloads use the same object both as the click target and as the
    /// highlighted object.
    /// </summary>
    public void addNextTip(string text, string objectName)
    {
        TipObject tip = new TipObject(text, objectName, objectName);
        tips.Add(tip);
    }

    public void addNextTip(string text, string objectName, bool isClickable)
    {
        TipObject tip = new TipObject(text, objectName, objectName, isClickable);
        tips.Add(tip);
    }

    public void addNextTip(string text, string objectName, float timeAwaiting)
    {
        TipObject tip = new TipObject(text, objectName, objectName, timeAwaiting);
        tips.Add(tip);
    }

    public void addNextTip(string text, string objectName, float timeAwaiting, bool isClickable)
    {
        TipObject tip = new TipObject(text, objectName, objectName, timeAwaiting, isClickable);
        tips.Add(tip);
    }

    /// <summary>
    /// SetParent keeps the world transform, so the scale is reset to one and the panel is stretched
    /// to fill the canvas with zero offsets.
    /// </summary>
    public void instantiateObjects()
    {
        learnPanel = (GameObject)Instantiate(UnityEngine.Resources.Load("Prefabs/TipsPanel"), Vector3.zero, Quaternion.identity);
        learnPanel.transform.SetParent(GameObject.Find("CanvasMain").transform);

        RectTransform rectTransform = learnPanel.GetComponent<RectTransform>();
        rectTransform.localScale = Vector3.one;
        rectTransform.anchoredPosition3D = Vector3.zero;
        rectTransform.anchorMin = Vector2.zero;
        rectTransform.anchorMax = Vector2.one;
        rectTransform.offsetMin = Vector2.zero;
        rectTransform.offsetMax = Vector2.zero;
        textObject = learnPanel.transform.Find("Text").gameObject;
        float height = textObject.GetComponent<RectTransform>().rect.height;
        // Caps best-fit text at 10% of the text box height, e.g. a 300-unit-tall box gives a
        // maximum font size of 30.
        textObject.GetComponent<Text>().resizeTextMaxSize = Mathf.FloorToInt(height * 0.1f);

        // ButtonTip acts as the highlight frame and, for clickable tips, as the button the player
        // presses.
        highlightObject = learnPanel.transform.Find("ButtonTip").gameObject;
        buttonNextObject = learnPanel.transform.Find("ButtonNextTip").gameObject;
    }

    private void dispose()
    {
        Destroy(learnPanel);
    }

    /// <summary>
    /// Waits, then shows the same tip again. Its delay has already been set to 0, so the second
    /// pass displays it.
    /// </summary>
    private IEnumerator sleep(float time, int idx)
    {
        yield return new WaitForSeconds(time);
        showTip(idx);
    }

    private void showTip(int idx)
    {
        // Running past the last tip ends the tutorial: the panel is destroyed and the list is
        // emptied.
        if (idx >= tips.Count)
        {
            dispose();
            tips.Clear();
            return;
        }

        TipObject tip = tips[idx];
        try
        {
            // Zeroing the delay before the coroutine starts keeps the later call with the same
            // index from waiting again.
            if (tip.getTipAwaiting() != 0)
            {
                float time = tip.getTipAwaiting();
                tip.setTipAwaiting(0);
                StartCoroutine(sleep(time, idx));

                return;
            }

            if (!tip.isClickable())
            {
                buttonNextObject.SetActive(true);
            }

            // Sizes the highlight frame to the target's rect and moves it to the target's world
            // position.
            RectTransform targetRect = tip.getHighlightingObject().GetComponent<RectTransform>();
            RectTransform highlightRect = highlightObject.GetComponent<RectTransform>();
            highlightRect.sizeDelta = new Vector2(targetRect.rect.width, targetRect.rect.height);
            highlightObject.transform.position = targetRect.position;

            Text text = textObject.GetComponent<Text>();
            // Uses the first Font object that Resources.FindObjectsOfTypeAll returns.
            text.font = UnityEngine.Resources.FindObjectsOfTypeAll<Font>()[0];
            text.text = tip.getText();

            Button buttonClick;

            if (tip.isClickable())
            {
                buttonClick = highlightObject.GetComponent<Button>();
                buttonNextObject.SetActive(false);
            }
            else
            {
                buttonClick = buttonNextObject.GetComponent<Button>();
                buttonNextObject.SetActive(true);

                // On the last non-clickable tip, the Next button shows a closing label and
                // FIRST_START is saved as false.
                if (idx == tips.Count - 1)
                {
                    Text buttonNextText = buttonNextObject.transform.Find("Text").gameObject.GetComponent<Text>();
                    buttonNextText.text = "Начать свою историю!";
                    SaveLoader.savePlayerPref(PrefsEnum.FIRST_START, false);
                }
            }

            // Listener order: the tip's own action runs first, then all listeners are cleared so
            // the next tip starts with none, then the next tip is shown. idx += 1 increments the
            // captured index, e.g. tip 3 leads to showTip(4).
            buttonClick.onClick.AddListener(() => tip.click());
            buttonClick.onClick.AddListener(removeAllListeners);
            buttonClick.onClick.AddListener(() => showTip(idx += 1));
        }
        catch (Exception e)
        {
            // Any failure, such as a missing target object, is logged and the tutorial skips to
            // the next tip.
            Debug.Log("Problem in showing tip " + idx + ". " + e.Message);
            showTip(idx += 1);
        }
    }

    /// <summary>
    /// Each button is cleared in its own try block, so a failure on one does not leave stale
    /// listeners on the other. Exceptions are ignored.
    /// </summary>
    private void removeAllListeners()
    {
        try
        {
            Button highlightButton = highlightObject.GetComponent<Button>();
            highlightButton.onClick.RemoveAllListeners();
        }
        catch (Exception e) { }

        try
        {
            Button buttonNext = buttonNextObject.GetComponent<Button>();
            buttonNext.onClick.RemoveAllListeners();
        }
        catch (Exception e) { }
    }
}
