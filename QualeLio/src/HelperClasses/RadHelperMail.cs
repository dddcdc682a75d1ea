/*
 * Configures the date, time, calendar, editor, tree and menu controls of the mail pages and fills
 * their data-driven parts. The Setup overloads set date limits, popup images, skins and
 * client-side click handlers. Some overloads first call RadHelper.Setup and then walk the
 * control's items to apply permission and link rules. LoadSavedNodes fills tree sections such as
 * reports, RSS feeds and mail folders, but only those whose placeholder nodes already exist in the
 * tree. BuildMoveMenu builds the move or copy submenu from the user's folders and fully shared
 * folders. HasPermissions turns a comma-separated "Requires" attribute into a visibility decision.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Web;
using System.Web.UI.WebControls;
using Telerik.WebControls;
using System.Web.UI;
using EvbeDex.Reports;
using EvbeDex.ZallaLio.Remoting;
using System.IO;
using EvbeDex.ZallaLio.Remoting.Sharing;
using TelerikMenuItem = Telerik.WebControls.RadMenuItem;
using EvbeDex.Common;
using QualeLio.HelperClasses.Sharing;
using QualeLio.HelperClasses.Licensing;
using EvbeDex.Web;
using EvbeDex.Licensing;

namespace QualeLio.HelperClasses
{
    /// <summary>
    /// Summary description for RadHelper.
    /// </summary>
    public class RadHelperMail
    {
        #region Public Methods
        /// <summary>
        /// Limits the picker to 1900-01-01 through 2100-01-01. It points both popup buttons at the
        /// page's skin images and shows quarter-hour time slots from 7:00 to 19:00 in four columns.
        /// Both buttons call the same client CalendarPopup function, passing 'cal' or 'time' to
        /// pick the popup.
        /// </summary>
        public static void Setup(RadDateTimePicker dtpick, CustomPage thePage)
        {

            dtpick.MinDate = new DateTime(1900, 1, 1);
            dtpick.MaxDate = new DateTime(2100, 1, 1);
            dtpick.TimePopupButton.ImageUrl = thePage.SkinImages + "16x16/Upcoming.gif";
            dtpick.TimePopupButton.HoverImageUrl = thePage.SkinImages + "16x16/Upcoming.gif";
            dtpick.DatePopupButton.ImageUrl = thePage.SkinImages + "16x16/CalendarMonth.gif";
            dtpick.DatePopupButton.HoverImageUrl = thePage.SkinImages + "16x16/CalendarMonth.gif";
            RadDateInput rtb = dtpick.DateInput;
            RadTimeView rtv = dtpick.TimeView;
            RadCalendar rcal = dtpick.Calendar;
            rcal.ShowRowHeaders = false;
            rtv.StartTime = new TimeSpan(7, 0, 0);
            rtv.EndTime = new TimeSpan(19, 0, 0);
            rtv.Interval = new TimeSpan(0, 15, 0);
            rtv.Columns = 4;
            rtv.Width = new Unit("250px");

            rtb.SkinsPath = WebPath.VirtualSkinPath + thePage.Theme + "/Controls/";
            rtb.Skin = "Input";
            // The client ID is written without quotes, so the script gets it as an identifier and
            // not a string. For an ID of ctl00_dtp the handler reads "return
            // CalendarPopup(ctl00_dtp,'cal');".
            dtpick.DatePopupButton.Attributes.Add("onclick", string.Format("return CalendarPopup({0},'{1}');", dtpick.ClientID, "cal"));
            dtpick.TimePopupButton.Attributes.Add("onclick", string.Format("return CalendarPopup({0},'{1}');", dtpick.ClientID, "time"));

        }

        /// <summary>
        /// Applies the same date limits, time-slot grid and input skin as the date-time overload,
        /// but only for a time picker. The click handler added below sends the 'time' mode.
        /// </summary>
        public static void Setup(RadTimePicker dtpick, CustomPage thePage)
        {

            dtpick.MinDate = new DateTime(1900, 1, 1);
            dtpick.MaxDate = new DateTime(2100, 1, 1);
            dtpick.TimePopupButton.ImageUrl = thePage.SkinImages + "16x16/Upcoming.gif";
            dtpick.TimePopupButton.HoverImageUrl = thePage.SkinImages + "16x16/Upcoming.gif";

            RadDateInput rtb = dtpick.DateInput;
            rtb.SkinsPath = WebPath.VirtualSkinPath + thePage.Theme + "/Controls/";
            rtb.Skin = "Input";
            RadTimeView rtv = dtpick.TimeView;
            rtv.StartTime = new TimeSpan(7, 0, 0);
            rtv.EndTime = new TimeSpan(19, 0, 0);
            rtv.Interval = new TimeSpan(0, 15, 0);
            rtv.Columns = 4;
            rtv.Width = new Unit("250px");
            dtpick.DatePopupButton.Attributes.Add("onclick", string.Format("return CalendarPopup({0},'{1}');", dtpick.ClientID, "time"));
        }

        /// <summary>
        /// Date-only variant: sets the 1900 to 2100 range, the calendar button images and the input
        /// skin. Row headers are hidden and the popup opens in 'cal' mode.
        /// </summary>
        public static void Setup(RadDatePicker dtpick, CustomPage thePage)
        {
            dtpick.MinDate = new DateTime(1900, 1, 1);
            dtpick.MaxDate = new DateTime(2100, 1, 1);
            dtpick.DatePopupButton.ImageUrl = thePage.SkinImages + "16x16/CalendarMonth.gif";
            dtpick.DatePopupButton.HoverImageUrl = thePage.SkinImages + "16x16/CalendarMonth.gif";
            dtpick.Calendar.ShowRowHeaders = false;
            RadDateInput rtb = dtpick.DateInput;
            rtb.SkinsPath = WebPath.VirtualSkinPath + thePage.Theme + "/Controls/";
            rtb.Skin = "Input";
            dtpick.DatePopupButton.Attributes.Add("onclick", string.Format("return CalendarPopup({0},'{1}');", dtpick.ClientID, "cal"));
        }

        /// <summary>
        /// Takes a plain Page, so it needs only the theme to build the skins path and skips the
        /// custom-page skin images.
        /// </summary>
        public static void Setup(RadCalendar calendar, Page thePage)
        {
            calendar.SkinsPath = WebPath.VirtualSkinPath + thePage.Theme + "/Controls/";
            calendar.Skin = "Calendar";
        }

        /// <summary>
        /// Prepares a mail editor: a per-request stylesheet, the shared RadHelper setup, and
        /// per-user spell checking. Spell-check setup failures are logged, and the editor keeps
        /// whatever was already set.
        /// </summary>
        public static void Setup(RadEditor editor, CustomPage thePage, HttpBrowserCapabilities httpBrowserCapabilities)
        {

            // A new GUID in the query string makes the stylesheet URL differ on every call, so the
            // browser cannot serve a cached copy of the handler's output.
            editor.CssFiles = new string[] { WebPath.VirtualAppPath + "EditorStyleSheetHandler.ashx?g=" + Guid.NewGuid() };

            RadHelper.Setup(editor, thePage, httpBrowserCapabilities);

            // Appending the user's mailbox address to the suffix gives each mailbox its own custom
            // spelling dictionary.
            editor.SpellCustomDictionarySuffix = "-" + Global.CurrentUser.EmailAddress;
            editor.EnableClientSerialize = false;
            editor.EnableDocking = false;

            //used for spell check
            try
            {
                // The user's mail settings supply the preferred dictionary language. An empty
                // value falls back to the current UI culture, so "de-DE" would then look for
                // de-DE.tdf.
                UserMailSettingsData adata = UserCache.GetUsersMailSettings(Global.CurrentUser, Global.CurrentUser.EmailAddress);
                if (adata.dictionaryLanguage == "")
                {
                    adata.dictionaryLanguage = System.Globalization.CultureInfo.CurrentUICulture.Name;
                }
                RadSpell rs = (RadSpell)(object)editor.RadSpell;
                rs.EnableViewState = true;
                // A language is used only if its .tdf file exists under App_Data\Dictionaries.
                // Otherwise both the editor and the spell control fall back to en-US, so they
                // always name the same dictionary.
                if (new FileInfo(WebPath.PhysicalAppPath + @"App_Data\Dictionaries\" + adata.dictionaryLanguage + ".tdf").Exists)
                {
                    editor.SpellDictionaryLanguage = adata.dictionaryLanguage;
                    rs.DictionaryLanguage = adata.dictionaryLanguage;
                }
                else
                {
                    editor.SpellDictionaryLanguage = "en-US";
                    rs.DictionaryLanguage = "en-US";
                }

                editor.SpellDictionaryPath = "~/App_Data/Dictionaries/";
                rs.DictionaryPath = "~/App_Data/Dictionaries/";

                // The provider is chosen from the final language: en-US uses the default provider,
                // and any other dictionary uses the client provider.
                if (editor.SpellDictionaryLanguage == "en-US")
                {
                    editor.SpellCheckProvider = Telerik.WebControls.RadEditorUtils.SpellCheckProvider.Default;
                }
                else
                {
                    editor.SpellCheckProvider = Telerik.WebControls.RadEditorUtils.SpellCheckProvider.Client;
                }
            }
            catch (Exception ex)
            {
                Utility.LogError(ex, "Unable to set spell check dictionary");
            }
        }

        /// <summary>
        /// Runs the shared tree setup first and then applies this file's permission and link rules
        /// to every node.
        /// </summary>
        public static void Setup( RadTreeView RTV, Page thePage )
        {
            RadHelper.Setup(RTV, thePage);
            AdjustTree(RTV.Nodes, thePage);
        }

        /// <summary>
        /// Walks the node collection depth-first. Each node is shown only if HasPermissions accepts
        /// its "Requires" attribute; a missing or empty attribute leaves it visible. A
        /// "ClientSideCommand" attribute becomes a javascript: link with %VPath% replaced by the
        /// application path.
        /// </summary>
        public static void AdjustTree( RadTreeNodeCollection RTNC, Page thePage )
        {
            string Requires;
            foreach (RadTreeNode RTN in RTNC)
            {
                Requires = ( string ) RTN.Attributes[ "Requires" ];
                RTN.Visible = HasPermissions( Requires );
                if ( RTN.Attributes[ "ClientSideCommand" ] != null )
                    RTN.NavigateUrl = "javascript:" + RTN.Attributes[ "ClientSideCommand" ].Replace( "%VPath%", WebPath.VirtualAppPathNS );
                if ( RTN.Nodes.Count > 0 ) AdjustTree( RTN.Nodes, thePage );
            }
        }
        #region Populate Saved Nodes
        /// <summary>
        /// Populate saved nodes
        /// </summary>
        /// <param name="RTNC"></param>
        /// <param name="thePage"></param>
        public static void LoadSavedNodes(RadTreeView RTNC, CustomPage thePage)
        {
            // Each section is filled only if the tree already holds a node with that value. So the
            // tree markup decides which sections appear, and the same fill methods serve both
            // domain-level and user-level reports through the bool flag.
            if( RTNC.FindNodeByValue( "ReportFavorites" ) != null )
                FillTreeItem_ReportFavorites(RTNC, false);

            if( RTNC.FindNodeByValue( "ReportCustom" ) != null )
                FillTreeItem_ReportCustom(RTNC, false);

            if (RTNC.FindNodeByValue("ReportFavoritesUser") != null)
                FillTreeItem_ReportFavorites(RTNC, true);

            if (RTNC.FindNodeByValue("ReportCustomUser") != null)
                FillTreeItem_ReportCustom(RTNC, true);

            if (RTNC.FindNodeByValue("SysActivation") != null)
                FillTreeItem_SysActivation(RTNC);

            if (RTNC.FindNodeByValue("RSSFeeds") != null)
                FillTreeItem_RSSFeeds(RTNC);

            // Mail folders are fetched recursively for the current mailbox and added under the
            // MailFolders node, keeping the server's folder hierarchy.
            if (RTNC.FindNodeByValue("MailFolders") != null)
                FillTreeItem_MailFolders(RTNC.FindNodeByValue("MailFolders").Nodes, RemoteWrapper.ListFoldersRecursively(Global.CurrentUser, Global.CurrentUser.EmailAddress));
        }

        /// <summary>
        /// Fill in the user's folders, each named in the element whose unread count the pages' scripts
        /// (ChangeFolderList, FolderCountHelper) update: bold with the count while it has unread messages
        /// </summary>
        /// <param name="nodes"></param>
        /// <param name="folders"></param>
        private static void FillTreeItem_MailFolders(RadTreeNodeCollection nodes, Folder[] folders)
        {
            // Recurses through SubFolders, adding one node per folder under its parent. The node
            // value is the folder path, and the link opens the message list for the URL-encoded
            // path.
            foreach (Folder folder in folders)
            {
                string key = folder.Path.ToLowerInvariant();
                // Junk mail gets its own unread style. A "Junk E-Mail" folder with 3 unread gives
                // key "junk e-mail" and a count of " <span class="UnreadJunk">(3)</span>", and the
                // name is shown bold. With zero unread the count is empty and the weight is
                // normal.
                string count = folder.UnRead == 0 ? "" : " <span class=\"" + (key == "junk e-mail" ? "UnreadJunk" : "Unread") + "\">(" + folder.UnRead + ")</span>";
                // The span id is "fl" plus a hash of the lowercased path. Client scripts can find
                // a folder's label by that id whatever the path's case, as long as they hash the
                // same way.
                RadTreeNode rtn = new RadTreeNode(string.Format("<span id=\"fl{0}\" style=\"font-weight: {1}\">{2}{3}</span>", TextHelper.HashString(key), count == "" ? "normal" : "bold", folder.TranslatedName, count), folder.Path, "Main/frmMessages.aspx?folder=" + HttpUtility.UrlEncode(folder.Path));
                nodes.Add(rtn);
                FillTreeItem_MailFolders(rtn.Nodes, folder.SubFolders);
            }
        }

        /// <summary>
        /// Fill in the activation area with the diagnostics item
        /// </summary>
        /// <param name="RadTVSysActivation"></param>
        private static void FillTreeItem_SysActivation(RadTreeView RadTVSysActivation)
        {
            // Adds one diagnostics child under the existing SysActivation node. LoadSavedNodes
            // only calls this after finding that node.
            RadTreeNode activationNode = RadTVSysActivation.FindNodeByValue("SysActivation");

            RadTreeNode diagnosticsNode = new RadTreeNode(GlobalString("MENU_Diagnostics"));
            // Stored as an attribute rather than a URL; AdjustTree later turns it into a
            // javascript: link and swaps %VPath% for the virtual application path.
            diagnosticsNode.Attributes["ClientSideCommand"] = "OpenDiagnostic('%VPath%/About/Checkup.aspx');";
            diagnosticsNode.ImageUrl = "Status_Diagnostic.gif";
            activationNode.Nodes.Add(diagnosticsNode);
        }

        /// <summary>
        /// Looks up a global resource string by id.
        /// </summary>
        private static string GlobalString(string id)
        {
            return ResourceManager.GetGlobalResourceString(id);
        }

        /// <summary>
        /// Fill in the custom reports area
        /// </summary>
        /// <param name="RadTVFavoriteReports"></param>
        /// <param name="isUser"></param>
        private static void FillTreeItem_ReportCustom( RadTreeView RadTVFavoriteReports, bool isUser )
        {
            // Starts with the domain-level node and switches to the user-level node when isUser is
            // set. The caller has already checked that the chosen node exists.
            RadTreeNode m_reportCustom = RadTVFavoriteReports.FindNodeByValue( "ReportCustom" );
            if (isUser == true) m_reportCustom = RadTVFavoriteReports.FindNodeByValue("ReportCustomUser");
            List<ListItem> orderedReports = SortListItems("custom", isUser);
            foreach( ListItem tItem in orderedReports )
            {
                string ReportName = tItem.Text;
                string ReportID = tItem.Value;
                // The level flag is added to the format string before formatting, and the ID fills
                // both customId and PageSrc. For a user report with ID 42 the link ends
                // "frmViewReport.aspx?level=user&customId=42&PageSrc=42". Unlike favorites, an
                // empty list adds no placeholder node.
                RadTreeNode rtn = new RadTreeNode( ReportName, "", string.Format( "{0}/Reports/frmViewReport.aspx?" + (isUser == true ? "level=user&" : "") + "customId={1}&PageSrc={1}", WebPath.VirtualAppPathNS, ReportID ) );
                rtn.Value = ReportID;
                rtn.ImageUrl = "Article.gif";
                m_reportCustom.Nodes.Add( rtn );
            }
        }
        /// <summary>
        /// Fill in the favorite reports area
        /// </summary>
        /// <param name="RadTVFavoriteReports"></param>
        /// <param name="isUser"></param>
        private static void FillTreeItem_ReportFavorites( RadTreeView RadTVFavoriteReports, bool isUser )
        {
            // Picks the domain or user favorites node the same way as the custom-report method,
            // then adds one link per favorite, sorted by title.
            RadTreeNode m_favoriteReport = RadTVFavoriteReports.FindNodeByValue( "ReportFavorites" );
            if (isUser == true) m_favoriteReport = RadTVFavoriteReports.FindNodeByValue("ReportFavoritesUser");
            List<ListItem> orderedReports = SortListItems("favorite", isUser);
			
			if (orderedReports.Count > 0)
			{			
				foreach (ListItem tItem in orderedReports)
				{
					string ReportName = tItem.Text;
					string ReportID = tItem.Value;
					// Same link shape as custom reports, but with favoriteId in place of customId,
					// so the viewer can tell which kind of saved report it is opening.
					RadTreeNode rtn = new RadTreeNode(ReportName, "", string.Format("{0}/Reports/frmViewReport.aspx?" + (isUser == true ? "level=user&" : "") + "favoriteId={1}&PageSrc={1}", WebPath.VirtualAppPathNS, ReportID));
					rtn.Value = ReportID;
					rtn.ImageUrl = "Article.gif";
					m_favoriteReport.Nodes.Add(rtn);
				}
			}
			else
			{
				//Create a node stating there are no items.
				RadTreeNode item = new RadTreeNode(ResourceManager.GetGlobalResourceString("@NoItems"), "");
				// When no favorite passes the viewing check, a single placeholder node with the
				// "@NoItems" text and no link is added so the section is not empty.
				item.ImageUrl = "s.gif";
				m_favoriteReport.Nodes.Add(item);
			}
        }

        /// <summary>
        /// Sort ListItems by name.
        /// </summary>
        /// <param name="rptType"></param>
        /// <param name="isUser"></param>
        /// <returns></returns>
        private static List<ListItem> SortListItems(string rptType, bool isUser)
        {
            // Loads the reports into a two-column DataTable so that Select can sort them by title.
            // The sorted rows are then copied into ListItems, with Text holding the title and
            // Value the ID.
            DataTable theTable = new DataTable();
            theTable.Columns.Add("Title", typeof(string));
            theTable.Columns.Add("ID", typeof(string));

            // The type is matched case-insensitively. Any value other than "custom" or "favorite"
            // leaves the table empty, and an empty list is returned.
            switch (rptType.ToLowerInvariant())
            {
                case "custom":
                    CustomReport[] curReports = ReportHelper.GetCustomReports(isUser);
                    for (int i = 0; i < curReports.Length; i++)
                    {
                        DataRow NewRow = theTable.NewRow();
                        NewRow["Title"] = curReports[i].name;
                        NewRow["ID"] = curReports[i].id;
                        theTable.Rows.Add(NewRow);
                    }
                    break;
                case "favorite":
                    FavoriteReport[] favReports = ReportHelper.GetFavoriteReports(isUser);
                    for (int i = 0; i < favReports.Length; i++)
                    {
                        // A favorite is kept only if viewing is allowed for the report it points
                        // to (idReport). The row stores the favorite's own id, which is what the
                        // tree link passes on.
                        if (ReportHelper.CheckViewingSettings(favReports[i].idReport))
                        {
                            DataRow NewRow = theTable.NewRow();
                            NewRow["Title"] = favReports[i].name;
                            NewRow["ID"] = favReports[i].id;
                            theTable.Rows.Add(NewRow);
                        }
                    }
                    break;
            }
            // An empty filter selects every row, and the sort string orders them by Title
            // ascending.
            DataRow[] dr = theTable.Select("", "[Title] ASC");
            List<ListItem> orderedItems = new List<ListItem>();
            foreach (DataRow theRow in dr)
            {
                ListItem theItem = new ListItem();
                theItem.Text = theRow["Title"].ToString();
                theItem.Value = theRow["ID"].ToString();
                orderedItems.Add(theItem);
            }
            return orderedItems;
        }

        /// <summary>
        /// Fill in the RSS feeds area with the user's feeds, each name in the element RSSCountHelper updates
        /// </summary>
        /// <param name="RadTVRSS"></param>
        private static void FillTreeItem_RSSFeeds(RadTreeView RadTVRSS)
        {
            // Adds one node per RSS feed under the existing RSSFeeds node. The unread count is
            // read from the session for each feed name.
            RadTreeNode m_rssFeeds = RadTVRSS.FindNodeByValue("RSSFeeds");
            RSSData feeds = RemoteWrapper.GetRSSFeeds(Global.CurrentUser, Global.CurrentUser.domain, Global.CurrentUser.userName);
            foreach (RSSFeedData feed in feeds.Feeds)
            {
                int count = RSSCountHelper.GetCount(HttpContext.Current.Session, feed.Name);
                // The id is "rss" plus a hash of the lowercased feed name, and the name is
                // HTML-encoded. A feed with 5 unread gets bold text and " <span
                // class="Unread">(5)</span>"; with 0 the span has no style and no count.
                string text = "<span id=\"rss" + TextHelper.HashString(feed.Name.ToLowerInvariant()) + "\"" + (count == 0 ? ">" : " style=\"font-weight:bold\">") + HttpUtility.HtmlEncode(feed.Name) + (count == 0 ? "" : " <span class=\"Unread\">(" + count + ")</span>") + "</span>";
                // The node value is the feed UID, and the link opens the RSS page with that UID
                // URL-encoded.
                RadTreeNode rtn = new RadTreeNode(text, feed.UID, string.Format("{0}/Main/frmRSS.aspx?id={1}", WebPath.VirtualAppPathNS, HttpUtility.UrlEncode(feed.UID)));
                rtn.ImageUrl = "RSS.gif";
                m_rssFeeds.Nodes.Add(rtn);
            }
        }
        #endregion //Populate Saved Nodes
        #endregion //Public Methods

        #region RadMenu
        #region Public Methods
        /// <summary>
        /// Runs the shared menu setup and then the permission and link pass. A page that is not a
        /// CustomPage arrives as null, and AdjustMenu handles that.
        /// </summary>
        public static void Setup(RadMenu menu, Page thePage)
        {
            RadHelper.Setup(menu, thePage);
            AdjustMenu(menu.Items, thePage as CustomPage);
        }

        /// <summary>
        /// Depth-first pass over the menu. Visibility comes from the "Requires" attribute, and the
        /// "MenuID" attribute selects a client-side link for the help, about and site entries.
        /// Those items are set not to post back, so a click runs only the script.
        /// </summary>
        public static void AdjustMenu(RadMenuItemCollection RMIC, CustomPage thePage )
        {
            string Requires, MenuID;
            foreach (RadMenuItem RMI in RMIC )
            {
                Requires = ( string ) RMI.Attributes[ "Requires" ];
                MenuID = ( string ) RMI.Attributes[ "MenuID" ];
                RMI.Visible = HasPermissions( Requires );
                switch ( MenuID )
                {
                    case "HelpForThisPage":
                        // Page-specific help needs the page ID. With a null page the link is left
                        // as it was, but the item is still set not to post back.
                        if ( thePage != null ) RMI.NavigateUrl = "javascript:BringUpHelp('" + Utility.GetHelpURL() + string.Format( "&page={0}", HttpUtility.UrlPathEncode( thePage.GetPageID() ) ) + "')";
                        RMI.PostBack = false;
                        break;
                    case "HelpTopics":
                        RMI.NavigateUrl = "javascript:BringUpHelp('" + Utility.GetHelpURL() + "')";
                        RMI.PostBack = false;
                        break;
                    case "GettingStarted":
                        // UrlPathEncode turns the space into %20, so the help page parameter
                        // becomes "Getting%20Started".
                        RMI.NavigateUrl = "javascript:BringUpHelp('" + Utility.GetHelpURL() + string.Format("&page={0}", HttpUtility.UrlPathEncode("Getting Started")) + "')";
                        RMI.PostBack = false;
                        break;
                    case "About":
                        RMI.NavigateUrl = "javascript:BringUpAbout('" + WebPath.VirtualAppPath + "About/frmAbout.aspx')";
                        RMI.PostBack = false;
                        break;
                    case "EvbeDexSite":
                        // The external page's query carries "SM" followed by the version string
                        // used for help links.
                        RMI.NavigateUrl = string.Format("javascript:BringUpWindow_SSVersion('http://www.vendor.example/default.aspx?_prg={0}&_camp=1')", "SM" + Utility.VersionForHelp());
                        RMI.PostBack = false;
                        break;
                    default:
                        break;
                }
                // Children are adjusted before the parent's attributes are cleared.
                if ( RMI.Items.Count > 0 ) AdjustMenu( RMI.Items, thePage );
                // Clearing drops Requires and MenuID once they have been used. A second pass over
                // the same items would then find no Requires and make every item visible.
                RMI.Attributes.Clear();
            }
        }

        #region Move Menu
        /// <summary>
        /// A menu item which is a shared folder that can be moved to
        /// </summary>
        /// <param name="menu">The parent menu</param>
        /// <param name="folderFriendlyName">The friendly name of the shared folder</param>
        /// <param name="shareID">The id of the shared folder</param>
        /// <param name="owner">The owner of the shared folder</param>
        private static void AddMoveToSharedFolderMenuItem(RadMenuItem menu, string folderFriendlyName, string shareID, string owner)
        {
            // Inserts the item before the first sibling whose text sorts after the friendly name,
            // so a sorted list stays sorted. With "Alpha" and "Gamma", "Beta" lands at index 1; if
            // nothing sorts after it, it is appended.
            RadMenuItem moveToSharedItem = new RadMenuItem();
            int index = menu.Items.Count;
            for (int i = 0; i < menu.Items.Count; i++)
            {
                if (menu.Items[i].Text.CompareTo(folderFriendlyName) > 0)
                {
                    index = i;
                    break;
                }
            }

            moveToSharedItem.Text = folderFriendlyName;
            // The value joins the share ID and the owner with '*', so whatever handles the
            // selection must split on that character to recover both.
            moveToSharedItem.Value = shareID + "*" + owner;
            menu.Items.Insert(index, moveToSharedItem);
        }


        /// <summary>
        /// Build a move to folder menu item for a folder and all it's subfolders
        /// </summary>
        /// <param name="menu">the menu to build off</param>
        /// <param name="folder">the folder to build off</param>
        /// <param name="namePrefix">any number of dots needed to signify how many folders deep this result is</param>
        private static void BuildMoveToFolderMenuItem(RadMenuItem menu, Folder folder, string namePrefix, bool ajax)
        {
            // Adds a menu item for the folder, valued by its path, then recurses into the
            // subfolders. With ajax set, the item calls the client MoveMenu function with the
            // escaped path rather than posting back.
            RadMenuItem moveToFolderItem = new RadMenuItem();
            moveToFolderItem.Text = namePrefix + folder.TranslatedName;
            moveToFolderItem.Value = folder.Path;
            if (ajax)
            {
                moveToFolderItem.NavigateUrl = "javascript:MoveMenu('" + TextHelper.EscapeString(folder.Path) + "');";
            }

            menu.Items.Add(moveToFolderItem);

            foreach (Folder subFolder in folder.SubFolders)
            {
                // Subfolders get an empty prefix and nest as child items, so depth is shown by the
                // menu hierarchy and not by the text.
                BuildMoveToFolderMenuItem(moveToFolderItem, subFolder, string.Empty, ajax);
            }

            // Past 14 children, a user with scrollMenu enabled gets a fixed 300-pixel submenu
            // height, which lets a long list scroll.
            if (moveToFolderItem.Items.Count > 14 &&
                UserCache.GetUsersMailSettings(Global.CurrentUser, Global.CurrentUser.EmailAddress).scrollMenu)
            {
                moveToFolderItem.GroupSettings.Height = new Unit(300);
            }
        }

        /// <summary>
        /// Build a move to menu item for a message that can be moved and one that only can be copied
        /// </summary>
        /// <param name="rmi">the menu item to put the items on</param>
        /// <param name="thePage">the calling page</param>
        /// <param name="folder">a folder we aren't allowed to move to</param>
        public static void BuildMoveMenu(RadMenuItem rmi, CustomPage thePage, string folder, bool shared, ShareAccess acces, bool Ajax)
        {
            // Access is read again here for the given folder in the current resource owner's
            // share. It decides below whether the item reads Copy or Move.
            ShareAccess access = WebHelper.Current.GetAccessToShare(Global.CurrentUser, WebHelper.Current.ResourceOwnerUsername, SharingItem.Folder, folder);

            // The item stays hidden while it is built. Returning early for drafts leaves it
            // hidden, and it is only shown once the folder and share entries are added.
            rmi.PostBack = false;
            rmi.Visible = false;

            // Any access level below Full lets messages only be copied, so the label changes to
            // Copy. This depends on the order of the ShareAccess values.
            if (access < ShareAccess.Full)
            {
                rmi.Text = ResourceManager.GetGlobalResourceString("@Copy");
            }
            else
            {
                rmi.Text = ResourceManager.GetGlobalResourceString("@Move");
            }

            // get the level that these messages exist in so we don't allow moving them to the same folder, private
            string sharedString = folder.Trim().ToLowerInvariant();

            // Messages in drafts get no menu at all. For other folders, every top-level folder
            // except one named drafts is added with its whole subtree.
            if (folder.ToLowerInvariant() != "drafts")
            {
                foreach (Folder folder2 in RemoteWrapper.ListFoldersRecursively(Global.CurrentUser, Global.CurrentUser.EmailAddress))
                {
                    if (folder2.Name.ToLowerInvariant() != "drafts")
                    {
                        BuildMoveToFolderMenuItem(rmi, folder2, null, Ajax);
                    }
                }
            }
            else
            {
                return;
            }

            // Shared targets are added only with enterprise functionality, and only for folder
            // shares the user holds with Full access.
            if (CustomMailPage.HasEnterpriseFunctionality)
            {
                // add shared folders and users who can share
                foreach (ShareConnectorData scd in RemoteWrapper.GetUsersShareConnectors(Global.CurrentUser))
                {
                    // Only include folders for now
                    if (scd.ShareType == SharingItem.Folder && scd.Access == ShareAccess.Full)
                    {
                        if (!shared || sharedString != scd.ItemID.ToLowerInvariant())
                        {
                            // The friendly name is split on backslashes. Every part but the last
                            // becomes a nested submenu, reused if found and otherwise inserted in
                            // lowercase order. For "Team\Projects\Docs", "Team" and "Projects" are
                            // found or created and "Docs" becomes the target.
                            string[] parts = scd.FriendlyName.Split('\\');
                            RadMenuItem curItem = rmi;
                            for (int i = 0; i < parts.Length - 1; i++)
                            {
                                int index = curItem.Items.Count;
                                string val = parts[i];
                                RadMenuItem subItem = null;
                                for (int j = 0; j < curItem.Items.Count; j++)
                                {
                                    RadMenuItem temp = curItem.Items[j];
                                    if (temp.Text.EqualsInvariant(val))
                                    {
                                        subItem = temp;
                                        break;
                                    }
                                    else if (temp.Text.ToLowerInvariant().CompareTo(val.ToLowerInvariant()) > 0)
                                    {
                                        index = j;
                                        break;
                                    }
                                }
                                if (subItem == null)
                                {
                                    subItem = new RadMenuItem(val);
                                    curItem.Items.Insert(index, subItem);
                                }

                                curItem = subItem;
                            }

                            // The last part becomes the target item, carrying the share ID and
                            // owner.
                            AddMoveToSharedFolderMenuItem(curItem, parts[parts.Length - 1], scd.ItemID, scd.OwnerUsername);
                        }
                    }
                }
            }
            rmi.Visible = true;

            // Uses the same rule as folder submenus: over 14 top-level entries and scrollMenu
            // enabled gives a 300-pixel scrolling group.
            if (rmi.Items.Count > 14 &&
                UserCache.GetUsersMailSettings(Global.CurrentUser, Global.CurrentUser.EmailAddress).scrollMenu)
            {
                rmi.GroupSettings.Height = new Unit(300);
            }
        }
        #endregion //Mail Menu

        /// <summary>
        /// Returns true for a null or empty list. Otherwise each comma-separated token is
        /// upper-cased and checked in order, and the first failing check returns false. Most tokens
        /// only reject, so all of them must pass. A few (DECLUDE, DOMAINSETTINGS,
        /// ENABLEPOPRETRIEVAL, REPORTEMAIL) return their own result at once and skip the rest.
        /// Unknown tokens are ignored.
        /// </summary>
        public static bool HasPermissions( string req )
        {
            UserData user = Global.CurrentUser;
            // When the user has no domain or the lookup throws, a default-constructed settings
            // object is used, so the domain-based tokens read its default flags.
            DomainSettingsData dsData = new DomainSettingsData();
            GlobalMailSettingsData gms = UserCache.GetGlobalMailSettings( Global.CurrentUser );
            try
            {
                if (!String.IsNullOrEmpty(user.domain))
                    dsData = UserCache.GetDomainSettings(user, user.domain);
            }
            catch( Exception ) //error getting domain data
            { }

            if( req != null && req.Length > 0 )
            {
                // Tokens are not trimmed, so "ADMIN, ACTIVATED" yields " ACTIVATED", which matches
                // no case and is skipped.
                string[] requirements = req.Split( ',' );
                foreach( string r in requirements )
                {
                    switch( r.ToUpperInvariant() )
                    {
                        case "ALLOWDOMAINSKINS":
                            try
                            {
                                if( !gms.allowSkinSettingForDomains )
                                    return false;
                            }
                            catch
                            {
                                return false;
                            }
                            break;
                        case "ALLOWUSERSKINS":
                            try
                            {
                                if( !dsData.allowSkinSettingForUsers )
                                    return false;
                            }
                            catch
                            {
                                //leave user non-admin
                                return false;
                            }
                            break;
                        case "ADMIN":
                            // Passes for a signed-in admin session or a user flagged as system
                            // admin.
                            if( Global.CurrentAdmin == null && !user.securityFlags.IsSystemAdmin ) return false;
                            break;
                        case "ACTIVATED":
                            if( !Global.IsActivated ) return false;
                            break;
                        case "AUTORESPONDER":
                            try
                            {
                                if( gms.arRestrictionLevel == AutoResponseRestrictionLevel.Disabled ) return false;
                            }
                            catch
                            {
                                return false;
                            }
                            break;
                        case "DECLUDE":
                            try
                            {
                                SpamSettingsData ssd = RemoteWrapper.GetGlobalSpamSettings( Global.CurrentUser );
                                // The Declude spam setting becomes the whole answer, and any token
                                // after it is not evaluated. Failing to read the settings counts
                                // as not allowed.
                                return ssd.spamCheckDecludeEnabled;
                            }
                            catch
                            {
                                return false;
                            }
                        case "FREEVERSION":
                            if (!Licensing.Licensing.IsFreeKey(Licensing.Licensing.CurrentLicenseKey)) return false;
                            break;
                        case "DOMAINFOLDERAUTOCLEAN":
                            if ( !gms.autoCleanAllowDomainOverride ) return false;
                            break;
                        case "DOMAINADMIN":
                            if( !( user.securityFlags.IsDomainAdmin || user.securityFlags.IsSystemAdmin ) ) return false;
                            break;
                        case "DOMAINSETTINGS":
                            // Passes only if domains may set skins or override the URL, or the
                            // domain shares calendars, and the license is not the lite version.
                            // The result is returned at once either way.
                            if (gms.allowSkinSettingForDomains || gms.allowDomainsToOverrideUrl || dsData.sharedCalendars)
                                if (Licensing.Licensing.IsLiteVersion == false) return true;
                            return false;
                        case "ENABLEPOPRETRIEVAL":
                            // Needs both the domain and the user to allow POP retrieval, and
                            // returns the user's flag as the final result.
                            if (!dsData.enablePopRetrieval)
                                return false;
                            return user.enablePopRetrieval;
                        case "NOTDOMAINADMIN":
                            if( ( user.securityFlags.IsDomainAdmin || user.securityFlags.IsSystemAdmin ) ) return false;
                            break;
                        case "ENTERPRISE": //is lic enterprise or internal
                            if( !CustomMailPage.HasEnterpriseFunctionality ) return false;
                            break;
                        case "NOTLITE":
                            if (Licensing.Licensing.IsLiteVersion == true) return false;
                            break;
                        case "DOMAINKEYS":
                            // Reads the domain settings straight from the remote service instead
                            // of using dsData, so this token does not fall back to defaults when
                            // the user has no domain.
                            DomainSettingsData _dsData = RemoteWrapper.GetDomainSettings(Global.CurrentUser, Global.CurrentUser.domain);
                            if (!_dsData.enableDomainKeySigning)
                                return false;
                            break;
                        case "REPORTEMAIL":
                            return ReportHelper.IsEmailEnabled();
                        case "LISTMODERATOR":
                            if (!(user.isListModerator || user.securityFlags.IsDomainAdmin || user.securityFlags.IsSystemAdmin))
                                return false;
                            break;
                        case "SHARING":
                            // Passes if the domain shares any one item kind: calendars, contacts,
                            // folders, the global address list, tasks or notes.
                            if (dsData.sharedCalendars || dsData.sharedContacts || dsData.sharedFolders || dsData.sharedGlobalAddressList || dsData.sharedTasks || dsData.sharedNotes)
                                break;

                            return false;
                        case "SHOWLISTMENU":
                            if (!dsData.showListMenu)
                                return false;
                            break;
                        case "SHOWDOMAINALIASMENU":
                            if (!dsData.showDomainAliasMenu)
                                return false;
                            break;
                        case "SHOWCONTENTFILTERMENU":
                            if (!dsData.showContentFilteringMenu)
                                return false;
                            break;
                        case "SHOWSPAMMENU":
                            if (!dsData.showSpamMenu)
                                return false;
                            break;
                        case "USERREPORTS":
                            if (!dsData.showUserReports)
                                return false;
                            break;
                        case "DOMAINREPORTS":
                            if (!dsData.showDomainReports)
                                return false;
                            break;
                        case "ADI":
                            if (!dsData.ActiveDirectoryIntegration)
                                return false;
                            break;
                    }
                }
            }
            return true;
        }
        #endregion //Public Methods
        #endregion //RadMenu
    }
}
