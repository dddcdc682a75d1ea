/*
 * LoggedInUserInfo records a user's address, IP and impersonation flag, plus a start time from
 * which Duration is measured again on each read. CacheSetup, a page subclass, writes a
 * UserMailSettingsData into the ASP.NET cache under Key but reads it back under StrName, so a read
 * finds the written value only when both hold the same string.
 */
using System;
using System.Web.Caching;
using System.Web;
using EvbeDex.Common;
using EvbeDex.DNS;
using EvbeDex.ZallaLio.Remoting;

namespace QualeLio.HelperClasses
{
	public class LoggedInUserInfo
	{
		public LoggedInUserInfo(string emailAddress, string ipAddress, bool isImpersonating)
		{
			this.ipAddress		= ipAddress;
			this.emailAddress	= emailAddress;
			this.isImpersonating = isImpersonating;
			this.sessionStartDate	= DateTime.Now;
		}

		public bool isImpersonating;
		public string emailAddress	= "";
		public string ipAddress		= "";
		public DateTime sessionStartDate	= DateTime.Now;

		public TimeSpan Duration
		{
			get
			{
				return DateTime.Now - this.sessionStartDate;
			}
		}
	}

	public class CacheSetup : System.Web.UI.Page
	{
		public static CacheSetup Empty = new CacheSetup();

		private string key;
		private string strName;

		public string Key
		{
			get
			{
				return key;
			}
			set
			{
				key = value;
			}
		}

		public string StrName
		{
			get
			{
				return strName;
			}
			set
			{
				strName = value;
			}
		}

		public UserMailSettingsData tmpUser
		{
			get
			{
				return (UserMailSettingsData)HttpContext.Current.Cache[StrName];
			}
			set
			{
				// Fixed five-minute expiry with no sliding window; low priority lets the cache
				// drop the item sooner when memory is short.
				HttpContext.Current.Cache.Insert(Key, value, null, DateTime.Now.AddMinutes(5), TimeSpan.Zero, CacheItemPriority.Low, null);
			}
		}
	}
}
