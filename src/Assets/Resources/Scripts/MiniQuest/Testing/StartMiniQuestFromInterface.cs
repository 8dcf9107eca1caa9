/*
 * On start, opens the quest named in the inspector as a fresh run with no items and cleared passed
 * steps, pausing the main game behind the quest scene.
 */
using Assets.Resources.Scripts.Controls;
using JetBrains.Annotations;
using UnityEngine;

namespace Assets.Resources.Scripts.MiniQuest.Testing
{
    public class StartMiniQuestFromInterface : MonoBehaviour
    {
        public string questName;

        [UsedImplicitly]
        private void Start()
        {
            var nameQuest = MiniQuestCatalog.instance.getMiniQuest(questName).name;
            SceneControl.setStringParam("questName", nameQuest);
            SceneControl.setItemList(new System.Collections.Generic.List<ChangedItemObj>());
            SceneControl.setStringParam("passedSteps", null);
            SceneControl.pauseGameWithScene(TScenes.QuestScene);
        }
    }
}
