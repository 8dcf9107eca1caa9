/*
 * Runs a step-by-step tutorial over the shop screen. startLearning first creates the tip panel and
 * finds its text, highlight and Next button. It then fills the tips list, awards the player,
 * refreshes the money label and shows tip 0. Each shown tip attaches listeners to either the Next
 * button or the highlight button; a click runs the tip's own action, buys inks for the buy tip,
 * clears all listeners and shows the following tip. When the index passes the end of the list, the
 * panel is destroyed and the list emptied.
 */
using System;
using System.Collections.Generic;
using Assets.Resources.Scripts.Controls;
using Assets.Resources.Scripts.GameObjects.Shop;
using UnityEngine;
using UnityEngine.UI;


public class PlayerShopLearning : MonoBehaviour {
    private GameObject learnPanel;
    private GameObject textObject;
    private GameObject highlightObject;
    private GameObject buttonNextObject;
    
    protected PlayerShopLearning() { }
    private static PlayerShopLearning _instance;
    
    private const string BUY_ITEM_TIP_TEXT = "Нажмите \"Далее\" и мы купим +6 чернил! Они добавятся к тем, что у вас уже есть.";

    /// <summary>
    /// instantiateObjects must run before showTip, which uses the panel's text, highlight and
    /// button objects. instantiateTips must also run first, since showTip(0) on an empty list would
    /// destroy the panel at once.
    /// </summary>
    public void startLearning() { 
        instantiateObjects();
        instantiateTips();
        AwardControl.awardPlayer("Shop", "За первый вход в магазин!", 200);
        GameObject.Find("ShopMoneyText").GetComponent<Text>().text = "x " + GameControl.getMoney();
        showTip(0);
    }
   
    /// <summary>
    /// Ordered tips; the index passed to showTip is a position in this list, and showTip empties
    /// the list at the end.
    /// </summary>
    IList<TipObject> tips = new List<TipObject>();

    public void instantiateTips() {
        addNextTip("Приветствую Вас в нашем скромном магазине!", "ButtonNextTip");
        addNextTip("Здесь можно улучшать Вашего персонажа и покупать различные бонусы.", "ButtonNextTip");
        addNextTip("Для покупок Вам нужна Эссенция - основа самой материи!", "ShopMoneyImage");
        // Looked up while the tips are built, so InkControl and its Tab child must exist then;
        // otherwise Find returns null and the chained access throws.
        GameObject tabButton = GameObject.Find("InkControl").transform.Find("Tab").gameObject;
        addNextTip("Давайте попробуйем преобразовать её в чернила! Для этого зайдем на вкладку \"Чернила\"", "ButtonNextTip", tabButton, false);
        // showTip matches tips by this exact text to attach buyInks, so no other tip may use the
        // same text.
        addNextTip(BUY_ITEM_TIP_TEXT, "ButtonNextTip");

        //buying ink
        addNextTip("Поздравляю с первым приобретением! Вы можете посмотреть количество чернил в главном меню.", "ButtonNextTip");
        addNextTip("Чтобы посмотреть подробности покупки, просто кликните на предмет!", "ButtonNextTip");
        addNextTip("Рекомендую Вам изучить магазин - это пригодится в игре!", "ButtonNextTip");
        addNextTip("На этом обучение заканчивается, желаем приятной игры!", "ButtonNextTip");
    }

    /// <summary>
    /// Deducts the six-ink price, refreshes the shop label, then adds the inks; it runs from a
    /// click listener on the buy tip.
    /// </summary>
    private void buyInks() {
        GameControl.addMoney(-ShopControl.COST_6_INKS);
        ShopControl.updateMoneyText();
        MessageControl.showMessage("Поздравляем с покупкой!");
        GameControl.addInk(6, true);
    }


    /// <summary>
    /// Found lazily with FindObjectOfType on first access and cached; the result is null if no such
    /// component is in the scene.
    /// </summary>
    public static PlayerShopLearning instance {
        get {
            if (_instance == null) {
                _instance = FindObjectOfType<PlayerShopLearning>();
            }
            return _instance;
        }
    }

    

    //методы для создания новой подсказки. Чтобы было легко открыть и закрыть нужное окошко
    public void addNextTip(string text, string clickObject, string highlightedObject) {
        TipObject tipObj = new TipObject(text, clickObject, highlightedObject);
        tips.Add(tipObj);
    }

    public void addNextTip(string text, string clickObject, string highlightedObject, bool isClickable) {
        TipObject tipObj = new TipObject(text, clickObject, highlightedObject, isClickable);
        tips.Add(tipObj);
    }

    public void addNextTip(string text, string highlightedObject, GameObject targetGameObject, bool isClickable) {
        TipObject tipObj = new TipObject(text, highlightedObject, targetGameObject, isClickable);
        tips.Add(tipObj);
    }

    public void addNextTip(string text, string clickObject, string highlightedObject, float timeAwaiting) {
        TipObject tipObj = new TipObject(text, clickObject, highlightedObject, timeAwaiting);
        tips.Add(tipObj);
    }

    public void addNextTip(string text, string clickObject, string highlightedObject, float timeAwaiting, bool isClickable) {
        TipObject tipObj = new TipObject(text, clickObject, highlightedObject, timeAwaiting, isClickable);
        tips.Add(tipObj);
    }

    /// <summary>
    /// The single name serves as both the click object and the highlighted object of the tip.
    /// </summary>
    public void addNextTip(string text, string objectName) {
        TipObject tipObj = new TipObject(text, objectName, objectName);
        tips.Add(tipObj);
    }

    public void addNextTip(string text, GameObject targetGameObject, float timeAwaiting) {
        TipObject tipObj = new TipObject(text, targetGameObject, timeAwaiting);
        tips.Add(tipObj);
    }

    public void addNextTip(string text, GameObject targetGameObject) {
        TipObject tipObj = new TipObject(text, targetGameObject);
        tips.Add(tipObj);
    }

    public void addNextTip(string text, GameObject targetGameObject, bool isClickable) {
        TipObject tipObj = new TipObject(text, targetGameObject, isClickable);
        tips.Add(tipObj);
    }

    public void addNextTip(string text, string objectName, bool isClickable) {
        TipObject tipObj = new TipObject(text, objectName, objectName, isClickable);
        tips.Add(tipObj);
    }

    public void addNextTip(string text, string objectName, float timeAwaiting) {
        TipObject tipObj = new TipObject(text, objectName, objectName, timeAwaiting);
        tips.Add(tipObj);
    }

    public void addNextTip(string text, string objectName, float timeAwaiting, bool isClickable) {
        TipObject tipObj = new TipObject(text, objectName, objectName, timeAwaiting, isClickable);
        tips.Add(tipObj);
    }

    //загрузка подсказочных элементов. Их только 3 сейчас - Панелька, Подсветка и Кнопка "Далее"
    public void instantiateObjects() {
        //Сама Панелька
        learnPanel = (GameObject)Instantiate(UnityEngine.Resources.Load("Prefabs/TipsPanel"), Vector3.zero, Quaternion.identity);
        // Parented to the Shop object, then stretched to fill it: anchors from (0,0) to (1,1) with
        // zero offsets make it match the parent's size.
        learnPanel.transform.SetParent(GameObject.Find("Shop").transform);
        RectTransform rt = learnPanel.GetComponent<RectTransform>();
        rt.localScale = Vector3.one;
        rt.anchoredPosition3D = Vector3.zero;
        rt.anchorMin = Vector2.zero;
        rt.anchorMax = Vector2.one;
        rt.offsetMin = Vector2.zero;
        rt.offsetMax = Vector2.zero;


        //Текст
        textObject = learnPanel.transform.Find("Text").gameObject;
        float height = textObject.GetComponent<RectTransform>().rect.height;
        // Caps the text's auto-size at a tenth of its box height; e.g. a text box 300 units tall
        // gets a maximum size of 30.
        textObject.GetComponent<Text>().resizeTextMaxSize = Mathf.FloorToInt(height * 0.1F);


        //Подсветка
        highlightObject = learnPanel.transform.Find("ButtonTip").gameObject;
        

        //Кнопка "Далее"
        buttonNextObject = learnPanel.transform.Find("ButtonNextTip").gameObject;
        
    }

    //не обязательно
    private void dispose() {
        Destroy(learnPanel);
    }

    //не получится использовать, если вдруг будет запускаться в начале сцены
    private System.Collections.IEnumerator sleep(float time, int idx) {
        // Runs as a coroutine on this component; after the delay it re-enters showTip with the
        // same index.
        yield return new WaitForSeconds(time);
        showTip(idx);
    }

    //вызывает следующую подсказку, если она существует, а иначе - прячет всё нафиг
    private void showTip(int idx) {
        // Past the last tip, the tutorial ends: the panel is destroyed and the list cleared, so a
        // later startLearning starts from a fresh list.
        if (idx >= tips.Count) {
            dispose();
            tips.Clear();
            return;
        }

        var tip = tips[idx];
        try {
            //если надо, то обрабатывает ожидание
            if (tip.getTipAwaiting() != 0) {
                float time_to_sleep = tip.getTipAwaiting();
                // Zeroing the wait before starting the coroutine lets the delayed showTip call for
                // the same index skip this branch and display the tip.
                tip.setTipAwaiting(0);
                StartCoroutine(sleep(time_to_sleep, idx));
                return;
            }


            //ставит подсветку на нужное место
            RectTransform target = tip.getHighlightingObject().GetComponent<RectTransform>();
            RectTransform highlight = highlightObject.GetComponent<RectTransform>();
            highlight.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, target.rect.height);
            highlight.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, target.rect.width);
            highlightObject.transform.position = target.transform.position;

            //записывает Текст
            Text text = textObject.GetComponent<Text>();
            // Takes whichever font comes first among all loaded Font objects.
            text.font = UnityEngine.Resources.FindObjectsOfTypeAll<Font>()[0];
            text.text = tip.getText();
            Button activeButton;
            // Non-clickable tips advance through the Next button. Clickable ones hide it and
            // advance through a click on the highlight itself.
            if (!tip.isClickable()) {
                activeButton = buttonNextObject.GetComponent<Button>();
                buttonNextObject.SetActive(true);
                // On the last tip, the Next button's label changes to finishing the tutorial.
                if (idx == tips.Count - 1) {
                    Text buttonText = buttonNextObject.transform.Find("Text").gameObject.GetComponent<Text>();
                    buttonText.text = "Закончить обучение!";
                }
            }
            else {
                activeButton = highlightObject.GetComponent<Button>();
                buttonNextObject.SetActive(false);
            }

            activeButton.onClick.AddListener(() => tip.click());
            if (tip.getText() == BUY_ITEM_TIP_TEXT)
                activeButton.onClick.AddListener(() => buyInks());
            // Listeners are added in this order. Clearing them before the next tip is shown keeps
            // this tip's actions from firing again on a later click.
            activeButton.onClick.AddListener(() => removeAllListeners());
            int idxForLyambda = idx;
            // The copy is captured and incremented inside the lambda, so a click on tip 3 calls
            // showTip(4).
            activeButton.onClick.AddListener(() => showTip(++idxForLyambda));
        } catch (Exception e) { //если вдруг не все нужные объекты поставили, то мы всё равно продолжаем работу
            Debug.Log("Problem in showing tip " + idx + ". " + e.Message);
            showTip(++idx);
        }
    }

    //Удалить листенеры со всех кнопочек. В итоге кнопочки становятся бесполезными
    private void removeAllListeners() {
        // Each button is cleared in its own try, so a missing button or component does not stop
        // the other one from being cleared.
        try {
            Button target = highlightObject.GetComponent<Button>();
            target.onClick.RemoveAllListeners();
        } catch (Exception) { }
        try {
            Button target = buttonNextObject.GetComponent<Button>();
            target.onClick.RemoveAllListeners();
        } catch (Exception) { }
    }


}
