/*
 * Lists accounts by last login time against a chosen cutoff, lets the admin sort and page that
 * list, and deletes the checked accounts. Page_Load fills the range drop-down on the first view
 * and builds the report, and after that the Go button, sort changes and pager regeneration all
 * lead into GenerateReport. GenerateReport fetches the whole list remotely, sorts it in memory and
 * binds one page. Sort order and page index are kept in Session, so they carry over between
 * postbacks in the same session. Deleting refuses the domain's primary admin and the signed-in
 * user, then removes a matching spellcheck dictionary file.
 */
using System;
using System.Collections.Generic;
using EvbeDex.ZallaLio.Remoting;
using EvbeDex.HyperControls;
using EvbeDex.Web;
using System.Data;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using EvbeDex.Web.Controls;
using QualeLio.HelperClasses;
using Paging = QualeLio.HelperClasses.Paging;

namespace QualeLio.SystemAdmin.Reports
{
    public class frmInactiveUsers : HelperClasses.CustomPage
    {
        protected ButtonBarDeleteIcon btnDelete;
        protected GlobalizedLabel lblSearch;
        protected System.Web.UI.WebControls.DropDownList ddRange;
        protected ButtonBarIcon btnGo;
        protected HyperContextMenu HyperContextMenu1;
        protected System.Web.UI.UpdatePanel UpdatePanel1;
        protected HyperGrid HyperGrid1;
        protected System.Web.UI.UpdatePanel UpdatePanel2;
        protected HyperPager HyperPager1;
        protected System.Web.UI.UpdatePanel UpdatePanel3;
        protected System.Web.UI.WebControls.Label CounterLabel;

        /// <summary>
        /// The handlers are attached here, before Load runs, so Page_Load and the button, sort and
        /// regenerate events reach this page on every request.
        /// </summary>
        protected override void OnInit(EventArgs e)
        {
            Load+=Page_Load;
            btnGo.Click += btnGo_Click;
            btnDelete.Click += btnDelete_Click;
            HyperGrid1.SortChanged += HyperGrid1_SortChanged;
            HyperGrid1.RegenerateGrid += HyperGrid1_RegenerateGrid;
            base.OnInit(e);
        }
        /// <summary>
        /// Each checked row key is an email address, because the check box column is bound to
        /// emailaddress. Addresses are deleted one at a time, and a refused one only sets the
        /// failure message before the loop moves on.
        /// </summary>
        private void btnDelete_Click(object sender, EventArgs e)
        {
            foreach (string user in HyperGrid1.CheckedRows)
            {
                DeleteUser(user);
            }
        }

        /// <summary>
        /// The pager raises this when the user moves to another page. The new index is saved first,
        /// so GenerateReport binds that page.
        /// </summary>
        void HyperGrid1_RegenerateGrid(object sender, EventArgs args)
        {
            PageNum = HyperPager1.CurrentPageIndex;
            GenerateReport();
        }

        /// <summary>
        /// When nothing is stored in Session, the default is ascending last login, which puts the
        /// oldest logins first.
        /// </summary>
        private string SortString
        {
            get
            {
                return Session["InactiveSortString"] as string ?? "lastlogin asc";
            }
            set
            {
                Session["InactiveSortString"] = value;
            }
        }

        /// <summary>
        /// Zero-based page index kept in Session, or 0 when nothing is stored.
        /// </summary>
        private int PageNum
        {
            get
            {
                return (int)(Session["InactivePageNum"] ?? 0);
            }
            set
            {
                Session["InactivePageNum"] = value;
            }
        }

        /// <summary>
        /// The grid's new sort string is stored before the rebuild, so the in-memory sort in
        /// GenerateReport follows it.
        /// </summary>
        void HyperGrid1_SortChanged(object sender, HyperGrid.SortChangedEventArgs args)
        {
            SortString = args.SortString;
            GenerateReport();
        }

        /// <summary>
        /// A new search always goes back to the first page, because the chosen range can change how
        /// many accounts there are.
        /// </summary>
        private void btnGo_Click(object sender, EventArgs e)
        {
            PageNum = 0;
            GenerateReport();
        }

        /// <summary>
        /// Columns, data and pager are rebuilt from scratch on each call, and nothing from the
        /// previous bind is reused.
        /// </summary>
        private void GenerateReport()
        {

            int maxItems = Paging.Constants.Admin_MaxItemsOnPage;

            HyperGrid1.SortDownImg = SkinImages + "Misc/down.gif";
            HyperGrid1.SortUpImg = SkinImages + "Misc/up.gif";
            HyperGrid1.SortString = SortString;

            HyperGrid1.Columns.Clear();
            // This column is keyed by emailaddress, which is the value CheckedRows later passes to
            // DeleteUser.
            HyperGrid1.AddColumn(new HGCheckBoxColumn("emailaddress"));
            var user = new HGDataColumn("emailaddress", GlobalString("@EmailAddress"));
            user.EnableSorting("emailaddress asc", "emailaddress desc", "emailaddress asc");
            HyperGrid1.AddColumn(user);

            var lastLogin = new HGDataColumn("lastlogin", GlobalString("@LastLogin"));
            lastLogin.EnableSorting("lastlogin asc", "lastlogin desc", "lastlogin desc");
            HyperGrid1.AddColumn(lastLogin);


            DataTable dt = new DataTable();
            dt.Columns.Add("emailaddress");
            dt.Columns.Add("lastlogin");

            // The selected value is a number of days. The cutoff passed to GetLastLoginTimes is
            // that many days before the current UTC time, so 183 puts it about six months back.
            int days = 183;
            int.TryParse(ddRange.SelectedValue, out days);

            List<LastLoginUser> lastLoginTimes = new List<LastLoginUser>(RemoteWrapper.GetLastLoginTimes(Global.CurrentUser, DateTime.UtcNow.AddDays(-days)));

            CounterLabel.Text = string.Format(GlobalString("@Accounts"), lastLoginTimes.Count);

            HyperPager1.HyperGridControl = HyperGrid1.ClientID;
            // Page limits come from the full count before paging, so the pager knows how many
            // pages exist.
            HyperPager1.SetupPageLimits(maxItems, lastLoginTimes.Count);
            HyperPager1.CurrentPageIndex = PageNum;

            // The whole list is put in the requested order before a page is taken from it.
            if (SortString.StartsWith("emailaddress", StringComparison.OrdinalIgnoreCase))
                lastLoginTimes.Sort((a, b) => StringComparer.CurrentCultureIgnoreCase.Compare(a.user, b.user));
            else
                lastLoginTimes.Sort((a, b) => a.time.CompareTo(b.time));
            // Descending order comes from sorting ascending and then reversing. For "lastlogin
            // desc" the most recent login ends up first.
            if (SortString.EndsWith(" desc", StringComparison.OrdinalIgnoreCase))
                lastLoginTimes.Reverse();

            // Only the current page's slice is copied into the table, so the grid gets at most one
            // page of rows.
            foreach (LastLoginUser u in HyperPager1.GetPageInList(lastLoginTimes))
            {
                var r = dt.NewRow();
                r["emailaddress"] = u.user;
                r["lastlogin"] = u.time.ToString("MM/dd/yyyy h:mm tt");
                dt.Rows.Add(r);
            }

            HyperGrid1.DataSource = dt;
            HyperGrid1.DataBind();
        }

        /// <summary>
        /// The account is looked up by its trimmed address to get the domain and user name that the
        /// remote delete needs.
        /// </summary>
        private void DeleteUser(string delUser)
        {
            string FullEmailAddress = delUser.Trim();

            UserData u = RemoteWrapper.GetUser(Global.CurrentUser, FullEmailAddress);

            // Both addresses are lowered, so the primary admin is recognised however either
            // address is cased.
            string primaryEmailAddress = RemoteWrapper.GetPrimaryDomainAdmin(Global.CurrentUser, u.domain).EmailAddress.ToLowerInvariant();
            if (u.EmailAddress.ToLowerInvariant() == primaryEmailAddress)
            {
                ResultFailure = PageString("ErrorCannotDeletePrimaryAdmin");
                return; //you cannot delete the primary admin
            }
            if (u.EmailAddress == Global.CurrentUser.EmailAddress)
            {
                ResultFailure = PageString("ErrorCannotDeleteCurrent");
                return; //you cannot delete your own account
            }

            RemoteWrapper.DeleteUser(Global.CurrentUser, u.domain, u.userName);

            //Delete Spellcheck User Dictionary
            string physicalPath = EvbeDex.Web.WebPath.PhysicalSpellPath;
            //First, make sure the directory exists
            if (System.IO.Directory.Exists(physicalPath))
            {
                // A file in the spellcheck folder whose full path contains the address is taken as
                // that user's dictionary, and only the first such file is deleted.
                string[] files = System.IO.Directory.GetFiles(physicalPath);
                foreach (string f in files)
                {
                    if (f.Contains(u.EmailAddress))
                    {
                        System.IO.File.Delete(f);
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// The context menu and grid footer are set up on every request. The drop-down is filled
        /// and the report built only on the first view, because later requests rebuild through the
        /// event handlers.
        /// </summary>
        protected void Page_Load(object sender, System.EventArgs e)
        {
            ShowGridFooter = true;
            HyperContextMenu1.CreateMenu(HyperGrid1, null, btnDelete);
            ShowSearchRow = true;
            if (!IsPostBack)
            {
                ddRange.Items.Clear();
                ddRange.Items.Add(new ListItem(GlobalString("@Inactive30Days"), "30"));
                ddRange.Items.Add(new ListItem(GlobalString("@Inactive90Days"), "90"));
                ddRange.Items.Add(new ListItem(GlobalString("@Inactive6Months"), "183"));
                ddRange.Items.Add(new ListItem(GlobalString("@Inactive12Months"), "365"));
                // Index 2 is the 183-day entry, so six months is the starting range.
                ddRange.SelectedIndex = 2;
                GenerateReport();
            }
        }

    }
}
