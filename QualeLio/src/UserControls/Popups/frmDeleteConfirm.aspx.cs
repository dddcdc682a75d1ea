/*
 * A confirmation popup that shows a delete prompt and, when its delete button is clicked, removes
 * the item named in the query string. The item can be a mail folder, an RSS feed folder, a
 * favorite report or a custom report. Page_Load and DeleteButton_Click check the query keys
 * folder, feedfolder, favoriteId and customId in the same order, and only the first one present is
 * used. After a deletion, a script is written into a label so that the parent page can navigate,
 * reload its left bar and close the popup.
 */
namespace QualeLio.UserControls.Popups {
    using System;
    using System.Web;
    using System.Web.Security;
    using System.Web.UI;
    using System.Web.UI.WebControls;
    using System.Web.UI.WebControls.WebParts;
    using System.Web.UI.HtmlControls;
    using System.Collections.Generic;

    using System.IO;
    using EvbeDex.ZallaLio.Remoting;
    using EvbeDex.Common.Text;
    using System.Globalization;
    using EvbeDex.Reports;

    public class frmDeleteConfirm : HelperClasses.CustomPage {
        protected EvbeDex.Web.Controls.ButtonBarIcon CancelButton;
        protected EvbeDex.Web.Controls.ButtonBarIcon SaveButton;
        protected EvbeDex.Web.Controls.ButtonBarIcon DeleteButton;
        /// <summary>
        /// The text is rendered as markup, so a script placed here runs in the popup after the
        /// postback.
        /// </summary>
        protected Label InjectScript;
        protected Label lblConfirm;

        /// <summary>
        /// This is true only when the level query value equals "user" exactly, with the same case.
        /// A missing value or any other value gives false.
        /// </summary>
        public bool isUser {
            get {
                if (String.IsNullOrEmpty(Request.QueryString["level"])) 
                { 
                    return false;
                }
                else if (Request.QueryString["level"] == "user")
                {
                    return true;
                }
                else { return false; }
            } 
        }

        protected override void OnInit(EventArgs e) {
            // The click handler is attached before the base initialization runs, so that it is in
            // place when postback events are raised.
            DeleteButton.Click += new EventHandler(DeleteButton_Click);
            base.OnInit(e);
        }

        /// <summary>
        /// Recursivley deletes folders
        /// </summary>
        private void RecursiveDelete(EvbeDex.ZallaLio.Remoting.Folder folder) {
            // The subfolders are deleted depth first, so each child is deleted before its parent
            // folder. Every folder is deleted by its Path.
            if (folder.SubFolders.Length > 0) {
                foreach (Folder child in folder.SubFolders) {
                    RecursiveDelete(child);
                }
            }
            HelperClasses.RemoteWrapper.DeleteFolder(Global.CurrentUser, Global.CurrentUser.EmailAddress, folder.Path);
        }

        /// <summary>
        /// Calls a function to delete a folder
        /// </summary>
        private void DeleteButton_Click(object sender, EventArgs e) {
            string folder = Request.QueryString["folder"];
            string feedfolder = Request.QueryString["feedfolder"];
            string favoriteId = Request.QueryString["favoriteId"];
            string customId = Request.QueryString["customId"];

            // This branch accepts a folder value that is empty but present, while the feed branch
            // below needs a non-empty value. The order of the branches decides which item is
            // deleted when several keys are given.
            if (folder != null) {
                DeleteFolder(folder);
                InjectScript.Text = "<script>parent.ChangeFoldersIfNeccesary('" + EvbeDex.Common.TextHelper.EscapeString(HttpUtility.UrlEncode(Request.QueryString["folder"])) + "','" + EvbeDex.Web.WebPath.VirtualAppPath + "Main/frmMessages.aspx?folder=Inbox'); ReloadLeftBar();ClosePopup();</script>";
            }
            else if (!String.IsNullOrEmpty(feedfolder)) {
                DeleteFeedFolder(feedfolder);
                InjectScript.Text = "<script>parent.ChangeFeedsIfNeccesary('" + EvbeDex.Common.TextHelper.EscapeString(feedfolder) + "','" + EvbeDex.Web.WebPath.VirtualAppPath + "Main/frmRss.aspx'); ReloadLeftBar();ClosePopup();</script>";
            }
            else if (favoriteId != null) {
                // The favorite is read before it is deleted, so that its report id can still be
                // used to build the page the parent is sent to.
                FavoriteReport favorite = ReportHelper.GetFavoriteReport(Request.QueryString["favoriteID"], isUser);
                string returnResultId = favorite.idReport;
                ReportHelper.DeleteFavoriteReport(favoriteId, isUser);
                InjectScript.Text = "<script>parent.ChangeFromCustomReport('" + EvbeDex.Web.WebPath.VirtualAppPath + "Reports/frmViewReport.aspx?reportId=" + returnResultId + "');ReloadLeftBar();ClosePopup();</script>";
            }
            else if (customId != null)
            {
                CustomReport custom = ReportHelper.GetCustomReport(Request.QueryString["customID"], isUser);
                string lastReportId = "";

                // The parent opens the custom-report editor with the id of the first report item,
                // or with an empty id when the report has no items.
                if (custom.reportItems.Length > 0)
                {
                    lastReportId = custom.reportItems[0].idReport;
                }
                ReportHelper.DeleteCustomReport(customId, isUser);
                InjectScript.Text = "<script>parent.ChangeToReport('" + EvbeDex.Web.WebPath.VirtualAppPath + "Reports/frmEditCustomReport.aspx', '" + lastReportId + "');ReloadLeftBar();ClosePopup();</script>";
            }
        }

        /// <summary>
        /// Finds a folder in a folder list
        /// </summary>
        private EvbeDex.ZallaLio.Remoting.Folder FindFolder(EvbeDex.ZallaLio.Remoting.Folder[] list, string folderName) {
            // The search is depth first and matches the whole Path without regard to case. A
            // parent is checked before its children, and the first match in list order is
            // returned.
            foreach (EvbeDex.ZallaLio.Remoting.Folder rfolder in list) {
                if (String.Compare(folderName, rfolder.Path, true, CultureInfo.InvariantCulture) == 0) {
                    return rfolder;
                }
                else if (rfolder.SubFolders.Length > 0) {
                    EvbeDex.ZallaLio.Remoting.Folder subResult = FindFolder(rfolder.SubFolders, folderName);
                    if (subResult != null) {
                        return subResult;
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Deletes a folder
        /// </summary>
        public void DeleteFolder(string folder) {
            // The whole folder tree of the current user is fetched on each call so that the named
            // folder can be found at any depth.
            EvbeDex.ZallaLio.Remoting.Folder[] foldersList = HelperClasses.RemoteWrapper.ListFoldersRecursively(Global.CurrentUser, Global.CurrentUser.EmailAddress);

            EvbeDex.ZallaLio.Remoting.Folder folderToDelete = FindFolder(foldersList, folder);

            // A folder that cannot be found is skipped without any notice to the caller.
            if (folderToDelete == null) {
                return;
            }
            
            try {
                // A folder with no subfolders is deleted by the name that was passed in. A folder
                // with subfolders goes through RecursiveDelete, which uses the Path values from
                // the tree.
                if (folderToDelete.SubFolders.Length == 0) {
                    HelperClasses.RemoteWrapper.DeleteFolder(Global.CurrentUser, Global.CurrentUser.EmailAddress, folder);
                } else {
                    RecursiveDelete(folderToDelete);
                }
            } catch
            {
            }
        }

        public void DeleteFeedFolder(string folder) {
            EvbeDex.ZallaLio.Remoting.RSSData userRSS = HelperClasses.RemoteWrapper.GetRSSFeeds(Global.CurrentUser, Global.CurrentUser.domain, Global.CurrentUser.userName);
            EvbeDex.ZallaLio.Remoting.RSSData mainRSSData = HelperClasses.RemoteWrapper.GetMainRSSFeeds();
            // The trailing backslash limits prefix matches to real subfolders. For "News", the
            // folders "News" and "news\Tech" match, but "Newsletter" does not.
            string subFolderCheck = folder + "\\";

            // The loop runs over a copy of the list, so that removing entries from the list does
            // not break the loop.
            foreach (string subFolder in new List<string>(userRSS.Folders)) {
                if (subFolder.ToLowerInvariant().StartsWith(subFolderCheck.ToLowerInvariant()) || subFolder.ToLowerInvariant() == folder.ToLowerInvariant()) {
                    userRSS.Folders.Remove(subFolder);
                }
            }

            foreach (EvbeDex.ZallaLio.Remoting.RSSFeedData data in new List<EvbeDex.ZallaLio.Remoting.RSSFeedData>((EvbeDex.ZallaLio.Remoting.RSSFeedData[])userRSS.Feeds.ToArray(typeof(EvbeDex.ZallaLio.Remoting.RSSFeedData)))) {
                if (data.Folder.ToLowerInvariant() == folder.ToLowerInvariant() || data.Folder.ToLowerInvariant().StartsWith(subFolderCheck.ToLowerInvariant())) {
                    userRSS.Feeds.Remove(data);

                    // Each feed removed from the user's list is looked up in the shared main list
                    // by its UID, and the LastRefreshed value of that entry is lowered by one.
                    foreach (EvbeDex.ZallaLio.Remoting.RSSFeedData sysData in new List<EvbeDex.ZallaLio.Remoting.RSSFeedData>((EvbeDex.ZallaLio.Remoting.RSSFeedData[])mainRSSData.Feeds.ToArray(typeof(EvbeDex.ZallaLio.Remoting.RSSFeedData)))) {
                        if (sysData.UID == data.UID) {
                            int number = 0;
                            // A value that cannot be parsed counts as 0. For example, "3" becomes
                            // "2" and the feed is kept, "1" becomes "0" and the feed is removed,
                            // and text that is not a number becomes "-1" and the feed is removed.
                            int.TryParse(sysData.LastRefreshed, out number);
                            sysData.LastRefreshed = (number - 1).ToString();

                            if (number - 1 < 1) {
                                // When the value falls below 1, the cached files of the feed are
                                // deleted and the feed is dropped from the main list.
                                DeleteFeed(data.UID);
                                mainRSSData.Feeds.Remove(sysData);
                            }
                        }
                    }

                }
            }

            // The edited user list and the edited main list are both saved only after all the
            // removals have been made.
            HelperClasses.RemoteWrapper.UpdateRSSFeeds(Global.CurrentUser, Global.CurrentUser.domain, Global.CurrentUser.userName, userRSS);
            HelperClasses.RemoteWrapper.UpdateMainRSSFeeds(Global.CurrentUser, mainRSSData);
        }

        public void DeleteFeed(string UID) {
            try {
                // The files are named after the feed UID, with the extensions .rss and .png, under
                // App_Data\RSS. Errors while deleting them are ignored.
                string rssPath = Path.Combine(EvbeDex.Web.WebPath.PhysicalAppPath, @"App_Data\RSS");
                string srvName = Path.Combine(rssPath, UID);
                File.Delete(srvName + ".rss");
                File.Delete(srvName + ".png");
            } catch {
            }
        }

        public string Resource {
            get {
                string value = Request.QueryString["resource"];
                if (string.IsNullOrEmpty(value)) {
                    // When no resource is given, the generic delete message key is used.
                    return "@GenericDelete";
                }
                return value;
            }
        }

        public string Number {
            get {
                // The size query value is used as the argument of the message. An empty string is
                // used when it is missing.
                string number = Request.QueryString["size"];
                if (string.IsNullOrEmpty(number)) {
                    return "";
                }
                return number;
            }
        }

        protected void Page_Load(object sender, EventArgs e) {
            this.Title = GlobalString("@Message");
            this.PopupStyle = PopupType.Confirmation;

            string folder = Request.QueryString["folder"];
            string feedfolder = Request.QueryString["feedfolder"];
            string favoriteId = Request.QueryString["favoriteId"];
            string customId = Request.QueryString["customId"];

            // Each delete case shows a message built from its own resource string and an
            // HTML-encoded name, shows the delete button and hides the save button.
            if (folder != null) {
                lblConfirm.Text = string.Format(GlobalString("@FolderDeleteConfirmation"), HttpUtility.HtmlEncode(FolderNameTranslater.UnTranslate(folder)));

                DeleteButton.Visible = true;
                SaveButton.Visible = false;
            }
            else if (feedfolder != null) {
                lblConfirm.Text = string.Format(GlobalString("@RSSDeleteConfirmation"), HttpUtility.HtmlEncode(FolderNameTranslater.UnTranslate(feedfolder)));

                DeleteButton.Visible = true;
                SaveButton.Visible = false;
            }
            else if (favoriteId != null) {
                // The favorite or custom report is loaded only to show its name, and it is looked
                // up in the scope chosen by isUser.
                FavoriteReport favorite = ReportHelper.GetFavoriteReport(favoriteId, isUser);
                
                lblConfirm.Text = string.Format(GlobalString("@FavoriteDeleteConfirmation"), HttpUtility.HtmlEncode(favorite.name));
                DeleteButton.Visible = true;
                SaveButton.Visible = false;
            }
            else if (customId != null)
            {
                CustomReport favorite = ReportHelper.GetCustomReport(customId, isUser);

                lblConfirm.Text = string.Format(GlobalString("@CustomDeleteConfirmation"), HttpUtility.HtmlEncode(favorite.name));
                DeleteButton.Visible = true;
                SaveButton.Visible = false;
            }
            else {
                // When no delete key is present, the resource key becomes the format string and
                // the size value its argument. The button visibility is left as it is set in the
                // markup.
                lblConfirm.Text = string.Format(GlobalString(Resource), HttpUtility.HtmlEncode(Number));
            }
        }
    }
}
