using System;

namespace EvbeDex.Common.TimeZone
{
	/// <summary>
	/// A time zone users pick by number (the Windows time zone index). Biases are in minutes as Windows keeps them:
	/// UTC = local time + UTCBias (+ UTCBiasDaylight while daylight saving time is on).
	/// </summary>
	[Serializable]
	public class TimeZoneInfo
	{
		public int Index;
		public string DisplayName = "";
		public int UTCBias;
		public int UTCBiasStandard;
		public int UTCBiasDaylight;
		[NonSerialized]
		private System.TimeZoneInfo rules;

		public TimeZoneInfo(int index, string displayName, System.TimeZoneInfo rules, int baseOffsetMinutes)
		{
			Index = index;
			DisplayName = displayName;
			this.rules = rules;
			UTCBias = -(rules != null ? (int)rules.BaseUtcOffset.TotalMinutes : baseOffsetMinutes);
			UTCBiasStandard = 0;
			UTCBiasDaylight = 0;
			if (rules != null && rules.SupportsDaylightSavingTime)
			{
				foreach (System.TimeZoneInfo.AdjustmentRule rule in rules.GetAdjustmentRules())
				{
					if (rule.DateStart <= DateTime.UtcNow && rule.DateEnd >= DateTime.UtcNow && rule.DaylightDelta != TimeSpan.Zero)
						UTCBiasDaylight = -(int)rule.DaylightDelta.TotalMinutes;
				}
				if (UTCBiasDaylight == 0)
					UTCBiasDaylight = -60;
			}
		}

		/// <summary>
		/// True when daylight saving time is on in this zone at the UTC time.
		/// </summary>
		public bool IsDaylightUtc(DateTime utc)
		{
			if (rules == null)
				return false;
			return rules.IsDaylightSavingTime(DateTime.SpecifyKind(utc, DateTimeKind.Utc));
		}

		public DateTime ConvertFromUtc(DateTime utc)
		{
			int bias = UTCBias + (IsDaylightUtc(utc) ? UTCBiasDaylight : UTCBiasStandard);
			return DateTime.SpecifyKind(utc.AddMinutes(-bias), DateTimeKind.Unspecified);
		}

		/// <summary>
		/// The UTC time of a local time in this zone (a time in the hour skipped or repeated by the clock change is
		/// read as standard time).
		/// </summary>
		public DateTime ConvertToUtc(DateTime local)
		{
			DateTime utc = local.AddMinutes(UTCBias + UTCBiasStandard);
			if (IsDaylightUtc(utc.AddMinutes(UTCBiasDaylight)) && IsDaylightUtc(utc))
				utc = utc.AddMinutes(UTCBiasDaylight);
			return DateTime.SpecifyKind(utc, DateTimeKind.Utc);
		}

		public override string ToString()
		{
			return DisplayName;
		}
	}
}
