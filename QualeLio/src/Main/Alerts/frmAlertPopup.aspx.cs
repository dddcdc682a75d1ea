/*
 * Popup page that lists reminders in up to three tabs (user, domain, system), each backed by a
 * HyperGrid and a list of PopupAlertItem fetched through RemoteWrapper. GenerateGrids rebuilds the
 * allowed grids on first load, timer ticks, sort changes, the show-snoozed toggle and after each
 * dismiss, snooze or selection. Each rebuild counts rows into totalReminders, which OnPreRender
 * uses for the title and for the opener's header link. Dismiss, dismiss-all and snooze read the
 * list for the selected tab, change it, and write the whole list back. Selecting a row shows its
 * text in that tab's label and marks it not new.
 */
using Telerik.WebControls;
using System;
using System.Collections.Generic;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using System.Data;
using EvbeDex.Events;
using EvbeDex.Web;
using EvbeDex.Web.Controls;
using EvbeDex.HyperControls;
using EvbeDex.Common;
using QualeLio.HelperClasses;

namespace QualeLio.Main.Alerts
{
	public partial class frmAlertPopup : QualeLio.HelperClasses.CustomPage
	{
		/// <summary>
		/// Incremented once per row built by GenerateRow across all grids rebuilt in this request,
		/// then read by OnPreRender.
		/// </summary>
		private int totalReminders = 0;

		/// <summary>
		/// Handlers are attached before base.OnInit. All three grids share one sort handler, so a
		/// sort on any grid is saved to session and applied to every grid on the next rebuild.
		/// </summary>
		protected override void OnInit(EventArgs e)
		{
			this.btnDismiss.Click += new EventHandler(this.btnDismiss_Click);
			this.btnDismissAll.Click += new EventHandler(this.btnDismissAll_Click);
			this.btnSnooze.Click += new EventHandler(this.btnSnooze_Click);
			this.HyperGridUser.SortChanged += new HyperGrid.SortChangedEventHandler(this.HyperGrid1_SortChanged);
			this.HyperGridDomain.SortChanged += new HyperGrid.SortChangedEventHandler(this.HyperGrid1_SortChanged);
			this.HyperGridSystem.SortChanged += new HyperGrid.SortChangedEventHandler(this.HyperGrid1_SortChanged);
			this.lnkItemSelectedUser.Click += new EventHandler(this.lnkItemSelectedUser_Click);
			this.lnkItemSelectedDomain.Click += new EventHandler(this.lnkItemSelectedDomain_Click);
			this.lnkItemSelectedSystem.Click += new EventHandler(this.lnkItemSelectedSystem_Click);
			this.tmrRefresh.Tick += new EventHandler<EventArgs>(this.tmrRefresh_Tick);
			this.chkShowSnooze.CheckedChanged += new EventHandler(this.chkShowSnooze_CheckedChanged);
			base.OnInit(e);
		}

		private void chkShowSnooze_CheckedChanged(object sender, EventArgs e)
		{
			this.GenerateGrids();
		}

		private void tmrRefresh_Tick(object sender, EventArgs e)
		{
			this.GenerateGrids();
		}

		/// <summary>
		/// Previews the first checked system row. With nothing checked, it only rebuilds the grids.
		/// The item's IsNew is cleared and the whole list is saved back. If no Guid matches,
		/// nothing is saved and the grids are not rebuilt.
		/// </summary>
		private void lnkItemSelectedSystem_Click(object sender, EventArgs e)
		{
			this.lblInfoSystem.Text = "";

			if (this.HyperGridSystem.CheckedRows.Count == 0)
			{
				this.GenerateGrids();
				return;
			}

			string guid = this.HyperGridSystem.CheckedRows[0];
			List<PopupAlertItem> list = RemoteWrapper.GetSystemPopupAlerts(Global.CurrentUser);
			foreach (PopupAlertItem pai in list)
			{
				if (pai.Guid == guid)
				{
					// Subject and text are HTML-encoded before the markup is added, and CRLF
					// becomes <br /> after encoding, so only the inserted tags are live HTML.
					this.lblInfoSystem.Text = "<b>" + HttpUtility.HtmlEncode(pai.Subject) + "</b><br /><br />" + HttpUtility.HtmlEncode(pai.Text).Replace("\r\n", "<br />");
					pai.IsNew = false;
					RemoteWrapper.SetSystemPopupAlerts(Global.CurrentUser, list);
					this.GenerateGrids();
					return;
				}
			}
		}

		private void lnkItemSelectedDomain_Click(object sender, EventArgs e)
		{
			this.lblInfoDomain.Text = "";

			if (this.HyperGridDomain.CheckedRows.Count == 0)
			{
				this.GenerateGrids();
				return;
			}

			if (this.HyperGridDomain.CheckedRows.Count == 0)
				return;

			string guid = this.HyperGridDomain.CheckedRows[0];
			List<PopupAlertItem> list = RemoteWrapper.GetDomainsPopupAlerts(Global.CurrentUser, Global.CurrentUser.domain);
			foreach (PopupAlertItem pai in list)
			{
				if (pai.Guid == guid)
				{
					this.lblInfoDomain.Text = "<b>" + HttpUtility.HtmlEncode(pai.Subject) + "</b><br /><br />" + HttpUtility.HtmlEncode(pai.Text).Replace("\r\n", "<br />");
					pai.IsNew = false;
					RemoteWrapper.SetDomainsPopupAlerts(Global.CurrentUser, Global.CurrentUser.domain, list);
					this.GenerateGrids();
					return;
				}
			}
		}

		/// <summary>
		/// The level comes from the selected tab's PageViewID. Any tab other than the system or
		/// domain tab counts as user level, and GetHyperGrid, GetPopupAlerts and SetPopupAlerts all
		/// follow this same three-way choice.
		/// </summary>
		private bool systemLevel { get { return (this.TabStrip.SelectedTab.PageViewID == "SystemTab"); } }
		private bool domainLevel { get { return (this.TabStrip.SelectedTab.PageViewID == "DomainsTab"); } }

		private HyperGrid GetHyperGrid()
		{
			if (systemLevel)
				return HyperGridSystem;
			else if (domainLevel)
				return HyperGridDomain;
			else
				return HyperGridUser;
		}

		private void lnkItemSelectedUser_Click(object sender, EventArgs e)
		{
			this.lblInfoUser.Text = "";

			if (this.HyperGridUser.CheckedRows.Count == 0)
			{
				this.GenerateGrids();
				return;
			}

			string guid = this.HyperGridUser.CheckedRows[0];
			List<PopupAlertItem> list = RemoteWrapper.GetUsersPopupAlerts(Global.CurrentUser, Global.CurrentUser.EmailAddress);
			foreach (PopupAlertItem pai in list)
			{
				if (pai.Guid == guid)
				{
					this.lblInfoUser.Text = "<b>" + HttpUtility.HtmlEncode(pai.Subject) + "</b><br /><br />" + HttpUtility.HtmlEncode(pai.Text).Replace("\r\n", "<br />");
					pai.IsNew = false;
					RemoteWrapper.SetUsersPopupAlerts(Global.CurrentUser, Global.CurrentUser.EmailAddress, list);
					this.GenerateGrids();
					return;
				}
			}
		}

		private void btnDismiss_Click(object sender, EventArgs e)
		{
			List<PopupAlertItem> list = GetPopupAlerts();
			// Iterates a copy because items are removed from list inside the loop. An item with a
			// null Guid matches any checked row, so it goes whenever at least one row is checked.
			// With nothing checked, the unchanged list is still written back.
			foreach (PopupAlertItem pai in new List<PopupAlertItem>(list))
			{
				foreach (string s in this.GetHyperGrid().CheckedRows)
				{
					if (pai.Guid == s || pai.Guid == null)
					{
						list.Remove(pai);
					}
				}
			}
			SetPopupAlerts(list);
			this.GenerateGrids();
		}

		private void btnDismissAll_Click(object sender, EventArgs e)
		{
			SetPopupAlerts(new List<PopupAlertItem>());
			this.GenerateGrids();
			// The whole list for the selected tab is replaced by an empty one, then the
			// client-side ClosePopup script runs.
			ScriptManager.RegisterStartupScript(this.Page, this.GetType(), "closeme", "ClosePopup();", true);
		}

		private void btnSnooze_Click(object sender, EventArgs e)
		{
			// The drop-down index is used directly as a SnoozeList index, which holds because
			// SetupSnoozeList adds items in SnoozeList order. For example, index 2 sets each
			// checked item to now plus one hour, and it leaves the grids until then unless
			// show-snoozed is checked.
			TimeSpan span = this.SnoozeList[this.ddSnooze.SelectedIndex];
			List<PopupAlertItem> list = GetPopupAlerts();
			foreach (PopupAlertItem pai in new List<PopupAlertItem>(list))
			{
				foreach (string s in this.GetHyperGrid().CheckedRows)
				{
					if (pai.Guid == s || pai.Guid == null)
					{
						pai.SnoozeTimeUTC = DateTime.UtcNow.Add(span);
					}
				}
			}
			SetPopupAlerts(list);
			this.GenerateGrids();
		}

		protected override void OnPreRender(EventArgs e)
		{
			// On first load, the first visible tab is selected in both the tab strip and the
			// multipage. Tabs are made visible by GenerateGrids, which Page_Load has already run.
			if (!this.IsPostBack)
			{
				for (int x = 0; x < TabStrip.Tabs.Count; x++)
				{
					if (TabStrip.Tabs[x].Visible)
					{
						TabStrip.SelectedIndex = x;
						MP1.SelectedIndex = x;
						break;
					}
				}
			}

			base.OnPreRender(e);

			this.Title = GlobalString("@Reminders") + " (" + totalReminders + ")";
			string remindersText = ResourceManager.GetGlobalResourceString("@Reminders");
			if (totalReminders > 0)
				remindersText += " (" + totalReminders + ")";

			// Writes the reminder label into the opener's HeaderAlertsLink element. The count is
			// appended only when above zero, so with three rows built the label gets " (3)" added.
			ScriptManager.RegisterStartupScript(this.Page, this.GetType(), "remindersText", "if (window.opener) { var el = window.opener.parent.document.getElementById('HeaderAlertsLink'); if (el) el.innerHTML = '" + remindersText + "'; }", true);

			//remove alert cache
			if (!string.IsNullOrEmpty(Global.CurrentUser.EmailAddress))
			{
				// The "activealerts--" user-cache entries, keyed by the lowercased email address
				// and the lowercased domain, are removed on every render.
				QualeLio.HelperClasses.UserCache.RemoveCachedItem("activealerts--" + Global.CurrentUser.EmailAddress.ToLowerInvariant());
			}
			if (!string.IsNullOrEmpty(Global.CurrentUser.domain))
			{
				QualeLio.HelperClasses.UserCache.RemoveCachedItem("activealerts--" + Global.CurrentUser.domain.ToLowerInvariant());
			}
		}

		private void HyperGrid1_SortChanged(object sender, HyperGrid.SortChangedEventArgs args)
		{
			this.SortString = args.SortString;
			this.GenerateGrids();
		}

		/// <summary>
		/// Builds drop-down labels from localized format strings in the same order as SnoozeList.
		/// Values are whole minutes, so the two-day entry gets "2880". The loop runs over
		/// SnoozeList.Length against the twelve labels, so both arrays must keep the same length
		/// and order.
		/// </summary>
		private void SetupSnoozeList()
		{
			object hourFormatString = this.GlobalString("@HourFormatString");
			object hoursFormatString = this.GlobalString("@HoursFormatString");
			object minuteFormatString = this.GlobalString("@MinuteFormatString");
			object minutesFormatString = this.GlobalString("@MinutesFormatString");
			object daysFormatString = this.GlobalString("@DaysFormatString");

			string[] text = new string[] { 
				string.Format((string) minutesFormatString, 15), 
				string.Format((string) minutesFormatString, 30), 
				string.Format((string) hourFormatString, 1), 
				string.Format((string) hoursFormatString, 2), 
				string.Format((string) hoursFormatString, 3), 
				string.Format((string) hoursFormatString, 4), 
				string.Format((string) hoursFormatString, 5), 
				string.Format((string) hoursFormatString, 6), 
				string.Format((string) hoursFormatString, 12), 
				string.Format((string) hoursFormatString, 24), 
				string.Format((string) daysFormatString, 2), 
				string.Format((string) daysFormatString, 3)
			 };

			this.ddSnooze.Items.Clear();
			for (int i = 0; i < this.SnoozeList.Length; i++)
			{
				this.ddSnooze.Items.Add(new ListItem(text[i], ((int)this.SnoozeList[i].TotalMinutes).ToString()));
			}
		}

		/// <summary>
		/// Context menus are bound on every request. On first load only, the page plays the sound,
		/// sets up the tabs and snooze list, builds the grids, and previews the first row of each
		/// grid. That preview does not clear IsNew or save anything.
		/// </summary>
		protected void Page_Load(object sender, EventArgs e)
		{
			HyperContextMenuUser.CreateMenu(HyperGridUser, null, btnDismiss);
			HyperContextMenuDomain.CreateMenu(HyperGridDomain, null, btnDismiss);
			HyperContextMenuSystem.CreateMenu(HyperGridSystem, null, btnDismiss);
			PopupStyle = CustomPage.PopupType.None;

			if (this.Master is EvbeDex.MasterPages.V5.InnerPopup)
			{
				(this.Master as EvbeDex.MasterPages.V5.InnerPopup).HidePadding = true;
				(this.Master as EvbeDex.MasterPages.V5.InnerPopup).SetBlueButtonBar();
			}

			if (!this.IsPostBack)
			{
				EvbeDex.ZallaLio.Remoting.UserMailSettingsData sett = UserCache.GetUsersMailSettings(Global.CurrentUser, Global.CurrentUser.EmailAddress);
				// The sound plays only when the user's mail settings enable sounds and the query
				// string has auto=true.
				if (sett.enableSounds && this.Request.QueryString["auto"] == "true")
				{
					ScriptManager.RegisterStartupScript(this.Page, this.GetType(), "playSound", "PlaySound('" + this.SkinPath + "Sounds/NewReminder.wav');", true);
				}

				RadHelper.Setup(TabStrip, MP1, this.Page);

				SetupSnoozeList();
				GenerateGrids();
				if (HyperGridUser.rowIds.Count > 0)
				{
					string guid = HyperGridUser.rowIds[0];
					List<PopupAlertItem> list = RemoteWrapper.GetUsersPopupAlerts(Global.CurrentUser, Global.CurrentUser.EmailAddress);
					foreach (PopupAlertItem pai in list)
					{
						if (pai.Guid == guid)
						{
							lblInfoUser.Text = "<b>" + HttpUtility.HtmlEncode(pai.Subject) + "</b><br /><br />" + HttpUtility.HtmlEncode(pai.Text).Replace("\r\n", "<br />");
						}
					}
				}
				if (HyperGridDomain.rowIds.Count > 0)
				{
					string guid = HyperGridDomain.rowIds[0];
					List<PopupAlertItem> list = RemoteWrapper.GetDomainsPopupAlerts(Global.CurrentUser, Global.CurrentUser.domain);
					foreach (PopupAlertItem pai in list)
					{
						if (pai.Guid == guid)
						{
							lblInfoDomain.Text = "<b>" + HttpUtility.HtmlEncode(pai.Subject) + "</b><br /><br />" + HttpUtility.HtmlEncode(pai.Text).Replace("\r\n", "<br />");
						}
					}
				}
				if (HyperGridSystem.rowIds.Count > 0)
				{
					string guid = HyperGridSystem.rowIds[0];
					List<PopupAlertItem> list = RemoteWrapper.GetSystemPopupAlerts(Global.CurrentUser);
					foreach (PopupAlertItem pai in list)
					{
						if (pai.Guid == guid)
						{
							lblInfoSystem.Text = "<b>" + HttpUtility.HtmlEncode(pai.Subject) + "</b><br /><br />" + HttpUtility.HtmlEncode(pai.Text).Replace("\r\n", "<br />");
						}
					}
				}

			}
		}

		private void GenerateGrids()
		{
			// An admin login sees the system tab; an admin acting as a user also sees that user's
			// tabs below.
			if (Global.CurrentAdmin != null)
			{
				this.GenerateGridSystem();
			}

			// The user and domain tabs are built only when the current user is not the admin
			// object itself, and the domain tab only for a domain admin.
			if (Global.CurrentUser != Global.CurrentAdmin)
			{
				this.GenerateGridUser();
				if (Global.CurrentUser.securityFlags.IsDomainAdmin)
				{
					this.GenerateGridDomain();
					return;
				}
			}
		}

		/// <summary>
		/// This is a DataView sort expression shared by all three grids. It defaults to "Time desc"
		/// until a grid sort is stored in session.
		/// </summary>
		private string SortString
		{
			get
			{
				if (Session["LastAlertPopupSortString"] == null)
				{
					return "Time desc";
				}
				else
					return (string)Session["LastAlertPopupSortString"];
			}
			set
			{
				Session["LastAlertPopupSortString"] = value;
			}
		}

		private void SetPopupAlerts(List<PopupAlertItem> alerts)
		{
			if (systemLevel)
				RemoteWrapper.SetSystemPopupAlerts(Global.CurrentUser, alerts);
			else if (domainLevel)
				RemoteWrapper.SetDomainsPopupAlerts(Global.CurrentUser, Global.CurrentUser.domain, alerts);
			else
				RemoteWrapper.SetUsersPopupAlerts(Global.CurrentUser, Global.CurrentUser.EmailAddress, alerts);
		}

		private List<PopupAlertItem> GetPopupAlerts()
		{
			if (systemLevel)
				return RemoteWrapper.GetSystemPopupAlerts(Global.CurrentUser);
			else if (domainLevel)
				return RemoteWrapper.GetDomainsPopupAlerts(Global.CurrentUser, Global.CurrentUser.domain);
			else
				return RemoteWrapper.GetUsersPopupAlerts(Global.CurrentUser, Global.CurrentUser.EmailAddress);
		}

		private DataTable MakeDataTable()
		{
			// Columns default to string. Time is typed DateTime so sorting on it is chronological,
			// while Occured holds only display text.
			DataTable table1 = new DataTable
			{
				Columns = { "Guid", "Subject", "Text", { "IsNew", typeof(bool) }, "Occured", { "Time", typeof(DateTime) }, "Image", "Snoozed" }
			};
			return table1;

		}

		private void SetupGrid(HyperGrid HyperGrid1)
		{
			this.HyperGridSystem.UseAutoFocus = false;
			HyperGrid1.SortString = SortString;
			HyperGrid1.SortDownImg = SkinImages + "Misc/down.gif";
			HyperGrid1.SortUpImg = SkinImages + "Misc/up.gif";
			// Columns are cleared because SetupGrid runs on every rebuild, and the columns would
			// otherwise pile up.
			HyperGrid1.Columns.Clear();
			HyperGrid1.Columns.Add(new HGCheckBoxColumn("Guid"));
			HGImageColumn i = (HGImageColumn)HyperGrid1.AddColumn(new HGImageColumn("Image", SkinImages + "16x16/{0}"));
			i.CssClass = "SmallImage";
			HyperGrid1.AddColumn(new HGDataColumn("Subject", GlobalString("@Subject"))).EnableSorting("Subject asc", "Subject desc");
			// The date column sorts on the Time column rather than on its displayed Occured text.
			HyperGrid1.AddColumn(new HGDataColumn("Occured", GlobalString("@Date"))).EnableSorting("Time asc", "Time desc", "Time desc");
			HyperGrid1.Columns[HyperGrid1.Columns.Count - 1].HorizontalAlign = HorizontalAlign.Center;

			// The Snoozed column appears only when snoozed items are also being listed.
			if (this.chkShowSnooze.Checked)
			{
				HyperGrid1.AddColumn(new HGDataColumn("Snoozed", GlobalString("@SnoozedUntil")));
			}

			HyperGrid1.PreviewUrlColumn = (HGUrlColumn)HyperGrid1.AddColumn(new HGUrlColumn("Guid", "{0}"));
		}

		/// <summary>
		/// Returns a new row that is not yet added, so the caller must add it to dt. Each call
		/// counts one reminder.
		/// </summary>
		private DataRow GenerateRow(DataTable dt, PopupAlertItem pai, DateTime usersNow)
		{
			totalReminders++;

			DataRow newRow = dt.NewRow();
			newRow["Guid"] = pai.Guid;
			newRow["Subject"] = pai.Subject;
			newRow["Text"] = pai.Text;
			newRow["IsNew"] = pai.IsNew;
			newRow["Time"] = pai.TimeOccuredUTC;
			newRow["Image"] = "Complete.gif";
			newRow["Snoozed"] = "";

			// Only a snooze time still in the future counts. It switches the icon and fills
			// Snoozed, and otherwise Snoozed stays empty.
			if (pai.SnoozeTimeUTC > DateTime.UtcNow)
			{
				newRow["Image"] = "WaitingStatus.gif";

				// Converts to the user's local time by adding the bias computed for that same
				// instant.
				DateTime snoozeTime = pai.SnoozeTimeUTC.Add(UserInformation.GetUserTimeZoneBias(pai.SnoozeTimeUTC));
				if (snoozeTime.Date == usersNow.Date)
				{
					newRow["Snoozed"] = snoozeTime.ToString("t");
				}
				else 
				{
					// A date later than usersNow always passes this check, so future snooze times
					// on other days show as weekday plus time.
					DateTime minDate = usersNow.AddDays(-6);
					if (minDate.Date <= snoozeTime.Date)
						newRow["Snoozed"] = snoozeTime.ToString("ddd") + ", " + snoozeTime.ToString("t");
					else
						newRow["Snoozed"] = snoozeTime.ToString("d");
				}

			}

            // Display rule: same local date shows the short time, up to six dates back shows
            // weekday and time, older shows the short date. For example, with usersNow on the
            // 10th, an item from the 5th shows "ddd, t" because the 4th is on or before the 5th,
            // and an item from the 3rd shows "d".
            DateTime occurTime = pai.TimeOccuredUTC.Add(UserInformation.GetUserTimeZoneBias(pai.TimeOccuredUTC));
			if (occurTime.Date == usersNow.Date)
			{
				newRow["Occured"] = occurTime.ToString("t");
			}
			else
			{
				DateTime minDate = usersNow.AddDays(-6);
				if (minDate.Date <= occurTime.Date)
					newRow["Occured"] = occurTime.ToString("ddd") + ", " + occurTime.ToString("t");
				else
					newRow["Occured"] = occurTime.ToString("d");
			}
			return newRow;
		}

		/// <summary>
		/// Shows the user tab, lists the user's alerts, and labels the tab with the number of rows
		/// actually added. Sorting is applied through DefaultView before binding.
		/// </summary>
		private void GenerateGridUser()
		{
			UsersTab.Visible = true;
			tabUser.Visible = true;

			DataTable dt = MakeDataTable();
			SetupGrid(HyperGridUser);
			HyperGridUser.PreviewPaneCallback = "ItemSelectedUser";
			DateTime usersNow = UserInformation.GetUsersLocalTime();
			List<PopupAlertItem> list = RemoteWrapper.GetUsersPopupAlerts(Global.CurrentUser, Global.CurrentUser.EmailAddress);
			foreach (PopupAlertItem pai in list)
			{
				// An item is listed once its snooze time has passed, or always when show-snoozed
				// is checked.
				if (DateTime.UtcNow > pai.SnoozeTimeUTC || this.chkShowSnooze.Checked)
				{
					dt.Rows.Add(GenerateRow(dt, pai, usersNow));
				}
			}
			tabUser.Text = GlobalString("@User") + " (" + dt.Rows.Count + ")";
			dt.DefaultView.Sort = SortString;
			HyperGridUser.DataSource = dt;
			HyperGridUser.DataBind();
		}

		private void GenerateGridDomain()
		{
			DomainsTab.Visible = true;
			tabDomain.Visible = true;

			DataTable dt = MakeDataTable();
			SetupGrid(HyperGridDomain);
			HyperGridDomain.PreviewPaneCallback = "ItemSelectedDomain";
			DateTime usersNow = UserInformation.GetUsersLocalTime();
			List<PopupAlertItem> list = RemoteWrapper.GetDomainsPopupAlerts(Global.CurrentUser, Global.CurrentUser.domain);
			foreach (PopupAlertItem pai in list)
			{
				if (DateTime.UtcNow > pai.SnoozeTimeUTC || this.chkShowSnooze.Checked)
				{
					dt.Rows.Add(GenerateRow(dt, pai, usersNow));
				}
			}
			tabDomain.Text = GlobalString("@Domain") + " (" + dt.Rows.Count + ")";
			dt.DefaultView.Sort = SortString;
			HyperGridDomain.DataSource = dt;
			HyperGridDomain.DataBind();
		}

		private void GenerateGridSystem()
		{
			SystemTab.Visible = true;
			tabSystem.Visible = true;

			DataTable dt = MakeDataTable();
			SetupGrid(HyperGridSystem);
			HyperGridSystem.PreviewPaneCallback = "ItemSelectedSystem";
			// Unlike the user and domain grids, "now" here is server local time, while GenerateRow
			// still converts item times with the user's bias.
			DateTime usersNow = DateTime.Now;
			List<PopupAlertItem> list = RemoteWrapper.GetSystemPopupAlerts(Global.CurrentUser);
			foreach (PopupAlertItem pai in list)
			{
				if (DateTime.UtcNow > pai.SnoozeTimeUTC || this.chkShowSnooze.Checked)
				{
					dt.Rows.Add(GenerateRow(dt, pai, usersNow));
				}
			}

			tabSystem.Text = GlobalString("@System") + " (" + dt.Rows.Count + ")";
			dt.DefaultView.Sort = SortString;
			HyperGridSystem.DataSource = dt;
			HyperGridSystem.DataBind();
		}

		/// <summary>
		/// Last number of user reminders
		/// </summary>
		public int LastUserCount
		{
			get
			{
				object val = this.Session["AlertPopupLastUserCount"];
				if (val != null)
					return (int)val;
				return 0;
			}
			set
			{
				this.Session["AlertPopupLastUserCount"] = value;
			}
		}

		/// <summary>
		/// Last number of domain reminders
		/// </summary>
		public int LastDomainCount
		{
			get
			{
				object val = this.Session["AlertPopupLastDomainCount"];
				if (val != null)
					return (int)val;
				return 0;
			}
			set
			{
				this.Session["AlertPopupLastDomainCount"] = value;
			}
		}

		/// <summary>
		/// Last number of system reminders
		/// </summary>
		public int LastSystemCount
		{
			get
			{
				object val = this.Session["AlertPopupLastSystemCount"];
				if (val != null)
					return (int)val;
				return 0;
			}
			set
			{
				this.Session["AlertPopupLastSystemCount"] = value;
			}
		}

		/// <summary>
		/// Twelve durations from 15 minutes to 3 days. The order must match the label array in
		/// SetupSnoozeList, and it is indexed by ddSnooze.SelectedIndex.
		/// </summary>
		private TimeSpan[] SnoozeList =
		{
			new TimeSpan(0, 15, 0),
			new TimeSpan(0, 30, 0),
			new TimeSpan(1, 0, 0),
			new TimeSpan(2, 0, 0),
			new TimeSpan(3, 0, 0),
			new TimeSpan(4, 0, 0),
			new TimeSpan(5, 0, 0),
			new TimeSpan(6, 0, 0),
			new TimeSpan(12, 0, 0),
			new TimeSpan(24, 0, 0),
			new TimeSpan(2, 0, 0, 0),
			new TimeSpan(3, 0, 0, 0)
		};

	}
}
