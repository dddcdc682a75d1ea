using System;
using System.Data;
using System.Web;
using System.Web.Security;
using System.Web.SessionState;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Globalization;
using Telerik.WebControls;
using EvbeDex.Web;
using EvbeDex.Web.Controls;
using EvbeDex.HyperControls;
using QualeLio.HelperClasses;
using QualeLio.HelperClasses.Sharing;
using EvbeDex.ZallaLio.Remoting.Sharing;
using EvbeDex.Standards.Calendaring;

namespace QualeLio.Main
{
	/// <summary>
	/// Summary description for Tasks.
	/// </summary>
	public class frmTasks : HelperClasses.CustomPage
	{
		protected ButtonBarIcon NewTaskImageButton;
		protected ButtonBarEditIcon EditIcon;
		protected ButtonBarDeleteIcon DeleteIcon;
		protected ButtonBarIcon btnShowHideSearchBar;
		protected Literal ShareLiteral;
		protected GlobalizedLabel lblSearch;
		protected TextBox txtSearchString;
		protected DropDownList ddStatus;
		protected DropDownList lstCategories;
		protected ButtonBarIcon btnGo;
		protected ButtonBarIcon btnClear;
		protected HyperContextMenu HyperContextMenu1;
		protected UpdatePanel UP1;
		protected HyperGrid HyperGrid1;
		protected UpdatePanel UpdatePanel2;
		protected HyperPager HyperPager1;
		protected UpdatePanel UpdatePanel3;
		protected Label CounterLabel;

		#region Page_Load Code

        /// <summary>
        /// Wires the load, search, clear and sort handlers before base.OnInit, so they are attached
        /// before the page's Load and postback events fire.
        /// </summary>
        protected override void OnInit(EventArgs e)
        {
            this.Load += new EventHandler(this.Page_Load);
            btnGo.Click += new EventHandler(btnGo_Click);
            btnClear.Click += new EventHandler(btnClear_Click);
            HyperGrid1.SortChanged += new HyperGrid.SortChangedEventHandler(HyperGrid1_SortChanged);

            base.OnInit(e);
        }

        private void HyperGrid1_SortChanged(object sender, HyperGrid.SortChangedEventArgs args)
        {
            // Stores the new sort in Session, so it survives later requests, before rebuilding the
            // grid with it.
            SortString = args.SortString;
            Populate();
        }

		private bool ToDoMatchesCategory(Todo todo, string selectedCategory)
		{
			string[] aryVCategories;
			
			try
			{
				aryVCategories = todo.Categories.Split(',');
				foreach (string VCategory in aryVCategories)
				{
					if (selectedCategory == VCategory.Trim().ToLowerInvariant())
						return true;					
				}			
				return false;
			}
			catch
			{
				// Not sure what's in here.  Just return the view.
			}
			
			return true;
		}

		private void Populate() 
		{
            int maxRecords = HelperClasses.Paging.Constants.User_MaxItemsOnPage;
       
            ShowGridFooter = true;
            HyperGrid1.Columns.Clear();

            String popup = "";
            // When the user's settings ask for tasks in a popup, edit links carry inpopup=true and
            // the edit icon's navigate target changes.
            if (UserCache.GetUsersMailSettings(Global.CurrentUser, Global.CurrentUser.EmailAddress).popupTasks == true)
            {
                popup = "inpopup=true&";
                this.EditIcon.NavigateTarget = "doubleclick";
            }
            HyperGrid1.SortString = this.SortString;
            HyperGrid1.SortDownImg = this.SkinImages + "Misc/down.gif";
            HyperGrid1.SortUpImg = this.SkinImages + "Misc/up.gif";

            HGUrlColumn subjectCol = new HGUrlColumn("id", WebPath.VirtualAppPath + WebHelper.Current.AddSharingQuery("Main/frmTask.aspx?" + popup + "edit={0}" + AppendFriendlyName.Replace("?", "&") + AppendedQS));
            HyperGrid1.Columns.Add(subjectCol);
            HyperGrid1.DoubleClickUrlColumn = subjectCol;
            HyperGrid1.Columns.Add(new HGCheckBoxColumn("id"));
            HyperGrid1.AddColumn(new HGDataColumn("subject", this.GlobalString("@Subject"))).EnableSorting("subject", "subject desc");
            HyperGrid1.AddColumn(new HGDataColumn("status", this.GlobalString("@Status"))).EnableSorting("status", "status desc");
            HyperGrid1.AddColumn(new HGDataColumn("datestring", this.PageString("Date"))).EnableSorting("date", "date desc", "date desc");
            HyperGrid1.AddColumn(new HGDataColumn("percent", this.GlobalString("@PerComplete"))).EnableSorting("percentnum", "percentnum desc");
            HyperGrid1.AddColumn(new HGDataColumn("priority", this.GlobalString("@Priority"))).EnableSorting("priority", "priority desc", "priority desc");
            HyperGrid1.DeleteKeyCallback = DeleteIcon.GetJavascriptCommand();
            HyperPager1.HyperGridControl = HyperGrid1.ClientID;
            HyperPager1.CurrentPageIndex = this.SavedPageNum;
            HyperGrid1.DoubleClickCallback = "DoubleClick";

            // Fetches the task list of WebHelper.Current.ResourceOwnerUsername, so for a shared
            // resource these are the owner's tasks.
            EvbeDex.ZallaLio.Remoting.TaskData Tasks = RemoteWrapper.GetTasks(Global.CurrentUser, Global.CurrentUser.domain,
                WebHelper.Current.ResourceOwnerUsername, "");

			DataTable dt = newTable();

            int upcomingEventsRange = UserCache.GetUsersMailSettings(Global.CurrentUser, Global.CurrentUser.EmailAddress).upcomingEventsDuration;
            // A setting of zero or less for the upcoming window falls back to three days.
            if (upcomingEventsRange <= 0) upcomingEventsRange = 3; // default
            
            string toDoSearchPh = SearchString.ToLowerInvariant().Trim();
			string toDoCategory = SearchCat.ToLowerInvariant().Trim();
            // A category value of a single space marks the "no category" choice that
            // FillCategoriesListBox offers.
            bool toDoSearchNoSearchCategories = (SearchCat == " ");
            DateTime currentLocalTime = UserInformation.GetUsersLocalTime();
			

			for (int i = 0; i < Tasks.Events.Count; i++)
			{
				EvbeDex.ZallaLio.Remoting.TaskEventData taskEvent = (EvbeDex.ZallaLio.Remoting.TaskEventData)Tasks.Events[i];
				VCalendar v = VCalendar.Parse(taskEvent.Data);
				Todo todo = v.TodoList[0];

				if (todo != null)
				{
                    if (!toDoSearchNoSearchCategories || String.IsNullOrEmpty(todo.Categories))
                    {
                        // Category matching is skipped for "no category" and when no category is
                        // selected (empty string).
                        if (toDoSearchNoSearchCategories || toDoCategory.Length <= 0 || ToDoMatchesCategory(todo, toDoCategory))
                        {
                            if (toDoSearchPh.Length <= 0 || todo.Summary.ToLowerInvariant().Contains(toDoSearchPh))
                            {
                                if (SearchType != "Completed" || todo.PercentComplete == 100 || todo.Status == EventStatus.Completed)
                                {
                                    if (SearchType != "Incomplete" || (todo.PercentComplete != 100 && todo.Status != EventStatus.Completed))
                                    {
                                        if (SearchType != "Upcoming" || (todo.Due.Date <= currentLocalTime.AddDays(upcomingEventsRange) && todo.Due.Date >= currentLocalTime))
                                        {
                                            DataRow dr = dt.NewRow();
                                            // The summary is HTML-encoded before it goes into the
                                            // row, so it is stored as text rather than markup.
                                            dr["subject"] = HttpUtility.HtmlEncode(todo.Summary);
                                            // The stored date is the due time shifted by the
                                            // user's time zone bias for that date. The sortable
                                            // "date" column keeps the DateTime, and "datestring"
                                            // holds the display text.
                                            dr["date"] = v.Adjust(todo.Due, UserInformation.GetUserTimeZoneBias(todo.Due.Date));
                                            // A due date of DateTime.MinValue counts as no due
                                            // date and shows blank.
                                            if (todo.Due.Date == DateTime.MinValue) dr["datestring"] = "";
                                            else dr["datestring"] = String.Format("{0:MM/dd/yyyy} {0:t}", dr["date"]);
                                            dr["status"] = PageString(todo.Status.ToString());
                                            // The percentage is padded to three digits, so 45
                                            // becomes "045" and is used as the width "045%" of the
                                            // filled cell in the partial bar.
                                            String sprcComplete = String.Format("{0:d3}", todo.PercentComplete);
                                            String topRow = "<img class=\"TaskProgressBar\" src=\"" + WebPath.VirtualAppPath + "s.gif\" width=\"1\" height=\"1\">";
                                            // percentnum keeps the raw integer so the Percent
                                            // column sorts numerically, since "percent" holds HTML
                                            // markup.
                                            dr["percentnum"] = todo.PercentComplete;
                                            if (todo.PercentComplete == 0)
                                            {
                                                String tableSetup = String.Format("<table class=\"TaskProgressBar\"><tr><td>{2}</td></tr></table>", sprcComplete, topRow, topRow);
                                                dr["percent"] = tableSetup;
                                            }
                                            else if (todo.PercentComplete == 100)
                                            {
                                                String tableSetup = String.Format("<table class=\"TaskProgressBar\"><tr><td class=\"TaskProgressBar\">{1}</td></tr></table>", sprcComplete, topRow, topRow);
                                                dr["percent"] = tableSetup;
                                            }
                                            else
                                            {
                                                String tableSetup = String.Format("<table class=\"TaskProgressBar\"><tr><td class=\"TaskProgressBar\" width=\"{0}%\">{1}</td><td>{2}</td></tr></table>", sprcComplete, topRow, topRow);
                                                dr["percent"] = tableSetup;
                                            }
                                            dr["priority"] = todo.Priority;
                                            dr["id"] = todo.UID;
                                            dt.Rows.Add(dr);
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
			}
		
            // The pager and the counter label get the total number of matching rows before any
            // page filter is applied.
            HyperPager1.SetupPageLimits(maxRecords, dt.Rows.Count);
            CounterLabel.Text = String.Format(PageString("TaskCount"), dt.Rows.Count);

			// Sorting through DefaultView and copying with ToTable gives a table physically in
			// sort order, so the rowNum values assigned next follow the sort.
			dt.DefaultView.Sort = this.SortString; 
			dt = (DataTable)dt.DefaultView.ToTable("newTable");   
			for (int i = 0; i < dt.Rows.Count; i++)     
			{         
				dt.Rows[i]["rowNum"] = i;     
			} 
			// Shows one page of rows. With 20 items per page and SavedPageNum 2, the filter keeps
			// rowNum 40 to 59.
			dt.DefaultView.RowFilter = "rowNum >= " + (this.SavedPageNum * maxRecords) + " AND rowNum < " + ((this.SavedPageNum + 1) * maxRecords);         
			
			this.HyperGrid1.DataSource = dt;
			this.HyperGrid1.DataBind();
		}


		/// <summary>
		/// Builds the empty row schema. date, percentnum, priority and rowNum are typed so that
		/// sorting and the rowNum range filter compare numbers and dates rather than strings.
		/// </summary>
		private DataTable newTable()
		{
			DataTable dt = new DataTable("Tasks");
			dt.Columns.Add("subject");
			dt.Columns.Add("date", System.Type.GetType("System.DateTime"));
			dt.Columns.Add("datestring");
			dt.Columns.Add("id");
			dt.Columns.Add("percent");
			dt.Columns.Add("percentnum", System.Type.GetType("System.Int32"));
			dt.Columns.Add("status");
			dt.Columns.Add("priority", System.Type.GetType("System.Int32"));
			dt.Columns.Add("url");
			dt.Columns.Add("deleteLink"); 
            dt.Columns.Add("rowNum", System.Type.GetType("System.Int32"));			
			return dt;
		}

		/// <summary>
		/// Fills the status dropdown and selects the stored SearchType. The date values worked out
		/// at the top do not reach any later step.
		/// </summary>
		private void SetPageItems()
		{
			// Set up the date bias
			if (Request.QueryString["dt"] != null && Request.QueryString["dt"] != "")
			{
				try
				{
					DateTime nowUTCEndDate = DateTime.Parse(Request.QueryString["dt"], CultureInfo.InvariantCulture);
					DateTime today = DateTime.Now;
                    nowUTCEndDate = nowUTCEndDate.Add(today.TimeOfDay);
					nowUTCEndDate = nowUTCEndDate.ToUniversalTime();
					nowUTCEndDate = nowUTCEndDate.Add(UserInformation.GetUserTimeZoneBias(nowUTCEndDate));
				}
				catch
				{
				}
			}
			else
			{
				DateTime currentTime = DateTime.UtcNow;
				currentTime = currentTime.Add(UserInformation.GetUserTimeZoneBias(currentTime));
			}

			// Status Dropdown
			ddStatus.Items.Add(new ListItem(this.GlobalString("@AllStatuses"), ""));
			ddStatus.Items.Add(new ListItem(PageString("Upcoming"), "Upcoming"));
			ddStatus.Items.Add(new ListItem(PageString("Completed"), "Completed"));
			ddStatus.Items.Add(new ListItem(PageString("Incomplete"), "Incomplete"));
			try
			{
                if (this.SearchType.Length > 0)
                {
                    // Setting SelectedValue to a value missing from the list throws, and the catch
                    // then falls back to all statuses.
                    ddStatus.SelectedValue = this.SearchType;
                    if (Request.QueryString["statusType"] != null)
                    {
                        // When the status came from the query string, the current status index is
                        // recorded in ClearSearchType and ClearSearchCat is reset to 0.
                        ClearSearchCat = 0;
                        ClearSearchType = ddStatus.SelectedIndex;
                    }
                }
                else
                {
                    ddStatus.SelectedValue = "";
                }
			}
			catch
			{
				ddStatus.SelectedValue = "";
			}
		}

		#endregion

		#region Sharing Code

        private ShareAccess m_access;
        private bool m_shared;

        /// <summary>
        /// Asks WebHelper whether the current user may see the tasks being viewed, and sets
        /// m_shared and m_access. If that check throws, the message goes to ResultFailure and false
        /// makes Page_Load stop before any grid is built.
        /// </summary>
        private bool CheckSharing()
        {
            try
            {
                
                WebHelper.Current.VerifyAccess(EvbeDex.ZallaLio.Remoting.Sharing.SharingItem.Tasks, string.Empty, out m_shared, out m_access);
            }
            catch (Exception ex)
            {
                ResultFailure = ex.Message;
                return false;
            }

            // This part of the code needs to distinctly deal with whether the user has deleted
            // access or not.  This affects how the tasks are displayed.

            if (m_access == EvbeDex.ZallaLio.Remoting.Sharing.ShareAccess.Full)
            {
                // At Full access the delete icon is hidden and the edit icon takes the
                // "ButtonBar_View" resource text.
                this.DeleteIcon.Visible = false;
                this.EditIcon.ResourceIDGlobal = "ButtonBar_View";
            }

            if (m_shared)
            {
                // Shared views hide the category filter and show who owns the resource and what
                // access was granted. Own tasks fill the category list only on first load, since
                // postbacks keep its items.
                lstCategories.Visible = false;
                ShowShareInfo = true;
                ShareLiteral.Text = String.Format(GlobalString("@SharedResource"), WebHelper.Current.ResourceOwnerUsername, GlobalString("@Sharing" + m_access.ToString()));
            }
            else
            {
                ShowShareInfo = false;
                if (!this.IsPostBack)
                    this.FillCategoriesListBox();
            }

            // This relies on ShareAccess ordering, where every level below Full hides the new task
            // button for shared resources.
            if (m_shared && m_access < EvbeDex.ZallaLio.Remoting.Sharing.ShareAccess.Full)
            {
                NewTaskImageButton.Visible = false;
            }

            return true;
        }

		#endregion

		#region Page Events

		
		/// <summary>
		/// The order matters here. LoadSearch must set SearchCat before CheckSharing calls
		/// FillCategoriesListBox, which selects it, and the dropdowns must be set before Populate
		/// reads the filters.
		/// </summary>
		private void Page_Load(object sender, System.EventArgs e)
		{
            if (Request.QueryString["friendlyName"] != null)
            {
                // The value is decoded before encoding, so a name that arrives already encoded is
                // not encoded twice in the title.
                this.Title = HttpUtility.HtmlEncode(HttpUtility.HtmlDecode(Request.QueryString["friendlyName"]));
            }
            else
            {
                this.Title = GlobalString("@MyTasks");
            }

			// Pressing Enter in any of the three search inputs posts back as though btnGo were
			// clicked.
			txtSearchString.Attributes.Add("OnKeyPress", "return EnterHandler(event, function(){" + this.ClientScript.GetPostBackEventReference(this.btnGo, "") + "});");
            lstCategories.Attributes.Add("OnKeyPress", "return EnterHandler(event, function(){" + this.ClientScript.GetPostBackEventReference(this.btnGo, "") + "});");
            ddStatus.Attributes.Add("OnKeyPress", "return EnterHandler(event, function(){" + this.ClientScript.GetPostBackEventReference(this.btnGo, "") + "});");

            if (!Page.IsPostBack)
            {
                LoadSearch();
            }

            if (!CheckSharing())
                return;

            HyperContextMenu1.CreateMenu(HyperGrid1, null, this.EditIcon, this.DeleteIcon);
			EvbeDex.ZallaLio.Remoting.DomainSettingsData DomainSettings = RemoteWrapper.GetDomainSettings(Global.CurrentUser, Global.CurrentUser.domain);

            if (!Page.IsPostBack)
            {
                txtSearchString.Text = SearchString;
                SetPageItems();
                Populate();
            }

            // The new task link follows the same popup setting as the edit links.
            string strFriendlyName = WebHelper.Current.AddSharingQuery("frmTask.aspx" + this.AppendFriendlyName);
			if (UserCache.GetUsersMailSettings(Global.CurrentUser, Global.CurrentUser.EmailAddress).popupTasks == true)
			{
				string script = "OpenNewMessage('" + strFriendlyName + "&inpopup=true', 600, 500);";
				NewTaskImageButton.ClientSideScriptOnClick = script;
			}
			else
			{					
				NewTaskImageButton.NavigateURL = strFriendlyName;
			}

            // A postback whose form event target is that control ID also runs the search handler
            // directly.
            if (Request.Form["__EVENTTARGET"] == "ctl00_SPH_btnGo")
            {
                btnGo_Click(null, null);
            }
		}

		/// <summary>
		/// Exposes the user's popup setting as the lowercase text "true" or "false" rather than a
		/// bool.
		/// </summary>
		public String PopupInNewWindow
		{
			get
			{
				if (UserCache.GetUsersMailSettings(Global.CurrentUser, Global.CurrentUser.EmailAddress).popupTasks == true)
				{
					return "true";
				}
				else
				{
					return "false";
				}
			}
		}

		#endregion

		#region Searching

        /// <summary>
        /// Clearing empties the three filters and then lets LoadSearch apply the query string
        /// again, so a page opened with ?category=Work still filters on Work after Clear.
        /// </summary>
        private void LoadSearch(bool clearAll)
        {
            if (clearAll)
            {
                this.SearchString = "";
                this.SearchCat = "";
                this.SearchType = "";
            }
            LoadSearch();
        }

        /// <summary>
        /// Reads the statusType, category and nocategory parameters, checked in that order. The
        /// first one that differs from its stored filter replaces all the filters and returns. A
        /// parameter that matches while other filters are active only shows the search row. With no
        /// parameters, the first visit clears every filter and sets IsAllSearch, and later visits
        /// keep and show any stored filters.
        /// </summary>
        private void LoadSearch()
		{
            // We check for category here so we can keep state even when they ave gone to another area in the webmail and then come back to it.
            if (Request.QueryString["statusType"] != null && Request.QueryString["statusType"].ToLowerInvariant() != SearchType.ToLowerInvariant())
			{
                SearchString = "";
                SearchCat = "";
                IsAllSearch = false;
                SearchType = Request.QueryString["statusType"].ToString();
				return;
			}
            else if ((Request.QueryString["statusType"] != null && SearchString.Length > 0) || (Request.QueryString["statusType"] != null && SearchCat.Length > 0))
			{
                ShowSearchRow = true;
			}

            if (Request.QueryString["category"] != null && Request.QueryString["category"].ToLowerInvariant() != SearchCat.ToLowerInvariant())
			{
                SearchString = "";
                SearchType = "";
                IsAllSearch = false;
                SearchCat = Request.QueryString["category"].ToString();
				return;
			}
            else if ((Request.QueryString["category"] != null && SearchString.Length > 0) || (Request.QueryString["category"] != null && SearchType.Length > 0))
			{
                ShowSearchRow = true;
            }

            // nocategory is stored as a SearchCat of a single space, the same value that the "no
            // category" list item carries.
            if (Request.QueryString["nocategory"] != null && this.SearchCat != " ")
			{
                SearchString = "";
                SearchType = "";
                IsAllSearch = false;
                SearchCat = " ";
				return;
			}
            else if ((Request.QueryString["nocategory"] != null && SearchString.Length > 0) || (Request.QueryString["nocategory"] != null && SearchType.Length > 0))
			{
                ShowSearchRow = true;
			}

            if (Request.QueryString["statusType"] == null && Request.QueryString["category"] == null && Request.QueryString["nocategory"] == null)
            {
                if (!IsAllSearch)
                {
                    SearchString = "";
                    SearchType = "";
                    SearchCat = "";
                    IsAllSearch = true;
                    ClearSearchCat = 0;
                    ClearSearchType = 0;
                }
                else
                {
                    if (this.SearchString != "" || this.SearchType != "" || this.SearchCat != "")
                        ShowSearchRow = true;

                    ClearSearchCat = 0;
                    ClearSearchType = 0;
                }
            }
		}

		#endregion

		#region Modifying Tasks

        private void FillCategoriesListBox()
		{
            string[] Categories = RemoteWrapper.GetUsersCategories(Global.CurrentUser, Global.CurrentUser.EmailAddress); 
			lstCategories.Items.Clear();
			lstCategories.Items.Add(new ListItem(GlobalString("@AllCategories"), ""));
            lstCategories.Items.Add(new ListItem(GlobalString("@NoCategory"), " "));
			Array.Sort(Categories);
			for (int i = 0; i < Categories.Length; i++)
			{
				string lowerCaseCat = Categories[i].Trim().ToLowerInvariant();
				lstCategories.Items.Add(new ListItem(Categories[i], lowerCaseCat));
			}

            string selectedCategory = this.SearchCat; 
            if (selectedCategory != null && selectedCategory != string.Empty)
            {
                try
                {
                    // A stored category missing from the list makes SelectedValue throw, and the
                    // catch leaves the default selection.
                    lstCategories.SelectedValue = (selectedCategory == " " ) ? " " : selectedCategory.Trim().ToLowerInvariant();
                    ClearSearchCat = lstCategories.SelectedIndex;
                    ClearSearchType = 0;
                }
                catch
                {
                    // Category doesn't exist
                }
            }

        }

        private void DeleteTask(string UID)
        {
            VCalendar v = null;
            Todo todo = null;
            EvbeDex.ZallaLio.Remoting.TaskData Tasks = RemoteWrapper.GetTasks(Global.CurrentUser, Global.CurrentUser.domain, WebHelper.Current.ResourceOwnerUsername, "");
            foreach (EvbeDex.ZallaLio.Remoting.TaskEventData taskEvent in Tasks.Events)
            {
                if (taskEvent.UID == UID)
                {
                    v = VCalendar.Parse(taskEvent.Data);
                    todo = v.TodoList[0];
                    if (todo == null)
                        break;
                    // Breaking right after Remove ends the enumeration, so the loop does not go on
                    // over the changed collection.
                    Tasks.Events.Remove(taskEvent);
                    RemoteWrapper.UpdateTasks(Global.CurrentUser, Global.CurrentUser.domain, WebHelper.Current.ResourceOwnerUsername, "", Tasks);
                    break;
                }
            }
        }


        #region Web Controls Modifying

        /// <summary>
        /// Deletes every checked row by its UID. Each delete fetches and saves the full list once,
        /// and the grid is rebuilt once at the end.
        /// </summary>
        protected void DeleteIcon_Click(object sender, System.EventArgs e)
        {
            foreach (String s in HyperGrid1.CheckedRows)
            {
                this.DeleteTask(s);
            }
            this.Populate();
        }

        #endregion


		#endregion

		#region Javascript Requested Callbacks

        protected void HyperGrid1_RegenerateGrid(object sender, System.EventArgs args)
        {
            // Keeps the pager's page in Session, because Populate pages by SavedPageNum.
            this.SavedPageNum = HyperPager1.CurrentPageIndex;
            Populate();
        }

		#endregion

        #region Search
        private void btnGo_Click(object sender, System.EventArgs e)
        {
            // Copies the search inputs into Session and goes back to page 0, because an old page
            // number past the new result count would make the row filter show nothing.
            SearchString = txtSearchString.Text.Trim();
            SearchType = ddStatus.SelectedValue;
            SearchCat = lstCategories.SelectedValue;
            SavedPageNum = 0;
            HyperPager1.CurrentPageIndex = 0;
            Populate();
        }

        private void btnClear_Click(object sender, System.EventArgs e)
        {   
            LoadSearch(true);
            this.SavedPageNum = 0;
            HyperPager1.CurrentPageIndex = 0;
            this.Populate();
        }

        #endregion


		#region Properties

        protected bool EditMode
        {
            get 
            { 
                // Values absent from ViewState read as false.
                object mode = this.ViewState["__EditMode"];
                return (mode != null && (bool)mode); 
            }
            set { this.ViewState["__EditMode"] = value; }
        }

        protected bool InviteAttendees
        {
            get 
            { 
                object mode = this.ViewState["__InviteAttendees"];
                return (mode != null && (bool)mode); 
            }
            set { this.ViewState["__InviteAttendees"] = value; }
        }

        protected bool RecurrenceRule
        {
            get 
            { 
                object mode = this.ViewState["__Recurrence"];
                return (mode != null && (bool)mode); 
            }
            set { this.ViewState["__Recurrence"] = value; }
        }

        /// <summary>
        /// Carries the incoming filter parameters, URL-encoded, onto the edit links, so opening a
        /// task keeps the list's query string.
        /// </summary>
        private String AppendedQS
        {
            get
            {
                string category = Request.QueryString["category"] == null ? "" : "&category=" + HttpUtility.UrlEncode(Request.QueryString["category"]);
                string nocategory = Request.QueryString["nocategory"] == null ? "" : "&nocategory=" + HttpUtility.UrlEncode(Request.QueryString["nocategory"]);
                string status = Request.QueryString["statusType"] == null ? "" : "&statusType=" + HttpUtility.UrlEncode(Request.QueryString["statusType"]);
                return category + nocategory + status ;
            }
        }

        public String AppendFriendlyName
        {
            get
            {
                String name = Request.QueryString["friendlyName"];
                if (name != null)
                    return "?friendlyName=" + HttpUtility.UrlEncode(HttpUtility.HtmlEncode(name));
                return "";
            }
        }

        /// <summary>
        /// Session values are shared by every request in the same session, so these filters and the
        /// page number carry over when the user leaves and returns.
        /// </summary>
        private bool IsAllSearch
        {
            get
            {
                if (Session["LastTaskAllSearch"] == null)
                    return false;
                return (bool)Session["LastTaskAllSearch"];
            }
            set
            {
                Session["LastTaskAllSearch"] = value;
            }
        }

        private string SortString
        {
            get
            {
                // With no stored sort, tasks come newest due date first.
                if (Session["LastTaskSortString"] == null)
                    return "date desc";
                return (string)Session["LastTaskSortString"];
            }
            set
            {
                Session["LastTaskSortString"] = value;
            }
        }

        private string SearchString
        {
            get
            {
                if (Session["LastTaskSearchString"] == null)
                    return string.Empty;
                return (string)Session["LastTaskSearchString"];
            }
            set
            {
                Session["LastTaskSearchString"] = value;
            }
        }

        private string SearchCat
        {
            get
            {
                if (Session["LastTaskCatType"] == null)
                    return string.Empty;
                return (string)Session["LastTaskCatType"];
            }
            set
            {
                Session["LastTaskCatType"] = value;
            }
        }

        /// <summary>
        /// Holds a list index, not a value: the category index chosen by FillCategoriesListBox, or
        /// 0.
        /// </summary>
        public int ClearSearchCat
        {
            get
            {
                if (Session["LastClearTaskCat"] == null)
                    return 0;
                return (int)Session["LastClearTaskCat"];
            }
            set
            {
                Session["LastClearTaskCat"] = value;
            }
        }

        private string SearchType
        {
            get
            {
                if (Session["LastTaskSearchType"] == null)
                    return string.Empty;
                return (string)Session["LastTaskSearchType"];
            }
            set
            {
                Session["LastTaskSearchType"] = value;
            }
        }

        /// <summary>
        /// Holds the index of the status dropdown selection recorded by SetPageItems, or 0.
        /// </summary>
        public int ClearSearchType
        {
            get
            {
                if (Session["LastClearTaskType"] == null)
                    return 0;
                return (int)Session["LastClearTaskType"];
            }
            set
            {
                Session["LastClearTaskType"] = value;
            }
        }

        private int SavedPageNum
        {
            get
            {
                if (Session["LastTaskSavedPageNum"] == null)
                    return 0;
                return (int)Session["LastTaskSavedPageNum"];
            }
            set
            {
                Session["LastTaskSavedPageNum"] = value;
            }
        }
        #endregion

        #region Constants

        /// <summary>
        /// A fixed list of ten spans, from zero through 15 and 30 minutes and one to six hours up
        /// to twelve hours.
        /// </summary>
        private TimeSpan[] ReminderTSList = new TimeSpan[10] { new TimeSpan(0), new TimeSpan(0, 15, 0), new TimeSpan(0, 30, 0), new TimeSpan(1, 0, 0), new TimeSpan(2, 0, 0), new TimeSpan(3, 0, 0), new TimeSpan(4, 0, 0), new TimeSpan(5, 0, 0), new TimeSpan(6, 0, 0), new TimeSpan(12, 0, 0) };

        #endregion
	}
}
