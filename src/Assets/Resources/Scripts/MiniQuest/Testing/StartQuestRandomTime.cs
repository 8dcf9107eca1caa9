/*
 * Opens a random quest from the catalog at intervals. While pauseTimer is false, FixedUpdate adds
 * each frame's time to the timer, and once the timer exceeds TIMEOUT seconds it resets it and
 * launches a quest with empty items and passed steps.
 */
using System;
using System.Linq;
using System.Threading;
using Assets.Resources.Scripts.Controls;
using Assets.Resources.Scripts.GameObjects.InterfaceShortScripts;
using JetBrains.Annotations;
using UnityEngine;

namespace Assets.Resources.Scripts.MiniQuest.Testing
{
    public class StartQuestRandomTime : MonoBehaviour
    {
        public float timeSinceLastQuest = 0;
        public float TIMEOUT = 100;
        public int START_DELAY = 10; // Delay in ms before first game script call
        public bool pauseTimer = true;

        private System.Random random = new System.Random();

        [UsedImplicitly]
        private void Start()
        {
            // Thread.Sleep blocks the calling main thread for START_DELAY milliseconds.
            Thread.Sleep(START_DELAY);
        }

        [UsedImplicitly]
        private void FixedUpdate()
        {
            // The timer counts only while unpaused and restarts with each quest it starts.
            if (!pauseTimer)
            {
                timeSinceLastQuest += Time.deltaTime;
                // With TIMEOUT 100, a quest starts after a little over 100 seconds of unpaused
                // time.
                if (timeSinceLastQuest > TIMEOUT)
                {
                    timeSinceLastQuest = 0;
                    StartRandomQuest();
                }
            }
        }

        public void StartRandomQuest()
        {
            var quests = MiniQuestCatalog.instance.questsMap.Values.ToList();
            // The upper bound of Next is exclusive, so index is a valid position in a non-empty
            // list; an empty catalog gives index 0 and makes quests[index] throw.
            var index = random.Next(0, quests.Count);
            SceneControl.setStringParam("questNumber", index.ToString());
            SceneControl.setStringParam("questName", quests[index].name);
            SceneControl.setItemList(new System.Collections.Generic.List<ChangedItemObj>());
            SceneControl.setStringParam("passedSteps", null);
            SceneControl.pauseGameWithScene(TScenes.QuestScene);
        }
    }
}
