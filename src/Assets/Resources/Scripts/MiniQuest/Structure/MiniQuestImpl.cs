/*
 * Implements IMiniQuest as a name, a description, the quest's item descriptions and a map from
 * step id to step; getStartStep returns step 0.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Assets.Resources.Scripts.MiniQuest.Structure
{
    public class MiniQuestImpl : IMiniQuest
    {
        public MiniQuestImpl(Dictionary<int, MiniStep> gameSteps, string name, string description,
            List<ItemObj> itemsDescriptions)
        {
            this.gameSteps = gameSteps;
            this.name = name;
            this.description = description;
            this.itemsDescriptions = itemsDescriptions;
        }

        public MiniStep getStartStep()
        {
            return getStep(0);
        }

        public MiniStep getStep(int stepId)
        {
            // Indexes the dictionary directly, so an unknown id throws KeyNotFoundException rather
            // than returning null.
            return gameSteps[stepId];
        }

        public List<ItemObj> getItemsDescriptions()
        {
            return itemsDescriptions;
        }

        public string name { get; private set; }
        public string description { get; private set; }

        private List<ItemObj> itemsDescriptions;
        private Dictionary<int, MiniStep> gameSteps;
    }
}
