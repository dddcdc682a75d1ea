using System;
using System.Xml;
using EvbeDex.ZallaLio.Remoting;

namespace EvbeDex.ZallaLio.MailStore
{
	/// <summary>
	/// Summary description for ReportingItem.
	/// </summary>
	public class ReportingItem
	{
		/// <summary>
		/// Report type.
		/// </summary>
		public ReportingItems type;

		/// <summary>
		/// Color (hex).
		/// </summary>
		public string color;

		/// <summary>
		/// Saves the report to Xml.
		/// </summary>
		/// <param name="xmlWriter">Xml writer to be saved to.</param>
		public void SaveToXml(XmlWriter xmlWriter)
		{
			xmlWriter.WriteStartElement("ReportItem");

			xmlWriter.WriteElementString("color", color);
			xmlWriter.WriteElementString("type", type.ToString());
			
			xmlWriter.WriteEndElement();
		}

		/// <summary>
		/// Loads the report from Xml.
		/// </summary>
		/// <param name="xmlReader">Xml reader to load from.</param>
		/// <returns>Reporting Item</returns>
		public static ReportingItem LoadFromXml(XmlReader xmlReader)
		{
			ReportingItem r = new ReportingItem();

			string currentElement = "";
			while(xmlReader.Read())
			{
				// Reading stops at the closing ReportItem tag, leaving the reader positioned for
				// the caller to continue with the next element.
				if(xmlReader.NodeType == XmlNodeType.EndElement && xmlReader.Name.ToLowerInvariant() == "reportitem")
				{
					break;
				}
				else if(xmlReader.NodeType == XmlNodeType.Element)
				{
					currentElement = xmlReader.Name;
				}
				else if(xmlReader.NodeType == XmlNodeType.Text)
				{
					switch(currentElement.ToLowerInvariant())
					{
                        case "color": r.color = xmlReader.Value.Trim(); break;
						// Unknown type names make Enum.Parse throw; a missing type element leaves
						// the enum default.
						case "type": r.type = (ReportingItems)Enum.Parse(typeof(ReportingItems), xmlReader.Value.Trim()); break;
					}
				}
			}

			return r;
		}
	}
}
