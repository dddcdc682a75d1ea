using System;
using System.Collections;
using System.Web;
using EvbeDex.ZallaLio.Remoting;
using EvbeDex.Common.TimeZone;
using TimeZoneInfo = EvbeDex.Common.TimeZone.TimeZoneInfo;

namespace QualeLio.HelperClasses
{
	/// <summary>
	/// Summary description for UserInformation.
	/// </summary>
	public class UserInformation
	{
		/// <summary>
		/// Gets users inbox
		/// </summary>
		public static string UsersMailPage
		{
			get
			{
				return "frmMessages.aspx";
			}
		}

		/// <summary>
		/// Gets the users local time
		/// </summary>
		public static DateTime GetUsersLocalTime()
		{
			// The bias is added to the current UTC time and the result is labelled Local, even
			// though it is the user's zone and not the server's.
			DateTime utcTime = DateTime.UtcNow;
			return new DateTime(utcTime.Add(GetUserTimeZoneBias(DateTime.UtcNow)).Ticks, DateTimeKind.Local);
		}

		/// <summary>
		/// Converts a standard UTC time to local time for given user
		/// </summary>
		/// <param name="UtcTime">Utc Time</param>
		public static DateTime ConvertUtcToLocal(DateTime UtcTime)
		{
			return UtcTime.Add(GetUserTimeZoneBias(UtcTime));
		}

		/// <summary>
		/// Converts a local time to standard UTC time
		/// </summary>
		public static DateTime ConvertLocalToUtc(DateTime LocalTime)
		{
			// The bias is found from the local time instead of a UTC one, so near a
			// daylight-saving change the result may be off by the size of that shift.
			return LocalTime.Subtract(GetUserTimeZoneBias(LocalTime));
		}

		/// <summary>
		/// Gets the time zone bias based on the current user
		/// </summary>
		/// <param name="utcTime">Utc time to use for daylight savings</param>
		public static TimeSpan GetUserTimeZoneBias(DateTime utcTime)
		{
			return UserInformation.GetUserTimeZoneBias(Global.CurrentUser, utcTime);
		}

		/// <summary>
		/// Guards the lazy creation of UserTimeHT and the reads from it, which are shared by all
		/// requests.
		/// </summary>
		private static object lockUserTimeHT = new object();
		private static Hashtable UserTimeHT = null;

		/// <summary>
		/// Gets the time zone bias for the given user
		/// </summary>
		/// <param name="User">User data for user</param>
		/// <param name="utcTime">Utc time for daylight savings</param>
		public static TimeSpan GetUserTimeZoneBias(UserData User, DateTime utcTime)
		{
		    try
		    {
				int timeZoneIndex = UserCache.GetUsersMailSettings(User, User.EmailAddress).timeZoneIndex;
				object userTimeZone;

				lock (lockUserTimeHT)
				{
					// The default time zones are loaded once, the first time this is called, and
					// are then kept for the life of the process.
					if (UserTimeHT == null)
					{
						Hashtable table = new Hashtable();
						// load user defaults
						TimeZoneInfo[] userTimeZoneDefaults = TimeZoneImporter.ImportDefaults();
						foreach(TimeZoneInfo timeZone in userTimeZoneDefaults)
							table[timeZone.Index] = timeZone;
						UserTimeHT = table;
					}

					userTimeZone = UserTimeHT[timeZoneIndex];
				}

				if (userTimeZone != null)
				{
					TimeZoneInfo timeZone = (TimeZoneInfo)userTimeZone;

					if (timeZone.IsDaylightUtc(utcTime))
						return new TimeSpan(0, timeZone.UTCBias + timeZone.UTCBiasDaylight, 0).Negate();
					else
						return new TimeSpan(0, timeZone.UTCBias + timeZone.UTCBiasStandard, 0).Negate();
				}

				return System.TimeZone.CurrentTimeZone.GetUtcOffset( System.DateTime.Now);
			}
			catch
			{
				return new TimeSpan(0);
			}
		}
	}
}
