/*
 * Describes one update entry whose file_name, version_from and id are read as XML attributes; the
 * parameterless constructor lets XmlSerializer create instances, and ToString prints all three.
 */
using System;
using System.Xml.Serialization;

namespace Resources.Scripts.UpdateContent.UpdateScripts.DeserializeObjects
{
	[Serializable]
	public class UpdateItem
	{
		public UpdateItem()
		{
		}

		public UpdateItem(string fileName, int versionFrom, int id)
		{
			file_name = fileName;
			version_from = versionFrom;
			this.id = id;
		}

		[XmlAttribute]
		public string file_name { get; set; }
		[XmlAttribute]
		public int version_from { get; set; }
		[XmlAttribute]
		public int id { get; set; }

		public override string ToString()
		{
			return string.Format("id: {0}, file_name: {1}, verstion_from: {2}", id, file_name, version_from);
		}
	}
}
