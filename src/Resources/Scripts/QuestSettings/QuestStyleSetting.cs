/*
 * Switches the quest screen between three colour schemes and keeps the choice in player prefs.
 * Start looks up the MQR component and eight scene objects by name and reads the saved style
 * index. It steps that index back by one and calls changeStyleClicked, whose forward step lands on
 * the saved index again, so one path both restores and cycles the style. Each setup method
 * recolours the same objects and saves its own index, and then changeStyleClicked asks MQR to
 * refresh its panel graphics. The index is static, so every instance of this component shares it.
 */
using Assets.Resources.Scripts.MiniQuest;
using Assets.Resources.Scripts.SaveLoad;
using Assets.Resources.Scripts.Utils;
using Resources.Scripts.Server.Analytics;
using System;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Resources.Scripts.QuestSettings
{
    public class QuestStyleSetting : MonoBehaviour
    {
        private GameObject textPanel;
        private GameObject descriptionText;
        private GameObject panelItems;
        private GameObject buttonsParent;
        private GameObject scrollBar;
        private GameObject buttonImage;
        private GameObject leftArrow;
        private GameObject rightArrow;

        /// <summary>
        /// Used only to call updatePanelGraphics after each style change; if it is null, that call
        /// throws and the catch in changeStyleClicked logs it.
        /// </summary>
        private MQR mqr;

        /// <summary>
        /// Index of the applied style: 0 textured, 1 night, 2 plain day, matching the cases in
        /// changeStyleClicked and the value each setup method saves.
        /// </summary>
        private static int currentStyle = 0;

        private void Start()
        {
            // Any exception here is logged and ends Start early, so the saved style is not applied
            // and the objects that were not yet found stay null.
            try
            {
                mqr = FindObjectOfType<MQR>();
                ErrorUtil.isNotNull(mqr, "MQR object not found");

                textPanel = GameObject.Find("TextWindow");
                ErrorUtil.isNotNull(textPanel, "Text window not found");

                descriptionText = GameObject.Find("Description Text");
                ErrorUtil.isNotNull(descriptionText, "Description Text not found");

                panelItems = GameObject.Find("PanelItems");
                ErrorUtil.isNotNull(panelItems, "PanelItems not found");

                buttonsParent = GameObject.Find("ButtonsParent");
                ErrorUtil.isNotNull(buttonsParent, "ButtonsParent not found");

                scrollBar = GameObject.Find("ScrollbarButtons");
                ErrorUtil.isNotNull(scrollBar, "ScrollbarButtons not found");

                buttonImage = GameObject.Find("ChangeStyleBut");
                ErrorUtil.isNotNull(buttonImage, "ChangeStyleBut not found");

                leftArrow = GameObject.Find("PrevPage");
                ErrorUtil.isNotNull(leftArrow, "PrevPage not found");

                rightArrow = GameObject.Find("NextPage");
                ErrorUtil.isNotNull(rightArrow, "NextPage not found");

                // Decrementing here cancels the increment in changeStyleClicked. Saved 1 gives 0,
                // then 1 again, which is the night style; saved 0 gives -1, wrapped to 2, which
                // the increment turns into 3 and wraps to 0. A saved value above 2, say 5, becomes
                // 4, then 5, and wraps to 0, the textured style.
                currentStyle = SaveLoader.getPlayerPrefInt(PrefsEnum.QUEST_STYLE.ToString());
                currentStyle--;
                if (currentStyle < 0)
                {
                    currentStyle = 2;
                }
                changeStyleClicked();
            }
            catch (Exception e)
            {
                SimpleLogger.Error("Error during initialize quest style objects.", e);
            }
        }

        //стиль с текстурным фоном

        //Image TextWindow background main_text_bkgr
        //text color 0
        //нижняя затеняющая часть E9CEA5FF
        //слайдер C18C57FF
        //background extra slidert E4BB82FF
        //handle 8B4F2FFF
        //картинка выбора стиля - night_style_img
        //стрелки ближние к тексту BF8339FF
        //стрелки BF8339FF

        //стиль ночной

        //TextWindow 000000FF
        //Description white
        //нижняя затеняющая 1A1A1AFF
        //слайдер 313131FF
        //background extra slider B4B4B4FF
        //handle 3C3938FF
        //picture - sun_style_img
        //стрелки ближние к тексту 7A7A7AFF
        //стрелки 7A7A7AFF

        //простой дневной стиль

        //TextWindow FEFFF0FF
        //Description 0
        //1 BFB7BBFF
        //2 BCBFB7FF
        //bkgr slider B4B4B4FF
        //slider 707070FF
        //picture normal_style_img;
        //1E1E1EA0
        //1E1E1EA0

        public void changeStyleClicked()
        {
            // If a setup step throws, currentStyle has already moved on while the screen and the
            // saved pref may still show the old style, and updatePanelGraphics is skipped.
            try
            {
                currentStyle++;
                if(currentStyle > 2)
                {
                    currentStyle = 0;
                }
                switch (currentStyle)
                {
                    case 0:
                        setupSpritedConfig();
                        break;
                    case 1:
                        setupNightSimpleConfig();
                        break;
                    case 2:
                        setupDaySimpleConfig();
                        break;
                }

                mqr.updatePanelGraphics();
            }
            catch (Exception e)
            {
                SimpleLogger.Error("can't change quest style. ", e);
            }
        }

        /// <summary>
        /// Textured scheme, index 0: the text window gets a sprite loaded from a Resources path and
        /// a white tint, so the sprite keeps its own colours, since an Image multiplies its sprite
        /// by its color.
        /// </summary>
        private void setupSpritedConfig()
        {
            var textPanelComponent = textPanel.GetComponent<Image>();
            textPanelComponent.color = Color.white;
            textPanelComponent.sprite = UnityEngine.Resources.Load<Sprite>("Images/Interface/QuestScreen/main_text_bkgr");

            var mainTextComponent = descriptionText.GetComponent<TextMeshProUGUI>();
            mainTextComponent.color = Color.black;

            panelItems.GetComponent<Image>().color = HelpingUtil.hexToColor("E9CEA5FF");
            buttonsParent.GetComponent<Image>().color = HelpingUtil.hexToColor("C18C57FF");
            scrollBar.GetComponent<Image>().color = HelpingUtil.hexToColor("E4BB82FF");
            // The handle is reached by a path below the scrollbar; if that child is missing, Find
            // returns null and GetComponent throws, and the catch in changeStyleClicked logs it
            // before the pref is saved.
            scrollBar.transform.Find("Sliding Area/Handle").GetComponent<Image>().color = HelpingUtil.hexToColor("8B4F2FFF");
            buttonImage.GetComponent<Image>().sprite = UnityEngine.Resources.Load<Sprite>("Images/Interface/QuestScreen/night_style_img");
            leftArrow.GetComponent<Image>().color = HelpingUtil.hexToColor("BF8339FF");
            rightArrow.GetComponent<Image>().color = HelpingUtil.hexToColor("BF8339FF");

            // Saved last, so a failure earlier in the method leaves the previous pref in place;
            // Start reads this value on the next load.
            SaveLoader.savePlayerPref(PrefsEnum.QUEST_STYLE.ToString(), 0);
        }

        /// <summary>
        /// Night scheme, index 1: same objects as the textured scheme, but the text window becomes
        /// a solid black panel with white text.
        /// </summary>
        private void setupNightSimpleConfig()
        {
            var textPanelComponent = textPanel.GetComponent<Image>();
            textPanelComponent.color = Color.black;
            // Clearing the sprite is needed because the textured style may have set one; otherwise
            // the black tint would darken that texture instead of giving a plain panel.
            textPanelComponent.sprite = null;

            var mainTextComponent = descriptionText.GetComponent<TextMeshProUGUI>();
            mainTextComponent.color = Color.white;

            panelItems.GetComponent<Image>().color = HelpingUtil.hexToColor("1A1A1AFF");
            buttonsParent.GetComponent<Image>().color = HelpingUtil.hexToColor("313131FF");
            scrollBar.GetComponent<Image>().color = HelpingUtil.hexToColor("B4B4B4FF");
            scrollBar.transform.Find("Sliding Area/Handle").GetComponent<Image>().color = HelpingUtil.hexToColor("3C3938FF");
            buttonImage.GetComponent<Image>().sprite = UnityEngine.Resources.Load<Sprite>("Images/Interface/QuestScreen/sun_style_img");
            leftArrow.GetComponent<Image>().color = HelpingUtil.hexToColor("7A7A7AFF");
            rightArrow.GetComponent<Image>().color = HelpingUtil.hexToColor("7A7A7AFF");

            SaveLoader.savePlayerPref(PrefsEnum.QUEST_STYLE.ToString(), 1);
        }

        /// <summary>
        /// Plain day scheme, index 2: a solid light text window with black text, grey panels and
        /// darker arrows, also with the sprite cleared.
        /// </summary>
        private void setupDaySimpleConfig()
        {
            var textPanelComponent = textPanel.GetComponent<Image>();
            textPanelComponent.color = HelpingUtil.hexToColor("FEFFF0FF");
            textPanelComponent.sprite = null;

            var mainTextComponent = descriptionText.GetComponent<TextMeshProUGUI>();
            mainTextComponent.color = Color.black;

            panelItems.GetComponent<Image>().color = HelpingUtil.hexToColor("BFB7BBFF");
            buttonsParent.GetComponent<Image>().color = HelpingUtil.hexToColor("BCBFB7FF");
            scrollBar.GetComponent<Image>().color = HelpingUtil.hexToColor("B4B4B4FF");
            scrollBar.transform.Find("Sliding Area/Handle").GetComponent<Image>().color = HelpingUtil.hexToColor("707070FF");
            buttonImage.GetComponent<Image>().sprite = UnityEngine.Resources.Load<Sprite>("Images/Interface/QuestScreen/normal_style_img");
            leftArrow.GetComponent<Image>().color = HelpingUtil.hexToColor("1E1E1EA0");
            rightArrow.GetComponent<Image>().color = HelpingUtil.hexToColor("1E1E1EA0");

            SaveLoader.savePlayerPref(PrefsEnum.QUEST_STYLE.ToString(), 2);
        }
    }
}
