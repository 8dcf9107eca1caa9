/*
 * Builds the start mini-quest catalog once, on the first read of the instance property. The
 * Quests/Quests text resource is deserialized as a QuestCollection, each quest's steps are linked
 * into a MiniStep graph, and the results are stored by name in questsMap. Each answer carries a
 * closure that applies item changes to the list it is given, shows one combined message and hands
 * the next step to StartQuestMQR.instance.updatePanel. Answers of end steps instead save the
 * START_QUEST_PASSED flag and return to the main scene. Lookups go through getMiniQuest, which
 * returns null for unknown names.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Serialization;
using UnityEngine;
using Assets.Resources.Scripts.MiniQuest.Structure;
using Assets.Resources.Scripts.Utils;
using Assets.Resources.Scripts.Controls;
using Assets.Resources.Scripts.SaveLoad;
using LogType = Assets.Resources.Scripts.Utils.LogType;

namespace Assets.Resources.Scripts.MiniQuest
{
    public class StartMiniQuestCatalog
    {

        /// <summary>
        /// Filled once by the constructor; Add throws ArgumentException if two quests in the XML
        /// share a name, so quest names must be unique.
        /// </summary>
        public IDictionary<string, IMiniQuest> questsMap = new Dictionary<string, IMiniQuest>();

        static StartMiniQuestCatalog _instance;

        /// <summary>
        /// Protected, so outside subclasses the catalog can only be built through the instance
        /// property; the whole XML load runs inside that first access.
        /// </summary>
        protected StartMiniQuestCatalog() 
        {
            SimpleLogger.Log(LogType.QUESTS, "start initiating quest catalog");

            List<IMiniQuest> quests = loadMiniQuestsFromXml();
            foreach (IMiniQuest quest in quests)
            {
                questsMap.Add(quest.name, quest);
            }
        }

        /// <summary>
        /// Lazily creates the one shared catalog; later reads return the same object, so the XML is
        /// parsed just once per run.
        /// </summary>
        public static StartMiniQuestCatalog instance {
            get
            {
                if (_instance == null)
                {
                    _instance = new StartMiniQuestCatalog();
                }
                return _instance;
            }
        }

        /// <summary>
        /// Returns the quest stored under the exact name, or logs the miss and returns null, so
        /// callers must check for null.
        /// </summary>
        public IMiniQuest getMiniQuest(string name)
        {
            IMiniQuest quest;
            if (questsMap.TryGetValue(name, out quest))
            {
                return quest;
            }
            SimpleLogger.Log(LogType.QUESTS, "No quest found with name: " + name);
            return null;
        }

        /// <summary>
        /// Reads the Quests/Quests TextAsset from Resources, deserializes it with XmlSerializer
        /// into a QuestCollection and converts each QuestObj in file order; a malformed document
        /// makes Deserialize throw.
        /// </summary>
        public List<IMiniQuest> loadMiniQuestsFromXml()
        {
            List<IMiniQuest> ret = new List<IMiniQuest>();

            XmlSerializer serializer = new XmlSerializer(typeof(QuestCollection));

            TextAsset fileAsset = UnityEngine.Resources.Load<TextAsset>("Quests/Quests");
            using (StringReader questsText = new StringReader(fileAsset.text))
            {
                QuestCollection deserializedQuests = (QuestCollection)serializer.Deserialize(questsText);
                var arrayOfQuests = deserializedQuests.quests;

                // The raw quest data is dumped only when QUESTS logging is active.
                if (SimpleLogger.activeLogs.Contains(LogType.QUESTS))
                {
                    print(arrayOfQuests);
                }

                foreach (var q in arrayOfQuests)
                {
                    ret.Add(processQuestObj(q));
                }
                return ret;
            }
        }

        /// <summary>
        /// Works in two passes: the first creates an empty MiniStep for every step id, so that
        /// answers in the second pass can point at steps that appear later in the file. A duplicate
        /// step id makes the first Add throw ArgumentException.
        /// </summary>
        private IMiniQuest processQuestObj(QuestObj quest)
        {
            Dictionary<int, MiniStep> elements = new Dictionary<int, MiniStep>();

            foreach (var step in quest.steps)
            {
                elements.Add(step.id, new MiniStep(step.id));
            }

            foreach (var step in quest.steps)
            {
                elements[step.id]._description = step.text;
                if (!step.isEnd())
                {
                    foreach (AnswerObj answerObj in step.answers)
                    {
                        MiniStep nextStep;
                        // A non-negative gotoElem must name an existing step id; a missing one is
                        // rethrown as KeyNotFoundException with the id in the message.
                        if (answerObj.gotoElem >= 0)
                        {
                            try
                            {
                                nextStep = elements[answerObj.gotoElem];
                            }
                            catch (KeyNotFoundException e)
                            {
                                throw new KeyNotFoundException("Trying to find " + answerObj.gotoElem + " elem", e);
                            }
                        }
                        else
                        {
                            // A negative gotoElem gets its own placeholder step with id -999,
                            // which is not stored in elements; its single answer ends the quest
                            // through StartQuestMQR.
                            SimpleLogger.Log(LogType.QUESTS, "Warning! Не законченный переход (goto < 0). Добавляем шаг завершения для квеста: " + quest.name);
                            nextStep = new MiniStep(-999);
                            nextStep._description = " (WORK IN PROGRESS) ";
                            nextStep.addAnswer("Закончить квест", string.Empty, (itemsHave) => {
                                StartQuestMQR.instance.endQuest(true);
                            });
                        }
                        
                        // The click action comes from actionOnClick, so the answer's item changes
                        // are applied before the panel moves to nextStep.
                        elements[step.id].addAnswer(
                            answerObj.text,
                            answerObj.condition,
                            actionOnClick(answerObj.items, nextStep, quest.itemsDescriptions)
                        );
                    }
                } else
                {
                    // End steps ignore any answers in the data and get one closing answer that
                    // records the passed flag, refreshes the player picture, resumes the main
                    // scene and shows the award icon.
                    elements[step.id].addAnswer(
                        "Закончить квест",
                        string.Empty,
                        (itemsHave) => {
                            SaveLoader.savePlayerPref(PrefsEnum.START_QUEST_PASSED, true);
                            InterfaceControl.setPlayerPicture();
                            SceneControl.resumeMainScene();
                            StartQuestMQR.showIconAward();
                        }
                    );
                }
            }

            // A null itemsDescriptions array stays null; otherwise its elements are placed in a
            // new list for the quest.
            List<ItemObj> itemsDescriptions = null;
            if (quest.itemsDescriptions != null)
            {
                itemsDescriptions = new List<ItemObj>(quest.itemsDescriptions);
            }

            return new MiniQuestImpl(elements, quest.name, quest.description, itemsDescriptions);
        }

        /// <summary>
        /// Returns the closure run when an answer is clicked. It captures the answer's item
        /// changes, the target step and the quest's item descriptions, and edits the itemsHave list
        /// it receives in place.
        /// </summary>
        private static Action<List<ChangedItemObj>> actionOnClick (
            ChangedItemObj[] changedItems,
            MiniStep nextGameStep,
            ItemObj[] itemsDescriptions
            ) {
            return (itemsHave) =>
            {
                if (changedItems != null)
                {
                    List<string> messages = new List<string>();
                    foreach (ChangedItemObj changedItem in changedItems)
                    {
                        // Every changed item must be described by name in the quest's
                        // itemsDescriptions; otherwise the click throws.
                        ItemObj itemObj = itemsDescriptions.FirstOrDefault(o => o.name == changedItem.name);
                        if (itemObj == null)
                        {
                            throw new Exception("Unknown item in answer: " + changedItem);
                        }

                        // For a non-singular item the text is the name, the signed amount and the
                        // item text: number 2 gives "name +2 text" and -1 gives "name -1 text". A
                        // singular item shows only its name.
                        string changedText = $"{changedItem.name} {(!itemObj.isSingular() ? $"{(changedItem.number > 0 ? "+" : string.Empty)}{changedItem.number} {itemObj.text}" : string.Empty)}";

                        ChangedItemObj item = itemsHave.FirstOrDefault(o => o.name == changedItem.name);
                        // If the item is not held yet, only a positive change adds it; a zero or
                        // negative change is ignored and produces no message.
                        if (item == null)
                        {
                            if (changedItem.number > 0)
                            {
                                itemsHave.Add(new ChangedItemObj(changedItem));
                                messages.Add("Вы получили " + changedText);
                            }
                        }
                        else if (itemObj.isSingular())
                        {
                            // A held singular item is removed by any change of zero or less; a
                            // positive change leaves it as it is.
                            if (changedItem.number <= 0)
                            {
                                itemsHave.Remove(item);
                                messages.Add("Вы потеряли " + changedText);
                            }
                        }
                        else
                        {
                            // A counted item adds the signed change: holding 3 and applying -1
                            // leaves 2 and reports a loss. Reaching zero or below removes the
                            // entry, and the message then gives just the name.
                            item.number += changedItem.number;
                            if (item.number <= 0)
                            {
                                itemsHave.Remove(item);
                                messages.Add("Вы потеряли " + changedItem.name);
                            }
                            else
                            {
                                if (changedItem.number < 0)
                                {
                                    messages.Add("Вы потеряли " + changedText);
                                }
                                else
                                {
                                    messages.Add("Вы получили " + changedText);
                                }
                            }
                        }
                    }
                    // All item messages from one click are shown together, one per line, and only
                    // if at least one was produced.
                    if (messages.Count != 0)
                    {
                        MessageControl.showMessage(string.Join("\n", messages.ToArray()));
                    }
                }
                // Runs on every click, with or without item changes, so the panel always moves on
                // to the target step.
                StartQuestMQR.instance.updatePanel(nextGameStep);
            };
        }

        /// <summary>
        /// Logs each quest's name and description, then every step with its answers, their goto
        /// targets and their conditions.
        /// </summary>
        public void print(QuestObj[] deserializedQuests)
        {
            foreach (var q in deserializedQuests)
            {
                SimpleLogger.Log(LogType.QUESTS, "Quest: " + q.name + " (" + q.description + ")");

                foreach (var step in q.steps)
                {
                    SimpleLogger.Log(step.id + " (" + step.end + "): " + step.text);
                    if (step.answers != null)
                    {
                        foreach (var ans in step.answers)
                        {
                            SimpleLogger.Log(LogType.QUESTS, "a: " + ans.text + " GOTO " + ans.gotoElem);
                        }
                    }

                    if (step.answers != null)
                        foreach (var ans in step.answers)
                        {
                            SimpleLogger.Log(LogType.QUESTS, ans.text + ":" + ans.condition);
                        }
                }
            }
        }
    }
}
