using System;
using System.Collections.Generic;
using System.IO;
using System.Web;
using System.Web.UI.WebControls;
using System.Xml;

namespace EvbeDex.ReportEngine
{
    /// <summary>
    /// Holds the loaded report configuration (colour wheel, data items, global option defaults and
    /// report definitions) and hands out reports. The program fills the data of each report through
    /// OnQueryData.
    /// </summary>
    public static class ReportingEngine
    {
        #region Private Members

        private static string temporaryDirectory = "";
        private static string configDirectory = "";
        private static string productName = "";
        private static Version productVersion = new Version(0, 0, 0, 0);
        private static ColorWheel colorWheel = new ColorWheel();
        private static DataItemHandler dataItems = new DataItemHandler();
        private static Dictionary<string, List<string>> globalDefaults = new Dictionary<string, List<string>>(StringComparer.OrdinalIgnoreCase);
        // Definitions are kept as their xml, and each report reads its own copy from it.
        private static Dictionary<string, XmlElement> definitions = new Dictionary<string, XmlElement>(StringComparer.OrdinalIgnoreCase);
        private static List<string> definitionOrder = new List<string>();

        #endregion Private Members

        #region Events

        /// <summary>
        /// Raised by Report.Generate for the report's data: the handler puts a table made by
        /// DataMaker and filled for UsedDefinition.QueryName into e.DataReport.ReportData.
        /// </summary>
        public static event EventHandler<ReportQueryEventArgs> OnQueryData;

        #endregion Events

        #region Loading

        public static void AddColorWheel(string xmlFile)
        {
            colorWheel = new ColorWheel(LocalPath(xmlFile));
        }

        public static void AddDataItems(string xmlFile)
        {
            DataItemHandler handler = new DataItemHandler(LocalPath(xmlFile));
            handler.LoadDataItems();
            dataItems.DataItems.AddRange(handler.DataItems);
        }

        /// <summary>
        /// Reads the Option elements of DataDefaults.xml: the values a report option offers when
        /// the report lists none of its own.
        /// </summary>
        public static void AddGlobalDefaults(string xmlFile)
        {
            XmlDocument doc = new XmlDocument();
            doc.Load(LocalPath(xmlFile));
            foreach (XmlElement el in doc.GetElementsByTagName("Option"))
            {
                List<string> values = new List<string>();
                foreach (XmlNode v in el.SelectNodes("Value"))
                    values.Add(v.InnerText.Trim());
                globalDefaults[el.GetAttribute("name")] = values;
            }
        }

        /// <summary>
        /// Loads the Report elements of a definition file. A .txt file instead lists definition
        /// files, one a line, relative to its own folder; empty lines and lines starting with # are
        /// skipped. A report loaded again under the same id replaces the earlier one.
        /// </summary>
        public static void AddReportFromConfig(string file)
        {
            file = LocalPath(file);
            if (Path.GetExtension(file).ToLowerInvariant() == ".txt")
            {
                foreach (string line in File.ReadAllLines(file))
                {
                    string name = line.Trim();
                    if (name != "" && !name.StartsWith("#"))
                        AddReportFromConfig(Path.Combine(Path.GetDirectoryName(file), LocalPath(name)));
                }
                return;
            }
            XmlDocument doc = new XmlDocument();
            doc.Load(file);
            foreach (XmlElement el in doc.GetElementsByTagName("Report"))
            {
                string id = el.GetAttribute("id").Trim();
                if (!definitions.ContainsKey(id))
                    definitionOrder.Add(id);
                definitions[id] = el;
            }
        }

        #endregion Loading

        #region Reports

        public static Report GetReport(string reportId)
        {
            return GetReport(reportId, null, "");
        }

        public static Report GetReport(string reportId, Dictionary<string, object> parameters)
        {
            return GetReport(reportId, parameters, "");
        }

        /// <summary>
        /// A new report of the definition with that id (in any letter case); parameters are kept
        /// for the OnQueryData handler. An unknown id throws.
        /// </summary>
        public static Report GetReport(string reportId, Dictionary<string, object> parameters, string theme)
        {
            ReportDefinition rd = GetDefinition(reportId);
            if (rd == null)
                throw new ArgumentException("Unknown report " + reportId);
            return new Report(rd, parameters ?? new Dictionary<string, object>(), theme);
        }

        public static string GetReportTitle(string reportId)
        {
            ReportDefinition rd = GetDefinition(reportId);
            return rd == null ? "" : Translate(rd.ReportTitle);
        }

        /// <summary>
        /// The title of a column: as the report's tables or charts give it, else as the first data
        /// item holding that column gives it, else the column name.
        /// </summary>
        public static string GetReportTitle(Report rpt, string column)
        {
            List<DataItem> items = new List<DataItem>();
            foreach (Definition.ReportTableConfig table in rpt.UsedDefinition.TableConfig)
                items.Add(table.Data);
            foreach (Definition.ReportChartConfig chart in rpt.UsedDefinition.ChartConfig)
                items.Add(chart.YDataItem);
            DataItem global = dataItems.GetDataItemValue(column);
            if (global != null)
                items.Add(global);
            foreach (DataItem di in items)
            {
                int i = di.Column.FindIndex(c => string.Equals(c, column, StringComparison.OrdinalIgnoreCase));
                if (i >= 0 && i < di.Title.Count)
                    return Translate(di.Title[i]);
            }
            return column;
        }

        /// <summary>
        /// The custom variables of a report (reportLevel, alwaysShow, startingGroupBy ...); empty
        /// for an unknown id.
        /// </summary>
        public static Dictionary<string, string> GetCustomVariables(string reportId)
        {
            ReportDefinition rd = GetDefinition(reportId);
            return rd == null ? new Dictionary<string, string>() : rd.CustomVariables;
        }

        public static string GetReportTimeFrame(string reportId)
        {
            ReportDefinition rd = GetDefinition(reportId);
            return rd == null ? "" : rd.TimeFrame;
        }

        /// <summary>
        /// List entries ("|-- " and the title, valued by id) of the reports, in load order, whose
        /// variable matches the value and whose reportLevel is the level (both in any letter
        /// case). With customOnly, reports whose allowCustom variable is "false" are left out.
        /// </summary>
        public static List<ListItem> GetReportListItems(bool customOnly, string variable, string value, string level)
        {
            List<ListItem> items = new List<ListItem>();
            foreach (string id in definitionOrder)
            {
                Dictionary<string, string> vars = GetCustomVariables(id);
                string v;
                if (customOnly && vars.TryGetValue("allowCustom", out v) && v.ToLowerInvariant() == "false")
                    continue;
                if (!vars.TryGetValue(variable, out v) || !string.Equals(v, value, StringComparison.OrdinalIgnoreCase))
                    continue;
                if (!vars.TryGetValue("reportLevel", out v) || !string.Equals(v, level, StringComparison.OrdinalIgnoreCase))
                    continue;
                items.Add(new ListItem("|-- " + GetReportTitle(id), GetDefinition(id).ReportID));
            }
            return items;
        }

        #endregion Reports

        #region Text

        /// <summary>
        /// A text starting with @ or ~ is a resource id and comes back translated; any other text
        /// comes back as it is. An untranslated column title (~ReportColTitle_X) comes back as the
        /// column name.
        /// </summary>
        public static string Translate(string text)
        {
            if (string.IsNullOrEmpty(text) || (text[0] != '@' && text[0] != '~'))
                return text;
            return EvbeDex.Common.ResourceManager.GetGlobalResourceString(text, "ReportColTitle_");
        }

        public static string GetErrorText(string message)
        {
            return "<div class=\"ReportError\">" + HttpUtility.HtmlEncode(message) + "</div>";
        }

        /// <summary>
        /// The line printed under reports: product, version and the time of printing.
        /// </summary>
        public static string FooterInfo
        {
            get
            {
                return "<div class=\"ReportFooterInfo\">" + HttpUtility.HtmlEncode(Translate(productName) + " " + productVersion.ToString(3) + " - " + DateTime.Now.ToString("g")) + "</div>";
            }
        }

        #endregion Text

        #region Internal

        internal static void QueryData(Report rpt)
        {
            EventHandler<ReportQueryEventArgs> handler = OnQueryData;
            if (handler != null)
                handler(rpt, new ReportQueryEventArgs(rpt));
        }

        internal static DataItemHandler DataItems
        {
            get { return dataItems; }
        }

        /// <summary>
        /// The callers write paths with backslashes; elsewhere than Windows they become the
        /// local separator.
        /// </summary>
        internal static string LocalPath(string path)
        {
            return Path.DirectorySeparatorChar == '\\' ? path : path.Replace('\\', Path.DirectorySeparatorChar);
        }

        private static ReportDefinition GetDefinition(string reportId)
        {
            XmlElement el;
            if (reportId == null || !definitions.TryGetValue(reportId.Trim(), out el))
                return null;
            return ReportDefinition.Load(el, dataItems, globalDefaults);
        }

        #endregion Internal

        #region Properties

        public static string TemporaryDirectory
        {
            get { return temporaryDirectory; }
            set { temporaryDirectory = value; }
        }

        public static string ConfigDirectory
        {
            get { return configDirectory; }
            set { configDirectory = value; }
        }

        public static string ProductName
        {
            get { return productName; }
            set { productName = value; }
        }

        public static Version ProductVersion
        {
            get { return productVersion; }
            set { productVersion = value; }
        }

        public static ColorWheel ColorWheel
        {
            get { return colorWheel; }
        }

        #endregion Properties
    }
}
