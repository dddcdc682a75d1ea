/*
 * Shows the user's calendar events in a sortable, paged grid that can be filtered by category and
 * by a text search on the subject, start date or end date. Events are fetched once per request
 * through the lazy calData property, then GenerateGrid filters them with SearchEvents, sorts them,
 * cuts out the current page and turns that page into a DataTable for HyperGrid1. The search text,
 * search type, category, sort order and page number are kept in session properties, so they
 * survive postbacks and later visits. LoadSearch decides from the query string whether to keep or
 * reset that saved state. The button handlers update the state and then rebuild the grid.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.Web;
using System.Web.UI;
using EvbeDex.Web;
using EvbeDex.Web.Controls;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using QualeLio;
using EvbeDex.ZallaLio.Remoting;
using EvbeDex.HyperControls;
using EvbeDex.ZallaLio;
using EvbeDex.ZallaLio.Remoting;
using EvbeDex.Standards.Calendaring;
using QualeLio.HelperClasses;
using QualeLio.HelperClasses.Paging;
using QualeLio.HelperClasses.Sharing;

namespace QualeLio.Main.Calendar
{
    public class frmEvents : CustomPage
    {
        protected ButtonBarIcon btnAddEvent;
        protected ButtonBarEditIcon btnEdit;
        protected ButtonBarDeleteIcon btnDelete;
        protected ButtonBarIcon btnShowHideSearchBar;
        protected Literal ShareLiteral;
        protected GlobalizedLabel lblSearch;
        protected TextBox txtSearchString;
        protected DropDownList ddSearchType;
        protected DropDownList lstCategories;
        protected ButtonBarIcon btnGo;
        protected ButtonBarIcon btnClear;
        protected HyperContextMenu HyperContextMenu1;
        protected UpdatePanel UpdatePanel1;
        protected HyperGrid HyperGrid1;
        protected UpdatePanel UpdatePanel2;
        protected HyperPager HyperPager1;
        protected UpdatePanel UpdatePanel3;
        protected Label CounterLabel;

        /// <summary>
        /// Caches the events fetched by calData for the rest of the request.
        /// </summary>
        private CalendarData _calData;

        /// <summary>
        /// Hooks the handlers before base.OnInit so they are in place before Load and the postback
        /// events run.
        /// </summary>
        protected override void OnInit(EventArgs e)
        {
            this.Load += Page_Load;
            btnGo.Click += btnGo_Click;
            btnClear.Click += btnClear_Click;
            btnDelete.Click += btnDelete_Click;
            HyperGrid1.SortChanged += HyperGrid1_SortChanged;
            base.OnInit(e);
        }

        /// <summary>
        /// Stores the new sort order in session before rebuilding, because GenerateGrid reads
        /// SortString and not the event arguments.
        /// </summary>
        private void HyperGrid1_SortChanged(object sender, HyperGrid.SortChangedEventArgs args)
        {
            SortString = args.SortString;
            GenerateGrid();
        }
        /// <summary>
        /// Fetches the calendar only on first access and reuses it after that. A non-empty "user"
        /// query value replaces the current user's name as the calendar owner.
        /// </summary>
        private CalendarData calData
        {
            get
            {
                if (_calData == null)
                {
                    string usernameOverride = Request.QueryString["user"];
                    if (usernameOverride != null && usernameOverride.Length > 0)
                        _calData = RemoteWrapper.GetCalendarEvents(Global.CurrentUser, Global.CurrentUser.domain, usernameOverride, "");
                    else
                        _calData = RemoteWrapper.GetCalendarEvents(Global.CurrentUser, Global.CurrentUser.domain, Global.CurrentUser.userName, "");
                }
                return _calData;
            }
        }

        /// <summary>
        /// Returns the popup setting as the text "true" or "false" rather than a bool.
        /// </summary>
        public string PopupInNewWindow
        {
            get
            {
                if (!UserCache.GetUsersMailSettings(Global.CurrentUser, Global.CurrentUser.EmailAddress).popupCalendars)
                    return "false";

                return "true";
            }
        }

        private void Page_Load(object sender, EventArgs e)
        {
            // Pressing Enter in any of the three search inputs posts back as if btnGo had been
            // clicked.
            txtSearchString.Attributes.Add("OnKeyPress", "return EnterHandler(event, function(){" + ClientScript.GetPostBackEventReference(btnGo, "") + "});");
            ddSearchType.Attributes.Add("OnKeyPress", "return EnterHandler(event, function(){" + ClientScript.GetPostBackEventReference(btnGo, "") + "});");
            lstCategories.Attributes.Add("OnKeyPress", "return EnterHandler(event, function(){" + ClientScript.GetPostBackEventReference(btnGo, "") + "});");

            Title = GlobalString("@MyCalendar");
            ShowGridFooter = true;

            if (SearchString.Length > 0)
                ShowSearchRow = true;

            HyperContextMenu1.CreateMenu(HyperGrid1, null, new object[] {btnEdit, btnDelete});

            // On the first request the order matters. LoadSearch can reset the session search
            // values, so it runs before the dropdown and text box are filled from them. The
            // categories list must be filled before GenerateGrid, which reads its selection.
            if (!IsPostBack)
            {
                LoadSearch();
                PopulateSearchTypeDropdown();
                FillCategoriesListBox();

                txtSearchString.Text = SearchString;

                GenerateGrid();
            }

            btnAddEvent.NavigateURL = WebPath.VirtualAppPath + "Main/Calendar/frmEvent.aspx?nc=true&returnTo=frmEvents" + AppendFriendlyName;

            // With popups turned on, the add URL is moved into a client script and NavigateURL is
            // cleared, so the button opens a window instead of navigating.
            if (UserCache.GetUsersMailSettings(Global.CurrentUser, Global.CurrentUser.EmailAddress).popupCalendars)
            {  
                string clientSideScript = "OpenNewMessage('" + HttpUtility.JavaScriptStringEncode(btnAddEvent.NavigateURL + "&inpopup=true") + "', 600, 500);";
                btnAddEvent.ClientSideScriptOnClick = clientSideScript;
                btnAddEvent.NavigateURL = string.Empty;
            }

            if (Request.Form["__EVENTTARGET"] == "ctl00_MPH_UpdatePanel1") //rebind when sorting a column
                GenerateGrid();
            if (Request.Form["__EVENTTARGET"] == "ctl00_SPH_btnGo") //Re-hook the event because sometimes it doesn't fire
                btnGo_Click(null, null);
        }
        /// <summary>
        /// With clearAll set, the saved search is emptied first and the query-string rules are then
        /// applied again to the empty state.
        /// </summary>
        private void LoadSearch(bool clearAll)
        {
            if (clearAll)
            {
                SearchString = "";
                SearchCat = "";
                SearchType = 0;
            }
            LoadSearch();
        }

        /// <summary>
        /// Compares the query string with the category saved in session. A category that differs
        /// from the saved one resets the search and returns. The value " " marks "no category". If
        /// neither key is present, the saved search is reset once, and only when the previous visit
        /// was not already an all-categories search.
        /// </summary>
        private void LoadSearch()
        {
            if (Request.QueryString["category"] != null) //a right click menu category?
            {
                if (Request.QueryString["category"].ToLowerInvariant() != SearchCat.ToLowerInvariant())
                {
                    //we have a different category then last time
                    SearchString = "";
                    SearchType = 0;
                    IsAllSearch = false;
                    SearchCat = Request.QueryString["category"].ToString();
                    return;
                }
                else
                {
                    if (SearchString.Length > 0 || SearchType > 0)
                        ShowSearchRow = true;
                }
            }
            // A matching category with no nocategory key skips this block and also the one below,
            // which needs both keys to be absent.
            if (Request.QueryString["nocategory"] != null) //no category requested?
            {
                if (SearchCat != " ")
                {
                    //we have a different category then last time
                    SearchString = "";
                    SearchType = 0;
                    IsAllSearch = false;
                    SearchCat = " ";
                    return;
                }
                else
                {
                    if (SearchString.Length > 0 || SearchType > 0)
                        ShowSearchRow = true;
                    return;
                }
            }

            //if we were searching before, but now don't have our category showing
            if (Request.QueryString["category"] == null && Request.QueryString["nocategory"] == null)
            {
                if (!IsAllSearch)
                {
                    SearchString = "";
                    SearchType = 0;
                    SearchCat = "";
                    IsAllSearch = true;
                }
                else
                {
                    if (SearchString != "" || SearchType != 0 || SearchCat != "")
                        ShowSearchRow = true;
                }
                ClearSearchCat = 0;
                ClearSearchType = 0;
            }
        }

        /// <summary>
        /// Saves the pager's index before rebuilding, because GenerateGrid sets CurrentPageIndex
        /// from SavedPageNum.
        /// </summary>
        protected void HyperGrid1_RegenerateGrid(object sender, EventArgs args)
        {
            SavedPageNum = HyperPager1.CurrentPageIndex;
            GenerateGrid();
        }

        /// <summary>
        /// Flattens the events of every parsed calendar into one list. Returns an empty list when
        /// no calendar data was fetched.
        /// </summary>
        private List<Event> GetAllEvents()
        {
            List<Event> allEvents = new List<Event>();
            if (calData != null)
            {
                var parsedEvents = calData.ParsedEvents;
                foreach (VCalendar vCal in parsedEvents)
                {
                    foreach (Event evt in vCal.EventList)
                    {
                        allEvents.Add(evt);
                    }
                }
            }
            return allEvents;
        }

		/// <summary>
		/// Rebuilds the columns, the sort comparer and the bound data from the session state on
		/// every call. Clearing the columns first keeps repeated calls from adding duplicate
		/// columns.
		/// </summary>
		public void GenerateGrid()
		{
			string popupParam = "";
			if (UserCache.GetUsersMailSettings(Global.CurrentUser, Global.CurrentUser.EmailAddress).popupCalendars)
			{
				popupParam = "inpopup=true&";
				btnEdit.NavigateTarget = "doubleclick";
			}
			string doubleClickAppointmentUrl = WebPath.VirtualAppPath + "Main/Calendar/frmEvent.aspx?" + popupParam + "edit={0}&returnTo=frmEvents" + AppendFriendlyName;

			#region Setup the Grid
			/*    Setup the grid to display things   */
			HyperGrid1.SortString = SortString;
			HyperGrid1.Columns.Clear();
			HyperGrid1.SortDownImg = SkinImages + "Misc/down.gif";
			HyperGrid1.SortUpImg = SkinImages + "Misc/up.gif";
			HyperGrid1.AddColumn(new HGCheckBoxColumn("GUID"));
			HyperGrid1.AddColumn(new HGImageColumn("TypeIcon", SkinPath + "Images/16x16/{0}")).CssClass = "SmallImage";
			HyperGrid1.AddColumn(new HGImageColumn("RecIcon", SkinPath + "Images/16x16/{0}")).CssClass = "SmallImage";
			HyperGrid1.AddColumn(new HGDataColumn("Subject", GlobalString("@Subject"))).EnableSorting("subject", "subject desc", "subject");
			HyperGrid1.AddColumn(new HGDataColumn("DateStart", GlobalString("@StartDate"))).EnableSorting("starttime", "starttime desc", "starttime");
			HyperGrid1.AddColumn(new HGDataColumn("DateEnd", GlobalString("@EndTime"))).EnableSorting("endtime", "endtime desc", "endtime");
			// The URL column fills {0} with the event's GUID, so a double-click opens that event
			// for editing.
			HyperGrid1.DoubleClickUrlColumn = (HGUrlColumn)HyperGrid1.AddColumn(new HGUrlColumn("GUID", doubleClickAppointmentUrl));
			HyperGrid1.DoubleClickCallback = "DoubleClick";

            HyperPager1.HyperGridControl = HyperGrid1.ClientID;
			HyperPager1.CurrentPageIndex = SavedPageNum;
			string category;
			GetCategorySettings(out category);
			IComparer<Event> comparer = null;
			// A sort string not in this list falls back to subject ascending. With nothing saved,
			// SortString yields "starttime desc".
			switch (SortString)
			{
				case "subject desc" :
					comparer = new Event.EventDataSubjectComparer(false);
					break;
				case "subject" :
					comparer = new Event.EventDataSubjectComparer(true);
					break;
				case "starttime desc" :
					comparer = new Event.EventDataStartTimeComparer(false);
					break;
				case "starttime" :
					comparer = new Event.EventDataStartTimeComparer(true);
					break;
				case "endtime desc":
					comparer = new Event.EventDataEndTimeComparer(false);
					break;
				case "endtime":
					comparer = new Event.EventDataEndTimeComparer(true);
					break;
				default:
					comparer = new Event.EventDataSubjectComparer(true);
					break;
			}

			#endregion

			/*    Get information        */
			List<Event> allEvents = GetAllEvents();
			// The order is filter, then sort, then count, then page. The counter therefore shows
			// the total number of matches, not the number of rows on the current page.
			// SetupPageLimits has to run before GetPageInList takes the slice.
			int numItemsOnPages = Constants.User_MaxItemsOnPage;

			//filter the events first
			allEvents = SearchEvents(allEvents, category);

			//Sort the events second
			allEvents.Sort(comparer);

			CounterLabel.Text = string.Format(PageString("AppointmentCount"), allEvents.Count);
			HyperPager1.SetupPageLimits(numItemsOnPages, allEvents.Count);
			allEvents = HyperPager1.GetPageInList(allEvents);
			DataTable records = ConvertListToDT(allEvents);

			/*   Set the Binding Source  */
			HyperGrid1.DataSource = records;
			HyperGrid1.DataBind();
		}

        /// <summary>
        /// Builds one string row per event. Column names must match those bound by GenerateGrid.
        /// RecIcon stays empty for events that do not repeat.
        /// </summary>
        private DataTable ConvertListToDT(List<Event> allEvents)
		{
            TimeSpan duration;

            DataTable newTable = new DataTable();
            newTable.Columns.Add("GUID", typeof(String));
            newTable.Columns.Add("RecIcon", typeof(String));
            newTable.Columns.Add("TypeIcon", typeof(String));
            newTable.Columns.Add("Subject", typeof(String));
            newTable.Columns.Add("DateStart", typeof(String));
            newTable.Columns.Add("DateEnd", typeof(String));
			
			foreach (Event evt in allEvents)
            {
                //Convert from list box datasource to DataRow Object
                DataRow row = newTable.NewRow();
                row["GUID"] = evt.UID;


                if(evt.RRule.Frequency != RecurringRule.FrequencyTypes.None)
                {
                    row["RecIcon"] = "Recurring.gif";
                }   

                // For single events the icon depends on the number of whole calendar days between
                // the start and end dates; the time of day is ignored. For example, Monday 23:00
                // to Tuesday 01:00 counts as 1 day and gets Upcoming.gif. The same day gives
                // Today.gif, 3 to 6 days gives CalendarWeek.gif, and 7 or more gives
                // CalendarMonth.gif. An end date before the start date gives a negative count,
                // which falls into Today.gif.
                switch(evt.RRule.Frequency) {

                  case EvbeDex.Standards.Calendaring.RecurringRule.FrequencyTypes.None:
                    duration = evt.DateEnd.Date - evt.DateStart.Date;

                    if(duration.TotalSeconds < (double)(24 * 60 * 60))
                        row["TypeIcon"] = "Today.gif";
                    else if(duration.TotalSeconds >=  (double)(24 * 60 * 60) && duration.TotalSeconds < (double)(3 * 24 * 60 * 60))
                        row["TypeIcon"] = "Upcoming.gif";
                    else if(duration.TotalSeconds >= (double)(3 * 24 * 60 * 60) && duration.TotalSeconds < (double)(7 * 24 * 60 * 60))
                        row["TypeIcon"] = "CalendarWeek.gif";
                    else if(duration.TotalSeconds >= (double)(7 * 24 * 60 * 60))
                        row["TypeIcon"] = "CalendarMonth.gif";

                    break;

                  case EvbeDex.Standards.Calendaring.RecurringRule.FrequencyTypes.Daily:
                    row["TypeIcon"] = "Today.gif";
                    break;

                  case EvbeDex.Standards.Calendaring.RecurringRule.FrequencyTypes.Hourly:
                    row["TypeIcon"] = "Today.gif";
                    break;

                  case EvbeDex.Standards.Calendaring.RecurringRule.FrequencyTypes.Minutely:
                    row["TypeIcon"] = "Today.gif";
                    break;

                  case EvbeDex.Standards.Calendaring.RecurringRule.FrequencyTypes.Monthly:
                    row["TypeIcon"] = "CalendarMonth.gif";
                    break;

                  case EvbeDex.Standards.Calendaring.RecurringRule.FrequencyTypes.Secondly:
                    row["TypeIcon"] = "Today.gif";
                    break;
                
                  case EvbeDex.Standards.Calendaring.RecurringRule.FrequencyTypes.Weekly:
                    row["TypeIcon"] = "CalendarWeek.gif";
                    break;

                  case EvbeDex.Standards.Calendaring.RecurringRule.FrequencyTypes.Yearly:
                    row["TypeIcon"] = "CalendarMonth.gif";
                    break;

                }  

				    row["Subject"] = evt.Summary;

                VCalendar calendar = new VCalendar();
                // Shifts each date by the user's time zone bias for that day, then formats it with
                // the default ToString.
                row["DateStart"] = calendar.Adjust(evt.DateStart, UserInformation.GetUserTimeZoneBias(evt.DateStart.Date)).ToString();
                row["DateEnd"] = calendar.Adjust(evt.DateEnd, UserInformation.GetUserTimeZoneBias(evt.DateEnd.Date)).ToString();


				newTable.Rows.Add(row);
			}

			return newTable;
		}

		/// <summary>
		/// Loads a fresh copy of the resource owner's calendar, removes every checked UID from it,
		/// and writes the whole set back before rebuilding the grid.
		/// </summary>
		private void btnDelete_Click(object sender, EventArgs e)
		{
			CalendarData newCalendarData = RemoteWrapper.GetCalendarEvents(Global.CurrentUser, Global.CurrentUser.domain, WebHelper.Current.ResourceOwnerUsername, "");
			foreach (string UID in HyperGrid1.CheckedRows)
			{
				foreach (CalendarEventData eventData in newCalendarData.Events)
				{
					if (eventData.UID == UID)
					{
						// Breaking straight after Remove is needed, because going on with the
						// foreach over a list that was just changed would throw.
						newCalendarData.Events.Remove(eventData);
						break;
					}
				}
			}

			RemoteWrapper.UpdateCalendarEvents(Global.CurrentUser, Global.CurrentUser.domain, WebHelper.Current.ResourceOwnerUsername, "", newCalendarData);
			GenerateGrid();
		}

		/// <summary>
		/// Filters in two stages: first by category, then by text. An empty search string matches
		/// every event, because Contains("") is true.
		/// </summary>
		private List<Event> SearchEvents(List<Event> events, string category)
		{
			String lowerSearchString = SearchString.ToLowerInvariant();

			List<Event> returnEvents = new List<Event>();
			
			foreach (Event evt in events)
			{
				// An empty category means all categories. " " means "no category": such a filter
				// only lets through events whose Categories is empty. For a named category, each
				// comma-separated part of Categories is compared with the selected value, ignoring
				// case.
				bool addItem = (category.Length == 0 || category == " ");
                if (category != " " || evt.Categories.Length <= 0)
                { 
				    foreach (string cat in evt.Categories.Split(','))
				    {
					    if (addItem || String.Compare(cat, category, true) == 0)
					    {
						    addItem = true;
						    break;
					    }
				    }
				    if (addItem)
				    {
                            //search matching subject
						    if ((SearchType == 1 || SearchType == 0) && evt.Summary.ToLowerInvariant().Contains(lowerSearchString) ||
                                //search matching start date
							    (SearchType == 2 || SearchType == 0) && evt.DateStart.Date.ToString().ToLowerInvariant().Contains(lowerSearchString) ||
                                //search matching end date
							    (SearchType == 3 || SearchType == 0) && evt.DateEnd.Date.ToString().ToLowerInvariant().Contains(lowerSearchString))
						    {
							    returnEvents.Add(evt);
						    }
				    }
                }
			}
			
			return returnEvents;
		}

		/// <summary>
		/// Leaves the category empty and returns false when the first entry ("All categories",
		/// index 0) is selected. Index 1 ("No category") returns " " and true.
		/// </summary>
		private bool GetCategorySettings(out string selectedCategory)
		{
			bool retVal = false;
			selectedCategory = "";
			if (lstCategories.SelectedIndex > 0)
			{
				retVal = true;
				selectedCategory = lstCategories.SelectedValue;
			}
			return retVal;

		}

		/// <summary>
		/// The first two entries are fixed, with values "" and " ". SearchEvents reads these as all
		/// categories and no category. The user's categories follow in sorted order, with trimmed
		/// lower-case values and the original display text.
		/// </summary>
		private void FillCategoriesListBox()
		{
			string[] categories = RemoteWrapper.GetUsersCategories(Global.CurrentUser, WebHelper.Current.GetResourceOwner().EmailAddress);
			lstCategories.Items.Clear();
			lstCategories.Items.Add(new ListItem(GlobalString("@AllCategories"), ""));
			lstCategories.Items.Add(new ListItem(GlobalString("@NoCategory"), " "));

			Array.Sort(categories);
			for (int i = 0; i < categories.Length; i++)
			{
				string value = categories[i].Trim().ToLowerInvariant();
				lstCategories.Items.Add(new ListItem(categories[i], value));
			}
			string newCategory = Request.QueryString["category"];
			string noCategory = Request.QueryString["nocategory"];
            // Setting SelectedValue to a value that is not in the list throws. The empty catch
            // then leaves the default selection, so an unknown category in the query string shows
            // all categories.
            try
            {
                if (newCategory != null)
                {
                    lstCategories.SelectedValue = (newCategory == " " ? " " : newCategory.Trim().ToLowerInvariant());
                    ClearSearchCat = lstCategories.SelectedIndex;
                    ClearSearchType = 0;
                }
                else if (noCategory != null)
                {
                    lstCategories.SelectedValue = " ";
                    ClearSearchCat = lstCategories.SelectedIndex;
                    ClearSearchType = 0;
                }
            }
            catch
            {
            }
		}

		/// <summary>
		/// The item order has to match the SearchType numbers set by btnGo_Click: 0 Any, 1 Subject,
		/// 2 Start date, 3 End date. A saved value outside that range falls back to the first item.
		/// </summary>
		private void PopulateSearchTypeDropdown()
        {
			ddSearchType.Items.Clear();
			ddSearchType.Items.Add(new ListItem(GlobalString("@AllFields"), "Any"));
            ddSearchType.Items.Add(new ListItem(GlobalString("@Subject"), "Subject"));
            ddSearchType.Items.Add(new ListItem(GlobalString("@StartDate"), "DateStart"));
            ddSearchType.Items.Add(new ListItem(GlobalString("@EndTime"), "DateEnd"));

			try
			{
				ddSearchType.SelectedIndex = SearchType;
			}
			catch
			{
				ddSearchType.SelectedIndex = 0;
			}
		}


		/// <summary>
		/// Adds the selected category to the current path when one is chosen, URL-encoded, so that
		/// going back restores the filter.
		/// </summary>
		private string GetReturnPathWithCategory()
		{
			string category = "";

			//Get the category
			bool catSpecified = GetCategorySettings(out category);

			//Get the return path
			string returnTo = this.PagePathAndQuery;

			//Add the category to it for backwards navigation
			if (catSpecified)
			{
				returnTo += "&category=" + HttpUtility.UrlEncode(category);
			}

			return returnTo;
		}

		/// <summary>
		/// Maps the dropdown value to the numeric SearchType that SearchEvents tests. The page is
		/// reset both in session and on the pager, because GenerateGrid restores the pager from
		/// SavedPageNum.
		/// </summary>
		private void btnGo_Click(object sender, EventArgs e)
		{
			SearchString = txtSearchString.Text.Trim();

            if (ddSearchType.SelectedValue == "Any")
                SearchType = 0;
            else if (ddSearchType.SelectedValue == "Subject")
				SearchType = 1;//subject
            else if(ddSearchType.SelectedValue =="DateStart")
                SearchType = 2;//start date
            else if (ddSearchType.SelectedValue == "DateEnd")
                SearchType = 3; //end date
			else
				SearchType = 0;

			SavedPageNum = 0;
			HyperPager1.CurrentPageIndex = 0;
			GenerateGrid();
		}

		/// <summary>
		/// Clears the saved search and goes back to the first page. The query-string category rules
		/// still apply after clearing.
		/// </summary>
		private void btnClear_Click(object sender, EventArgs e)
		{
			LoadSearch(true);
			SavedPageNum = 0;
			HyperPager1.CurrentPageIndex = 0;
			GenerateGrid();
		}

        /// <summary>
        /// Returns an empty string when there is no friendlyName in the query string. Otherwise the
        /// value is HTML-encoded and prefixed with "?friendlyName=".
        /// </summary>
        public string AppendFriendlyName
        {
            get
            {
                string friendlyName = Request.QueryString["friendlyName"];
                if (friendlyName != null)
                    return "?friendlyName=" + HttpUtility.HtmlEncode(friendlyName);
                return "";
            }
        }

		#region Session Variables
		/// <summary>
		/// Holds a value indicating whether or not this is an all search.
		/// </summary>
		private bool IsAllSearch
		{
			// Defaults to false when the session holds no value, so the first visit without a
			// category is treated as a change and resets the search.
			get
			{
				if (Session["LastEventAllSearch"] == null)
					return false;

				return (bool)Session["LastEventAllSearch"];
			}
			set { Session["LastEventAllSearch"] = value; }
		}
		/// <summary>
		/// Holds the last search string.
		/// </summary>
		private string SearchString
		{
			get
			{
				if (Session["LastEventSearchString"] == null)
					return string.Empty;

				return (String)Session["LastEventSearchString"];
			}
			set { Session["LastEventSearchString"] = value; }
		}
		/// <summary>
		/// Holds the last sort string.
		/// </summary>
		private string SortString
		{
			// Defaults to newest start time first when no sort has been chosen in this session.
			get
			{
				if (Session["LastEventSortString"] == null)
					return "starttime desc";

				return (String)Session["LastEventSortString"];
			}
			set { Session["LastEventSortString"] = value; }
		}

		/// <summary>
		/// Holds the last search type.
		/// </summary>
		private int SearchType
		{
			// Holds a value from 0 to 3, with the meanings set by btnGo_Click.
			get
			{
				if (Session["LastEventSearchType"] == null)
					return 0;

				return (int)Session["LastEventSearchType"];
			}
			set { Session["LastEventSearchType"] = value; }
		}

		/// <summary>
		/// Holds the search type to restore when clearing.
		/// </summary>
		public int ClearSearchType
		{
			get
			{
				if (Session["LastClearEventType"] == null)
					return 0;

				return (int)Session["LastClearEventType"];
			}
			set { Session["LastClearEventType"] = value; }
		}

		/// <summary>
		/// Holds the last search category.
		/// </summary>
		private string SearchCat
		{
			// Holds "" for all categories, " " for no category, or a category value taken from the
			// query string.
			get
			{
				if (Session["LastContactCatType"] == null)
					return string.Empty;

				return (String)Session["LastContactCatType"];
			}
			set { Session["LastContactCatType"] = value; }
		}

		/// <summary>
		/// Holds the category index to restore when clearing.
		/// </summary>
		public int ClearSearchCat
		{
			get
			{
				if (Session["LastClearContactCat"] == null)
					return 0;

				return (int)Session["LastClearContactCat"];
			}
			set { Session["LastClearContactCat"] = value; }
		}

        /// <summary>
        /// Gets or sets the number of the page that was last displayed.
        /// </summary>
        private int SavedPageNum
        {
            // Defaults to the first page. It is reset to 0 on every new search or clear.
            get
            {
                if (Session["LastEventSavedPageNum"] == null)
                    return 0;

                return (int)Session["LastEventSavedPageNum"];
            }
            set { Session["LastEventSavedPageNum"] = value; }
        }
		#endregion Session Variables
	}
}
