/*
 * Wraps the ASP.NET application cache in get-or-refresh pairs for data fetched through
 * RemoteWrapper. Each GetX method builds a string key and returns the cached object on a hit. On a
 * miss it calls the matching UpdateX method, which fetches fresh data and inserts it with a
 * sliding expiry. Both methods of a pair build the same key, so a key format must be changed in
 * both. RSS feeds are kept in a separate static Hashtable for the life of the process, and message
 * parts are cached per content ID after one walk of a message's part tree. UrlHelper separately
 * edits and reads query strings.
 */
using System;
using System.IO;
using System.Collections;
using System.Collections.Generic;
using System.Web.Caching;
using System.Web;
using EvbeDex.ZallaLio.Remoting;
using EvbeDex.Common.RSS;
using EvbeDex.Web.Controls;
using EvbeDex.Web;
using EvbeDex.Common;
using System.Globalization;

namespace QualeLio.HelperClasses
{
	public class UserCache
	{
		#region Misc

        static Cache _cache = null;
        public static Cache cache
        {
            get
            {
                try
                {
                    if (_cache == null)
                    {
                        // Outside a request there is no HttpContext, so a new Cache is returned
                        // and not stored in _cache; the first call made during a request still
                        // captures the request's shared cache.
                        if (System.Web.HttpContext.Current == null)
                            return new Cache();

                        _cache = System.Web.HttpContext.Current.Cache;
                    }
                    return _cache;
                }
                catch
                {
                    return new Cache();
                }
            }
        }
        public static object lockobj = new object();

        /// <summary>
        /// This value is appended to every mail-settings key and is generated once when the class
        /// is first used, so GetUsersMailSettings only finds entries written under the current
        /// value.
        /// </summary>
        public static string userSettingsCacheKey = Guid.NewGuid().ToString("n");

		#endregion

		#region Folders

		public static string[] ListFolderNames(UserData USER, string emailAddress)
		{
			// The email is lowercased so that differently cased addresses share one entry.
			string module = "userfoldernames--" + emailAddress.ToLowerInvariant();
			object obj = cache[module];
			if (obj != null)
			{
				return (string[])obj;
			}

			return UpdateFolderNames(USER, emailAddress);
		}

		public static string[] UpdateFolderNames(UserData USER, string emailAddress)
		{
			string module = "userfoldernames--" + emailAddress.ToLowerInvariant();
			Folder[] folders = RemoteWrapper.ListFolders(USER, emailAddress);
			// The sort uses the Folder type's own comparison, and the names are copied out in that
			// sorted order.
			Array.Sort(folders);
            string[] foldernames = new string[folders.Length];
            for (int i = 0; i < folders.Length; i++)
            {
                foldernames[i] = folders[i].Name;
            }
			// DateTime.MaxValue means no absolute expiry, so the list stays as long as it is read
			// at least once every 10 minutes; Insert replaces any older list under the same key.
			cache.Insert(module, foldernames, null, DateTime.MaxValue, TimeSpan.FromMinutes(10));

			return foldernames;
		}


		#endregion

		#region Misc.
		
		#region Custom cache methods
		/// <summary>
		/// Caches an item based on a key
		/// </summary>
		public static void CacheItem(string key, object data, TimeSpan timeSpan)
		{
			// This is a sliding expiry: each read restarts the timeSpan countdown.
			cache.Insert(key, data, null, DateTime.MaxValue, timeSpan);
		}

		/// <summary>
		/// Caches the item based on a key with absolute expiration
		/// </summary>
		public static void CacheItemAbsolute(string key, object data, TimeSpan timeSpan)
		{
			// This is an absolute expiry: the entry is dropped timeSpan after insertion, however
			// often it is read.
			cache.Insert(key, data, null, DateTime.UtcNow.Add(timeSpan), Cache.NoSlidingExpiration);
		}

		/// <summary>
		/// Gets an cached item based on a key
		/// </summary>
		public static object GetCachedItem(string key)
		{
			return cache[key];
		}

		/// <summary>
		/// Removes the item from the cache based on a key.
		/// </summary>
		public static void RemoveCachedItem(string key)
		{
			cache.Remove(key);
		}
		#endregion
		
		#region Calendar
		public static CalendarData GetUsersCalendar(UserData USER, string domainName, string userName, string calendarName)
		{
			// An empty name becomes Default, but UpdateUsersCalendar does no such mapping, so a
			// direct refresh of the default calendar must pass Default to hit the same key.
			if (calendarName == "") calendarName = "Default";

			// The key is built from the raw domain, user and calendar strings plus the user's time
			// zone index, for example dom, usr, Default and zone 4 give
			// domusrDefault--UserCalendar--4. A change of time zone therefore leads to a new
			// entry, and building the key itself may trigger a remote mail-settings fetch.
			string module = domainName + userName + calendarName + "--UserCalendar--" + GetUsersMailSettings(USER, userName + "@" + domainName).timeZoneIndex;
			object obj = cache[module];
			if (obj != null)
			{
				return (CalendarData)obj;
			}

			return UpdateUsersCalendar(USER, domainName, userName, calendarName);
		}

		public static CalendarData UpdateUsersCalendar(UserData USER, string domainName, string userName, string calendarName)
		{
			string module = domainName + userName + calendarName + "--UserCalendar--" + GetUsersMailSettings(USER, userName + "@" + domainName).timeZoneIndex;
			CalendarData events = RemoteWrapper.GetCalendarEventsNonCached(USER, domainName, userName, calendarName);
			cache.Insert(module, events, null, DateTime.MaxValue, TimeSpan.FromMinutes(15));

			return events;
		}
		#endregion

		#region RSS

		static object RSSLock = new object();
		/// <summary>
		/// This table is not the ASP.NET cache, so feeds stored here never expire and stay until
		/// the process ends.
		/// </summary>
		static Hashtable _rsscache = null;
		public static Hashtable rssCache
		{
			get
			{
				try
				{
					if (_rsscache == null)
					{
						_rsscache = new Hashtable();
					}
					return _rsscache;
				}
				catch
				{
					return new Hashtable();
				}
			}
		}

		/// <summary>
		/// Returns the contents of an RSS feed
		/// </summary>
		public static RSS RSSFeed(string rssID, string url)
		{
			string module = "RSSFEED--" + rssID;
			object o;

			// RSSLock guards reads from and writes to the shared Hashtable.
			lock (RSSLock)
			{
                    o = rssCache[module];
			}

			if (o != null)
			{
				return (RSS)o;
			}

			lock (RSSLock)
			{
				return UpdateRSSFeed(rssID, url);
			}
		}

		/// <summary>
		/// Updates the rss cache
		/// </summary>
		public static RSS UpdateRSSFeed(string rssID, string url)
		{
			string module = "RSSFEED--" + rssID;

			RSS rss = null;

			try
			{
				// The feed file lives under App_Data\RSS in the application folder, and the
				// directory is created on first use.
				string rssCacheDir = Path.Combine(WebPath.PhysicalAppPath, "App_Data\\RSS");
				if (!Directory.Exists(rssCacheDir))
					Directory.CreateDirectory(rssCacheDir);


				// The RSS object is given a file path named after rssID and the feed url.
				rss = new RSS(Path.Combine(rssCacheDir, rssID + ".rss"), url);
				if (rss != null)
				{
                    rssCache[module] = rss;
				}
				return rss;
			}
			catch (Exception)
			{
				// Any failure returns null and caches nothing, so the next RSSFeed call for this
				// ID tries again.
				return null;
			}
		}

		#endregion

        public static GlobalMailSettingsData GetGlobalMailSettings(UserData USER)
        {
            // One key serves every user, so whichever caller misses first fills the entry for all
            // of them for 5 sliding minutes.
            string module = "--GlobalMailSettings";
            object obj = cache[module];
            if (obj != null)
            {
                return (GlobalMailSettingsData)obj;
            }

            return UpdateGlobalMailSettings(USER);
        }

        public static GlobalMailSettingsData UpdateGlobalMailSettings(UserData USER)
        {
            string module = "--GlobalMailSettings";
            GlobalMailSettingsData gmd = RemoteWrapper.GetGlobalMailSettings(USER);
            cache.Insert(module, gmd, null, DateTime.MaxValue, TimeSpan.FromMinutes(5));

            return gmd;
        }

		public static DomainSettingsData GetDomainSettings(UserData USER, string domain)
        {
            string module = domain.ToLowerInvariant() + "--DomainSettingsData";
            object obj = cache[module];
            if (obj != null)
            {
                return (DomainSettingsData)obj;
            }

            return UpdateDomainSettings(USER, domain);
        }

        public static DomainSettingsData UpdateDomainSettings(UserData USER, string domain)
        {
            string module = domain.ToLowerInvariant() + "--DomainSettingsData";
            DomainSettingsData dsettings = RemoteWrapper.GetDomainSettings(USER, domain);
            cache.Insert(module, dsettings, null, DateTime.MaxValue, TimeSpan.FromMinutes(5));

            return dsettings;
        }

        public static void ClearAllDomainCache(UserData USER)
        {
			// Only the domains returned by ListDomains are cleared; an entry for any other domain
			// stays until it expires.
			DomainData[] domains = RemoteWrapper.ListDomains(USER);

			foreach (DomainData domain in domains)
				cache.Remove(domain.name.ToLowerInvariant() + "--DomainSettingsData");
        }

        public static string[] GetUsersCategories(UserData USER, string email)
        {
            string module = email.ToLowerInvariant() + "--GetUsersCategories";
            object obj = cache[module];
            if (obj != null)
            {
                return (string[])obj;
            }

            return UpdateUsersCategories(USER, email);
        }

        public static string[] UpdateUsersCategories(UserData USER, string email)
        {
            string module = email.ToLowerInvariant() + "--GetUsersCategories";
            string[] categories = RemoteWrapper.GetUsersCategories(USER, email);
            cache.Insert(module, categories, null, DateTime.MaxValue, TimeSpan.FromMinutes(5));

            return categories;
        }

        /// <summary>
        /// Clear out the cache
        /// </summary>
        public static void InvalidateGetUsersShareConntectors(UserData USER)
        {
            // Removing the entry forces the next GetUsersShareConnectors call to refetch, instead
            // of waiting out the 30-second expiry.
            string module = USER.EmailAddress.ToLowerInvariant() + "--GetUsersShareConnectors";
            cache.Remove(module);
        }

        public static EvbeDex.ZallaLio.Remoting.Sharing.ShareConnectorData[] GetUsersShareConnectors(UserData USER)
        {
            string module = USER.EmailAddress.ToLowerInvariant() + "--GetUsersShareConnectors";
            object obj = cache[module];
            if (obj != null)
            {
                return (EvbeDex.ZallaLio.Remoting.Sharing.ShareConnectorData[])obj;
            }

            return UpdateUsersShareConnectors(USER);
        }

        public static EvbeDex.ZallaLio.Remoting.Sharing.ShareConnectorData[] UpdateUsersShareConnectors(UserData USER)
        {
            string module = USER.EmailAddress.ToLowerInvariant() + "--GetUsersShareConnectors";
            EvbeDex.ZallaLio.Remoting.Sharing.ShareConnectorData[] shares = RemoteWrapper.GetUsersShareConnectors(USER);
            cache.Insert(module, shares, null, DateTime.MaxValue, TimeSpan.FromSeconds(30));

            return shares;
        }

		public static UserMailSettingsData GetUsersMailSettings(UserData USER, string emailAddress)
		{
			string module = emailAddress.ToLowerInvariant() + "--UserMailSettingsData" + userSettingsCacheKey;
			object obj = cache[module];
			if (obj != null)
			{
				return (UserMailSettingsData)obj;
			}

			return UpdateUsersMailSettings(USER, emailAddress);
		}

		public static UserMailSettingsData UpdateUsersMailSettings(UserData USER, string emailAddress)
		{
			string module = emailAddress.ToLowerInvariant() + "--UserMailSettingsData" + userSettingsCacheKey;
			UserMailSettingsData mailSettings = RemoteWrapper.GetUsersMailSettings(USER, emailAddress);
			cache.Insert(module, mailSettings, null, DateTime.MaxValue, TimeSpan.FromMinutes(5));

			return mailSettings;
		}

		#endregion

		public static byte[] GetMessagePart(UserData USER, string email, string folder, uint uid, string cid)
		{
			// The key joins the lowercased email, folder, uid and content ID, for example e,
			// INBOX, 42 and img1 give UserMailSettingsData--e||INBOX||42||img1, and SetMessagePart
			// must build it identically.
			string module = "UserMailSettingsData--" + email.ToLowerInvariant() + "||" + folder + "||" + uid.ToString() + "||" + cid;
			object obj = cache[module];
			if (obj != null)
			{
				return (byte[])obj;
			}
			
			// On a miss the whole message is fetched and every part that has a content ID is
			// cached, so later requests for sibling parts are served from the cache.
			GetAndStorePartsRecursive(GetMainPart(USER, email, folder, uid), USER, email, folder, uid);

			obj = cache[module];
			if (obj != null)
			{
				return (byte[])obj;
			}

			// If no part of the message carries this content ID, an empty array is returned rather
			// than null.
			return new byte[0];
		}

		public static MessagePartData GetMainPart(UserData USER, string email, string folder, uint uid)
		{
			// This fetches the full message on every call; only the parts are cached.
			MessageData msg = RemoteWrapper.GetMessage(USER, email, folder, uid);
			return msg.mainPart;
		}

		public static void GetAndStorePartsRecursive(MessagePartData part, UserData USER, string email, string folder, uint uid)
		{

			// Parts whose content ID is empty or whitespace are not stored, but their children are
			// still walked. Stored parts are keyed by the untrimmed ID.
			if (part.contentId.Trim().Length > 0)
				SetMessagePart(USER, email, folder, uid, part.contentId, Utility.GetMessagePartBytes(part));


			foreach (MessagePartData childPart in part.MessageParts)
			{
				GetAndStorePartsRecursive(childPart, USER, email, folder, uid);
			}
		}

		public static void SetMessagePart(UserData USER, string email, string folder, uint uid, string cid, byte[] data)
		{
			string module = "UserMailSettingsData--" + email.ToLowerInvariant() + "||" + folder + "||" + uid.ToString() + "||" + cid;

			cache.Insert(module, data, null, DateTime.MaxValue, TimeSpan.FromMinutes(5));
		}
	}

    class UrlHelper
    {
        /// <summary>
        /// The method returns url with queryKey set to queryValue. Only a URL with exactly one
        /// query part has an existing value for the key replaced.
        /// </summary>
        public static string SetQuerystringValue(string url, string queryKey, string queryValue, bool urlEncodeValue)
        {
            if (urlEncodeValue)
                queryValue = HttpUtility.UrlEncode(queryValue);

            // Question marks are trimmed from both ends before splitting, so a trailing ? does not
            // count as a query part.
            string newurl = url.Trim(new char[] { '?' });
            string[] parts = newurl.Split(new char[] { '?' });

            // With no query part, ?key=value is appended to the original url.
            if (parts.Length == 1)
            {
                return url + '?' + queryKey + '=' + queryValue;
            }
            else if (parts.Length > 2)
            {
                return url + '&' + queryKey + '=' + queryValue;
            }

            // The pairs are rebuilt, dropping any whose key matches queryKey ignoring case; a pair
            // containing more than one = is dropped too. For example, list.aspx?a=1&b=2 with key A
            // and value 9 gives list.aspx?b=2&A=9.
            string[] regularValues = parts[1].Split(new char[] { '&' });
            System.Text.StringBuilder sb = new System.Text.StringBuilder();

            foreach (string s in regularValues)
            {
                string[] split = s.Split(new char[] { '=' });
                if (split.Length == 1)
                {
                    if (split[0].ToLowerInvariant() != queryKey.ToLowerInvariant())
                        sb.AppendFormat("{0}&", split[0]);
                }
                else if (split.Length == 2)
                {
                    if (split[0].ToLowerInvariant() != queryKey.ToLowerInvariant())
                        sb.AppendFormat("{0}={1}&", split[0], split[1]);
                }
            }

            sb.AppendFormat("{0}={1}", queryKey, queryValue);

            return parts[0] + '?' + sb.ToString();
        }

        /// <summary>
        /// This reads from the current request, so it needs an active HttpContext.
        /// </summary>
        public static string GetQuerystringValue(string key, string defaultValue, bool returnValueUrlDecoded)
        {
            return GetQuerystringValue(System.Web.HttpContext.Current.Request.QueryString, key, defaultValue, returnValueUrlDecoded);
        }

        static string GetQuerystringValue(System.Collections.Specialized.NameValueCollection querystring, string key, string defaultValue, bool returnValueUrlDecoded)
        {
            string returnStr = string.Empty;

            if (querystring[key] == null)
                returnStr = defaultValue;
            else
                returnStr = querystring[key];
            
            // The default value is URL-decoded as well when decoding is requested.
            if (returnValueUrlDecoded)
                return HttpUtility.UrlDecode(returnStr);

            return returnStr;
        }
    }
}
