/*
 * Shows one RSS feed of the current user in a paged grid. The feed is picked by the "id" query
 * value or, when there is none, is the first feed in the user's list. GenerateGrid loads the
 * user's feed list. PopulateGrid then fetches that feed through UserCache, marks its items read
 * against the last-read title kept in ViewState, builds the columns and binds the current page.
 * The feed list is saved back afterwards, carrying the feed's new last-read title. The
 * force-update button and the grid's regenerate event both rerun GenerateGrid after storing a page
 * index in Session through SavedPageNum.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;

using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;

using EvbeDex.Common.RSS;
using EvbeDex.HyperControls;
using EvbeDex.ZallaLio.Remoting;
using EvbeDex.Web.Controls;

using QualeLio.HelperClasses;
using QualeLio.HelperClasses.Paging;

namespace QualeLio.Main
{
    public partial class frmRSS : QualeLio.HelperClasses.CustomPage
    {
        protected override void OnInit(EventArgs e)
        {
            Load += new EventHandler(frmRSS_Load);
            base.OnInit(e);
        }

        void frmRSS_Load(object sender, EventArgs e)
        {
            // The context menu is built on every request, postbacks included, while the grid is
            // set up only on the first load below.
            HyperContextMenu1.CreateMenu(HyperGrid1, null, btnRead);

            if (!IsPostBack)
            {
                if (!string.IsNullOrEmpty(Request.QueryString["refreshTree"]))
                {
                    // When the query carries refreshTree, a startup script asks the parent frame
                    // to reload its section, but only if that frame exposes UpdateSection and is
                    // currently showing the user workspace.
                    ScriptManager.RegisterStartupScript(Page, GetType(), "refreshTree", "if (parent.UpdateSection && parent.currentSection=='UserWorkspace') parent.UpdateSection('reload');", true);
                }
                HyperGrid1.UseAutoSelect = true;
                GenerateGrid();
            }
        }

        public void GenerateGrid()
        {
            bool allfeeds = false;

            string ID = Request.QueryString["id"];
            if (ID == null) // no feed selected, so the first feed is shown
                allfeeds = true;

            RSSData allFeeds = RemoteWrapper.GetRSSFeeds(Global.CurrentUser, Global.CurrentUser.domain, Global.CurrentUser.userName);
            foreach (RSSFeedData item in allFeeds.Feeds)
            {
                // With no id, allfeeds is true, so the first feed in the list matches. An id that
                // matches no feed leaves the grid unbound and saves nothing.
                if (item.UID == ID || allfeeds)
                {
                    // Only the first load captures the stored last-read title. PopulateGrid
                    // overwrites item.LastRefreshed with the newest title, so postbacks keep
                    // marking items against the title that was current before this visit.
                    if (!IsPostBack)
                        ViewState["__lastread"] = item.LastRefreshed;


                    PopulateGrid(item);
                    // Saves the whole feed list so that the newest title set by PopulateGrid
                    // becomes the read marker for the next visit. The return stops after the first
                    // matching feed.
                    RemoteWrapper.UpdateRSSFeeds(Global.CurrentUser, Global.CurrentUser.domain, Global.CurrentUser.userName, allFeeds);
                    return;

                }
            }
        }

        /// <summary>
        /// Sets the page title to the feed name, plus how long ago the feed was downloaded, worded
        /// in days, hours or minutes.
        /// </summary>
        private void SetTitle(RSS rss, RSSFeedData item)
        {
            TimeSpan tsUpdated = DateTime.Now.Subtract(rss.LastUpdate);
            // An age of over 1000 days is shown as "currently updating" instead of as an age.
            if (tsUpdated.TotalDays > 1000)
            {
                Title = item.Name + " (" + GlobalString("@CurrentlyUpdating") + ")";
                return;
            }

            int tmp;
            string strDownloadTime;
            // Days is the whole-day part. An age of 1.5 days lands here with tmp 1 and takes the
            // singular format, while 3.2 days gives tmp 3 and the plural.
            if (tsUpdated.TotalDays > 1)
            {
                tmp = tsUpdated.Days;
                strDownloadTime = string.Format(GlobalString("@DaysFormatString"), tmp);
                if (tmp == 1)
                    strDownloadTime = string.Format(GlobalString("@DayFormatString"), tmp);
            }
            else if (tsUpdated.TotalHours > 1)
            {
                // Hours is only the hour part of the age, so 2 hours 40 minutes gives tmp 2.
                tmp = tsUpdated.Hours;
                strDownloadTime = string.Format(GlobalString("@HoursFormatString"), tmp);
                if (tmp == 1)
                    strDownloadTime = string.Format(GlobalString("@HourFormatString"), tmp);
            }
            else
            {
                // Only the minute part is used, and there is no singular form here.
                tmp = tsUpdated.Minutes;
                strDownloadTime = string.Format(GlobalString("@MinutesFormatString"), tmp);
            }

            // Under five minutes the feed name stands alone, and the age string built above goes
            // unused.
            if (tsUpdated.TotalMinutes < 5)
            {
                Title = item.Name;
                return;
            }
            Title = item.Name + " (" + string.Format(PageString("LastUpdated"), strDownloadTime) + ")";
        }

        protected void HyperGrid1_RegenerateGrid(object sender, EventArgs args)
        {
            // Stores the pager's current index in Session before the grid is rebuilt.
            SavedPageNum = HyperPager1.CurrentPageIndex;
            GenerateGrid();
        }

        /// <summary>
        /// Builds the grid for one feed: refreshes its icon, sets the title, marks read items,
        /// chooses the columns from the data present and binds one page of items.
        /// </summary>
        private void PopulateGrid(RSSFeedData item)
        {
            // IF someone enabled RSS0 or the previous version of RSS that doesnt have settings for the path...
            string rssPath;
            Uri myUri;
            // Refreshing the icon is best-effort. A failure to create App_Data\RSS, to parse
            // item.Data as a Uri or to fetch the icon is swallowed, so the grid is still built.
            try
            {
                rssPath = Path.Combine(EvbeDex.Web.WebPath.PhysicalAppPath, @"App_Data\RSS");
                if (!Directory.Exists(rssPath))
                    Directory.CreateDirectory(rssPath);
                myUri = new Uri(item.Data);
                GetNewIconIfNeccesary(rssPath, myUri, item.UID);
            }
            catch { }

            // This is the item title that was newest at the last visit. When none is stored it
            // becomes empty, which matches no non-empty title, so every item stays unread.
            string latestitem = (string)ViewState["__lastread"];
            if (latestitem == null)
                latestitem = "";

            // UserCache supplies the parsed feed, looked up by the feed UID and its data string.
            RSS rss = UserCache.RSSFeed(item.UID, item.Data);
            SetTitle(rss, item);

            // Get some variables to help us along
            int MaxNumItems = Constants.User_MaxItemsOnPage;

            // First get the raw data
            List<RSSItem> drLatest = new List<RSSItem>(rss.Items);

            // Initialize our display columns
            bool showDate = false;
            bool showAuthor = false;
            bool showCategory = false;

            bool newitems = true;
            bool fixedLastRefreshed = false;

            // The pager gets the full item count, so paging covers the whole feed. Read marks are
            // computed over every item before the page is cut out.
            HyperPager1.SetupPageLimits(MaxNumItems, rss.Items.Length);
            HyperPager1.HyperGridControl = HyperGrid1.ClientID;

            // Second, mark the items already read and find which columns have data
            foreach (RSSItem RSSItem in drLatest)
            {
                // The first item in feed order becomes the new last-read title on item, and
                // GenerateGrid then persists it.
                if (!fixedLastRefreshed)
                    item.LastRefreshed = RSSItem.Title;

                fixedLastRefreshed = true;


                // Once the stored title is reached, that item and every item after it count as
                // read. For example, a stored title "B" with titles A, B, C leaves A unread and
                // marks B and C read.
                if (latestitem == RSSItem.Title)
                    newitems = false;

                RSSItem.read = !newitems;

                // An optional column is shown when any item in the whole feed has that field, not
                // only the items on the current page.
                if (RSSItem.DateString != null && RSSItem.DateString.Length > 0)
                    showDate = true;
                if (RSSItem.Author != null && RSSItem.Author.Length > 0)
                    showAuthor = true;
                if (RSSItem.Category != null && RSSItem.Category.Length > 0)
                    showCategory = true;

                // A double-click opens the item's own link when it has one, and otherwise the
                // in-app body page for this feed and item.
                if (!string.IsNullOrEmpty(RSSItem.Link))
                    RSSItem.DblClickLink = RSSItem.Link;
                else
                    RSSItem.DblClickLink = "frmRSS_Body.aspx?ID=" + item.UID + "&show=" + RSSItem.UID;
            }

            // Now get back from the retrieved entries what we want to display (paging)
            drLatest = HyperPager1.GetPageInList<RSSItem>(drLatest);

            //Setup our columns.  We have a preview url, so if they hit preview this'll navigate us there.
            HyperGrid1.Columns.Clear();
            // The preview column formats each item's UID into the body page URL. NavPreviewPane
            // and NavToLink are the client callback names the grid is given.
            HyperGrid1.PreviewUrlColumn = (HGUrlColumn)HyperGrid1.AddColumn(new HGUrlColumn("UID", "frmRSS_Body.aspx?ID=" + item.UID + "&show={0}"));
            HyperGrid1.PreviewPaneCallback = "NavPreviewPane";
            HyperGrid1.DoubleClickUrlColumn = (HGUrlColumn)HyperGrid1.AddColumn(new HGUrlColumn("DblClickLink", "{0}"));
            HyperGrid1.DoubleClickCallback = "NavToLink";
            // The item's Read value fills in the image file name under the skin's 16x16 folder.
            HyperGrid1.AddColumn(new HGImageColumn("Read", SkinImages + "16x16/{0}.gif")).CssClass = "SmallImage";

            // The layout follows the user's mail setting for a preview pane on the right.
            bool PreviewPane = UserCache.GetUsersMailSettings(Global.CurrentUser, Global.CurrentUser.EmailAddress).previewOnRight;

            // With the pane on the right, one multi-line column holds the title, plus the date
            // when any item has one. Author and category are not shown in this layout.
            if (PreviewPane)
            {
                if (!showDate)
                {
                    HyperGrid1.AddColumn(new HGMultiLineData("Title", new HGMultiLineData.HGMultiHeaderItem(GlobalString("@Subject"))));
                }
                else
                {
                    HyperGrid1.AddColumn(new HGMultiLineData("Title,DateString", new HGMultiLineData.HGMultiHeaderItem(GlobalString("@Subject")), new HGMultiLineData.HGMultiHeaderItem(GlobalString("@Date"))));
                }
                // These settings apply to the multi-line column just added, which is the last one
                // in the collection.
                HyperGrid1.Columns[HyperGrid1.Columns.Count - 1].HorizontalAlign = HorizontalAlign.Left;
                HyperGrid1.Columns[HyperGrid1.Columns.Count - 1].InsertWBRs = true;
                ((HGMultiLineData)HyperGrid1.Columns[HyperGrid1.Columns.Count - 1]).HideOverflow = true;
            }
            else
            {
                // Without the right-hand pane, the title always gets a column, and date, author
                // and category each get their own column when flagged above.
                HyperGrid1.Columns.Add(new HGDataColumn("Title", GlobalString("@Subject")));
                if (showDate)
                    HyperGrid1.Columns.Add(new HGDataColumn("DateString", GlobalString("@Date")));
                if (showAuthor)
                    HyperGrid1.Columns.Add(new HGDataColumn("Author", GlobalString("@Author")));
                if (showCategory)
                    HyperGrid1.Columns.Add(new HGDataColumn("Category", GlobalString("@Category")));
            }

            HyperGrid1.FlagsColumn = new HGFlagsColumn("IsNew");
            HyperGrid1.DataSource = drLatest;
            HyperGrid1.DataBind();
        }

        /// <summary>
        /// Refreshes the feed's cached site icon, saved as uid.png under rssPath. It is fetched
        /// again when the file is missing, when its write time lies in the future or when it is
        /// over seven days old; for example, a file written ten days ago is refetched. Every error
        /// is swallowed.
        /// </summary>
        private static void GetNewIconIfNeccesary(string rssPath, Uri myUri, string uid)
        {
            try
            {
                string strFilePath = Path.Combine(rssPath, uid + ".png");

                bool GetNewIcon = false;
                if (File.Exists(strFilePath))
                {
                    FileInfo fi = new FileInfo(strFilePath);
                    if (fi.LastWriteTime > DateTime.Now || fi.LastWriteTime.AddDays(7) < DateTime.Now)
                        GetNewIcon = true;
                }
                else
                {
                    GetNewIcon = true;
                }

                if (GetNewIcon)
                    new FavIcon("http://" + myUri.Host + "/", strFilePath);
            }
            catch { }
        }

        /// <summary>
        /// Forces a fresh download of the feed named by the "id" query value, then rebuilds the
        /// grid from the first page. When the query has no id, ID stays an empty string.
        /// </summary>
        protected void ForceUpdateButton_Click(object sender, EventArgs e)
        {
            string ID = "";
            if (Request.QueryString["id"] != null && Request.QueryString["id"] != "")
                ID = Request.QueryString["id"];

            RSSData allFeeds = RemoteWrapper.GetRSSFeeds(Global.CurrentUser, Global.CurrentUser.domain, Global.CurrentUser.userName);

            RSS rss = null;
            foreach (RSSFeedData item in allFeeds.Feeds)
            {
                if (item.UID == ID)
                {
                    try
                    {
                        rss = UserCache.RSSFeed(ID, item.Data);
                        TimeSpan tsUpdated = DateTime.Now.Subtract(rss.LastUpdate);
                        // A feed updated within the last minute is not downloaded again. Otherwise
                        // the update is started and the method waits up to five seconds, polling
                        // every 20 ms while IsUpdating, so that a quick download appears in the
                        // rebuilt grid.
                        if (tsUpdated.TotalMinutes > 1)
                        {
                            rss.UpdateNoMatterWhat();
                            DateTime _dt = DateTime.UtcNow.AddSeconds(5);
                            while (rss.IsUpdating && DateTime.UtcNow < _dt)
                                Thread.Sleep(20);
                        }
                    }
                    catch { }
                    // Resets the saved page before rebuilding. This runs even when the update
                    // above threw.
                    SavedPageNum = 0;
                    GenerateGrid();
                }
            }
        }

        // Helper function used to save the page number that we are using in the Grid
        private int SavedPageNum
        {
            get
            {
                // Returns 0 when nothing is stored. The Session key is fixed, so every frmRSS
                // request in the same session shares this value.
                return (Session["LastRSSSavedPageNum"] == null) ? 0 : (int)Session["LastRSSSavedPageNum"];
            }
            set
            {
                Session["LastRSSSavedPageNum"] = value;
            }
        }
    }
}
