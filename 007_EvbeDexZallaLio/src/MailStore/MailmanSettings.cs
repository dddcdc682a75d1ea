using System;
using System.Collections.Generic;
using System.IO;
using System.Xml.Serialization;

namespace EvbeDex.ZallaLio.MailStore
{
	/// <summary>
	/// The server's global settings, kept in mailConfig.xml in the data folder. A fresh folder
	/// starts from the values below.
	/// </summary>
	[Serializable]
	public class MailmanSettings
	{
		public string sysAdminUserName = "admin";
		public string sysAdminPassword = "admin";
		public string hostName = "localhost";
		public string logPath = "";
		public string spoolPath = "";
		public int smtpLogLevel = 100;
		public int popLogLevel = 100;
		public int imapLogLevel = 100;
		public int deliveryLogLevel = 100;
		public int popRetrievalLogLevel = 100;
		public int LDAP_LogLevel = 100;
		public int eventsLogLevel = 100;
		public int syncMLLogLevel = 100;
		public int messageIDLogLevel = 100;
		public int LogLevel = 100;

		/// <summary>
		/// Fills the paths left empty with folders of the data folder.
		/// </summary>
		public void SetDefaultPaths()
		{
			if (string.IsNullOrEmpty(logPath))
				logPath = Path.Combine(DataManager.mailRootPath, "Logs");
			if (string.IsNullOrEmpty(spoolPath))
				spoolPath = Path.Combine(DataManager.mailRootPath, "Spool");
		}

		public static MailmanSettings Load()
		{
			MailmanSettings settings = DataManager.LoadXml(DataManager.SettingsFilePath, typeof(MailmanSettings)) as MailmanSettings;
			if (settings == null)
				settings = new MailmanSettings();
			settings.SetDefaultPaths();
			return settings;
		}

		public void Save()
		{
			DataManager.SaveXml(DataManager.SettingsFilePath, this);
		}
	}
}
