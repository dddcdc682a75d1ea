using System;
using System.Collections.Generic;
using System.IO;
using System.Xml.Serialization;
using EvbeDex.ZallaLio.Remoting;

namespace EvbeDex.ZallaLio.MailStore
{
	/// <summary>
	/// A SyncML device of a user (keyed by DeviceID, the name the device gives): the state of each
	/// kind of sync and the mapping between the server's item ids and the device's. A user's
	/// devices are kept together in syncMLDevices.xml of the user's folder.
	/// </summary>
	[Serializable]
	public class SyncMLDevice
	{
		private static object fileLock = new object();

		[XmlIgnore]
		public string MailboxPath = "";

		public string DeviceID = "";
		public string Name = "";
		public string Type = "";
		public bool ConflictFavorsServer;
		public bool HaveDevInfo;
		public bool NextSyncFull;
		public string SmsAddress = "";
		public bool SmsEnabled;
		public DateTime LastCalSyncTimeUTC = DateTime.MinValue;
		public DateTime LastContactSyncTimeUTC = DateTime.MinValue;
		public DateTime LastNoteSyncTimeUTC = DateTime.MinValue;
		public DateTime LastTaskSyncTimeUTC = DateTime.MinValue;
		public string CalTX = "";
		public string ContactTX = "";
		public string NoteTX = "";
		public string TaskTX = "";
		public string CalSyncAnchor = "";
		public string ContactSyncAnchor = "";
		public string NoteSyncAnchor = "";
		public string TaskSyncAnchor = "";

		[XmlIgnore]
		public Dictionary<string, string> ZallaLioToDeviceMap = new Dictionary<string, string>();
		[XmlIgnore]
		public Dictionary<string, string> DeviceToZallaLioMap = new Dictionary<string, string>();
		[XmlIgnore]
		public Dictionary<string, GuidType> ZallaLioGuidType = new Dictionary<string, GuidType>();

		/// <summary>
		/// The id mappings as the file holds them, each "serverId|deviceId|type".
		/// </summary>
		public string[] Mappings
		{
			get
			{
				List<string> list = new List<string>();
				foreach (KeyValuePair<string, string> pair in ZallaLioToDeviceMap)
				{
					GuidType type;
					ZallaLioGuidType.TryGetValue(pair.Key, out type);
					list.Add(pair.Key + "|" + pair.Value + "|" + type);
				}
				return list.ToArray();
			}
			set
			{
				ZallaLioToDeviceMap = new Dictionary<string, string>();
				DeviceToZallaLioMap = new Dictionary<string, string>();
				ZallaLioGuidType = new Dictionary<string, GuidType>();
				if (value != null)
					foreach (string entry in value)
					{
						string[] parts = entry.Split('|');
						if (parts.Length != 3)
							continue;
						ZallaLioToDeviceMap[parts[0]] = parts[1];
						DeviceToZallaLioMap[parts[1]] = parts[0];
						ZallaLioGuidType[parts[0]] = (GuidType)Enum.Parse(typeof(GuidType), parts[2]);
					}
			}
		}

		public SyncMLDevice() { }

		/// <summary>
		/// The stored device of that id, or a new one when the user has none.
		/// </summary>
		public SyncMLDevice(string mailboxPath, string deviceID)
		{
			foreach (SyncMLDevice stored in GetAllDevices(mailboxPath))
				if (stored.DeviceID == deviceID)
					foreach (System.Reflection.FieldInfo field in typeof(SyncMLDevice).GetFields(System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.Instance))
						field.SetValue(this, field.GetValue(stored));
			MailboxPath = mailboxPath;
			DeviceID = deviceID;
		}

		private static string DevicesFile(string mailboxPath)
		{
			return Path.Combine(mailboxPath, "syncMLDevices.xml");
		}

		public static SyncMLDevice[] GetAllDevices(string mailboxPath)
		{
			lock (fileLock)
				return DataManager.LoadXml(DevicesFile(mailboxPath), typeof(SyncMLDevice[])) as SyncMLDevice[] ?? new SyncMLDevice[0];
		}

		/// <summary>
		/// Writes the device in place of the stored one of the same id.
		/// </summary>
		public void Save()
		{
			lock (fileLock)
			{
				List<SyncMLDevice> devices = new List<SyncMLDevice>(GetAllDevices(MailboxPath));
				devices.RemoveAll(delegate(SyncMLDevice d) { return d.DeviceID == DeviceID; });
				devices.Add(this);
				DataManager.SaveXml(DevicesFile(MailboxPath), devices.ToArray());
			}
		}

		public static void Delete(string mailboxPath, string deviceID)
		{
			lock (fileLock)
			{
				List<SyncMLDevice> devices = new List<SyncMLDevice>(GetAllDevices(mailboxPath));
				if (devices.RemoveAll(delegate(SyncMLDevice d) { return d.DeviceID == deviceID; }) > 0)
					DataManager.SaveXml(DevicesFile(mailboxPath), devices.ToArray());
			}
		}
	}
}
