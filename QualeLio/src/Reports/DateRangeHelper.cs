using System;

namespace QualeLio.Reports
{
    /// <summary>
    /// The dates of a named report range (Today, Yesterday, Last7Days, Last30Days, WeekToDate, MonthToDate,
    /// QuarterToDate, YearToDate, LastWeek, LastMonth, LastQuarter, LastYear), counted from today: DTStart at the
    /// start of its first day, DTEnd at the end of its last. An unknown name gives today.
    /// </summary>
    public class DateRangeHelper
    {
        public DateTime DTStart;
        public DateTime DTEnd;

        public void SetDateRange(string range)
        {
            DateTime today = DateTime.Today;
            DateTime start = today, end = today;
            DateTime quarter = new DateTime(today.Year, (today.Month - 1) / 3 * 3 + 1, 1);
            DateTime week = today.AddDays(-(int)today.DayOfWeek);
            switch ((range ?? "").ToUpperInvariant())
            {
                case "YESTERDAY": start = end = today.AddDays(-1); break;
                case "LAST7DAYS": start = today.AddDays(-6); break;
                case "LAST30DAYS": start = today.AddDays(-29); break;
                case "WEEKTODATE": start = week; break;
                case "MONTHTODATE": start = new DateTime(today.Year, today.Month, 1); break;
                case "QUARTERTODATE": start = quarter; break;
                case "YEARTODATE": start = new DateTime(today.Year, 1, 1); break;
                case "LASTWEEK": start = week.AddDays(-7); end = week.AddDays(-1); break;
                case "LASTMONTH": start = new DateTime(today.Year, today.Month, 1).AddMonths(-1); end = start.AddMonths(1).AddDays(-1); break;
                case "LASTQUARTER": start = quarter.AddMonths(-3); end = quarter.AddDays(-1); break;
                case "LASTYEAR": start = new DateTime(today.Year - 1, 1, 1); end = start.AddYears(1).AddDays(-1); break;
            }
            DTStart = start;
            DTEnd = end.AddDays(1).AddSeconds(-1);
        }
    }
}
