using System;
using System.Collections.Generic;

namespace EvbeDex.ZallaLio.Remoting
{
	/// <summary>
	/// A SyncML device of a user: its settings, the state of each kind of sync and the mapping
	/// between the server's item ids and the device's.
	/// </summary>
	[Serializable]
	public class SyncMLDevice
	{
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

		// content types the device takes for each kind of item
		public string CalTX = "";
		public string ContactTX = "";
		public string NoteTX = "";
		public string TaskTX = "";

		public string CalSyncAnchor = "";
		public string ContactSyncAnchor = "";
		public string NoteSyncAnchor = "";
		public string TaskSyncAnchor = "";

		public Dictionary<string, string> ZallaLioToDeviceMap = new Dictionary<string, string>();
		public Dictionary<string, string> DeviceToZallaLioMap = new Dictionary<string, string>();
		public Dictionary<string, GuidType> ZallaLioGuidType = new Dictionary<string, GuidType>();

		/// <summary>
		/// The time of the latest sync of any kind.
		/// </summary>
		public DateTime LastSyncTimeUTC
		{
			get
			{
				DateTime last = LastCalSyncTimeUTC;
				if (LastContactSyncTimeUTC > last) last = LastContactSyncTimeUTC;
				if (LastNoteSyncTimeUTC > last) last = LastNoteSyncTimeUTC;
				if (LastTaskSyncTimeUTC > last) last = LastTaskSyncTimeUTC;
				return last;
			}
		}

		/// <summary>
		/// Maps a server item id to a device item id, replacing any mapping of either.
		/// </summary>
		public void AddMapping(string smGuid, string deviceGuid, GuidType type)
		{
			DeleteMappingBySMGuid(smGuid);
			DeleteMappingByDeviceGuid(deviceGuid);
			ZallaLioToDeviceMap[smGuid] = deviceGuid;
			DeviceToZallaLioMap[deviceGuid] = smGuid;
			ZallaLioGuidType[smGuid] = type;
		}

		/// <summary>
		/// The device's id for a server item id, or null when the item is not mapped.
		/// </summary>
		public string GetDeviceGuid(string smGuid)
		{
			string deviceGuid;
			if (smGuid != null && ZallaLioToDeviceMap.TryGetValue(smGuid, out deviceGuid))
				return deviceGuid;
			return null;
		}

		/// <summary>
		/// The server's id for a device item id, or null when the item is not mapped.
		/// </summary>
		public string GetZallaLioGuid(string deviceGuid)
		{
			string smGuid;
			if (deviceGuid != null && DeviceToZallaLioMap.TryGetValue(deviceGuid, out smGuid))
				return smGuid;
			return null;
		}

		public void DeleteMappingBySMGuid(string smGuid)
		{
			string deviceGuid = GetDeviceGuid(smGuid);
			if (deviceGuid == null)
				return;
			ZallaLioToDeviceMap.Remove(smGuid);
			DeviceToZallaLioMap.Remove(deviceGuid);
			ZallaLioGuidType.Remove(smGuid);
		}

		public void DeleteMappingByDeviceGuid(string deviceGuid)
		{
			string smGuid = GetZallaLioGuid(deviceGuid);
			if (smGuid == null)
				return;
			DeleteMappingBySMGuid(smGuid);
		}

		/// <summary>
		/// The server item ids mapped for one kind of item.
		/// </summary>
		public List<string> ListGuidsByType(GuidType type)
		{
			List<string> guids = new List<string>();
			foreach (KeyValuePair<string, GuidType> pair in ZallaLioGuidType)
				if (pair.Value == type)
					guids.Add(pair.Key);
			return guids;
		}
	}
}
