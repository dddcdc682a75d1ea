/*
 * Lets a user add, edit or delete a subscription to an RSS feed. Each user's feeds are kept in one
 * list and every user shares a second main list. In the main list, LastRefreshed holds a count of
 * subscribers, stored as text. Load fills the folder picker and pre-fills the form for an edit.
 * Save removes any old entry, then reuses or creates the shared entry and starts a fetch of the
 * feed before redirecting. Delete lowers the shared count and drops the shared entry and its
 * cached files once no user holds it.
 */
using System;
using System.Collections.Generic;
using EvbeDex.ZallaLio.Remoting;
using QualeLio.HelperClasses;
using EvbeDex.Web.Controls;
using System.Threading;
using System.Text;
namespace QualeLio.Main
{
    public class frmAddRss : CustomPage
    {
        protected ButtonBarIcon SaveNewFeed;
        protected ButtonBarIcon CancelTextImageButton;
        protected GlobalizedLabel GlobalizedLabel1;
        /// <summary>
        /// Each item's value is the full backslash-separated folder path, and the root folder's
        /// value is the empty string.
        /// </summary>
        protected System.Web.UI.WebControls.DropDownList ddFolders;
        protected GlobalizedLabel gl1;
        protected System.Web.UI.WebControls.TextBox NewFeedName;
        protected GlobalizedLabel gl0;
        protected System.Web.UI.WebControls.TextBox NewFeedURL;

        #region Events

        protected override void OnInit(EventArgs e)
        {
            // Load is attached before base.OnInit, so the handler is in place before the page
            // raises Load.
            this.Load += new System.EventHandler(frmAddRss_Load);
            base.OnInit(e);
        }
        #endregion

        #region Form Actions

        private void frmAddRss_Load(object sender, System.EventArgs e)
        {
            // The cancel link is hidden on every request and shown only when the query string
            // names a feed or folder to return to.
            CancelTextImageButton.Visible = false;
            if (!IsPostBack)
            {
                RSSData rssFeedData = RemoteWrapper.GetRSSFeeds(QualeLio.Global.CurrentUser, QualeLio.Global.CurrentUser.domain, QualeLio.Global.CurrentUser.userName);
                ddFolders.Items.Clear();
                // Sorting the full paths puts each subfolder directly after its parent, so the
                // indented list reads as a tree.
                rssFeedData.Folders.Sort();
                ddFolders.Items.Add(new System.Web.UI.WebControls.ListItem(GlobalString("@RootFolder"), ""));
                foreach (string t in rssFeedData.Folders)
                {
                    //Let's figure out how deep this folder is
                    StringBuilder dash = new StringBuilder();
                    int indexOfLastSlash = t.IndexOf('\\'); //start looking for the ending character
                    // On exit, last holds the index of the final backslash, or -1 when the path
                    // has none.
                    int last = indexOfLastSlash;
                    // Depth is the number of backslashes plus one. For "A\B\C" the loop runs
                    // twice, giving depth 3 with last at 3, and the item text becomes "|------ C".
                    int depth = 1;
                    while (indexOfLastSlash != -1)
                    {
                        depth++;
                        last = indexOfLastSlash;
                        indexOfLastSlash = t.IndexOf('\\', indexOfLastSlash + 1);
                    }
                    if (depth > 0)
                    {
                        dash.Append("|");
                    }
                    for (int i = 0; i < depth; i++)
                    {
                        dash.Append("--");
                    }
                    if (depth > 0)
                    {
                        dash.Append(" ");
                    }
                    // Only the last path segment is shown, because the indentation already conveys
                    // the parents.
                    if (last != -1)
                    {
                        dash.Append(t.Substring(last + 1));
                    }
                    else
                    {
                        dash.Append(t);
                    }

                    ddFolders.Items.Add(new System.Web.UI.WebControls.ListItem(dash.ToString(), t));
                }

                // In edit mode the feed is found by UID in the user's own list, and an unknown UID
                // leaves the form empty.
                if (!String.IsNullOrEmpty(Request.QueryString["edit"]))
                {
                    string uid = Request.QueryString["edit"];
                    foreach (RSSFeedData feedData in rssFeedData.Feeds)
                    {
                        if (feedData.UID == uid)
                        {
                            CancelTextImageButton.Visible = true;
                            // Cancel returns to the list page for the feed's folder, which is
                            // addressed both by a hash of the path and by the raw path.
                            CancelTextImageButton.NavigateURL = "frmRSSList.aspx?folderid=" + EvbeDex.Common.TextHelper.HashString(feedData.Folder) + "&folder=" + feedData.Folder;
                            NewFeedName.Text = feedData.Name;
                            NewFeedURL.Text = feedData.Data;
                            ddFolders.SelectedValue = feedData.Folder;
                            break;
                        }
                    }
                }
                else
                {
                    if (!String.IsNullOrEmpty(Request.QueryString["folder"]))
                    {
                        CancelTextImageButton.Visible = true;
                        CancelTextImageButton.NavigateURL = "frmRSSList.aspx?folderid=" + EvbeDex.Common.TextHelper.HashString(Request.QueryString["folder"]) + "&folder=" + Request.QueryString["folder"];
                        // A new feed opened from a folder page starts with that folder selected.
                        ddFolders.SelectedValue = Request.QueryString["folder"];
                    }
                }
            }
        }
        /// <summary>
        /// Only the first entry with a matching UID is removed, and the whole user list is written
        /// back even when nothing matched.
        /// </summary>
        private void RemoveOldFeed(string UID)
        {
            RSSData rssFeedData = RemoteWrapper.GetRSSFeeds(QualeLio.Global.CurrentUser, QualeLio.Global.CurrentUser.domain, QualeLio.Global.CurrentUser.userName);
            foreach (RSSFeedData feedData in rssFeedData.Feeds)
            {
                if (feedData.UID == UID)
                {
                    rssFeedData.Feeds.Remove(feedData);
                    break;
                }
            }
            RemoteWrapper.UpdateRSSFeeds(QualeLio.Global.CurrentUser, QualeLio.Global.CurrentUser.domain, QualeLio.Global.CurrentUser.userName, rssFeedData);
        }
        private bool UserHasFeed(string UID)
        {
            RSSData rssFeedData = RemoteWrapper.GetRSSFeeds(QualeLio.Global.CurrentUser, QualeLio.Global.CurrentUser.domain, QualeLio.Global.CurrentUser.userName);
            foreach (RSSFeedData feedData in rssFeedData.Feeds)
            {
                if (feedData.UID == UID)
                {
                    return true;
                }
            }
            return false;
        }
        /// <summary>
        /// Adjusts the shared subscriber count of one main-list entry by value. Text that does not
        /// parse counts as 0, so "2" with -1 becomes "1" and is kept, while "1" with -1 becomes "0"
        /// and the entry is dropped. Removing the item inside the foreach is followed at once by
        /// break, so the loop never continues over the changed list.
        /// </summary>
        private void UpdateMainFeeds(string UID, int value)
        {
            RSSData mainFeeds = RemoteWrapper.GetMainRSSFeeds();
            foreach (RSSFeedData feed in mainFeeds.Feeds)
            {
                if (feed.UID == UID)
                {
                    int i = 0;
                    int.TryParse(feed.LastRefreshed, out i);
                    feed.LastRefreshed = (i + value).ToString();
                    if (i + value < 1)
                    {
                        mainFeeds.Feeds.Remove(feed);
                    }
                    break;
                }
            }
            RemoteWrapper.UpdateMainRSSFeeds(QualeLio.Global.CurrentUser, mainFeeds);

        }
        private bool SanityCheck()
        {
            // Backslash separates folder levels in the stored paths, so it is turned into a
            // forward slash in feed names.
            NewFeedName.Text = NewFeedName.Text.Replace("\\", "/");
            if (NewFeedName.Text.Length < 1)
            {
                ResultFailure = PageString("EnterName");
                return false;
            }
            if (NewFeedURL.Text.Length < 1 || NewFeedURL.Text == "http://")
            {
                ResultFailure = PageString("EnterURL");
                return false;
            }

            return true;
        }
        /// <summary>
        /// Fetches the user's list fresh, appends the feed in the currently selected folder, saves
        /// the list and returns the new object.
        /// </summary>
        private RSSFeedData CreateFeed(string name, string data, string uid)
        {
            RSSData userData = RemoteWrapper.GetRSSFeeds(QualeLio.Global.CurrentUser, QualeLio.Global.CurrentUser.domain, QualeLio.Global.CurrentUser.userName);
            RSSFeedData newFeed = new RSSFeedData();
            newFeed.Name = name;
            newFeed.Data = data;
            newFeed.UID = uid;
            newFeed.Folder = ddFolders.SelectedValue;
            userData.Feeds.Add(newFeed);
            RemoteWrapper.UpdateRSSFeeds(QualeLio.Global.CurrentUser, QualeLio.Global.CurrentUser.domain, QualeLio.Global.CurrentUser.userName, userData);
            return newFeed;
        }
        protected void SaveNewFeed_Click(object sender, EventArgs e)
        {
            if (!SanityCheck())
            {
                return;
            }
            string uid = "";
            if (!String.IsNullOrEmpty(Request.QueryString["edit"]))
            {
                uid = Request.QueryString["edit"];

                // An edit is done as remove-then-add. The old entry and its shared count are
                // dropped first, so the add below never counts the same user twice.
                if (UserHasFeed(uid))
                {
                    RemoveOldFeed(uid);
                    UpdateMainFeeds(uid, -1);
                }
            }
            else
            {
                // For a new feed, the UID is a hash of the URL text. An edit keeps the
                // query-string UID unless the URL matches an existing shared entry.
                uid = EvbeDex.Common.TextHelper.HashString(NewFeedURL.Text).ToString();
            }
            
            RSSFeedData foundFeed = null;
            
            // This fetch happens after any decrement above, so it sees the lowered count.
            RSSData mainFeeds = RemoteWrapper.GetMainRSSFeeds();
            foreach (RSSFeedData feed in mainFeeds.Feeds)
            {
                // URLs match without regard to case. On a match, the user's entry takes the shared
                // UID and the shared count goes up by one.
                if (feed.Data.ToLowerInvariant() == NewFeedURL.Text.ToLowerInvariant())
                {
                    uid = feed.UID;
                    UpdateMainFeeds(uid, 1);
                    foundFeed = CreateFeed(NewFeedName.Text, NewFeedURL.Text, uid);
                    break;
                }

            }
            // With no shared entry for this URL, the feed is added for the user and also becomes a
            // new shared entry with a count of "1".
            if (foundFeed == null)
            {
                foundFeed = CreateFeed(NewFeedName.Text, NewFeedURL.Text, uid);
                foundFeed.LastRefreshed = "1";
                mainFeeds.Feeds.Add(foundFeed);
                RemoteWrapper.UpdateMainRSSFeeds(QualeLio.Global.CurrentUser, mainFeeds);
            }

            try
            {
                string physical_RSS_Folder_Path = System.IO.Path.Combine(EvbeDex.Web.WebPath.PhysicalAppPath, @"App_Data\RSS");
                // Starts an update of the cached feed and polls IsUpdating every 20 ms for at most
                // 10 seconds. Any exception is swallowed, so the redirect below still happens.
                EvbeDex.Common.RSS.RSS rssFeed = UserCache.RSSFeed(foundFeed.UID, foundFeed.Data);
                rssFeed.UpdateNoMatterWhat();
                DateTime dtOut = DateTime.UtcNow.AddSeconds(10);
                while (rssFeed.IsUpdating && DateTime.UtcNow < dtOut)
                {
                    System.Threading.Thread.Sleep(20);
                }
            }
            catch
            {
            }
            // The return target is chosen in order: fromFolder, then folder, then the new feed's
            // own page. refreshTree=true is passed in every case.
            if (Request.QueryString["fromFolder"] != null)
                Response.Redirect(@"frmRSSList.aspx?refreshTree=true&folderid=" + EvbeDex.Common.TextHelper.HashString(Request.QueryString["fromFolder"]) + @"&folder=" + Request.QueryString["fromFolder"]);
            else if (Request.QueryString["folder"] != null)
                Response.Redirect(@"frmRSSList.aspx?refreshTree=true&folderid=" + EvbeDex.Common.TextHelper.HashString(Request.QueryString["folder"]) + @"&folder=" + Request.QueryString["folder"]);
            else
                Response.Redirect("frmRSS.aspx?refreshTree=true&id=" + uid);
        }


        protected void DeleteImageButton_Click(object sender, EventArgs e)
        {
            if (Request.QueryString["edit"] != null && Request.QueryString["edit"] != "")
            {
                string uid = Request.QueryString["edit"];
                // held records whether the user really had the feed, so the shared count is
                // lowered only for an actual subscriber.
                bool held = false;
                RSSData rssFeedData = RemoteWrapper.GetRSSFeeds(QualeLio.Global.CurrentUser, QualeLio.Global.CurrentUser.domain, QualeLio.Global.CurrentUser.userName);
                foreach (RSSFeedData feedData in rssFeedData.Feeds)
                {
                    if (feedData.UID == uid)
                    {
                        held = true;
                        rssFeedData.Feeds.Remove(feedData);
                        break;
                    }
                }
                RemoteWrapper.UpdateRSSFeeds(QualeLio.Global.CurrentUser, QualeLio.Global.CurrentUser.domain, QualeLio.Global.CurrentUser.userName, rssFeedData);
                rssFeedData = RemoteWrapper.GetMainRSSFeeds();
                foreach (RSSFeedData feedData in rssFeedData.Feeds)
                {
                    if (held && feedData.UID == uid)
                    {
                        int i = 0;
                        try
                        {
                            // A count that does not parse is treated as 0, so the entry drops to
                            // -1 and is removed.
                            i = int.Parse(feedData.LastRefreshed);
                        }
                        catch
                        {
                            i = 0;
                        }
                        feedData.LastRefreshed = (i - 1).ToString();
                        if ((i - 1) < 1)
                        {
                            rssFeedData.Feeds.Remove(feedData);
                            try
                            {
                                string physical_RSS_Folder_Path = System.IO.Path.Combine(EvbeDex.Web.WebPath.PhysicalAppPath, @"App_Data\RSS");
                                // GetFileName keeps only the last segment of the UID. The feed's
                                // .rss and .png files are deleted under App_Data\RSS, and any
                                // failure is ignored.
                                string path = System.IO.Path.Combine(physical_RSS_Folder_Path, System.IO.Path.GetFileName(feedData.UID));
                                System.IO.File.Delete(path + ".rss");
                                System.IO.File.Delete(path + ".png");
                            }
                            catch
                            {

                            }
                        }
                        break;
                    }
                }
                // The main list is saved whenever an edit UID is given, even if nothing changed.
                RemoteWrapper.UpdateMainRSSFeeds(QualeLio.Global.CurrentUser, rssFeedData);
            }
        }

        #endregion
    }
}
