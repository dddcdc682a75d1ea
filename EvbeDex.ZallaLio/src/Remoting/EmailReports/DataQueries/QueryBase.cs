/*
 * Turns a report's group-by text into a StatisticData2Step step, matching names without regard to
 * case.
 */
using System;

namespace EvbeDex.ZallaLio.Remoting.EmailReports.DataQueries
{
    public class QueryBase
    {
        public static StatisticData2Step GetGrouping(string groupBy)
        {
            // Any unmatched text yields Hourly, and "hourday", "dayweek" and "monthyear" fold into
            // Hourly, Daily and Monthly. A null groupBy throws at the ToLowerInvariant call.
            StatisticData2Step grouping = StatisticData2Step.Hourly;

            switch (groupBy.ToLowerInvariant())
            {
                case "hourly":
                    grouping = StatisticData2Step.Hourly;
                    break;
                case "hourday":
                    grouping = StatisticData2Step.Hourly;
                    break;
                case "daily":
                    grouping = StatisticData2Step.Daily;
                    break;
                case "dayweek":
                    grouping = StatisticData2Step.Daily;
                    break;
                case "weekly":
                    grouping = StatisticData2Step.Weekly;
                    break;
                case "monthly":
                    grouping = StatisticData2Step.Monthly;
                    break;
                case "monthyear":
                    grouping = StatisticData2Step.Monthly;
                    break;
                case "quarterly":
                    grouping = StatisticData2Step.Quarterly;
                    break;
            }
            return grouping;
        }
    }
}
