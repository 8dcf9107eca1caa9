using System.Collections.Generic;
using System.IO;
using System.Xml.Serialization;
using Assets.Resources.Scripts.GameObjects.DeserializeClasses.till213;
using Resources.Scripts.UpdateContent.UpdateScripts.DeserializeObjects;
using UnityEngine;

namespace Resources.Scripts.UpdateContent.UpdateScripts
{
    /// <summary>
    /// Content added by app updates: the list is Resources "Updates/UpdatesList" (an UpdatesList),
    /// each update's UpdateConfig is "Updates/" + its file_name.
    /// </summary>
    public static class UpdateContentControl
    {
        private const string UPDATES_PATH = "Updates/";

        /// <summary>
        /// The scenarios of the updates with lastPlayed &lt; version_from &lt;= current, in list order.
        /// </summary>
        public static LinkedList<ScenarioObjFrom213> getListOfNewContent(int lastPlayed, int current)
        {
            var result = new LinkedList<ScenarioObjFrom213>();
            UpdatesList list = load<UpdatesList>(UPDATES_PATH + "UpdatesList");
            foreach (UpdateItem update in list.updates)
            {
                if (update.version_from > lastPlayed && update.version_from <= current)
                {
                    foreach (ScenarioObjFrom213 scenario in load<UpdateConfig>(UPDATES_PATH + update.file_name).scenarios)
                    {
                        result.AddLast(scenario);
                    }
                }
            }
            return result;
        }

        private static T load<T>(string path)
        {
            TextAsset textAsset = UnityEngine.Resources.Load<TextAsset>(path);
            using (var stringReader = new StringReader(textAsset.text))
            {
                return (T)new XmlSerializer(typeof(T)).Deserialize(stringReader);
            }
        }
    }
}
