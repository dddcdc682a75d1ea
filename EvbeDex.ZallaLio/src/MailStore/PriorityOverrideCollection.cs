using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Xml;

namespace EvbeDex.ZallaLio.MailStore
{
	/// <summary>
	/// The delivery priorities set for particular sender addresses, kept in priorityOverrides.xml
	/// in the data folder.
	/// </summary>
	public class PriorityOverrideCollection
	{
		private Dictionary<string, PriorityOverride> overrides = new Dictionary<string, PriorityOverride>();

		private static string FilePath { get { return Path.Combine(DataManager.mailRootPath, "priorityOverrides.xml"); } }

		public PriorityOverride[] PriorityOverrides
		{
			get { lock (overrides) return new List<PriorityOverride>(overrides.Values).ToArray(); }
		}

		public PriorityOverride GetPriorityOverride(string address)
		{
			PriorityOverride po;
			lock (overrides)
				overrides.TryGetValue(PriorityOverride.GetHashKey(address ?? ""), out po);
			return po;
		}

		public void AddPriorityOverride(PriorityOverride po)
		{
			lock (overrides)
				overrides[po.GetHashKey()] = po;
		}

		public void UpdatePriorityOverride(PriorityOverride po)
		{
			AddPriorityOverride(po);
		}

		public void RemovePriorityOverride(string address)
		{
			lock (overrides)
				overrides.Remove(PriorityOverride.GetHashKey(address ?? ""));
		}

		public void Load()
		{
			if (!File.Exists(FilePath))
				return;
			XmlTextReader reader = new XmlTextReader(FilePath);
			reader.XmlResolver = null;
			try
			{
				while (reader.Read())
				{
					PriorityOverride po;
					if (reader.NodeType == XmlNodeType.Element && reader.Name.ToLowerInvariant() == "priorityoverride" && PriorityOverride.LoadFromXml(reader, out po))
						AddPriorityOverride(po);
				}
			}
			finally
			{
				reader.Close();
			}
		}

		public void Save()
		{
			string temp = FilePath + ".temp";
			XmlTextWriter writer = new XmlTextWriter(temp, Encoding.UTF8);
			writer.Formatting = Formatting.Indented;
			writer.WriteStartDocument();
			writer.WriteStartElement("PriorityOverrides");
			foreach (PriorityOverride po in PriorityOverrides)
				po.SaveToXml(writer);
			writer.WriteEndElement();
			writer.WriteEndDocument();
			writer.Close();
			DataManager.CommitTempFile(temp, FilePath + ".bak", FilePath);
		}
	}
}
