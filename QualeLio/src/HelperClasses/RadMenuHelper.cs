/*
 * Configures Telerik RadMenu controls for the web client. Setup applies common timing and skin
 * settings. The Build methods load a menu definition from cached XML and pass it through
 * TranslateMenu, which resolves text markers, prefixes image and link paths, and hides items whose
 * "Requires" list fails HasPermissions. BuildMoveMenu fills a submenu with the user's folder tree
 * and any fully shared folders. GetHelpURL and VersionForHelp build role-specific help links used
 * by the menu items.
 */
using System;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using EvbeDex.Web;
using EvbeDex.Common;
using EvbeDex.ZallaLio.Remoting;
using EvbeDex.ZallaLio.Remoting.Sharing;
using Telerik.WebControls;

namespace QualeLio.HelperClasses
{
	public class RadMenuHelper
	{
		/// <summary>
		/// The item value packs share ID and owner as "shareID*owner", for example "s1*owner1". The
		/// escaped value is passed to the client-side MoveMenu function.
		/// </summary>
		private static void AddMoveToSharedFolderMenuItem(RadMenuItem menu, string folderFriendlyName, string shareID, string owner)
		{
            RadMenuItem childMenu = new RadMenuItem();
			childMenu.Text = folderFriendlyName;
			childMenu.Value = shareID + "*" + owner;
			childMenu.NavigateUrl = "javascript:MoveMenu('" + TextHelper.EscapeString(childMenu.Value) + "');";
			menu.Items.Add(childMenu);
		}

		/// <summary>
		/// Recursive: each folder adds one item and then its subfolders beneath it. namePrefix
		/// applies only at the top level, because children receive "". A null prefix simply yields
		/// the folder name. Without ajax the item carries only its path as Value and gets no link.
		/// </summary>
		private static void BuildMoveToFolderMenuItem(RadMenuItem menu, Folder folder, string namePrefix, bool ajax)
		{
            RadMenuItem childMenu = new RadMenuItem();
			childMenu.Text = namePrefix + folder.TranslatedName;
			childMenu.Value = folder.Path;
			if(ajax)
                childMenu.NavigateUrl = "javascript:MoveMenu('" + TextHelper.EscapeString(folder.Path) + "');";
			menu.Items.Add(childMenu);

			foreach(Folder child in folder.SubFolders)
				BuildMoveToFolderMenuItem(childMenu, child, "", ajax);

			// A submenu with more than 14 items gets a fixed 310-pixel height, but only when the
			// user's scrollMenu setting is on. The settings are looked up once for every folder
			// that passes the count check.
			if(childMenu.Items.Count > 14 && UserCache.GetUsersMailSettings(Global.CurrentUser, Global.CurrentUser.EmailAddress).scrollMenu)
				childMenu.GroupSettings.Height = Unit.Pixel(310);
		}

		public static void Setup(RadMenu RM, CustomPage thePage)
		{
			// Menus open with no delay, close after 50, and never animate. The skin comes from the
			// page theme's Controls folder.
			RM.EnableScreenBoundaryDetection = true;
			RM.ExpandDelay = 0;
			RM.CollapseDelay = 50;
			RM.ExpandAnimation.Type = Telerik.WebControls.AnimationType.None;
			RM.CollapseAnimation.Type = Telerik.WebControls.AnimationType.None;
			RM.SkinsPath = WebPath.VirtualSkinPath + thePage.Theme + "/Controls/";
			RM.Skin = "Menu";
		}

		/// <summary>
		/// Fills the first root item of RM, so RM must already contain at least one item. Ajax is
		/// false here, so the folder entries carry values but no javascript links.
		/// </summary>
		public static void BuildMoveMenu(RadMenu RM, CustomPage thePage, string folder, bool shared, ShareAccess acces)
		{
			Setup(RM, thePage);
			BuildMoveMenu(RM.Items[0], thePage, folder, shared, acces, false);
		}

		public static void BuildMoveMenu(RadMenuItem rmi, CustomPage thePage, string folder, bool shared, ShareAccess acces, bool Ajax)
		{
			// Users with less than Full access to the current folder see a "copy" label instead of
			// "move".
			ShareAccess folderAccess = Sharing.WebHelper.Current.GetAccessToShare(Global.CurrentUser, Sharing.WebHelper.Current.ResourceOwnerUsername, EvbeDex.ZallaLio.Remoting.Sharing.SharingItem.Folder, folder);

			rmi.PostBack = false;
			// The item stays hidden unless the method reaches its end, so the early return for
			// drafts leaves it invisible.
			rmi.Visible = false;
			
            if(folderAccess < ShareAccess.Full)
                rmi.Text = ResourceManager.GetGlobalResourceString("@CopyToFolder");
			else
                rmi.Text = ResourceManager.GetGlobalResourceString("@MoveToFolder");
			
            rmi.ImageUrl = WebPath.VirtualSkinPath + thePage.Theme + "/Images/Icons/MoveTo.png";
			// A trimmed, lowercased copy used to compare against share item IDs.
			string currFolder = folder.Trim().ToLowerInvariant();
			// Viewing the drafts folder offers no move or copy targets at all.
			if(folder.ToLowerInvariant() != "drafts")
			{
				foreach(Folder tempFolder in RemoteWrapper.ListFoldersRecursively(QualeLio.Global.CurrentUser, QualeLio.Global.CurrentUser.EmailAddress))
				{
					string temp = tempFolder.Name.ToLowerInvariant();
					// Only top-level folders named "drafts" in any letter case are skipped.
					// Subfolders are added by the recursion without this check.
					switch(temp)
					{
						case "drafts":
							continue;

						default:
							BuildMoveToFolderMenuItem(rmi, tempFolder, null, Ajax);
							break;
					}
				}
			}
			else
				return;

			// With enterprise functionality, folder shares are added only when the user has Full
			// access. When viewing a shared folder, that same share is left out so it is not
			// offered as a target for itself.
			if(CustomPage.HasEnterpriseFunctionality)
			{
				foreach(ShareConnectorData connector in RemoteWrapper.GetUsersShareConnectors(Global.CurrentUser))
				{
					if(connector.ShareType != EvbeDex.ZallaLio.Remoting.Sharing.SharingItem.Folder)
						continue;
					if(connector.Access != ShareAccess.Full)
						continue;
					if(shared && currFolder == connector.ItemID.ToLowerInvariant())
						continue;

					AddMoveToSharedFolderMenuItem(rmi, connector.FriendlyName, connector.ItemID, connector.OwnerUsername);
				}
			}

            rmi.Visible = true;
			// Same 14-item scrolling rule as BuildMoveToFolderMenuItem, applied to the top-level
			// list.
			if(rmi.Items.Count > 14 && UserCache.GetUsersMailSettings(Global.CurrentUser, Global.CurrentUser.EmailAddress).scrollMenu)
				rmi.GroupSettings.Height = Unit.Pixel(310);
		}

		/// <summary>
		/// Translates items already present in RM, without domain settings.
		/// </summary>
		public static RadMenu BuildMenu(RadMenu RM, CustomPage thePage)
		{
			Setup(RM, thePage);
			TranslateMenu(RM.Items, thePage, null);
            
			return RM;
		}

		public static RadMenu BuildUserMenu(RadMenu RM, CustomPage thePage)
		{
			// The client menu definition comes from MenuClient.xml through CacheHelper with a
			// value of 120. Setup runs before the XML is loaded into the menu.
			string xml = CacheHelper.GetTextFileVirtual(WebPath.VirtualAppPath + "App_Data/MenuClient.xml", 120);
			
            Setup(RM, thePage);

			RM.LoadXmlString(xml);
			// Only the user menu passes domain settings, which the settings-based "Requires"
			// tokens read.
			TranslateMenu(RM.Items, thePage, UserCache.GetDomainSettings(Global.CurrentUser, Global.CurrentUser.domain));

			return RM;
		}

		public static RadMenu BuildSystemAdminMenu(RadMenu RM, CustomPage thePage)
		{
			// Loads MenuAdmin.xml the same way as the user menu and translates it without domain
			// settings.
			string xml = CacheHelper.GetTextFileVirtual(WebPath.VirtualAppPath + "App_Data/MenuAdmin.xml", 120);
			
            Setup(RM, thePage);

			RM.LoadXmlString(xml);
			TranslateMenu(RM.Items, thePage, null);

			return RM;
		}

		/// <summary>
		/// Walks the item tree depth-first. A text starting with "@" is looked up in global
		/// resources with its marker. "$" is looked up in page strings without the marker, and only
		/// when a page is given. "#" is looked up in global resources without the marker. Texts of
		/// one character or less are left unchanged. The theme defaults to "NewLook" when thePage
		/// is null.
		/// </summary>
		public static void TranslateMenu(RadMenuItemCollection RMIC, CustomPage thePage, DomainSettingsData settings)
		{
			string theme = "NewLook";
			if(thePage != null)
				theme = thePage.Theme;
            
            foreach (RadMenuItem rmi in RMIC)
            {
                if (rmi.Text != null && rmi.Text.Length > 1)
                {
                    if (rmi.Text[0] == '@')
                        rmi.Text = ResourceManager.GetGlobalResourceString(rmi.Text);
                    else if (rmi.Text[0] == '$') { if (thePage != null) rmi.Text = thePage.PageString(rmi.Text.Substring(1)); }
                    else if (rmi.Text[0] == '#') rmi.Text = ResourceManager.GetGlobalResourceString(rmi.Text.Substring(1));
                }

                // Image and link values in the XML are relative. They are prefixed with the theme
                // skin path and the application path respectively.
                if (rmi.ImageUrl != null && rmi.ImageUrl.Length > 0)
                    rmi.ImageUrl = WebPath.VirtualSkinPath + theme + "/" + rmi.ImageUrl;

                if (rmi.NavigateUrl != null && rmi.NavigateUrl.Length > 0)
                    rmi.NavigateUrl = WebPath.VirtualAppPath + rmi.NavigateUrl;

                string req = rmi.Attributes["Requires"];
                string ClientSideCommand = rmi.Attributes["ClientSideCommand"];
                string MenuID = rmi.Attributes["MenuID"];

                // Visibility is recomputed from the item's "Requires" attribute.
                rmi.Visible = HasPermissions(req, settings, Global.CurrentUser);

                // A ClientSideCommand replaces the prefixed NavigateUrl, and a known MenuID below
                // replaces both.
                if (ClientSideCommand != null)
                    rmi.NavigateUrl = "javascript:" + ClientSideCommand;

                switch (MenuID)
                {
                    case "HelpForThisPage":
                        if (thePage != null)
                            rmi.NavigateUrl = "javascript:BringUpHelp('" + GetHelpURL() + "&page=" + HttpUtility.UrlPathEncode(thePage.GetPageID()) + "')";
                        rmi.PostBack = false;
                        break;

                    case "HelpTopics":
                        rmi.NavigateUrl = "javascript:BringUpHelp('" + GetHelpURL() + "')";
                        rmi.PostBack = false;
                        break;

                    case "GettingStarted":
                        rmi.NavigateUrl = "javascript:BringUpHelp('" + GetHelpURL() + "&page=" + HttpUtility.UrlPathEncode("Getting Started") + "')";
                        rmi.PostBack = false;
                        break;

                    case "About":
                        rmi.NavigateUrl = "javascript:BringUpAbout('" + WebPath.VirtualAppPath + "About/frmAbout.aspx')";
                        rmi.PostBack = false;
                        break;

                    case "EvbeDexSite":
                        // The program code is "SM" followed by the three-part assembly version
                        // from VersionForHelp.
                        rmi.NavigateUrl = string.Format("javascript:BringUpWindow_SSVersion('http://www.vendor.example/default.aspx?_prg={0}&_camp=1')", string.Format("SM{0}", VersionForHelp()));
                        rmi.PostBack = false;
                        break;
                }

                // Children are translated with the same page and settings before this item's
                // attributes are cleared.
                if (rmi.Items.Count > 0)
                    TranslateMenu(rmi.Items, thePage, settings);

                // Clearing removes Requires, ClientSideCommand, MenuID and any other attributes
                // once they have been read.
                rmi.Attributes.Clear();
            }
		}

        /// <summary>
        /// req is a comma-separated list of case-insensitive tokens, and every token must pass.
        /// Null or empty req, and unknown tokens, count as passing. Tokens are not trimmed, so
        /// "ADMIN, ACTIVATED" checks "ADMIN" and the unmatched " ACTIVATED". DECLUDE,
        /// DOMAINSETTINGS and ENABLEPOPRETRIEVAL return their own result at once, so later tokens
        /// are not checked. Settings lookups that throw inside a try hide the item.
        /// </summary>
        private static bool HasPermissions(string req, DomainSettingsData settings, UserData user)
        {
            if (req != null && req.Length > 0)
            {
                foreach (string s in req.Split(','))
                {
                    switch (s.ToUpperInvariant())
                    {
                        case "ALLOWDOMAINSKINS":
                            try
                            {
                                if (!UserCache.GetGlobalMailSettings(Global.CurrentUser).allowSkinSettingForDomains)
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
                                if (!UserCache.GetDomainSettings(Global.CurrentUser, Global.CurrentUser.domain).allowSkinSettingForUsers)
                                    return false;
                            }
                            catch
                            {
                                return false;
                            }
                            break;
                        case "ADMIN":
                            // Passes when an admin session exists, or when the user is a system
                            // admin.
                            if (Global.CurrentAdmin == null && user.securityFlags.IsSystemAdmin == false)
                                return false;
                            break;
                        case "ACTIVATED":
                            if (!Global.IsActivated)
                                return false;
                            break;
                        case "AUTORESPONDER":
                            try
                            {
                                if (UserCache.GetGlobalMailSettings(Global.CurrentUser).arRestrictionLevel == AutoResponseRestrictionLevel.Disabled)
                                    return false;
                            }
                            catch
                            {
                                return false;
                            }
                            break;
                        case "DECLUDE":
                            try
                            {
                                SpamSettingsData systemSpam = RemoteWrapper.GetGlobalSpamSettings(Global.CurrentUser);
                                return systemSpam.spamCheckDecludeEnabled;
                            }
                            catch
                            {
                                return false;
                            }
                        case "FREEVERSION":
                            if (!Licensing.Licensing.IsFreeKey(Licensing.Licensing.CurrentLicenseKey))
                                return false;
                            break;
                        case "DOMAINADMIN":
                            if (user.securityFlags.IsDomainAdmin == false && user.securityFlags.IsSystemAdmin == false)
                                return false;
                            break;
                        case "DOMAINSETTINGS":
                            // This is actually used like "if domainsettings == false" and then hides the menu
                            return UserCache.GetGlobalMailSettings(Global.CurrentUser).allowSkinSettingForDomains || UserCache.GetGlobalMailSettings(Global.CurrentUser).allowDomainsToOverrideUrl;
                        case "ENABLEPOPRETRIEVAL":
                            // Needs POP retrieval enabled both for the domain and for the user.
                            if (settings.enablePopRetrieval)
                                return user.enablePopRetrieval;
                            else
                                return false;
                        case "NOTDOMAINADMIN":
                            // The inverse of DOMAINADMIN: hidden for domain admins and system
                            // admins.
                            if (user.securityFlags.IsDomainAdmin || user.securityFlags.IsSystemAdmin)
                                return false;
                            break;
                        case "ENTERPRISE":
                            if (!CustomPage.HasEnterpriseFunctionality)
                                return false;
                            break;
                        case "LISTMODERATOR":
                            // List moderators, domain admins and system admins pass.
                            if (!user.isListModerator && !user.securityFlags.IsDomainAdmin && !user.securityFlags.IsSystemAdmin)
                                return false;
                            break;
                        case "SHARING":
                            // Passes if any one kind of sharing is enabled for the domain.
                            if (!(settings.sharedCalendars || settings.sharedContacts || settings.sharedFolders || settings.sharedGlobalAddressList || settings.sharedTasks || settings.sharedNotes))
                                return false;
                            break;
                        case "SHOWLISTMENU":
                            if (!settings.showListMenu)
                                return false;
                            break;
                        case "SHOWDOMAINALIASMENU":
                            if (!settings.showDomainAliasMenu)
                                return false;
                            break;
                        case "SHOWCONTENTFILTERMENU":
                            if (!settings.showContentFilteringMenu)
                                return false;
                            break;
                        case "SHOWSPAMMENU":
                            if (!settings.showSpamMenu)
                                return false;
                            break;
                        case "REPORTS":
                            if (!settings.showUserReports)
                                return false;
                            break;
                        case "ADI":
                            if (!settings.ActiveDirectoryIntegration)
                                return false;
                            break;

                    }
                }
            }

            return true;
        }

		/// <summary>
		/// Chooses an audience code from the session: SA for a system admin in an admin session, DA
		/// for a domain admin, otherwise USR. The matching help type then decides the form. Full or
		/// an unlisted type gives "?p=&lt;code&gt;", Specialized gives "?p=_&lt;code&gt;", and
		/// Custom appends "?p=&lt;code&gt;" to Global.HelpURL. For example, a domain admin with
		/// Specialized gets "...Default.aspx?p=_DA&amp;v=" plus the version. The result always ends
		/// in a query string, which callers extend with "&amp;page=".
		/// </summary>
		public static string GetHelpURL()
		{
			string helpSite = string.Format("http://www.vendor.example/Help/Mail/v4/Default.aspx");
			if (Global.CurrentAdmin != null)
			{
				Global.HelpTypes tempHelpType;
				// In an admin session that is not a system admin, the current user's domain-admin
				// flag decides between DA and USR.
				if (Global.CurrentAdmin.securityFlags.IsSystemAdmin)
				{
					tempHelpType = Global.HelpType_SA;
					switch (tempHelpType)
					{
						case Global.HelpTypes.Full:
							return helpSite + string.Format("?p=SA&v={0}", VersionForHelp());
						case Global.HelpTypes.Specialized:
							return helpSite + string.Format("?p=_SA&v={0}", VersionForHelp());
						case Global.HelpTypes.Custom:
							return Global.HelpURL + string.Format("?p=SA&v={0}", VersionForHelp());
						default:
							return helpSite + string.Format("?p=SA&v={0}", VersionForHelp());
					}
				}
				// else if a domain admin
				else if (Global.CurrentUser != null && Global.CurrentUser.securityFlags.IsDomainAdmin)
				{
					tempHelpType = Global.HelpType_DA;
					switch (tempHelpType)
					{
						case Global.HelpTypes.Full:
							return helpSite + string.Format("?p=DA&v={0}", VersionForHelp());
						case Global.HelpTypes.Specialized:
							return helpSite + string.Format("?p=_DA&v={0}", VersionForHelp());
						case Global.HelpTypes.Custom:
							return Global.HelpURL + string.Format("?p=DA&v={0}", VersionForHelp());
						default:
							return helpSite + string.Format("?p=DA&v={0}", VersionForHelp());
					}
				}
				// otherwise assume nothing and show the standard usr help
				else
				{
					Global.HelpTypes tempT = Global.HelpType_U;
					switch (tempT)
					{
						case Global.HelpTypes.Full:
							return helpSite + string.Format("?p=USR&v={0}", VersionForHelp());
						case Global.HelpTypes.Specialized:
							return helpSite + string.Format("?p=_USR&v={0}", VersionForHelp());
						case Global.HelpTypes.Custom:
							return Global.HelpURL + string.Format("?p=USR&v={0}", VersionForHelp());
						default:
							return helpSite + string.Format("?p=USR&v={0}", VersionForHelp());
					}
				}
			}
			else if (Global.CurrentUser != null && Global.CurrentUser.securityFlags.IsDomainAdmin)
			{
				Global.HelpTypes tempHelpType = Global.HelpType_DA;
				switch (tempHelpType)
				{
					case Global.HelpTypes.Full:
						return helpSite + string.Format("?p=DA&v={0}", VersionForHelp());
					case Global.HelpTypes.Specialized:
						return helpSite + string.Format("?p=_DA&v={0}", VersionForHelp());
					case Global.HelpTypes.Custom:
						return Global.HelpURL + string.Format("?p=DA&v={0}", VersionForHelp());
					default:
						return helpSite + string.Format("?p=DA&v={0}", VersionForHelp());
				}
			}
			// otherwise assume nothing and show the standard usr help
			switch (Global.HelpType_U)
			{
				case Global.HelpTypes.Full:
					return helpSite + string.Format("?p=USR&v={0}", VersionForHelp());
				case Global.HelpTypes.Specialized:
					return helpSite + string.Format("?p=_USR&v={0}", VersionForHelp());
				case Global.HelpTypes.Custom:
					return Global.HelpURL + string.Format("?p=USR&v={0}", VersionForHelp());
				default:
					return helpSite + string.Format("?p=USR&v={0}", VersionForHelp());
			}
		}

		public static string VersionForHelp()
		{
			// Version.ToString(3) keeps only major.minor.build and drops the revision.
			return System.Reflection.Assembly.GetExecutingAssembly().GetName().Version.ToString(3);
		}
	}
}
