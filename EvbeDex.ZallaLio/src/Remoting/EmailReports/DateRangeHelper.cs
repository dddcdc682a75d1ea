/*
 * Turns a named reporting period into an inclusive start and end time relative to an origin day,
 * and looks up a user's stored time zone index. Every range starts at 00:00:00 on its first day
 * and ends at 23:59:59 on its last. Weeks start on Sunday, and quarters start in January, April,
 * July and October.
 */
using System;
using EvbeDex.ZallaLio.MailStore;
using EvbeDex.Common.TimeZone;
using EvbeDex.Common;

namespace EvbeDex.ZallaLio.Remoting.EmailReports
{
    public class DateRangeHelper
    {
        /// <summary>
        /// Returns the time zone index from the user's settings. It returns 0 when GetUser reports
        /// no match or when anything throws, so callers cannot tell a missing user from a stored
        /// index of 0.
        /// </summary>
        public static int GetUsersTimeZoneIndex(string emailAddress)
        {
            try
            {
                Mailman mailman = Mailman.Get();
                User user = null;
                if (mailman.GetUser(emailAddress, ref user))
                    return user.Settings.timeZoneIndex;
            }
            catch { }
            return 0;
        }

        public static void GetDatesFromDateRange(string dateRangeStr, DateTime dateOrigin, out DateTime dateStart, out DateTime dateEnd)
        {
            // Both bounds begin on the origin's calendar day with its time of day dropped, and the
            // cases below only move them. A range name that matches no case therefore yields just
            // that day.
            dateStart =new DateTime(dateOrigin.Year, dateOrigin.Month, dateOrigin.Day, 0, 0, 0);
            dateEnd = new DateTime(dateOrigin.Year, dateOrigin.Month, dateOrigin.Day, 23, 59, 59);
            // Matching ignores case; a null range name throws here.
            switch (dateRangeStr.ToUpperInvariant())
            {
                case "TODAY":
                    break;
                case "YESTERDAY":
                    dateStart = dateStart.AddDays(-1);
                    dateEnd = dateEnd.AddDays(-1);
                    break;
                case "LAST7DAYS":
                    dateStart = dateStart.AddDays(-6);
                    break;
                case "LAST30DAYS":
                    dateStart = dateStart.AddDays(-29);
                    break;
                case "WEEKTODATE":
                    // If the origin is already a Sunday the start stays put; from a Wednesday it
                    // steps back three days.
                    while (dateStart.DayOfWeek != DayOfWeek.Sunday)
                        dateStart = dateStart.AddDays(-1);
                    break;
                case "MONTHTODATE":
                    dateStart = new DateTime(dateOrigin.Year, dateOrigin.Month, 1, 0, 0, 0);
                    break;
                case "QUARTERTODATE":
                    // Steps back one month at a time to the quarter's first month; for example, an
                    // origin in May stops at April, and the day is then reset to 1.
                    while (dateStart.Month != 1 && dateStart.Month != 4 && dateStart.Month != 7 && dateStart.Month != 10)
                        dateStart = dateStart.AddMonths(-1);
                    dateStart = new DateTime(dateStart.Year, dateStart.Month, 1, 0, 0, 0);
                    break;
                case "YEARTODATE":
                    dateStart = new DateTime(dateOrigin.Year, 1, 1, 0, 0, 0);
                    break;
                case "LASTWEEK":
                    // From a Wednesday origin this goes back to the previous Wednesday, then to
                    // the Sunday before it; the end is that Sunday plus six days, a Saturday, at
                    // 23:59:59.
                    dateStart = dateStart.AddDays(-7);
                    while (dateStart.DayOfWeek != DayOfWeek.Sunday)
                        dateStart = dateStart.AddDays(-1);
                    dateEnd = new DateTime(dateStart.Year, dateStart.Month, dateStart.Day, 23, 59, 59);
                    dateEnd = dateEnd.AddDays(6);
                    break;
                case "LASTMONTH":
                    // AddMonths clamps the day, so an origin on the 31st that follows a 30-day
                    // month lands on day 30, and subtracting 29 days gives day 1. The end is the
                    // next month's first midnight minus one second.
                    dateStart = dateStart.AddMonths(-1);
                    dateStart = dateStart.AddDays(-(dateStart.Day - 1));
                    dateEnd = dateStart.AddMonths(1);
                    dateEnd = dateEnd.AddSeconds(-1);
                    break;
                case "LASTQUARTER":
                    // An origin in February moves to November of the prior year, walks back to
                    // October, and the range runs from the first of October to the last second of
                    // December.
                    dateStart = dateStart.AddMonths(-3);
                    while (dateStart.Month != 1 && dateStart.Month != 4 && dateStart.Month != 7 && dateStart.Month != 10)
                        dateStart = dateStart.AddMonths(-1);
                    dateStart = new DateTime(dateStart.Year, dateStart.Month, 1, 0, 0, 0);
                    dateEnd = dateStart.AddMonths(3);
                    dateEnd = dateEnd.AddSeconds(-1);
                    break;
                case "LASTYEAR":
                    dateStart = new DateTime(dateStart.Year - 1, 1, 1, 0, 0, 0);
                    dateEnd = dateStart.AddYears(1);
                    dateEnd = dateEnd.AddSeconds(-1);
                    break;
            }
        }
    }//Class
}//Namespace
