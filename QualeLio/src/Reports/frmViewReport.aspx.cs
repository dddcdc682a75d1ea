/*
 * Shows one report page, chosen by the query string: a built-in report, a custom report, a
 * favorite, or a drill-down to a domain or a user. OnInit wires the Back icon and the refresh
 * timer. Page_Load checks rights, which may redirect, and sets date and grouping defaults. On the
 * first request it asks the options control for a report. ReportOptions1_GetReportClicked builds
 * the report objects, syncs them with the options console, renders their HTML into litReport and
 * sets up the icon bar scripts. Session-backed properties carry the report type, the last admin
 * report ids, the drilled domain and the printable HTML between requests, which the drill-down and
 * Back navigation rely on.
 */
using System;
using System.Collections.Generic;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using EvbeDex.Web;
using EvbeDex.ReportEngine;
using QualeLio.HelperClasses;
using EvbeDex.ZallaLio.Remoting;
using EvbeDex.ReportEngine.Definition;
using EvbeDex.Standards;
using EvbeDex.Reports;
using QualeLio.UserControls.PanelBarTemplates;
using EvbeDex.Web.HttpHandlers;


namespace QualeLio.Reports
{
    public partial class frmViewReport : CustomPage
    {

        #region Properties

        /// <summary>
        /// True only when the "level" query value is exactly "user". The comparison is
        /// case-sensitive, so "User" or a missing value both give false.
        /// </summary>
        public bool isUser
        {
            get
            {
                if (string.IsNullOrEmpty(this.Request.QueryString["level"]))
                {
                    return false;
                }
                if (this.Request.QueryString["level"] == "user")
                {
                    return true;
                }
                return false;
            }
        }

        /// <summary>
        /// Query-string fragment that passes the user level on to a linked page, including the
        /// trailing '&amp;'. It is empty whenever isUser is false.
        /// </summary>
        public string ReportLevel
        {
            get
            {
                if (isUser)
                {
                    return "level=user&";
                }
                return "";
            }
        }

        #endregion

        #region Events
        /// <summary>
        /// The handlers are attached here, before base.OnInit, so they are in place before the
        /// postback events for the Back icon and the timer are raised later in the page life cycle.
        /// </summary>
        protected override void OnInit(EventArgs e)
        {
            BackIcon.Click += new EventHandler(BackIcon_Click);
            tmrAutoRefresh.Tick += new EventHandler<EventArgs>(tmrAutoRefresh_Tick);
            base.OnInit(e);
        }
        /// <summary>
        /// Runs on every request, postbacks and timer ticks included. It rebuilds state that
        /// ASP.NET does not keep between requests, such as event subscriptions, and then takes one
        /// branch per kind of report id.
        /// </summary>
        protected void Page_Load(object sender, EventArgs e)
        {
            // The same precedence as the branches below applies: reportID wins over customID,
            // which wins over favoriteID. For reportID "abc" the help id becomes "/Reports/abc".
            if (!string.IsNullOrEmpty(this.Request.QueryString["reportID"]))
            {
                ExtraHelpID = "/Reports/" + this.Request.QueryString["reportID"];
            }
            else if (!string.IsNullOrEmpty(this.Request.QueryString["customID"]))
            {
                ExtraHelpID = "/Reports/Custom";
            }
            else if (!string.IsNullOrEmpty(this.Request.QueryString["favoriteID"]))
            {
                ExtraHelpID = "/Reports/Favorite";
            }

            // Called outside the try block so that its redirects are not caught and logged as page
            // errors. It runs before any report work, so a refused user never reaches the engine
            // calls.
            this.ValidatePermissions();

            // The literal keeps its Text across postbacks. Report output is appended with +=
            // later, so without this reset each refresh would stack a new copy under the old one.
            this.litReport.Text = "";

            EvbeDex.Web.RadHelper.Setup(this.RadWindowManager1, this.Page);
            EvbeDex.Web.RadHelper.Setup(this.RadSplitter1, this.Page);

            this.Title = this.ReportPageTitle;

            // On the first load only, updateLeft=true (in any letter case) registers a client
            // script that asks the parent frame to reload its section tree.
            if (!this.IsPostBack)
            {
                string updateLeft = this.Request.QueryString["updateLeft"];
                if (updateLeft != null && updateLeft.ToLowerInvariant() == "true")
                {
                    ScriptManager.RegisterClientScriptBlock(this.Page, this.GetType(), "UpdateTree",
                                                            "parent.UpdateSection('reload');", true);
                }
            }
            try
            {
                // Control event subscriptions are not kept across requests, so the handler must be
                // attached on every load, before GetReport can be called below or by the timer.
                this.ReportOptions1.GetReportClicked += new ReportOptions.GetReportClickedHandler(this.ReportOptions1_GetReportClicked);

                if (this.Request.QueryString["reportID"] != null)
                {
                    string rptId = this.Request.QueryString["reportID"];
                    bool isCustomOrFavorite = false;
                    // ReportType is read from session before it is overwritten with "Normal". This
                    // tells whether the previous view was a custom or favorite report, and
                    // LoadDefaultDateRange receives that as a flag.
                    if (this.ReportType.ToLowerInvariant() == "custom" || this.ReportType.ToLowerInvariant() == "favorite")
                    {
                        isCustomOrFavorite = true;
                    }
                    // The date range comes from the report's configured time frame.
                    // SetPageLoadDefaults then applies the starting group-by and the optional
                    // auto-refresh timer.
                    this.ReportOptions1.LoadDefaultDateRange(ReportingEngine.GetReportTimeFrame(rptId), isCustomOrFavorite);
                    this.ReportType = "Normal";

                    this.SetPageLoadDefaults(rptId);
                }
                else if (this.Request.QueryString["customID"] != null)
                {
                    this.ReportType = "Custom";
                    // Custom and favorite reports always pass true to LoadDefaultDateRange and
                    // take their date range from the stored definition. SetSessionGUID records the
                    // id for the admin Back navigation.
                    CustomReport cRpt = ReportHelper.GetCustomReport(this.Request.QueryString["customID"], this.isUser);
                    this.ReportOptions1.LoadDefaultDateRange(cRpt.defaultDateRange, true);
                    this.SetSessionGUID(this.Request.QueryString["customID"]);
                }
                else if (this.Request.QueryString["favoriteID"] != null)
                {
                    this.ReportType = "Favorite";
                    FavoriteReport fReport = ReportHelper.GetFavoriteReport(this.Request.QueryString["favoriteID"], this.isUser);
                    this.ReportOptions1.LoadDefaultDateRange(fReport.defaultDateRange, true);

                    if (this.ExtraHelpID == "favorite")
                    {
                        this.ExtraHelpID = fReport.idReport;
                    }

                    this.SetSessionGUID(this.Request.QueryString["favoriteID"]);
                }
                else if (this.Request.QueryString["drillToId"] != null)
                {
                    // A drill-down only applies the target report's defaults. ReportType is left
                    // unchanged, so GetQSType still reflects the report the drill started from.
                    this.SetPageLoadDefaults(this.Request.QueryString["drillToId"]);
                }

                // Only the first request asks the options control for a report here. Postbacks and
                // timer ticks take other paths to GetReport.
                if (!this.IsPostBack)
                {
                    this.ReportOptions1.GetReport();
                }
            }
            catch (Exception ex)
            {
                // Any failure in loading options or defaults is logged and replaced by a localized
                // error message in the report area, so the page still renders.
                Utility.LogError(ex, "Error is occuring in method: frmViewReport.cs/Page_Load");
                this.litReport.Text = ReportingEngine.GetErrorText(PageString("ErrorOnPageLoad"));
            }


        }

        /// <summary>
        /// Builds the reports for the current query string, reconciles them with the options
        /// console, and writes their HTML into litReport. The branch order matches Page_Load:
        /// customID, favoriteID, reportID, then the domain drill-down, then the user drill-down.
        /// </summary>
        private void ReportOptions1_GetReportClicked(object sender, ReportConsoleEventArgs e)
        {
            try
            {
                // The console event args travel to the report builders under the "EventArgs" key.
                // The drill-down branches put impersonation fields on e and store it again under
                // the same key.
                Dictionary<string, object> spec = new Dictionary<string, object>();
                spec.Add("EventArgs", e);
                List<Report> rptList = new List<Report>();

                if (this.Request.QueryString["customID"] != null)
                {
                    // Only a custom report can yield several reports, so the loop below can render
                    // more than one. Every other branch adds exactly one.
                    rptList = ReportHelper.CreateCustomReportList(this.Request.QueryString["customID"].ToString(),
                                                                    spec, this.Page.Theme, isUser);
                }
                else if (this.Request.QueryString["favoriteID"] != null)
                {
                    Report fReport = ReportHelper.CreateFavoriteReport(
                            this.Request.QueryString["favoriteID"].ToString(), spec,
                            this.Page.Theme, isUser, false);
                    // The same split as in CreateNormalReport: the first load fills the console
                    // from the favorite's definition, and a postback pushes the console's choices
                    // into the definition.
                    if (!this.IsPostBack)
                    {
                        this.InitializeReportConsole(fReport);
                    }
                    else
                    {
                        this.UpdateReportDefinition(fReport);
                    }
                    this.SetSessionVariables(fReport);
                    rptList.Add(fReport);
                }
                else if (this.Request.QueryString["reportID"] != null)
                {
                    Report rpt = this.CreateNormalReport(this.Request.QueryString["reportID"], spec);
                    this.SetSessionVariables(rpt);
                    rptList.Add(rpt);
                }
                else if (this.Request.QueryString["domain"] != null && this.Request.QueryString["drillToId"] != null)
                {
                    // Domain drill-down: the report is built as if run within the given domain.
                    // The domain and drill id are saved in session so a later user drill-down and
                    // the Back icon can find their way back here.
                    e.ImpDomainName = (string)this.Request.QueryString["domain"];
                    spec["EventArgs"] = e;
                    this.LastDomainName = this.Request.QueryString["domain"];
                    this.LastDomainAdminGUID = this.Request.QueryString["drillToId"];
                    Report rpt = this.CreateNormalReport(this.Request.QueryString["drillToId"], spec);
                    this.SetSessionVariables(rpt);
                    rptList.Add(rpt);
                }
                else if (this.Request.QueryString["user"] != null && this.Request.QueryString["drillToId"] != null)
                {
                    // User drill-down: the impersonated user is the "user" query value joined with
                    // '@' to the domain saved by the earlier domain drill-down. For user "u1" and
                    // saved domain "d1" that gives "u1@d1".
                    e.ImpDomainName = this.LastDomainName;
                    e.ImpUserEmail = this.Request.QueryString["user"] + "@" + this.LastDomainName;
                    spec["EventArgs"] = e;
                    Report rpt = this.CreateNormalReport(this.Request.QueryString["drillToId"], spec);
                    
                    // CreateNormalReport has already synced the definition with the console. This
                    // branch calls UpdateReportDefinition again before the console values are
                    // copied into ReportUpdater.
                    this.UpdateReportDefinition(rpt);
                    this.SetSessionVariables(rpt);
                    rptList.Add(rpt);
                }

                if (rptList.Count > 0)
                {
                    int count = 0;
                    foreach (Report rpt in rptList)
                    {
                        // Only the first report's title gets the level suffix (host name, domain
                        // or user email) from DetermineReportLevel. Further reports in a custom
                        // list keep their own titles.
                        if (count == 0)
                        {
                            string level = this.DetermineReportLevel(rpt.UsedDefinition.ReportID);
                            rpt.AppendLevelToTitle(level);
                        }
                        // The date-range summary is optional. Any failure while formatting or
                        // generating it is swallowed, and the report is still rendered without the
                        // summary.
                        try
                        {
                            string dtS = e.DTStart.ToShortDateString();
                            string dtE = e.DTStop.ToShortDateString();
                            List<SummaryItem> summs = new List<SummaryItem>() { new SummaryItem(GlobalString("@DateRange"), string.Format(GlobalString("@DateRangeValue"), dtS, dtE)) };
                            rpt.PreSummary.GenerateSummaryHTML(summs);
                        }
                        catch { }
                        rpt.Target = ReportDefinition.ReportTarget.Web;
                        // Each report's HTML is appended in list order. That is why Page_Load
                        // clears the literal first.
                        this.litReport.Text += rpt.Generate();
                        count++;
                    }
                }
                else
                {
                    // Reached when no query branch matched or a custom report yielded no items.
                    // The user sees a localized "no report items" message.
                    this.litReport.Text = ReportingEngine.GetErrorText(GlobalString("@NoReportItems"));
                }

                // Session copy of the rendered reports plus the engine footer, kept for use beyond
                // this request. It is written even when the output is the no-items message.
                this.PrintCode = this.litReport.Text + "<br />" + ReportingEngine.FooterInfo;
                this.SetupIconBarOnClicks();
            }
            catch (Exception ex)
            {
                Utility.LogError(ex, "Error is occuring in method: frmViewReport.cs/ReportOptions1_GetReportClick");
                this.litReport.Text = ReportingEngine.GetErrorText(PageString("ErrorOnGetReport"));
            }
        }

        /// <summary>
        /// Gets the report from the engine for the given id and theme. On the first load it fills
        /// the console from the report's definition; on postbacks it applies the console's current
        /// choices to that definition instead.
        /// </summary>
        private Report CreateNormalReport(string reportId, Dictionary<string, object> specs)
        {
            Report rpt = ReportingEngine.GetReport(reportId, specs, this.Page.Theme);
            if (!this.IsPostBack)
            {
                this.InitializeReportConsole(rpt);
            }
            else
            {
                this.UpdateReportDefinition(rpt);
            }
            return rpt;
        }

        /// <summary>
        /// Reads the report's custom variables. "startingGroupBy" becomes the console's first
        /// group-by, defaulting to "". A positive "autoRefresh" value turns on the timer with that
        /// interval in milliseconds, so "60000" refreshes once a minute.
        /// </summary>
        private void SetPageLoadDefaults(string rptId)
        {
            string groupByDefault = (ReportingEngine.GetCustomVariables(rptId).ContainsKey("startingGroupBy")) ? ReportingEngine.GetCustomVariables(rptId)["startingGroupBy"] : "";
            this.ReportOptions1.FirstGroupBy = groupByDefault;

            // int.Parse throws on a non-numeric value, and the exception ends in Page_Load's
            // catch. Zero, a negative number or a missing key leaves the timer as it was.
            int autoRefresh = (ReportingEngine.GetCustomVariables(rptId).ContainsKey("autoRefresh")) ? int.Parse(ReportingEngine.GetCustomVariables(rptId)["autoRefresh"]) : 0;
            if (autoRefresh > 0)
            {
                this.tmrAutoRefresh.Enabled = true;
                this.tmrAutoRefresh.Interval = autoRefresh;
            }
        }

        /// <summary>
        /// Copies the console state into ReportUpdater, one option at a time. A visible option
        /// takes the selected value from its list; a hidden option gets a fixed default. Option
        /// names outside the seven cases are ignored.
        /// </summary>
        private void SetSessionVariables(Report Rpt)
        {
            for (int i = 0; i < Rpt.UsedDefinition.RptOptions.Count; i++)
            {
                if (Rpt.UsedDefinition.RptOptions[i].Visible)
                {
                    string consoleOption = Rpt.UsedDefinition.RptOptions[i].Name;
                    switch (consoleOption)
                    {
                        case "MaxRows":
                            ReportUpdater.MaxRows = this.ReportOptions1.lstMaxRows.SelectedValue;
                            break;
                        case "Sort":
                            ReportUpdater.Sort = this.ReportOptions1.lstSortList.SelectedValue;
                            break;
                        case "SortOrder":
                            ReportUpdater.SortOrder = this.ReportOptions1.lstSortOrder.SelectedValue;
                            break;
                        case "Chart":
                            ReportUpdater.ChartType = this.ReportOptions1.lstChartList.SelectedValue;
                            break;
                        case "Value1":
                            ReportUpdater.Value1 = this.ReportOptions1.lstValue1.SelectedValue;
                            break;
                        case "Value2":
                            ReportUpdater.Value2 = this.ReportOptions1.lstValue2.SelectedValue;
                            break;
                        case "GroupBy":
                            ReportUpdater.GroupBy = this.ReportOptions1.lstGroupBy.SelectedValue;
                            break;
                    }
                }
                else
                {
                    // Defaults used when an option is not shown: 10 rows, "Default" sort,
                    // "Ascending" order, and "None" for chart, both values and group-by.
                    switch (Rpt.UsedDefinition.RptOptions[i].Name)
                    {
                        case "MaxRows":
                            ReportUpdater.MaxRows = "10";
                            break;
                        case "Sort":
                            ReportUpdater.Sort = "Default";
                            break;
                        case "SortOrder":
                            ReportUpdater.SortOrder = "Ascending";
                            break;
                        case "Chart":
                            ReportUpdater.ChartType = "None";
                            break;
                        case "Value1":
                            ReportUpdater.Value1 = "None";
                            break;
                        case "Value2":
                            ReportUpdater.Value2 = "None";
                            break;
                        case "GroupBy":
                            ReportUpdater.GroupBy = "None";
                            break;
                    }
                }
            }
        }

        /// <summary>
        /// Fills the console on first load. Each visible option shows its list and gets one item
        /// per allowed value. The table configs and then the chart configs pick the initial
        /// selections, so a chart config overrides any sort, order and group-by a table config set.
        /// </summary>
        private void InitializeReportConsole(Report Rpt)
        {
            int i, j;
            for (i = 0; i < Rpt.UsedDefinition.RptOptions.Count; i++)
            {
                string consoleOption;
                if (Rpt.UsedDefinition.RptOptions[i].Visible)
                {
                    // The switch sits inside the value loop, so a visible option with no values
                    // neither adds items nor shows its list.
                    for (j = 0; j < Rpt.UsedDefinition.RptOptions[i].Values.Count; j++)
                    {
                        consoleOption = Rpt.UsedDefinition.RptOptions[i].Name;
                        switch (consoleOption)
                        {
                            case "MaxRows":
                                this.ReportOptions1.ShowMaxRows = true;
                                // MaxRows values are added as plain strings, so the shown text and
                                // the value are the same.
                                this.ReportOptions1.lstMaxRows.Items.Add(Rpt.UsedDefinition.RptOptions[i].Values[j]);
                                break;
                            case "Sort":
                                this.ReportOptions1.ShowSortChoice = true;
                                this.ReportOptions1.lstSortList.Items.Add(new ListItem(
                                    ReportingEngine.GetReportTitle(Rpt,
                                                                   Rpt.UsedDefinition.RptOptions[i].Values[j]),
                                    Rpt.UsedDefinition.RptOptions[i].Values[j]));
                                break;
                            case "SortOrder":
                                this.ReportOptions1.ShowSortOrder = true;
                                // The display text comes from a global string whose key is '@'
                                // plus the value with spaces removed. For example, "Ascending"
                                // looks up "@Ascending".
                                this.ReportOptions1.lstSortOrder.Items.Add(new ListItem(
                                    this.GlobalString("@" + Rpt.UsedDefinition.RptOptions[i].Values[j].Replace(" ", "")),
                                    Rpt.UsedDefinition.RptOptions[i].Values[j]));
                                break;
                            case "Chart":
                                this.ReportOptions1.ShowChartChoice = true;
                                // Chart and GroupBy labels use the key "~Reporting_" plus the
                                // value with spaces removed. For example, "Day Week" looks up
                                // "~Reporting_DayWeek".
                                this.ReportOptions1.lstChartList.Items.Add(
                                    new ListItem(
                                        this.GlobalString("~Reporting_" +
                                                          Rpt.UsedDefinition.RptOptions[i].Values[j].Replace(" ", "")),
                                        Rpt.UsedDefinition.RptOptions[i].Values[j]));
                                break;
                            case "Value1":
                                this.ReportOptions1.ShowValue1 = true;
                                this.ReportOptions1.lstValue1.Items.Add(new ListItem(
                                    ReportingEngine.GetReportTitle(Rpt,
                                                                   Rpt.UsedDefinition.RptOptions[i].Values[j]),
                                    Rpt.UsedDefinition.RptOptions[i].Values[j]));
                                break;
                            case "Value2":
                                this.ReportOptions1.ShowValue2 = true;
                                this.ReportOptions1.lstValue2.Items.Add(new ListItem(
                                    ReportingEngine.GetReportTitle(Rpt,
                                                                   Rpt.UsedDefinition.RptOptions[i].Values[j]),
                                    Rpt.UsedDefinition.RptOptions[i].Values[j]));
                                break;
                            case "GroupBy":
                                this.ReportOptions1.ShowGroupBy = true;
                                this.ReportOptions1.lstGroupBy.Items.Add(
                                    new ListItem(
                                        this.GlobalString("~Reporting_" +
                                                          Rpt.UsedDefinition.RptOptions[i].Values[j].Replace(" ", "")),
                                        Rpt.UsedDefinition.RptOptions[i].Values[j]));
                                break;
                        }
                    }
                }
            }

            // Each table config overwrites the selections made by the previous one, so the last
            // config in the list decides.
            foreach (ReportTableConfig rptConfig in Rpt.UsedDefinition.TableConfig)
            {
                this.ReportOptions1.lstMaxRows.SelectedValue = rptConfig.DefaultRows;

                string sortList = rptConfig.Sort;
                string sortOrder = rptConfig.SortOrder;
                // The order match ignores case and only looks for "ASC". "asc" or "Ascending"
                // select Ascending; anything else, including "desc" or "", selects Descending.
                if (sortOrder.ToUpper().Contains("ASC"))
                {
                    this.ReportOptions1.lstSortOrder.SelectedValue = "Ascending";
                }
                else
                {
                    this.ReportOptions1.lstSortOrder.SelectedValue = "Descending";
                }
                this.ReportOptions1.lstSortList.SelectedValue = sortList;

                // These are substring tests, and the first match in this order wins. A column that
                // contains "Daily" but none of the earlier words selects Daily. If nothing
                // matches, group-by is left unchanged.
                if (rptConfig.Data.Column.Contains("Hourly"))
                {
                    this.ReportOptions1.lstGroupBy.SelectedValue = "Hourly";
                }
                else if (rptConfig.Data.Column.Contains("HourDay"))
                {
                    this.ReportOptions1.lstGroupBy.SelectedValue = "HourDay";
                }
                else if (rptConfig.Data.Column.Contains("Daily"))
                {
                    this.ReportOptions1.lstGroupBy.SelectedValue = "Daily";
                }
                else if (rptConfig.Data.Column.Contains("DayWeek"))
                {
                    this.ReportOptions1.lstGroupBy.SelectedValue = "DayWeek";
                }
                else if (rptConfig.Data.Column.Contains("Weekly"))
                {
                    this.ReportOptions1.lstGroupBy.SelectedValue = "Weekly";
                }
                else if (rptConfig.Data.Column.Contains("Monthly"))
                {
                    this.ReportOptions1.lstGroupBy.SelectedValue = "Monthly";
                }
                else if (rptConfig.Data.Column.Contains("MonthYear"))
                {
                    this.ReportOptions1.lstGroupBy.SelectedValue = "MonthYear";
                }
                else if (rptConfig.Data.Column.Contains("Quarterly"))
                {
                    this.ReportOptions1.lstGroupBy.SelectedValue = "Quarterly";
                }
            }

            // load Chart defaults
            foreach (ReportChartConfig cConfig in Rpt.UsedDefinition.ChartConfig)
            {
                // Chart configs run after the table configs and set the same sort, order and
                // group-by lists again, so for a report with a chart these values win.
                string sort = cConfig.Sort;
                string order = cConfig.SortOrder;
                if (order.ToUpper().Contains("ASC"))
                {
                    this.ReportOptions1.lstSortOrder.SelectedValue = "Ascending";
                }
                else
                {
                    this.ReportOptions1.lstSortOrder.SelectedValue = "Descending";
                }
                this.ReportOptions1.lstSortList.SelectedValue = sort;

                // Unlike the table loop, these are exact matches on the label column. At most one
                // can apply, and any other label leaves group-by unchanged.
                if (cConfig.LabelCol == "Hourly")
                {
                    this.ReportOptions1.lstGroupBy.SelectedValue = "Hourly";
                }
                if (cConfig.LabelCol == "HourDay")
                {
                    this.ReportOptions1.lstGroupBy.SelectedValue = "HourDay";
                }
                if (cConfig.LabelCol == "Daily")
                {
                    this.ReportOptions1.lstGroupBy.SelectedValue = "Daily";
                }
                if (cConfig.LabelCol == "DayWeek")
                {
                    this.ReportOptions1.lstGroupBy.SelectedValue = "DayWeek";
                }
                if (cConfig.LabelCol == "Weekly")
                {
                    this.ReportOptions1.lstGroupBy.SelectedValue = "Weekly";
                }
                if (cConfig.LabelCol == "Monthly")
                {
                    this.ReportOptions1.lstGroupBy.SelectedValue = "Monthly";
                }
                if (cConfig.LabelCol == "MonthYear")
                {
                    this.ReportOptions1.lstGroupBy.SelectedValue = "MonthYear";
                }
                if (cConfig.LabelCol == "Quarterly")
                {
                    this.ReportOptions1.lstGroupBy.SelectedValue = "Quarterly";
                }

                // ReportUpdater.DetermineChart maps the configured chart type to a chart list
                // value.
                this.ReportOptions1.lstChartList.SelectedValue = ReportUpdater.DetermineChart(cConfig.ChartType);
                string value1 = "";
                if (cConfig.YDataItem.Column.Count > 0)
                {
                    value1 = cConfig.YDataItem.Column[0];
                }
                // Two or more Y columns select both value lists from the first two. Exactly one
                // selects Value1 only. None leaves both lists as they were.
                if (cConfig.YDataItem.Column.Count >= 2)
                {
                    string value2 = cConfig.YDataItem.Column[1];
                    this.ReportOptions1.lstValue1.SelectedValue = value1;
                    this.ReportOptions1.lstValue2.SelectedValue = value2;
                }
                else if (cConfig.YDataItem.Column.Count == 1)
                {
                    this.ReportOptions1.lstValue1.SelectedValue = value1;
                }
            }
        }

        /// <summary>
        /// Reads the console's current choices, using "" for each list that is not visible, and
        /// passes all seven to ReportHelper.UpdateReportConfig together with the report.
        /// </summary>
        private void UpdateReportDefinition(Report Rpt)
        {
            string maxRows = "";
            string sortOrder = "";
            string sortList = "";
            string chart = "";
            string val1 = "";
            string val2 = "";
            string groupBy = "";
            // The Visible check keeps the selection of a hidden list out of the update.
            // UpdateReportConfig receives "" for that setting.
            if (this.ReportOptions1.lstMaxRows.Visible)
            {
                maxRows = this.ReportOptions1.lstMaxRows.SelectedValue;
            }
            if (this.ReportOptions1.lstSortOrder.Visible)
            {
                sortOrder = this.ReportOptions1.lstSortOrder.SelectedValue;
            }
            if (this.ReportOptions1.lstSortList.Visible)
            {
                sortList = this.ReportOptions1.lstSortList.SelectedValue;
            }
            if (this.ReportOptions1.lstChartList.Visible)
            {
                chart = this.ReportOptions1.lstChartList.SelectedValue;
            }
            if (this.ReportOptions1.lstValue1.Visible)
            {
                val1 = this.ReportOptions1.lstValue1.SelectedValue;
            }
            if (this.ReportOptions1.lstValue2.Visible)
            {
                val2 = this.ReportOptions1.lstValue2.SelectedValue;
            }
            if (this.ReportOptions1.lstGroupBy.Visible)
            {
                groupBy = this.ReportOptions1.lstGroupBy.SelectedValue;
            }
            Rpt = ReportHelper.UpdateReportConfig(Rpt, maxRows, sortList, sortOrder, chart, val1, val2, groupBy);
        }

        /// <summary>
        /// Enforces access by the kind of id in the query string, checked in this order: custom,
        /// report, domain drill-down, user drill-down. A refused user is redirected, which ends the
        /// request.
        /// </summary>
        private void ValidatePermissions()
        {
            // QueryString lookups ignore case, so "customId" here matches the "customID" used
            // elsewhere.
            if (this.Request.QueryString["customId"] != null)
            {
                if (!CustomMailPage.HasEnterpriseFunctionality)
                {
                    if (Global.CurrentUser.securityFlags.IsSystemAdmin)
                    {
                        this.Response.Redirect(WebPath.VirtualAppPath + "SystemAdmin/frmDomains.aspx");
                    }

                    // Response.Redirect ends the request. A system admin therefore goes to the
                    // domains page and never reaches this second redirect.
                    this.Response.Redirect(WebPath.VirtualAppPath + "Main/" + UserInformation.UsersMailPage);
                }
            }

            else if (this.Request.QueryString["reportId"] != null)
            {
                string rptId = this.Request.QueryString["reportId"];

                bool addTheReport = false;
                bool alwaysShow = false;
                // alwaysShow skips all level checks. The value must parse as a boolean true
                // ("true" or "True"); a missing key or a value such as "yes" means the checks
                // apply.
                addTheReport = (ReportingEngine.GetCustomVariables(rptId).ContainsKey("alwaysShow")) ? bool.TryParse(ReportingEngine.GetCustomVariables(rptId)["alwaysShow"], out alwaysShow) && alwaysShow : false;
                if (!addTheReport)
                {
                    DomainSettingsData dSettings = new DomainSettingsData();

                    // The reportLevel custom variable decides who may view the report. A
                    // system-level grant also saves the id in session for later Back navigation.
                    string reportLevel = (ReportingEngine.GetCustomVariables(rptId).ContainsKey("reportLevel")) ? ReportingEngine.GetCustomVariables(rptId)["reportLevel"] : "";
                    switch (reportLevel.ToLowerInvariant())
                    {
                        case "systemadmin":
                            if (!Global.CurrentUser.securityFlags.IsSystemAdmin && !Global.IsImpersonating)
                            {
                                this.Response.Redirect(WebPath.VirtualAppPath + "SystemAdmin/frmDomains.aspx");
                            }
                            this.LastSystemAdminGUID = rptId;
                            break;
                        case "systemadmindashboard":
                            if (!Global.CurrentUser.securityFlags.IsSystemAdmin && !Global.IsImpersonating)
                            {
                                this.Response.Redirect(WebPath.VirtualAppPath + "Main/" + UserInformation.UsersMailPage);
                            }
                            this.LastSystemAdminGUID = rptId;
                            break;
                        case "domainadmin":

                            dSettings = RemoteWrapper.GetDomainSettings(Global.CurrentUser, Global.CurrentUser.domain);
                            // && binds tighter than ||. The user is sent away when they are
                            // neither a domain admin nor impersonating, or when the domain has
                            // domain reports turned off; the second part applies even to admins.
                            if (!Global.CurrentUser.securityFlags.IsDomainAdmin && !Global.IsImpersonating || !dSettings.showDomainReports)
                            {
                                this.Response.Redirect(WebPath.VirtualAppPath + "Main/" + UserInformation.UsersMailPage);
                            }
                            else
                            {
                                this.LastDomainAdminGUID = rptId;
                                this.LastDomainName = Global.CurrentUser.domain;
                            }
                            break;
                        case "user":
                            dSettings = RemoteWrapper.GetDomainSettings(Global.CurrentUser, Global.CurrentUser.domain);
                            if (!dSettings.showUserReports)
                            {
                                this.Response.Redirect(WebPath.VirtualAppPath + "Main/" + UserInformation.UsersMailPage);
                            }
                            break;
                        // A report with no reportLevel variable (and no alwaysShow) is refused for
                        // everyone. Any other level passes through the default case.
                        case "":
                            this.Response.Redirect(WebPath.VirtualAppPath + "Main/" + UserInformation.UsersMailPage);
                            break;
                        default:
                            break;

                    }
                }
            }
            else if (this.Request.QueryString["domain"] != null && this.Request.QueryString["drillToId"] != null)
            {
                // Domain drill-downs are only for system admins or sessions that are
                // impersonating.
                if (!Global.CurrentUser.securityFlags.IsSystemAdmin && !Global.IsImpersonating)
                {
                    this.Response.Redirect(WebPath.VirtualAppPath + "Main/" + UserInformation.UsersMailPage);
                }
            }
            else if (this.Request.QueryString["user"] != null && this.Request.QueryString["drillToId"] != null)
            {
                // User drill-downs also allow a domain admin, but only when the domain saved by
                // the last domain drill-down matches their own, compared ignoring case.
                if (!Global.CurrentUser.securityFlags.IsSystemAdmin && !Global.IsImpersonating
                    && !(Global.CurrentUser.securityFlags.IsDomainAdmin && string.Equals(this.LastDomainName, Global.CurrentUser.domain, StringComparison.OrdinalIgnoreCase)))
                {
                    this.Response.Redirect(WebPath.VirtualAppPath + "Main/" + UserInformation.UsersMailPage);
                }
            }
        }

        /// <summary>
        /// Returns the text appended to the first report's title. For system levels it is the mail
        /// host name, for domain admin the domain, for user the email address, and "" otherwise.
        /// Callers without access are redirected instead.
        /// </summary>
        private string DetermineReportLevel(string rptId)
        {
            string reportLevel = (ReportingEngine.GetCustomVariables(rptId).ContainsKey("reportLevel")) ? ReportingEngine.GetCustomVariables(rptId)["reportLevel"] : "";
            switch (reportLevel.ToLowerInvariant())
            {
                case "systemadmin":
                case "systeadmindashboard":
                    if (Global.CurrentUser.securityFlags.IsSystemAdmin || Global.IsImpersonating)
                    {
                        try
                        {
                            // If the global mail settings cannot be read, the localized "System"
                            // string is used in place of the host name.
                            return UserCache.GetGlobalMailSettings(Global.CurrentUser).hostName;
                        }
                        catch
                        {
                            return GlobalString("@System");
                        }
                    }
                    else
                    {
                        this.Response.Redirect(WebPath.VirtualAppPath + "SystemAdmin/frmDomains.aspx");
                    }
                    break;
                case "domainadmin":
                    // A domain query value takes priority. Without it, a non-system-admin gets
                    // their own domain, while a system admin is redirected, since there is no
                    // domain to show.
                    if (this.Request.QueryString["domain"] != null)
                    {
                        return this.Request.QueryString["domain"];
                    }
                    else if (!Global.CurrentUser.securityFlags.IsSystemAdmin)
                    {
                        return Global.CurrentUser.domain;
                    }
                    else
                    {
                        this.Response.Redirect(WebPath.VirtualAppPath + "Main/" + UserInformation.UsersMailPage);
                    }

                    break;
                case "user":
                    if (this.Request.QueryString["user"] != null)
                    {
                        return this.Request.QueryString["user"] + "@" + this.LastDomainName;
                    }
                    else if (!Global.CurrentUser.securityFlags.IsSystemAdmin || !Global.IsImpersonating)
                    {
                        return Global.CurrentUser.EmailAddress;
                    }
                    else
                    {
                        this.Response.Redirect(WebPath.VirtualAppPath + "Main/" + UserInformation.UsersMailPage);
                    }
                    break;

            }

            // Levels that no case matches, and missing levels, add no suffix to the title.
            return "";
        }

        /// <summary>
        /// Saves the report id for Back navigation by role: a system admin's id goes to the system
        /// slot; a domain admin's id and domain go to the domain slots; other users save nothing.
        /// </summary>
        private void SetSessionGUID(string rptId)
        {
            if (Global.CurrentUser.securityFlags.IsSystemAdmin)
            {
                this.LastSystemAdminGUID = rptId;
            }
            else if (Global.CurrentUser.securityFlags.IsDomainAdmin)
            {
                this.LastDomainAdminGUID = rptId;
                this.LastDomainName = Global.CurrentUser.domain;
            }
        }

        /// <summary>
        /// Maps the session ReportType to the query key used when rebuilding a report URL. "Custom"
        /// gives "customId=", "Favorite" gives "favoriteId=", and anything else, including "",
        /// gives "reportId=".
        /// </summary>
        private string GetQSType()
        {
            string qsType = "reportId=";
            switch (this.ReportType.ToLowerInvariant())
            {
                case "custom":
                    qsType = "customId=";
                    break;
                case "favorite":
                    qsType = "favoriteId=";
                    break;
            }
            return qsType;
        }

        /// <summary>
        /// Chooses the icons for the current query branch and builds their client-side click
        /// scripts. The report id, domain and email are escaped with JsEncode; the type is always
        /// one of three fixed words.
        /// </summary>
        private void SetupIconBarOnClicks()
        {
            string reportId = "";
            string type = "";
            string domain = "";
            string userEmail = "";
            if (this.Request.QueryString["reportID"] != null)
            {
                type = "reportitem";
                reportId = this.Request.QueryString["reportID"].ToString();
            }
            else if (this.Request.QueryString["customID"] != null)
            {
                type = "custom";
                this.CustomVisibility();
                reportId = this.Request.QueryString["customID"].ToString();
            }
            else if (this.Request.QueryString["favoriteID"] != null)
            {
                type = "favorite";
                this.CustomVisibility();
                reportId = this.Request.QueryString["favoriteID"].ToString();
            }
            else if (this.Request.QueryString["domain"] != null && this.Request.QueryString["drillToId"] != null)
            {
                type = "reportitem";
                domain = this.Request.QueryString["domain"];
                reportId = this.Request.QueryString["drillToId"].ToString();

                // Drill-down views show the Back icon and hide Add to Favorites.
                this.BackIcon.Enabled = true;
                this.BackIcon.Visible = true;
                this.AddFavoritesIcon.Enabled = false;
                this.AddFavoritesIcon.Visible = false;
            }
            else if (this.Request.QueryString["user"] != null && this.Request.QueryString["drillToId"] != null)
            {
                type = "reportitem";
                domain = this.LastDomainName;
                userEmail = this.Request.QueryString["user"] + "@" + this.LastDomainName;
                reportId = this.Request.QueryString["drillToId"].ToString();

                this.BackIcon.Enabled = true;
                this.BackIcon.Visible = true;
                this.AddFavoritesIcon.Enabled = false;
                this.AddFavoritesIcon.Visible = false;
            }

            // These checks only hide icons. Nothing here turns them back on.
            if (!ReportHelper.IsEmailEnabled())
            {
                this.EmailIcon.Enabled = false;
                this.EmailIcon.Visible = false;
            }

            // Hide unavailable functions in lite version
            if (QualeLio.HelperClasses.Licensing.Licensing.IsLiteVersion)
            {
                this.AddFavoritesIcon.Visible = false;
            }

            // Each value sits inside single quotes in the script, which is why JsEncode escapes
            // quotes, backslashes and line breaks. For report id "a'b" the script gets
            // AddFavoritePopup('a\'b').
            this.AddFavoritesIcon.ClientSideScriptOnClick = "javascript:AddFavoritePopup('" + JsEncode(reportId) + "')";
            this.PrinterIcon.ClientSideScriptOnClick = "javascript:PrintReport('" + type + "', '" + JsEncode(reportId) + "');";
            this.EmailIcon.ClientSideScriptOnClick = "javascript:EmailReportPopup('" + JsEncode(reportId) + "', '" + type + "', '" + JsEncode(domain) + "', '" + JsEncode(userEmail) + "');";
            this.ExportIcon.ClientSideScriptOnClick = "javascript:ExportReportPopup('" + JsEncode(reportId) + "', '" + type + "', '" + JsEncode(domain) + "', '" + JsEncode(userEmail) + "');";
            this.DeleteReportIcon.ClientSideScriptOnClick = "javascript:DeleteReportPopup('" + JsEncode(reportId) + "', '" + type + "');";
        }

        /// <summary>
        /// Returns from a drill-down one level up, using the ids saved in session by earlier views.
        /// Other query branches do nothing.
        /// </summary>
        protected void BackIcon_Click(object sender, EventArgs e)
        {
            if (this.Request.QueryString["domain"] != null && this.Request.QueryString["drillToId"] != null)
            {
                // From a domain drill-down, it goes back to the system-level report. With
                // ReportType "Normal" and saved id "abc" the query becomes "reportId=abc".
                this.Response.Redirect(WebPath.VirtualAppPath + "Reports/frmViewReport.aspx?" + this.GetQSType() + this.LastSystemAdminGUID);
            }
            else if (this.Request.QueryString["user"] != null && this.Request.QueryString["drillToId"] != null)
            {
                //Redirect back to whatever user level they came from
                if (Global.CurrentUser.securityFlags.IsSystemAdmin)
                {
                    // A system admin goes back to the domain drill-down they came from, rebuilt
                    // from the saved domain and domain report id.
                    this.Response.Redirect(WebPath.VirtualAppPath + "Reports/frmViewReport.aspx?domain=" + this.LastDomainName + "&drillToId=" + this.LastDomainAdminGUID);
                }
                else if (Global.CurrentUser.securityFlags.IsDomainAdmin)
                {
                    this.Response.Redirect(WebPath.VirtualAppPath + "Reports/frmViewReport.aspx?" + this.GetQSType() + this.LastDomainAdminGUID);
                }
                else
                {
                    // A user who is neither kind of admin is sent to the logout page.
                    this.Response.Redirect(WebPath.VirtualAppPath + "frmLogout.aspx");
                }
            }
        }

        /// <summary>
        /// Opens the matching edit page for a custom report or a favorite. The user level is kept,
        /// and the same id is passed as PageSrc.
        /// </summary>
        protected void ManageItemsIcon_Click(object sender, EventArgs e)
        {
            if (this.Request.QueryString["customID"] != null)
            {
                this.Response.Redirect("~/Reports/frmEditCustomReport.aspx?" + (this.isUser ? "level=user&" : "") +"customID=" + this.Request.QueryString["customID"] + "&PageSrc=" + this.Request.QueryString["customID"]);
            }
            else if (this.Request.QueryString["favoriteID"] != null)
            {
                this.Response.Redirect("~/Reports/frmEditCustomReportItem.aspx?" + (this.isUser ? "level=user&" : "") +"favoriteID=" + this.Request.QueryString["favoriteID"] + "&PageSrc=" + this.Request.QueryString["favoriteID"]);
            }
        }

        /// <summary>
        /// Each tick builds the report again, at the interval set by SetPageLoadDefaults.
        /// </summary>
        protected void tmrAutoRefresh_Tick(object sender, EventArgs e)
        {
            this.ReportOptions1.GetReport();
        }
        #endregion

        #region Private Functions

        /// <summary>
        /// Custom and favorite views can be managed and deleted but not added to favorites again,
        /// so those icons are switched on and Add to Favorites is hidden.
        /// </summary>
        private void CustomVisibility()
        {
            this.AddFavoritesIcon.Enabled = false;
            this.AddFavoritesIcon.Visible = false;
            this.ManageItemsIcon.Visible = true;
            this.ManageItemsIcon.Enabled = true;
            this.DeleteReportIcon.Visible = true;
            this.DeleteReportIcon.Enabled = true;
            
        }

        /// <summary>
        /// Escapes a value for a single-quoted JavaScript string inside an HTML attribute. Null or
        /// empty gives "". Quotes, angle brackets and '&amp;' become escapes, so the value cannot
        /// end the string or the markup around it.
        /// </summary>
        private static string JsEncode(string value)
        {
            if (string.IsNullOrEmpty(value))
            {
                return "";
            }
            // Backslashes are doubled first. If this came later, it would double the backslashes
            // added for quotes and line breaks. For example, "a\b" becomes "a\\b" and "x'y"
            // becomes "x\'y".
            return value.Replace("\\", "\\\\").Replace("'", "\\'").Replace("\"", "\\x22").Replace("<", "\\x3c")
                        .Replace(">", "\\x3e").Replace("&", "\\x26").Replace("\r", "\\r").Replace("\n", "\\n");
        }
        #endregion

        #region Properties

        /// <summary>
        /// Session-backed, so the type survives postbacks and page changes within the session.
        /// Page_Load reads it before writing it to learn the previous view's type. Returns "" until
        /// it is first set.
        /// </summary>
        public string ReportType
        {
            get
            {
                if (Session["LastReportTypeView"] != null)
                {
                    return (string)Session["LastReportTypeView"].ToString();
                }
                else
                {
                    return "";
                }
            }
            set
            {
                Session["LastReportTypeView"] = value;
            }
        }

        /// <summary>
        /// Session-held id of the last system-level report. A domain drill-down's Back icon returns
        /// to it. Returns "" when unset.
        /// </summary>
        public string LastSystemAdminGUID
        {
            get
            {
                if (Session["LastSystemAdminReportGUID"] != null)
                {
                    return Session["LastSystemAdminReportGUID"].ToString();
                }
                else
                {
                    return "";
                }
            }
            set
            {
                Session["LastSystemAdminReportGUID"] = value;
            }
        }

        /// <summary>
        /// Session-held id of the last domain-level report, set by domain-admin views and domain
        /// drill-downs. The user drill-down's Back icon uses it.
        /// </summary>
        public string LastDomainAdminGUID
        {
            get
            {
                if (Session["LastDomainAdminReportGUID"] != null)
                {
                    return Session["LastDomainAdminReportGUID"].ToString();
                }
                else
                {
                    return "";
                }
            }
            set
            {
                Session["LastDomainAdminReportGUID"] = value;
            }
        }

        /// <summary>
        /// Session-held domain from the last domain view or drill-down. User drill-downs build the
        /// email from it, and the user drill-down permission check compares against it. Returns ""
        /// when unset.
        /// </summary>
        public string LastDomainName
        {
            get
            {
                if (Session["LastDomainReportName"] != null)
                {
                    return (string)Session["LastDomainReportName"].ToString();
                }
                else
                {
                    return "";
                }
            }
            set
            {
                Session["LastDomainReportName"] = value;
            }
        }

        /// <summary>
        /// The page title comes from the first of these that applies: a menu title from the query
        /// string, then the favorites title, then the custom-reports title, then the page's own
        /// TITLE string. Whitespace-only values are treated as missing.
        /// </summary>
        public string ReportPageTitle
        {
            get
            {
                if (this.Request.QueryString["title"] != null && this.Request.QueryString["title"].Trim() != "")
                {
                    // The "MENU_" prefix and any '#' are stripped before the prefix is added back,
                    // so "MENU_Traffic#" and "Traffic" both look up "MENU_Traffic".
                    string menuTitle = this.Request.QueryString["title"].Replace("MENU_", "").Replace("#", "");
                    return this.GlobalString("MENU_" + menuTitle);
                }
                else if (this.Request.QueryString["favoriteId"] != null && this.Request.QueryString["favoriteId"].Trim() != "")
                {
                    return this.GlobalString("MENU_Favorites");
                }
                else if (this.Request.QueryString["customId"] != null && this.Request.QueryString["customId"].Trim() != "")
                {
                    return this.GlobalString("@CustomReports");
                }
                else
                {
                    return this.PageString("TITLE");
                }
            }
        }

        /// <summary>
        /// Session-held HTML of the last rendered reports plus the footer, written after each
        /// GetReportClicked run. Returns "" when unset.
        /// </summary>
        public string PrintCode
        {
            get
            {
                if (Session["LastPrintReportCode"] != null)
                {
                    return Session["LastPrintReportCode"].ToString();
                }
                else
                {
                    return "";
                }
            }
            set
            {
                Session["LastPrintReportCode"] = value;
            }
        }

        /// <summary>
        /// Gets the shared stylesheet reference from CommonCssHandler for this page, using the
        /// fixed token list passed here.
        /// </summary>
        public string CommonCssHref
        {
            get
            {
                return CommonCssHandler.GetCommonCssFile(this.Page, "SM5;SV5");
            }
        }

        #endregion
        
    }
}
