using System;
using System.Globalization;
using System.Reflection;
using System.Xml;

namespace EvbeDex.ZallaLio.MailStore
{
	/// <summary>
	/// A mail host that remote delivery may hand messages to, for messages whose priority lies in
	/// priorityLow..priorityHigh.
	/// </summary>
	[Serializable]
	public class Gateway
	{
		public string guid = "";
		public string address = "";
		public bool enabled = true;
		public int priorityLow = 1;
		public int priorityHigh = 10;
		public bool isZallaLioServer = false;
		public string smUserName = "";
		public string smPassword = "";
		public string smUrl = "";
		public bool shouldAuthenticate = false;
		public string authUsername = "";
		public string authPassword = "";

		public bool HandlesPriority(int priority)
		{
			return priority >= priorityLow && priority <= priorityHigh;
		}

		/// <summary>
		/// Writes a Gateway element with each field as an attribute.
		/// </summary>
		public void SaveToXml(XmlWriter xmlWriter)
		{
			xmlWriter.WriteStartElement("Gateway");
			foreach (FieldInfo field in typeof(Gateway).GetFields())
				xmlWriter.WriteAttributeString(field.Name, Convert.ToString(field.GetValue(this), CultureInfo.InvariantCulture));
			xmlWriter.WriteEndElement();
		}

		/// <summary>
		/// Reads the Gateway element the reader stands on; missing attributes keep their defaults.
		/// </summary>
		public static Gateway LoadFromXml(XmlReader xmlReader)
		{
			Gateway gateway = new Gateway();
			foreach (FieldInfo field in typeof(Gateway).GetFields())
			{
				string value = xmlReader.GetAttribute(field.Name);
				if (value != null)
					field.SetValue(gateway, Convert.ChangeType(value, field.FieldType, CultureInfo.InvariantCulture));
			}
			return gateway;
		}
	}
}
