/*
 * Builds a quest step fluently: setDescription, then addAnswer calls, each returning the step for
 * chaining. Every added answer is logged with at most the first 20 characters of the description.
 */
using System;
using System.Collections.Generic;
using Assets.Resources.Scripts.Utils;
using Object = UnityEngine.Object;

namespace Assets.Resources.Scripts.MiniQuest.Structure
{
    public class MiniStep
    {
        public int id;

        public MiniStep(int id)
        {
            this.id = id;
            answers = new List<Answer>();
        }

        public string _description { get; set; }

        public IList<Answer> answers { get; set; }

        public MiniStep setDescription(string description)
        {
            _description = description;
            return this;
        }

        public MiniStep addAnswer(Answer answer)
        {
            answers.Add(answer);
            // _description must be set before answers are added, since its length is read here; a
            // 50-character description logs characters 0 to 19, and a 12-character one logs all of
            // it.
            var descriptionLength = _description.Length <= 20 ? _description.Length : 20;
            SimpleLogger.Log(LogType.QUESTS,
                "adding answer " + answer.text + " to screen " + id + ": " + _description.Substring(0, descriptionLength) + "...");
            return this;
        }

        public MiniStep addAnswer(string text, string condition, Action<List<ChangedItemObj>> action)
        {
            answers.Add(new Answer(text, action, condition));

            var descriptionLength = _description.Length <= 20 ? _description.Length : 20;
            SimpleLogger.Log(LogType.QUESTS,
                "adding answer " + text + " to screen " + id + ": " + _description.Substring(0, descriptionLength) +
                "...");
            return this;
        }
    }
}
