/*
 * Holds a priority for an address, together with a description, and writes it to and reads it from
 * a PriorityOverride XML element with address, priority and description children. GetHashKey
 * returns the trimmed, lowercased address, so a key built from an instance matches one built from
 * the raw address.
 */
using System;
using System.Xml;

namespace EvbeDex.ZallaLio.MailStore
{
	public class PriorityOverride
	{
		public string address = "";
		public int priority = 5;
		public string description = "";

		public PriorityOverride(string address, int priority, string description)
		{
			this.address = address;
			this.priority = priority;
			this.description = description;
		}

		public string GetHashKey()
		{ return GetHashKey(address); }

		public void SaveToXml(XmlWriter writer)
		{
			writer.WriteStartElement("PriorityOverride");

			writer.WriteElementString("address", address);
			writer.WriteElementString("priority", priority.ToString());
			writer.WriteElementString("description", description);

			writer.WriteEndElement();
		}

		public static bool LoadFromXml(XmlTextReader reader, out PriorityOverride po)
		{
			po = null;

			string address = "";
			// -1 marks a priority element that never appeared. That, or an empty address, makes
			// LoadFromXml return false and leave po null.
			int priority = -1;
			string description = "";
			
			string lastElement = "";

			while (reader.Read())
			{
				if (reader.NodeType == XmlNodeType.EndElement && reader.Name.ToLowerInvariant() == "priorityoverride")
				{ break; }
				else if (reader.NodeType == XmlNodeType.Element)
				{
					// Each text node is credited to the most recent element name, so text inside
					// unknown elements is ignored.
					lastElement = reader.Name;
				}
				else if (reader.NodeType == XmlNodeType.Text)
				{
					switch (lastElement.ToLowerInvariant())
					{
						case "address":
							address = reader.Value.Trim();
							break;
						case "priority":
							int.TryParse(reader.Value.Trim(), out priority);
							break;
						case "description":
							description = reader.Value.Trim();
							break;
					}
				}
			}

			if (string.IsNullOrEmpty(address) || priority == -1)
			{ return false; }

			po = new PriorityOverride(address, priority, description);
			return true;
		}

		public static string GetHashKey(string address)
		{
			return address.Trim().ToLowerInvariant();
		}

	}
}
