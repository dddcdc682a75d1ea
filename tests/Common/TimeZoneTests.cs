using System;
using EvbeDex.Common.TimeZone;
using Xunit;

namespace Tests.Common
{
	public class TimeZoneTests
	{
		[Fact]
		public void IndexedZoneConvertsWithDaylightSavingAndBackAndUnknownIndexFallsBack()
		{
			// As the statistics code does: the zone by the user's index, then UTC slots to local time.
			EvbeDex.Common.TimeZone.TimeZoneInfo eastern = TimeZoneImporter.GetValidTimeZone(35, true);
			Assert.Equal(300, eastern.UTCBias);
			DateTime summerUtc = new DateTime(2024, 7, 1, 12, 0, 0, DateTimeKind.Utc);
			DateTime winterUtc = new DateTime(2024, 1, 15, 12, 0, 0, DateTimeKind.Utc);
			Assert.True(eastern.IsDaylightUtc(summerUtc));
			Assert.Equal(new DateTime(2024, 7, 1, 8, 0, 0), eastern.ConvertFromUtc(summerUtc));
			Assert.Equal(new DateTime(2024, 1, 15, 7, 0, 0), eastern.ConvertFromUtc(winterUtc));
			Assert.Equal(summerUtc, eastern.ConvertToUtc(new DateTime(2024, 7, 1, 8, 0, 0)));
			Assert.Equal(winterUtc, eastern.ConvertToUtc(new DateTime(2024, 1, 15, 7, 0, 0)));
			// The web interface's bias: minutes to add to UTC while daylight saving is on.
			Assert.Equal(-240, -(eastern.UTCBias + eastern.UTCBiasDaylight));

			Assert.Null(TimeZoneImporter.GetValidTimeZone(9999, false));
			Assert.Equal(TimeZoneImporter.GetCurrentTimeZone().Index, TimeZoneImporter.GetValidTimeZone(9999, true).Index);
		}
	}
}
