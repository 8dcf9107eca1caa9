/*
 * Hooks a back button in the paused quest to a confirmation dialog that, once accepted, clears the
 * quest progress parameters and returns to the main scene.
 */
using Assets.Resources.Scripts.Controls;
using Assets.Resources.Scripts.GameObjects.Enums;
using Assets.Resources.Scripts.Utils;
using Resources.Scripts.Server.Analytics;
using System;
using UnityEngine;
using UnityEngine.UI;

namespace Resources.Scripts.SaveLoad
{
    /// <summary>
    /// RequireComponent makes Unity add a Button if one is missing, so GetComponent in Start finds
    /// one.
    /// </summary>
    [RequireComponent(typeof(Button))]
    public class BackButtonClickedInQuestAttacher : MonoBehaviour
    {
        // Use this for initialization
        void Start()
        {
            try
            {
                var button = GetComponent<Button>();
                button.onClick.AddListener(backButtonClicked);
            }
            catch(Exception e)
            {
                SimpleLogger.Error("Failed attach MIGHT click sound to object " + gameObject.name, e);
            }
            
        }

        private void backButtonClicked()
        {
            // Nothing happens unless the paused scene is the quest scene, because the confirm
            // action leaves it for the main scene.
            if (SceneControl.pausingScene == TScenes.QuestScene)
            {
                MessageControl.showDialog("Вернуться в меню", "Вы уверены что хотите сбросить текущий прогресс и вернуться в главное меню? (внимание - чернила не возвращаются. Если хотите продолжить квест с текущим прогрессом позже, просто сверните игру)", delegate
                {
                    // The four progress parameters are set to not passed, no error, empty history
                    // and empty steps before resumeMainScene is called, so they are in place when
                    // the switch begins; the dialog text warns that spent ink is not returned.
                    SceneControl.setStringParam(SceneParameterEnum.isPassed, "false");
                    SceneControl.setStringParam(SceneParameterEnum.isError, "false");
                    SceneControl.setStringParam(SceneParameterEnum.textHistory, "");
                    SceneControl.setStringParam(SceneParameterEnum.passedSteps, "");
                    SceneControl.resumeMainScene();
                }, DialogBoxImageEnum.EMPTY);
            }
        }
    }
}
