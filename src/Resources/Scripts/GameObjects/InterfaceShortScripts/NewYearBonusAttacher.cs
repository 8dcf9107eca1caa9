/*
 * Grants a one-time bonus. At start, the button removes itself if the bonus pref is already set.
 * Otherwise its click shows a greeting whose confirm callback awards the player, saves the pref
 * and destroys the button.
 */
using Assets.Resources.Scripts.Controls;
using Assets.Resources.Scripts.SaveLoad;
using UnityEngine;
using UnityEngine.UI;

namespace Resources.Scripts.GameObjects.InterfaceShortScripts
{
    [RequireComponent(typeof(Button))]
    public class NewYearBonusAttacher : MonoBehaviour
    {
        void Start()
        {
            bool isNewYearBonusGained = SaveLoader.getPlayerPrefBool(PrefsEnum.GOT_NEWYEAR_BONUS);
            if (isNewYearBonusGained)
            {
                Destroy(transform.gameObject);
            }
            else
            {
                GetComponent<Button>().onClick.AddListener(showOurCongratilations);
            }
        }

        private void showOurCongratilations()
        {
            MessageControl.showMessageBox("Дорогие друзья", "Мы поздравляем Вас с новым - 2018 годом! \nЖелаем от всей души, чтобы искрящееся настроение сопутствовало Вам круглый год, чтобы прекрасные люди и добрые друзья всегда были рядом, а Ваши глаза излучали энергию, радость и страсть, как у нашего квестоманьяка :) Ну и, пожалуйста, не забывайте читать!\nС наилучшими пожеланиями, Команда Квестоманьяк.", delegate {
                // The pref is saved right after the award, so the next Start finds it and destroys
                // the button before it can be clicked again.
                AwardControl.awardPlayer("CanvasMain", "С новым годом! :)", 80);
                SaveLoader.savePlayerPref(PrefsEnum.GOT_NEWYEAR_BONUS, true);
                Destroy(transform.gameObject);
            });
        }
    }
}
