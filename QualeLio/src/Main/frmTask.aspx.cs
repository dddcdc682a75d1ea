using System;
using System.Collections;
using System.Text;
using EvbeDex.Common;
using EvbeDex.ZallaLio.Remoting;
using EvbeDex.Standards.Calendaring;
using EvbeDex.Web;
using EvbeDex.Web.Controls;
using QualeLio.HelperClasses;
using QualeLio.HelperClasses.Sharing;
using EvbeDex.ZallaLio.Remoting.Sharing;
using System.Web.UI;
using Telerik.WebControls;
using System.Web.UI.WebControls;

namespace QualeLio.Main
{
	public class frmTask : CustomPage
	{
		protected EvbeDex.Web.Controls.ButtonBarIcon SaveTextImageButton;
		protected EvbeDex.Web.Controls.ButtonBarIcon btnManageCategories;
		protected EvbeDex.Web.Controls.ButtonBarIcon DeleteImageButton;
		protected EvbeDex.Web.Controls.ButtonBarIcon CancelTextImageButton;
		protected Telerik.WebControls.RadTabStrip TabStrip;
		protected Telerik.WebControls.Tab Tab1;
		protected Telerik.WebControls.Tab Tab3;
		protected Telerik.WebControls.Tab Tab2;
		protected Telerik.WebControls.RadMultiPage MP1;
		protected Telerik.WebControls.PageView OptionsTab;
		protected EvbeDex.Web.Controls.GlobalizedLabel GLOBALIZEDLABEL2;
		protected System.Web.UI.WebControls.TextBox SubjectBox;
		protected System.Web.UI.UpdatePanel UP0;
		protected EvbeDex.Web.Controls.GlobalizedLabel Globalizedlabel6;
		protected Telerik.WebControls.RadDateTimePicker StartDatePicker;
		protected EvbeDex.Web.Controls.GlobalizedLabel Globalizedlabel8;
		protected Telerik.WebControls.RadDateTimePicker EndDatePicker;
		protected EvbeDex.Web.Controls.GlobalizedLabel Globalizedlabel11;
		protected System.Web.UI.WebControls.DropDownList ReminderDropDown;
		protected EvbeDex.Web.Controls.GlobalizedLabel Globalizedlabel4;
		protected System.Web.UI.WebControls.DropDownList ComboPriority;
		protected EvbeDex.Web.Controls.GlobalizedLabel Globalizedlabel3;
		protected System.Web.UI.WebControls.DropDownList ComboStatus;
		protected EvbeDex.Web.Controls.GlobalizedLabel Globalizedlabel5;
		protected System.Web.UI.WebControls.DropDownList ComboPercent;
		protected Telerik.WebControls.PageView DescriptionTab;
		protected EvbeDex.Web.Controls.GlobalizedLabel Globalizedlabel20;
		protected EvbeDex.Web.Controls.ValidatedTextBox DescriptionBox;
		protected Telerik.WebControls.PageView CategoriesTab;
		protected System.Web.UI.UpdatePanel UP1;
		protected System.Web.UI.WebControls.Table tblCategories;
		protected System.Web.UI.WebControls.TextBox txtCategoryCount;
		protected System.Web.UI.WebControls.TextBox txtCategories;
		protected System.Web.UI.WebControls.LinkButton lnkRefresh;
		protected Telerik.WebControls.RadWindowManager RadWindowManager1;
		protected Telerik.WebControls.RadWindow GenericWindow;

        /// <summary>
        /// Set by VerifyAccess in Page_Load and again in each click handler; they are plain fields,
        /// so they only hold values for the current request.
        /// </summary>
        private ShareAccess m_access;
        private bool m_shared;

		/// <summary>
		/// Event handlers are wired before base initialisation; the two date pickers are set up
		/// afterwards.
		/// </summary>
		protected override void OnInit(System.EventArgs e)
		{
			//
			// CODEGEN: This call is required by the ASP.NET Web Form Designer.
			//
			InitializeComponent();
			base.OnInit(e);

            RadHelperMail.Setup(StartDatePicker, this);
            RadHelperMail.Setup(EndDatePicker, this);
		}
		
		#region Web Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
            this.SaveTextImageButton.Click += new System.EventHandler(this.SaveTextImageButton_Click);
            this.Load += new System.EventHandler(this.Page_Load);
            this.StartDatePicker.SelectedDateChanged += new SelectedDateChangedEventHandler(this.StartDatePicker_SelectedDateChanged);
            this.EndDatePicker.SelectedDateChanged += new SelectedDateChangedEventHandler(this.EndDatePicker_SelectedDateChanged);
            this.DeleteImageButton.Click += new System.EventHandler(this.DeleteImageButton_Click);

		}
		#endregion

		/// <summary>
		/// Does nothing when the list is shared and access is below Full.
		/// </summary>
		private void DeleteImageButton_Click(object sender, System.EventArgs e)
		{
			string UID = Request.QueryString["edit"];

            WebHelper.Current.VerifyAccess(SharingItem.Tasks, string.Empty, out m_shared, out m_access);

            if ((m_shared) && (m_access != ShareAccess.Full))
                return;

			// Without an "edit" UID nothing is deleted, but the page still closes or navigates
			// away.
			if (UID.HasValue())
				DeleteTask( UID );

			// In a popup, the block refreshes the opener's grid when it exposes UpdateGrid, then
			// closes the window; otherwise the browser goes back to the list, keeping the sharing,
			// filter and friendly-name parameters.
			if (Request.QueryString["inpopup"].HasValue())
				ScriptManager.RegisterClientScriptBlock(Page, GetType(), "CloseWindow", "if (window.opener.UpdateGrid) window.opener.UpdateGrid(); window.close();", true);
			else
				Response.Redirect("frmTasks.aspx?deleted=true" + ShareUserQS + ReturnQS + AppendFriendlyName);
		}

		
		private void DeleteTask(string UID)
		{
			VCalendar v = null;
			Todo t = null;

			TaskData taskData = RemoteWrapper.GetTasks(Global.CurrentUser, Global.CurrentUser.domain, WebHelper.Current.ResourceOwnerUsername, string.Empty);

			foreach ( TaskEventData td in taskData.Events )
			{
				if (td.UID == UID)
				{
					v = VCalendar.Parse(td.Data);
					t = v.TodoList[0];
					if (t == null)
						break;

					taskData.Events.Remove(td); // delete the old event
					RemoteWrapper.UpdateTasks(Global.CurrentUser, Global.CurrentUser.domain, WebHelper.Current.ResourceOwnerUsername, string.Empty, taskData);
					break;
				}
			}
		}

        /// <summary>
        /// In popup mode, Cancel closes the window on the client and its navigation URL is cleared
        /// so it doesn't also redirect. The window manager is only set up in popup mode and is
        /// hidden otherwise.
        /// </summary>
        protected override void OnPreRender(EventArgs e)
        {
            if (!string.IsNullOrEmpty(Request.QueryString["inpopup"]))
            {
                CancelTextImageButton.ClientSideScriptOnClick = "window.close();";
                CancelTextImageButton.NavigateURL = string.Empty;
                RadHelper.Setup(RadWindowManager1, Page);
            }
            else
                RadWindowManager1.Visible = false;

            base.OnPreRender(e);
        }

        /// <summary>
        /// Only moves the start, and only when the end lands before it: start 10:00 and end changed
        /// to 09:00 gives start 08:00, one hour before the new end.
        /// </summary>
        private void EndDatePicker_SelectedDateChanged(object sender, SelectedDateChangedEventArgs e)
        {
            if (EndDatePicker.SelectedDate != null)
            {
                if (StartDatePicker.SelectedDate != null)
                {
                    if (EndDatePicker.SelectedDate.Value < StartDatePicker.SelectedDate.Value)
                    {
                        StartDatePicker.SelectedDate = EndDatePicker.SelectedDate.Value.AddMinutes(-60);
                    }
                }
            }
        }

        /// <summary>
        /// Always resets the end to one hour after the new start, even if the end was already
        /// later: start 14:30 gives end 15:30.
        /// </summary>
        private void StartDatePicker_SelectedDateChanged(object sender, SelectedDateChangedEventArgs e)
        {
            if (StartDatePicker.SelectedDate != null)
            {
                EndDatePicker.SelectedDate = StartDatePicker.SelectedDate.Value.AddMinutes(60);
            }
        }

        #region Properties
		/// <summary>
		/// Stored in ViewState and defaults to "date". The setter compares against the current
		/// value, so setting the same column twice toggles the order: "date" then "date" stores
		/// "date desc", and a third "date" stores "date" again.
		/// </summary>
		protected string SortType
		{
			get
			{
				object deltaView = ViewState["___Sort"];
				if (deltaView != null)
					return (string)deltaView;

				return "date";
			}
			set
			{  
				if (SortType.ToLowerInvariant() == value.ToLowerInvariant())
					ViewState["___Sort"] = value.ToLowerInvariant() + " desc";
				else
					ViewState["___Sort"] = value.ToLowerInvariant();
			}
		}

		/// <summary>
		/// ViewState-backed flag that stays false until set.
		/// </summary>
		protected bool EditMode
		{
			get
			{
				object deltaView = ViewState["__EditMode"];
				if (deltaView != null)
					return (bool) deltaView;

				return false;

			}
			set
			{
				ViewState["__EditMode"] = value;
			}
		}

		/// <summary>
		/// ViewState-backed flag that stays false until set.
		/// </summary>
		protected bool InviteAttendees
		{
			get
			{
				object deltaView = ViewState["__InviteAttendees"];
				if (deltaView != null)
					return (bool) deltaView;

				return false;
			}
			set
			{
				ViewState["__InviteAttendees"] = value;
			}
		}

		/// <summary>
		/// Boolean ViewState flag stored under "__Recurrence", false until set.
		/// </summary>
		protected bool RecurrenceRule
		{
			get
			{
				object deltaView = ViewState["__Recurrence"];
				if (deltaView != null)
					return (bool)deltaView;

				return false;
			}
			set
			{
				ViewState["__Recurrence"] = value;
			}
		}
        #endregion
        #region Methods
		private bool ToDoMatchesCategory(Todo todo, string selectedCategory)
		{
			try
			{
				string[] testData = todo.Categories.Split(',');
				foreach (string test in testData)
				{
					if (selectedCategory == test.Trim().ToLowerInvariant())
						return true;
				}

				return false;

			}
			catch{}

			return true;
		}

        private void SetTimes(DateTime start, DateTime end)
        {
            StartDatePicker.SelectedDate = start;
            EndDatePicker.SelectedDate = end;
        }

        /// <summary>
        /// Both outputs start as MinValue. If a picker has no date, reading Value throws and the
        /// failure message is set. A start read before an empty end keeps its value, while the end
        /// stays MinValue. SaveTextImageButton_Click treats MinValue as "no date".
        /// </summary>
        private void GetTimes(out DateTime start, out DateTime end)
        {
            start = DateTime.MinValue;
            end = DateTime.MinValue;
            try
            {
                start = StartDatePicker.SelectedDate.Value;
                end = EndDatePicker.SelectedDate.Value;
            }
            catch
            {
                ResultFailure = PageString("InvalidDateOrTime");
            }
        }

		private void SetPageItems()
		{
			// A "dt" date is parsed with the invariant culture and given the current time of day.
			// It is converted to UTC, then shifted by the user's time zone bias, and the end is
			// one hour later. A parse failure leaves both pickers unset.
			if (Request.QueryString["dt"] != null && Request.QueryString["dt"] != "")
			{
				try
				{
					DateTime dt = DateTime.Parse(Request.QueryString["dt"], System.Globalization.CultureInfo.InvariantCulture).Add(DateTime.Now.TimeOfDay);
					DateTime sqlTimeStart = dt.ToUniversalTime();
					sqlTimeStart = sqlTimeStart.Add(UserInformation.GetUserTimeZoneBias(sqlTimeStart));
                    SetTimes(sqlTimeStart, sqlTimeStart.AddMinutes(60));
				}
				catch{}
			}
			else
			{
				// New entries default to the next 15 minute boundary
				DateTime JSDayEvent = DateTime.UtcNow.Add(UserInformation.GetUserTimeZoneBias(DateTime.UtcNow));
				JSDayEvent = JSDayEvent.AddSeconds(-JSDayEvent.Second);
				// Rounds up to the next quarter hour: 10:07 gives 7/15 = 0, then (0+1)*15 - 7 = 8,
				// so 10:15. An exact boundary such as 10:15 moves on to 10:30.
				JSDayEvent = JSDayEvent.AddMinutes((JSDayEvent.Minute / 15 + 1) * 15 - JSDayEvent.Minute);
                SetTimes(JSDayEvent, JSDayEvent.AddHours(1));
			}

			string HourFormatString = GlobalString("@HourFormatString");
			string HoursFormatString = GlobalString("@HoursFormatString");
			string MinuteFormatString = GlobalString("@MinuteFormatString");
			string MinutesFormatString = GlobalString("@MinutesFormatString");
			string DaysFormatString = GlobalString("@DaysFormatString");

			// The order must match ReminderTSList entry for entry, because the selected index
			// picks the TimeSpan on save and is chosen from it on load.
			string[] strReminder = {	GlobalString("@None"), 
												string.Format(MinutesFormatString, 15), 
												string.Format(MinutesFormatString, 30),
												string.Format(HourFormatString, 1),
												string.Format(HoursFormatString, 2),
												string.Format(HoursFormatString, 3),
												string.Format(HoursFormatString, 4),
												string.Format(HoursFormatString, 5),
												string.Format(HoursFormatString, 6),
												string.Format(HoursFormatString, 12),
												string.Format(HoursFormatString, 24),
												string.Format(DaysFormatString, 2),
												string.Format(DaysFormatString, 3)
											};
			foreach (string s in strReminder)
				ReminderDropDown.Items.Add(s);
			// Defaults to the first entry, which adds no alarm on save.
			ReminderDropDown.SelectedIndex = 0;
		}

		private void SetLinks()
		{
			SetPageItems();

			// Eleven items, 0, 10, …, 100, so the selected index times 10 is the percentage.
			for (int j = 0; j < 101; j += 10)
				ComboPercent.Items.Add(j.ToString());

			// Items 0 to 10, so the selected index equals the priority value.
			for (int j = 0; j < 11; j += 1)
				ComboPriority.Items.Add(j.ToString());

			// This order, NeedsAction, InProcess, Completed, Canceled, is the index mapping used
			// by both the load switch and the save switch.
			ComboStatus.Items.Add(GlobalString("@NeedsAction"));
			ComboStatus.Items.Add(GlobalString("@InProcess"));
			ComboStatus.Items.Add(GlobalString("@Completed"));
			ComboStatus.Items.Add(GlobalString("@Canceled"));
		}

		private void SetupTabs()
		{
            RadHelper.Setup(TabStrip, MP1, this);
		}

		/// <summary>
		/// First requests populate the form; postbacks only rebuild the category checkboxes before
		/// the click handlers run.
		/// </summary>
		private void Page_Load(object sender, System.EventArgs e)
		{
			SubjectBox.Focus();

			// The friendly name is decoded and then encoded, so an already-encoded value isn't
			// encoded twice in the title.
			if (Request.QueryString["friendlyName"] != null)
				this.Title = System.Web.HttpUtility.HtmlEncode(System.Web.HttpUtility.HtmlDecode(Request.QueryString["friendlyName"]));
			else
				this.Title = GlobalString("@MyTasks");

			// Determine if we need to hide the Cancel button
			if (Request.QueryString["nc"] != null && Request.QueryString["inpopup"].IsNullOrEmpty())
				CancelTextImageButton.Visible = false;

            // When access can't be verified, the message is shown and the form is left
            // unpopulated.
            try
            {
                WebHelper.Current.VerifyAccess(SharingItem.Tasks, string.Empty, out m_shared, out m_access);
            }
            catch (Exception ex)
            {
                ResultFailure = ex.Message;
                return;
            }
            WebHelper.Current.GetResourceOwner();

            CancelTextImageButton.NavigateURL = "frmTasks.aspx?canceled=true" + ShareUserQS + ReturnQS + AppendFriendlyName;

            // On shared lists the category-management button and the third tab are hidden on first
            // load.
            if (!IsPostBack && m_shared)
            {
                btnManageCategories.Visible = false;
                TabStrip.Tabs[2].Visible = false;
            }

			if ( !IsPostBack )
			{
				DeleteImageButton.Visible = false;
			    SetupTabs();
				SetLinks();

                // Delete is shown only with Full access.
                if (Request.QueryString["edit"] != null && Request.QueryString["edit"] != "")
				{
                    if (m_access == ShareAccess.Full)
                        DeleteImageButton.Visible = true;

					string UID = Request.QueryString["edit"];

					VCalendar v = null;
					Todo t = null;

					TaskData taskData = RemoteWrapper.GetTasks(Global.CurrentUser, Global.CurrentUser.domain, WebHelper.Current.ResourceOwnerUsername, string.Empty);

					foreach ( TaskEventData td in taskData.Events )
					{
						if (td.UID == UID)
						{
							v = VCalendar.Parse(td.Data);
							t = v.TodoList[0];
							if (t == null)
							{
								Response.Redirect("frmTask.aspx?newtask=true");
								return;
							}
							break;
						}
					}

					if (t == null)
					{
						Response.Redirect("frmTask.aspx?newtask=true");
						return;
					}
			
					// Triggers are stored as negative offsets, so they are negated, and the first
					// preset at least that long is chosen. A 45-minute trigger selects 1 hour,
					// index 3. Longer than 3 days matches nothing and leaves the selection
					// unchanged. With several alarms the last one wins.
					foreach (Alarm a in t.AlarmList )
					{
						TimeSpan n = a.Trigger.Relative.Negate();
						for (int j = 0; j < ReminderTSList.Length; j++)
						{
							if (ReminderTSList[j] >= n)
							{
								ReminderDropDown.SelectedIndex = j;
								break;
							}
						}
					}
 			
					SubjectBox.Text = t.Summary;

					// The stored start and due are shifted into the user's time zone using the
					// bias for each date.
					DateTime DateStart = v.Adjust(t.DateStart, UserInformation.GetUserTimeZoneBias(t.DateStart.Date));
					DateTime DateEnd = v.Adjust(t.Due, UserInformation.GetUserTimeZoneBias(t.Due.Date));


                    SetTimes(DateStart, DateEnd);
					DescriptionBox.Text = t.Description;
					

					try
					{
						// 45% gives 45/10 = 4, the "40" item. The modulo keeps priority within the
						// 11 items. Any failure here is swallowed and leaves the defaults.
						ComboPercent.SelectedIndex = (int)(t.PercentComplete % 101) / 10;
						ComboPriority.SelectedIndex = (int)(t.Priority % 11);


						switch(t.Status)
						{
							case EventStatus.Canceled:
								ComboStatus.SelectedIndex = 3;
								break;
							case EventStatus.NeedsAction:
								ComboStatus.SelectedIndex = 0;
								break;
							case EventStatus.InProcess:
								ComboStatus.SelectedIndex = 1;
								break;
							case EventStatus.Completed:
								ComboStatus.SelectedIndex = 2;
								break;
						}

					}
					catch{}

                    if (!m_shared)
                    {
                        try
                        {
                            string[] currCategories = t.Categories.Split(',');
                            string[] userCategories = RemoteWrapper.GetUsersCategories(Global.CurrentUser, Global.CurrentUser.EmailAddress);

                            SetCategories(currCategories, userCategories);
                        }
                        catch
                        {
                        }
                    }
				}
				else
				{
                    // For a new task every user category is shown unchecked.
                    string[] userCategories = RemoteWrapper.GetUsersCategories(Global.CurrentUser, Global.CurrentUser.EmailAddress);

                    if (!m_shared)
                        SetCategories(new string[0], userCategories); 
				}
			}
			else
			{
				// edit / modification
				string UID = Request.QueryString["edit"];

				VCalendar v = null;
				Todo t = null;

				TaskData taskData = RemoteWrapper.GetTasks(Global.CurrentUser, Global.CurrentUser.domain, WebHelper.Current.ResourceOwnerUsername, string.Empty);

				foreach ( TaskEventData td in taskData.Events )
				{
					if (td.UID == UID)
					{
						v = VCalendar.Parse( td.Data );
						t = v.TodoList[0];
						break;
					}
				}

                string[] currCat = new string[0];

                if (t != null)
                    currCat = t.Categories.Split(',');

                string[] userCat = RemoteWrapper.GetUsersCategories(Global.CurrentUser, Global.CurrentUser.EmailAddress);

                SetCategories(currCat, userCat);
			}

			// Disable the right controls
            if (m_shared && m_access == ShareAccess.Read)
            {
                CancelTextImageButton.ResourceIDGlobal = "@back";
                CancelTextImageButton.ImageFile = "back.png";
                WebHelper.Current.SetReadOnly(this);
            }
		}

		/// <summary>
		/// Rebuilds each checkbox's posted form key by putting the checkbox ID in place of
		/// "txtCategoryCount" within the count box's UniqueID, so both must share a naming
		/// container. Unchecked boxes are not posted and are skipped. If the user's categories
		/// changed since rendering, the hash differs and nothing matches. Any exception returns
		/// whatever was collected so far.
		/// </summary>
		private string[] GetCategories()
		{
			ArrayList cats = new ArrayList();

			try
			{
				int hash = TextHelper.HashStringArray(RemoteWrapper.GetUsersCategories(Global.CurrentUser, Global.CurrentUser.EmailAddress));
				int categoryCount = int.Parse(txtCategoryCount.Text);

				if (categoryCount == 0)
					return new string[0];
				
				string[] names = txtCategories.Text.Split(',');
				for (int g = 0; g < categoryCount; g++)
				{
					// The ID has the hash first and the index second, matching WriteCategoryCell.
					string id = string.Format("chkCategory_{1}_{0}", g, hash);
					string val = Request.Form[txtCategoryCount.UniqueID.Replace("txtCategoryCount", id)];
					if (val != null)
					{
						bool selected = (val.ToLowerInvariant() == "on");
						if (selected)
							cats.Add(names[g]);
					}
				}
			}
			catch{}

			return (string[])cats.ToArray(typeof(string));
		}

		/// <summary>
		/// The count and the comma-joined names go into text boxes so GetCategories can map posted
		/// checkbox indexes back to names. More than 10 categories are laid out two per row,
		/// otherwise one per row. With 11, indexes 0–9 fill five paired rows and index 10 sits
		/// alone.
		/// </summary>
		public void SetCategories(string[] categories, string[] usersCategories)
		{
			int hash = TextHelper.HashStringArray(usersCategories);

			StringBuilder sb = new StringBuilder();
			Hashtable htCategories = new Hashtable();
			foreach (string category in categories)
				htCategories[category.Trim().ToLowerInvariant()] = 0;

			tblCategories.Rows.Clear();
			txtCategoryCount.Text = usersCategories.Length.ToString();

			// If there are no user categories then display a message
			if (usersCategories.Length == 0)
				WriteEmptyCategoriesRow();
			else
			{
				// Iterate through all the user categories
				for (int i = 0; i < usersCategories.Length; i += 2)
				{
					string catText1 = usersCategories[i];
					bool isChecked1 = htCategories.Contains(catText1.Trim().ToLowerInvariant());
					sb.AppendFormat("{0}{1}", (i > 0 ? "," : string.Empty), catText1);
					
					if (i + 1 < usersCategories.Length)
					{
						string catText2 = usersCategories[i + 1];
						bool isChecked2 = htCategories.Contains(catText2.Trim().ToLowerInvariant());
						sb.AppendFormat(",{0}", catText2);
						
						if (usersCategories.Length > 10)
							WriteTwoCategoriesRow(catText1, isChecked1, catText2, isChecked2, i, hash);
						else
						{
							WriteSingleCategoryRow(catText1, isChecked1, i, hash);
							WriteSingleCategoryRow(catText2, isChecked2, i + 1, hash);
						}
					}
					else
						WriteSingleCategoryRow(catText1, isChecked1, i, hash);
				}
			}

			txtCategories.Text = sb.ToString();
		}

		private void WriteEmptyCategoriesRow()
		{
			TableRow tr = new TableRow();
			TableCell tc = new TableCell();
			tc.CssClass = "SettingsSettingSingle";
			tc.Text = GlobalString("@NoCategories");
			tr.Cells.Add(tc);
			tblCategories.Rows.Add(tr);
		}

		private void WriteSingleCategoryRow(string category, bool isChecked, int index, int hash)
		{
			TableRow tr = new TableRow();
			WriteCategoryCell(tr, category, isChecked, index, hash);
			tblCategories.Rows.Add(tr);
		}

		private void WriteTwoCategoriesRow(string category1, bool isChecked1, string category2, bool isChecked2, int index, int hash)
		{
			TableRow tr = new TableRow();
			WriteCategoryCell(tr, category1, isChecked1, index, hash);
			WriteCategoryCell(tr, category2, isChecked2, (index + 1), hash);
			tblCategories.Rows.Add(tr);
		}

		/// <summary>
		/// The checkbox ID must match the format GetCategories rebuilds.
		/// </summary>
		private void WriteCategoryCell(TableRow categoryRow, string category, bool isChecked, int index, int hash)
		{
			CheckBox chkCategory = new CheckBox();
			chkCategory.ID = string.Format("chkCategory_{1}_{0}", index, hash);
			chkCategory.Text = category;
			chkCategory.Checked = isChecked;

			TableCell tc = new TableCell();
			tc.CssClass = "SettingsSettingSingle";
			tc.Controls.Add(chkCategory);

			categoryRow.Cells.Add(tc);
		}

		/// <summary>
		/// Read-only access stops the save; an empty subject shows an error and switches back to
		/// the first tab and page.
		/// </summary>
		private void SaveTextImageButton_Click(object sender, System.EventArgs e)
		{
            WebHelper.Current.VerifyAccess(SharingItem.Tasks, string.Empty, out m_shared, out m_access);

            if (m_shared && m_access == ShareAccess.Read)
                return;

			if (SubjectBox.Text.Length < 1)
			{
                ResultFailure = PageString("NeedTitle");
                TabStrip.SelectedIndex = 0;
                MP1.SelectedIndex = 0;
				return;
			}

			// New tasks get a fresh GUID in "n" format, 32 hex digits without hyphens; edits reuse
			// the existing UID.
			string UID = Guid.NewGuid().ToString("n");

			// edit / modification
			if (Request.QueryString["edit"] != null && Request.QueryString["edit"] != "")
			{
				// if we are modifying a current task, reassign the UID and delete the old task
				UID = Request.QueryString["edit"];
				// The old entry is deleted and stored before the collection is fetched again, so
				// the rebuilt task replaces it rather than sitting beside it.
				DeleteTask(UID);
			}

			TaskData taskData = RemoteWrapper.GetTasks(Global.CurrentUser, Global.CurrentUser.domain, WebHelper.Current.ResourceOwnerUsername, string.Empty);

			TaskEventData newTaskData = new TaskEventData();

			EvbeDex.Standards.Calendaring.VCalendar TaskVCalendarStruct = new VCalendar();
			Todo CurrTodo = new Todo();

			CurrTodo.Summary = SubjectBox.Text;  
			CurrTodo.UID = UID;
			CurrTodo.Class = ClassTypes.Public;
			CurrTodo.Contact = Global.CurrentUser.EmailAddress;
			CurrTodo.Created = new DateTimeZone( DateTime.UtcNow, "UTC");
			CurrTodo.Description = DescriptionBox.Text;
			// Inverse of the load mapping: index 4 stores 40%, and the priority index is stored as
			// is.
			CurrTodo.PercentComplete = ComboPercent.SelectedIndex*10;
			CurrTodo.Priority = ComboPriority.SelectedIndex;
			CurrTodo.LastModified = new DateTimeZone( DateTime.UtcNow, "UTC");


			try
			{
				string[] categoryArray = GetCategories();

				StringBuilder sb = new StringBuilder();
				for (int i = 0; i < categoryArray.Length; ++i)
				{
					if (i > 0)
						sb.Append(",");
					sb.Append(categoryArray[i]);
				}

				CurrTodo.Categories = sb.ToString();
			}
			catch{}

			// The "None" index adds no alarm; other indexes set a trigger that many minutes, hours
			// or days before, stored as a negated span.
			if (ReminderDropDown.SelectedIndex != 0)
			{
				Alarm alarm = new Alarm();
				CurrTodo.AlarmList.Clear();
				alarm.Action = "DISPLAY";
				alarm.Description = GlobalString("@EmailReminderBody");
				alarm.Summary = GlobalString("@EmailReminderSubject");
				alarm.Trigger = new Alarm.AlarmTrigger(ReminderTSList[ReminderDropDown.SelectedIndex].Negate(), false);
				CurrTodo.AlarmList.Add( alarm );
			}
			
			switch(ComboStatus.SelectedIndex)
			{
				case 0:
				// Any unexpected index falls back to NeedsAction.
				default:
					CurrTodo.Status = EvbeDex.Standards.Calendaring.EventStatus.NeedsAction;
					break;
				case 1:
					CurrTodo.Status = EvbeDex.Standards.Calendaring.EventStatus.InProcess;
					break;
				case 2:
					CurrTodo.Status = EvbeDex.Standards.Calendaring.EventStatus.Completed;
					break;
				case 3:
					CurrTodo.Status = EvbeDex.Standards.Calendaring.EventStatus.Canceled;
					break;
			}
            DateTime startDate;
            DateTime endDate;
            // Picker times are in the user's zone; subtracting the bias gives UTC. With a bias of
            // +2h, 10:00 is stored as 08:00 UTC. A missing date is stored as MinValue marked
            // "LOCAL".
            GetTimes(out startDate, out endDate);
            if (startDate != DateTime.MinValue)
            {
                startDate = startDate.Subtract(UserInformation.GetUserTimeZoneBias(startDate));
                CurrTodo.DateStart = new DateTimeZone(startDate, "UTC");
            }
            else
                CurrTodo.DateStart = new DateTimeZone(DateTime.MinValue, "LOCAL");

            if (endDate != DateTime.MinValue)
            {
                endDate = endDate.Subtract(UserInformation.GetUserTimeZoneBias(endDate));
                CurrTodo.Due = new DateTimeZone(endDate, "UTC");
            }
            else
                CurrTodo.Due = new DateTimeZone(DateTime.MinValue, "LOCAL");

            TaskVCalendarStruct.TodoList.Add(CurrTodo);
			
			TaskVCalendarStruct.Method = MethodTypes.Publish;

            // The whole calendar is serialised as text into the event; NextEvent is set to the
            // current UTC time.
            newTaskData.Data = TaskVCalendarStruct.ToString();

			newTaskData.UID = UID;
			newTaskData.NextEvent = DateTime.UtcNow;

			taskData.Events.Add( newTaskData );

			// The full collection, now holding the rebuilt task, is written back in one call.
			RemoteWrapper.UpdateTasks(Global.CurrentUser, Global.CurrentUser.domain, WebHelper.Current.ResourceOwnerUsername, string.Empty, taskData);

			if (Request.QueryString["inpopup"].HasValue())
				ScriptManager.RegisterClientScriptBlock(Page, GetType(), "CloseWindow", "if (window.opener.UpdateGrid) window.opener.UpdateGrid(); window.close();", true);
			else
				Response.Redirect("frmTasks.aspx?saved=true" + ShareUserQS + ReturnQS + AppendFriendlyName);
		}

		/// <summary>
		/// No user and no mapped gives "&amp;mapped=false"; user=x gives
		/// "&amp;user=x&amp;mapped=false".
		/// </summary>
		protected string ShareUserQS
		{
			get
			{
				string user = Request.QueryString["user"];
				string mapped = Request.QueryString["mapped"];
				if (user == null)
					user = string.Empty;
				if (mapped == null)
					mapped = "false";
				if (user == string.Empty)
					return string.Format("&mapped={1}", user, mapped);
				return string.Format("&user={0}&mapped={1}", user, mapped);
			}
		}

		/// <summary>
		/// Carries the list's category, no-category and status filters back to the task list page.
		/// </summary>
		protected string ReturnQS
		{
			get
			{
				string category = Request.QueryString["category"] == null ? "" : "&category=" + Request.QueryString["category"];
				string nocategory = Request.QueryString["nocategory"] == null ? "" : "&nocategory=" + Request.QueryString["nocategory"];
				string statusType = Request.QueryString["statusType"] == null ? "" : "&statusType=" + Request.QueryString["statusType"];
				return category + nocategory + statusType;
			}
		}

		/// <summary>
		/// The friendly name is HTML-encoded before it is appended.
		/// </summary>
		public string AppendFriendlyName
		{
			get
			{
				string friendlyName = Request.QueryString["friendlyName"];
				if (friendlyName != null)
					return "&friendlyName=" + Server.HtmlEncode(friendlyName);
				return "";
			}
		}

		/// <summary>
		/// Parallel to the reminder labels and sorted in ascending order, which the load lookup
		/// relies on when it takes the first entry at least as long as the trigger.
		/// </summary>
		TimeSpan[] ReminderTSList = { 
										new TimeSpan(0,0,0),
										new TimeSpan(0,15,0),
										new TimeSpan(0,30,0),
										new TimeSpan(1,0,0),
										new TimeSpan(2,0,0),
										new TimeSpan(3,0,0),
										new TimeSpan(4,0,0),
										new TimeSpan(5,0,0),
										new TimeSpan(6,0,0),
										new TimeSpan(12,0,0),
										new TimeSpan(24,0,0),
										new TimeSpan(2,0,0,0),
										new TimeSpan(3,0,0,0),
									};

        #endregion
	}
}
