/*
 * Builds and drives two overlays on a scene's main canvas: a short toast message that holds and
 * then fades out, and a modal dialog box with yes/no buttons. instantiateForNewScene maps a scene
 * to a camera name and a canvas name. It destroys the previous overlays, finds the camera,
 * instantiates both prefabs from Resources, caches their child components in static fields, and
 * leaves the dialog hidden. Every show and hide method works on that shared static state, so
 * instantiateForNewScene has to run in each scene before them. Update, running on a component
 * instance, advances the toast's hold and fade timing.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using Assets.Resources.Scripts.Utils;
using Resources.Scripts.Server.Analytics;

namespace Assets.Resources.Scripts.Controls
{
    public class MessageControl : MonoBehaviour
    {
        /// <summary>
        /// Builds the overlays for the scenario scene when this component starts. Because the
        /// fields are static, overlays left over from an earlier scene are destroyed first rather
        /// than leaked.
        /// </summary>
        private void Start()
        {
            isShow = false;
            instantiateForNewScene(TScenes.ScenarioScene);
        }

        /// <summary>
        /// Public entry point for other scenes to rebuild the overlays against their own camera and
        /// canvas. Any scene value not listed in the switch throws instead of building anything.
        /// </summary>
        public static void instantiateForNewScene(TScenes scene)
        {
            String cameraName;
            String mainCanvasName;

            switch (scene)
            {
                case TScenes.QuestScene:
                    cameraName = "Quest Camera";
                    mainCanvasName = "CanvasMiniQuest";
                    break;
                case TScenes.ScenarioScene:
                    cameraName = "Main Camera";
                    mainCanvasName = "CanvasMain";
                    break;
                case TScenes.ShopScene:
                    cameraName = "ShopCamera";
                    mainCanvasName = "Shop";
                    break;
                case TScenes.RatingScene:
                    cameraName = "ScoreCamera";
                    mainCanvasName = "CanvasRating";
                    break;
                case TScenes.StartQuestScene:
                    cameraName = "StartQuestCamera";
                    mainCanvasName = "StartQuestCanvas";
                    break;
                default:
                    throw new Exception("Undefined scene name: " + scene);
            }

            instantiateForNewScene(cameraName, mainCanvasName);
        }

        /// <summary>
        /// The order matters. Disposal comes first so the static references stop pointing at the
        /// old scene's objects. The camera is found before the message prefab because that prefab's
        /// Canvas takes renderCamera as its world camera. hide runs last so the dialog starts
        /// closed with its text scrolled to the top.
        /// </summary>
        private static void instantiateForNewScene(string cameraName, string mainCanvasName)
        {
            disposeAll();
            instantiateCamera(cameraName);
            instantiateMessageComponents(mainCanvasName);
            instantiateMessageBoxComponents(mainCanvasName);
            hide();
        }

        /// <summary>
        /// Deactivating the toast first hides it at once, because Unity's Destroy only takes effect
        /// later in the frame.
        /// </summary>
        private static void disposeAll()
        {
            isShow = false;
            if (instanceMessage != null)
            {
                instanceMessage.SetActive(false);
            }

            Destroy(instanceMessage);
            Destroy(instanceMessageBox);
        }

        private static void instantiateCamera(string name)
        {
            // Looks up the camera by GameObject name in the active scene. Its cullingMask is later
            // toggled to show and hide the message layer.
            renderCamera = GameObject.Find(name).GetComponent<Camera>();
            if (renderCamera == null)
            {
                throw new Exception("Not found camera with name: " + name);
            }
        }

        private static void instantiateMessageComponents(String canvasName)
        {
            // SetParent keeps the world transform, which is why the local scale and position are
            // reset right after.
            instanceMessage = (GameObject)Instantiate(UnityEngine.Resources.Load("Prefabs/CanvasMessage"), Vector3.zero, Quaternion.identity);
            instanceMessage.transform.SetParent(GameObject.Find(canvasName).transform);

            RectTransform rectTransform = instanceMessage.GetComponent<RectTransform>();
            rectTransform.anchoredPosition3D = Vector3.zero;
            // Anchors span the whole parent. The chained assignments also set offsetMin to (0,0)
            // and offsetMax to (1,1), so the rect reaches one unit past the parent's top-right
            // corner.
            rectTransform.anchorMin = rectTransform.offsetMin = Vector2.zero;
            rectTransform.anchorMax = rectTransform.offsetMax = Vector2.one;
            rectTransform.localScale = Vector3.one;

            instanceMessage.GetComponent<Canvas>().worldCamera = renderCamera;

            // GameObject.Find searches the whole scene and only returns active objects. These
            // lookups must run while the new toast is still active, which is why it is deactivated
            // only at the end of this method.
            messageImage = GameObject.Find("MessagePanel").GetComponent<Image>();
            GameObject messageTextGO = GameObject.Find("MessageText");
            messageText = messageTextGO.GetComponent<Text>();
            float height = messageTextGO.GetComponent<RectTransform>().rect.height;
            // Caps best-fit text at 35% of the text box height, e.g. a 100-unit-tall box gives a
            // maximum font size of 35.
            messageText.GetComponent<Text>().resizeTextMaxSize = Mathf.FloorToInt(height * 0.35f);

            instanceMessage.SetActive(false);
        }

        private static void instantiateMessageBoxComponents(String canvasName)
        {
            instanceMessageBox = (GameObject)Instantiate(UnityEngine.Resources.Load("Prefabs/CanvasDialogBox"), Vector3.zero, Quaternion.identity);
            instanceMessageBox.transform.SetParent(GameObject.Find(canvasName).transform);

            RectTransform rectTransform = instanceMessageBox.GetComponent<RectTransform>();
            rectTransform.anchoredPosition3D = Vector3.zero;
            rectTransform.anchorMin = rectTransform.offsetMin = Vector2.zero;
            rectTransform.anchorMax = rectTransform.offsetMax = Vector2.one;
            rectTransform.localScale = Vector3.one;

            // Children are found by fixed paths inside the dialog prefab. buttonYes and buttonNo
            // hold the buttons' "Text" child objects, and setYesButton and setNoButton read both
            // the label and the Button component from those objects.
            title = instanceMessageBox.transform.Find("Panel/Panel/PanelTitle/Text").gameObject.GetComponent<Text>();
            text = instanceMessageBox.transform.Find("Panel/Panel/PanelText/Text").gameObject.GetComponent<TextMeshProUGUI>();
            textScroll = instanceMessageBox.transform.Find("Panel/Panel/PanelText").gameObject.GetComponent<ScrollRect>();
            buttonYes = instanceMessageBox.transform.Find("Panel/Panel/PanelButtons/ButtonYes/Text").gameObject;
            buttonNo = instanceMessageBox.transform.Find("Panel/Panel/PanelButtons/ButtonNo/Text").gameObject;
            buttonYesImage = instanceMessageBox.transform.Find("Panel/Panel/PanelButtons/ButtonYes/Image").gameObject;
        }

        /// <summary>
        /// While a toast is shown, it first holds at full opacity for stillTime seconds and then
        /// fades over showTime seconds.
        /// </summary>
        void Update()
        {
            if (isShow)
            {
                // Hold phase: the message stays fully visible and only the hold timer counts down.
                if (stillTime > 0f)
                {
                    stillTime -= Time.deltaTime;
                }
                else
                {
                    currentShowTime -= Time.deltaTime;

                    // hide message
                    if (currentShowTime < 0)
                    {
                        // Clamping to zero makes the alpha computed below end at exactly 0.
                        // Clearing the MessageLayer bit stops the camera from rendering that
                        // layer.
                        currentShowTime = 0f;
                        isShow = false;
                        instanceMessage.SetActive(false);
                        renderCamera.cullingMask &= ~(1 << LayerMask.NameToLayer("MessageLayer"));
                    }

                    // change alpha
                    float alpha = currentShowTime / showTime * 0.8f;
                    messageImage.color = changeAlpfa(messageImage.color, alpha);
                    messageText.color = changeAlpfa(messageText.color, alpha);
                }
            }
        }

        /// <summary>
        /// Ends the toast message immediately, whatever its remaining time, and leaves the dialog
        /// box untouched. Errors, such as calling this before the overlays exist, are logged
        /// instead of thrown.
        /// </summary>
        public static void hideMessageBox()
        {
            try
            {
                isShow = false;
                currentShowTime = 0f;
                instanceMessage.SetActive(false);
                renderCamera.cullingMask &= ~(1 << LayerMask.NameToLayer("MessageLayer"));
            }
            catch (Exception e)
            {
                SimpleLogger.Error("Error during hiding message box.", e);
            }
        }

        public static void showMessageBox(string titleText, string bodyText)
        {
            showMessageBox(titleText, bodyText, null);
        }

        /// <summary>
        /// One-button message box. The yes button closes the dialog and then runs yesPressed if one
        /// is given, and the no button is hidden.
        /// </summary>
        public static void showMessageBox(string titleText, string bodyText, UnityEngine.Events.UnityAction yesPressed)
        {
            try
            {
                title.text = titleText;
                text.text = bodyText;
                setYesButton("Ok", delegate
                {
                    hide();
                    if (yesPressed != null) yesPressed();
                }, DialogBoxImageEnum.EMPTY);
                setNoButtonActive(false);
                show();
            }
            catch (Exception ex)
            {
                SimpleLogger.Error(ex.Message);
            }
        }

        /// <summary>
        /// Confirmation dialog with the default yes and cancel labels and no callback for cancel.
        /// </summary>
        public static void showDialog(string titleText, string bodyText, UnityEngine.Events.UnityAction yesPressed, DialogBoxImageEnum image = DialogBoxImageEnum.EMPTY)
        {
            showDialog(titleText, bodyText, "Да", "Отмена", yesPressed, null, image);
        }

        /// <summary>
        /// Both buttons close the dialog before running their callbacks, and noPressed may be null.
        /// image chooses an optional icon shown on the yes button.
        /// </summary>
        public static void showDialog(string titleText, string bodyText, string yesText, string noText, UnityEngine.Events.UnityAction yesPressed, UnityEngine.Events.UnityAction noPressed = null, DialogBoxImageEnum image = DialogBoxImageEnum.EMPTY)
        {
            try
            {
                title.text = titleText;
                text.text = bodyText;
                setYesButton(yesText, yesPressed, image);
                setNoButton(noText, noPressed);
                show();
            }
            catch (Exception e)
            {
                SimpleLogger.Error(e.Message);
            }
        }

        /// <summary>
        /// Returns a copy of the color with only the alpha replaced. Every channel is assigned, so
        /// the local struct is fully set before it is returned.
        /// </summary>
        public static Color changeAlpfa(Color color, float alpha)
        {
            Color returnColor;
            returnColor.a = alpha;
            returnColor.b = color.b;
            returnColor.r = color.r;
            returnColor.g = color.g;
            return returnColor;
        }

        /// <summary>
        /// Shows a toast and restarts its timing even if one is already visible. It turns on the
        /// MessageLayer bit in the camera's culling mask, sets full opacity, and sets the hold and
        /// fade timers.
        /// </summary>
        public static void showMessage(string message)
        {
            try
            {
                instanceMessage.SetActive(true);

                textTipMessage = message;
                renderCamera.cullingMask |= 1 << LayerMask.NameToLayer("MessageLayer");
                messageText.text = textTipMessage;

                messageImage.color = changeAlpfa(messageImage.color, 0.8f);
                messageText.color = changeAlpfa(messageText.color, 1f);
                showTime = duration;
                currentShowTime = duration;
                // The hold time grows with message length: a 50-character message holds for 0.5 +
                // 50 * 0.04 = 2.5 s, then fades for 1.5 s.
                stillTime = stillMinimalDuration + textTipMessage.Length * 0.04f;

                textTipMessage = String.Empty;

                isShow = true;
            }
            catch (Exception e)
            {
                SimpleLogger.Error(e.Message);
            }
        }

        /// <summary>
        /// Clearing the listeners stops callbacks from earlier dialogs from piling up on the reused
        /// button. hide is added before onClick so the dialog is closed when the caller's callback
        /// runs.
        /// </summary>
        private static void setYesButton(string text, UnityEngine.Events.UnityAction onClick, DialogBoxImageEnum image = DialogBoxImageEnum.EMPTY)
        {
            buttonYes.GetComponent<Text>().text = text;
            buttonYes.GetComponent<Button>().onClick.RemoveAllListeners();
            buttonYes.GetComponent<Button>().onClick.AddListener(hide);
            buttonYes.GetComponent<Button>().onClick.AddListener(onClick);
            if (image != DialogBoxImageEnum.EMPTY)
            {
                buttonYesImage.SetActive(true);
                String spritePath = String.Empty;
                switch (image)
                {
                    // An enum value not listed here leaves spritePath empty, and the
                    // Resources.Load result is assigned as the sprite anyway.
                    case DialogBoxImageEnum.INK: spritePath = "Images/Interface/MainScreen/StatsPanel/Inc"; break;
                    case DialogBoxImageEnum.MONEY: spritePath = "Images/Interface/Shop/Money"; break;
                    case DialogBoxImageEnum.TIME: spritePath = "Images/Interface/Shop/clock_progress"; break;
                }
                buttonYesImage.GetComponent<Image>().sprite = UnityEngine.Resources.Load<Sprite>(spritePath);
            }
            else
            {
                buttonYesImage.SetActive(false);
            }
        }

        /// <summary>
        /// Reactivates the no button, because showMessageBox deactivates it.
        /// </summary>
        private static void setNoButton(string text, UnityEngine.Events.UnityAction onClick)
        {
            setNoButtonActive(true);
            buttonNo.GetComponent<Text>().text = text;
            buttonNo.GetComponent<Button>().onClick.RemoveAllListeners();
            buttonNo.GetComponent<Button>().onClick.AddListener(hide);
            if (onClick != null)
            {
                buttonNo.GetComponent<Button>().onClick.AddListener(onClick);
            }
        }

        private static void setNoButtonActive(bool active)
        {
            buttonNo.SetActive(active);
        }

        private static void setTitle(string text)
        {
            title.text = text;
        }

        private static void setText(string text)
        {
        }

        private static void show()
        {
            instanceMessageBox.SetActive(true);
        }

        /// <summary>
        /// Resets the scroll view to the top (1 is the top in normalized scroll position) so the
        /// next dialog's text starts at its beginning.
        /// </summary>
        private static void hide()
        {
            textScroll.verticalNormalizedPosition = 1;
            instanceMessageBox.SetActive(false);
        }

        /// <summary>
        /// All fields are static and shared by every instance and every scene. That is why each
        /// scene rebuild must dispose of the objects and replace them.
        /// </summary>
        private static Camera renderCamera;
        private static GameObject instanceMessageBox;
        private static GameObject buttonYes;
        private static GameObject buttonNo;
        private static GameObject buttonYesImage;
        private static Text title;
        private static TextMeshProUGUI text;
        private static ScrollRect textScroll;

        /* Message */
        private static GameObject instanceMessage;
        private static bool isShow;
        private static Image messageImage;
        private static Text messageText;

        /// <summary>
        /// Timer values are in seconds. duration sets both showTime and currentShowTime when a
        /// toast starts, and stillMinimalDuration is the minimum hold time.
        /// </summary>
        private static float currentShowTime;
        private static float duration = 1.5f;
        private static float stillTime;
        private static float stillMinimalDuration = 0.5f;
        private static float showTime;
        private static string textTipMessage;
    }
}
