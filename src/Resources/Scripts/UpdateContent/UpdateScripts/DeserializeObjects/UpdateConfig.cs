/*
 * Maps an XML document rooted at update, whose scenarios element holds scenario entries, onto an
 * array of ScenarioObjFrom213 for XmlSerializer.
 */
using System;
using System.Xml.Serialization;
using Assets.Resources.Scripts.GameObjects.DeserializeClasses.till213;

namespace Resources.Scripts.UpdateContent.UpdateScripts.DeserializeObjects
{
	[Serializable]
	[XmlRoot("update")]
	public class UpdateConfig
	{
		[XmlArray("scenarios")]
		[XmlArrayItem("scenario", typeof(ScenarioObjFrom213))]
		public ScenarioObjFrom213[] scenarios { get; set; }
	}
}
