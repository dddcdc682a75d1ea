/*
 * Renders a user's calendar, or one shared by another user, as a day, a week, a month or any other
 * run of days chosen through the Calendar2 selection. Page_Load checks sharing access and, on the
 * first request, seeds the selection from the query string or from the last viewing area stored in
 * the session. UpdateVisibleCalendars then picks a view from the shape of the selection and binds
 * it. Events load lazily through calData and are expanded once per request by PreloadDates.
 * GetDailyEvents turns them into sorted DayEvent items for the hourly grid, the multi-day repeater
 * and the three calendars' day-render handlers. Navigation, refresh and the context menu change
 * the selection or the stored events, then run UpdateVisibleCalendars again.
 */
using System;
using System.Data;
using System.Drawing;
using System.Text;
using System.Collections;
using System.Globalization;
using System.Resources;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using System.Web.Security;
using EvbeDex.Standards.Calendaring;
using EvbeDex.ZallaLio.Remoting;
using EvbeDex.ZallaLio.Remoting.Sharing;

namespace QualeLio.Main.Calendar
{
    /// <summary>
    /// Class that handles user calendar functions
    /// </summary>
    public class frmOverview : HelperClasses.CustomPage
    {
        /// <summary>
        /// Controls declared by ID in the page markup. Calendar2 holds the selection that drives
        /// every view. MainCalendar gets event links written into its day cells. RightCalendar2 is
        /// kept on the month after Calendar2's focused month.
        /// </summary>
        protected System.Web.UI.WebControls.Literal ShareLiteral;
        protected Telerik.WebControls.RadMenu rightClickMenu;
        protected Telerik.WebControls.RadMenuItem menuEdit;
        protected Telerik.WebControls.RadMenuItem menuDelete;
        protected System.Web.UI.UpdatePanel UpdatePanel1;
        protected System.Web.UI.WebControls.LinkButton lnkRefresh;
        protected System.Web.UI.HtmlControls.HtmlTable CalendarTable;
        protected System.Web.UI.HtmlControls.HtmlTableRow dayView;
        protected System.Web.UI.HtmlControls.HtmlTableRow multiDaysView;
        protected System.Web.UI.WebControls.Repeater multiDaysRepeater;
        protected System.Web.UI.HtmlControls.HtmlTableRow monthView;
        protected Telerik.WebControls.RadCalendar MainCalendar;
        protected System.Web.UI.UpdatePanel UpdatePanel2;
        protected System.Web.UI.HtmlControls.HtmlTable tblDate;
        protected System.Web.UI.HtmlControls.HtmlTableRow tblDateMonth;
        protected System.Web.UI.HtmlControls.HtmlTableRow RowCal;
        protected Telerik.WebControls.RadCalendar Calendar2;
        protected System.Web.UI.HtmlControls.HtmlTableRow tblDateYear;
        protected System.Web.UI.HtmlControls.HtmlTable RowCalTable2;
        protected System.Web.UI.HtmlControls.HtmlTableRow tblDateMonth2;
        protected System.Web.UI.HtmlControls.HtmlTableRow RowCal2;
        protected Telerik.WebControls.RadCalendar RightCalendar2;
        protected System.Web.UI.HtmlControls.HtmlTable LegendTable;
        protected EvbeDex.Web.Controls.GlobalizedLabel Globalizedlabel6;
        protected System.Web.UI.WebControls.Image monthSelectImage;
        protected EvbeDex.Web.Controls.GlobalizedLabel Globalizedlabel1;
        protected System.Web.UI.WebControls.Image weekSelectImage;
        protected EvbeDex.Web.Controls.GlobalizedLabel Globalizedlabel2;
        protected EvbeDex.Web.Controls.GlobalizedLabel Globalizedlabel3;
        protected EvbeDex.Web.Controls.GlobalizedLabel Globalizedlabel4;
        protected EvbeDex.Web.Controls.GlobalizedLabel Globalizedlabel5;
        protected EvbeDex.Web.Controls.ButtonBarIcon AddEventButton;
        protected EvbeDex.Web.Controls.ButtonBarIcon OutlookButton;
        protected EvbeDex.Web.Controls.ButtonBarIcon PrintButton;
        protected EvbeDex.Web.Controls.ButtonBarIcon NextImageButton;
        protected EvbeDex.Web.Controls.ButtonBarIcon PreviousImageButton;

        /// <summary>
        /// Access level to the calendar being viewed. VerifyAccess in Page_Load fills it, and
        /// GetAccessToShare replaces it when a "user" query value names another owner. Availability
        /// hides event details in GetDailyEvents, and any level other than Full hides
        /// AddEventButton.
        /// </summary>
        private ShareAccess m_access;
        /// <summary>
        /// Set by VerifyAccess. When true, Page_Load shows the sharing banner built from the
        /// owner's UserName and m_access.
        /// </summary>
        private bool m_shared;
        
        /// <summary>
        /// Calendar name from the "cal" query value, or an empty string when that value is missing
        /// or empty. It is passed to the remote calls that load and save events and to the
        /// share-connector lookup.
        /// </summary>
        protected string CalendarName
        {
            get
            {
                if (Request.QueryString["cal"] != null && Request.QueryString["cal"] != "")
                    return Request.QueryString["cal"];
                else
                    return "";
            }
        }

        /// <summary>
        /// Same value as CalendarName, but as a URL-encoded "&amp;cal=..." fragment ready to
        /// append, or empty when there is no name.
        /// </summary>
        protected string CalendarNameQS
        {
            get
            {
                if (Request.QueryString["cal"] != null && Request.QueryString["cal"] != "")
                    return "&cal=" + EncodeQueryValue(Request.QueryString["cal"]);
                else
                    return "";
            }
        }

        /// <summary>
        /// Always yields both keys, even when they are empty: with no query values it returns
        /// "&amp;user=&amp;mapped=". Both values are encoded so they survive inside links and
        /// single-quoted script arguments.
        /// </summary>
        protected string ShareUserQS
        {
            get
            {
                string shareUser = Request.QueryString["user"];
                string mapped = Request.QueryString["mapped"];
                if (shareUser == null)
                    shareUser = string.Empty;
                if (mapped == null)
                    mapped = string.Empty;
                return string.Format("&user={0}&mapped={1}", EncodeQueryValue(shareUser), EncodeQueryValue(mapped));
            }
        }

        /// <summary>
        /// HttpUtility.UrlEncode leaves apostrophes unchanged, so they are replaced with %27
        /// afterward. The encoded values end up inside single-quoted JavaScript calls such as
        /// OpenUniqueNewMessage and OpenNewMessage.
        /// </summary>
        private static string EncodeQueryValue(string value)
        {
            return HttpUtility.UrlEncode(value).Replace("'", "%27");
        }

        /// <summary>
        /// Calendar and sharing keys combined. They are appended to links into this page and
        /// frmEvent.aspx so the viewed owner and calendar carry through navigation.
        /// </summary>
        protected string SharingQS
        {
            get
            {
                return CalendarNameQS + ShareUserQS;
            }
        }

        /// <summary>
        /// Encodes the current view as one query key holding the first selected date in invariant
        /// short-date form. The key is "&amp;dt=" for a single day, "&amp;wt=" for a
        /// Sunday-to-Saturday week and "&amp;mt=" for a whole month. Page_Load parses these same
        /// keys back, so frmEvent.aspx links can return to the same view. The result is empty when
        /// nothing is selected or the selection is any other range. Example: a week starting
        /// 03/03/2024 gives "&amp;wt=03/03/2024".
        /// </summary>
        protected string TimeFrameQS
        {
            get
            {
                if (Calendar2.SelectedDates.Count < 1) return "";
                string frameName = Calendar2.SelectedDates[0].Date.ToString("d", CultureInfo.InvariantCulture);
                if (IsDaySelected())
                    return "&dt=" + frameName;
                else if (IsWeekSelected())
                    return "&wt=" + frameName;
                else if (IsMonthSelected())
                    return "&mt=" + frameName;
                else
                    return "";
            }
        }

        /// <summary>
        /// Per-request cache of the event store. The delete handler clears it so the next read
        /// reloads the stored state.
        /// </summary>
        private CalendarData _calData;
        /// <summary>
        /// On first read, loads the events of CalendarName. The owner is the one named by the
        /// "user" query value when present, otherwise the signed-in user. Later reads in the same
        /// request return the cached object.
        /// </summary>
        CalendarData calData
        {
            get
            {
                if (_calData == null)
                {
                    string userName = Request.QueryString["user"];
                    if (userName != null && userName.Length > 0)
                    {
                        _calData = HelperClasses.RemoteWrapper.GetCalendarEvents( Global.CurrentUser, Global.CurrentUser.domain, userName, CalendarName);
                    }
                    else
                    {
                        _calData = HelperClasses.RemoteWrapper.GetCalendarEvents( Global.CurrentUser, Global.CurrentUser.domain, Global.CurrentUser.userName, CalendarName);
                    }
                }
                return _calData;
            }
        }
        /// <summary>
        /// User's local time, computed again on every read, so two reads in one request can differ.
        /// </summary>
        DateTime UsersNow { get { return QualeLio.HelperClasses.UserInformation.GetUsersLocalTime(); } }
        /// <summary>
        /// Fetched remotely on every read with no caching, so reading it in a loop condition
        /// repeats the call on each pass.
        /// </summary>
        UserMailSettingsData UsersSettings { get { return HelperClasses.RemoteWrapper.GetUsersMailSettings(Global.CurrentUser, Global.CurrentUser.EmailAddress); } }

        /// <summary>
        /// Handlers are attached here so they are in place before postback events are raised later
        /// in the page lifecycle. Page_Load is also wired here, by hand.
        /// </summary>
        protected override void OnInit(EventArgs e)
        {
            PreviousImageButton.Click += new System.EventHandler(PreviousImageButton_Click);
            NextImageButton.Click += new System.EventHandler(NextImageButton_Click);
            this.Load += new System.EventHandler(this.Page_Load);
            rightClickMenu.ItemClick += new Telerik.WebControls.RadMenuEventHandler(rightClickMenu_ItemClick);
            base.OnInit(e);
            lnkRefresh.Click += new EventHandler(lnkRefresh_Click);
        }

        /// <summary>
        /// Rebuilds the visible views from the current selection using this request's event data.
        /// </summary>
        void lnkRefresh_Click(object sender, EventArgs e)
        {
            UpdateVisibleCalendars();
        }

        /// <summary>
        /// Acts on the context-menu choice for the event whose UID is held in the menu's "id"
        /// attribute.
        /// </summary>
        void rightClickMenu_ItemClick(object sender, Telerik.WebControls.RadMenuEventArgs e)
        {
            switch (e.Item.Value)
            {
                case "delete":
                    string guid = rightClickMenu.Attributes["id"];
                    VCalendar cal = null;
                    // Finds the event by UID and parses it before removing it, so the invitation
                    // can still be cancelled from its data. The loop stops at the first match so
                    // the collection is never enumerated after it changes. CancelInvitation runs
                    // only when a match was found.
                    foreach (CalendarEventData ced in calData.Events)
                    {
                        if (ced.UID == guid)
                        {
                            cal = VCalendar.Parse(ced.Data);
                            calData.Events.Remove(ced);
                            break;
                        }
                    }
                    if (cal != null)
                        QualeLio.UserControls.EventInvitation.CancelInvitation(cal);
                    // The whole event set is written back under the resource owner's name, even
                    // when no UID matched. The cache is then dropped so the re-render reads the
                    // saved state.
                    HelperClasses.RemoteWrapper.UpdateCalendarEvents(Global.CurrentUser, Global.CurrentUser.domain, HelperClasses.Sharing.WebHelper.Current.ResourceOwnerUsername, CalendarName, calData);
                    _calData = null;
                    UpdateVisibleCalendars();
                    break;
                case "edit":
                    // Edit opens frmEvent.aspx with the same sharing and view keys, so that page
                    // can link back to this view.
                    Response.Redirect("frmEvent.aspx?edit=" + rightClickMenu.Attributes["id"] + SharingQS + TimeFrameQS);
                    break;
            }
        }


        /// <summary>
        /// Expands each event's occurrences over a window covering the focused months of all three
        /// calendars, widened by two months on each side. Example: Calendar2 on 10 March,
        /// RightCalendar2 on 15 April and MainCalendar on 10 March give a window from 10 January to
        /// 15 June. GetDailyEvents calls this once per request, on its first use.
        /// </summary>
        public void PreloadDates()
        {
            // Set before expanding, so later GetDailyEvents calls in the same request skip this
            // method.
            preloaded = true;
            
            DateTime startDate, stopDate;

            startDate = Calendar2.FocusedDate.Date;
            stopDate = RightCalendar2.FocusedDate.Date;

            if (MainCalendar.FocusedDate.Date < startDate)
                startDate = MainCalendar.FocusedDate.Date;

            if (MainCalendar.FocusedDate.Date > stopDate)
                stopDate = MainCalendar.FocusedDate.Date;

            startDate = startDate.AddMonths(-2);
            stopDate = stopDate.AddMonths(2);

            if (calData != null)
            {
                // Parsing happens only once per loaded data set; ParsedEvents is read afterward.
                if (!calData.Parsed)
                    calData.ParseAllEvents();
                ArrayList parsed = calData.ParsedEvents;
                foreach (VCalendar vcal in parsed)
                {
                    // The time-zone bias is looked up for each event's own start date, not once
                    // for the whole page.
                    foreach (Event evt in vcal.EventList)
                        evt.PreloadDates(startDate, stopDate, vcal, QualeLio.HelperClasses.UserInformation.GetUserTimeZoneBias(evt.DateStart.Date));
                }
            }
        }

        /// <summary>
        /// Order matters here. Sharing access is verified before any owner lookup driven by the
        /// query string, and the calendars get their default focus before the selection is seeded.
        /// UpdateVisibleCalendars runs from here only on the first request; on postbacks the
        /// selection handlers and buttons re-render instead.
        /// </summary>
        private void Page_Load(object sender, System.EventArgs e)
        {
            // Registers a startup call to the client AddEvent function on every load, including
            // partial updates.
            System.Web.UI.ScriptManager.RegisterStartupScript(this.Page, this.GetType(), "UpdateJS2", "AddEvent();", true);
            EvbeDex.Web.RadHelper.Setup(rightClickMenu, this.Page);
            HelperClasses.RadHelperMail.Setup(MainCalendar, this);
            HelperClasses.RadHelperMail.Setup(RightCalendar2, this);
            HelperClasses.RadHelperMail.Setup(Calendar2, this);
            monthSelectImage.ImageUrl = SkinImages + "misc/right2.gif";
            weekSelectImage.ImageUrl = SkinImages + "misc/right.gif";
            Calendar2.RowHeaderImage = weekSelectImage.ImageUrl;
            Calendar2.ViewSelectorImage = monthSelectImage.ImageUrl;
            RightCalendar2.ShowRowHeaders = false;
            MainCalendar.ShowRowHeaders = false;
            MainCalendar.ShowColumnHeaders = true;
            MainCalendar.DayNameFormat = DayNameFormat.Full;

            SetupOutlookButton();

            try
            {
                // Fills m_shared and m_access. Any failure shows its message and stops the load
                // before any view is built.
                HelperClasses.Sharing.WebHelper.Current.VerifyAccess(SharingItem.Calendar, string.Empty, out m_shared, out m_access);
            }
            catch (Exception ex)
            {
                ResultFailure = ex.Message;
                return;
            }

            // Hides OutlookButton when enterprise functionality is unavailable.
            if (!HelperClasses.RemoteWrapper.GetDomainSettings(Global.CurrentUser, Global.CurrentUser.domain).sharedCalendars || !HelperClasses.CustomMailPage.HasEnterpriseFunctionality || HelperClasses.Sharing.WebHelper.Current.IsSharedResource)
            {
                if (!HelperClasses.CustomMailPage.HasEnterpriseFunctionality)
                    OutlookButton.Visible = false;
            }

            // First request only: focus and select today on MainCalendar and Calendar2, and focus
            // RightCalendar2 one month ahead.
            if (!IsPostBack)
            {
                MainCalendar.SelectedDate = UsersNow;
                MainCalendar.FocusedDate = UsersNow;
                Calendar2.FocusedDate = UsersNow;
                Calendar2.SelectedDate = UsersNow;
                RightCalendar2.FocusedDate = UsersNow.AddMonths(1);
            }
            SetCells();

            UserData userData = Global.CurrentUser;
            string shareUser = Request.QueryString["user"];
            // A "user" query value means another user's calendar is being viewed, so access is
            // read again for that owner and calendar. The owner is looked up as that name at the
            // signed-in user's domain. Access None or a failed lookup shows a message and stops
            // the load.
            if (shareUser != null && shareUser.Length > 0)
            {
                m_access = ShareAccess.None;
                try
                {
                    userData = HelperClasses.RemoteWrapper.GetUser(Global.CurrentUser, shareUser + "@" + Global.CurrentUser.domain);
                    m_access = HelperClasses.Sharing.WebHelper.Current.GetAccessToShare(Global.CurrentUser, userData.userName, SharingItem.Calendar, CalendarName);
                    if (m_access == ShareAccess.None)
                    {
                        ResultFailure = GlobalString("@NoAccess");
                        return;
                    }
                }
                catch
                {
                    ResultFailure = GlobalString("@CouldNotConnect");
                    return;
                }
            }

            // Adding events needs Full access; every other level hides the button.
            if (m_access != ShareAccess.Full)
                AddEventButton.Visible = false;

            // The banner text takes the owner's UserName and a localized access name looked up as
            // "@Sharing" plus the enum name, e.g. "@SharingFull" for Full.
            if (m_shared)
            {
                ShowShareInfo = true;
                ShareLiteral.Text = string.Format(GlobalString("@SharedResource"), userData.UserName, GlobalString("@Sharing" + m_access.ToString()));
            }
            else
            {
                ShowShareInfo = false;
            }

            // Seeds the selection in priority order: "range" (today, upcoming, week, month), then
            // "dt", "wt", "mt", then "sDate" with "eDate", and finally the span saved in the
            // session. A value that fails to parse leaves the selection cleared, and
            // UpdateVisibleCalendars treats an empty selection as the month view.
            if (!IsPostBack)
            {
                MainCalendar.FocusedDate = UsersNow;
                Calendar2.FocusedDate = UsersNow;
                RightCalendar2.FocusedDate = UsersNow.AddMonths(1);

                // An unrecognized "range" value keeps the single-day selection of today made
                // above.
                if (Request.QueryString["range"] != null)
                {
                    if (Request.QueryString["range"].ToLowerInvariant() == "today")
                    {
                        // Midnight of the user's local today, marked as Local.
                        Calendar2.SelectedDate = new DateTime( UsersNow.Date.Ticks, DateTimeKind.Local);
                    }
                    else if (Request.QueryString["range"].ToLowerInvariant() == "upcoming")
                    {
                        Calendar2.SelectedDates.Clear();
                        DateTime currentDate = new DateTime( UsersNow.Date.Ticks, DateTimeKind.Local);
                        // One day for each day of the user's upcomingEventsDuration setting,
                        // starting today. Zero or less selects nothing, which then renders as the
                        // month view.
                        for (int i = 0; i < UsersSettings.upcomingEventsDuration; i++)
                        {
                            Calendar2.SelectedDates.Add(new Telerik.WebControls.RadDate(currentDate.AddDays(i).Date));
                        }
                    }
                    else if (Request.QueryString["range"].ToLowerInvariant() == "week")
                    {
                        Calendar2.SelectedDates.Clear();
                        // Seven days starting from the date BackToWeekday returns for the current
                        // culture's first day of the week.
                        DateTime current = UsersNow.Date.BackToWeekday(System.Globalization.CultureInfo.CurrentCulture.DateTimeFormat.FirstDayOfWeek);
                        for (int i = 0; i < 7; i++)
                        {
                            Calendar2.SelectedDates.Add(new Telerik.WebControls.RadDate(current.AddDays(i).Date));
                        }
                    }
                    else if (Request.QueryString["range"].ToLowerInvariant() == "month")
                    {
                        Calendar2.SelectedDates.Clear();
                        // Every day of the user's current month, from the 1st to DaysInMonth, e.g.
                        // 29 entries for February 2024.
                        DateTime current = new DateTime(UsersNow.Year, UsersNow.Month, 1, 0, 0, 0, DateTimeKind.Local);
                        for (int i = 0; i < DateTime.DaysInMonth(current.Year, current.Month); i++)
                        {
                            Calendar2.SelectedDates.Add(new Telerik.WebControls.RadDate(current.AddDays(i)));
                        }
                    }
                }
                else if (Request.QueryString["dt"] != null && Request.QueryString["dt"] != "")
                {
                    Calendar2.SelectedDates.Clear();
                    try
                    {
                        // Query dates use the invariant short-date form, matching how TimeFrameQS
                        // and the day links write them.
                        Calendar2.SelectedDate = DateTime.Parse(Request.QueryString["dt"], CultureInfo.InvariantCulture);
                    }
                    catch { }
                }
                else if (Request.QueryString["wt"] != null && Request.QueryString["wt"] != "")
                {
                    Calendar2.SelectedDates.Clear();
                    try
                    {
                        // Seven consecutive days starting at the given date.
                        DateTime current = DateTime.Parse(Request.QueryString["wt"], CultureInfo.InvariantCulture);
                        for (int i = 0; i < 7; i++)
                        {
                            Calendar2.SelectedDates.Add(new Telerik.WebControls.RadDate(current.AddDays(i)));
                        }
                    }
                    catch { }
                }
                else if (Request.QueryString["mt"] != null && Request.QueryString["mt"] != "")
                {
                    Calendar2.SelectedDates.Clear();
                    try
                    {
                        // As many days as the parsed date's month has, counted from the parsed
                        // date itself.
                        DateTime current = DateTime.Parse(Request.QueryString["mt"], CultureInfo.InvariantCulture);
                        for (int i = 0; i < DateTime.DaysInMonth(current.Year, current.Month); i++)
                        {
                            Calendar2.SelectedDates.Add(new Telerik.WebControls.RadDate(current.AddDays(i)));
                        }
                    }
                    catch { }
                }
                else if (Request.QueryString["sDate"] != null && Request.QueryString["eDate"] != null)
                {
                    Calendar2.SelectedDates.Clear();
                    try
                    {
                        DateTime startDate = DateTime.Parse(Request.QueryString["sDate"], CultureInfo.InvariantCulture);
                        DateTime endDate = DateTime.Parse(Request.QueryString["eDate"], CultureInfo.InvariantCulture);

                        // The end date is exclusive: sDate 03/01/2024 and eDate 03/04/2024 select
                        // the 1st, 2nd and 3rd. Nothing is selected when eDate is not after sDate.
                        for (DateTime current = startDate; current < endDate; current = current.AddDays(1))
                            Calendar2.SelectedDates.Add(new Telerik.WebControls.RadDate(current));
                    }
                    catch { }
                }
                else
                {
                    // The session span is inclusive. The do-while always adds at least the start
                    // day, even when the stored end is earlier. Both ends default to today when
                    // the session holds no values.
                    DateTime startDate = LastViewingAreaStart;
                    DateTime endDate = LastViewingAreaEnd;
                    DateTime current = startDate;
                    Calendar2.SelectedDates.Clear();

                    do
                    {
                        Calendar2.SelectedDates.Add(new Telerik.WebControls.RadDate(current));
                        current = current.AddDays(1);
                    } while (current <= endDate);
                }
                UpdateVisibleCalendars();
            }
            else
            {
                // On postbacks only RightCalendar2 is realigned here, to the 15th of the month
                // after Calendar2's focused month.
                RightCalendar2.FocusedDate = Calendar2.FocusedDate.AddMonths(1);
                RightCalendar2.FocusedDate = new DateTime(RightCalendar2.FocusedDate.Year, RightCalendar2.FocusedDate.Month, 15);
            }
        }

        private void SetCells()
        {

        }

        /// <summary>
        /// Collects every occurrence that touches the given day, clipped to that day, as DayEvent
        /// items sorted by start time. Returns an empty array when there is no event data.
        /// Occurrences are searched from midnight of the day to midnight of the next day.
        /// </summary>
        private DayEvent[] GetDailyEvents(DateTime day)
        {
            ArrayList result = new ArrayList();
            if (calData != null)
            {
                if (!preloaded)
                    PreloadDates();

                ArrayList parsed = calData.ParsedEvents;
                foreach (VCalendar vcal in parsed)
                {
                    foreach (Event evt in vcal.EventList)
                    {
                        DateTime[] dates = evt.DatesInRange(day.Date, day.Date.AddDays(1), vcal, HelperClasses.UserInformation.GetUserTimeZoneBias(evt.DateStart.Date));
                        foreach (DateTime date in dates)
                        {
                            // Constrain clips the occurrence to this day and returns the start and
                            // stop. A null result means no part of it falls on the day, so it is
                            // skipped.
                            DateTime[] startStop = evt.Constrain(date, day.Date);
                            if (startStop == null)
                                continue;
                            string locationText = evt.Location.Length == 0 ? "" : " (" + evt.Location + ")";
                            string title = string.Format("[{0:t} - {1:t}] ", startStop[0], startStop[1]) + evt.Summary + locationText;
                            string icon = "";
                            if (evt.RRule.Frequency != RecurringRule.FrequencyTypes.None)
                                icon = string.Format("<img src=\"{0}Misc/RecurringSM.gif\">", SkinImages);
                            // With Availability access only the time slot is shown: no UID, the
                            // name "Busy", no location and a "#" link. Otherwise the link opens
                            // the event in frmEvent.aspx with the sharing and view keys. Double
                            // quotes in the tooltip become apostrophes because the tooltip is
                            // placed inside a double-quoted attribute.
                            if (m_access == ShareAccess.Availability)
                                result.Add(new DayEvent("", startStop[0], startStop[1], PageString("Busy"), "", icon, "#", string.Format("[{0:t} - {1:t}]", startStop[0], startStop[1])));
                            else
                                result.Add(new DayEvent(evt.UID, startStop[0], startStop[1], evt.Summary, evt.Location, icon, "frmEvent.aspx?edit=" + evt.UID + SharingQS + TimeFrameQS, title.Replace("\"", "'")));
                        }
                    }
                }
            }
            // Sorting uses DayEvent.CompareTo, so the earliest start comes first.
            result.Sort();
            return (DayEvent[])result.ToArray(typeof(DayEvent));
        }

        /// <summary>
        /// One occurrence of an event on one day: its clipped start and stop, display text, link
        /// and tooltip. It renders itself as HTML through CreateLink and is ordered by start time.
        /// BindDay resets Shown.
        /// </summary>
        public class DayEvent : IComparable
        {
            public DayEvent() { }
            public DayEvent(string guid, DateTime eventDateStart, DateTime eventDateStop, string name, string location, string icon, string link, string title)
            {
                EventDateStart = eventDateStart;
                EventDateStop = eventDateStop;
                Name = name;
                Link = link;
                this.title = title;
                this.guid = guid;
                Location = location;
                this.icon = icon;
            }

            /// <summary>
            /// Builds the anchor for this item in one of three layouts: all-day, a single time
            /// (start and stop share a time of day) or a time range. AltClassName is appended to
            /// the CalText class so callers can alternate styles, and ShowTime puts the time before
            /// the name. The name and location are HTML-encoded, and the name is also passed
            /// through InsertWBRsIntoHtml with 4. Each call overwrites title with a tooltip rebuilt
            /// from the name, location and times.
            /// </summary>
            public string CreateLink(string AltClassName, bool ShowTime)
            {
                string name = EvbeDex.Common.TextHelper.InsertWBRsIntoHtml(HttpUtility.HtmlEncode(Name), 4);
                string location = "";
                if (!string.IsNullOrEmpty(Location))
                {
                    location = " <span class=\"CalTextLocation\">(" + HttpUtility.HtmlEncode(Location) + ")</span>";
                }

                // Placeholder {1} is Link in every format below. With the popupCalendars setting
                // on, clicking calls OpenUniqueNewMessage with "&inpopup=true" appended and guid
                // as the last argument, instead of navigating.
                string linkAttributes = "href=\"{1}\"";
                if (HelperClasses.UserCache.GetUsersMailSettings(Global.CurrentUser, Global.CurrentUser.EmailAddress).popupCalendars)
                    linkAttributes = "onclick=\"OpenUniqueNewMessage('{1}" + "&inpopup=true', 600, 500, '" + guid + "');\"";

                if (IsAllDayEvent())
                {
                    title = HttpUtility.HtmlEncode(Name + " (" + Location + ")");
                    // oncontextmenu passes guid to the client ShowRightClick function for every
                    // layout.
                    return string.Format("<div class=\"CalHourlyAllDay\"><a oncontextmenu=\"return ShowRightClick(event, '{6}');\" " + linkAttributes + " title=\"{5}\"><div class=\"CalText{3}\">{2}{0}{4}</div></a></div>", name, Link, icon, AltClassName, location, title, guid);
                }
                else
                {
                    // Start and stop with the same time of day, e.g. a zero-length item at 09:00,
                    // show only the start time.
                    if (EventDateStart.TimeOfDay == EventDateStop.TimeOfDay)
                    {
                        title = HttpUtility.HtmlEncode(string.Format("[{0:t}] ", EventDateStart) + Name + " (" + Location + ")");
                        if (ShowTime)
                            return string.Format("<a oncontextmenu=\"return ShowRightClick(event, '{7}');\" " + linkAttributes + " title=\"{6}\"><div class=\"CalText{4}\">{3}<span class=\"CalTextTime\">{2:t}:</span> {0}{5}</div></a>", name, Link, EventDateStart, icon, AltClassName, location, title, guid);
                        else
                            return string.Format("<a oncontextmenu=\"return ShowRightClick(event, '{7}');\" " + linkAttributes + " title=\"{6}\"><div class=\"CalText{4}\">{3}{0}{5}</div></a>", name, Link, EventDateStart, icon, AltClassName, location, title, guid);
                    }
                    else
                    {
                        title = HttpUtility.HtmlEncode(string.Format("[{0:t} - {1:t}] ", EventDateStart, EventDateStop) + Name + " (" + Location + ")");
                        if (ShowTime)
                            return string.Format("<a oncontextmenu=\"return ShowRightClick(event, '{8}');\" " + linkAttributes + " title=\"{7}\"><div class=\"CalText{5}\">{4}<span class=\"CalTextTime\">{2:t} - {3:t}:</span> {0}{6}</div></a>", name, Link, EventDateStart, EventDateStop, icon, AltClassName, location, title, guid);
                        else
                            return string.Format("<a oncontextmenu=\"return ShowRightClick(event, '{8}');\" " + linkAttributes + " title=\"{7}\"><div class=\"CalText{5}\">{4}{0}{6}</div></a>", name, Link, EventDateStart, EventDateStop, icon, AltClassName, location, title, guid);
                    }
                }
            }

            /// <summary>
            /// True only when start and stop fall on different dates and both are exactly midnight.
            /// Example: 5 March 00:00 to 6 March 00:00 qualifies. Neither 5 March 00:00 to 5 March
            /// 00:00 nor 5 March 00:00 to 6 March 09:00 does.
            /// </summary>
            public bool IsAllDayEvent()
            {
                if (EventDateStart.Date != EventDateStop.Date)
                    if (EventDateStart.TimeOfDay == new TimeSpan(0, 0, 0) && EventDateStop.TimeOfDay == new TimeSpan(0, 0, 0))
                        return true;
                return false;
            }

            public DateTime EventDateStart, EventDateStop;
            public string Name, Link, Location, icon, title, guid;
            public bool Shown;

            #region IComparable Members

            /// <summary>
            /// Orders by EventDateStart. Comparing with null or a non-DayEvent returns 0, so the
            /// two are treated as equal.
            /// </summary>
            public int CompareTo(object obj)
            {
                DayEvent de = obj as DayEvent;
                if (de == null) return 0;
                return this.EventDateStart.CompareTo(de.EventDateStart);
            }

            #endregion
        }

        /// <summary>
        /// Central re-render. It aligns the three calendars with Calendar2's selection and stores
        /// the selected span in the session. It then picks the view by testing month, day, week and
        /// finally any other range, in that order. Last, it binds the view, sets the page title and
        /// rebuilds the add-event link.
        /// </summary>
        private void UpdateVisibleCalendars()
        {
            // calendars should always be up to date with selecteddate --
            // handling many conditions
            MainCalendar.FocusedDate = Calendar2.SelectedDate;
            LastViewingAreaStart = Calendar2.SelectedDate;
            Calendar2.FocusedDate = Calendar2.SelectedDate;
            // With several dates selected, focus moves to the middle one, e.g. index 15 of a
            // 31-day month. A week that crosses a month boundary therefore focuses the month of
            // its middle day.
            if (Calendar2.SelectedDates.Count > 1)
                Calendar2.FocusedDate = Calendar2.SelectedDates[Calendar2.SelectedDates.Count / 2].Date;
            // Pins RightCalendar2 to the 15th of the following month.
            RightCalendar2.FocusedDate = Calendar2.FocusedDate.AddMonths(1);
            RightCalendar2.FocusedDate = new DateTime(RightCalendar2.FocusedDate.Year, RightCalendar2.FocusedDate.Month, 15);

            // Finds the earliest and latest selected dates whatever the collection order, with
            // MinValue meaning "not set yet". With no selection both stay MinValue and are stored
            // that way.
            DateTime startDate = DateTime.MinValue;
            DateTime endDate = DateTime.MinValue;
            for (int i = 0; i < Calendar2.SelectedDates.Count; i++)
            {
                if (Calendar2.SelectedDates[i].Date < startDate || startDate == DateTime.MinValue)
                    startDate = Calendar2.SelectedDates[i].Date;
                if (Calendar2.SelectedDates[i].Date >= endDate || endDate == DateTime.MinValue)
                    endDate = Calendar2.SelectedDates[i].Date;
            }
            LastViewingAreaStart = startDate;
            LastViewingAreaEnd = endDate;

            DateTime usersNow = HelperClasses.UserInformation.GetUsersLocalTime();
            // The first matching test wins, so an empty selection, which IsMonthSelected accepts,
            // renders the month view.
            if (IsMonthSelected())
            {
                monthView.Visible = true;
                multiDaysView.Visible = false;
                BindMonth();
                this.Title = Calendar2.SelectedDate.ToString("Y", CultureInfo.CurrentCulture);
                dayView.Visible = false;
                PreviousImageButton.ResourceIDGlobal = "@Previous";
                NextImageButton.ResourceIDGlobal = "@Next";
                PreviousImageButton.Visible = true;
                NextImageButton.Visible = true;
            }
            else if (IsDaySelected())
            {
                monthView.Visible = false;
                multiDaysView.Visible = false;
                BindDay();
                // In day view the add-event link defaults to the shown day instead of today.
                usersNow = Calendar2.SelectedDate;
                this.Title = Calendar2.SelectedDate.ToString("D", CultureInfo.CurrentCulture);
                dayView.Visible = true;
                PreviousImageButton.ResourceIDGlobal = "@Previous";
                NextImageButton.ResourceIDGlobal = "@Next";
                PreviousImageButton.Visible = true;
                NextImageButton.Visible = true;
            }
            else if (IsWeekSelected())
            {
                monthView.Visible = false;
                multiDaysView.Visible = true;
                BindMultiDays();
                this.Title = string.Format("Week of {0}",Calendar2.SelectedDate.ToString("MMMM dd, yyyy", CultureInfo.CurrentCulture));
                dayView.Visible = false;
                PreviousImageButton.ResourceIDGlobal = "@Previous";
                NextImageButton.ResourceIDGlobal = "@Next";
                PreviousImageButton.Visible = true;
                NextImageButton.Visible = true;
            }
            else
            {
                // Any other range, e.g. from "upcoming" or sDate/eDate, is listed day by day. The
                // title uses the first and last entries in collection order, and the previous and
                // next buttons are hidden.
                monthView.Visible = false;
                multiDaysView.Visible = true;
                BindMultiDays();
                this.Title = string.Format("{0} - {1}",Calendar2.SelectedDates[0].Date.ToString("MMMM dd, yyyy", CultureInfo.CurrentCulture), 
                                            Calendar2.SelectedDates[Calendar2.SelectedDates.Count - 1].Date.ToString("MMMM dd, yyyy", CultureInfo.CurrentCulture));
                dayView.Visible = false;
                PreviousImageButton.Visible = false;
                NextImageButton.Visible = false;
            }
            // Sends the new title to the client through ChangeInnerTitle once the partial update
            // loads.
            System.Web.UI.ScriptManager.RegisterStartupScript(this.Page, this.GetType(), "UpdateJS", "<script type='text/javascript'>ChangeInnerTitle('" + this.Title + "');</script>", false);

            // Link to a new event on usersNow's date. With popupCalendars on, OpenNewMessage opens
            // the same URL and NavigateURL is cleared so the button does not also navigate.
            AddEventButton.NavigateURL = "frmEvent.aspx?new=true&dt=" + usersNow.ToString("d", CultureInfo.InvariantCulture) + SharingQS + AppendFriendlyName;
            if (HelperClasses.UserCache.GetUsersMailSettings(Global.CurrentUser, Global.CurrentUser.EmailAddress).popupCalendars)
            {
                string script = "OpenNewMessage('" + AddEventButton.NavigateURL + "&inpopup=true', 600, 500);";
                AddEventButton.ClientSideScriptOnClick = script;
                AddEventButton.NavigateURL = string.Empty;
            }
        }


        private void BindMonth()
        {

        }

        /// <summary>
        /// Rounds down to the half hour: 09:10 gives 09:00 and 09:45 gives 09:30. Seconds are
        /// dropped.
        /// </summary>
        private DateTime EventStartHalfHour(DateTime dt)
        {
            int d = dt.Minute;
            if (d < 30)
                d = 0;
            else
                d = 30;
            return new DateTime(dt.Year, dt.Month, dt.Day, dt.Hour, d, 0, 0);
        }

        /// <summary>
        /// Rounds up to the half hour: 10:00 stays, 10:15 gives 10:30 and 10:40 gives 11:00.
        /// AddHours runs before the rebuild, so 23:40 becomes 00:00 of the next day. Seconds are
        /// dropped without rounding, so 10:00:30 stays 10:00.
        /// </summary>
        private DateTime EventStopHalfHour(DateTime dt)
        {
            int d = dt.Minute;
            if (d == 0)
                d = 0;
            else if (d <= 30)
                d = 30;
            else
            {
                d = 0;
                dt = dt.AddHours(1);
            }
            return new DateTime(dt.Year, dt.Month, dt.Day, dt.Hour, d, 0, 0);
        }

        /// <summary>
        /// Builds the hourly day view as an HTML table in dayLiteral: all-day items in a row on
        /// top, then 48 half-hour rows. Timed items sit in side-by-side columns, and overlapping
        /// items never share a column.
        /// </summary>
        private void BindDay()
        {
            StringBuilder sb = new StringBuilder();
            DayEvent[] des = GetDailyEvents(Calendar2.SelectedDate);
            ArrayList cols = new ArrayList();
            ArrayList allDay = new ArrayList();
            // Greedy first fit: each timed item goes into the first column with no overlap after
            // rounding to half hours, or else into a new column. Items arrive sorted by start.
            // Example: 09:00–10:00 and 09:30–10:15 round to 09:00–10:00 and 09:30–10:30, so they
            // overlap and take columns 0 and 1. A later 10:00–11:00 then fits back into column 0.
            foreach (DayEvent de in des)
            {
                de.Shown = false;
                bool skip = false;
                int j = -1;
                while (true)
                {
                    if (de.IsAllDayEvent())
                    {
                        allDay.Add(de);
                        skip = true;
                        break;
                    }
                    j++;
                    if (cols.Count <= j)
                        break;
                    bool overlaps = false;
                    foreach (DayEvent de2 in (ArrayList)cols[j])
                    {
                        if (EventStopHalfHour(de2.EventDateStop) > EventStartHalfHour(de.EventDateStart)
                            && EventStopHalfHour(de.EventDateStop) > EventStartHalfHour(de2.EventDateStart))
                        {
                            overlaps = true;
                            break;
                        }
                    }
                    if (!overlaps)
                        break;
                }
                if (!skip)
                {
                    if (cols.Count <= j)
                        cols.Add(new ArrayList());
                    ((ArrayList)cols[j]).Add(de);
                }
            }

            sb.Append("<table class=\"CalHourly\">");
            // Splits 97% of the width among the columns, each followed by a 1% spacer. Example: 3
            // columns give 97/3 - 1 = 31% for the first two and 97 - 31*2 - 3 = 32% for the last,
            // so the parts sum to 97.
            int spanMinDay = cols.Count == 0 ? 97 : 97 / cols.Count - 1;
            if (spanMinDay <= 0)
                spanMinDay = 1;
            int spanMaxDay = 97 - (spanMinDay * (cols.Count - 1)) - cols.Count;
            if (spanMaxDay <= 0)
                spanMaxDay = 1;

            {
                // All-day items share one cell whose colspan is cols.Count * 2 - 1, and their
                // style alternates starting with "Alt".
                string altClassN = "Alt";
                if (allDay.Count > 0)
                {
                    sb.Append("<tr class=\"CalHourlyAllDay\">");
                    sb.AppendFormat("<td class=\"CalHourlyLeft\">{0}</td>", GlobalString("@AllDay"));
                    StringBuilder sb2 = new StringBuilder();

                    foreach (DayEvent de in allDay)
                    {
                        sb2.AppendFormat("{0}", de.CreateLink(altClassN, false));
                        if (string.IsNullOrEmpty(altClassN))
                            altClassN = "Alt";
                        else
                            altClassN = string.Empty;
                    }

                    sb.AppendFormat("<td class=\"CalHourlyRightAlt\">&nbsp;</td><td class=\"CalHourlyRightEventAlt\" width=\"97%\" colspan=\"{1}\">{0}</td><td class=\"CalHourlyRightAlt\">&nbsp;</td>", sb2, cols.Count * 2 - 1);
                }

                // norm alternates the style of successive items within each column. span[row, col]
                // marks half-hour cells already covered by a rowspan from an earlier row, so no
                // cell is written for them.
                bool[] norm = new bool[cols.Count];
                bool[,] span = new bool[48, cols.Count];
                string[] classN1 = { "CalHourlyRight", "CalHourlyRightAlt" };
                string[] classN2 = { "CalHourlyRightEvent", "CalHourlyRightEventAlt" };
                // Row i is half hour i; e.g. i = 19 is the second half of hour 9, 09:30 to 10:00.
                // The hour label spans both rows of its hour and links to a new event at that
                // hour.
                for (int i = 0; i < 48; i++)
                {
                    int hf = i % 2;
                    int h = i / 2;
                    int colIdx = -1;
                    if (hf == 0)
                    {
                        DateTime dtOfTime = new DateTime(1, 1, 1, h, 0, 0);
                        string timeString = dtOfTime.ToString("HH tt", CultureInfo.CurrentCulture);
                        try
                        {
                            // Prefers the culture's short time cut at the time separator, plus the
                            // AM/PM designator, e.g. "9:00 AM" becomes "9 AM" under en-US. If that
                            // fails, the "HH tt" form is kept.
                            timeString = dtOfTime.ToString("t").Split(new string[] { DateTimeFormatInfo.GetInstance(System.Globalization.CultureInfo.CurrentCulture).TimeSeparator }, StringSplitOptions.None)[0] + dtOfTime.ToString(" tt");
                        }
                        catch { }
                        sb.Append("<tr>");
                        sb.AppendFormat("<td class=\"CalHourlyLeft\" width=\"1%\" rowspan=\"2\"><a href={1}>{0}</a></td>", timeString, "frmEvent.aspx?new=true" + SharingQS + TimeFrameQS + "&Time=" + h.ToString());
                    }
                    else
                        sb.Append("<tr>");

                    if (cols.Count == 0)
                    {
                        sb.AppendFormat("<td class=\"{0}\" width=\"99%\" colspan=\"3\">&nbsp;</td>", classN1[hf]);
                    }
                    else
                    {
                        sb.AppendFormat("<td class=\"{0}\" width=\"1%\">&nbsp;</td>", classN1[hf]);
                    }
                    foreach (ArrayList al in cols)
                    {
                        colIdx++;
                        int maxRowSpan = 0;
                        StringBuilder sb2 = new StringBuilder();
                        foreach (DayEvent de in al)
                        {

                            // An item is drawn in the row holding its start: [h:00, h:30) in the
                            // first half and [h:30, h+1:00) in the second. For h = 23 the wrap to
                            // hour 0 leaves the second range empty, so the last test catches
                            // starts from 23:30 on.
                            if ((hf == 0 && de.EventDateStart.TimeOfDay >= new TimeSpan(0, h, 0, 0) && de.EventDateStart.TimeOfDay < new TimeSpan(0, h, 30, 0)) ||
                                (hf == 1 && (de.EventDateStart.TimeOfDay >= new TimeSpan(0, h, 30, 0) && de.EventDateStart.TimeOfDay < new TimeSpan(0, (h + 1) % 24, 0, 0)) ||
                                (de.EventDateStart.TimeOfDay >= new TimeSpan(0, h, 30, 0) && h == 23)))
                            {
                                // Counts the extra rows the item covers. Example: 09:00–10:30 is
                                // 90 minutes, and 90/30 - 1 = 2, so rows i+1 and i+2 are marked
                                // and the cell gets rowspan 3. Marking stops at row 47. maxRowSpan
                                // keeps the value from the last item placed in this cell.
                                int rowSpan = (int)(EventStopHalfHour(de.EventDateStop) - EventStartHalfHour(de.EventDateStart)).TotalMinutes / 30 - 1;
                                if (rowSpan > 0)
                                {
                                    maxRowSpan = rowSpan;
                                    for (int j = 1; j <= rowSpan && j + i < 48; j++)
                                    {
                                        span[i + j, colIdx] = true;
                                    }
                                }

                                sb2.AppendFormat("{0}", de.CreateLink(norm[colIdx] ? "" : "Alt", false));
                                norm[colIdx] = !norm[colIdx];
                            }
                        }
                        string classNameType = classN1[hf];
                        if (sb2.Length == 0)
                            sb2.Append("&nbsp;");
                        else
                            classNameType = classN2[hf];

                        // Cells under an earlier rowspan are skipped, but the spacer after them is
                        // still written. The last column gets spanMaxDay width and the others get
                        // spanMinDay.
                        if (!span[i, colIdx])
                        {
                            string rowSpanStr = "";
                            if (maxRowSpan > 0)
                                rowSpanStr = " rowspan=\"" + (maxRowSpan + 1).ToString() + "\" ";
                            if (!object.ReferenceEquals(al, cols[cols.Count - 1]))
                            {
                                string sb2Output = sb2.ToString();
                                sb.AppendFormat("<td class=\"{3} HourlyRowSpan{4}\" {2} width=\"{1}%\">{0}</td>", sb2Output, spanMinDay, rowSpanStr, classNameType, maxRowSpan + 1);
                            }
                            else
                            {
                                string sb2Output = sb2.ToString();
                                sb.AppendFormat("<td class=\"{3} HourlyRowSpan{4}\" {2} width=\"{1}%\">{0}</td>", sb2Output, spanMaxDay, rowSpanStr, classNameType, maxRowSpan + 1);
                            }
                        }
                        sb.AppendFormat("<td class=\"{0}\" width=\"1%\">&nbsp;</td>", classN1[hf]);
                    }
                    sb.Append("</tr>");
                }
                sb.Append("</table>");
                dayLiteral.Text = sb.ToString();
            }
        }

        /// <summary>
        /// One repeater row per selected date, holding the weekday, a link to that day's single-day
        /// view and its events shown with times. Days without events get a non-breaking space.
        /// </summary>
        private void BindMultiDays()
        {
            DataTable dtEvent = new DataTable();
            dtEvent.Columns.Add("internalDate", typeof(DateTime));
            dtEvent.Columns.Add("dayOfWeek");
            dtEvent.Columns.Add("day");
            dtEvent.Columns.Add("events");
            // The repeater binds through the table's DefaultView, so this sort orders the rows by
            // date whatever the selection order.
            dtEvent.DefaultView.Sort = "internalDate";
            foreach (Telerik.WebControls.RadDate selDate in Calendar2.SelectedDates)
            {
                DateTime date = selDate.Date;
                DataRow dtEvent_Row = dtEvent.NewRow();
                dtEvent_Row["internalDate"] = date;
                dtEvent_Row["dayOfWeek"] = date.Date.ToString("dddd", CultureInfo.CurrentCulture);
                dtEvent_Row["day"] = string.Format("<a href=\"{0}\">", "frmOverview.aspx?dt=" + date.Date.ToString("d", CultureInfo.InvariantCulture) + SharingQS) + date.ToString("MMM d", CultureInfo.CurrentCulture) + "</a>";

                DayEvent[] des = GetDailyEvents(date);
                if (des.Length > 0)
                {
                    StringBuilder sb = new StringBuilder();
                    string altClassN = "Alt";
                    foreach (DayEvent de in des)
                    {
                        sb.Append(de.CreateLink(altClassN, true));
                        if (string.IsNullOrEmpty(altClassN))
                            altClassN = "Alt";
                        else
                            altClassN = string.Empty;
                    }
                    dtEvent_Row["events"] = sb.ToString();
                }
                else
                    dtEvent_Row["events"] = "&nbsp;";

                dtEvent.Rows.Add(dtEvent_Row);
            }
            multiDaysRepeater.DataSource = dtEvent;
            multiDaysRepeater.DataBind();
        }

        /// <summary>
        /// Exactly one date is selected.
        /// </summary>
        private bool IsDaySelected()
        {
            return Calendar2.SelectedDates.Count == 1;
        }

        /// <summary>
        /// Seven dates whose first entry is a Sunday and whose seventh is the Saturday six days
        /// later. It reads collection order, so the dates must have been added in ascending order.
        /// </summary>
        private bool IsWeekSelected()
        {
            if (Calendar2.SelectedDates.Count == 7)
            {
                DateTime date = Calendar2.SelectedDates[0].Date;
                if (date.DayOfWeek == DayOfWeek.Sunday)
                {
                    date = Calendar2.SelectedDates[6].Date;
                    if (date.DayOfWeek == DayOfWeek.Saturday)
                    {
                        if (Calendar2.SelectedDates[6].Date == Calendar2.SelectedDates[0].Date.AddDays(6))
                            return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// True for an empty selection, or when all dates fall in one month and every day of that
        /// month is present. Months are compared as month - 1 + year * 12, e.g. March 2024 is 2 +
        /// 24288 = 24290, which /12 and %12 + 1 turn back into 2024 and 3. Duplicate dates do no
        /// harm because days are only flagged.
        /// </summary>
        private bool IsMonthSelected()
        {
            if (Calendar2.SelectedDates.Count == 0) return true;
            bool[] d = new bool[31];
            int monthNumber = 0;
            foreach (Telerik.WebControls.RadDate selDate in Calendar2.SelectedDates)
            {
                DateTime singleDay = selDate.Date;
                if (monthNumber == 0)
                    monthNumber = singleDay.Month - 1 + singleDay.Year * 12;
                else if ((monthNumber) != singleDay.Month - 1 + singleDay.Year * 12)
                {
                    return false;
                }
                d[singleDay.Day - 1] = true;
            }
            for (int i = 0; i < DateTime.DaysInMonth(monthNumber / 12, monthNumber % 12 + 1); i++)
            {
                if (!d[i])
                    return false;
            }
            return true;
        }

        private void SetupOutlookButton()
        {
            string name = "calendar";
            string sharePath = CalendarName;
            string resourceOwner = Request.QueryString["user"];

            ShareConnectorData scd = HelperClasses.Sharing.WebHelper.Current.GetUsersShareConnector(Global.CurrentUser, SharingItem.Calendar, "Calendar_" + sharePath);
            if (scd == null && HelperClasses.Sharing.WebHelper.Current.IsSharedResource)
            {
                OutlookButton.Visible = false;
                return;
            }
            string resourceFriendlyName = (resourceOwner == null || resourceOwner == "") ? GlobalString("@MyCalendar") : (scd == null) ? "" : scd.FriendlyName;

            OutlookButton.ClientSideScriptOnClick = string.Format("javascript: OpenPopup('{0}','{1}','{2}','{3}')", EvbeDex.Common.TextHelper.EscapeString(name), EvbeDex.Common.TextHelper.EscapeString(sharePath), EvbeDex.Common.TextHelper.EscapeString(resourceOwner), EvbeDex.Common.TextHelper.EscapeString(resourceFriendlyName));
        }

        /// <summary>
        /// Steps back from MainCalendar's focused date, which UpdateVisibleCalendars set from the
        /// selection: a month (all its days selected, focus on the 15th), a day, or seven days.
        /// Each branch then re-renders through Calendar2_SelectionChanged. A selection that matches
        /// none of the three tests is left unchanged.
        /// </summary>
        private void PreviousImageButton_Click(object sender, EventArgs e)
        {
            if (IsMonthSelected())
            {
                DateTime current = MainCalendar.FocusedDate.AddMonths(-1);
                Calendar2.SelectedDates.Clear();
                for (int i = 1; i <= DateTime.DaysInMonth(current.Year, current.Month); i++)
                {
                    Calendar2.SelectedDates.Add(new Telerik.WebControls.RadDate(new DateTime(current.Year, current.Month, i)));
                }
                Calendar2.FocusedDate = new DateTime(current.Year, current.Month, 15);
                Calendar2_SelectionChanged(null, null);
            }
            else if (IsDaySelected())
            {
                DateTime current = MainCalendar.FocusedDate.AddDays(-1);
                Calendar2.SelectedDates.Clear();
                Calendar2.SelectedDates.Add(new Telerik.WebControls.RadDate(current));
                Calendar2.FocusedDate = current;
                Calendar2_SelectionChanged(null, null);
            }
            else if (IsWeekSelected())
            {
                DateTime current = MainCalendar.FocusedDate.AddDays(-7);
                Calendar2.SelectedDates.Clear();
                for (int i = 0; i < 7; i++)
                {
                    Calendar2.SelectedDates.Add(new Telerik.WebControls.RadDate(current.AddDays(i)));
                }
                Calendar2.FocusedDate = current;
                Calendar2_SelectionChanged(null, null);
            }
        }

        /// <summary>
        /// Forward counterpart of PreviousImageButton_Click. Only selections that pass the month,
        /// day or week test move.
        /// </summary>
        private void NextImageButton_Click(object sender, EventArgs e)
        {
            if (IsMonthSelected())
            {
                DateTime current = MainCalendar.FocusedDate.AddMonths(1);
                Calendar2.SelectedDates.Clear();
                for (int i = 1; i <= DateTime.DaysInMonth(current.Year, current.Month); i++)
                {
                    Calendar2.SelectedDates.Add(new Telerik.WebControls.RadDate(new DateTime(current.Year, current.Month, i)));
                }
                Calendar2.FocusedDate = new DateTime(current.Year, current.Month, 15);
                Calendar2_SelectionChanged(null, null);
            }
            else if (IsDaySelected())
            {
                DateTime current = MainCalendar.FocusedDate.AddDays(1);
                Calendar2.SelectedDates.Clear();
                Calendar2.SelectedDates.Add(new Telerik.WebControls.RadDate(current));
                Calendar2.FocusedDate = current;
                Calendar2_SelectionChanged(null, null);
            }
            else if (IsWeekSelected())
            {
                DateTime current = MainCalendar.FocusedDate.AddDays(1);
                Calendar2.SelectedDates.Clear();
                for (int i = 0; i < 7; i++)
                {
                    Calendar2.SelectedDates.Add(new Telerik.WebControls.RadDate(current.AddDays(6 + i)));
                }
                Calendar2.FocusedDate = current;
                Calendar2_SelectionChanged(null, null);
            }
        }

        /// <summary>
        /// Writes each day cell as a div whose class shows whether the day has events (the Bold
        /// variants), lies outside the focused month (Disabled), is today or is selected.
        /// Outside-month takes precedence over today, and today over selected. Every cell calls
        /// GetDailyEvents, so the first cell rendered triggers PreloadDates.
        /// </summary>
        public void RightCalendar2_DayRender(object sender, Telerik.WebControls.Base.Calendar.Events.DayRenderEventArgs e)
        {
            int focusedMonth = RightCalendar2.FocusedDate.Month;
            StringBuilder sb = new StringBuilder();
            DayEvent[] des = GetDailyEvents(e.Day.Date);
            if (des.Length > 0)
            {
                string classN = "CalDayBold";
                if (e.Day.Date.Month != focusedMonth)
                    classN = "CalDayBoldDisabled";
                else if (e.Day.Date == UsersNow.Date)
                    if (e.Day.IsSelected)
                        classN = "CalDayTodayHover";
                    else
                        classN = "CalDayToday";
                else if (e.Day.IsSelected)
                    classN = "CalDayBoldHover";
                sb.AppendFormat("<div class=\"{0}\">", classN);
                sb.Append(e.Day.Date.Day);
                sb.AppendFormat("</div>");
            }
            else
            {
                string classN = "CalDay";
                if (e.Day.Date.Month != focusedMonth)
                    classN = "CalDayDisabled";
                else if (e.Day.Date == UsersNow.Date)
                    classN = "CalDayToday";
                else if (e.Day.IsSelected)
                    classN = "CalDayHover";
                sb.AppendFormat("<div class=\"{0}\">", classN);
                sb.Append(e.Day.Date.Day);
                sb.AppendFormat("</div>");
            }
            e.Cell.Text = sb.ToString();
        }
        /// <summary>
        /// Fills a day cell with a link to that day's view plus all its event links, without times.
        /// The first cell rendered in the request and every 1st of a month also show the month
        /// name, e.g. "March 1". Cell class "a" marks days in the focused month and "n" all others.
        /// </summary>
        protected void MainCalendar_DayRender(object sender, Telerik.WebControls.Base.Calendar.Events.DayRenderEventArgs e)
        {
            StringBuilder sb = new StringBuilder();
            DayEvent[] des = GetDailyEvents(e.Day.Date);
            string classN = "CalMainDay";
            if (e.Day.Date == UsersNow.Date)
                classN = "CalMainDayToday";

            if (e.Day.Date.Month == MainCalendar.FocusedDate.Month)
            {
                e.Cell.CssClass = "a";
            }
            else
            {
                e.Cell.CssClass = "n";
            }

            if (!firstDayRendered || e.Day.Date.Day == 1)
            {
                firstDayRendered = true;
                sb.AppendFormat("<div class=\"{4}\"><a href=\"frmOverview.aspx?dt={2}{3}\">{1:MMMM} {0}</a></div>", e.Day.Date.Day, e.Day.Date, e.Day.Date.ToString("d", CultureInfo.InvariantCulture), SharingQS, classN);
            }
            else
                sb.AppendFormat("<div class=\"{3}\"><a href=\"frmOverview.aspx?dt={1}{2}\">{0}</a></div>", e.Day.Date.Day, e.Day.Date.ToString("d", CultureInfo.InvariantCulture), SharingQS, classN);

            if (des.Length > 0)
            {
                string altClassN = "Alt";
                foreach (DayEvent de in des)
                {
                    sb.Append(de.CreateLink(altClassN, false));
                    if (string.IsNullOrEmpty(altClassN))
                        altClassN = "Alt";
                    else
                        altClassN = "";
                }
            }
            e.Cell.Text = sb.ToString();
        }
        /// <summary>
        /// Same rules as RightCalendar2_DayRender, measured against Calendar2's focused month.
        /// </summary>
        public void Calendar2_DayRender(object sender, Telerik.WebControls.Base.Calendar.Events.DayRenderEventArgs e)
        {
            int focusedMonth = Calendar2.FocusedDate.Month;
            StringBuilder sb = new StringBuilder();
            DayEvent[] des = GetDailyEvents(e.Day.Date);
            if (des.Length > 0)
            {
                string classN = "CalDayBold";
                if (e.Day.Date.Month != focusedMonth)
                    classN = "CalDayBoldDisabled";
                else if (e.Day.Date == UsersNow.Date)
                    if (e.Day.IsSelected)
                        classN = "CalDayTodayHover";
                    else
                        classN = "CalDayToday";
                else if (e.Day.IsSelected)
                    classN = "CalDayBoldHover";
                sb.AppendFormat("<div class=\"{0}\">", classN);
                sb.Append(e.Day.Date.Day);
                sb.AppendFormat("</div>");
            }
            else
            {
                string classN = "CalDay";
                if (e.Day.Date.Month != focusedMonth)
                    classN = "CalDayDisabled";
                else if (e.Day.Date == UsersNow.Date)
                    classN = "CalDayToday";
                else if (e.Day.IsSelected)
                    classN = "CalDayHover";
                sb.AppendFormat("<div class=\"{0}\">", classN);
                sb.Append(e.Day.Date.Day);
                sb.AppendFormat("</div>");
            }
            e.Cell.Text = sb.ToString();
        }

        /// <summary>
        /// Keeps RightCalendar2 on the 15th of the month after Calendar2 when Calendar2's view
        /// changes.
        /// </summary>
        protected void Calendar2_DefaultViewChanged(object sender, Telerik.WebControls.Base.Calendar.Events.DefaultViewChangedEventArgs e)
        {
            RightCalendar2.FocusedDate = Calendar2.FocusedDate.AddMonths(1);
            RightCalendar2.FocusedDate = new DateTime(RightCalendar2.FocusedDate.Year, RightCalendar2.FocusedDate.Month, 15);
        }

        /// <summary>
        /// "&amp;friendlyName=" fragment, HTML-encoded and then URL-encoded, or empty when the
        /// value is absent. Only the add-event link uses it.
        /// </summary>
        public string AppendFriendlyName
        {
            get
            {
                string FriendlyName = Request.QueryString["friendlyName"];
                if (FriendlyName != null)
                    return "&friendlyName=" + EncodeQueryValue(System.Web.HttpUtility.HtmlEncode(FriendlyName));
                else
                    return ("");
            }
        }

        /// <summary>
        /// Selection-change handler. The previous and next buttons also call it directly with null
        /// arguments.
        /// </summary>
        protected void Calendar2_SelectionChanged(object sender, Telerik.WebControls.Base.Calendar.Events.SelectedDatesEventArgs e)
        {
            UpdateVisibleCalendars();
            SetCells();
        }

        #region Viewing area methods
        /// <summary>
        /// Start of the last displayed span, kept in the session so a visit without range keys
        /// reopens it. Returns today when unset. UpdateVisibleCalendars writes it.
        /// </summary>
        private DateTime LastViewingAreaStart
        {
            set
            {
                Session["LastCalendarViewingAreaStart"] = value;
            }
            get
            {
                if (Session["LastCalendarViewingAreaStart"] == null)
                    return UsersNow;
                return (DateTime)Session["LastCalendarViewingAreaStart"];
            }
        }

        /// <summary>
        /// Inclusive end of that span, under its own session key. Returns today when unset.
        /// </summary>
        private DateTime LastViewingAreaEnd
        {
            set
            {
                Session["LastViewingAreaEnd"] = value;
            }
            get
            {
                if (Session["LastViewingAreaEnd"] == null)
                    return UsersNow;
                return (DateTime)Session["LastViewingAreaEnd"];
            }
        }
        #endregion

        /// <summary>
        /// Receives the HTML table built by BindDay.
        /// </summary>
        protected System.Web.UI.WebControls.Literal dayLiteral;

        protected bool CellsSet = false;

        /// <summary>
        /// Set by the first MainCalendar day cell rendered in this request, so only that cell and
        /// each month's 1st get a month label.
        /// </summary>
        private bool firstDayRendered = false;
        /// <summary>
        /// Per-request flag recording that PreloadDates has run.
        /// </summary>
        private bool preloaded = false;
    }
}
