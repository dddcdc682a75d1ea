/*
 * Shows the domain's users in a paged, searchable grid and handles searching, paging and deleting
 * from it. The search text, the search-type bit flags and the current page are kept in session, so
 * they survive postbacks and later visits. GenerateGrid does the main work: it lists the users,
 * filters and sorts them with PerformSearch, slices out the saved page, and binds GridEmailUser
 * rows. The search, clear, pager and delete handlers each update the session state first and then
 * rebuild the grid.
 */
using System;
using System.Linq;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Collections.Generic;

using EvbeDex.Web;
using EvbeDex.Common;
using EvbeDex.Web.Controls;
using Telerik.WebControls;
using EvbeDex.ZallaLio.Remoting;
using HyperControls = EvbeDex.HyperControls;

namespace QualeLio.DomainAdmin
{
    public partial class frmUsers : QualeLio.HelperClasses.CustomPage
    {
        protected override void OnInit(EventArgs e)
        {
            btnGo.Click += new EventHandler(btnGo_Click);
            btnClear.Click += new EventHandler(btnClear_Click);
            Load += new EventHandler(Page_Load);
            btnDelete.Click += new EventHandler(btnDelete_Click);
            btnBack.Click += new EventHandler(btnBack_Click);
            base.OnInit(e);
        }

        private void Page_Load(object sender, System.EventArgs e)
        {
            Title = GlobalString("@Users");
            // Pressing Enter in either search field runs the same postback as the Go button
            // through the client-side EnterHandler function.
            txtSearchString.Attributes.Add("OnKeyPress", "return EnterHandler(event, function(){" + ClientScript.GetPostBackEventReference(btnGo, "") + "});");
            ddSearchType.Attributes.Add("OnKeyPress", "return EnterHandler(event, function(){" + ClientScript.GetPostBackEventReference(btnGo, "") + "});");
            HyperContextMenu1.CreateMenu(HyperGrid1, null, btnEdit, btnDelete);
            ShowGridFooter = true;

            if (!IsPostBack)
            {
                // When impersonating, the title shows which domain is being viewed, and a back
                // button to the domain list appears.
                if (Global.IsImpersonating)
                {
                    Title = GlobalString("@Users") + " [" + Global.CurrentUser.domain + "]";
                    btnBack.Visible = true;
                }
                ddSearchType.Items.Clear();
                ddSearchType.Items.Add(new ListItem(GlobalString("@AllFields"), "Both"));
                ddSearchType.Items.Add(new ListItem(GlobalString("@DisplayName"), "DisplayNames"));
                ddSearchType.Items.Add(new ListItem(GlobalString("@Username"), "Usernames"));
                txtSearchString.Text = SearchString;
                // Set the search type drop down
                switch (SearchType)
                {
                    // SearchType is a bit mask (1 = usernames, 2 = display names, 3 = both) mapped
                    // to the order of the items added above; for 0 no case matches and the first
                    // item, all fields, stays selected.
                    case 3: // Both
                        ddSearchType.SelectedIndex = 0;
                        break;
                    case 2: // DisplayNames
                        ddSearchType.SelectedIndex = 1;
                        break;
                    case 1: // Usernames
                        ddSearchType.SelectedIndex = 2;
                        break;
                }
                GenerateGrid();
                // Show the search row
                if (SearchType > 0 && SearchString.Length > 0)
                    ShowSearchRow = true;
                // This is set after GenerateGrid because GenerateGrid may reset an out-of-range
                // saved page to 0, and the pager must show that corrected value.
                HyperPager1.CurrentPageIndex = SavedPageNum;
            }
            // When the posted event target equals this literal client ID, the search handler is
            // called directly from here.
            if (Request.Form["__EVENTTARGET"] == "ctl00_SPH_btnGo") btnGo_Click(null, null);
        }

        protected void btnBack_Click(object sender, System.EventArgs e)
        {
            Response.Redirect(WebPath.VirtualAppPath + "SystemAdmin/frmDomains.aspx");
        }

        #region Private Properties
        /// <summary>
        /// A missing session value reads as an empty string, so callers can use .Length without a
        /// null check.
        /// </summary>
        private string SearchString
        {
            get
            {
                if (Session["LastUserSearchString"] == null) return string.Empty;
                return (string)Session["LastUserSearchString"];
            }
            set { Session["LastUserSearchString"] = value; }
        }

        /// <summary>
        /// Bit 1 searches usernames and bit 2 searches display names; 0 means no filter.
        /// </summary>
        private int SearchType
        {
            get
            {
                if (Session["LastUserSearchType"] == null) return 0;
                return (int)Session["LastUserSearchType"];
            }
            set { Session["LastUserSearchType"] = value; }
        }

        /// <summary>
        /// Zero-based page index, restored into the pager on first load.
        /// </summary>
        private int SavedPageNum
        {
            get
            {
                if (Session["LastUserSavedPageNum"] == null) return 0;
                return (int)Session["LastUserSavedPageNum"];
            }
            set { Session["LastUserSavedPageNum"] = value; }
        }
        #endregion

        /// <summary>
        /// Matching is a case-insensitive substring test on the fields selected by SearchType; for
        /// example, text "ann" with type 2 keeps the full name "Joanne Smith". Without a filter,
        /// the input array itself is sorted in place and returned.
        /// </summary>
        private UserData[] PerformSearch(UserData[] original)
        {
            if (string.IsNullOrEmpty(SearchString) || SearchType == 0)
            {
                Array.Sort(original);
                return original;
            }
            List<UserData> newData = new List<UserData>();
            string temp = SearchString.ToLowerInvariant();
            foreach (UserData data in original)
                if (((SearchType & 0x2) > 0 && data.fullName.ToLowerInvariant().Contains(temp)) ||
                    ((SearchType & 0x1) > 0 && data.userName.ToLowerInvariant().Contains(temp)))
                    newData.Add(data);
            UserData[] returnArray = newData.ToArray();
            Array.Sort(returnArray);
            return returnArray;
        }

        private void GenerateGrid()
        {
            // Lowercased once so that each row and each deletion can compare addresses without
            // regard to case.
            string primaryAdminEmail = HelperClasses.RemoteWrapper.GetPrimaryDomainAdmin(Global.CurrentUser, Global.CurrentUser.domain).EmailAddress.ToLowerInvariant();
            int itemsPerPage = HelperClasses.Paging.Constants.User_MaxItemsOnPage;

            string disabledString = GlobalString("@ItemDisabled");

            // Create the grid
            HyperGrid1.Columns.Add(new HyperControls.HGCheckBoxColumn("RawUser"));
            // {0} in the image path is filled from each row's Img property; the checkbox column
            // carries RawUser, the plain username that the delete handler reads back.
            HyperControls.HGImageColumn imgColumn = new HyperControls.HGImageColumn("Img", WebPath.ImagesPath(Page.Theme) + "16x16/{0}");
            imgColumn.CssClass = "leftimage";
            HyperGrid1.Columns.Add(imgColumn);
            HyperGrid1.Columns.Add(new HyperControls.HGDataColumn("User", GlobalString("@Username")));
            HyperGrid1.Columns.Add(new HyperControls.HGDataColumn("Fullname", GlobalString("@DisplayName")));
            HyperControls.HGDataColumn col3 = HyperGrid1.AddColumn(new HyperControls.HGDataColumn("AuthMode", GlobalString("@AuthMode")));
            col3.HorizontalAlign = HorizontalAlign.Center;
            HyperControls.HGDataColumn col4 = HyperGrid1.AddColumn(new HyperControls.HGDataColumn("Role", PageString("Role")));
            col4.HorizontalAlign = HorizontalAlign.Center;
            // Double-clicking a row opens its Url, and the Delete key runs the delete button's
            // script.
            HyperControls.HGUrlColumn totalColumn = new HyperControls.HGUrlColumn("Url");
            HyperGrid1.Columns.Add(totalColumn);
            HyperGrid1.DoubleClickUrlColumn = totalColumn;
            HyperGrid1.DeleteKeyCallback = btnDelete.GetJavascriptCommand();

            // Setup and perform search if appropriate
            UserData[] userDatas = HelperClasses.RemoteWrapper.ListUsers(Global.CurrentUser, Global.CurrentUser.domain);
            UserData[] filteredUserDatas = PerformSearch(userDatas);

            // Setup paging
            HyperPager1.SetupPageLimits(itemsPerPage, filteredUserDatas.Length);
            // A page left over from an earlier, larger result set is reset, e.g. saved page 4 with
            // only 2 pages after a new search goes back to page 0.
            if (SavedPageNum >= HyperPager1.TotalPages) SavedPageNum = 0;

            // Create the data rows
            List<GridEmailUser> rowData = new List<GridEmailUser>();
            GridEmailUser tempUser;
            // Takes only the saved page's slice: with 25 items per page, page 2 covers indices 50
            // to 74, stopping early at the end of the filtered array.
            for (int i = SavedPageNum * itemsPerPage; i < (SavedPageNum + 1) * itemsPerPage && i < filteredUserDatas.Length; i++)
            {
                tempUser = new GridEmailUser();
                tempUser.disabledString = disabledString;
                tempUser.disabled = filteredUserDatas[i].securityFlags.IsDisabled;
                tempUser.domainAdmin = filteredUserDatas[i].securityFlags.IsDomainAdmin;
                tempUser.fullname = filteredUserDatas[i].fullName;
                tempUser.primaryAdmin = (primaryAdminEmail == filteredUserDatas[i].EmailAddress.ToLowerInvariant() ? true : false);
                // Role precedence is primary admin first, then domain admin, then plain user.
                if (tempUser.primaryAdmin)
                    tempUser.role = PageString("Role_PrimaryAdmin");
                else if (tempUser.domainAdmin)
                    tempUser.role = GlobalString("@Administrator");
                else
                    tempUser.role = GlobalString("@User");
                tempUser.user = filteredUserDatas[i].userName;
                // Only Active Directory accounts are labelled as such; every other auth type shows
                // the product's short name.
                if (filteredUserDatas[i].securityFlags.AuthType == AuthenticationType.MicrosoftActiveDirectory)
                    tempUser.authMode = GlobalString("@ActiveDirectory");
                else
                    tempUser.authMode = GlobalString("@ProductName_Short");

                rowData.Add(tempUser);
            }

            // Set the grid to repopulate
            HyperGrid1.DataSource = rowData;
            HyperGrid1.DataBind();

            // Setup the hyper pager to work with the team widget
            HyperPager1.HyperGridControl = HyperGrid1.ClientID;

            // With no search text, the label shows only the account count; with a search, the
            // result count comes first, followed by the same formatted count.
            if (SearchString.Length == 0)
                CounterLabel.Text = string.Format(GlobalString("@Accounts"), filteredUserDatas.Length);
            else
                CounterLabel.Text = string.Format("{0} {1} / {2}", filteredUserDatas.Length, PageString("Results"), string.Format(GlobalString("@Accounts"), filteredUserDatas.Length));
        }

        /// <summary>
        /// Raised when the pager changes page; the new index is saved before rebuilding, so
        /// GenerateGrid slices the right page.
        /// </summary>
        protected void HyperGrid1_RegenerateGrid(object sender, EventArgs args)
        {
            SavedPageNum = HyperPager1.CurrentPageIndex;
            GenerateGrid();
        }

        private void btnGo_Click(object sender, EventArgs e)
        {
            // Any value other than the two named options, usernames included, maps to type 1.
            SearchString = txtSearchString.Text.Trim();
            if (ddSearchType.SelectedValue == "Both")
                SearchType = 3;
            else if (ddSearchType.SelectedValue == "DisplayNames")
                SearchType = 2;
            else
                SearchType = 1;
            // Every new search starts again from the first page, both in session and in the pager.
            SavedPageNum = 0;
            HyperPager1.CurrentPageIndex = 0;
            GenerateGrid();
        }

        private void btnClear_Click(object sender, EventArgs e)
        {
            // Type 0 with empty text makes PerformSearch return the full sorted list.
            SearchString = string.Empty;
            SearchType = 0;
            SavedPageNum = 0;
            HyperPager1.CurrentPageIndex = 0;
            GenerateGrid();
        }

        #region Private Structs
        /// <summary>
        /// Row object for the grid; its property names match the column keys given in GenerateGrid.
        /// </summary>
        private class GridEmailUser
        {
            public string user;
            public string fullname;
            public string role;
            public bool primaryAdmin;
            public bool domainAdmin;
            public bool disabled;
            public string disabledString;
            public string authMode;


            public string User
            {
                // The display value adds an HTML marker for disabled accounts, so RawUser holds
                // the bare name for the checkbox value and the URL.
                get { return user + (disabled ? " <span class=\"DataGridRed\">(" + disabledString + ")</span>" : ""); }
            }
            public string RawUser
            {
                get { return user; }
            }
            public string Fullname
            {
                get { return fullname; }
            }
            public string Role
            {
                get { return role; }
            }
            public string Url
            {
                // The username is URL-encoded so that characters such as + or & survive the query
                // string.
                get { return WebPath.VirtualAppPath + "DomainAdmin/frmUser.aspx?mode=edit&username=" + HttpUtility.UrlEncode(user); }
            }
            public string AuthMode
            {
                get { return authMode; }
            }
            public string Img
            {
                get
                {
                    // Disabled outranks every role, so a disabled primary admin still gets the
                    // disabled icon.
                    if (disabled) return "userDisabled.gif";
                    // If this is the primary admin
                    if (primaryAdmin) return "userBlack.gif";
                    // If this is a domain admin
                    if (domainAdmin) return "userRed.gif";
                    return "userGreen.gif";
                }
            }
        }
        #endregion

        private void btnDelete_Click(object sender, EventArgs e)
        {
            string primaryAdminEmail = HelperClasses.RemoteWrapper.GetPrimaryDomainAdmin(Global.CurrentUser, Global.CurrentUser.domain).EmailAddress.ToLowerInvariant();
            // Checked rows hold bare usernames, so each full address is rebuilt with the current
            // user's domain.
            foreach (string username in HyperGrid1.CheckedRows)
            {
                string fullEmailAddress = string.Format("{0}@{1}", username, Global.CurrentUser.domain);
                UserData user = HelperClasses.RemoteWrapper.GetUser(Global.CurrentUser, fullEmailAddress);
                // The primary admin check ignores case, but the check against the signed-in user
                // compares the addresses exactly.
                if (user.EmailAddress.ToLowerInvariant() == primaryAdminEmail)
                {
                    ResultFailure = PageString("ErrorCannotDeletePrimaryAdmin");
                    continue;
                }
                else if (user.EmailAddress == Global.CurrentUser.EmailAddress)
                {
                    ResultFailure = PageString("ErrorCannotDeleteCurrent");
                    continue;
                }

                // Any failure, whether in deleting the user or in removing files, is swallowed and
                // the loop moves on to the next checked user.
                try
                {
                    HelperClasses.RemoteWrapper.DeleteUser(Global.CurrentUser, user.domain, user.userName);
                    // After the user is deleted, only the first file in the spell directory whose
                    // path contains the user's address is removed.
                    string path = WebPath.PhysicalSpellPath;
                    if (System.IO.Directory.Exists(path))
                    {
                        string[] files = System.IO.Directory.GetFiles(path);
                        foreach (string file in files)
                        {
                            if (file.Contains(user.EmailAddress))
                            {
                                System.IO.File.Delete(file);
                                break;
                            }
                        }
                    }
                }
                catch { }
            }

            // Rebuilt after the loop, so skipped and deleted users are both reflected in one
            // refresh.
            GenerateGrid();
        }
    }
}
