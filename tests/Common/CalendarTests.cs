using System;
using EvbeDex.Standards.Calendaring;
using Xunit;

namespace Tests.Common
{
	public class CalendarTests
	{
		private const string Ics = "BEGIN:VCALENDAR\r\nVERSION:2.0\r\nMETHOD:REQUEST\r\nBEGIN:VEVENT\r\nUID:e1\r\nSUMMARY:Team\\, weekly\r\n" +
			"DTSTART:20240101T090000Z\r\nDTEND:20240101T100000Z\r\nRRULE:FREQ=WEEKLY;BYDAY=MO,WE;COUNT=4\r\nEXDATE:20240103T090000Z\r\n" +
			"ORGANIZER;CN=\"Boss\":MAILTO:boss@example.com\r\nATTENDEE;PARTSTAT=ACCEPTED:MAILTO:a@example.com\r\n" +
			"BEGIN:VALARM\r\nACTION:DISPLAY\r\nTRIGGER:-PT15M\r\nDESCRIPTION:Soon\r\nEND:VALARM\r\nEND:VEVENT\r\nEND:VCALENDAR\r\n";

		[Fact]
		public void RecurringEventExpandsSkipsExcludedDatesAndSurvivesARoundTrip()
		{
			VCalendar cal = VCalendar.Parse(Ics);
			Assert.Equal(MethodTypes.REQUEST, cal.Method);
			Event e = cal.EventList[0];
			Assert.Equal("Team, weekly", e.Summary);
			Assert.Equal("accepted", e.AttendeeList[0].ParticipationStatus.ToLowerInvariant());

			// What the calendar views ask: the occurrences in January, in local time (here UTC+1).
			TimeSpan bias = TimeSpan.FromHours(1);
			DateTime[] dates = e.DatesInRange(new DateTime(2024, 1, 1), new DateTime(2024, 2, 1), cal, bias);
			Assert.Equal(new DateTime[] { new DateTime(2024, 1, 1, 10, 0, 0), new DateTime(2024, 1, 8, 10, 0, 0), new DateTime(2024, 1, 10, 10, 0, 0) }, dates);
			Assert.Equal(new DateTime(2024, 1, 8, 11, 0, 0), e.Constrain(dates[1], dates[1].Date)[1]);

			// The reminder 15 minutes before the second occurrence, in UTC.
			Assert.Equal(new DateTime(2024, 1, 8, 8, 45, 0), e.GetAlertsInRange(new DateTime(2024, 1, 8, 8, 0, 0), new DateTime(2024, 1, 8, 9, 0, 0), cal, bias));

			Event again = VCalendar.Parse(cal.ToString()).EventList[0];
			Assert.Equal("FREQ=WEEKLY;COUNT=4;BYDAY=MO,WE", again.RRule.ToString());
			Assert.Equal(-15, again.AlarmList[0].Trigger.Relative.TotalMinutes);
			Assert.Single(again.ExcludedDates);
			Assert.Equal("MAILTO:boss@example.com", again.OrganizedBy.Address);
		}
	}
}
