/*
 * Shows the current online sessions as a grid that can be searched, sorted and paged, with the
 * search text, column, page number and sort order kept in session state across postbacks.
 * GenerateGrid fetches every matching row, sorts them through a DataView, numbers them, and then
 * filters the view down to the current page. The end-session and disable handlers parse each
 * checked row key, which has the form ip|user|type|impersonating. Each handler first checks every
 * selected row and refuses the whole action if any row is protected, then acts on each eligible
 * row. EndSessions marks web sessions with a cache entry and kills matching IMAP sessions through
 * the remote wrapper.
 */
using System.Collections.Generic;
using System.Data;
using System.Web.UI;
using System.Web.UI.WebControls;
using EvbeDex.HyperControls;
using EvbeDex.ZallaLio.Remoting;
using EvbeDex.Web.Controls;
using EvbeDex.Web;
using QualeLio.HelperClasses;
using QualeLio.HelperClasses.Paging;

namespace QualeLio.SystemAdmin
{
    public class frmOnlineUsers : CustomPage
    {
        protected ButtonBarIcon EndSessionButton;
        protected ButtonBarIcon DisableButton;
        protected ButtonBarIcon btnShowHideSearchBar;
        protected ButtonBarIcon GetReportButton;
        protected GlobalizedLabel lblSearch;
        protected TextBox txtSearchString;
        protected DropDownList lstColumn;
        protected ButtonBarIcon btnGo;
        protected ButtonBarIcon btnClear;
        protected UpdatePanel UpdatePanel2;
        protected HyperPager HyperPager1;
        protected HyperContextMenu HyperContextMenu1;
        protected UpdatePanel UpdatePanel1;
        protected HyperGrid HyperGrid1;

        /// <summary>
        /// Returns an empty string when nothing is stored. It is read only to restore the dropdown
        /// on the first request.
        /// </summary>
        private string ColumnChoice
        {
            get
            {
                if (Session["LastOUSearchColString"] == null) return string.Empty;
                return (string)Session["LastOUSearchColString"];
            }
            set { Session["LastOUSearchColString"] = value; }
        }

        private string SearchString
        {
            get
            {
                if (Session["LastOUSearchStrString"] == null) return string.Empty;
                return (string) Session["LastOUSearchStrString"];
            }
            set { Session["LastOUSearchStrString"] = value; }
        }

        /// <summary>
        /// The page index is zero-based, as the rowNum filter in GenerateGrid shows, and defaults
        /// to 0 when nothing is stored.
        /// </summary>
        private int PageNum
        {
            get { return (int) (Session["OnlineUsersPageNum"] ?? 0); }
            set { Session["OnlineUsersPageNum"] = value; }
        }

        /// <summary>
        /// This is a DataView sort expression that defaults to "Username asc". It is also passed to
        /// the grid so the grid can show the sort arrows.
        /// </summary>
        private string SortString
        {
            get
            {
                if (Session["LastOnlineUsersSortString"] == null)
                    return "Username asc";
                return (string)Session["LastOnlineUsersSortString"];
            }
            set { Session["LastOnlineUsersSortString"] = value; }
        }

        #region Event Handlers
        /// <summary>
        /// The handlers are wired before base.OnInit, so they are in place before postback events
        /// are raised.
        /// </summary>
        protected override void OnInit(System.EventArgs e)
        {
            GetReportButton.Click += GetReportButton_Click;
            btnGo.Click += btnGo_Click;
            btnClear.Click += btnClear_Click;
            EndSessionButton.Click += EndSessionButton_Click;
            DisableButton.Click += DisableButton_Click;
            HyperGrid1.RegenerateGrid += HyperGrid1_RegenerateGrid;
            HyperGrid1.SortChanged += HyperGrid1_SortChanged;
            base.OnInit(e);
        }

        protected void Page_Load(object sender, System.EventArgs e)
        {
            HyperContextMenu1.CreateMenu(HyperGrid1, null, new object[] {EndSessionButton, DisableButton});

            // Pressing Enter in the search box or the column dropdown triggers the same postback
            // as the Go button. The attributes are added again on every request.
            txtSearchString.Attributes.Add("OnKeyPress", "return EnterHandler(event, function(){" + ClientScript.GetPostBackEventReference(btnGo, "") + "});");
            lstColumn.Attributes.Add("OnKeyPress", "return EnterHandler(event, function(){" + ClientScript.GetPostBackEventReference(btnGo, "") + "});");

            // The dropdown items are added only on the first request and persist through view
            // state afterwards. The stored search is restored into the controls before the first
            // bind.
            if (!IsPostBack)
            {
                lstColumn.Items.Add(new ListItem(GlobalString("@AllFields"), "All"));
                lstColumn.Items.Add(new ListItem(GlobalString("@Username"), "Username"));
                lstColumn.Items.Add(new ListItem(GlobalString("@Type"), "Type"));
                lstColumn.Items.Add(new ListItem(GlobalString("@IPAddress"), "IP"));
                txtSearchString.Text = SearchString;
                lstColumn.SelectedValue = ColumnChoice;
                GenerateGrid();
            }
        }

        private void GenerateGrid()
        {
            // This is the page size, used both for the pager limits and for the rowNum window
            // below.
            int maxItems = Constants.Admin_MaxItemsOnPage;
            ShowGridFooter = true;

            HyperGrid1.Columns.Clear();
            HyperGrid1.SortString = SortString;
            HyperGrid1.SortDownImg = SkinImages + "Misc/down.gif";
            HyperGrid1.SortUpImg = SkinImages + "Misc/up.gif";
            HyperGrid1.AddColumn(new HGCheckBoxColumn("Identifier"));
            var col = new HGDataColumn("Username", GlobalString("@User"));
            col.EnableSorting("Username", "Username desc", "Username desc");
            HyperGrid1.AddColumn(col);
            col = new HGDataColumn("Type", GlobalString("@Type"));
            col.EnableSorting("Type", "Type desc");
            HyperGrid1.AddColumn(col);
            col = new HGDataColumn("IP", GlobalString("@IPAddress"));
            col.EnableSorting("IP", "IP desc");
            HyperGrid1.AddColumn(col);
            // The column shows StartDate but sorts on StartDateTicks, so the order follows the
            // underlying time rather than the displayed text. Duration works the same way with
            // DurationTicks.
            col = new HGDataColumn("StartDate", GlobalString("@StartDate"));
            col.EnableSorting("StartDateTicks", "StartDateTicks desc");
            HyperGrid1.AddColumn(col);
            
            col = new HGDataColumn();
            col.HorizontalAlign = HorizontalAlign.Center;
            col.DataField = "Duration";
            col.HeaderText = GlobalString("@Duration");
            col.EnableSorting("DurationTicks", "DurationTicks desc", "DurationTicks desc");
            HyperGrid1.AddColumn(col);

            var table = new DataTable();
            // Passing two empty strings fetches all sessions. Otherwise the dropdown's current
            // value names the column that SearchString is matched against.
            if (SearchString == string.Empty || SearchString == "")
            {
                table = QualeLio.Reports.DataQueries._Predefined.GetOnlineUsers("", "");
            }
            else
            {
                table = QualeLio.Reports.DataQueries._Predefined.GetOnlineUsers(lstColumn.SelectedValue, SearchString);
            }
            HyperPager1.HyperGridControl = HyperGrid1.ClientID;
            // The page limits come from the total row count, before the page filter is applied.
            HyperPager1.SetupPageLimits(maxItems, table.Rows.Count);
            HyperPager1.CurrentPageIndex = PageNum;
            table.DefaultView.Sort = SortString;
            // ToTable copies the rows in sorted order, so the rowNum values written next follow
            // sorted position. The result must contain a rowNum column for the assignment to
            // succeed.
            table = table.DefaultView.ToTable("newTable");
            for (var i = 0; i < table.Rows.Count; i++)
            {
                table.Rows[i]["rowNum"] = i;
            }
            // This keeps only the current page. With 25 items per page and PageNum 2, the filter
            // is "rowNum >= 50 AND rowNum < 75".
            table.DefaultView.RowFilter = "rowNum >= " + (PageNum * maxItems) + " AND rowNum < " + ((PageNum + 1) * maxItems);
            HyperGrid1.DataSource = table;
            HyperGrid1.DataBind();
        }

        protected void btnGo_Click(object sender, System.EventArgs e)
        {
            // The page is reset to 0 so that a narrower result doesn't open on a page beyond its
            // end.
            SearchString = txtSearchString.Text.Trim();
            ColumnChoice = lstColumn.SelectedValue;
            PageNum = 0;
            GenerateGrid();
        }

        protected void btnClear_Click(object sender, System.EventArgs e)
        {
            SearchString = "";
            ColumnChoice = "All";
            GenerateGrid();
        }

        protected void HyperGrid1_RegenerateGrid(object sender, System.EventArgs e)
        {
            // The pager's new index is copied into session state before the rebuild, so the next
            // GenerateGrid call shows that page.
            PageNum = HyperPager1.CurrentPageIndex;
            GenerateGrid();
        }

        protected void GetReportButton_Click(object sender, System.EventArgs e)
        {
            GenerateGrid();
        }

        protected void HyperGrid1_SortChanged(object sender, HyperGrid.SortChangedEventArgs args)
        {
            // The new expression is stored so that later rebuilds and visits keep the same order.
            SortString = args.SortString;
            GenerateGrid();
        }

        protected void EndSessionButton_Click(object sender, System.EventArgs e)
        {
            // In the first pass, one protected row cancels the whole action. A row is protected
            // when its user is "system administrator" in any case or it is impersonating. Keys
            // with fewer than four parts are skipped, and bool.Parse throws if the fourth part is
            // not true or false.
            bool canEndSessions = true;
            foreach (var value in HyperGrid1.CheckedRows)
            {
                string[] tok = value.Split(new[] {'|'});
                if (tok.Length >= 4)
                {
                    string user = tok[1];
                    bool isImpersonating = bool.Parse(tok[3]);
                    if (user.ToLowerInvariant() == "system administrator" || isImpersonating)
                    {
                        ResultFailure = PageString("ErrorEndSelf");
                        canEndSessions = false;
                        break;
                    }
                }
            }

            if (canEndSessions)
            {
                bool didEndSessions = false;
                foreach (var value in HyperGrid1.CheckedRows)
                {
                    string[] tok = value.Split(new[] { '|' });
                    if (tok.Length >= 4)
                    {
                        string ipAddress = tok[0];
                        string user = tok[1];
                        string type = tok[2];
                        bool isImpersonating = bool.Parse(tok[3]);
                        // Anonymous rows are skipped here without an error. The success message
                        // appears only when at least one session was actually ended.
                        if (user.ToLowerInvariant() != "system administrator" && user.ToLowerInvariant() != "anonymous" && !isImpersonating)
                        {
                            EndSessions(ipAddress, user, type);
                            didEndSessions = true;
                        }
                    }
                }
                if (didEndSessions)
                {
                    ResultSuccess = PageString("SuccessSession");
                }
            }
            GenerateGrid();
        }

        protected void DisableButton_Click(object sender, System.EventArgs e)
        {
            bool canDisable = true;
            foreach (var value in HyperGrid1.CheckedRows)
            {
                string[] tok = value.Split(new[] { '|' });
                if (tok.Length >= 4)
                {
                    string user = tok[1];
                    bool isImpersonating = bool.Parse(tok[3]);
                    // The same check as for ending sessions, plus domain administrators. GetUser
                    // is called remotely for every checked row, and again in the second pass.
                    if (user.ToLowerInvariant() == "system administrator" || RemoteWrapper.GetUser(Global.CurrentUser, user).securityFlags.IsDomainAdmin || isImpersonating)
                    {
                        ResultFailure = string.Format(PageString("ErrorDisableDomain"));
                        canDisable = false;
                        break;
                    }
                }
            }

            if (canDisable)
            {
                bool didDisable = false;
                foreach (var value in HyperGrid1.CheckedRows)
                {
                    string[] tok = value.Split(new[] {'|'});
                    if (tok.Length >= 4)
                    {
                        string ipAddress = tok[0];
                        string user = tok[1];
                        string type = tok[2];
                        bool isImpersonating = bool.Parse(tok[3]);
                        if (user.ToLowerInvariant() != "system administrator" && user.ToLowerInvariant() != "anonymous" && !RemoteWrapper.GetUser(Global.CurrentUser, user).securityFlags.IsDomainAdmin && !isImpersonating)
                        {
                            // Disabling ends the user's sessions first and then sets isEnabled to
                            // false in that user's mail settings.
                            EndSessions(ipAddress, user, type);
                            UserMailSettingsData settings = RemoteWrapper.GetUsersMailSettings(Global.CurrentUser, user);
                            settings.isEnabled = false;
                            RemoteWrapper.SetUsersMailSettings(Global.CurrentUser, user, settings);
                            didDisable = true;
                        }
                    }
                }
                if (didDisable)
                {
                    ResultSuccess = PageString("SuccessDisable");
                }
            }
            GenerateGrid();
        }
        #endregion

        #region Non-Event Methods
        /// <summary>
        /// The type decides which part acts. "web" can only match the cache step and "imap" can
        /// only match the kill loop, both compared without regard to case.
        /// </summary>
        private static void EndSessions(string ipAddress, string user, string type)
        {
            List<QualeLio.HelperClasses.LoggedInUserInfo> webUsers = Global.GetOnlineUsers();
            string cacheItem = string.Empty;
            foreach (QualeLio.HelperClasses.LoggedInUserInfo userInfo in webUsers)
            {
                // Only the first non-impersonating web session that matches both the IP and the
                // email address, ignoring case, produces a cache key.
                if (userInfo.ipAddress.ToLowerInvariant() == ipAddress.ToLowerInvariant() && userInfo.emailAddress.ToLowerInvariant() == user.ToLowerInvariant() && (type.ToLowerInvariant() == "web" && !userInfo.isImpersonating))
                {
                    cacheItem = "EndUserSession:" + userInfo.emailAddress + ":" + userInfo.ipAddress;
                    break;
                }
            }
            // An existing entry is left alone, so ending the same session again does not extend
            // its 30-minute lifetime.
            if (UserCache.GetCachedItem(cacheItem) == null)
            {
                UserCache.CacheItem(cacheItem, "true", new System.TimeSpan(0, 30, 0));
            }

            EvbeDex.ZallaLio.Remoting.LoggedInUserInfo[] imapUserInfo = RemoteWrapper.GetImapLoggedInUsers(Global.CurrentUser);
            // Unlike the web step, every IMAP session that matches the IP and email address is
            // killed, not just the first one.
            foreach (EvbeDex.ZallaLio.Remoting.LoggedInUserInfo userInfo in imapUserInfo)
            {
                if (userInfo.ipAddress.ToLowerInvariant() == ipAddress.ToLowerInvariant() && userInfo.emailAddress.ToLowerInvariant() == user.ToLowerInvariant() && type.ToLowerInvariant() == "imap")
                {
                    RemoteWrapper.KillImapSession(Global.CurrentUser, userInfo.sessionId);
                }
            }
        }
        #endregion
    }
}
