/*
 * Admin page that lists domains in a paged, sortable grid and supports searching, deleting and
 * impersonating a domain. The search text, sort expression and page number live in session, so
 * they survive postbacks and later visits. The search, clear, sort, delete and regenerate handlers
 * each update those values and then call LoadDomains. LoadDomains rebuilds the grid columns and a
 * DataTable on every call, sorts the table by SortString, numbers its rows and filters it down to
 * the current page. Impersonation is requested through the query string on the first load: it logs
 * in as the domain's primary admin, making the first domain admin primary if none is set, and then
 * redirects.
 */
namespace QualeLio.SystemAdmin
{
    using System;
    using System.Data;
    using System.Drawing;
    using System.Web;
    using System.Web.UI;
    using System.Web.UI.HtmlControls;
    using System.Web.UI.WebControls;
    using System.Collections.Generic;

    using EvbeDex.ZallaLio.Remoting;
    using EvbeDex.Web.Controls;

    using Telerik.WebControls;

    using EvbeDex.HyperControls;
    using EvbeDex.Web;
    using QualeLio.HelperClasses.Paging;


    public class frmDomains : QualeLio.HelperClasses.CustomPage
    {
        #region Web Controls

        protected ButtonBarIcon AddDomainImageButton;
        protected ButtonBarEditIcon btnEdit;
        protected RadMenu ManageMenu;
        protected RadMenuItem RadMenuItem9;
        protected RadMenuItem RadMenuItem2;
        protected RadMenuItem RadMenuItem3;
        protected RadMenuItem RadMenuItem4;
        protected RadMenuItem RadMenuItem13;
        protected RadMenuItem Sep;
        protected RadMenuItem RadMenuItem11;
        protected RadMenuItem RadMenuItem12;
        protected RadMenuItem RadMenuItem8;
        protected RadMenuItem RadMenuItem10;
        protected ButtonBarDeleteIcon btnDelete;
        protected RadMenu ImpersonateMenu;
        protected RadMenuItem RadMenuItem1;
        protected RadMenuItem RadMenuItem5;
        protected RadMenuItem RadMenuItem6;
        protected EvbeDex.Web.Controls.GlobalizedLabel lblSearch;
        protected System.Web.UI.WebControls.TextBox txtSearchString;
        protected ButtonBarIcon btnGo;
        protected ButtonBarIcon btnClear;
        protected HyperContextMenu HyperContextMenu1;
        protected System.Web.UI.UpdatePanel UpdatePanel1;
        protected HyperGrid HyperGrid1;
        protected System.Web.UI.UpdatePanel UpdatePanel2;
        protected HyperPager HyperPager1;
        protected System.Web.UI.UpdatePanel UpdatePanel3;
        protected System.Web.UI.WebControls.Label CounterLabel;
        #endregion

        #region Public Properties
        
        /// <summary>
        /// Gets the select one item message
        /// </summary>
        public string SelectOneItem
        {
            get
            {
                // The localized text is looked up on every read and is not cached.
                return GlobalString("@EditNoSelectionErrorText");
            }
        }

        /// <summary>
        /// Gets the no multiple items message
        /// </summary>
        public string NoMultipleItems
        {
            get
            {
                return GlobalString("@EditErrorText");
            }
        }
        #endregion
        #region Initialization Code


        protected override void OnInit(EventArgs e)
        {
            this.Load += new System.EventHandler(this.frmDomains_Load);
            btnClear.Click += new EventHandler(btnClear_Click);
            btnGo.Click += new EventHandler(btnGo_Click);
            btnDelete.Click += new EventHandler(btnDelete_Click);
            HyperGrid1.RegenerateGrid += new HyperGrid.RegenerateGridEventHandler(HyperGrid1_RegenerateGrid);
            HyperGrid1.SortChanged += new HyperGrid.SortChangedEventHandler(HyperGrid1_SortChanged);
            base.OnInit(e);
        }

        private void HyperGrid1_SortChanged(object sender, HyperGrid.SortChangedEventArgs args)
        {
            // The new sort is stored in session before reloading, because LoadDomains reads it
            // through SortString; the saved page number is left as it was.
            SortString = args.SortString;
            LoadDomains();
        }

        private void btnDelete_Click(object sender, EventArgs e)
        {
            // Every checked row value is passed to DeleteDomain, and the grid is reloaded once
            // after all deletions.
            foreach (string d in HyperGrid1.CheckedRows)
            {
                DeleteDomain(d);
            }
            LoadDomains();
        }

        private void HyperGrid1_RegenerateGrid(object sender, EventArgs args)
        {
            // The pager's current page is saved first, so the row filter in LoadDomains shows the
            // page the user moved to.
            SavedPageNum = HyperPager1.CurrentPageIndex;
            LoadDomains();
        }

        #endregion

        #region Event Handling

        private void frmDomains_Load(object sender, System.EventArgs e)
        {
            // In the lite version two entries are removed from the Manage submenu on every load.
            if (QualeLio.HelperClasses.Licensing.Licensing.IsLiteVersion)
            {
                RadMenuItem9.Items.Remove(RadMenuItem4);
                RadMenuItem9.Items.Remove(RadMenuItem12);
            }

            Title = GlobalString("@Domains");
            // Pressing Enter in the search box triggers a postback aimed at btnGo through the
            // client-side EnterHandler.
            txtSearchString.Attributes.Add("OnKeyPress", "return EnterHandler(event, function(){" + Page.ClientScript.GetPostBackEventReference(btnGo, "") + "});");

            HyperContextMenu1.CreateMenu(HyperGrid1, null, btnEdit, ManageMenu, ImpersonateMenu, btnDelete);

            ShowGridFooter = true;
            ShowSearchRow = true;
            QualeLio.HelperClasses.RadHelperMail.Setup(ManageMenu, this);
            QualeLio.HelperClasses.RadHelperMail.Setup(ImpersonateMenu, this);
            // Runs on postbacks too, so the limit warning stays shown while that query-string flag
            // is present.
            ShowWarnings();
            // First request only: the last search and page are restored from session. An
            // impersonation request is handled before the list loads; when it succeeds, its
            // redirect ends the request.
            if (!IsPostBack)
            {
                txtSearchString.Text = SearchString;
                if (!string.IsNullOrEmpty(Request.QueryString["ImpersonateDomain"]))
                    ImpersonateDomain(Request.QueryString["ImpersonateDomain"]);

                HyperPager1.CurrentPageIndex = SavedPageNum;
                LoadDomains();
            }

            // When the posted event target equals this client ID, the search handler is called
            // directly.
            if (Request.Form["__EVENTTARGET"] == "ctl00_SPH_btnGo")
            {
                btnGo_Click(null, null);
            }
        }

        /// <summary>
        /// Shows any session warnings to the user
        /// </summary>
        private void ShowWarnings()
        {
            if (Request.QueryString["limitexceeded"] != null)
            {
                ResultFailure = PageString("NoMoreDomains");
            }
        }

        private void btnGo_Click(object sender, System.EventArgs e)
        {
            // A new search resets both the session page and the pager to 0, so the row filter
            // never starts past the end of a smaller result set.
            SearchString = txtSearchString.Text.Trim();
            SavedPageNum = 0;
            HyperPager1.CurrentPageIndex = 0;
            LoadDomains();
        }

        private void btnClear_Click(object sender, System.EventArgs e)
        {
            SearchString = string.Empty;
            SavedPageNum = 0;
            HyperPager1.CurrentPageIndex = 0;
            LoadDomains();
        }

        #endregion

        #region Helper methods

        private void ImpersonateDomain(string impDomain)
        {
            // A missing or disabled domain shows an error and reloads the list instead of
            // impersonating.
            DomainSettingsData ds = HelperClasses.RemoteWrapper.GetDomainSettings(Global.CurrentAdmin, impDomain);
            if (ds == null || !ds.isEnabled)
            {
                ResultFailure = PageString("ErrorDisabled");
                LoadDomains();
                return;
            }

            UserData primaryAdmin = HelperClasses.RemoteWrapper.GetPrimaryDomainAdmin(Global.CurrentUser, impDomain);
            // When no primary admin is recorded, the first user flagged as domain admin is used
            // and stored as primary, so later impersonations find it directly.
            if (primaryAdmin.Equals(UserData.Empty))
            {
                primaryAdmin = GetFirstDomainAdmin(impDomain);
                if (primaryAdmin.Equals(UserData.Empty))
                {
                    ResultFailure = PageString("ErrorNoDomainAdmin");
                    LoadDomains();
                    return;
                }
                HelperClasses.RemoteWrapper.SetPrimaryDomainAdmin(Global.CurrentUser, impDomain, primaryAdmin.userName);
            }

            // The cached address book is cleared before Global.CurrentUser is switched, so it is
            // not carried over to the impersonated login.
            Global.UserAddressBook = null;  // reset Address book
            Global.CurrentUser = QualeLio.Login.login(primaryAdmin.EmailAddress, primaryAdmin.password);


            string page = Request.QueryString["page"] ?? string.Empty;
            // the page is a path inside the application, so it never starts a new host or root
            while (page.Length > 0 && (page[0] == '/' || page[0] == '\\' || char.IsWhiteSpace(page[0]) || char.IsControl(page[0])))
                page = page.Substring(1);
            // Example: "frmX.aspx?a=1" gets "&impersonating=true" appended, while "frmX.aspx" gets
            // "?impersonating=true".
            string impersonateMode = "impersonating=true";
            if (page.Contains("?"))
                impersonateMode = "&" + impersonateMode;
            else
                impersonateMode = "?" + impersonateMode;
                

            // Records the impersonated domain so LoadDomains can preselect its row; LoadDomains
            // clears it after one read.
            Session["SelectedDomain"] = Global.CurrentUser.domain;

            // Passing true ends the current request after the redirect.
            Response.Redirect(WebPath.VirtualAppPath + page + impersonateMode, true);

        }

        private void DeleteDomain(string delDomain)
        {
            try
            {
                bool deleteAll = true;
                // Users are listed before the domain is deleted, because their email addresses are
                // matched against spell-check file names afterwards.
                UserData[] deletedUsers = HelperClasses.RemoteWrapper.ListUsers(Global.CurrentUser, delDomain);
                HelperClasses.RemoteWrapper.DeleteDomain(Global.CurrentUser, delDomain, deleteAll);
                string spellCheckPath = WebPath.PhysicalSpellPath;
                if (System.IO.Directory.Exists(spellCheckPath))
                {
                    string[] files = System.IO.Directory.GetFiles(spellCheckPath);
                    foreach (UserData ud in deletedUsers)
                    {
                        foreach (string fileName in files)
                        {
                            // For each user, only the first file whose full path contains the
                            // email address is deleted, and then the inner loop stops.
                            if (fileName.Contains(ud.EmailAddress))
                            {
                                System.IO.File.Delete(fileName);
                                break;
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                ResultFailure = PageString("ErrorDeleteFailed");
                HelperClasses.Utility.LogError(ex, "Domain Deletion Failed: " + delDomain);
            }



            // This runs whether or not deletion succeeded, so the next quick-stats read does not
            // come from that cache entry.
            HttpContext.Current.Cache.Remove("SystemAdminQuickStats"); // get rid of quick stats cache
        }

        /// <summary>
        /// Returns UserData.Empty when no user carries the domain-admin flag; callers test for this
        /// with Equals.
        /// </summary>
        private UserData GetFirstDomainAdmin(string domain)
        {
            UserData[] users = HelperClasses.RemoteWrapper.ListUsers(Global.CurrentUser, domain);
            foreach (UserData ud in users)
            {
                if (ud.securityFlags.IsDomainAdmin)
                    return ud;
            }

            return UserData.Empty;
        }
        #endregion

        /// <summary>
        /// Defaults to "name asc". The value is both given to the grid and used as the DataView
        /// sort, so it must name a column of the results table.
        /// </summary>
        public string SortString
        {
            get
            {
                if (Session["DomainsSortString"] != null)
                {
                    return Session["DomainsSortString"] as string;
                }
                else
                {
                    return "name asc";
                }
            }
            set
            {
                Session["DomainsSortString"] = value;
            }
        }


        #region Table Display Logic

        private void LoadDomains()
        {
            // Page size used both for the pager limits and for the rowNum filter window.
            int maxItems = HelperClasses.Paging.Constants.Admin_MaxItemsOnPage;

            List<DomainData> domains;
            if (string.IsNullOrEmpty(SearchString))
                domains = new List<DomainData>(HelperClasses.RemoteWrapper.ListDomains(Global.CurrentAdmin));
            else
                domains = new List<DomainData>(HelperClasses.RemoteWrapper.ListDomains(Global.CurrentAdmin, SearchString));

            // The index i used below to preselect a row refers to this order, not to the later
            // DataView sort.
            domains.Sort();

            HyperGrid1.SortDownImg = SkinImages + "Misc/down.gif";
            HyperGrid1.SortUpImg = SkinImages + "Misc/up.gif";

            HyperGrid1.SortString = SortString;
            try
            {
                HyperGrid1.Columns.Clear();
                HyperGrid1.Columns.Add(new HGCheckBoxColumn("name"));
                HyperGrid1.AddColumn(new HGImageColumn("imgLink", SkinImages + "16x16/{0}")).CssClass = "SmallImage";
                HyperGrid1.AddColumn(new HGDataColumn("name", GlobalString("@DomainName"))).EnableSorting("name asc", "name desc");
                // The column shows the formatted "size" text but sorts on the numeric realSize
                // column, so sizes order by value and not as strings.
                HyperGrid1.AddColumn(new HGNumberColumn("size", GlobalString("@Size"))).EnableSorting("realsize asc", "realsize desc", "realsize desc");
                HyperGrid1.Columns[HyperGrid1.Columns.Count - 1].HorizontalAlign = HorizontalAlign.Right;
                HyperGrid1.Columns[HyperGrid1.Columns.Count - 1].CssClass = "FixedWidth";
                HyperGrid1.AddColumn(new HGNumberColumn("users", GlobalString("@Users"))).EnableSorting("users asc", "users desc", "users desc");
                HyperGrid1.Columns[HyperGrid1.Columns.Count - 1].HorizontalAlign = HorizontalAlign.Center;
                HyperGrid1.Columns[HyperGrid1.Columns.Count - 1].CssClass = "FixedWidth";
                HyperGrid1.AddColumn(new HGNumberColumn("aliases", GlobalString("@Aliases"))).EnableSorting("aliases asc", "aliases desc", "aliases desc");
                HyperGrid1.Columns[HyperGrid1.Columns.Count - 1].HorizontalAlign = HorizontalAlign.Center;
                HyperGrid1.Columns[HyperGrid1.Columns.Count - 1].CssClass = "FixedWidth";
                HyperGrid1.AddColumn(new HGNumberColumn("lists", GlobalString("@MailingLists"))).EnableSorting("lists asc", "lists desc", "lists desc");
                HyperGrid1.Columns[HyperGrid1.Columns.Count - 1].HorizontalAlign = HorizontalAlign.Center;
                HyperGrid1.Columns[HyperGrid1.Columns.Count - 1].CssClass = "FixedWidth";
                HGUrlColumn urlColumn = new HGUrlColumn("editURL");
                HyperGrid1.Columns.Add(urlColumn);
                HyperGrid1.DoubleClickUrlColumn = urlColumn;
                HyperGrid1.DeleteKeyCallback = btnDelete.GetJavascriptCommand();

                DataTable resultsTable = new DataTable();
                resultsTable.Columns.Add("imgLink");
                resultsTable.Columns.Add("users", typeof(int));
                resultsTable.Columns.Add("aliases", typeof(int));
                resultsTable.Columns.Add("lists", typeof(int));
                resultsTable.Columns.Add("size");
                resultsTable.Columns.Add("realSize", typeof(long));
                resultsTable.Columns.Add("editURL");
                resultsTable.Columns.Add("rowNum", typeof(int));
                resultsTable.Columns.Add("name");

                // Read once and cleared at once, so the preselection happens only on the first
                // load after impersonation.
                string selectedDomain = Session["SelectedDomain"] as string;
                Session["SelectedDomain"] = null;



                for (int i = 0; i < domains.Count; i++)
                {
                    DomainData dd = domains[i];

                    // Only "disabled" has an effect, skipping enabled domains; other filter values
                    // show every domain.
                    if (!string.IsNullOrEmpty(Request.QueryString["filter"]))
                    {
                        switch (Request.QueryString["filter"].ToLowerInvariant())
                        {
                            case "disabled":
                                if (dd.IsEnabled)
                                    continue;
                                break;
                        }
                    }

                    DataRow dr = resultsTable.NewRow();

                    if ((selectedDomain != null) && (String.Compare(selectedDomain, dd.name, true) == 0))
                    {
                        selectedDomain = null; // don't need this anymore...
                        // Converts the list index into a page-relative index: with 25 items a
                        // page, i = 27 on page 1 gives 2.
                        HyperGrid1.SelectedIndex = i - (SavedPageNum * maxItems);
                    }

                    if (dd.IsEnabled)
                    {
                        dr["imgLink"] = "openstatus.gif";
                    }
                    else 
                    {
                        dr["imgLink"] = "closedstatus.gif";
                    }

                    dr["users"] = dd.UserCount;
                    dr["aliases"] = dd.AliasCount;
                    dr["lists"] = dd.ListCount;
                    // realSize holds kilobytes and the text holds whole megabytes: a Size of
                    // 5,242,880 gives 5120 and 5 followed by the MB label.
                    dr["realSize"] = dd.Size / 1024;
                    dr["size"] = (dd.Size / 1024 / 1024).ToString("N0") + " " + GlobalString("@MB");
                    // The domain name is URL-encoded so names with reserved characters survive in
                    // the query string used by the double-click column.
                    dr["editURL"] = String.Format("frmDomain.aspx?domain={0}", HttpUtility.UrlEncode(dd.name));
                    dr["name"] = dd.name;
                   
                    
                    resultsTable.Rows.Add(dr);
                }

                HyperPager1.HyperGridControl = HyperGrid1.ClientID;
                // Page limits are based on the row count after the disabled filter and before
                // paging.
                HyperPager1.SetupPageLimits(maxItems, resultsTable.Rows.Count); 

                // ToTable copies the rows in sorted order, so rowNum numbers the sorted sequence;
                // the filter then keeps one page, for example rows 50 to 74 on page 2 with 25
                // items a page.
                resultsTable.DefaultView.Sort = SortString;
                resultsTable = resultsTable.DefaultView.ToTable("newTable");
                for (int i = 0; i < resultsTable.Rows.Count; i++) {
                    resultsTable.Rows[i]["rowNum"] = i;
                }
                resultsTable.DefaultView.RowFilter = "rowNum >= " + (SavedPageNum * maxItems) + " AND rowNum < " + ((SavedPageNum+1) * maxItems);

                SystemAdminQuickStats qStats = HelperClasses.RemoteWrapper.GetSystemAdminQuickStats(Global.CurrentAdmin);
                // The count shown is domains.Count, taken before the disabled filter, together
                // with the total user count from quick stats.
                CounterLabel.Text = String.Format(PageString("StatusBarTextTemplate"), domains.Count, qStats.totalUsers);
                HyperGrid1.DataSource = resultsTable;
                HyperGrid1.DataBind();
            }
            catch (SessionTimeOutException)
            {
                // A session timeout sends the user to logout instead of showing an error.
                Response.Redirect("../Logout.aspx");
            }
            catch (Exception ex)
            {
                // Other errors are shown with the exception text appended and are also logged.
                ResultFailure = PageString("ErrorBadSearch") + ex.ToString();
                HelperClasses.Utility.LogError(ex, "LoadDomains()");
            }
        }

        #endregion

        #region Session Specific Settings
        /// <summary>
        /// Gets or sets the search string that was used last on this page
        /// </summary>
        private string SearchString
        {
            get
            {
                // An empty value makes LoadDomains list all domains without a search term.
                if (Session["LastDomainSearchString"] == null)
                    return string.Empty;

                return (string)Session["LastDomainSearchString"];
            }
            set
            {
                Session["LastDomainSearchString"] = value;
            }
        }

        /// <summary>
        /// Gets or sets the value of saved page number
        /// </summary>
        private int SavedPageNum
        {
            get
            {
                // Defaults to page 0 when nothing has been saved.
                if (Session["LastDomainSavedPageNum"] == null)
                    return 0;

                return (int)Session["LastDomainSavedPageNum"];
            }
            set
            {
                Session["LastDomainSavedPageNum"] = value;
            }
        }

        #endregion
    }
}
