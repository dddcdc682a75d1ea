using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Web;
using EvbeDex.ReportEngine.Charts;
using EvbeDex.ReportEngine.Definition;
using Nevron.Chart.WebForm;
using Nevron.GraphicsCore;

namespace EvbeDex.ReportEngine
{
    /// <summary>
    /// One report to produce: its own copy of the definition, the parameters the program passed
    /// for its data, the data the OnQueryData handler put in ReportData, and the output target.
    /// </summary>
    public class Report
    {
        #region Private Members

        private ReportDefinition usedDefinition;
        private Dictionary<string, object> parameters;
        private string theme;
        private string title;
        private int target;
        private ReportTopSummary preSummary;
        private DataTable reportData;
        private ReportFile rptFile;
        private List<string> chartFiles;

        #endregion Private Members

        #region Constructors

        public Report()
            : this(new ReportDefinition(), new Dictionary<string, object>(), "")
        {
        }

        public Report(ReportDefinition usedDefinition, Dictionary<string, object> parameters, string theme)
        {
            this.usedDefinition = usedDefinition;
            this.parameters = parameters;
            this.theme = theme;
            title = ReportingEngine.Translate(usedDefinition.ReportTitle);
            target = ReportDefinition.ReportTarget.Web;
            preSummary = new ReportTopSummary();
            reportData = null;
            rptFile = null;
            chartFiles = new List<string>();
        }

        #endregion Constructors

        #region Public Methods

        public void AppendLevelToTitle(string level)
        {
            if (!string.IsNullOrEmpty(level))
                title += " - " + level;
        }

        /// <summary>
        /// Asks the OnQueryData handler for the data and writes the report for Target: html with
        /// the charts and tables (Web, Email), or the tables as comma or tab separated lines
        /// (CSVThreaded, TABThreaded). The charts of an Email report are files listed in
        /// ChartFiles and named by cid: in the html; on the web they are inline images.
        /// </summary>
        public string Generate()
        {
            reportData = null;
            ReportingEngine.QueryData(this);

            StringBuilder sb = new StringBuilder();
            if (target == ReportDefinition.ReportTarget.CSVThreaded || target == ReportDefinition.ReportTarget.TABThreaded)
            {
                string sep = target == ReportDefinition.ReportTarget.CSVThreaded ? "," : "\t";
                sb.AppendLine(TextCell(title, sep));
                if (reportData != null)
                {
                    foreach (ReportTableConfig table in usedDefinition.TableConfig)
                    {
                        foreach (List<string> line in TableLines(table, false))
                            sb.AppendLine(string.Join(sep, line.Select(c => TextCell(c, sep)).ToArray()));
                    }
                }
                sb.AppendLine();
                return sb.ToString();
            }

            sb.Append("<div class=\"Report\"><div class=\"ReportTitle\">" + HttpUtility.HtmlEncode(title) + "</div>");
            sb.Append(preSummary.Render());
            if (reportData == null)
            {
                sb.Append(ReportingEngine.GetErrorText(ReportingEngine.Translate("@NoReportItems")));
            }
            else
            {
                foreach (ReportChartConfig chart in usedDefinition.ChartConfig)
                    sb.Append(RenderChart(chart));
                foreach (ReportTableConfig table in usedDefinition.TableConfig)
                    sb.Append(RenderTable(table));
            }
            sb.Append("</div>");
            return sb.ToString();
        }

        /// <summary>
        /// Writes the text into a new file of the temporary directory, .csv for CSVThreaded,
        /// .txt for TABThreaded and .htm otherwise, and names it in RptFile.
        /// </summary>
        public void CreateFile(string text)
        {
            string ext = target == ReportDefinition.ReportTarget.CSVThreaded ? ".csv" : target == ReportDefinition.ReportTarget.TABThreaded ? ".txt" : ".htm";
            string dir = ReportingEngine.LocalPath(ReportingEngine.TemporaryDirectory);
            Directory.CreateDirectory(dir);
            string name = Guid.NewGuid().ToString("N") + ext;
            File.WriteAllText(Path.Combine(dir, name), text, Encoding.UTF8);
            rptFile = new ReportFile(name);
        }

        #endregion Public Methods

        #region Private Methods

        /// <summary>
        /// The rows in the item's sort order; a sort column the data lacks (such as "Default")
        /// keeps the order of the data.
        /// </summary>
        private DataRow[] SortedRows(ReportItemConfig item)
        {
            if (item.Sort != "" && !reportData.Columns.Contains(item.Sort))
                return reportData.Select();
            return item.SortData(reportData);
        }

        /// <summary>
        /// The indexes of the table's visible columns that the data has.
        /// </summary>
        private List<int> VisibleColumns(DataItem di)
        {
            List<int> cols = new List<int>();
            for (int i = 0; i < di.Column.Count; i++)
            {
                if (reportData.Columns.Contains(di.Column[i]) && (i >= di.Visible.Count || di.Visible[i]))
                    cols.Add(i);
            }
            return cols;
        }

        private static string FormatValue(DataItem di, int i, object value)
        {
            if (value == null || value == DBNull.Value || (value is string && (string)value == ""))
                return (i >= di.DashOnNull.Count || di.DashOnNull[i]) ? "-" : "";
            string format = i < di.FormatString.Count && di.FormatString[i] != "" ? di.FormatString[i] : "{0}";
            try
            {
                return string.Format(CultureInfo.CurrentCulture, format, value);
            }
            catch (FormatException)
            {
                return value.ToString();
            }
        }

        /// <summary>
        /// The table as lines of cells: the column titles, the rows (no more than DefaultRows
        /// when that is a positive number), then the footer. The footer's first cell spans
        /// FooterColSpan columns and holds the footer title; each later column named in
        /// FooterColumnsTotal holds the total of that column over all rows of the data, not only
        /// the rows shown. With html the cells of an image column are img tags.
        /// </summary>
        private List<List<string>> TableLines(ReportTableConfig table, bool html)
        {
            DataItem di = table.Data;
            List<int> cols = VisibleColumns(di);
            List<List<string>> lines = new List<List<string>>();

            lines.Add(cols.Select(i => ReportingEngine.Translate(i < di.Title.Count ? di.Title[i] : di.Column[i])).ToList());

            DataRow[] rows = SortedRows(table);
            int max;
            if (int.TryParse(table.DefaultRows, out max) && max > 0 && rows.Length > max)
                rows = rows.Take(max).ToArray();
            foreach (DataRow row in rows)
            {
                List<string> line = new List<string>();
                foreach (int i in cols)
                {
                    string text = FormatValue(di, i, row[di.Column[i]]);
                    if (html && i < di.ImageUrl.Count && di.ImageUrl[i] != "" && text != "-" && text != "")
                        text = "<img src=\"" + HttpUtility.HtmlAttributeEncode(string.Format(di.ImageUrl[i], row[di.Column[i]])) + "\" alt=\"\" />";
                    else if (html)
                        text = HttpUtility.HtmlEncode(text);
                    line.Add(text);
                }
                lines.Add(line);
            }

            ReportTableFooter footer = table.Footer;
            if (footer != null && footer.FooterVisible.ToLowerInvariant() != "false" && cols.Count > 0)
            {
                int span;
                if (!int.TryParse(footer.FooterColSpan, out span) || span < 1)
                    span = 1;
                List<string> line = new List<string>();
                string footerTitle = ReportingEngine.Translate(footer.FooterTitle);
                line.Add(html ? HttpUtility.HtmlEncode(footerTitle) : footerTitle);
                for (int c = span; c < cols.Count; c++)
                {
                    int i = cols[c];
                    string text = "";
                    if (footer.FooterColumnsTotal.Any(t => string.Equals(t, di.Column[i], StringComparison.OrdinalIgnoreCase)))
                        text = FormatValue(di, i, ColumnTotal(di.Column[i]));
                    line.Add(html ? HttpUtility.HtmlEncode(text) : text);
                }
                lines.Add(line);
            }
            return lines;
        }

        /// <summary>
        /// The sum of a column: a TimeSpan for TimeSpan cells, otherwise a number; a cell that is
        /// not a number (such as "-") counts as nothing.
        /// </summary>
        private object ColumnTotal(string column)
        {
            double total = 0;
            TimeSpan span = TimeSpan.Zero;
            bool isSpan = false;
            foreach (DataRow row in reportData.Rows)
            {
                object v = row[column];
                double d;
                if (v is TimeSpan)
                {
                    span += (TimeSpan)v;
                    isSpan = true;
                }
                else if (v is IConvertible && !(v is string) && !(v is DateTime) && v != DBNull.Value)
                    total += Convert.ToDouble(v, CultureInfo.InvariantCulture);
                else if (v is string && double.TryParse((string)v, NumberStyles.Any, CultureInfo.CurrentCulture, out d))
                    total += d;
            }
            if (isSpan)
                return span;
            return total;
        }

        private string RenderTable(ReportTableConfig table)
        {
            DataItem di = table.Data;
            List<int> cols = VisibleColumns(di);
            List<List<string>> lines = TableLines(table, true);
            bool hasFooter = lines.Count > 1 && table.Footer != null && table.Footer.FooterVisible.ToLowerInvariant() != "false" && cols.Count > 0;
            StringBuilder sb = new StringBuilder();
            sb.Append("<table class=\"" + (table.CSSClass != "" ? table.CSSClass : "ReportTable") + "\" cellpadding=\"0\" cellspacing=\"0\"><tr class=\"ReportTableHeader\">");
            foreach (string head in lines[0])
                sb.Append("<th>" + HttpUtility.HtmlEncode(head) + "</th>");
            sb.Append("</tr>");
            for (int r = 1; r < lines.Count - (hasFooter ? 1 : 0); r++)
            {
                sb.Append(r % 2 == 1 ? "<tr class=\"ReportRow\">" : "<tr class=\"ReportRowAlt\">");
                for (int c = 0; c < lines[r].Count; c++)
                    sb.Append("<td align=\"" + (cols[c] < di.Align.Count ? di.Align[cols[c]] : "left") + "\">" + lines[r][c] + "</td>");
                sb.Append("</tr>");
            }
            if (hasFooter)
            {
                List<string> footer = lines[lines.Count - 1];
                int span = cols.Count - footer.Count + 1;
                sb.Append("<tr class=\"ReportTableFooter\"><td colspan=\"" + span + "\" align=\"" + (table.Footer.FooterAlign != "" ? table.Footer.FooterAlign : "left") + "\">" + footer[0] + "</td>");
                for (int c = 1; c < footer.Count; c++)
                    sb.Append("<td align=\"" + (cols[span + c - 1] < di.Align.Count ? di.Align[cols[span + c - 1]] : "left") + "\">" + footer[c] + "</td>");
                sb.Append("</tr>");
            }
            sb.Append("</table>");
            return sb.ToString();
        }

        /// <summary>
        /// Draws a chart of the data into a png of the temporary directory. A pie shows the first
        /// value column; bar and line charts show one series for each value column. No more
        /// points or series than the colour wheel has colours are drawn; no rows, no chart.
        /// </summary>
        private string RenderChart(ReportChartConfig config)
        {
            int colours = ReportingEngine.ColorWheel.RptColors.Count;
            DataItem yItem = config.YDataItem;
            List<int> yCols = VisibleColumns(yItem);
            if (yCols.Count == 0 || colours == 0 || config.ChartType.ToLowerInvariant() == "none")
                return "";

            DataItem labelItem = ReportDefinition.ColumnsItem(new List<string> { config.LabelCol }, ReportingEngine.DataItems);
            DataRow[] rows = SortedRows(config).Take(colours).ToArray();
            if (rows.Length == 0)
                return "";
            List<ChartSeries> series = new List<ChartSeries>();
            foreach (int i in yCols.Take(colours))
            {
                ChartSeries cs = new ChartSeries();
                cs.ChartSeriesName = ReportingEngine.Translate(i < yItem.Title.Count ? yItem.Title[i] : yItem.Column[i]);
                foreach (DataRow row in rows)
                {
                    object v = row[yItem.Column[i]];
                    double d = 0;
                    if (v is TimeSpan)
                        d = ((TimeSpan)v).TotalSeconds;
                    else if (v != DBNull.Value && !(v is DateTime))
                        double.TryParse(Convert.ToString(v, CultureInfo.CurrentCulture), NumberStyles.Any, CultureInfo.CurrentCulture, out d);
                    string label = reportData.Columns.Contains(config.LabelCol) ? FormatValue(labelItem, 0, row[config.LabelCol]) : "";
                    cs.AddDataPoint(d, label);
                }
                series.Add(cs);
            }

            Chart chart;
            if (config.ChartType.ToLowerInvariant() == "pie")
                chart = new Pie(false, "", series[0], true);
            else
                chart = new SeriesChart(false, "", series[0], config.ChartType.ToLowerInvariant() == "line");
            for (int s = 1; s < series.Count; s++)
                chart.ChartNSeries.Add(series[s]);

            NChartControl ncc = chart.RenderChart(new NChartControl());
            string dir = ReportingEngine.LocalPath(ReportingEngine.TemporaryDirectory);
            Directory.CreateDirectory(dir);
            string name = Guid.NewGuid().ToString("N") + ".png";
            string path = Path.Combine(dir, name);
            ncc.ImageExporter.SaveToFile(path, new NSize(chart.ImageSize), NResolution.ScreenResolution, new NPngImageFormat());
            ncc.Dispose();

            string src;
            if (target == ReportDefinition.ReportTarget.Email)
            {
                chartFiles.Add(path);
                src = "cid:" + name;
            }
            else
            {
                src = "data:image/png;base64," + Convert.ToBase64String(File.ReadAllBytes(path));
                File.Delete(path);
            }
            return "<div class=\"ReportChart\"><img src=\"" + src + "\" width=\"" + chart.ImageSize.Width + "\" height=\"" + chart.ImageSize.Height + "\" alt=\"\" /></div>";
        }

        private static string TextCell(string text, string sep)
        {
            if (sep == "," && (text.Contains(",") || text.Contains("\"") || text.Contains("\n")))
                return "\"" + text.Replace("\"", "\"\"") + "\"";
            if (sep == "\t")
                return text.Replace("\t", " ");
            return text;
        }

        #endregion Private Methods

        #region Properties

        public ReportDefinition UsedDefinition
        {
            get { return usedDefinition; }
            set { usedDefinition = value; }
        }

        /// <summary>
        /// What the program passed to GetReport (EventArgs, StartDate, EndDate, GroupBy ...), for
        /// the OnQueryData handler.
        /// </summary>
        public Dictionary<string, object> Parameters
        {
            get { return parameters; }
        }

        public string Theme
        {
            get { return theme; }
        }

        /// <summary>
        /// The shown title: the definition's title translated, unless set.
        /// </summary>
        public string Title
        {
            get { return title; }
            set { title = value; }
        }

        /// <summary>
        /// One of the ReportDefinition.ReportTarget values.
        /// </summary>
        public int Target
        {
            get { return target; }
            set { target = value; }
        }

        public ReportTopSummary PreSummary
        {
            get { return preSummary; }
        }

        /// <summary>
        /// The data the OnQueryData handler set; null until it did.
        /// </summary>
        public DataTable ReportData
        {
            get { return reportData; }
            set { reportData = value; }
        }

        public ReportFile RptFile
        {
            get { return rptFile; }
        }

        /// <summary>
        /// The chart images an Email report wrote, full paths.
        /// </summary>
        public List<string> ChartFiles
        {
            get { return chartFiles; }
        }

        #endregion Properties
    }
}
