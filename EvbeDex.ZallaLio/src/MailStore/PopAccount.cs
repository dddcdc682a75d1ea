using System;
using System.Globalization;
using System.Reflection;
using System.Xml;

namespace EvbeDex.ZallaLio.MailStore
{
	/// <summary>
	/// An outside POP3 mailbox whose mail POP retrieval fetches into a user's folder.
	/// </summary>
	[Serializable]
	public class PopAccount
	{
		public string guid = "";
		public string server = "";
		public int port = 110;
		public string userName = "";
		public string password = "";
		public bool leaveMailOnServer;
		public string downloadToFolder = "";
		public bool useAPOP;
		public bool useSSL;

		/// <summary>
		/// Writes a PopAccount element with each field as an attribute.
		/// </summary>
		public void SaveToXml(XmlWriter xmlWriter)
		{
			xmlWriter.WriteStartElement("PopAccount");
			foreach (FieldInfo field in typeof(PopAccount).GetFields())
				xmlWriter.WriteAttributeString(field.Name, Convert.ToString(field.GetValue(this), CultureInfo.InvariantCulture));
			xmlWriter.WriteEndElement();
		}

		/// <summary>
		/// Reads the PopAccount element the reader stands on; missing attributes keep their defaults.
		/// </summary>
		public static PopAccount LoadFromXml(XmlReader xmlReader)
		{
			PopAccount account = new PopAccount();
			foreach (FieldInfo field in typeof(PopAccount).GetFields())
			{
				string value = xmlReader.GetAttribute(field.Name);
				if (value != null)
					field.SetValue(account, Convert.ChangeType(value, field.FieldType, CultureInfo.InvariantCulture));
			}
			return account;
		}
	}
}
