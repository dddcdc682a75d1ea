using System;
using EvbeDex.ZallaLio.Remoting;
using EvbeDex.Common;

using QualeLio.HelperClasses;

namespace QualeLio.Reports.DataQueries
{
    /// <summary>
    /// Parent class of DataQuery querying classes
    /// </summary>
    public class DataQuery
    {
        #region Helper Functions
        /// <summary>
        /// Takes a user inputted grouping string and converts it to the correct data grouping type.
        /// </summary>
        /// <param name="groupBy">User inputted grouping string</param>
        /// <returns>Data grouping type</returns>
        protected static StatisticData2Step GetGrouping(string groupBy)
        {
            // Any unrecognized name, including an empty one, falls back to Hourly. A null name
            // throws on ToLowerInvariant.
            StatisticData2Step group = StatisticData2Step.Hourly;
            switch (groupBy.ToLowerInvariant())
            {
                case "hourly":
                    group = StatisticData2Step.Hourly;
                    break;
                // The combined names map to their finer interval: "hourday" maps to Hourly,
                // "dayweek" to Daily, "monthyear" to Monthly.
                case "hourday":
                    group = StatisticData2Step.Hourly;
                    break;
                case "daily":
                    group = StatisticData2Step.Daily;
                    break;
                case "dayweek":
                    group = StatisticData2Step.Daily;
                    break;
                case "weekly":
                    group = StatisticData2Step.Weekly;
                    break;
                case "monthly":
                    group = StatisticData2Step.Monthly;
                    break;
                case "monthyear":
                    group = StatisticData2Step.Monthly;
                    break;
                case "quarterly":
                    group = StatisticData2Step.Quarterly;
                    break;
            }
            return group;
        }
        #endregion
    }
}
