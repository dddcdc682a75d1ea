/*
 * Edits one item of a saved report: an entry inside a custom report or a favorite report, chosen
 * by whether the customId or favoriteId query value is present. Page_Load fills the report list
 * from the user's security flags and domain settings. It then calls
 * drpReportItem_SelectedIndexChanged, which loads the chosen report's definition, rebuilds the
 * option drop-downs and fills them from the stored item on first load or from the definition's
 * defaults on postbacks. SaveIcon_Click copies the visible options into the stored object, saves
 * it through ReportHelper and registers script that reloads the parent frames.
 */
using System;
using System.Collections.Generic;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;

using EvbeDex.Reports;
using EvbeDex.Web;
using EvbeDex.ReportEngine;
using EvbeDex.ReportEngine.Definition;

using EvbeDex.ZallaLio.Remoting;

namespace QualeLio.Reports
{
    public class frmEditCustomReportItem : HelperClasses.CustomPage
    {
        /// <summary>
        /// These protected fields are the page's server controls, matched by ID to the markup; each
        /// report option has a table row field, a label and a drop-down, and the code shows or
        /// hides an option by switching its row.
        /// </summary>
        protected EvbeDex.Web.Controls.ButtonBarIcon SaveIcon;
        protected EvbeDex.Web.Controls.ButtonBarIcon CancelIcon;
        protected UpdatePanel UP1;
        protected EvbeDex.Web.Controls.GlobalizedLabel ReportItemLabel;
        protected DropDownList drpReportItem;
        protected EvbeDex.Web.Controls.GlobalizedLabel NameLabel;
        protected TextBox txtName;
        /// <summary>
        /// DateRange is made visible only by AddReportItems when a favorite is edited, so only
        /// favorites read or save a date range.
        /// </summary>
        protected HtmlTableRow DateRange;
        protected EvbeDex.Web.Controls.GlobalizedLabel lblDateRange;
        protected DropDownList drpDateRange;
        protected HtmlTableRow RowsRow;
        protected EvbeDex.Web.Controls.GlobalizedLabel RowsLabel;
        protected DropDownList drpRows;
        protected HtmlTableRow SortByRow;
        protected EvbeDex.Web.Controls.GlobalizedLabel SortByLabel;
        protected DropDownList drpSortBy;
        protected HtmlTableRow SortOrderRow;
        protected DropDownList drpSortOrder;
        protected HtmlTableRow ChartRow;
        protected EvbeDex.Web.Controls.AutoLabel ChartLabel;
        protected DropDownList drpChart;
        protected HtmlTableRow Value1Row;
        protected EvbeDex.Web.Controls.AutoLabel Value1Label;
        protected DropDownList drpValue1;
        protected HtmlTableRow Value2Row;
        protected EvbeDex.Web.Controls.AutoLabel Value2Label;
        protected DropDownList drpValue2;
        protected HtmlTableRow GroupByRow;
        protected EvbeDex.Web.Controls.AutoLabel GroupByLabel;
        protected DropDownList drpGroupBy;

        /// <summary>
        /// True only when the level query value is exactly "user"; the comparison is
        /// case-sensitive, so "User" or a missing value gives false. The flag goes to every
        /// ReportHelper load and save and adds "level=user&amp;" to each URL the page sends the
        /// user to, so the choice carries over to the next page.
        /// </summary>
        public bool isUser
        {
            get
            {
                if (String.IsNullOrEmpty(Request.QueryString["level"]))
                {
                    return false;
                }
                else
                {
                    if (Request.QueryString["level"] == "user")
                    { return true; }
                    else
                    { return false; }
                }
            }
        }

        #region public events

        protected void Page_Load(Object sender, EventArgs e)
        {
            Title = GlobalString("@ReportItem");
            ReportHelper.RedirectIfNotEnterprise(isUser);

            // Both ids or neither send the user to their mail page; Response.Redirect ends the
            // response, so the rest runs only when exactly one id is given.
            if ((Request.QueryString["customId"] != null && Request.QueryString["favoriteId"] != null) || (Request.QueryString["customId"] == null && Request.QueryString["favoriteId"] == null))
            {
                Response.Redirect(WebPath.VirtualAppPath + "Main/" + HelperClasses.UserInformation.UsersMailPage);
            }

            if (Request.QueryString["customId"] != null)
            {
                Title = GlobalString("@CustomReports");
            }
            else if (Request.QueryString["favoriteId"] != null)
            {
                Title = GlobalString("MENU_Favorites");
            }

            if (!Page.IsPostBack)
            {
                // Both flags ask the parent frame to reload its tree section with the same script
                // under the key UpdateTree, one registered through the ScriptManager and the other
                // through ClientScript.
                if (Request.QueryString["updateLeft"] != null && Request.QueryString["updateLeft"] == "true")
                {
                    ScriptManager.RegisterClientScriptBlock(Page, GetType(), "UpdateTree", "parent.UpdateSection('reload');", true);
                }

                if (Request.QueryString["edit"] != null && Request.QueryString["edit"] == "true")
                {
                    ClientScript.RegisterClientScriptBlock(GetType(), "UpdateTree", "parent.UpdateSection('reload');", true);
                }

                // The report list must be filled before the handler runs, because the handler
                // preselects the stored report by value and then loads the definition of whatever
                // drpReportItem holds.
                AddReportItems();

                // initialize the page
                drpReportItem_SelectedIndexChanged(null, null);
            }
        }

        #endregion

        #region private events

        /// <summary>
        /// Builds drpReportItem from the current user's rights. System admins get level SystemAdmin
        /// and no domain settings are fetched; other users get DomainAdmin when they are domain
        /// admins and their domain shows domain reports, User when the domain shows user reports,
        /// and an empty level otherwise. Favorites also get the date-range list here.
        /// </summary>
        private void AddReportItems()
        {
            if (Request.QueryString["favoriteId"] != null)
            {
                DateRange.Visible = true;
                drpDateRange.Items.Add(new ListItem(GlobalString("@Today"), "Today"));
                drpDateRange.Items.Add(new ListItem(GlobalString("@Yesterday"), "Yesterday"));
                drpDateRange.Items.Add(new ListItem(GlobalString("@Last7Days"), "Last7Days"));
                drpDateRange.Items.Add(new ListItem(GlobalString("@Last30Days"), "Last30Days"));
                drpDateRange.Items.Add(new ListItem(GlobalString("@WeekToDate"), "WeekToDate"));
                drpDateRange.Items.Add(new ListItem(GlobalString("@MonthToDate"), "MonthToDate"));
                drpDateRange.Items.Add(new ListItem(GlobalString("@QuarterToDate"), "QuarterToDate"));
                drpDateRange.Items.Add(new ListItem(GlobalString("@YearToDate"), "YearToDate"));
                drpDateRange.Items.Add(new ListItem(GlobalString("@LastWeek"), "LastWeek"));
                drpDateRange.Items.Add(new ListItem(GlobalString("@LastMonth"), "LastMonth"));
                drpDateRange.Items.Add(new ListItem(GlobalString("@LastQuarter"), "LastQuarter"));
                drpDateRange.Items.Add(new ListItem(GlobalString("@LastYear"), "LastYear"));
                // Index 2 is Last7Days, the default until the first-load fill replaces it with the
                // favorite's stored range.
                drpDateRange.SelectedIndex = 2;
            }
            
            EvbeDex.ZallaLio.Remoting.DomainSettingsData dSettings = null;
            if (!Global.CurrentUser.securityFlags.IsSystemAdmin)
            {
                dSettings = HelperClasses.RemoteWrapper.GetDomainSettings(Global.CurrentUser, Global.CurrentUser.domain);
            }

            string level = "";
            if (Global.CurrentUser.securityFlags.IsSystemAdmin)
            {
                level = "SystemAdmin";
            }
            else if (Global.CurrentUser.securityFlags.IsDomainAdmin && dSettings.showDomainReports)
            {
                level = "DomainAdmin";
            }
            else
            {
                if (dSettings.showUserReports)
                {
                    level = "User";
                }
            }

            // only list items that are useable in custom and favorite reports
            List<ListItem> reportItems = new List<ListItem>();

            // A non-admin whose domain shows neither domain nor user reports sees only the user
            // reports flagged alwaysShow.
            if (dSettings != null && !dSettings.showUserReports && !dSettings.showDomainReports)
            {
                reportItems = EvbeDex.ReportEngine.ReportingEngine.GetReportListItems(true, "alwaysShow", "true", "User");
            }
            else
            {
                reportItems = EvbeDex.ReportEngine.ReportingEngine.GetReportListItems(true, "reportLevel", level, level);
                //list domain admin reports first and then user reports
                if (level == "DomainAdmin" && dSettings != null && dSettings.showUserReports)
                {
                    // Example: a domain admin in a domain showing both kinds gets the DomainAdmin
                    // list, one blank entry, then the User list. The blank entry has an empty
                    // value, so saving with it selected is rejected with ErrorNoReport.
                    ListItem empty = new ListItem("", "");
                    reportItems.Add(empty);
                    reportItems.AddRange(EvbeDex.ReportEngine.ReportingEngine.GetReportListItems(true, "reportLevel", "User", "User"));
                }
                else if (!Global.CurrentUser.securityFlags.IsSystemAdmin && !dSettings.showUserReports)
                {
                    // Reached by non-admins whose domain hides user reports, such as a domain
                    // admin whose domain shows only domain reports; the blank separator is added
                    // only when there are entries above it.
                    if (reportItems.Count > 0)
                    {
                        ListItem empty = new ListItem("", "");
                        reportItems.Add(empty);
                    }
                    // user reports that are always shown, even with user reports disabled
                    reportItems.AddRange(EvbeDex.ReportEngine.ReportingEngine.GetReportListItems(true, "alwaysShow", "true", "User"));
                }
            }

            // Items are added in list order, so the order built above is the order shown.
            foreach (ListItem li in reportItems)
            {
                drpReportItem.Items.Add(li);
            }
        }

        /// <summary>
        /// Both the report and a name must be non-blank; on failure ResultFailure gets a page
        /// string and nothing is saved.
        /// </summary>
        protected void SaveIcon_Click(Object sender, EventArgs e)
        {
            if (drpReportItem.SelectedValue.Trim() == "")
            {
                ResultFailure = PageString("ErrorNoReport");
                return;
            }
            if (txtName.Text.Trim() == "")
            {
                ResultFailure = PageString("ErrorReportNoName");
                return;
            }

            // If a chart is chosen without a first value, use the second value or drop the chart
            if ((drpChart.Visible) && (drpValue1.Visible))
            {
                // Example: chart index 1, Value1 index 0 and Value2 index 3 become Value1 index 3
                // and Value2 index 0. With Value2 hidden or at index 0 the chart goes back to
                // index 0. Indexes, not values, are copied, so this assumes both value lists hold
                // the same entries in the same order.
                if ((drpChart.SelectedIndex > 0) && (drpValue1.SelectedIndex == 0))
                {
                    if ((drpValue2.Visible) && (drpValue2.SelectedIndex != 0))
                    {
                        drpValue1.SelectedIndex = drpValue2.SelectedIndex;
                        drpValue2.SelectedIndex = 0;
                    }
                    else
                    {
                        drpChart.SelectedIndex = 0;
                    }
                }
            }

            if (Request.QueryString["favoriteID"] != null)
            {
                FavoriteReport fr = ReportHelper.GetFavoriteReport(Request.QueryString["favoriteID"], isUser);
                // ClearValues runs first so that fields for options the newly selected report does
                // not show are blanked instead of keeping the earlier report's values. The id is
                // upper-cased, matching the upper-cased value the handler selects on first load.
                ClearValues(fr);
                fr.idReport = drpReportItem.SelectedValue.ToUpperInvariant();
                if (txtName.Visible)
                {
                    fr.name = txtName.Text;
                }
                if (drpRows.Visible)
                {
                    // int.Parse throws FormatException if a MaxRows value in the report definition
                    // is not an integer.
                    fr.rowsToShow = int.Parse(drpRows.SelectedValue);
                }
                if (drpSortBy.Visible)
                {
                    fr.sortBy = drpSortBy.SelectedValue;
                }
                if (drpSortOrder.Visible)
                {
                    // Sort order is stored as 1 when DetermineDBSortOrder returns true for the
                    // selected text and 0 otherwise; the load path turns the number back into a
                    // bool and the resulting string is compared with "ASC".
                    fr.sortOrder = EvbeDex.ReportEngine.ReportUpdater.DetermineDBSortOrder(drpSortOrder.SelectedValue) ? 1 : 0;
                }
                if (drpChart.Visible)
                {
                    fr.chartType = drpChart.SelectedValue;
                }
                if (drpValue1.Visible)
                {
                    fr.chartValue1 = drpValue1.SelectedValue;
                }
                if (drpValue2.Visible)
                {
                    fr.chartValue2 = drpValue2.SelectedValue;
                }
                if (drpGroupBy.Visible)
                {
                        fr.groupBy = drpGroupBy.SelectedValue;
                }
                else
                {
                    // A hidden group-by is stored as the text "null" for favorites, while custom
                    // items below keep the empty string set by ClearValues.
                    fr.groupBy = "null";
                }

                if (drpDateRange.Visible)
                {
                    fr.defaultDateRange = drpDateRange.SelectedValue;
                }

                ReportHelper.UpdateFavoriteReport(fr, isUser);
                // After saving, the parent reloads its section and its frame is pointed at the
                // favorite's view page; EncodeQueryValue lets the id sit inside both the URL and
                // the single-quoted script string.
                ClientScript.RegisterClientScriptBlock(GetType(), "UpdateRedirect", "parent.UpdateSection('reload'); parent.UpdateFrame('" + WebPath.VirtualAppPath + "Reports/frmViewReport.aspx?" + (isUser ? "level=user&" : "") + "favoriteID=" + EncodeQueryValue(Request.QueryString["favoriteID"]) + "&updateLeft=true&PageSrc=" + EncodeQueryValue(Request.QueryString["favoriteID"]) + "');", true);

            }
            else if (Request.QueryString["customID"] != null)
            {
                CustomReportItem cri = new CustomReportItem();
                // With edit set, cri becomes the matching element of cr.reportItems itself, so the
                // changes below land in the array directly, and the last matching id wins. If no
                // id matches, cri stays a new object and, since edit is set, is not appended.
                CustomReport cr = ReportHelper.GetCustomReport(Request.QueryString["customID"], isUser);

                if (Request.QueryString["edit"] != null)
                {
                    for (int i = 0; i < cr.reportItems.Length; i++)
                    {
                        if (cr.reportItems[i].id == Request.QueryString["customItemID"])
                        {
                            cri = cr.reportItems[i];
                        }
                    }
                }

                ClearValues(cri);
                cri.idReport = drpReportItem.SelectedValue.ToUpperInvariant();
                if (txtName.Visible)
                {
                    cri.name = txtName.Text;
                }
                if (drpRows.Visible)
                {
                    cri.rowsToShow = int.Parse(drpRows.SelectedValue);
                }
                if (drpSortBy.Visible)
                {
                    cri.sortBy = drpSortBy.SelectedValue;
                }
                if (drpSortOrder.Visible)
                {
                    cri.sortOrder = EvbeDex.ReportEngine.ReportUpdater.DetermineDBSortOrder(drpSortOrder.SelectedValue) ? 1 : 0;
                }
                if (drpChart.Visible)
                {
                    cri.chartType = drpChart.SelectedValue;
                }
                if (drpValue1.Visible)
                {
                    cri.chartValue1 = drpValue1.SelectedValue;
                }
                if (drpValue2.Visible)
                {
                    cri.chartValue2 = drpValue2.SelectedValue;
                }
                if (drpGroupBy.Visible)
                {
                    cri.groupBy = drpGroupBy.SelectedValue;
                }

                // The array is copied into a list so that a new item can be appended, then written
                // back as an array before saving.
                List<CustomReportItem> ls = new List<CustomReportItem>();
                foreach (CustomReportItem c in cr.reportItems)
                {
                    ls.Add(c);
                }

                if (Request.QueryString["edit"] == null) // an edited item is already in the list
                {
                    ls.Add(cri);
                }

                cr.reportItems = ls.ToArray();

                ReportHelper.UpdateCustomReport(cr, isUser);
                // Sends the parent frame back to the custom report's edit page with
                // addedItem=true.
                ClientScript.RegisterClientScriptBlock(GetType(), "UpdateRedirect", "parent.UpdateFrame('" + WebPath.VirtualAppPath + "Reports/frmEditCustomReport.aspx?" + (isUser ? "level=user&" : "") + "customID=" + EncodeQueryValue(Request.QueryString["customID"]) + "&addedItem=true&PageSrc=" + EncodeQueryValue(Request.QueryString["customID"]) + "');", true);
            }
        }

        /// <summary>
        /// Leaves without saving, returning to the custom report's edit page or to the favorite's
        /// view page.
        /// </summary>
        protected void CancelIcon_Click(Object sender, EventArgs e)
        {
            if (Request.QueryString["customID"] != null)
            {
                Response.Redirect(WebPath.VirtualAppPath + "Reports/frmEditCustomReport.aspx?" + (isUser ? "level=user&" : "") + "customID=" + Request.QueryString["customID"] + "&addedItem=true&PageSrc=" + Request.QueryString["customID"]);
            }
            else if (Request.QueryString["favoriteID"] != null)
            {
                Response.Redirect(WebPath.VirtualAppPath + "Reports/frmViewReport.aspx?" + (isUser ? "level=user&" : "") + "favoriteID=" + Request.QueryString["favoriteID"].ToString());
            }
        }

        /// <summary>
        /// Called with null arguments from Page_Load on first load and as the report drop-down's
        /// change handler afterwards. On first load it preselects the stored report; on every call
        /// it loads the selected report's definition, rebuilds the option lists and then fills them
        /// from the stored item on first load or from the definition's defaults on postbacks.
        /// </summary>
        protected void drpReportItem_SelectedIndexChanged(Object sender, EventArgs e)
        {
            // On first load this runs before the stored report is preselected, so it sees the
            // list's first entry; when an existing item is loaded, its stored name written further
            // down replaces the result.
            ChangeNameText();

            EvbeDex.ReportEngine.Report rpt = new EvbeDex.ReportEngine.Report();

            if (!Page.IsPostBack)
            {
                // The last matching id wins, and the value is upper-cased to match how
                // SaveIcon_Click stores idReport.
                if (Request.QueryString["customItemID"] != null && Request.QueryString["customID"] != null)
                {
                    CustomReportItem cri4 = new CustomReportItem();
                    CustomReport cr4 = ReportHelper.GetCustomReport(Request.QueryString["customID"], isUser);
                    for (int i = 0; i < cr4.reportItems.Length; i++)
                    {
                        if (cr4.reportItems[i].id == Request.QueryString["customItemID"])
                        {
                            cri4 = cr4.reportItems[i];
                        }
                    }
                    drpReportItem.SelectedValue = cri4.idReport.ToUpperInvariant();
                }
                else if (Request.QueryString["favoriteID"] != null)
                {
                    FavoriteReport fr = ReportHelper.GetFavoriteReport(Request.QueryString["favoriteID"], isUser);
                    drpReportItem.SelectedValue = fr.idReport.ToUpperInvariant();
                }
            }

            rpt = EvbeDex.ReportEngine.ReportingEngine.GetReport(drpReportItem.SelectedValue);
            // ClearAll empties and hides every option first, so only the options of the newly
            // selected report appear.
            ClearAll();
            // Each value of a visible option goes to the drop-down named by the option. For
            // example, a Chart value "Bar Chart" is shown with the resource "~Reporting_BarChart"
            // and stored as "Bar Chart". SortOrder values use "@" plus the same space-stripped
            // text, Sort and Value options take titles from GetReportTitle, and MaxRows values
            // become items whose text and value match. Option names not listed are ignored.
            for (Int32 i = 0; i < rpt.UsedDefinition.RptOptions.Count; i++)
            {
                if (rpt.UsedDefinition.RptOptions[i].Visible)
                {
                    for (Int32 k = 0; k < rpt.UsedDefinition.RptOptions[i].Values.Count; k++)
                    {
                        switch (rpt.UsedDefinition.RptOptions[i].Name)
                        {
                            case "MaxRows":
                                RowsRow.Visible = true;
                                drpRows.Items.Add(rpt.UsedDefinition.RptOptions[i].Values[k]);
                                break;

                            case "Sort":
                                SortByRow.Visible = true;
                                drpSortBy.Items.Add(new ListItem(EvbeDex.ReportEngine.ReportingEngine.GetReportTitle(rpt, rpt.UsedDefinition.RptOptions[i].Values[k]), rpt.UsedDefinition.RptOptions[i].Values[k]));
                                break;

                            case "SortOrder":
                                SortOrderRow.Visible = true;
                                drpSortOrder.Items.Add(new ListItem(GlobalString("@" + rpt.UsedDefinition.RptOptions[i].Values[k].Replace(" ", "")), rpt.UsedDefinition.RptOptions[i].Values[k]));
                                break;

                            case "Chart":
                                ChartRow.Visible = true;
                                drpChart.Items.Add(new ListItem(GlobalString("~Reporting_" + rpt.UsedDefinition.RptOptions[i].Values[k].Replace(" ", "")), rpt.UsedDefinition.RptOptions[i].Values[k]));
                                break;

                            case "Value1":
                                Value1Row.Visible = true;
                                drpValue1.Items.Add(new ListItem(EvbeDex.ReportEngine.ReportingEngine.GetReportTitle(rpt, rpt.UsedDefinition.RptOptions[i].Values[k]), rpt.UsedDefinition.RptOptions[i].Values[k]));
                                break;

                            case "Value2":
                                Value2Row.Visible = true;
                                drpValue2.Items.Add(new ListItem(EvbeDex.ReportEngine.ReportingEngine.GetReportTitle(rpt, rpt.UsedDefinition.RptOptions[i].Values[k]), rpt.UsedDefinition.RptOptions[i].Values[k]));
                                break;

                            case "GroupBy":
                                GroupByRow.Visible = true;
                                drpGroupBy.Items.Add(new ListItem(GlobalString("~Reporting_" + rpt.UsedDefinition.RptOptions[i].Values[k].Replace(" ", "")), rpt.UsedDefinition.RptOptions[i].Values[k]));
                                break;
                        }
                    }
                }
            }


            // The Visible checks below follow the row switches above, since a control's Visible
            // getter returns false when any parent control is hidden.
            if (!Page.IsPostBack)
            {
                // Without edit, cri stays a new CustomReportItem and its default fields are
                // written into the controls.
                if (Request.QueryString["customItemID"] != null)
                {
                    CustomReportItem cri = new CustomReportItem();
                    CustomReport cr = ReportHelper.GetCustomReport(Request.QueryString["customID"], isUser);

                    if (Request.QueryString["edit"] != null)
                    {
                        for (int i = 0; i < cr.reportItems.Length; i++)
                        {
                            if (cr.reportItems[i].id == Request.QueryString["customItemID"])
                            {
                                cri = cr.reportItems[i];
                            }
                        }
                    }

                    drpReportItem.SelectedValue = cri.idReport;
                    if (txtName.Visible)
                    {
                        txtName.Text = cri.name;
                    }
                    if (drpRows.Visible)
                    {
                        drpRows.SelectedValue = cri.rowsToShow.ToString();
                    }
                    if (drpSortBy.Visible)
                    {
                        drpSortBy.SelectedValue = cri.sortBy;
                    }
                    if (drpSortOrder.Visible)
                    {
                        // A stored 1 becomes true and any other number false; Ascending is
                        // selected only when the resulting string is "ASC".
                        string thisOrder = EvbeDex.ReportEngine.ReportUpdater.DetermineDBSortOrder((cri.sortOrder == 1) ? true : false);
                        if (thisOrder == "ASC")
                        {
                            drpSortOrder.SelectedValue = "Ascending";
                        }
                        else
                        {
                            drpSortOrder.SelectedValue = "Descending";
                        }
                    }
                    if (drpChart.Visible)
                    {
                        drpChart.SelectedValue = cri.chartType;
                    }
                    if (drpValue1.Visible)
                    {
                        drpValue1.SelectedValue = cri.chartValue1;
                    }
                    if (drpValue2.Visible)
                    {
                        drpValue2.SelectedValue = cri.chartValue2;
                    }
                    if (drpGroupBy.Visible)
                    {
                        drpGroupBy.SelectedValue = cri.groupBy;
                    }
                }
                else if (Request.QueryString["favoriteID"] != null)
                {
                    FavoriteReport fr = ReportHelper.GetFavoriteReport(Request.QueryString["favoriteID"].ToString(), isUser);

                    if (txtName.Visible)
                    {
                        txtName.Text = fr.name;
                    }
                    if (drpRows.Visible)
                    {
                        drpRows.SelectedValue = fr.rowsToShow.ToString();
                    }
                    if (drpSortBy.Visible)
                    {
                        drpSortBy.SelectedValue = fr.sortBy;
                    }
                    if (drpSortOrder.Visible)
                    {
                        // Unlike the custom-item path, any non-zero number becomes true here, so a
                        // stored 2 maps to true for a favorite but to false for a custom item.
                        string thisOrder = EvbeDex.ReportEngine.ReportUpdater.DetermineDBSortOrder((fr.sortOrder == 0) ? false : true);
                        if (thisOrder == "ASC")
                        {
                            drpSortOrder.SelectedValue = "Ascending";
                        }
                        else
                        {
                            drpSortOrder.SelectedValue = "Descending";
                        }
                    }
                    if (drpChart.Visible)
                    {
                        drpChart.SelectedValue = fr.chartType;
                    }
                    if (drpValue1.Visible)
                    {
                        drpValue1.SelectedValue = fr.chartValue1;
                    }
                    if (drpValue2.Visible)
                    {
                        drpValue2.SelectedValue = fr.chartValue2;
                    }
                    if (drpGroupBy.Visible)
                    {
                        drpGroupBy.SelectedValue = fr.groupBy;
                    }
                    if (drpDateRange.Visible)
                    {
                        drpDateRange.SelectedValue = fr.defaultDateRange;
                    }
                }

            }
            else
            {

                // On postbacks a newly chosen report starts from its definition's defaults. Table
                // configs set the row count and sort; chart configs run afterwards and override
                // the sort, and with several configs the last one wins.
                foreach (ReportTableConfig rtc in rpt.UsedDefinition.TableConfig)
                {
                    if (drpRows.Visible)
                    {
                        drpRows.SelectedValue = rtc.DefaultRows;
                    }
                    if (drpSortBy.Visible)
                    {
                        // "DEFAULT" in any letter case picks the first sort entry and leaves the
                        // sort order as it is.
                        if (rtc.Sort.ToUpper() == "DEFAULT")
                        {
                            drpSortBy.SelectedIndex = 0;
                        }
                        else
                        {
                            drpSortBy.SelectedValue = rtc.Sort;
                            if (EvbeDex.ReportEngine.ReportUpdater.DetermineDBSortOrder(rtc.SortOrder))
                            {
                                drpSortOrder.SelectedValue = "Ascending";
                            }
                            else
                            {
                                drpSortOrder.SelectedValue = "Descending";
                            }
                        }
                    }
                }

                foreach (ReportChartConfig rcc in rpt.UsedDefinition.ChartConfig)
                {
                    if (drpSortBy.Visible)
                    {
                        if (rcc.Sort.ToUpper() == "DEFAULT")
                        {
                            drpSortBy.SelectedIndex = 0;
                        }
                        else
                        {
                            drpSortBy.SelectedValue = rcc.Sort;
                            if (EvbeDex.ReportEngine.ReportUpdater.DetermineDBSortOrder(rcc.SortOrder))
                            {
                                drpSortOrder.SelectedValue = "Ascending";
                            }
                            else
                            {
                                drpSortOrder.SelectedValue = "Descending";
                            }
                        }
                    }
                    if (drpChart.Visible)
                    {
                        drpChart.SelectedValue = EvbeDex.ReportEngine.ReportUpdater.DetermineChart(rcc.ChartType);
                    }

                    // Two or more Y columns fill Value1 and Value2 from the first two, one fills
                    // Value1 only, and none leaves both; these assignments are not gated by
                    // visibility.
                    string val1 = rcc.YDataItem.Column.Count > 0 ? rcc.YDataItem.Column[0] : null;
                    string val2;
                    if (rcc.YDataItem.Column.Count >= 2)
                    {
                        val2 = rcc.YDataItem.Column[1];
                        drpValue1.SelectedValue = val1;
                        drpValue2.SelectedValue = val2;
                    }
                    else if (rcc.YDataItem.Column.Count == 1)
                    {
                        drpValue1.SelectedValue = val1;
                    }
                }

                // With more than two group-by entries the third one is preselected; otherwise the
                // list keeps its default selection.
                if (drpGroupBy.Items.Count > 2)
                {
                    drpGroupBy.SelectedIndex = 2;
                }
            }
        }

        #endregion

        #region private functions

        /// <summary>
        /// Example: "a b'c" becomes "a+b%27c", and null becomes an empty string. Replacing any
        /// apostrophe keeps the value from ending the single-quoted script strings built in
        /// SaveIcon_Click.
        /// </summary>
        private static string EncodeQueryValue(string value)
        {
            return HttpUtility.UrlEncode(value ?? "").Replace("'", "%27");
        }

        /// <summary>
        /// Replaces the name with the selected report's text, minus a "|-- " prefix, only when the
        /// name is empty or matches a list entry once "|-- " is put in front, meaning it came from
        /// an earlier selection. Example: name "Top Senders" with entry "|-- Top Senders", and the
        /// user picks "|-- Top Domains", so the name becomes "Top Domains"; a typed name such as
        /// "My weekly" is kept.
        /// </summary>
        private void ChangeNameText()
        {
            // Skipped when the list is empty or the blank separator is selected.
            if (drpReportItem.Items.Count > 0 && drpReportItem.SelectedItem.Value.Trim() != "")
            {
                ListItem li = drpReportItem.Items.FindByText("|-- " + txtName.Text);
                if ((li != null && li.Text != "") || txtName.Text == "")
                {
                    txtName.Text = drpReportItem.SelectedItem.Text.Replace("|-- ", "");
                }
            }
        }

        /// <summary>
        /// Runs before each rebuild of the options; the DateRange row and the name box are left
        /// untouched.
        /// </summary>
        private void ClearAll()
        {
            drpRows.Items.Clear();
            drpSortBy.Items.Clear();
            drpSortOrder.Items.Clear();
            drpChart.Items.Clear();
            drpValue1.Items.Clear();
            drpValue2.Items.Clear();
            drpGroupBy.Items.Clear();

            RowsRow.Visible = false;
            SortByRow.Visible = false;
            SortOrderRow.Visible = false;
            ChartRow.Visible = false;
            Value1Row.Visible = false;
            Value2Row.Visible = false;
            GroupByRow.Visible = false;
        }

        /// <summary>
        /// Resets every option field so that options hidden for the newly chosen report are saved
        /// empty or zero; idReport and name are not reset here and are set by the caller.
        /// </summary>
        private void ClearValues(CustomReportItem cri)
        {
            cri.chartType = "";
            cri.chartValue1 = "";
            cri.chartValue2 = "";
            cri.groupBy = "";
            cri.rowsToShow = 0;
            cri.sortBy = "";
            cri.sortOrder = 0;
        }

        /// <summary>
        /// Same reset for a favorite, which also clears its default date range; SaveIcon_Click then
        /// writes "null" into groupBy when that option is hidden.
        /// </summary>
        private void ClearValues(FavoriteReport fr)
        {
            fr.chartType = "";
            fr.chartValue1 = "";
            fr.chartValue2 = "";
            fr.defaultDateRange = "";
            fr.groupBy = "";
            fr.rowsToShow = 0;
            fr.sortBy = "";
            fr.sortOrder = 0;
        }

        #endregion
    }
}
