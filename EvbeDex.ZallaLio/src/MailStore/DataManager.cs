using System;
using System.IO;

namespace EvbeDex.ZallaLio.MailStore
{
	/// <summary>
	/// The data folder and the files in it. The folder is taken from the ZALLALIO_DATA environment
	/// variable, else "Service" beside the program; it can be set before Mailman is first used.
	/// </summary>
	public class DataManager
	{
		public static string mailRootPath = DefaultRootPath();

		private static string DefaultRootPath()
		{
			string env = Environment.GetEnvironmentVariable("ZALLALIO_DATA");
			if (!string.IsNullOrEmpty(env))
				return env;
			return Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Service");
		}

		public static string SettingsFilePath { get { return Path.Combine(mailRootPath, "mailConfig.xml"); } }
		public static string DomainListFilePath { get { return Path.Combine(mailRootPath, "domainList.xml"); } }
		public static string DomainAliasesFilePath { get { return Path.Combine(mailRootPath, "domainAliases.xml"); } }
		public static string GlobalStatisticsDirectory { get { return Path.Combine(mailRootPath, "Stats"); } }
		public static string ScheduledReportsFilePath { get { return Path.Combine(mailRootPath, "scheduledReports.xml"); } }
		public static string ReportDefinitionsFolderPath { get { return Path.Combine(mailRootPath, "Reports"); } }
		public static string ClamConfigFilePath { get { return Path.Combine(mailRootPath, "clamd.conf"); } }
		public static string GreyListFilePath { get { return Path.Combine(mailRootPath, "greyList.dat"); } }
		public static string SMVersionsPath { get { return Path.Combine(mailRootPath, "versions.xml"); } }

		/// <summary>
		/// Puts a fully written temp file in place of the live file, keeping the live file's last
		/// copy as the backup.
		/// </summary>
		public static void CommitTempFile(string tempFile, string backupFile, string liveFile)
		{
			if (File.Exists(liveFile))
			{
				if (File.Exists(backupFile))
					File.Delete(backupFile);
				File.Move(liveFile, backupFile);
			}
			File.Move(tempFile, liveFile);
		}

		/// <summary>
		/// Writes an object to a file through XmlSerializer, by way of a temp file and a backup.
		/// </summary>
		public static void SaveXml(string path, object data)
		{
			string dir = Path.GetDirectoryName(path);
			if (!Directory.Exists(dir))
				Directory.CreateDirectory(dir);
			string temp = path + ".temp";
			System.Xml.Serialization.XmlSerializer ser = new System.Xml.Serialization.XmlSerializer(data.GetType());
			// line breaks inside values are written as character references, so that text such
			// as iCalendar data reads back with its CRLFs
			System.Xml.XmlWriterSettings xmlSettings = new System.Xml.XmlWriterSettings();
			xmlSettings.Indent = true;
			xmlSettings.NewLineHandling = System.Xml.NewLineHandling.Entitize;
			using (StreamWriter writer = new StreamWriter(temp, false, System.Text.Encoding.UTF8))
			using (System.Xml.XmlWriter xmlWriter = System.Xml.XmlWriter.Create(writer, xmlSettings))
				ser.Serialize(xmlWriter, data);
			CommitTempFile(temp, path + ".bak", path);
		}

		/// <summary>
		/// A deep copy of an object by way of its XML form.
		/// </summary>
		public static object CloneXml(object data)
		{
			System.Xml.Serialization.XmlSerializer ser = new System.Xml.Serialization.XmlSerializer(data.GetType());
			StringWriter writer = new StringWriter();
			ser.Serialize(writer, data);
			return ser.Deserialize(new StringReader(writer.ToString()));
		}

		/// <summary>
		/// Reads an object written by SaveXml; null when the file is missing or unreadable.
		/// </summary>
		public static object LoadXml(string path, Type type)
		{
			foreach (string file in new string[] { path, path + ".bak" })
			{
				if (!File.Exists(file))
					continue;
				try
				{
					System.Xml.Serialization.XmlSerializer ser = new System.Xml.Serialization.XmlSerializer(type);
					using (StreamReader reader = new StreamReader(file))
						return ser.Deserialize(reader);
				}
				catch { }
			}
			return null;
		}
	}
}
