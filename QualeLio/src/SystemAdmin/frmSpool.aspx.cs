/*
 * Shows the mail spool in an admin grid and runs actions on the checked messages: forcing
 * delivery, setting priority, deleting, resetting, previewing and listing recipients. Data flows
 * from RemoteWrapper.GetSpoolMessages through UpdateStoredData into a DataTable cached in session.
 * PopulateSpool then sorts, numbers and pages a copy of that table into HyperGrid1 on each redraw.
 * Refresh runs the two steps in order, so actions that change the spool call it, while paging only
 * repaints from the cached table. The page number, cached table and total count live in session
 * state and the sort order in view state, and the cached table must exist before PopulateSpool or
 * btnView_Click runs.
 */
namespace QualeLio.SystemAdmin
{
	using System;
	using System.Data;
	using System.Drawing;
	using System.Web;
	using System.Web.Security;
	using System.Web.UI;
	using System.Web.UI.WebControls;
	using System.Web.UI.HtmlControls;
	using QualeLio.HelperClasses;
	using QualeLio.HelperClasses.Paging;
	using EvbeDex.Web;
	using Telerik.WebControls;
	using EvbeDex.ZallaLio.Remoting;
	using EvbeDex.HyperControls;

	public class frmSpool : CustomPage
	{
		protected EvbeDex.Web.Controls.ButtonBarIcon btnForce;
		protected EvbeDex.Web.Controls.ButtonBarIcon btnReset;
		protected EvbeDex.Web.Controls.ButtonBarIcon btnView;
		protected EvbeDex.Web.Controls.ButtonBarIcon btnRecipients;
		protected Telerik.WebControls.RadMenu PriorityMenu;
		protected Telerik.WebControls.RadMenuItem RadMenuItem11;
		protected Telerik.WebControls.RadMenuItem RadMenuItem10;
		protected Telerik.WebControls.RadMenuItem RadMenuItem9;
		protected Telerik.WebControls.RadMenuItem RadMenuItem8;
		protected Telerik.WebControls.RadMenuItem RadMenuItem7;
		protected Telerik.WebControls.RadMenuItem RadMenuItem6;
		protected Telerik.WebControls.RadMenuItem RadMenuItem5;
		protected Telerik.WebControls.RadMenuItem RadMenuItem4;
		protected Telerik.WebControls.RadMenuItem RadMenuItem3;
		protected Telerik.WebControls.RadMenuItem RadMenuItem2;
		protected Telerik.WebControls.RadMenuItem RadMenuItem1;
		protected EvbeDex.Web.Controls.ButtonBarDeleteIcon btnDelete;
		protected EvbeDex.Web.Controls.ButtonBarIcon btnRefresh;
		protected EvbeDex.Web.Controls.GlobalizedLabel lblSearch;
		protected System.Web.UI.WebControls.TextBox txtSearch;
		protected System.Web.UI.WebControls.DropDownList ddSearchType;
		protected System.Web.UI.WebControls.DropDownList lstListLength;
		protected EvbeDex.Web.Controls.ButtonBarIcon btnSearch;
		protected EvbeDex.Web.Controls.ButtonBarIcon btnClear;
		protected System.Web.UI.WebControls.Literal DeleteLiteral;
		protected EvbeDex.Web.Controls.HyperContextMenu HyperContextMenu1;
		protected System.Web.UI.UpdatePanel UpdatePanel1;
		protected EvbeDex.HyperControls.HyperGrid HyperGrid1;
		protected System.Web.UI.UpdatePanel UpdatePanel2;
		protected System.Web.UI.WebControls.Label lblTotalCount;
		protected System.Web.UI.UpdatePanel UpdatePanel3;
		protected EvbeDex.HyperControls.HyperPager HyperPager1;
		#region Initialization
		protected override void OnInit(EventArgs e)
		{
			this.Load += new EventHandler(frmSpool_Load);
			btnForce.Click += new EventHandler(btnForce_Click);

			btnDelete.Click += new EventHandler(btnDelete_Click);
			btnReset.Click += new EventHandler(btnReset_Click);
			btnSearch.Click += new EventHandler(btnSearch_Click);
			btnClear.Click += new EventHandler(btnClear_Click);

			HyperGrid1.RegenerateGrid +=new HyperGrid.RegenerateGridEventHandler(HyperGrid1_RegenerateGrid);
			HyperGrid1.SortChanged +=new HyperGrid.SortChangedEventHandler(HyperGrid1_SortChanged);

			PriorityMenu.ItemClick +=new RadMenuEventHandler(PriorityMenu_ItemClick);

			base.OnInit(e);
		}

		/// <summary>
		/// Sets the clicked menu item's value as the priority of each checked message, and does
		/// nothing when the value is not an integer. The spool list is fetched again because the
		/// grid holds only file names, while SetSpoolMessagePriority also needs each message's
		/// spool name. Checked names missing from that fresh list are skipped.
		/// </summary>
		private void PriorityMenu_ItemClick(object sender, RadMenuEventArgs e)
		{
			int iPriority = 5;
			if (int.TryParse(e.Item.Value, out iPriority))
			{
				SpoolListData listData = RemoteWrapper.GetSpoolMessages(Global.CurrentUser, int.Parse(lstListLength.SelectedValue));
				SpoolMessageData[] msgs = listData.messages;
				int successes = 0;
				foreach (string msgId in HyperGrid1.CheckedRows)
				{
					foreach (SpoolMessageData msg in msgs)
					{
						if (msg.fileName == msgId)
						{
							successes++;
							RemoteWrapper.SetSpoolMessagePriority(Global.CurrentUser, msgId, msg.spoolName, iPriority);
							break;
						}
					}
				}

				// The count in the message is every checked row, not only the matches counted in
				// successes.
				string successString = string.Format(PageString("PrioritySet"), HyperGrid1.CheckedRows.Count, iPriority);

				Refresh();

				// Adding success at the end because it might limit who can get prioritized
				if (successes > 0)
					ResultSuccess = successString;
			}
		}

		/// <summary>
		/// Raised by the pager: it repaints the chosen page from the session table without querying
		/// the spool again.
		/// </summary>
		private void HyperGrid1_RegenerateGrid(object sender, EventArgs args)
		{
			PageNum = HyperPager1.CurrentPageIndex;
			PopulateSpool();
		}
		private void btnClear_Click(object sender, EventArgs e)
		{
			PageNum = 0;
			Refresh();
		}
		
		/// <summary>
		/// Going back to page 0 keeps the index valid when the new result has fewer pages than the
		/// current one.
		/// </summary>
		private void btnSearch_Click(object sender, EventArgs e)
		{
			PageNum = 0;
			Refresh();
		}

		/// <summary>
		/// The grid's sort key is stored (lowercased by the SortString setter) and the data
		/// reloaded, since the sort is also passed to the remote query.
		/// </summary>
		private void HyperGrid1_SortChanged(object sender, HyperGrid.SortChangedEventArgs args)
		{
			SortString = args.SortString;
			Refresh();
		}
		/// <summary>
		/// Resets every spool message, then rebuilds the cached table and grid, and shows the
		/// success text only when the reloaded total is above zero.
		/// </summary>
		private void btnReset_Click(object sender, System.EventArgs e)
		{
			RemoteWrapper.ResetAllSpoolMessages(Global.CurrentUser);

			UpdateStoredData(int.Parse(lstListLength.SelectedValue));
			PopulateSpool();

			if (TotalSpoolCount > 0)
				ResultSuccess = PageString("ResetMsg");
		}

		/// <summary>
		/// Removes each checked message by file name with an empty spool name, then reloads.
		/// </summary>
		private void btnDelete_Click(object sender, System.EventArgs e)
		{
			foreach (string msgId in HyperGrid1.CheckedRows)
			{
				RemoteWrapper.RemoveSpoolMessage(Global.CurrentUser, msgId, "");
			}

			Refresh();
		}

		/// <summary>
		/// Matches checked file names against a fresh spool list the same way as
		/// PriorityMenu_ItemClick, to get each spool name, and pushes delivery for the matches. The
		/// message again counts all checked rows.
		/// </summary>
		private void btnForce_Click(object sender, EventArgs e)
		{
			SpoolListData listData = RemoteWrapper.GetSpoolMessages(Global.CurrentUser, int.Parse(lstListLength.SelectedValue));
			SpoolMessageData[] msgs = listData.messages;
			int successes = 0;
			foreach (string msgId in HyperGrid1.CheckedRows)
			{
				foreach (SpoolMessageData msg in msgs)
				{
					if (msg.fileName == msgId)
					{
						successes++;
						RemoteWrapper.PushSpoolMessageDelivery(Global.CurrentUser, msgId, msg.spoolName);
						break;
					}
				}
			}

			string successString = string.Format(PageString("ForceMsg"), HyperGrid1.CheckedRows.Count);

			Refresh();

			// Adding success at the end because it might limit who can force
			if (successes > 0)
				ResultSuccess = successString;
		}
		#endregion
		
		/// <summary>
		/// The title, menu and grid flags are set on every request. The list options and first load
		/// happen only on the initial request, and later requests rely on view state for the chosen
		/// length and on the event handlers to reload.
		/// </summary>
		private void frmSpool_Load(object sender, System.EventArgs e)
		{
			Title = GlobalString("@Spool");

			InitializeMenu();

			this.ShowSearchRow = true;
			this.ShowGridFooter = true;
			
			if (!IsPostBack)
			{
				lstListLength.Items.Clear();
				// Each value is the row limit passed to GetSpoolMessages and is parsed as a number
				// on every reload, so values must stay numeric.
				lstListLength.Items.Add(new ListItem(String.Format(GlobalString("@NumRows"), 100), "100"));
				lstListLength.Items.Add(new ListItem(String.Format(GlobalString("@NumRows"), 200), "200"));
				lstListLength.Items.Add(new ListItem(String.Format(GlobalString("@NumRows"), 500), "500"));
				lstListLength.Items.Add(new ListItem(String.Format(GlobalString("@NumRows"), 1000), "1000"));
				lstListLength.Items.Add(new ListItem(String.Format(GlobalString("@NumRows"), 2000), "2000"));
				lstListLength.Items.Add(new ListItem(String.Format(GlobalString("@NumRows"), 3000), "3000"));
				lstListLength.Items.Add(new ListItem(String.Format(GlobalString("@NumRows"), 5000), "5000"));

				ddSearchType.Items.Clear();
				ddSearchType.Items.Add(new ListItem(PageString("Sender"), "From"));

				Refresh();
			}
		}

		#region InitializeMenu
		/// <summary>
		/// This function populates the options for the actions of each item.
		/// </summary>
		private void InitializeMenu()
		{
			RadHelperMail.Setup(PriorityMenu, this);

			RadMenuItem10.Text = GlobalString("@10Priority");
			RadMenuItem5.Text = GlobalString("@5Priority");
			RadMenuItem1.Text = GlobalString("@1Priority");
			// With enterprise functionality the priority menu joins the grid's context menu;
			// otherwise it is left out of the context menu and hidden.
			if (CustomMailPage.HasEnterpriseFunctionality)
				HyperContextMenu1.CreateMenu(HyperGrid1, new RadMenuEventHandler(PriorityMenu_ItemClick), btnForce, btnReset, btnView, btnRecipients, PriorityMenu, btnDelete);
			else
			{
				HyperContextMenu1.CreateMenu(HyperGrid1, new RadMenuEventHandler(PriorityMenu_ItemClick), btnForce, btnReset, btnView, btnRecipients, btnDelete);
				PriorityMenu.Visible = false;
			}
		}
		#endregion
		
		/// <summary>
		/// A Waiting message is split three ways: with no pending recipients it reads as delivered,
		/// then throttled is checked, then waiting. Statuses not listed fall to Status_Unknown.
		/// </summary>
		private string GetMessageStatusFriendlyStr(SpoolMessageData msg)
		{
			switch (msg.status)
			{
				case SpoolMessageStatus.SpoolExecutable:
					return PageString("Status_SpoolExecutable");

				case SpoolMessageStatus.Delay:
					return PageString("Status_Delay");

				case SpoolMessageStatus.LocalDelivery:
					return PageString("Status_Local");

				case SpoolMessageStatus.Waiting:
					if (msg.pending == 0)
						return PageString("Status_Delivered");
					else if (msg.isThrottled)
                        return PageString("Throttled");
					else
						return PageString("Status_Waiting");

				case SpoolMessageStatus.SpamCheck:
					return GlobalString("@SpamCheck");

				case SpoolMessageStatus.Writing:
					return PageString("Status_Writing");

				case SpoolMessageStatus.RemoteDelivery:
					return PageString("Status_Remote");
			
				default:
					return PageString("Status_Unknown");
			}
		}

		private int PageNum
		{
			// Defaults to page 0 when the session holds no page number.
			get{return (int)(Session["InactivePageNum"] ?? 0);}
			set{Session["InactivePageNum"] = value;}
		}

		/// <summary>
		/// Kept in view state, so it lasts only across this page's postbacks. When unset, the sort
		/// is by time in spool, longest first.
		/// </summary>
		private string SortString
		{
			get
			{
				object o = ViewState["SortString"];
				if (o != null)
					return ((string)o);
				
				return "timeinspool desc";
			}
			set
			{
				ViewState["SortString"] = value.ToLowerInvariant();
			}
		}

		private void PopulateSpool()
		{
			int maxRows = HelperClasses.Paging.Constants.Admin_MaxItemsOnPage;
			
			// When the spool service is stopped, a notice with the queued count is shown, but the
			// grid is still built from the cached table.
			if (!RemoteServers.IsSpoolRunning)
			{
				int queueCount = RemoteWrapper.GetSpoolMessageCount(Global.CurrentUser, true);
				ResultSuccess = string.Format(PageString("SpoolNotRunning"), queueCount);
			}
			HyperGrid1.SortDownImg = SkinImages + "Misc/down.gif";
			HyperGrid1.SortUpImg = SkinImages + "Misc/up.gif";
			
			HyperGrid1.SortString = SortString;
			// Columns are rebuilt on every call. The hidden url column feeds the double-click
			// callback, and the checkbox column keys checked rows by file name, which every
			// checked-row handler matches against.
			HyperGrid1.Columns.Clear();
			HGUrlColumn hgcDoubleCompose = new HGUrlColumn("url");
			HyperGrid1.Columns.Add(hgcDoubleCompose);
			HyperGrid1.DoubleClickUrlColumn = hgcDoubleCompose;
			HyperGrid1.DoubleClickCallback = "OpenMessage";
			HyperGrid1.Columns.Add(new HGCheckBoxColumn("filename"));
			HyperGrid1.AddColumn(new HGDataColumn("filename", PageString("Filename"))).EnableSorting("filename", "filename desc");
			HyperGrid1.AddColumn(new HGDataColumn("from", PageString("Sender"))).EnableSorting("from", "from desc");
			HyperGrid1.AddColumn(new HGDataColumn("sizefriendly", GlobalString("@Size"))).EnableSorting("size", "size desc");
			// The Recipients column shows "completed / total" text but sorts on the numeric
			// totalrecipients column; size and time in spool likewise sort on raw values rather
			// than their friendly text.
			HyperGrid1.AddColumn(new HGNumberColumn("deliveredratio", GlobalString("@Recipients"))).EnableSorting("totalrecipients", "totalrecipients desc");
			HGDataColumn hgdcTIS = new HGDataColumn("timeinspoolfriendly", PageString("TimeInSpool"));
			hgdcTIS.HorizontalAlign = HorizontalAlign.Center;
			hgdcTIS.EnableSorting("timeinspool", "timeinspool desc");
			HyperGrid1.AddColumn(hgdcTIS);
			HyperGrid1.AddColumn(new HGNumberColumn("deliveryattempts", PageString("DeliveryAttempts"))).EnableSorting("deliveryattempts", "deliveryattempts desc");
			HyperGrid1.AddColumn(new HGDataColumn("nextdeliveryattemptfriendly", PageString("NextDeliveryAttempt"))).EnableSorting("nextdeliveryattempt", "nextdeliveryattempt desc");
			HyperGrid1.AddColumn(new HGDataColumn("status", GlobalString("@Status"))).EnableSorting("status", "status desc");
			HyperGrid1.AddColumn(new HGDataColumn("spoolname", GlobalString("@SpoolPath"))).EnableSorting("spoolname", "spoolname desc");
			HGNumberColumn hgcPriority = new HGNumberColumn("priority", GlobalString("@Priority"));
			HyperGrid1.AddColumn(hgcPriority).EnableSorting("priority", "priority desc");
			HyperGrid1.DeleteKeyCallback = btnDelete.GetJavascriptCommand();

			// The cached table is copied so sorting and renumbering never change the session copy.
			// ToTable makes the sorted order real, so rowNum can be rewritten 0 to n-1 in that
			// order.
			DataTable dtDataView = StoredData.Copy();
			dtDataView.DefaultView.Sort = SortString;
			dtDataView = dtDataView.DefaultView.ToTable("newTable");
			for (int i = 0; i < dtDataView.Rows.Count; i++)
			{
				dtDataView.Rows[i]["rowNum"] = i;
			}
			// A page is a window on the renumbered rows: if maxRows were 50, page 2 would keep
			// rowNum 100 through 149.
			dtDataView.DefaultView.RowFilter = "rowNum >= " + PageNum * maxRows + " AND rowNum < " + (PageNum + 1) * maxRows;
			
			HyperGrid1.DataSource = dtDataView;
			HyperGrid1.DataBind();
			this.HyperPager1.HyperGridControl = HyperGrid1.ClientID;
			// Rows.Count ignores the row filter, so the pager gets the number of all loaded rows,
			// and the status text uses the same figure.
			this.HyperPager1.SetupPageLimits(maxRows, dtDataView.Rows.Count);
			this.HyperPager1.CurrentPageIndex = PageNum;

			string statusBarText = "";
			string spoolMessages = "";
			if (dtDataView.Rows.Count > 0)
				spoolMessages = String.Format(PageString("MessageCount"), dtDataView.Rows.Count.ToString(), TotalSpoolCount.ToString());
			string decludeMessages = "";
			// The declude count is fetched on every repaint, paging included.
			int decludeCount = RemoteWrapper.GetDecludeMessageCount(Global.CurrentUser, true);
			if (decludeCount > 0)
				decludeMessages = String.Format(PageString("DecludeMessageCount"), decludeCount);
			// Both counts are joined with a comma when present; with neither, the label gets a
			// non-breaking space instead of empty text.
			if (spoolMessages.Length > 0 && decludeMessages.Length > 0)
				statusBarText = spoolMessages + ", " + decludeMessages;
			else if (spoolMessages.Length > 0)
				statusBarText = spoolMessages;
			else if (decludeMessages.Length > 0)
				statusBarText = decludeMessages;
			else
				statusBarText = "&nbsp;";
			lblTotalCount.Text = statusBarText;
		}
		
		#region Refresh
		protected SpoolMessageData[] RMDs
		{
			get{return (SpoolMessageData[])Session["--spool--"];}
			set{Session["--spool--"] = value;}
		}
		
		protected void btnRefresh_Click(object sender, System.EventArgs e)
		{
			Refresh();
		}

		/// <summary>
		/// Opens the first checked message's preview (btnView) or its recipients on frmSpoolDetails
		/// (btnRecipients), with the query of the message's preview link.
		/// </summary>
		protected void btnView_Click(object sender, System.EventArgs e)
		{
			// Rows without a url (messages still being written) are skipped. Response.Redirect
			// ends the response, so only the first match in cached table order is opened. For
			// recipients, the query from '?' onward, such as "?spoolmessage=...&spoolpath=...", is
			// appended to frmSpoolDetails.aspx.
			foreach (DataRow row in StoredData.Rows)
				if (HyperGrid1.CheckedRows.Contains((string)row["filename"]) && ((string)row["url"]).Length > 0)
					Response.Redirect(sender == btnView ? (string)row["url"] : "frmSpoolDetails.aspx" + ((string)row["url"]).Substring(((string)row["url"]).IndexOf('?')));
		}

		/// <summary>
		/// The order matters: the session table must be rebuilt before PopulateSpool reads it.
		/// </summary>
		private void Refresh()
		{
			UpdateStoredData(short.Parse(lstListLength.SelectedValue));
			PopulateSpool();
		}
		protected string RefreshValue
		{
			get
			{
				object o = Session["_-_SpoolRefreshValue"];
				if (o != null)
					return ((string)o);
				
				return "0";
			}
			set{Session["_-_SpoolRefreshValue"] = value;}
		}
		private DataTable StoredData
		{
			get {return (DataTable)Session["_-_StoredSpoolData"];}
			set {Session["_-_StoredSpoolData"] = value;}
		}
		/// <summary>
		/// Read only after UpdateStoredData has stored it, since unboxing an empty session slot to
		/// int throws.
		/// </summary>
		private int TotalSpoolCount
		{
			get {return (int)Session["_-_TotalSpoolCount"];}
			set {Session["_-_TotalSpoolCount"] = value;}
		}

		/// <summary>
		/// Fetches messages using the chosen length, the sort, the search text and the lowercased
		/// "filter" query value. Each message becomes one row that holds raw values for sorting and
		/// friendly strings for display.
		/// </summary>
		private void UpdateStoredData(int maxLength)
		{
			string filter = (Request.QueryString["filter"] ?? "").ToLowerInvariant();
			SpoolListData listData = RemoteWrapper.GetSpoolMessages(Global.CurrentUser, int.Parse(lstListLength.SelectedValue), SortString, txtSearch.Text, filter);
			SpoolMessageData[] msgs = listData.messages;

			DataTable dt = new DataTable();
			dt.Columns.Add("creationdate", typeof(System.DateTime));
			dt.Columns.Add("timeinspool", typeof(System.TimeSpan));
			dt.Columns.Add("timeinspoolfriendly", typeof(string));
			dt.Columns.Add("from", typeof(string));
			dt.Columns.Add("deliveryattempts", typeof(int));
			dt.Columns.Add("filename", typeof(string));
			dt.Columns.Add("spoolname", typeof(string));
			dt.Columns.Add("spoolpath", typeof(string));
			dt.Columns.Add("status", typeof(string));
			dt.Columns.Add("nextdeliveryattempt", typeof(DateTime));
			dt.Columns.Add("nextdeliveryattemptfriendly", typeof(string));
			dt.Columns.Add("pending", typeof(int));
			dt.Columns.Add("size", typeof(int));
			dt.Columns.Add("sizefriendly", typeof(string));
			dt.Columns.Add("deliveredratio", typeof(string));
			dt.Columns.Add("completed", typeof(int));
			dt.Columns.Add("totalrecipients", typeof(int));
			dt.Columns.Add("priority", typeof(int));
			dt.Columns.Add("url", typeof(string));
			dt.Columns.Add("rownum", typeof(int));

			// One timestamp is taken for all rows, so every time in spool is measured from the
			// same moment.
			DateTime dtCurrent = DateTime.Now;
			int rowNum = 0;
			foreach (SpoolMessageData msg in msgs)
			{
				DataRow row = dt.NewRow();
				row["rownum"] = rowNum++;
				row["completed"] = msg.completed;
				TimeSpan tsTimeInSpool = dtCurrent - msg.creationDate;
				row["timeinspool"] = tsTimeInSpool;
				// Total hours are used so queues older than a day keep counting up, so 26.5 hours
				// shows as 26:30:00; the hours are truncated, so 1.75 hours shows as 1:45:00.
				row["timeinspoolfriendly"] = String.Format("{0:n0}:{1:00}:{2:00}", Math.Floor(tsTimeInSpool.TotalHours), tsTimeInSpool.Minutes, tsTimeInSpool.Seconds);
				row["from"] = msg.from;
				row["creationdate"] = msg.creationDate;
				row["deliveryattempts"] = msg.deliveryAttempts;
				row["filename"] = msg.fileName;
				row["priority"] = msg.priority;
				// spoolname keeps the last path segment, so "D:\Spool\Sub" gives "Sub"; spoolpath
				// keeps the whole path with its backslashes doubled.
				int iSlashIdx = msg.spoolName.LastIndexOf('\\');
				if (iSlashIdx == -1)
					row["spoolname"] = msg.spoolName.Trim('\\');
				else
					row["spoolname"] = msg.spoolName.Substring(iSlashIdx).Trim('\\');
				row["spoolpath"] = msg.spoolName.Replace("\\", "\\\\");
				row["status"] = GetMessageStatusFriendlyStr(msg);
				row["nextdeliveryattempt"] = msg.nextDeliveryAttempt;
				// Messages still being written get no url, which hides them from btnView_Click,
				// and show "-" for the next attempt.
				if (msg.status == SpoolMessageStatus.Writing)
				{
					row["url"] = "";
					row["nextdeliveryattemptfriendly"] = "-";
				}
				else
				{
					string url = EvbeDex.Web.WebPath.VirtualAppPath + "Main/frmPreview.aspx?spoolmessage=" + msg.fileName + "&spoolpath=" + msg.spoolName.Replace("\\", "\\\\");
					row["url"] = url;
					// The next attempt date is shown only while recipients are pending.
					row["nextdeliveryattemptfriendly"] = (msg.pending > 0 ? msg.nextDeliveryAttempt.ToShortDateString() + " " + msg.nextDeliveryAttempt.ToShortTimeString().ToLower() : "-");
				}
				row["pending"] = msg.pending;
				row["size"] = msg.size;
				row["sizefriendly"] = Utility.GetStatsString(msg.size, GlobalString("@KB"));
				row["totalrecipients"] = msg.TotalRecipients;
				// For example, 3 completed of 5 recipients gives "3 / 5".
				row["deliveredratio"] = string.Format("{0} / {1}", msg.completed, msg.TotalRecipients);

				dt.Rows.Add(row);
			}

			StoredData = dt;
			
			// The total comes from a separate count call that does not take the list length.
			TotalSpoolCount = RemoteWrapper.GetSpoolMessageCount(Global.CurrentUser, true);
		}
		#endregion
	}
}
