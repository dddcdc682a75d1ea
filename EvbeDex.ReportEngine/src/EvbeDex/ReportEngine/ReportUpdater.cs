using System;
using System.Collections.Generic;
using EvbeDex.ReportEngine.Definition;

namespace EvbeDex.ReportEngine
{
    /// <summary>
    /// The report console's last choices (rows, sort, chart, values, grouping, date range) and
    /// their application to a report. The values are static, so every caller of the process
    /// shares them.
    /// </summary>
    public static class ReportUpdater
    {
        #region Private Members

        private static readonly string[] groupings = { "Hourly", "HourDay", "Daily", "DayWeek", "Weekly", "Monthly", "MonthYear", "Quarterly" };
        private static readonly string[] charts = { "None", "Pie", "Bar", "Line" };

        private static string maxRows = "";
        private static string sort = "";
        private static string sortOrder = "";
        private static string chartType = "";
        private static string value1 = "";
        private static string value2 = "";
        private static string groupBy = "";
        private static DateTime startDate = DateTime.MinValue;
        private static DateTime endDate = DateTime.MinValue;

        #endregion Private Members

        #region Public Methods

        /// <summary>
        /// Applies the choices to the report's definition, each only when the report's console
        /// shows that option (the console keeps defaults for hidden ones). An empty choice changes
        /// nothing; Sort "Default" keeps the definition's sort; ChartType "None" removes the
        /// charts; Value1 and Value2 ("None" for no value) become the charts' value columns; a
        /// grouping replaces the grouping column (Hourly, Daily ...) of the tables and charts.
        /// </summary>
        public static Report UpdateReportConfig(Report rpt)
        {
            ReportDefinition rd = rpt.UsedDefinition;
            bool grouping = Offers(rd, "GroupBy") && IsGrouping(groupBy);
            foreach (ReportTableConfig table in rd.TableConfig)
            {
                if (maxRows != "" && Offers(rd, "MaxRows"))
                    table.DefaultRows = maxRows;
                UpdateSort(rd, table);
                if (grouping)
                {
                    for (int i = 0; i < table.Data.Column.Count; i++)
                    {
                        if (IsGrouping(table.Data.Column[i]))
                        {
                            DataItem g = ReportDefinition.ColumnsItem(new List<string> { groupBy }, ReportingEngine.DataItems);
                            table.Data.Column[i] = groupBy;
                            table.Data.Title[i] = g.Title[0];
                            table.Data.FormatString[i] = g.FormatString[0];
                        }
                    }
                }
            }

            bool chartOption = Offers(rd, "Chart");
            if (chartOption && chartType.ToLowerInvariant() == "none")
                rd.ChartConfig.Clear();
            List<string> values = new List<string>();
            if (value1 != "" && value1.ToLowerInvariant() != "none" && Offers(rd, "Value1"))
                values.Add(value1);
            if (value2 != "" && value2.ToLowerInvariant() != "none" && Offers(rd, "Value2"))
                values.Add(value2);
            foreach (ReportChartConfig chart in rd.ChartConfig)
            {
                if (chartOption && chartType != "")
                    chart.ChartType = chartType;
                UpdateSort(rd, chart);
                if (values.Count > 0)
                    chart.YDataItem = ReportDefinition.ColumnsItem(values, ReportingEngine.DataItems);
                if (grouping && IsGrouping(chart.LabelCol))
                    chart.LabelCol = groupBy;
            }
            return rpt;
        }

        /// <summary>
        /// The console's name of a chart type ("None" when it is not one of the charts).
        /// </summary>
        public static string DetermineChart(string chart)
        {
            foreach (string c in charts)
            {
                if (string.Equals(c, (chart ?? "").Trim(), StringComparison.OrdinalIgnoreCase))
                    return c;
            }
            return "None";
        }

        /// <summary>
        /// True for an ascending order: "Ascending", "ASC" or the stored "1".
        /// </summary>
        public static bool DetermineDBSortOrder(string order)
        {
            order = (order ?? "").Trim().ToUpperInvariant();
            return order == "1" || order.StartsWith("ASC");
        }

        public static string DetermineDBSortOrder(bool ascending)
        {
            return ascending ? "Ascending" : "Descending";
        }

        #endregion Public Methods

        #region Private Methods

        private static void UpdateSort(ReportDefinition rd, ReportItemConfig item)
        {
            if (sort != "" && sort.ToLowerInvariant() != "default" && Offers(rd, "Sort"))
                item.Sort = sort;
            if (sortOrder != "" && Offers(rd, "SortOrder"))
                item.SortOrder = DetermineDBSortOrder(sortOrder) ? "ASC" : "DESC";
        }

        private static bool Offers(ReportDefinition rd, string option)
        {
            return rd.RptOptions.Exists(o => o.Visible && string.Equals(o.Name, option, StringComparison.OrdinalIgnoreCase));
        }

        private static bool IsGrouping(string column)
        {
            return Array.Exists(groupings, g => string.Equals(g, column, StringComparison.OrdinalIgnoreCase));
        }

        #endregion Private Methods

        #region Properties

        public static string MaxRows
        {
            get { return maxRows; }
            set { maxRows = value ?? ""; }
        }

        public static string Sort
        {
            get { return sort; }
            set { sort = value ?? ""; }
        }

        public static string SortOrder
        {
            get { return sortOrder; }
            set { sortOrder = value ?? ""; }
        }

        public static string ChartType
        {
            get { return chartType; }
            set { chartType = value ?? ""; }
        }

        public static string Value1
        {
            get { return value1; }
            set { value1 = value ?? ""; }
        }

        public static string Value2
        {
            get { return value2; }
            set { value2 = value ?? ""; }
        }

        public static string GroupBy
        {
            get { return groupBy; }
            set { groupBy = value ?? ""; }
        }

        public static DateTime StartDate
        {
            get { return startDate; }
            set { startDate = value; }
        }

        public static DateTime EndDate
        {
            get { return endDate; }
            set { endDate = value; }
        }

        #endregion Properties
    }
}
