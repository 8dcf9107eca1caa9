/*
 * Holds one scenario as read from XML: its name as an attribute, a score element and a quests list
 * whose items are quest elements. Equality and hashing use only the name, so two records with the
 * same name but different scores count as one in sets and dictionaries.
 */
using System.Xml.Serialization;

namespace Assets.Resources.Scripts.GameObjects.DeserializeClasses.till213
{
    [System.Serializable]
    public class ScenarioObjFrom213
    {
        /// <summary>
        /// XmlSerializer needs this parameterless constructor to create instances while reading.
        /// </summary>
        public ScenarioObjFrom213()
        {

        }

        public ScenarioObjFrom213(string name, int score)
        {
            this.name = name;
            this.score = score;
        }

        [XmlAttribute()]
        public string name { get; set; }

        [XmlElement("score")]
        public int score{ get; set; }

        [XmlArrayAttribute("quests")]
        [XmlArrayItemAttribute("quest", typeof(QuestObjFrom213))]
        public QuestObjFrom213[] quests{ get; set; }

        public override bool Equals(object obj)
        {
            if (obj == null || GetType() != obj.GetType())
            {
                return false;
            }

            ScenarioObjFrom213 other = (ScenarioObjFrom213)obj;

            return name == other.name;
        }

        public override int GetHashCode()
        {
            return name == null ? 0 : name.GetHashCode();
        }
    }
}
