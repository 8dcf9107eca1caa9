/*
 * Deserializes an updates element listing update entries into UpdateItem objects.
 */
using System;
using System.Xml.Serialization;

namespace Resources.Scripts.UpdateContent.UpdateScripts.DeserializeObjects
{
	[Serializable]
	public class UpdatesList
	{
		[XmlArray("updates")]
		[XmlArrayItem("update", typeof(UpdateItem))]
		public UpdateItem[] updates { get; set; }
	}
}
