/*
 * Supplies the date range and report options for a report panel and raises GetReportClicked when a
 * report is requested. The range can be picked on a calendar or with start and end pickers.
 * SetSessionCalendarDates reads whichever view is visible, widens the range to whole days, mirrors
 * it into both views through UpdateDates and stores it in ReportUpdater.StartDate and EndDate.
 * FireGetReportClicked then sends that stored range, the group-by choice and the current user's
 * address and domain to subscribers, so the store must come first, as it does in GetReport.
 * LoadDefaultDateRange seeds the range on a first request, and the public properties let the host
 * page show, hide and fill the option lists.
 */
using System;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using EvbeDex.Web;
using QualeLio.Reports;
using EvbeDex.ReportEngine;

namespace QualeLio.UserControls.PanelBarTemplates
{
    public partial class ReportOptions : SmarterPanelItem
    {
        #region delegates and handlers
        /// <summary>
        /// Subscribers receive a ReportConsoleEventArgs built by FireGetReportClicked.
        /// </summary>
        public delegate void GetReportClickedHandler(object sender, ReportConsoleEventArgs e);
        public event GetReportClickedHandler GetReportClicked;
    
        #endregion

        #region page events

        protected void Page_Load(object sender, EventArgs e)
        {

            QualeLio.HelperClasses.RadHelperMail.Setup(RadCalendar1, this.Page);
            QualeLio.HelperClasses.RadHelperMail.Setup(RadEndDate, this.Page as HelperClasses.CustomPage);
            QualeLio.HelperClasses.RadHelperMail.Setup(RadStartDate, this.Page as HelperClasses.CustomPage);
            // Registered under the key "UpdateJS2", so the AddEvent() call is emitted once per
            // page response even if this runs again.
            ScriptManager.RegisterStartupScript(this.Page, this.GetType(), "UpdateJS2", "AddEvent();", true);

            // The skin stylesheets are added to the page header on every request, postbacks
            // included, because controls added in code are not kept between requests.
            HtmlLink calendarCss = new HtmlLink();
            calendarCss.Href = WebPath.VirtualSkinPath + this.Page.Theme + "/Controls/Calendar/Calendar.css";
            calendarCss.Attributes.Add("rel", "stylesheet");
            calendarCss.Attributes.Add("type", "text/css");
            this.Page.Header.Controls.Add(calendarCss);

            calendarCss = new HtmlLink();
            calendarCss.Href = WebPath.VirtualSkinPath + this.Page.Theme + "/Controls/Input/styles.css";
            calendarCss.Attributes.Add("rel", "stylesheet");
            calendarCss.Attributes.Add("type", "text/css");
            this.Page.Header.Controls.Add(calendarCss);

            RadCalendar1.RowHeaderImage = WebPath.VirtualSkinPath + this.Page.Theme + "/Images/misc/right.gif";
            RadCalendar1.ViewSelectorImage = WebPath.VirtualSkinPath + this.Page.Theme + "/Images/misc/right2.gif";
            RadCalendar1.EnableViewSelector = true;
            RadCalendar1.UseColumnHeadersAsSelectors = false;
        }
        #endregion

        #region calendar events
        /// <summary>
        /// Replaces each day cell with a div whose class is chosen in order. Days outside the
        /// focused month are disabled even if they are today or selected, and after that today wins
        /// over selected. So a selected day of the focused month renders as CalDayHover, but a
        /// selected day of the next month shown in the grid renders as CalDayDisabled.
        /// </summary>
        public void RadCalendar1_DayRender(object sender, Telerik.WebControls.Base.Calendar.Events.DayRenderEventArgs e)
        {
            int ActualMonth = RadCalendar1.FocusedDate.Month;

            System.Text.StringBuilder html = new System.Text.StringBuilder();

            string cssClass = "CalDay";

            if (e.Day.Date.Month != ActualMonth)
            {
                cssClass = "CalDayDisabled";
            }
            else if (e.Day.IsToday == true)
            {
                cssClass = "CalDayToday";
            }
            else if (e.Day.IsSelected == true)
            {
                cssClass = "CalDayHover";
            }

            html.AppendFormat("<div class=\"{0}\">", cssClass);

            html.Append(e.Day.Date.Day);

            html.AppendFormat("</div>");
            e.Cell.Text = html.ToString();
        }

        /// <summary>
        /// Any change to the selection recomputes the range from the calendar, stores it and
        /// redraws both views.
        /// </summary>
        protected void RadCalendar1_SelectionChanged(object sender, Telerik.WebControls.Base.Calendar.Events.SelectedDatesEventArgs e)
        {
            SetSessionCalendarDates(DateTime.MinValue, DateTime.MinValue);
        }
        #endregion

        #region strings
        /// <summary>
        /// Returns the page specific resource string
        /// </summary>
        /// <param name="ID">ID of resource</param>
        /// <returns>string of found resource</returns>
        private string PageString(string ID)
        {
            // The code-behind class is the base type of the control type ASP.NET generates. Its
            // full name loses this prefix when it starts with it, and the rest joined by "_" to ID
            // forms the resource key. This class's namespace does not start with the prefix, so
            // the full name is kept here.
            string wantPrefix = "EvbeDex.SmarterTicket.";

            string s = this.GetType().BaseType.ToString();

            if (s.StartsWith(wantPrefix))
                s = s.Substring(wantPrefix.Length);

            return EvbeDex.Common.ResourceManager.GetGlobalResourceString(s + "_" + ID, s + "_");
        }

        /// <summary>
        /// Returns the global resource string
        /// </summary>
        /// <param name="ID">ID of resource</param>
        /// <returns>string of found resource</returns>
        private string GlobalString(string ID)
        {
            return EvbeDex.Common.ResourceManager.GetGlobalResourceString(ID);
        }
        #endregion

        #region graph region
        /// <summary>
        /// Does nothing without subscribers. The dates come from ReportUpdater, not from the
        /// controls, so the range must already be stored. An empty or null groupBy falls back to
        /// FirstGroupBy, and to "Hour" when that label is empty too.
        /// </summary>
        protected void FireGetReportClicked(string groupBy)
        {
            if (GetReportClicked != null)
            {
                ReportConsoleEventArgs args = new ReportConsoleEventArgs();
                args.DTStart = ReportUpdater.StartDate;
                args.DTStop = ReportUpdater.EndDate;
                if (groupBy == "" || groupBy == null)
                    args.GroupBy = FirstGroupBy == "" ? "Hour" : FirstGroupBy;
                else 
                    args.GroupBy = groupBy;
                args.ImpUserEmail = Global.CurrentUser.EmailAddress;
                args.ImpDomainName = Global.CurrentUser.domain;
                GetReportClicked(this, args);
            }
        }

        /// <summary>
        /// Stores the range from the visible view before firing, so subscribers get the current
        /// selection.
        /// </summary>
        public void GetReport()
        {
            SetSessionCalendarDates(DateTime.MinValue, DateTime.MinValue);
            FireGetReportClicked(lstGroupBy.SelectedValue);
        }

        

        /// <summary>
        /// The arguments are used only on a first request with no stored range; every other path
        /// replaces them. On any exception the catch shows an error and returns before
        /// ReportUpdater is written, so the previous range stays.
        /// </summary>
        private void SetSessionCalendarDates(DateTime dtStart, DateTime dtEnd)
        {
            DateTime currSessionStart;
            DateTime currSessionEnd;       

            // When both pickers hold dates in the wrong order, they are swapped in the pickers
            // before being read.
            if (RadStartDate.SelectedDate.HasValue && RadEndDate.SelectedDate.HasValue)
            {
                CheckDates(RadStartDate.SelectedDate.Value.Date, RadEndDate.SelectedDate.Value.Date);
            }

            try
            {
                // On the first request a stored range with both ends set replaces the arguments
                // and is shown again.
                if (!IsPostBack)
                {
                    if (ReportUpdater.StartDate != DateTime.MinValue && ReportUpdater.EndDate != DateTime.MinValue)
                    {
                        dtStart = ReportUpdater.StartDate;
                        dtEnd = ReportUpdater.EndDate;
                    }                    
                }
                else
                {
                    dtStart = DateTime.MinValue;
                    dtEnd = DateTime.MaxValue;

                    if (RadCal.Visible)
                    {
                        if (dtStart <= dtEnd)
                        {
                            // With an empty selection the range falls back to today below.
                            if (RadCalendar1.SelectedDates.Count > 0)
                            {
                                // The first and last selected dates are only a starting point; the
                                // loop finds the true earliest and latest, since the selection
                                // need not be in order.
                                currSessionStart = RadCalendar1.SelectedDates[0].Date;
                                currSessionEnd = RadCalendar1.SelectedDates[RadCalendar1.SelectedDates.Count - 1].Date;

                                foreach (Telerik.WebControls.RadDate currDate in RadCalendar1.SelectedDates)
                                {
                                    if (currDate.Date < currSessionStart)
                                    {
                                        currSessionStart = currDate.Date;
                                    }
                                    if (currDate.Date > currSessionEnd)
                                    {
                                        currSessionEnd = currDate.Date;
                                    }
                                }
                                
                            }
                            else
                            {
                                // UtcNow is used when nothing is selected, while calendar and
                                // picker values are taken as they are.
                                currSessionStart = DateTime.UtcNow;
                                currSessionEnd = DateTime.UtcNow;
                            }
                            dtStart = currSessionStart;
                            dtEnd = currSessionEnd;
                        }
                        else
                        {
                            dtStart = DateTime.UtcNow;
                            dtEnd = DateTime.UtcNow;
                        }
                    }
                    else if (RadDatePicker.Visible)
                    {
                        // The cast throws if a picker is empty. The catch block then shows the
                        // error and keeps the stored range.
                        dtStart = (DateTime)RadStartDate.SelectedDate;
                        dtEnd = (DateTime)RadEndDate.SelectedDate;
                    }


                    // Start becomes midnight and end the last millisecond of its day, so a single
                    // day D gives D 00:00:00.000 to D 23:59:59.999 and both ends are inclusive.
                    dtStart = dtStart.Date;
                    dtEnd = dtEnd.Date.AddDays(1.0).AddMilliseconds(-1.0);

                    if (dtStart > dtEnd)
                    {
                        PageString("ErrorDatesInverted");
                    }

                }
                // Redraws both the calendar and the pickers from the range, which keeps the two
                // views in step when the user switches between them.
                UpdateDates(dtStart, dtEnd);
            }
            catch
            {
                (this.Page as HelperClasses.CustomPage).ResultFailure = PageString("ErrorDatesInvalid");
                return;
            }

            ReportUpdater.StartDate = dtStart;
            ReportUpdater.EndDate = dtEnd;
        }

        /// <summary>
        /// When start is later than end, writes them swapped into the two pickers. DateTime is a
        /// value type, so the caller's variables are not changed.
        /// </summary>
        private void CheckDates(DateTime dtStart, DateTime dtEnd)
        {
            if (dtStart > dtEnd)
            {

                DateTime tempStart = dtStart;
                dtStart = dtEnd;
                dtEnd = tempStart;    

                RadStartDate.SelectedDate = dtStart;
                RadEndDate.SelectedDate = dtEnd;
            }
        }

        /// <summary>
        /// Focuses the calendar on the end's month and selects every day from start through end.
        /// With start on day 1 at 10:00 and end on day 3 at 23:59:59.999, the loop stops once the
        /// date reaches day 4, adding days 1, 2 and 3. The pickers then get the exact start and
        /// end.
        /// </summary>
        private void UpdateDates(DateTime dtStart, DateTime dtEnd)
        {
            CheckDates(dtStart, dtEnd);
            
            RadCalendar1.SelectedDates.Clear();

    
            RadCalendar1.FocusedDate = dtEnd;


            DateTime tmpDate = dtStart;
            while (tmpDate.Date < dtEnd.AddDays(1).Date)            
            {
                RadCalendar1.SelectedDates.Add(new Telerik.WebControls.RadDate(tmpDate));
                tmpDate = tmpDate.Date.AddDays(1);
            }

            RadStartDate.SelectedDate = dtStart;
            RadEndDate.SelectedDate = dtEnd;
        }

        /// <summary>
        /// Runs only on a first request, and only when no range is stored yet unless isSpecial
        /// forces it. DateRangeHelper turns param into the start and end that are shown and stored,
        /// and on postbacks nothing happens, so the user's choice is kept.
        /// </summary>
        public void LoadDefaultDateRange(string param, bool isSpecial)
        {
            if ((!IsPostBack && (ReportUpdater.StartDate == DateTime.MinValue && ReportUpdater.EndDate == DateTime.MinValue)) ||
                (!IsPostBack && isSpecial == true))
            {

                DateRangeHelper drh = new DateRangeHelper();
                drh.SetDateRange(param);

                DateTime dtStart = drh.DTStart;
                DateTime dtEnd = drh.DTEnd;

                UpdateDates(dtStart, dtEnd);

                ReportUpdater.StartDate = drh.DTStart;
                ReportUpdater.EndDate = drh.DTEnd;

            }
        }

        /// <summary>
        /// Saves the range from the calendar while it is still visible, then switches to the
        /// pickers, which UpdateDates has already filled.
        /// </summary>
        protected void ShowDateRange_Click(object sender, EventArgs e)
        {
           
            SetSessionCalendarDates(DateTime.MinValue, DateTime.MinValue);

            RadCal.Visible = false;
            RadDatePicker.Visible = true;
           
            
        }

        /// <summary>
        /// The reverse switch: the picker range is saved and drawn on the calendar before the
        /// calendar is shown.
        /// </summary>
        protected void ShowCalendar_Click(object sender, EventArgs e)
        {
            SetSessionCalendarDates(DateTime.MinValue, DateTime.MinValue);            
            
            RadCal.Visible = true;
            RadDatePicker.Visible = false;
            
        }
        #endregion

        #region button events
        protected void GenReportButton_Click(object sender, EventArgs e)
        {
            GetReport();
        }

        #endregion

        #region public properties
        public bool ShowMaxRows
        {
            get { return MaxRows.Visible; }
            set { MaxRows.Visible = value; }
        }

        public bool ShowSortChoice
        {
            get { return SortChoice.Visible; }
            set { SortChoice.Visible = value; }
        }

        /// <summary>
        /// Shows or hides the sort column list and the sort order together; the getter reads only
        /// SortList.
        /// </summary>
        public bool ShowSortOrder
        {
            get { return SortList.Visible; }
            set 
            { 
                SortList.Visible = value;
                SortOrder.Visible = value;
            }
        }

        public bool ShowChartChoice
        {
            get { return ChartChoice.Visible; }
            set { ChartChoice.Visible = value; }
        }

        public bool ShowValue1
        {
            get { return Value1.Visible; }
            set { Value1.Visible = value; }
        }

        public bool ShowValue2
        {
            get { return Value2.Visible; }
            set { Value2.Visible = value; }
        }

        public bool ShowGroupBy
        {
            get { return GroupBy.Visible; }
            set { GroupBy.Visible = value; }
        }

        /// <summary>
        /// These properties hand the host page the option lists so it can fill them and read the
        /// choices.
        /// </summary>
        public DropDownList lstMaxRows
        {
            get { return MaxRowsList; }
            set { MaxRowsList = value; }
        }

        public DropDownList lstSortList
        {
            get { return SortList; }
            set { SortList = value; }
        }

        public DropDownList lstSortOrder
        {
            get { return SortOrderList; }
            set { SortOrderList = value; }
        }

        public DropDownList lstValue1
        {
            get { return Value1List; }
            set { Value1List = value; }
        }

        public DropDownList lstValue2
        {
            get { return Value2List; }
            set { Value2List = value; }
        }

        public DropDownList lstGroupBy
        {
            get { return GroupByList; }
            set { GroupByList = value; }
        }

        public DropDownList lstChartList
        {
            get { return ChartList; }
            set { ChartList = value; }
        }

        /// <summary>
        /// Group-by that FireGetReportClicked uses when the list has no selected value.
        /// </summary>
        public string FirstGroupBy
        {
            get { return lblStartingGroupBy.Text; }
            set { lblStartingGroupBy.Text = value; }
        }

        #endregion

        #region report global
        /// <summary>
        /// Kept in session state under LastReportTypeView, so it is shared by all pages of one
        /// session; reads give an empty string when it is unset.
        /// </summary>
        public string ReportType
        {
            get 
            {
                if(Session["LastReportTypeView"] != null)
                    return Session["LastReportTypeView"].ToString();
                else
                    return "";
            }
            set 
            {
                Session["LastReportTypeView"] = value;
            }
        }

        #endregion                             
    }
}
