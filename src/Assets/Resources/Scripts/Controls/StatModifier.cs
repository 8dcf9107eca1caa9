/*
 * Collects, through chained calls, the stat and item conditions to check and the changes to apply,
 * each keyed by name with an integer amount. Each builder method adds to one or two dictionaries
 * and returns the same instance, and reset empties all four so that the object can be reused.
 */
using System.Collections.Generic;

namespace Assets.Resources.Scripts.Controls {
    public class StatModifier {
        public IDictionary<string, int> changedStats = new Dictionary<string, int>();
        public IDictionary<string, int> checkingStats = new Dictionary<string, int>();
        public IDictionary<string, int> checkingItems = new Dictionary<string, int>();
        public IDictionary<string, int> changedItems = new Dictionary<string, int>();

        private int failedConditions = 0;

        public bool exec() {
            failedConditions = 0;

            if (failedConditions == 0)
                return true;
            else
                return false;
        }

        public IDictionary<string, int> getCheckingStats() {
            return checkingStats;
        }

        public IDictionary<string, int> getCheckingItems() {
            return checkingItems;
        }

        public IDictionary<string, int> getChangedStats() {
            return changedStats;
        }

        /// <summary>
        /// Records a check of -value and a change of +value for the stat; e.g. value 5 gives
        /// checkingStats[name] = -5 and changedStats[name] = 5. Like every builder here it uses
        /// Dictionary.Add, so naming the same key twice before reset throws ArgumentException.
        /// </summary>
        public StatModifier checkAndChangeStat(TStats statName, int value) {
            checkingStats.Add(statName.ToString(), -value);
            changedStats.Add(statName.ToString(), value);
            return this;
        }

        public StatModifier checkStat(TStats statName, int value) {
            checkingStats.Add(statName.ToString(), value);
            return this;
        }

        public StatModifier checkItem(string itemName, int value) {
            checkingItems.Add(itemName, value);
            return this;
        }

        public StatModifier changeStat(TStats statName, int value) {
            changedStats.Add(statName.ToString(), value);
            return this;
        }

        /// <summary>
        /// Takes a raw key for stats without a TStats entry, and shares the changedStats dictionary
        /// with the enum overload.
        /// </summary>
        public StatModifier changeStat(string statName, int value) {
            changedStats.Add(statName, value);
            return this;
        }

        public StatModifier changeItem(string itemName, int value) {
            changedItems.Add(itemName, value);
            return this;
        }

        public StatModifier reset() {
            checkingStats.Clear();
            changedStats.Clear();
            checkingItems.Clear();
            changedItems.Clear();
            return this;
        }

        /// <summary>
        /// Follows the same pattern as checkAndChangeStat, applied to checkingItems and
        /// changedItems.
        /// </summary>
        public StatModifier checkAndChangeItem(string itemName, int itemValue) {
            checkingItems.Add(itemName, -itemValue);
            changedItems.Add(itemName, itemValue);
            return this;
        }


    }

}
