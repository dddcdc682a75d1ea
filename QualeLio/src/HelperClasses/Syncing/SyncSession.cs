/*
 * Holds the state of one device's sync session: device identity, authentication result and the
 * signed-in user. It also keeps current and last sync times per data type, pending items, change
 * counts, and alerts keyed by target URI. Device settings load lazily from the remote store once a
 * user is attached, and stay cached until replaced through the setter. Alert and SyncItem are
 * plain data holders used by the session.
 */
using System;
using System.Collections.Generic;
using EvbeDex.ZallaLio.Remoting;
using EvbeDex.Common.Xml;
using EvbeDex.Common;

namespace QualeLio.HelperClasses.Syncing
{
	public class SyncSession
	{
        public string DeviceName;
        public string Password = string.Empty;
        private SyncMLDevice _deviceSettings;
        public string SessionID;
        public DateTime LastAccessed = DateTime.UtcNow;
        public DateTime CurrentCalSyncTimeUTC = DateTime.MinValue;
        public DateTime CurrentContactSyncTimeUTC = DateTime.MinValue;
        public DateTime CurrentNoteSyncTimeUTC = DateTime.MinValue;
        public DateTime CurrentTaskSyncTimeUTC = DateTime.MinValue;
        /// <summary>
        /// The Last* times start at DateTime.MaxValue and the Current* times at DateTime.MinValue,
        /// not at the current time.
        /// </summary>
        public DateTime LastCalSyncTimeUTC = DateTime.MaxValue;
        public DateTime LastContactSyncTimeUTC = DateTime.MaxValue;
        public DateTime LastNoteSyncTimeUTC = DateTime.MaxValue;
        public DateTime LastTaskSyncTimeUTC = DateTime.MaxValue;
        public List<SyncItem> pendingSyncItems = new List<SyncItem>();
        private Dictionary<string, Alert> _alerts;
        public bool Authenticated;
        public UserData MemberInfo = UserData.Empty;
        public Dictionary<string, int> NumberOfChanges = new Dictionary<string, int>();

        public SyncSession()
		{
            _alerts = new Dictionary<string, Alert>();
		}

        /// <summary>
        /// On first read after MemberInfo is set, the settings are fetched by device name. While
        /// MemberInfo is still UserData.Empty the getter returns null and caches nothing, so a read
        /// after login still fetches. A null fetch result is not cached either and is fetched again
        /// on the next read.
        /// </summary>
        public SyncMLDevice DeviceSettings
        {
            get
            {
                if (_deviceSettings == null)
                {
                    if (MemberInfo == UserData.Empty)
                        return null;
                    _deviceSettings = RemoteWrapper.GetSyncMLDevice(MemberInfo, MemberInfo.domain, MemberInfo.userName, DeviceName);
                }
                return _deviceSettings;
            }
            set { _deviceSettings = value; }
        }

        /// <summary>
        /// Alerts are keyed by targetURI, so adding a second alert for the same target replaces the
        /// first.
        /// </summary>
        public void AddAlert(Alert al)
        {
            _alerts[al.targetURI] = al;
        }

        /// <summary>
        /// A target with no alert is ignored rather than raising an error.
        /// </summary>
        public void RemoveAlert(string targetURI)
        {
            if (_alerts.ContainsKey(targetURI))
                _alerts.Remove(targetURI);
        }

        /// <summary>
        /// A target with no alert yields null.
        /// </summary>
        public Alert GetAlert(string targetURI)
        {
            if (_alerts.ContainsKey(targetURI))
                return _alerts[targetURI];
            else
                return null;
        }

        /// <summary>
        /// Returns a new list, so callers can change it without touching the session's dictionary;
        /// the Alert objects themselves are shared.
        /// </summary>
        public List<Alert> GetAlerts()
        {
            List<Alert> alerts = new List<Alert>();
            foreach (Alert a in _alerts.Values)
            {
                alerts.Add(a);
            }
            return alerts;
        }
        
	}

    public class Alert
    {
        public int commandID;
        public string syncType = "";
        public string targetURI = "";
        public string sourceURI = "";
        public SyncAnchor synAnchor;
        public SyncBase syncBase;

        /// <summary>
        /// Only the anchor is created; syncBase stays null until assigned.
        /// </summary>
        public Alert()
        {
            synAnchor = new SyncAnchor();
        }
    }

    public class SyncItem
    {
        public string targetURI = string.Empty;
        public string sourceURI = string.Empty;
        public string text = string.Empty;

        public SyncItem(string text, string target, string source)
        {
            this.text = text;
            this.targetURI = target;
            this.sourceURI = source;
        }
    }
}
