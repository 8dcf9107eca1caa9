/*
 * Holds one choice of a quest step: its button text, the condition deciding whether it is shown,
 * and the action run on the current item list when chosen.
 */
using System;
using System.Collections.Generic;

namespace Assets.Resources.Scripts.MiniQuest.Structure
{
    public class Answer
    {
        public Answer(string text, Action<List<ChangedItemObj>> action, string condition)
        {
            this.action = action;
            this.text = text;
            this.condition = condition;
        }

        public Action<List<ChangedItemObj>> action { get; set; }

        public string text { get; set; }
        public string condition { get; set; } // Set of passed steps and items; conditions for rendering buttons
    }
}
