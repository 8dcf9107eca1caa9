/*
 * Reads quest definitions from the XML text resource "Quests/Quests" into the plain serializable
 * types at the bottom of the file. Each quest is then turned into a graph of MiniStep nodes and
 * wrapped in a MiniQuestImpl. The results are stored by quest name in a singleton catalog that is
 * built on first access. Every answer gets a callback that applies its item changes to the
 * inventory list the caller passes in, shows a summary message, and then passes the next step to
 * MQR.instance.updatePanel. Steps marked as end steps get a single answer that decides success
 * when clicked.
 */
using System.Xml.Serialization;
using System.IO;
using System.Collections.Generic;
using UnityEngine;
using System.Linq;
using System;
using Assets.Resources.Scripts.Controls;
using Assets.Resources.Scripts.Utils;
using Assets.Resources.Scripts.MiniQuest.Structure;
using LogType = Assets.Resources.Scripts.Utils.LogType;

namespace Assets.Resources.Scripts.MiniQuest
{
	public class MiniQuestCatalog
	{
		/// <summary>
		/// Created on the first read of instance and reused afterwards.
		/// </summary>
		private static MiniQuestCatalog _instance;

		/// <summary>
		/// Keyed by quest name, so two quests with the same name make Add throw while the catalog
		/// is being built.
		/// </summary>
		public IDictionary<string, IMiniQuest> questsMap = new Dictionary<string, IMiniQuest>();

		/// <summary>
		/// All loading happens here, so a missing resource or malformed XML surfaces as an
		/// exception on the first read of instance.
		/// </summary>
		protected MiniQuestCatalog()
		{
			SimpleLogger.Log(LogType.QUESTS, "start initiating quest catalog");

			var loadedQuests = loadMiniQuestsFromXml();

			foreach (var quest in loadedQuests)
			{
				questsMap.Add(quest.name, quest);
			}
		}

		public static MiniQuestCatalog instance
		{
			get
			{
				if (_instance == null)
				{
					_instance = new MiniQuestCatalog();
				}

				return _instance;
			}
		}

		/// <summary>
		/// An unknown name is logged and returns null instead of throwing, so callers must check
		/// the result.
		/// </summary>
		public IMiniQuest getMiniQuest(string name)
		{
			if (questsMap.TryGetValue(name, out IMiniQuest result))
			{
				return result;
			}
			SimpleLogger.Log(LogType.QUESTS, "No quest found with name: " + name);

			return null;	
		}


		/// <summary>
		/// Builds new quest objects each time it is called and does not change questsMap.
		/// </summary>
		public List<IMiniQuest> loadMiniQuestsFromXml()
		{
			List<IMiniQuest> loadedQuests = new List<IMiniQuest>();

			// The path is relative to a Resources folder and has no file extension.
			var allTextAsset = UnityEngine.Resources.Load<TextAsset>("Quests/Quests");

			using (var stringReader = new StringReader(allTextAsset.text))
			{
				XmlSerializer deserializer = new XmlSerializer(typeof(QuestCollection));

				var questCollection = (QuestCollection)deserializer.Deserialize(stringReader);

				var deserializedQuests = questCollection.quests;

				// Dumps the parsed quests only while QUESTS logging is active.
				if (SimpleLogger.activeLogs.Contains(LogType.QUESTS))
				{
					print(deserializedQuests);
				}

				foreach (var rawQuest in deserializedQuests)
				{
				loadedQuests.Add(processQuestObj(rawQuest));
				}

				return loadedQuests;
			}
		}

		/// <summary>
		/// Works in two passes. The first creates an empty node for every step id, so a goto can
		/// point to a step that appears later in the XML. The second pass fills in text and
		/// answers. A duplicate step id throws from Add.
		/// </summary>
		private IMiniQuest processQuestObj(QuestObj quest)
		{
			Dictionary<int, MiniStep> idToNode = new Dictionary<int, MiniStep>();

			foreach (var step in quest.steps)
			{
				idToNode.Add(step.id, new MiniStep(step.id));
			}

			foreach (var step in quest.steps)
			{
				idToNode[step.id]._description = step.text;

				if (!step.isEnd())
				{
					foreach (var answer in step.answers)
					{
						MiniStep nextGameStep;

						// A non-negative goto must match an existing step id. If it does not, the
						// error is rethrown with the missing id in the message.
						if (answer.gotoElem >= 0)
						{
							try
							{
								nextGameStep = idToNode[answer.gotoElem];
							} catch (KeyNotFoundException knfex) {
								throw new KeyNotFoundException("Trying to find " + answer.gotoElem + " elem", knfex);
							}

						}
						else
						{
							// last step
							SimpleLogger.Log(LogType.QUESTS, "Warning! Не законченный переход (goto < 0). Добавляем шаг завершения для квеста: " + quest.name);
							// A new placeholder is built for each such answer. It is never added
							// to idToNode, so nothing else can link to it.
							nextGameStep = new MiniStep(-999);
							nextGameStep._description = " (WORK IN PROGRESS) ";
							nextGameStep.addAnswer("Закончить квест", string.Empty, (List<ChangedItemObj> itemsHave) =>
							{
								MQR.instance.endQuest(true, false);
							});
						}

						// Answers are added in XML order. The condition string is passed through
						// as-is and is not read here.
						idToNode[step.id].addAnswer(
							answer.text,
							answer.condition,
							actionOnClick(answer.items, nextGameStep, quest.itemsDescriptions));
					}
				}
				else
				{
					// The callback reads success and score only when it is clicked. For example,
					// score 451 with success absent counts as success, while score 450 does not.
					StepObj endStep = step;
					idToNode[step.id].addAnswer("Закончить квест", string.Empty, (List<ChangedItemObj> itemsHave) => 
					{
						bool success = endStep.isSuccress()
							|| endStep.score > 450;
						MQR.instance.showContinueQuestOffer(success);
					});
				}
			}

			// Stays null when the quest has no items section. Otherwise it is a list copied from
			// the array.
			List<ItemObj> descriptions = null;

			if (quest.itemsDescriptions != null)
			{
				descriptions = new List<ItemObj>(quest.itemsDescriptions);
			}

			return new MiniQuestImpl(idToNode, quest.name, quest.description, descriptions);
		}

		/// <summary>
		/// The returned closure changes the caller's itemsHave list in place, applying the changed
		/// items in array order.
		/// </summary>
		private static Action<List<ChangedItemObj>> actionOnClick(
			ChangedItemObj[] changedItems, 
			MiniStep nextGameStep, 
			ItemObj[] itemsDescriptions)
		{
			return (itemsHave) =>
			{
				if (changedItems != null)
				{
					List<string> messages = new List<string>();

					foreach (ChangedItemObj changedItem in changedItems)
					{
						// The description lookup ignores case, but the inventory lookups below
						// compare names exactly.
						var itemDescription = itemsDescriptions.FirstOrDefault(o => o.name.ToLower() == changedItem.name.ToLower());
						if (itemDescription == null)
						{
							throw new Exception("Unknown item in answer: " + changedItem);
						}

						// For name "gold", text "coins", number -3 this gives "gold -3 coins", and
						// number 5 gives "gold +5 coins". A singular item gives just the name
						// followed by a space.
						var changeText = string.Format(
							"{0} {1}",
							changedItem.name,
							itemDescription.isSingular() ? string.Empty : (
								(changedItem.number > 0 ? "+" : string.Empty) + changedItem.number + " " + itemDescription.text));

						// An item not yet held is added as a copy only when its number is
						// positive. A zero or negative change is ignored without any message.
						if (itemsHave.FirstOrDefault(o => o.name == changedItem.name) == null)
						{
							if (changedItem.number > 0)
							{
								itemsHave.Add(new ChangedItemObj(changedItem));
								if (!itemDescription.isHidden())
								{
									messages.Add("Вы получили " + changeText);
								}
							}
						}
						else if (itemDescription.isSingular())
						{
							// A singular item that is already held is removed by any number of
							// zero or less. A positive number changes nothing.
							if (changedItem.number <= 0)
							{
								itemsHave.Remove(itemsHave.First(o => o.name == changedItem.name));
								if (!itemDescription.isHidden())
								{
									messages.Add("Вы потеряли " + changeText);
								}
							}
						}
						else
						{
							// For a countable item the number is added to the held count. For
							// example, holding 2 and applying -3 gives -1, so the item is removed
							// and the message shows only its name.
							var itemHave = itemsHave.First(o => o.name == changedItem.name);
							itemHave.number += changedItem.number;
							if (itemHave.number <= 0)
							{
								itemsHave.Remove(itemsHave.First(o => o.name == changedItem.name));
								if (!itemDescription.isHidden())
								{
									messages.Add("Вы потеряли " + changedItem.name);
								}
							} else if (!itemDescription.isHidden()) {
								if (changedItem.number < 0)
								{
									messages.Add("Вы потеряли " + changeText);
								}
								else
								{
									messages.Add("Вы получили " + changeText);
								}
							}
						}
					}

					// All messages are joined into one popup, one per line. Hidden items add no
					// messages.
					if (messages.Count != 0)
					{
						MessageControl.showMessage(string.Join("\n", messages.ToArray()));
					}

				}
				// Runs even when the answer changes no items, and always after the inventory has
				// been updated.
				MQR.instance.updatePanel(nextGameStep);
			};
		}

		/// <summary>
		/// Logs each quest's header, then each step, then its answers twice: once with their goto
		/// targets and once with their conditions.
		/// </summary>
		public void print(QuestObj[] deserializedQuests)
		{
			foreach (var quest in deserializedQuests)
			{
				SimpleLogger.Log(LogType.QUESTS, "Quest: " + quest.name + " (" + quest.description + ")");
				foreach (var screen in quest.steps)
				{
					SimpleLogger.Log(screen.id + " (" + screen.end + "): " + screen.text);
					if (screen.answers != null)
					{
						foreach (var answer in screen.answers)
						{
							SimpleLogger.Log(LogType.QUESTS, "a: " + answer.text + " GOTO " + answer.gotoElem);
						}
					}
					if (screen.answers != null)
					{
						foreach (var answer in screen.answers)
						{
							SimpleLogger.Log(LogType.QUESTS, answer.text + ":" + answer.condition);
						}
					}
				}
			}
		}
	}

	/// <summary>
	/// Matches a quest element with a name attribute, a screens list of step elements, a
	/// description, and an items list of item elements.
	/// </summary>
	public class QuestObj
	{
		[XmlAttribute]
		public string name;
		[XmlArray("screens")]
		[XmlArrayItem("step", typeof(StepObj))]
		public StepObj[] steps { get; set; }
		public string description { get; set; }
		[XmlArray("items")]
		[XmlArrayItem("item", typeof(ItemObj))]
		public ItemObj[] itemsDescriptions { get; set; }
	}

	/// <summary>
	/// The end and success flags are strings. Only a case-insensitive "true" counts as true, and a
	/// missing value counts as false.
	/// </summary>
	public class StepObj
	{
		[XmlAttribute]
		public int id;
		[XmlAttribute]
		public string end;
		public string img;
		public string text;
		public int score;
		public string success;
		[XmlElement("answer")]
		public List<AnswerObj> answers { get; set; }

		public bool isSuccress()
		{
			return success != null && success.ToLower() == "true";
		}

		public bool isEnd()
		{
			return end != null && end.ToLower() == "true";
		}
	}

	/// <summary>
	/// The singular, share and hidden flags follow the same case-insensitive "true" rule as
	/// StepObj.
	/// </summary>
	[Serializable]
	public class ItemObj
	{
		public ItemObj()
		{
		}

		public ItemObj(string text, string name, int number, int id, string singular, string share, string hidden)
		{
			this.text = text;
			this.name = name;
			this.number = number;
			this.id = id;
			this.singular = singular;
			this.share = share;
			this.hidden = hidden;
		}

		/// <summary>
		/// Copies every field, so changes to the copy do not affect the source.
		/// </summary>
		public ItemObj(ItemObj item)
		{
			text = item.text;
			name = item.name;
			number = item.number;
			id = item.id;
			singular = item.singular;
			share = item.share;
			hidden = item.hidden;
		}

		[XmlAttribute]
		public string name;
		[XmlAttribute]
		public int number;
		[XmlAttribute]
		public int id;
		[XmlAttribute]
		public string singular;
		[XmlAttribute]
		public string text;
		[XmlAttribute]
		public string share;
		[XmlAttribute]
		public string hidden;

		public bool isShare()
		{
			return share != null && share.ToLower() == "true";
		}

		public bool isSingular()
		{
			return singular != null && singular.ToLower() == "true";
		}

		public bool isHidden()
		{
			return hidden != null && hidden.ToLower() == "true";
		}

		public override string ToString()
		{
			return string.Format("(Text: {0}, Name: {1}, Number: {2}, Id: {3}, Singular: {4}, Share: {5}, Hidden: {6})",
				text,
				name,
				number,
				id,
				singular,
				share,
				hidden);
		}
	}

	/// <summary>
	/// In answers, number is the amount to add or remove. In the inventory list, it is the count
	/// currently held.
	/// </summary>
	[Serializable]
	public class ChangedItemObj
	{
		public ChangedItemObj()
		{
		}
		public ChangedItemObj(string name, int number)
		{
			this.name = name;
			this.number = number;
		}
		public ChangedItemObj(ChangedItemObj item)
		{
			name = item.name;
			number = item.number;
		}

		[XmlAttribute]
		public string name;
		[XmlAttribute]
		public int number;

		public override string ToString()
		{
			return string.Format("(Name: {0}, Number: {1})",
				name,
				number);
		}
	}

	public class AnswerObj
	{
		public string text { get; set; }
		/// <summary>
		/// If the goto element is missing, the value deserializes as 0, which links to step id 0.
		/// </summary>
		[XmlElement("goto")]
		public int gotoElem { get; set; }
		public string condition { get; set; }
		[XmlArray("items")]
		[XmlArrayItem("item", typeof(ChangedItemObj))]
		public ChangedItemObj[] items { get; set; }
	}

	/// <summary>
	/// The root quests element holds the repeated quest elements directly, with no wrapping
	/// element.
	/// </summary>
	[XmlRoot("quests")]
	public class QuestCollection
	{
		[XmlElement("quest", typeof(QuestObj))]
		public QuestObj[] quests { get; set; }
	}
}
