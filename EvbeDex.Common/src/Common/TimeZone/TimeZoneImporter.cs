using System;
using System.Collections.Generic;

namespace EvbeDex.Common.TimeZone
{
	/// <summary>
	/// The time zones users can pick, by Windows time zone index, with their rules taken from the system's zone data.
	/// </summary>
	public class TimeZoneImporter
	{
		// index, offset in minutes (when the system lacks the zone), IANA id, Windows id, display name
		private static readonly object[][] table = {
			new object[] { 0, -720, "Etc/GMT+12", "Dateline Standard Time", "(GMT-12:00) International Date Line West" },
			new object[] { 1, -660, "Pacific/Pago_Pago", "UTC-11", "(GMT-11:00) Midway Island, Samoa" },
			new object[] { 2, -600, "Pacific/Honolulu", "Hawaiian Standard Time", "(GMT-10:00) Hawaii" },
			new object[] { 3, -540, "America/Anchorage", "Alaskan Standard Time", "(GMT-09:00) Alaska" },
			new object[] { 4, -480, "America/Los_Angeles", "Pacific Standard Time", "(GMT-08:00) Pacific Time (US & Canada)" },
			new object[] { 10, -420, "America/Denver", "Mountain Standard Time", "(GMT-07:00) Mountain Time (US & Canada)" },
			new object[] { 15, -420, "America/Phoenix", "US Mountain Standard Time", "(GMT-07:00) Arizona" },
			new object[] { 20, -360, "America/Chicago", "Central Standard Time", "(GMT-06:00) Central Time (US & Canada)" },
			new object[] { 30, -360, "America/Mexico_City", "Central Standard Time (Mexico)", "(GMT-06:00) Guadalajara, Mexico City, Monterrey" },
			new object[] { 35, -300, "America/New_York", "Eastern Standard Time", "(GMT-05:00) Eastern Time (US & Canada)" },
			new object[] { 45, -300, "America/Bogota", "SA Pacific Standard Time", "(GMT-05:00) Bogota, Lima, Quito" },
			new object[] { 50, -240, "America/Halifax", "Atlantic Standard Time", "(GMT-04:00) Atlantic Time (Canada)" },
			new object[] { 55, -240, "America/Caracas", "SA Western Standard Time", "(GMT-04:00) Caracas, La Paz" },
			new object[] { 60, -210, "America/St_Johns", "Newfoundland Standard Time", "(GMT-03:30) Newfoundland" },
			new object[] { 65, -180, "America/Sao_Paulo", "E. South America Standard Time", "(GMT-03:00) Brasilia" },
			new object[] { 70, -180, "America/Argentina/Buenos_Aires", "Argentina Standard Time", "(GMT-03:00) Buenos Aires" },
			new object[] { 75, -120, "Atlantic/South_Georgia", "UTC-02", "(GMT-02:00) Mid-Atlantic" },
			new object[] { 80, -60, "Atlantic/Azores", "Azores Standard Time", "(GMT-01:00) Azores" },
			new object[] { 85, 0, "Europe/London", "GMT Standard Time", "(GMT) Greenwich Mean Time: Dublin, Edinburgh, Lisbon, London" },
			new object[] { 90, 0, "Atlantic/Reykjavik", "Greenwich Standard Time", "(GMT) Casablanca, Monrovia, Reykjavik" },
			new object[] { 95, 60, "Europe/Budapest", "Central Europe Standard Time", "(GMT+01:00) Belgrade, Bratislava, Budapest, Ljubljana, Prague" },
			new object[] { 100, 60, "Europe/Warsaw", "Central European Standard Time", "(GMT+01:00) Sarajevo, Skopje, Warsaw, Zagreb" },
			new object[] { 105, 60, "Europe/Paris", "Romance Standard Time", "(GMT+01:00) Brussels, Copenhagen, Madrid, Paris" },
			new object[] { 110, 60, "Europe/Berlin", "W. Europe Standard Time", "(GMT+01:00) Amsterdam, Berlin, Bern, Rome, Stockholm, Vienna" },
			new object[] { 115, 120, "Europe/Bucharest", "E. Europe Standard Time", "(GMT+02:00) Bucharest" },
			new object[] { 120, 120, "Africa/Cairo", "Egypt Standard Time", "(GMT+02:00) Cairo" },
			new object[] { 125, 120, "Europe/Helsinki", "FLE Standard Time", "(GMT+02:00) Helsinki, Kyiv, Riga, Sofia, Tallinn, Vilnius" },
			new object[] { 130, 120, "Europe/Athens", "GTB Standard Time", "(GMT+02:00) Athens, Istanbul, Minsk" },
			new object[] { 135, 120, "Asia/Jerusalem", "Israel Standard Time", "(GMT+02:00) Jerusalem" },
			new object[] { 140, 120, "Africa/Johannesburg", "South Africa Standard Time", "(GMT+02:00) Harare, Pretoria" },
			new object[] { 145, 180, "Europe/Moscow", "Russian Standard Time", "(GMT+03:00) Moscow, St. Petersburg, Volgograd" },
			new object[] { 150, 180, "Asia/Riyadh", "Arab Standard Time", "(GMT+03:00) Kuwait, Riyadh" },
			new object[] { 155, 180, "Africa/Nairobi", "E. Africa Standard Time", "(GMT+03:00) Nairobi" },
			new object[] { 160, 210, "Asia/Tehran", "Iran Standard Time", "(GMT+03:30) Tehran" },
			new object[] { 165, 240, "Asia/Dubai", "Arabian Standard Time", "(GMT+04:00) Abu Dhabi, Muscat" },
			new object[] { 175, 270, "Asia/Kabul", "Afghanistan Standard Time", "(GMT+04:30) Kabul" },
			new object[] { 185, 300, "Asia/Karachi", "Pakistan Standard Time", "(GMT+05:00) Islamabad, Karachi, Tashkent" },
			new object[] { 190, 330, "Asia/Kolkata", "India Standard Time", "(GMT+05:30) Chennai, Kolkata, Mumbai, New Delhi" },
			new object[] { 193, 345, "Asia/Kathmandu", "Nepal Standard Time", "(GMT+05:45) Kathmandu" },
			new object[] { 195, 360, "Asia/Dhaka", "Central Asia Standard Time", "(GMT+06:00) Astana, Dhaka" },
			new object[] { 205, 420, "Asia/Bangkok", "SE Asia Standard Time", "(GMT+07:00) Bangkok, Hanoi, Jakarta" },
			new object[] { 210, 480, "Asia/Shanghai", "China Standard Time", "(GMT+08:00) Beijing, Chongqing, Hong Kong, Urumqi" },
			new object[] { 215, 480, "Asia/Singapore", "Singapore Standard Time", "(GMT+08:00) Kuala Lumpur, Singapore" },
			new object[] { 225, 480, "Australia/Perth", "W. Australia Standard Time", "(GMT+08:00) Perth" },
			new object[] { 230, 540, "Asia/Seoul", "Korea Standard Time", "(GMT+09:00) Seoul" },
			new object[] { 235, 540, "Asia/Tokyo", "Tokyo Standard Time", "(GMT+09:00) Osaka, Sapporo, Tokyo" },
			new object[] { 245, 570, "Australia/Darwin", "AUS Central Standard Time", "(GMT+09:30) Darwin" },
			new object[] { 250, 570, "Australia/Adelaide", "Cen. Australia Standard Time", "(GMT+09:30) Adelaide" },
			new object[] { 255, 600, "Australia/Sydney", "AUS Eastern Standard Time", "(GMT+10:00) Canberra, Melbourne, Sydney" },
			new object[] { 260, 600, "Australia/Brisbane", "E. Australia Standard Time", "(GMT+10:00) Brisbane" },
			new object[] { 265, 600, "Australia/Hobart", "Tasmania Standard Time", "(GMT+10:00) Hobart" },
			new object[] { 280, 660, "Pacific/Guadalcanal", "Central Pacific Standard Time", "(GMT+11:00) Magadan, Solomon Is., New Caledonia" },
			new object[] { 285, 720, "Pacific/Fiji", "Fiji Standard Time", "(GMT+12:00) Fiji, Kamchatka, Marshall Is." },
			new object[] { 290, 720, "Pacific/Auckland", "New Zealand Standard Time", "(GMT+12:00) Auckland, Wellington" },
			new object[] { 300, 780, "Pacific/Tongatapu", "Tonga Standard Time", "(GMT+13:00) Nuku'alofa" }
		};

		private static TimeZoneInfo[] zones = null;
		private static readonly object sync = new object();

		private static System.TimeZoneInfo FindRules(string iana, string windows)
		{
			foreach (string id in new string[] { iana, windows })
			{
				try
				{
					return System.TimeZoneInfo.FindSystemTimeZoneById(id);
				}
				catch
				{
				}
			}
			return null;
		}

		/// <summary>
		/// Every zone users can pick.
		/// </summary>
		public static TimeZoneInfo[] ImportDefaults()
		{
			lock (sync)
			{
				if (zones == null)
				{
					List<TimeZoneInfo> list = new List<TimeZoneInfo>();
					foreach (object[] row in table)
						list.Add(new TimeZoneInfo((int)row[0], (string)row[4], FindRules((string)row[2], (string)row[3]), (int)row[1]));
					zones = list.ToArray();
				}
				return (TimeZoneInfo[])zones.Clone();
			}
		}

		/// <summary>
		/// The zone with the index; when there is none, the machine's zone if useCurrentIfInvalid, else null.
		/// </summary>
		public static TimeZoneInfo GetValidTimeZone(int index, bool useCurrentIfInvalid)
		{
			foreach (TimeZoneInfo tz in ImportDefaults())
			{
				if (tz.Index == index)
					return tz;
			}
			return useCurrentIfInvalid ? GetCurrentTimeZone() : null;
		}

		/// <summary>
		/// The zone of the machine: the one with the same system zone id, else the first with the same offset
		/// from UTC, else GMT.
		/// </summary>
		public static TimeZoneInfo GetCurrentTimeZone()
		{
			System.TimeZoneInfo local = System.TimeZoneInfo.Local;
			TimeZoneInfo[] all = ImportDefaults();
			for (int i = 0; i < table.Length; i++)
			{
				if (local.Id == (string)table[i][2] || local.Id == (string)table[i][3])
					return all[i];
			}
			int bias = -(int)local.BaseUtcOffset.TotalMinutes;
			foreach (TimeZoneInfo tz in all)
			{
				if (tz.UTCBias == bias && tz.IsDaylightUtc(DateTime.UtcNow) == local.IsDaylightSavingTime(DateTime.UtcNow))
					return tz;
			}
			foreach (TimeZoneInfo tz in all)
			{
				if (tz.UTCBias == bias)
					return tz;
			}
			return GetValidTimeZone(85, false);
		}
	}
}
