/*
 * Serves a mail server's remote administration calls: MIME type lookup, last-login reports, SyncML
 * device records, calendars, tasks, RSS feeds, aliases and domains. Most methods first validate
 * the session string through RemoteSecurity and throw SessionTimeOutException when it fails, then
 * resolve the domain and user through the shared mailman object. Read methods copy each field from
 * a MailStore object into the matching Remoting type, so callers receive Remoting types rather
 * than MailStore ones. Update methods load the stored object, clear its list, rebuild it from the
 * caller's data and call Save, so every update replaces the stored data as a whole rather than
 * merging into it.
 */
using System;
using System.Security.Permissions;

using Microsoft.Win32;
using System.Collections;
using System.Collections.Generic;
using System.Management;
using System.Net;
using System.IO;

using EvbeDex.Common;
using EvbeDex.ZallaLio.MailStore;
using EvbeDex.ZallaLio.MailStore.Calendaring;

namespace EvbeDex.ZallaLio.Remoting
{
	public partial class Mail : System.MarshalByRefObject, IMail
	{
		// mailman: Mail.cs holds it (Mailman.Get())

		public string GetMIMEType(string fileExt)
		{
			// A null extension throws here, before either lookup, because Length is read outside
			// the try blocks; an empty string skips both lookups and gets the default type.
			if(fileExt.Length > 0) 
			{
				// First pass: read the "Content Type" value under HKEY_CLASSES_ROOT\<ext>. If the
				// extension key is missing, OpenSubKey returns null and GetValue throws; the empty
				// catch sends control on to the second pass.
				try 
				{
					RegistryPermission r = new RegistryPermission(RegistryPermissionAccess.Read, @"\\HKEY_CLASSES_ROOT");

					RegistryKey rootKey = Registry.ClassesRoot;
					RegistryKey suffixKey = rootKey.OpenSubKey(fileExt);

					// The "" default makes a missing value come back as an empty string, so the
					// check below falls through to the second pass rather than returning nothing.
					string mt = suffixKey.GetValue("Content Type", "").ToString();
					if(mt.Length > 0) 
					{
						return mt;
					}
				}
				catch {}

				// Second pass: scan every subkey of MIME\Database\Content Type and return the
				// first whose "Extension" value equals fileExt.
				try 
				{
					RegistryPermission r = new RegistryPermission(RegistryPermissionAccess.Read, @"\\HKEY_CLASSES_ROOT");

					RegistryKey rootKey = Registry.ClassesRoot;
					RegistryKey contentTypesKey = rootKey.OpenSubKey(@"MIME\Database\Content Type");

					// The match uses string ==, so it is case-sensitive: ".TXT" does not match a
					// stored ".txt". Any exception inside the loop abandons the rest of the scan
					// and falls through to the default.
					foreach(string contentType in contentTypesKey.GetSubKeyNames()) 
					{
						RegistryKey typeKey = rootKey.OpenSubKey(@"MIME\Database\Content Type\" + contentType);

						if((string)typeKey.GetValue("Extension") == fileExt)
						{
							return contentType;
						}
					}
				}
				catch {}
			}
			// Reached when the extension is empty, neither pass matched, or both passes threw.
			return "application/octet-stream";
		}

		#region Reporting
		/// <summary>
		/// Builds the login report from mailman.LastLoginTimes for the given start time and returns
		/// one Remoting LastLoginUser per store entry, in the same order.
		/// </summary>
		public LastLoginUser[] GetLastLoginTimes(string sessionStr, System.DateTime start)
		{
			if(!RemoteSecurity.IsSessionValid(sessionStr))
				throw new SessionTimeOutException();
			EvbeDex.ZallaLio.MailStore.LastLoginUser[] llu = mailman.LastLoginTimes.Report(start);
			// The result array is sized from the store report, so the index counter fills it
			// exactly: a report of 3 entries fills slots 0, 1 and 2.
			LastLoginUser[] remllu = new LastLoginUser[llu.Length];
			int count = 0;
			foreach(EvbeDex.ZallaLio.MailStore.LastLoginUser ull in llu)
			{
				remllu[count++] = new LastLoginUser(ull.user, ull.time); 
			}
			return remllu;
		}

		#endregion // Reporting

		#region SyncML
		
		/// <summary>
		/// Returns one Remoting SyncMLDevice per device stored under the user's mailbox path. An
		/// unknown domain throws, but a known domain with an unknown user returns null.
		/// </summary>
		public SyncMLDevice[] GetSyncMLDevices(string sessionStr, string domainName, string userName)
		{
			EvbeDex.ZallaLio.MailStore.User user = null;
			EvbeDex.ZallaLio.MailStore.SyncMLDevice[] smd = null;
			
			if(!RemoteSecurity.IsSessionValid(sessionStr))
				throw new SessionTimeOutException();

			EvbeDex.ZallaLio.MailStore.Domain domain = null;
			if(!mailman.GetDomain(domainName, out domain))
				throw new System.Exception("Domain does not exist.");

			if(!mailman.GetUser(domainName, userName, ref user))
				return null;

			// Devices are found from the user's MailboxPath, so the user lookup above must succeed
			// before this line runs.
			smd = EvbeDex.ZallaLio.MailStore.SyncMLDevice.GetAllDevices(user.MailboxPath);

			List<SyncMLDevice> remotingList = new List<SyncMLDevice>();
			// Each store device is copied field by field into a new Remoting object. A field added
			// to SyncMLDevice must also be added here, in GetSyncMLDevice and in SetSyncMLDevice.
			foreach(EvbeDex.ZallaLio.MailStore.SyncMLDevice dev in smd)
			{
				SyncMLDevice remotingDev = new SyncMLDevice();
				remotingDev.ConflictFavorsServer = dev.ConflictFavorsServer;
				remotingDev.DeviceID = dev.DeviceID;
				remotingDev.LastCalSyncTimeUTC = dev.LastCalSyncTimeUTC;
				remotingDev.LastContactSyncTimeUTC = dev.LastContactSyncTimeUTC;
				remotingDev.LastNoteSyncTimeUTC = dev.LastNoteSyncTimeUTC;
				remotingDev.LastTaskSyncTimeUTC = dev.LastTaskSyncTimeUTC;
				remotingDev.Name = dev.Name;
				remotingDev.HaveDevInfo = dev.HaveDevInfo;
				remotingDev.CalTX = dev.CalTX;
				remotingDev.ContactTX = dev.ContactTX;
				remotingDev.NoteTX = dev.NoteTX;
				remotingDev.TaskTX = dev.TaskTX;
				remotingDev.NextSyncFull = dev.NextSyncFull;
				remotingDev.SmsAddress = dev.SmsAddress;
				remotingDev.SmsEnabled = dev.SmsEnabled;
				remotingDev.CalSyncAnchor = dev.CalSyncAnchor;
				remotingDev.ContactSyncAnchor = dev.ContactSyncAnchor;
				remotingDev.NoteSyncAnchor = dev.NoteSyncAnchor;
				remotingDev.TaskSyncAnchor = dev.TaskSyncAnchor;
				remotingDev.Type = dev.Type;
				remotingDev.ZallaLioToDeviceMap = dev.ZallaLioToDeviceMap;
				remotingDev.ZallaLioGuidType = dev.ZallaLioGuidType;
				remotingDev.DeviceToZallaLioMap = dev.DeviceToZallaLioMap;
				remotingList.Add(remotingDev);
			}
			return remotingList.ToArray();
		}

		/// <summary>
		/// Returns a single device built from the user's mailbox path and the device name. It
		/// returns null when the user is unknown and throws when the domain is unknown.
		/// </summary>
		public SyncMLDevice GetSyncMLDevice(string sessionStr, string domainName, string userName, string deviceName)
		{
			EvbeDex.ZallaLio.MailStore.User user = null;
			EvbeDex.ZallaLio.MailStore.SyncMLDevice device = null;

			if(!RemoteSecurity.IsSessionValid(sessionStr))
				throw new SessionTimeOutException();

			EvbeDex.ZallaLio.MailStore.Domain domain = null;
			if(!mailman.GetDomain(domainName, out domain))
				throw new System.Exception("Domain does not exist.");

			if(!mailman.GetUser(domainName, userName, ref user))
				return null;

			// The store device is constructed directly from the path and name; this method does
			// not check whether such a device already exists.
			device = new EvbeDex.ZallaLio.MailStore.SyncMLDevice(user.MailboxPath, deviceName);
			SyncMLDevice remotingDev = new SyncMLDevice();
			remotingDev.ConflictFavorsServer = device.ConflictFavorsServer;
			remotingDev.DeviceID = device.DeviceID;
			remotingDev.LastCalSyncTimeUTC = device.LastCalSyncTimeUTC;
			remotingDev.LastContactSyncTimeUTC = device.LastContactSyncTimeUTC;
			remotingDev.LastNoteSyncTimeUTC = device.LastNoteSyncTimeUTC;
			remotingDev.LastTaskSyncTimeUTC = device.LastTaskSyncTimeUTC;
			remotingDev.Name = device.Name;
			remotingDev.HaveDevInfo = device.HaveDevInfo;
			remotingDev.CalTX = device.CalTX;
			remotingDev.ContactTX = device.ContactTX;
			remotingDev.NoteTX = device.NoteTX;
			remotingDev.TaskTX = device.TaskTX;
			remotingDev.NextSyncFull = device.NextSyncFull;
			remotingDev.CalSyncAnchor = device.CalSyncAnchor;
			remotingDev.ContactSyncAnchor = device.ContactSyncAnchor;
			remotingDev.NoteSyncAnchor = device.NoteSyncAnchor;
			remotingDev.TaskSyncAnchor = device.TaskSyncAnchor;
			remotingDev.SmsAddress = device.SmsAddress;
			remotingDev.SmsEnabled = device.SmsEnabled;
			remotingDev.Type = device.Type;
			remotingDev.ZallaLioToDeviceMap = device.ZallaLioToDeviceMap;
			remotingDev.ZallaLioGuidType = device.ZallaLioGuidType;
			remotingDev.DeviceToZallaLioMap = device.DeviceToZallaLioMap;
			return remotingDev;
		}
		
		/// <summary>
		/// Removes the named device from the user's mailbox path. It returns quietly when the user
		/// is unknown but throws when the domain is unknown.
		/// </summary>
		public void DeleteSyncMLDevice(string sessionStr, string domainName, string userName, string deviceName)
		{
			EvbeDex.ZallaLio.MailStore.User user = null;
			
			if(!RemoteSecurity.IsSessionValid(sessionStr))
				throw new SessionTimeOutException();

			EvbeDex.ZallaLio.MailStore.Domain domain = null;
			if(!mailman.GetDomain(domainName, out domain))
				throw new System.Exception("Domain does not exist.");

			if(!mailman.GetUser(domainName, userName, ref user))
				return;

			EvbeDex.ZallaLio.MailStore.SyncMLDevice.Delete(user.MailboxPath, deviceName);
		}

		/// <summary>
		/// Writes one line to mailman.syncMLLog, with the email address in brackets before the
		/// text. The session string and device are not read here.
		/// </summary>
		public void AddSyncMLLog(string sessionStr, string emailAddress, SyncMLDevice device, string text, int logLevel)
		{
			try 
			{
				// logLevel is cast straight to LogLevels, so an integer with no named member is
				// passed through unchanged. Any exception from the log is swallowed and the call
				// simply returns.
				mailman.syncMLLog.Add("[" + emailAddress + "] " + text, (EvbeDex.ZallaLio.MailStore.LogLevels)logLevel);
			}
			catch {}
			return;
		}
		
		/// <summary>
		/// Writes the caller's device fields onto the store device for this user and device name,
		/// then persists it with Save.
		/// </summary>
		public void SetSyncMLDevice(string sessionStr, string domainName, string userName, string deviceName, SyncMLDevice device)
		{
			EvbeDex.ZallaLio.MailStore.User user = null;
			EvbeDex.ZallaLio.MailStore.SyncMLDevice dev = null;

			if(!RemoteSecurity.IsSessionValid(sessionStr))
				throw new SessionTimeOutException();

			EvbeDex.ZallaLio.MailStore.Domain domain = null;
			if(!mailman.GetDomain(domainName, out domain))
				throw new System.Exception("Domain does not exist.");

			if(!mailman.GetUser(domainName, userName, ref user))
				return;

			// The store object is created from the mailbox path and deviceName. DeviceID is not
			// among the fields copied below, so it keeps whatever value the store object holds.
			dev = new EvbeDex.ZallaLio.MailStore.SyncMLDevice(user.MailboxPath, deviceName);
			dev.ConflictFavorsServer = device.ConflictFavorsServer;
			dev.LastCalSyncTimeUTC = device.LastCalSyncTimeUTC;
			dev.LastContactSyncTimeUTC = device.LastContactSyncTimeUTC;
			dev.LastNoteSyncTimeUTC = device.LastNoteSyncTimeUTC;
			dev.LastTaskSyncTimeUTC = device.LastTaskSyncTimeUTC;
			dev.Name = device.Name;
			dev.CalSyncAnchor = device.CalSyncAnchor;
			dev.ContactSyncAnchor = device.ContactSyncAnchor;
			dev.NoteSyncAnchor = device.NoteSyncAnchor;
			dev.TaskSyncAnchor = device.TaskSyncAnchor;
			dev.NextSyncFull = device.NextSyncFull;
			dev.HaveDevInfo = device.HaveDevInfo;
			dev.CalTX = device.CalTX;
			dev.ContactTX = device.ContactTX;
			dev.NoteTX = device.NoteTX;
			dev.TaskTX = device.TaskTX;
			dev.SmsAddress = device.SmsAddress;
			dev.SmsEnabled = device.SmsEnabled;
			dev.ZallaLioGuidType = device.ZallaLioGuidType;
			dev.Type = device.Type;
			dev.ZallaLioToDeviceMap = device.ZallaLioToDeviceMap;
			dev.DeviceToZallaLioMap = device.DeviceToZallaLioMap;
			// Nothing is persisted until Save runs; an exception in any assignment above leaves
			// the stored device unchanged.
			dev.Save();
		}

		#endregion // SyncML

		#region Calendaring

		/// <summary>
		/// Returns the named calendar's events and reminder state as Remoting types, and flags the
		/// user's reminders on the domain whenever the calendar has at least one event.
		/// </summary>
		public EvbeDex.ZallaLio.Remoting.CalendarData GetCalendarEvents(string sessionStr, string domainName, string userName, string calendarName)
		{
			EvbeDex.ZallaLio.MailStore.User user = null;
			EvbeDex.ZallaLio.MailStore.Calendaring.CalendarData data = null;

			if(!RemoteSecurity.IsSessionValid(sessionStr))
				throw new SessionTimeOutException();

			EvbeDex.ZallaLio.MailStore.Domain domain = null;
			if(!mailman.GetDomain(domainName, out domain))
				throw new System.Exception("Domain does not exist.");

			if(!mailman.GetUser(domainName, userName, ref user))
				return null;

			// GetCalendarEventList is called with the caller's calendar name; the loop below reads
			// data.Events without a null check on data.
			data = user.GetCalendarEventList(calendarName);

			EvbeDex.ZallaLio.Remoting.CalendarData remData = new EvbeDex.ZallaLio.Remoting.CalendarData();

			bool needsRefresh = false;
			foreach(EvbeDex.ZallaLio.MailStore.Calendaring.CalendarEventData ev in data.Events)
			{
				EvbeDex.ZallaLio.Remoting.CalendarEventData calD = new CalendarEventData();
				calD.UID = ev.UID;
				calD.Data = ev.Data;
				calD.NextEvent = ev.NextEvent;
				calD.Accepted = ev.Accepted;
				calD.LastModifiedUTC = ev.LastModifiedUTC;
				calD.DataVersion = ev.DataVersion;
				// Becomes true on the first event, so any non-empty calendar triggers the refresh.
				// For example, 2 events give SetUsersReminders(userName, true), while 0 events
				// give no call.
				needsRefresh = true;
				remData.Events.Add(calD);
			}
			if(needsRefresh)
				domain.SetUsersReminders(user.UserName, needsRefresh);

			remData.Name = data.Name;
			remData.LastReminderCheck = data.LastReminderCheck;
			remData.ActiveReminders = data.ActiveReminders;
			return remData;
		}

		/// <summary>
		/// Replaces the named calendar's metadata and its whole event list with the caller's data,
		/// then saves it.
		/// </summary>
		public void UpdateCalendarEvents(string sessionStr, string domainName, string userName, string calendarName, EvbeDex.ZallaLio.Remoting.CalendarData data)
		{
			if(!RemoteSecurity.IsSessionValid(sessionStr))
				throw new SessionTimeOutException();
			EvbeDex.ZallaLio.MailStore.User user = null;

			EvbeDex.ZallaLio.MailStore.Domain domain = null;
			if(!mailman.GetDomain(domainName, out domain))
				throw new System.Exception("Domain does not exist.");

			if(!mailman.GetUser(domainName, userName, ref user))
				return;

			// The stored list is loaded first so that Save writes back to the same calendar that
			// GetCalendarEventList resolves for this name.
			EvbeDex.ZallaLio.MailStore.Calendaring.CalendarData calData = user.GetCalendarEventList(calendarName);

			calData.Name = data.Name;
			calData.LastReminderCheck = data.LastReminderCheck;
			calData.ActiveReminders = data.ActiveReminders;

			// Clearing the list before the loop makes this a full replacement: events the caller
			// left out are gone after Save. An empty incoming list empties the calendar.
			calData.Events.Clear();
			bool needsRefresh = false;
			foreach(EvbeDex.ZallaLio.Remoting.CalendarEventData ev in data.Events)
			{
				EvbeDex.ZallaLio.MailStore.Calendaring.CalendarEventData calD = new EvbeDex.ZallaLio.MailStore.Calendaring.CalendarEventData();
				calD.UID = ev.UID;
				calD.Data = ev.Data;
				calD.Accepted = ev.Accepted;
				calD.NextEvent = ev.NextEvent;
				calD.LastModifiedUTC = ev.LastModifiedUTC;
				calD.DataVersion = ev.DataVersion;
				needsRefresh = true;
				calData.Events.Add(calD);
			}
			// Reminders are refreshed only when at least one event was written. For example, 3
			// incoming events store 3 events and call SetUsersReminders(userName, true).
			if(needsRefresh)
				domain.SetUsersReminders(user.UserName, needsRefresh);
			calData.Save();
		}

		/// <summary>
		/// Loads the calendar lookup file from the mail root path and returns its entries keyed by
		/// guid. This method takes no session string.
		/// </summary>
		public EvbeDex.ZallaLio.Remoting.CalendarLookup GetCalendarLookup()
		{
			EvbeDex.ZallaLio.MailStore.Calendaring.CalendarLookup calLookup = new EvbeDex.ZallaLio.MailStore.Calendaring.CalendarLookup();
			calLookup.ConfigPath = DataManager.mailRootPath;
			calLookup.Load();
			
			EvbeDex.ZallaLio.Remoting.CalendarLookup remCalLookup = new EvbeDex.ZallaLio.Remoting.CalendarLookup();
			foreach(EvbeDex.ZallaLio.MailStore.Calendaring.CalendarLookupData lookup in calLookup.Lookup)
			{
				EvbeDex.ZallaLio.Remoting.CalendarLookupData remCalLkData = new CalendarLookupData();
				remCalLkData.guid = lookup.guid;
				remCalLkData.calendarName = lookup.calendarName;
				remCalLkData.password = lookup.password;
				remCalLkData.userName = lookup.userName;
				remCalLkData.lastAccessed = lookup.lastAccessed;
				remCalLkData.shareOwner = lookup.shareOwner;
				remCalLkData.type = lookup.type;
				// Entries are stored by indexer, so a guid that appears twice keeps the later
				// entry and the result holds one entry per distinct guid.
				remCalLookup.Lookup[remCalLkData.guid] = remCalLkData;
			}
			return remCalLookup;
		}

		/// <summary>
		/// Replaces the whole calendar lookup store with the caller's entries and saves it to the
		/// mail root path.
		/// </summary>
		public void UpdateCalendarLookup(string sessionStr, EvbeDex.ZallaLio.Remoting.CalendarLookup data)
		{
			if(!RemoteSecurity.IsSessionValid(sessionStr))
				throw new SessionTimeOutException();

			EvbeDex.ZallaLio.MailStore.Calendaring.CalendarLookup calLookup = new EvbeDex.ZallaLio.MailStore.Calendaring.CalendarLookup();
			calLookup.ConfigPath = DataManager.mailRootPath;
			// Load runs before Clear, so the loaded entries are dropped; the saved lookup holds
			// exactly the entries in data.Lookup.
			calLookup.Load();
			calLookup.Lookup.Clear();
			
			// Update lookup
			EvbeDex.ZallaLio.Remoting.CalendarLookupData remCalData;
			EvbeDex.ZallaLio.MailStore.Calendaring.CalendarLookupData calData;
			// Entries are added in the order of the dictionary's keys. Each value is cast to
			// Remoting CalendarLookupData, so a value of any other type throws
			// InvalidCastException before Save runs.
			foreach(string guid in data.Lookup.Keys)
			{
				remCalData = (EvbeDex.ZallaLio.Remoting.CalendarLookupData)data.Lookup[guid];
				calData = new EvbeDex.ZallaLio.MailStore.Calendaring.CalendarLookupData();
				calData.guid = remCalData.guid;
				calData.calendarName = remCalData.calendarName;
				calData.password = remCalData.password;
				calData.userName = remCalData.userName;
				calData.lastAccessed = remCalData.lastAccessed;
				calData.shareOwner = remCalData.shareOwner;
				calData.type = remCalData.type;
				calLookup.Lookup.Add(calData);
			}
			calLookup.Save();
		}
		#endregion // Calendaring

		#region Tasks

		/// <summary>
		/// Returns the named task list as Remoting types. Unlike the calendar read, it does not
		/// check the domain first and does not touch reminders; an unknown user returns null.
		/// </summary>
		public EvbeDex.ZallaLio.Remoting.TaskData GetTasks(string sessionStr, string domainName, string userName, string taskName)
		{
			EvbeDex.ZallaLio.MailStore.User user = null;
			EvbeDex.ZallaLio.MailStore.TaskData data = null;

			if(!RemoteSecurity.IsSessionValid(sessionStr))
				throw new SessionTimeOutException();

			if(!mailman.GetUser(domainName, userName, ref user))
				return null;

			data = user.GetTaskList(taskName);

			EvbeDex.ZallaLio.Remoting.TaskData remData = new TaskData();
			foreach(EvbeDex.ZallaLio.MailStore.TaskEventData ev in data.Events)
			{
				EvbeDex.ZallaLio.Remoting.TaskEventData tskD = new TaskEventData();
				tskD.UID = ev.UID;
				tskD.Data = ev.Data;
				tskD.NextEvent = ev.NextEvent;
				tskD.LastModifiedUTC = ev.LastModifiedUTC;
				tskD.DataVersion = ev.DataVersion;
				remData.Events.Add(tskD);
			}
			remData.Name = data.Name;
			remData.ActiveReminders = data.ActiveReminders;
			remData.LastReminderCheck = data.LastReminderCheck;
			return remData;
		}

		/// <summary>
		/// Replaces the named task list's metadata and events with the caller's data, flags
		/// reminders when any events were written, then saves.
		/// </summary>
		public void UpdateTasks(string sessionStr, string domainName, string userName, string taskName, EvbeDex.ZallaLio.Remoting.TaskData data)
		{
			if(!RemoteSecurity.IsSessionValid(sessionStr))
				throw new SessionTimeOutException();

			EvbeDex.ZallaLio.MailStore.User user = null;
			EvbeDex.ZallaLio.MailStore.Domain domain = null;
			if(!mailman.GetDomain(domainName, out domain))
				throw new System.Exception("Domain does not exist.");

			if(!mailman.GetUser(domainName, userName, ref user))
				return;

			EvbeDex.ZallaLio.MailStore.TaskData taskData = user.GetTaskList(taskName);
			taskData.Name = data.Name;
			// The list is cleared before the loop, so tasks the caller omits are removed when Save
			// runs.
			taskData.Events.Clear();
			taskData.LastReminderCheck = data.LastReminderCheck;
			taskData.ActiveReminders = data.ActiveReminders;
			bool needsRefresh = false;

			foreach(EvbeDex.ZallaLio.Remoting.TaskEventData ev in data.Events)
			{
				EvbeDex.ZallaLio.MailStore.TaskEventData taskEv = new EvbeDex.ZallaLio.MailStore.TaskEventData();
				taskEv.UID = ev.UID;
				taskEv.Data = ev.Data;
				taskEv.NextEvent = ev.NextEvent;
				taskEv.LastModifiedUTC = ev.LastModifiedUTC;
				taskEv.DataVersion = ev.DataVersion;
				needsRefresh = true;
				taskData.Events.Add(taskEv);
			}
			// Set only when at least one task was copied in; an empty incoming list saves an empty
			// task list without any reminder call.
			if(needsRefresh)
				domain.SetUsersReminders(user.UserName, needsRefresh);
			taskData.Save();
		}		
		#endregion // Tasks

		#region RSS
		/// <summary>
		/// Reads the server-wide RSS feed set stored at the mail root path and returns it as
		/// Remoting types. This method takes no session string.
		/// </summary>
		public EvbeDex.ZallaLio.Remoting.RSSData GetMainRSSFeeds()
		{
			EvbeDex.ZallaLio.MailStore.RSSData myData = new EvbeDex.ZallaLio.MailStore.RSSData();
			myData.RSSPath = DataManager.mailRootPath;
			myData.Load();

			EvbeDex.ZallaLio.Remoting.RSSData data = new RSSData();
			foreach(EvbeDex.ZallaLio.MailStore.RSSFeedData feed in myData.Feeds)
			{
				EvbeDex.ZallaLio.Remoting.RSSFeedData rssData = new RSSFeedData();
				rssData.UID = feed.UID;
				rssData.Data = feed.Data;
				rssData.Name = feed.Name;
				rssData.Folder = feed.Folder;
				rssData.LastRefreshed = feed.LastRefreshed;
				data.Feeds.Add(rssData);
			}
			// Folders is assigned as is rather than rebuilt item by item, unlike the feeds above.
			data.Folders = myData.Folders;
			data.UpdateTime = myData.UpdateTime;
			return data;
		}
		
		/// <summary>
		/// Replaces the server-wide RSS feeds stored at the mail root path with the caller's feeds,
		/// folders and update time.
		/// </summary>
		public void UpdateMainRSSFeeds(string sessionStr, EvbeDex.ZallaLio.Remoting.RSSData data)
		{
			if(!RemoteSecurity.IsSessionValid(sessionStr))
				throw new SessionTimeOutException();

			EvbeDex.ZallaLio.MailStore.RSSData mainData = new EvbeDex.ZallaLio.MailStore.RSSData();
			mainData.RSSPath = DataManager.mailRootPath;
			// Loaded before being cleared, so Save writes to the same place Load read from; the
			// old feeds themselves are discarded.
			mainData.Load();

			mainData.UpdateTime = data.UpdateTime;
			mainData.Folders = data.Folders;
			mainData.Feeds.Clear();
			foreach(EvbeDex.ZallaLio.Remoting.RSSFeedData rssData in data.Feeds)
			{
				EvbeDex.ZallaLio.MailStore.RSSFeedData feed = new EvbeDex.ZallaLio.MailStore.RSSFeedData();
				feed.UID = rssData.UID;
				feed.Data = rssData.Data;
				feed.Name = rssData.Name;
				feed.Folder = rssData.Folder;
				feed.LastRefreshed = rssData.LastRefreshed;
				mainData.Feeds.Add(feed);
			}
			mainData.Save();
		}

		/// <summary>
		/// Returns a user's own RSS feeds as Remoting types. An unknown user returns null; the
		/// domain is not checked separately.
		/// </summary>
		public EvbeDex.ZallaLio.Remoting.RSSData GetRSSFeeds(string sessionStr, string domainName, string userName)
		{
			EvbeDex.ZallaLio.MailStore.User user = null;
			EvbeDex.ZallaLio.MailStore.RSSData myData = null;

			if(!RemoteSecurity.IsSessionValid(sessionStr))
				throw new SessionTimeOutException();


			if(!mailman.GetUser(domainName, userName, ref user))
				return null;

			myData = user.GetRSSFeedList();

			EvbeDex.ZallaLio.Remoting.RSSData data = new RSSData();
			foreach(EvbeDex.ZallaLio.MailStore.RSSFeedData feed in myData.Feeds)
			{
				EvbeDex.ZallaLio.Remoting.RSSFeedData rssData = new RSSFeedData();
				rssData.UID = feed.UID;
				rssData.Data = feed.Data;
				rssData.Name = feed.Name;
				rssData.Folder = feed.Folder;
				rssData.LastRefreshed = feed.LastRefreshed;
				data.Feeds.Add(rssData);
			}
			data.Folders = myData.Folders;
			data.UpdateTime = myData.UpdateTime;
			return data;
		}
		
		/// <summary>
		/// Replaces the user's RSS feeds, folders and update time with the caller's data and saves
		/// the user's feed list.
		/// </summary>
		public void UpdateRSSFeeds(string sessionStr, string domainName, string userName, EvbeDex.ZallaLio.Remoting.RSSData data)
		{
			if(!RemoteSecurity.IsSessionValid(sessionStr))
				throw new SessionTimeOutException();
			EvbeDex.ZallaLio.MailStore.User user = null;

			EvbeDex.ZallaLio.MailStore.Domain domain = null;
			if(!mailman.GetDomain(domainName, out domain))
				throw new System.Exception("Domain does not exist.");

			if(!mailman.GetUser(domainName, userName, ref user))
				return;

			EvbeDex.ZallaLio.MailStore.RSSData myData = user.GetRSSFeedList();

			myData.UpdateTime = data.UpdateTime;
			// Clearing before the loop makes this a full replacement of the user's feeds.
			myData.Feeds.Clear();
			myData.Folders = data.Folders;
			foreach(EvbeDex.ZallaLio.Remoting.RSSFeedData rssData in data.Feeds)
			{
				EvbeDex.ZallaLio.MailStore.RSSFeedData feed = new EvbeDex.ZallaLio.MailStore.RSSFeedData();
				feed.UID = rssData.UID;
				feed.Data = rssData.Data;
				feed.Name = rssData.Name;
				feed.LastRefreshed = rssData.LastRefreshed;
				feed.Folder = rssData.Folder;
				myData.Feeds.Add(feed);
			}
			myData.Save();
		}
		#endregion

		#region Aliases

		/// <summary>
		/// Adds an alias after three checks: the alias's domain must exist, each target must be
		/// non-null and not blacklisted (unless the domain bypasses the blacklist), and the domain
		/// alias limit must not be reached.
		/// </summary>
		public void AddAlias(string sessionStr, string aliasName, EvbeDex.ZallaLio.Remoting.AliasData aliasData)
		{
			if(!RemoteSecurity.IsSessionValid(sessionStr))
				throw new SessionTimeOutException();
            
			// StripDomain's result names the domain this alias is checked and counted against.
			string domain = StripDomain(aliasName);
            EvbeDex.ZallaLio.MailStore.Domain mailDomain = null;
			if(!mailman.GetDomain(domain, out mailDomain))
				throw new System.Exception("Domain does not exist.");

			// Check forward(s) to ensure it can be forwarded to
			for(int i=0; i<aliasData.aliasTargetList.Length; i++)
			{
				string forwardAddress = aliasData.aliasTargetList[i];
				// A null target is rejected even when the domain bypasses the blacklist, because
				// this check runs before the bypass test.
				if(forwardAddress == null)
					throw new System.Exception("Null alias address values are not allowed");

				if(!mailDomain.settings.bypassForwardBlackList)
				{
					// The trimmed, lowercased form is used only for the blacklist check; the
					// caller's original target list is what is passed on to mailman.AddAlias.
					forwardAddress = forwardAddress.Trim().ToLowerInvariant();
					if(mailman.settings.forwardBlackList.IsBlackListed(StripDomain(forwardAddress)))
						throw new ForwardNotAllowedException(new string[]{forwardAddress});
				}
			}

			// maxAliases of 0 or below means no limit. With maxAliases 10 and 10 aliases already
			// present, the add throws DomainLimitExceededException.
			if( mailDomain.settings.maxAliases > 0 && mailDomain.AliasArr.Length >= mailDomain.settings.maxAliases)
				throw new DomainLimitExceededException();

			try
			{
				// A false return becomes a generic exception, while the MailStore name exceptions
				// below are rethrown as the Remoting exception types of the same name.
				if(!mailman.AddAlias(aliasName, aliasData.name, aliasData.aliasTargetList, aliasData.bypassGreylist))
					throw new Exception("Failed to add alias.");
			}
			catch(EvbeDex.ZallaLio.MailStore.NameInUseException)
			{
				throw new NameInUseException();
			}
			catch(EvbeDex.ZallaLio.MailStore.NameReservedException)
			{
				throw new NameReservedException();
			}
		}

		/// <summary>
		/// Updates an alias's name, targets and greylist bypass after the same domain and blacklist
		/// checks as AddAlias. There is no alias-count check, since the number of aliases does not
		/// change.
		/// </summary>
		public void UpdateAlias(string sessionStr, string aliasName, EvbeDex.ZallaLio.Remoting.AliasData aliasData)
		{
			if(!RemoteSecurity.IsSessionValid(sessionStr))
				throw new SessionTimeOutException();

			EvbeDex.ZallaLio.MailStore.Domain domain = null;
            string domainName = StripDomain(aliasName);
            if(!mailman.GetDomain(domainName, out domain))
				throw new System.Exception("Domain does not exist.");

			// Check forward(s) to ensure it can be forwarded to
			if(!domain.settings.bypassForwardBlackList)
			{
				// This blacklist loop runs only when the domain does not bypass it, and unlike
				// AddAlias it has no separate null check.
				for(int i=0; i<aliasData.aliasTargetList.Length; i++)
				{
					string forwardAddress = aliasData.aliasTargetList[i];
					forwardAddress = forwardAddress.Trim().ToLowerInvariant();
					if(mailman.settings.forwardBlackList.IsBlackListed(StripDomain(forwardAddress)))
						throw new ForwardNotAllowedException(new string[]{forwardAddress});
				}
			}

			// Update the alias
			mailman.UpdateAlias(aliasName, aliasData.name, aliasData.aliasTargetList, aliasData.bypassGreylist);
		}

		/// <summary>
		/// Deletes an alias from the named domain; an unknown domain returns without any error.
		/// </summary>
		public void DeleteAlias(string sessionStr, string domainName, string aliasName)
		{
			EvbeDex.ZallaLio.MailStore.Domain domain = null;

			if(!RemoteSecurity.IsSessionValid(sessionStr))
				throw new SessionTimeOutException();

			if(!mailman.GetDomain(domainName, out domain))
				return;

			domain.DeleteAlias(aliasName);
		}
		
		/// <summary>
		/// Returns AliasData.Empty when either the domain or the alias is not found, so callers
		/// must compare against Empty rather than test for null.
		/// </summary>
		public EvbeDex.ZallaLio.Remoting.AliasData GetAlias(string sessionStr, string domainName, string aliasName)
		{
			EvbeDex.ZallaLio.Remoting.AliasData aliasData = EvbeDex.ZallaLio.Remoting.AliasData.Empty;
			EvbeDex.ZallaLio.MailStore.Domain domain = null;
			EvbeDex.ZallaLio.MailStore.Alias alias = null;

			if(!RemoteSecurity.IsSessionValid(sessionStr))
				throw new SessionTimeOutException();

			if(!mailman.GetDomain(domainName, out domain))
				return aliasData;

			if(!domain.GetAlias(aliasName, out alias))
				return aliasData;

			aliasData = new AliasData(alias.Name, alias.AliasTargetList, alias.BypassGreylist);
			return aliasData;
		}

		/// <summary>
		/// Lists the names of every alias in the domain, in AliasArr order; an unknown domain
		/// throws.
		/// </summary>
		public ArrayList GetAliasList(string sessionStr, string domainName)
		{
			ArrayList aliasL = new ArrayList();

			if(!RemoteSecurity.IsSessionValid(sessionStr))
				throw new SessionTimeOutException();

			EvbeDex.ZallaLio.MailStore.Domain domain = null;
			if(!mailman.GetDomain(domainName, out domain))
				throw new Exception("Domain '" + domainName + "' does not exist");

			foreach(EvbeDex.ZallaLio.MailStore.Alias al in domain.AliasArr)
				aliasL.Add(al.Name);
			return aliasL;
		}
		#endregion // Aliases

		#region Domains

		/// <summary>
		/// Adds a domain unless the server-wide domain limit has been reached.
		/// </summary>
		public void AddDomain(string sessionStr, DomainData domainData)
		{
			if(!RemoteSecurity.IsSessionValid(sessionStr))
				throw new SessionTimeOutException();

			// -1 means no limit; any other value is a hard cap. With maxDomains 5 and 5 domains
			// the add throws, and 0 refuses every add.
			if(mailman.settings.maxDomains != -1 && mailman.DomainsArr.Count >= mailman.settings.maxDomains)
				throw new SystemLimitExceededException();

			if(!mailman.AddDomain(domainData.name, domainData.path))
				throw new System.Exception("Failed to add the domain.");
		}

		/// <summary>
		/// Removes the domain from the LDAP groups before deleting the domain itself. deleteFiles
		/// is passed on to mailman.DeleteDomain.
		/// </summary>
		public void DeleteDomain(string sessionStr, string name, bool deleteFiles)
		{
			if(!RemoteSecurity.IsSessionValid(sessionStr))
				throw new SessionTimeOutException();

			mailman.LDAP_Config.RemoveDomainFromGroups(name);
			mailman.DeleteDomain(name, deleteFiles);
		}

		/// <summary>
		/// Returns the domain's name, path, counts, size and enabled flag; an unknown domain throws
		/// rather than returning Empty.
		/// </summary>
		public EvbeDex.ZallaLio.Remoting.DomainData GetDomain(string sessionStr, string name)
		{
			EvbeDex.ZallaLio.Remoting.DomainData domainData = EvbeDex.ZallaLio.Remoting.DomainData.Empty;
			EvbeDex.ZallaLio.MailStore.Domain domain = null;

			if(!RemoteSecurity.IsSessionValid(sessionStr))
				throw new SessionTimeOutException();

			if(!mailman.GetDomain(name, out domain))
				throw new System.Exception("Failed to get the domain.");
		
			domainData = new DomainData(domain.name, domain.Path);
			domainData.AliasCount = domain.AliasCount;
			domainData.UserCount = domain.UserCount;
			domainData.ListCount = domain.MailingListCount;
			domainData.Size = domain.Size;
			domainData.IsEnabled = domain.settings.isEnabled;
			return domainData;
		}

		/// <summary>
		/// Renames a domain by registering a new domain at the new path, moving the old files into
		/// it, re-pointing domain aliases, dropping the old domain and reloading the new one. The
		/// order matters: the old files can only take the new domain's place after the new domain
		/// exists and the old domain is unloaded.
		/// </summary>
		public void RenameDomain(string sessionStr, string oldName, string newName)
		{
			if(!RemoteSecurity.IsSessionValid(sessionStr))
				throw new SessionTimeOutException();

			// First check that the new directory and name are free and the old domain exists
			string newPath = Path.Combine(mailman.settings.rootMailPath, string.Format(@"Domains\{1}\", mailman.settings.rootMailPath, newName));
			// Format argument {1} is newName, so with root "D:\Mail" and newName "b.com" the path
			// is "D:\Mail\Domains\b.com\".
			EvbeDex.ZallaLio.MailStore.Domain srcDomain = null;
			EvbeDex.ZallaLio.MailStore.Domain newDomain = null;

            // All three checks run before anything changes, so a failure here leaves the server
            // untouched.
            if(Directory.Exists(newPath))
				throw new Exception(string.Format("The directory the new domain will be moved to '{0}' currently exists.  This must be removed before the rename can be done.", newPath));
			if(mailman.GetDomain(newName, out newDomain))
				throw new Exception(string.Format("A domain named '{0}' already exists.", newName));
			if(!mailman.GetDomain(oldName, out srcDomain))
				throw new Exception(string.Format("A domain named '{0}' does not exist.", oldName));

			// The path is captured before the domain is unloaded, because the move below still
			// needs it.
			string oldPath = srcDomain.Path;

			// Ensure that the GAL has been refreshed
			srcDomain.InvalidateGAL();

			// Need to add a new domain at the place on the files (hopefully a dummy domain set)
			mailman.AddDomain(newName, newPath);
			// Now unload the old domain
			mailman.UnloadDomain(oldName);
			// Delete the directory where the new path will go
			try
			{
				// Remove the dummy files/directory
				Directory.Delete(newPath, true);
				// Move the original files to where the new domain is
				Directory.Move(oldPath, newPath);
			}
			catch
			{
				// Try and restore the initial state
				try { mailman.LoadDomain(oldName); }
				catch {}
				// Remove the dummy domain
				try { mailman.DeleteDomain(newName, true); }
				catch {}
				// Now throw the message
				throw new Exception(string.Format("Failed to move the files from '{0}' to '{1}", oldPath, newPath));
			}

			// Move any domain aliases to the new domain
			try
			{
				// The aliases are read before they are deleted; if any step fails, the empty catch
				// lets the rename go on, and some aliases may be left unmoved.
				DomainAlias[] domAliases = mailman.GetDomainAliases(oldName);
				mailman.DeleteDomainAliasByDomain(oldName, true);
				for(int i=0; i<domAliases.Length; i++)
					mailman.AddDomainAlias(domAliases[i].name, newName);
			}
			catch {}

			// Remove the old domain
			try { mailman.DeleteDomain(oldName, false); }
			catch {}

			// Reload the new domain so that it takes on the properties of the old domain
			mailman.ReloadDomain(newName);
		}

		/// <summary>
		/// Reloads the named domain through mailman after the session check.
		/// </summary>
		public void ReloadDomain(string sessionStr, string name)
		{
			if(!RemoteSecurity.IsSessionValid(sessionStr))
				throw new SessionTimeOutException();

			mailman.ReloadDomain(name);
		}

		/// <summary>
		/// Loads a domain, then registers SMTP, IMAP, POP and LDAP listening endpoints at the
		/// domain's serverIP and per-protocol ports.
		/// </summary>
		public void LoadDomain(string sessionStr, string name)
		{
			EvbeDex.ZallaLio.MailStore.Domain domain = null;

			if(!RemoteSecurity.IsSessionValid(sessionStr))
				throw new SessionTimeOutException();

			mailman.LoadDomain(name);
			// The endpoints are added only when the domain can be found after loading.
			// IPAddress.Parse throws FormatException for a serverIP that is not a valid address,
			// which would stop the endpoints after it from being added.
			if(mailman.GetDomain(name, out domain))
			{
				MailServer.AddSmtpEndPoint(new IPEndPoint(IPAddress.Parse(domain.settings.serverIP), domain.settings.smtpPort));
				MailServer.AddImapEndPoint(new IPEndPoint(IPAddress.Parse(domain.settings.serverIP), domain.settings.imapPort));
				MailServer.AddPopEndPoint(new IPEndPoint(IPAddress.Parse(domain.settings.serverIP), domain.settings.popPort));
				MailServer.LDAP_AddEndPoint(new IPEndPoint(IPAddress.Parse(domain.settings.serverIP), domain.settings.ldapPort));
			}
		}

		/// <summary>
		/// Suggests a folder for a new domain. For example, root "D:\Mail" and "a.com" give
		/// "D:\Mail\Domains\a.com", with no trailing separator.
		/// </summary>
		public string GetDefaultDomainPath(string sessionStr, string domainName)
		{
			if(!RemoteSecurity.IsSessionValid(sessionStr))
				throw new SessionTimeOutException();

			// This is normally called when adding a new domain and since every domain has a required unique identifier anyway, why not just make the folder path match.
			string path = string.Format(@"Domains\{0}", domainName);
			return System.IO.Path.Combine(mailman.settings.rootMailPath, path);
		}

		/// <summary>
		/// Checks that the domain exists, then passes the new name and path from data to
		/// mailman.UpdateDomain; the other fields of data are not read here.
		/// </summary>
		public void UpdateDomain(string sessionStr, string domainName, EvbeDex.ZallaLio.Remoting.DomainData data)
		{
			if(!RemoteSecurity.IsSessionValid(sessionStr))
				throw new SessionTimeOutException();
			
			EvbeDex.ZallaLio.MailStore.Domain domain = null;
			if(!mailman.GetDomain(domainName, out domain))
				throw new Exception(string.Format("Domain {0} does not exist.", domainName));

			mailman.UpdateDomain(domainName, data.name, data.path);
		}
		#endregion // Domains
	}
}
