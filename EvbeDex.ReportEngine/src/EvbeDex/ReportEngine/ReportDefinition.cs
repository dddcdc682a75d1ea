using System;
using System.Collections.Generic;
using System.Xml;
using EvbeDex.ReportEngine.Definition;

namespace EvbeDex.ReportEngine
{
    /// <summary>
    /// A report as its definition file describes it: id, title, query, console options, custom
    /// variables, tables and charts. Each Report gets its own copy, so changing it changes one
    /// report only.
    /// </summary>
    public class ReportDefinition
    {
        /// <summary>
        /// What Report.Generate writes: the web page, an email, or comma or tab separated text.
        /// </summary>
        public class ReportTarget
        {
            public const int Web = 1;
            public const int Email = 2;
            public const int CSVThreaded = 4;
            public const int TABThreaded = 5;
        }

        #region Private Members

        private string reportID;
        private string reportTitle;
        private string reportFriendlyName;
        private string queryName;
        private string timeFrame;
        private Dictionary<string, string> customVariables;
        private List<ReportOption> rptOptions;
        private List<ReportTableConfig> tableConfig;
        private List<ReportChartConfig> chartConfig;

        #endregion Private Members

        #region Constructors

        public ReportDefinition()
        {
            reportID = "";
            reportTitle = "";
            reportFriendlyName = "";
            queryName = "";
            timeFrame = "";
            customVariables = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
            rptOptions = new List<ReportOption>();
            tableConfig = new List<ReportTableConfig>();
            chartConfig = new List<ReportChartConfig>();
        }

        #endregion Constructors

        #region Public Methods

        /// <summary>
        /// Reads a Report element. Tables take their columns from the data item named by their
        /// dataItem guid; charts take theirs from the values list, each column looked up in the
        /// data items. An option without values takes the values of the global default of that
        /// name.
        /// </summary>
        public static ReportDefinition Load(XmlElement report, DataItemHandler dataItems, Dictionary<string, List<string>> defaults)
        {
            ReportDefinition rd = new ReportDefinition();
            rd.reportID = report.GetAttribute("id").Trim().ToUpperInvariant();
            rd.reportTitle = report.GetAttribute("title");
            rd.reportFriendlyName = report.GetAttribute("friendlyName");
            rd.queryName = report.GetAttribute("queryName");
            rd.timeFrame = report.GetAttribute("timeFrame");

            foreach (XmlNode node in report.ChildNodes)
            {
                XmlElement el = node as XmlElement;
                if (el == null)
                    continue;
                switch (el.Name)
                {
                    case "Variable":
                        rd.customVariables[el.GetAttribute("name")] = el.GetAttribute("value");
                        break;
                    case "Option":
                        ReportOption opt = new ReportOption(el.GetAttribute("name"), el.GetAttribute("visible") != "false");
                        foreach (XmlNode v in el.SelectNodes("Value"))
                            opt.Values.Add(v.InnerText.Trim());
                        if (opt.Values.Count == 0 && defaults.ContainsKey(opt.Name))
                            opt.Values.AddRange(defaults[opt.Name]);
                        rd.rptOptions.Add(opt);
                        break;
                    case "Table":
                        ReportTableConfig table = new ReportTableConfig();
                        LoadItem(table, el, rd.queryName);
                        DataItem di = dataItems.GetDataItem(el.GetAttribute("dataItem"));
                        if (di != null)
                            table.Data = di.Copy();
                        table.DefaultRows = el.GetAttribute("defaultRows");
                        XmlElement footer = el["Footer"];
                        if (footer != null)
                        {
                            table.Footer = new ReportTableFooter();
                            table.Footer.FooterName = footer.GetAttribute("name");
                            table.Footer.FooterVisible = footer.GetAttribute("visible");
                            table.Footer.FooterAlign = footer.GetAttribute("align");
                            table.Footer.FooterTitle = footer.GetAttribute("title");
                            table.Footer.FooterColSpan = footer.GetAttribute("colSpan");
                            table.Footer.FooterColumnsTotal.AddRange(SplitList(footer.GetAttribute("columns")));
                        }
                        rd.tableConfig.Add(table);
                        break;
                    case "Chart":
                        ReportChartConfig chart = new ReportChartConfig();
                        LoadItem(chart, el, rd.queryName);
                        chart.ChartType = el.GetAttribute("type");
                        chart.LabelCol = el.GetAttribute("labelCol");
                        chart.YDataItem = ColumnsItem(SplitList(el.GetAttribute("values")), dataItems);
                        rd.chartConfig.Add(chart);
                        break;
                }
            }
            return rd;
        }

        /// <summary>
        /// Builds a data item of the given columns, each with the settings of the first loaded
        /// data item that has it; an unknown column gets the default settings.
        /// </summary>
        public static DataItem ColumnsItem(List<string> columns, DataItemHandler dataItems)
        {
            DataItem item = new DataItem();
            foreach (string col in columns)
            {
                DataItem found = dataItems.GetDataItemValue(col);
                if (found == null)
                {
                    found = new DataItem();
                    found.Column.Add(col);
                    found.Title.Add("~ReportColTitle_" + col);
                    found.ColType.Add("STRING");
                    found.FormatString.Add("{0}");
                    found.Align.Add("left");
                    found.DashOnNull.Add(true);
                    found.Visible.Add(true);
                    found.ImageUrl.Add("");
                }
                item.Column.AddRange(found.Column);
                item.Title.AddRange(found.Title);
                item.ColType.AddRange(found.ColType);
                item.FormatString.AddRange(found.FormatString);
                item.Align.AddRange(found.Align);
                item.DashOnNull.AddRange(found.DashOnNull);
                item.Visible.AddRange(found.Visible);
                item.ImageUrl.AddRange(found.ImageUrl);
            }
            return item;
        }

        #endregion Public Methods

        #region Private Methods

        private static void LoadItem(ReportItemConfig item, XmlElement el, string reportQuery)
        {
            item.CSSClass = el.GetAttribute("cssClass");
            item.QueryName = el.HasAttribute("queryName") ? el.GetAttribute("queryName") : reportQuery;
            item.Sort = el.GetAttribute("sort");
            item.SortOrder = el.GetAttribute("sortOrder");
            item.DataItemGuid = el.GetAttribute("dataItem");
            int loc;
            if (int.TryParse(el.GetAttribute("row"), out loc))
                item.RowLoc = loc;
            if (int.TryParse(el.GetAttribute("col"), out loc))
                item.ColLoc = loc;
        }

        private static List<string> SplitList(string list)
        {
            List<string> items = new List<string>();
            foreach (string s in list.Split(','))
            {
                if (s.Trim() != "")
                    items.Add(s.Trim());
            }
            return items;
        }

        #endregion Private Methods

        #region Properties

        public string ReportID
        {
            get { return reportID; }
            set { reportID = value; }
        }

        public string ReportTitle
        {
            get { return reportTitle; }
            set { reportTitle = value; }
        }

        public string ReportFriendlyName
        {
            get { return reportFriendlyName; }
            set { reportFriendlyName = value; }
        }

        /// <summary>
        /// The name the OnQueryData handler answers; the tables and charts name it too unless they
        /// give their own.
        /// </summary>
        public string QueryName
        {
            get { return queryName; }
            set { queryName = value; }
        }

        /// <summary>
        /// The default date range, for example "Last7Days".
        /// </summary>
        public string TimeFrame
        {
            get { return timeFrame; }
            set { timeFrame = value; }
        }

        public Dictionary<string, string> CustomVariables
        {
            get { return customVariables; }
        }

        public List<ReportOption> RptOptions
        {
            get { return rptOptions; }
        }

        public List<ReportTableConfig> TableConfig
        {
            get { return tableConfig; }
        }

        public List<ReportChartConfig> ChartConfig
        {
            get { return chartConfig; }
        }

        #endregion Properties
    }
}
