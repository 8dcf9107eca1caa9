/*
 * Builds a GameDataFrom213 from older SaveLoader.GameData by copying the top-level fields, then
 * each scenario and each of its quests, into new arrays of the same length and order.
 */
using Assets.Resources.Scripts.GameObjects.DeserializeClasses.till213;
using Assets.Resources.Scripts.SaveLoad;
using Assets.Resources.Scripts.Controls;

namespace Assets.Resources.Scripts.GameObjects.DeserializeClasses {
    public class ConverterBetweenVersions {
        /// <summary>
        /// oldGameData.scenarios and every scenario's quests must be non-null, since their Length
        /// is read. Each quest's items array is handed over as a reference, so the old and new data
        /// share it.
        /// </summary>
        public static void convertGameDataFrom213toNext(SaveLoader.GameData oldGameData, out GameDataFrom213 newGameData) {
            newGameData = new GameDataFrom213(oldGameData.quit_time, oldGameData.timer, oldGameData.inc, oldGameData.money,
                oldGameData.quest_progress);
            ScenarioObjFrom213[] scenarios = new ScenarioObjFrom213[oldGameData.scenarios.Length];
            for (int i = 0; i < oldGameData.scenarios.Length; i++) {
                SaveLoader.ScenarioObj scenario = oldGameData.scenarios[i];
                scenarios[i] = new ScenarioObjFrom213(scenario.name, scenario.score);
                QuestObjFrom213[] quests = new QuestObjFrom213[scenario.quests.Length];
                for (int j = 0; j < scenario.quests.Length; j++) {
                    SaveLoader.QuestObj quest = scenario.quests[j];
                    quests[j] = new QuestObjFrom213(quest.id, quest.name, quest.attempts, quest.is_passed, quest.items, quest.item_text);
                }
                scenarios[i].quests = quests;
            }
            newGameData.scenarios = scenarios;
        }
        
    }
}
