/*
 * Builds Telerik panel bar menus for the web pages. Setup sets the skin and resolves
 * resource-marked item texts. AddTemplate and AddReminders add a header item whose single child
 * hosts a loaded user control. AddGroupware and the Add...Bar methods build groups of navigation
 * links, adding one link per matching shared item stored in session under "SharedItems" when
 * enterprise features and the domain setting allow it. After building its links, each group scores
 * them against the current request URL, highlights the best one, and records in session
 * "OverallScore"/"OverallBest" which group matched best, so the session must already hold an int
 * under "OverallScore".
 */
using EvbeDex.Common;
using EvbeDex.ZallaLio.Remoting.Sharing;
using EvbeDex.Web;
using Telerik.WebControls;
using EvbeDex.ZallaLio.Remoting;

namespace QualeLio.HelperClasses
{
	public class RadPanelHelper {
		/// <summary>
		/// Points the bar at the current theme's control skins, then resolves the texts of the
		/// items already in the bar; items added after this call are not translated by it.
		/// </summary>
		public static void Setup(RadPanelbar PB, CustomMasterPage thePage)
		{
			// Example: theme "Blue" gives VirtualSkinPath + "Blue/Controls/".
			PB.SkinsPath = WebPath.VirtualSkinPath + thePage.Page.Theme + "/Controls/";
			PB.Skin = "Panelbar";
			TranslateMenu(PB.Items, thePage);
		}
		
		/// <summary>
		/// Convenience overload that adds the template panel expanded and selected.
		/// </summary>
		public static void AddTemplate(RadPanelbar PB, System.Web.UI.Page page, string templatePath, string title, string ID)
		{
			AddTemplate(PB, page, templatePath, title, ID, true);
		}
		
		/// <summary>
		/// Adds a header item with one child item that hosts the control loaded from templatePath;
		/// both carry ID as their Value, and expanded drives both Expanded and Selected.
		/// </summary>
		public static void AddTemplate(RadPanelbar PB, System.Web.UI.Page page, string templatePath, string title, string ID, bool expanded)
		{
			RadPanelItem item = new RadPanelItem();
			PB.Items.Add(item);
			RadPanelItem subItem;
			subItem = new RadPanelItem();
			item.Items.Add(subItem);
			item.Text = title;
			item.Expanded = expanded;
			item.Selected = expanded;
			item.Value = ID;
			subItem.Value = ID;
			subItem.Controls.Add(page.LoadControl(templatePath));
		}
		
		public static void AddReminders(RadPanelbar PB, System.Web.UI.Page page)
		{
            // Settings are read for the current user's own domain.
            DomainSettingsData DS = UserCache.GetDomainSettings(Global.CurrentUser, Global.CurrentUser.domain);
			// Reminders cover tasks and calendar items, so the panel is skipped only when the
			// domain shows neither.
			if (!DS.showTasks && !DS.showCalendar)
				return;
			// The control is loaded before deciding, because only the loaded control can report
			// whether there is anything to show; the cast throws if the file's control is not of
			// this type.
			QualeLio.UserControls.PanelBarTemplates.Reminders Reminders = (QualeLio.UserControls.PanelBarTemplates.Reminders)page.LoadControl("~/UserControls/PanelBarTemplates/Reminders.ascx");
			if (Reminders.HasReminders) {
				RadPanelItem item = new RadPanelItem();
				PB.Items.Add(item);
				RadPanelItem subItem;
				subItem = new RadPanelItem();
				item.Items.Add(subItem);
                item.Text = ResourceManager.GetGlobalResourceString("MENU_Reminders");
				// Unlike AddTemplate's default, the reminders panel starts collapsed and
				// unselected.
				item.Expanded = false;
				item.Selected = false;
				item.Value = "Rem";
				subItem.Value = "Rem";
				subItem.Controls.Add(Reminders);
			}
		}
		
		/// <summary>
		/// Walks the item tree depth-first and replaces marked texts with global resource strings.
		/// A leading '@' is kept in the lookup key, and a leading '#' is stripped: "#MENU_Mail" is
		/// looked up as "MENU_Mail". Null texts and single-character texts are left as they are.
		/// </summary>
		private static void TranslateMenu(RadPanelItemCollection PIs, CustomMasterPage thePage)
		{
			foreach (RadPanelItem PI in PIs) {
				if (PI.Text != null && PI.Text.Length > 1) {
					if (PI.Text[0] == '@') {
						PI.Text = ResourceManager.GetGlobalResourceString(PI.Text);
					} else if (PI.Text[0] == '#') {
						PI.Text = ResourceManager.GetGlobalResourceString(PI.Text.Substring(1));
					}
				}
				if (PI.Items.Count > 0)
					TranslateMenu(PI.Items, thePage);
			}
		}
		
		
		
		
		/// <summary>
		/// Example: "write.gif" with theme "Blue" gives VirtualSkinPath +
		/// "Blue/Images/Tree/write.gif".
		/// </summary>
		private static string ImageUrl(string file, CustomPage thePage)
		{
			return WebPath.VirtualSkinPath + thePage.Theme + "/Images/Tree/" + file;
		}
		
		private static string GlobalString(string id)
		{
			return ResourceManager.GetGlobalResourceString(id);
		}
		
		
		/// <summary>
		/// Builds one combined group (Value "GW") with contacts, calendar, tasks and notes
		/// sections; its header text is a literal, not a resource. Each section reads the domain
		/// settings separately, and only when enterprise functionality is on.
		/// </summary>
		public static void AddGroupware(RadPanelbar PB, CustomPage thePage)
		{
			RadPanelItem item = new RadPanelItem();
			PB.Items.Add(item);
			item.Text = "GroupWare";
			item.Value = "GW";
			
			///
			///Contacts
			///
			RadPanelItem subItem = new RadPanelItem();
			item.Items.Add(subItem);
			subItem.Text = GlobalString("MENU_NewContact");
			subItem.ImageUrl = ImageUrl("write.gif", thePage);
			subItem.NavigateUrl = WebPath.VirtualAppPath + "Main/frmContact.aspx?nc=true";
			
			subItem = new RadPanelItem();
			item.Items.Add(subItem);
			subItem.Text = GlobalString("MENU_MyAddressBook");
			subItem.ImageUrl = ImageUrl("contacts.gif", thePage);
			// The friendlyName parameter reuses the already localized label just assigned,
			// URL-encoded.
			subItem.NavigateUrl = WebPath.VirtualAppPath + "Main/frmContacts.aspx?mapped=false&friendlyName=" + System.Web.HttpUtility.UrlEncode(subItem.Text);
			if (CustomPage.HasEnterpriseFunctionality) {
				DomainSettingsData DS = UserCache.GetDomainSettings(Global.CurrentUser, Global.CurrentUser.domain);
				if (DS.sharedGlobalAddressList) {
					subItem = new RadPanelItem();
					item.Items.Add(subItem);
					// The key keeps its '@', the same form TranslateMenu passes for '@' texts.
					subItem.Text = GlobalString("@GlobalAddressList");
					subItem.ImageUrl = ImageUrl("contacts-mapped.gif", thePage);
					subItem.NavigateUrl = WebPath.VirtualAppPath + "Main/frmGAL.aspx?ab=global&mapped=true";
				}
				if (DS.sharedContacts) {
					// The as-cast yields null when the session has no array under this key or
					// holds another type, and then no shared entries are added.
					ShareConnectorData[] SharedPointers = thePage.Session["SharedItems"] as ShareConnectorData[];
					if (SharedPointers != null) {
						foreach (ShareConnectorData SP in SharedPointers) {
							// Only address-book shares produce links here; each link carries the
							// owner and the display name, both URL-encoded.
							if (SP.ShareType == SharingItem.AddressBook) {
								subItem = new RadPanelItem();
								item.Items.Add(subItem);
								subItem.Text = SP.FriendlyName;
								subItem.ImageUrl = ImageUrl("contacts-mapped.gif", thePage);
								subItem.NavigateUrl = WebPath.VirtualAppPath + "Main/frmContacts.aspx?mapped=true&user=" + System.Web.HttpUtility.UrlEncode(SP.OwnerUsername) + "&friendlyName=" + System.Web.HttpUtility.UrlEncode(SP.FriendlyName);
							}
						}
					}
				}
			}
			
			
			///
			///Calendar
			///
			subItem = new RadPanelItem();
			item.Items.Add(subItem);
			subItem.Text = GlobalString("MENU_NewAppointment");
			subItem.ImageUrl = ImageUrl("write.gif", thePage);
			subItem.NavigateUrl = WebPath.VirtualAppPath + "Main/Calendar/frmEvent.aspx";
			
			subItem = new RadPanelItem();
			item.Items.Add(subItem);
			subItem.Text = GlobalString("MENU_MyCalendar");
			subItem.ImageUrl = ImageUrl("calendar.gif", thePage);
			subItem.NavigateUrl = WebPath.VirtualAppPath + "Main/Calendar/frmOverview.aspx?mapped=false";
			if (CustomPage.HasEnterpriseFunctionality) {
				DomainSettingsData DS = UserCache.GetDomainSettings(Global.CurrentUser, Global.CurrentUser.domain);
				if (DS.sharedCalendars) {
					ShareConnectorData[] SharedPointers = thePage.Session["SharedItems"] as ShareConnectorData[];
					if (SharedPointers != null) {
						foreach (ShareConnectorData SP in SharedPointers) {
							if (SP.ShareType == SharingItem.Calendar) {
								subItem = new RadPanelItem();
								item.Items.Add(subItem);
								subItem.Text = SP.FriendlyName;
								subItem.ImageUrl = ImageUrl("calendar-mapped.gif", thePage);
								subItem.NavigateUrl = WebPath.VirtualAppPath + "Main/Calendar/frmOverview.aspx?mapped=true&user=" + System.Web.HttpUtility.UrlEncode(SP.OwnerUsername) + "&friendlyName=" + System.Web.HttpUtility.UrlEncode(SP.FriendlyName);
							}
						}
					}
				}
			}
			
			
			///
			///Tasks
			///
			subItem = new RadPanelItem();
			item.Items.Add(subItem);
			subItem.Text = GlobalString("MENU_NewTask");
			subItem.ImageUrl = ImageUrl("write.gif", thePage);
			subItem.NavigateUrl = WebPath.VirtualAppPath + "Main/frmTasks.aspx?newtask=true&nc=true";
			
			subItem = new RadPanelItem();
			item.Items.Add(subItem);
			subItem.Text = GlobalString("MENU_MyTasks");
			subItem.ImageUrl = ImageUrl("tasks.gif", thePage);
			subItem.NavigateUrl = WebPath.VirtualAppPath + "Main/frmTasks.aspx?mapped=false";
			if (CustomPage.HasEnterpriseFunctionality) {
                DomainSettingsData DS = UserCache.GetDomainSettings(Global.CurrentUser, Global.CurrentUser.domain);
				if (DS.sharedTasks) {
					ShareConnectorData[] SharedPointers = thePage.Session["SharedItems"] as ShareConnectorData[];
					if (SharedPointers != null) {
						foreach (ShareConnectorData SP in SharedPointers) {
							if (SP.ShareType == SharingItem.Tasks) {
								subItem = new RadPanelItem();
								item.Items.Add(subItem);
								subItem.Text = SP.FriendlyName;
								subItem.ImageUrl = ImageUrl("tasks-mapped.gif", thePage);
								subItem.NavigateUrl = WebPath.VirtualAppPath + "Main/frmTasks.aspx?mapped=true&user=" + System.Web.HttpUtility.UrlEncode(SP.OwnerUsername) + "&friendlyName=" + System.Web.HttpUtility.UrlEncode(SP.FriendlyName);
							}
						}
					}
				}
			}
			
			///
			///Notes
			///
			subItem = new RadPanelItem();
			item.Items.Add(subItem);
			subItem.Text = GlobalString("MENU_NewNote");
			subItem.ImageUrl = ImageUrl("write.gif", thePage);
			subItem.NavigateUrl = WebPath.VirtualAppPath + "Main/frmNote.aspx?nc=true";
			
			subItem = new RadPanelItem();
			item.Items.Add(subItem);
			subItem.Text = GlobalString("MENU_MyNotes");
			subItem.ImageUrl = ImageUrl("notes.gif", thePage);
			subItem.NavigateUrl = WebPath.VirtualAppPath + "Main/frmNotes.aspx?mapped=false";
			if (CustomPage.HasEnterpriseFunctionality) {
                DomainSettingsData DS = UserCache.GetDomainSettings(Global.CurrentUser, Global.CurrentUser.domain);
				if (DS.sharedNotes) {
					ShareConnectorData[] SharedPointers = thePage.Session["SharedItems"] as ShareConnectorData[];
					if (SharedPointers != null) {
						foreach (ShareConnectorData SP in SharedPointers) {
							if (SP.ShareType == SharingItem.Notes) {
								subItem = new RadPanelItem();
								item.Items.Add(subItem);
								subItem.Text = SP.FriendlyName;
								subItem.ImageUrl = ImageUrl("notes-mapped.gif", thePage);
								subItem.NavigateUrl = WebPath.VirtualAppPath + "Main/frmNotes.aspx?mapped=true&user=" + System.Web.HttpUtility.UrlEncode(SP.OwnerUsername) + "&friendlyName=" + System.Web.HttpUtility.UrlEncode(SP.FriendlyName);
							}
						}
					}
				}
			}
			
			
			///
			///Expand the current one and record the best score
			///
			int recordScore = FindAndExpandCurrentNode(item.Items, thePage.Request.Url.PathAndQuery);
			if (recordScore > (int)thePage.Session["OverallScore"]) {
				thePage.Session["OverallScore"] = recordScore;
				thePage.Session["OverallBest"] = "GW";
			}
		}
		
		
		/// <summary>
		/// Stand-alone contacts group (Value "Con"), added only when the domain shows contacts. It
		/// reads the settings once and reuses them for the shared-list checks.
		/// </summary>
		public static void AddContactsBar(RadPanelbar PB, CustomPage thePage)
		{
			DomainSettingsData DS = UserCache.GetDomainSettings(Global.CurrentUser, Global.CurrentUser.domain);
            if (!DS.showContacts)
				return;
			RadPanelItem item = new RadPanelItem();
			PB.Items.Add(item);
			item.Text = GlobalString("MENU_Contacts");
			item.Value = "Con";
			
			RadPanelItem subItem = new RadPanelItem();
			item.Items.Add(subItem);
			subItem.Text = GlobalString("MENU_NewContact");
			subItem.ImageUrl = ImageUrl("write.gif", thePage);
			subItem.NavigateUrl = WebPath.VirtualAppPath + "Main/frmContact.aspx?nc=true";
			
			subItem = new RadPanelItem();
			item.Items.Add(subItem);
			subItem.Text = GlobalString("MENU_MyAddressBook");
			subItem.ImageUrl = ImageUrl("contacts.gif", thePage);
			subItem.NavigateUrl = WebPath.VirtualAppPath + "Main/frmContacts.aspx?mapped=false&friendlyName=" + System.Web.HttpUtility.UrlEncode(subItem.Text);
			if (CustomPage.HasEnterpriseFunctionality) {
				// The global address list entry is added before any personal shared address books,
				// so it always comes right after "My address book".
				if (DS.sharedGlobalAddressList) {
					subItem = new RadPanelItem();
					item.Items.Add(subItem);
					subItem.Text = GlobalString("@GlobalAddressList");
					subItem.ImageUrl = ImageUrl("contacts-mapped.gif", thePage);
					subItem.NavigateUrl = WebPath.VirtualAppPath + "Main/frmGAL.aspx?ab=global&mapped=true";
				}
				if (DS.sharedContacts) {
					ShareConnectorData[] SharedPointers = thePage.Session["SharedItems"] as ShareConnectorData[];
					if (SharedPointers != null) {
						foreach (ShareConnectorData SP in SharedPointers) {
							if (SP.ShareType == SharingItem.AddressBook) {
								subItem = new RadPanelItem();
								item.Items.Add(subItem);
								subItem.Text = SP.FriendlyName;
								subItem.ImageUrl = ImageUrl("contacts-mapped.gif", thePage);
								subItem.NavigateUrl = WebPath.VirtualAppPath + "Main/frmContacts.aspx?mapped=true&user=" + System.Web.HttpUtility.UrlEncode(SP.OwnerUsername) + "&friendlyName=" + System.Web.HttpUtility.UrlEncode(SP.FriendlyName);
							}
						}
					}
				}
			}
			
			// Same scoring and session update as the other groups; a score at or below 20 is not
			// highlighted here but can still win "OverallBest".
			int recordScore = FindAndExpandCurrentNode(item.Items, thePage.Request.Url.PathAndQuery);
			if (recordScore > (int)thePage.Session["OverallScore"]) {
				thePage.Session["OverallScore"] = recordScore;
				thePage.Session["OverallBest"] = "Con";
			}
		}
		
		/// <summary>
		/// Calendar group (Value "Cal"), added only when the domain shows the calendar. It lists a
		/// new-appointment link, the user's own calendar and then one link per calendar shared with
		/// the user.
		/// </summary>
		public static void AddCalendarBar(RadPanelbar PB, CustomPage thePage)
		{
			DomainSettingsData DS = UserCache.GetDomainSettings(Global.CurrentUser, Global.CurrentUser.domain);
            if (!DS.showCalendar)
				return;
			RadPanelItem item = new RadPanelItem();
			PB.Items.Add(item);
			item.Text = GlobalString("MENU_Calendar");
			item.Value = "Cal";
			
			RadPanelItem subItem = new RadPanelItem();
			item.Items.Add(subItem);
			subItem.Text = GlobalString("MENU_NewAppointment");
			subItem.ImageUrl = ImageUrl("write.gif", thePage);
			subItem.NavigateUrl = WebPath.VirtualAppPath + "Main/Calendar/frmEvent.aspx";
			
			subItem = new RadPanelItem();
			item.Items.Add(subItem);
			subItem.Text = GlobalString("MENU_MyCalendar");
			subItem.ImageUrl = ImageUrl("calendar.gif", thePage);
			subItem.NavigateUrl = WebPath.VirtualAppPath + "Main/Calendar/frmOverview.aspx?mapped=false";
			// Both conditions must hold. Without enterprise functionality, shared calendars are
			// never listed even if the domain enables them.
			if (CustomPage.HasEnterpriseFunctionality && DS.sharedCalendars) {
				ShareConnectorData[] SharedPointers = thePage.Session["SharedItems"] as ShareConnectorData[];
				if (SharedPointers != null) {
					foreach (ShareConnectorData SP in SharedPointers) {
						if (SP.ShareType == SharingItem.Calendar) {
							subItem = new RadPanelItem();
							item.Items.Add(subItem);
							subItem.Text = SP.FriendlyName;
							subItem.ImageUrl = ImageUrl("calendar-mapped.gif", thePage);
							subItem.NavigateUrl = WebPath.VirtualAppPath + "Main/Calendar/frmOverview.aspx?mapped=true&user=" + System.Web.HttpUtility.UrlEncode(SP.OwnerUsername) + "&friendlyName=" + System.Web.HttpUtility.UrlEncode(SP.FriendlyName);
						}
					}
				}
			}
			
			// Records this group as the best match only if it beats every score recorded so far in
			// this session.
			int recordScore = FindAndExpandCurrentNode(item.Items, thePage.Request.Url.PathAndQuery);
			if (recordScore > (int)thePage.Session["OverallScore"]) {
				thePage.Session["OverallScore"] = recordScore;
				thePage.Session["OverallBest"] = "Cal";
			}
		}
		
		/// <summary>
		/// Tasks group (Value "Task"), added only when the domain shows tasks. Shared task lists
		/// follow the user's own list in session array order.
		/// </summary>
		public static void AddTasksBar(RadPanelbar PB, CustomPage thePage)
		{
			DomainSettingsData DS = UserCache.GetDomainSettings(Global.CurrentUser, Global.CurrentUser.domain);
            if (!DS.showTasks)
				return;
			RadPanelItem item = new RadPanelItem();
			PB.Items.Add(item);
			item.Text = GlobalString("MENU_Tasks");
			item.Value = "Task";
			
			RadPanelItem subItem = new RadPanelItem();
			item.Items.Add(subItem);
			subItem.Text = GlobalString("MENU_NewTask");
			subItem.ImageUrl = ImageUrl("write.gif", thePage);
			subItem.NavigateUrl = WebPath.VirtualAppPath + "Main/frmTask.aspx?newtask=true&nc=true";
			
			subItem = new RadPanelItem();
			item.Items.Add(subItem);
			subItem.Text = GlobalString("MENU_MyTasks");
			subItem.ImageUrl = ImageUrl("tasks.gif", thePage);
			subItem.NavigateUrl = WebPath.VirtualAppPath + "Main/frmTasks.aspx?mapped=false";
			if (CustomPage.HasEnterpriseFunctionality && DS.sharedTasks) {
				ShareConnectorData[] SharedPointers = thePage.Session["SharedItems"] as ShareConnectorData[];
				if (SharedPointers != null) {
					foreach (ShareConnectorData SP in SharedPointers) {
						if (SP.ShareType == SharingItem.Tasks) {
							subItem = new RadPanelItem();
							item.Items.Add(subItem);
							subItem.Text = SP.FriendlyName;
							subItem.ImageUrl = ImageUrl("tasks-mapped.gif", thePage);
							subItem.NavigateUrl = WebPath.VirtualAppPath + "Main/frmTasks.aspx?mapped=true&user=" + System.Web.HttpUtility.UrlEncode(SP.OwnerUsername) + "&friendlyName=" + System.Web.HttpUtility.UrlEncode(SP.FriendlyName);
						}
					}
				}
			}
			
			// Same scoring step as the other groups, with "Task" recorded as the best group on a
			// new high score.
			int recordScore = FindAndExpandCurrentNode(item.Items, thePage.Request.Url.PathAndQuery);
			if (recordScore > (int)thePage.Session["OverallScore"]) {
				thePage.Session["OverallScore"] = recordScore;
				thePage.Session["OverallBest"] = "Task";
			}
		}
		
		/// <summary>
		/// Notes group (Value "Note"), added only when the domain shows notes. It lists a new-note
		/// link, the user's own notes and then one link per shared notes folder.
		/// </summary>
		public static void AddNoteBar(RadPanelbar PB, CustomPage thePage)
		{
			DomainSettingsData DS = UserCache.GetDomainSettings(Global.CurrentUser, Global.CurrentUser.domain);
            if (!DS.showNotes)
				return;
			RadPanelItem item = new RadPanelItem();
			PB.Items.Add(item);
			item.Text = GlobalString("MENU_Notes");
			item.Value = "Note";
			
			RadPanelItem subItem = new RadPanelItem();
			item.Items.Add(subItem);
			subItem.Text = GlobalString("MENU_NewNote");
			subItem.ImageUrl = ImageUrl("write.gif", thePage);
			subItem.NavigateUrl = WebPath.VirtualAppPath + "Main/frmNote.aspx?nc=true";
			
			subItem = new RadPanelItem();
			item.Items.Add(subItem);
			subItem.Text = GlobalString("MENU_MyNotes");
			subItem.ImageUrl = ImageUrl("notes.gif", thePage);
			subItem.NavigateUrl = WebPath.VirtualAppPath + "Main/frmNotes.aspx?mapped=false";
			if (CustomPage.HasEnterpriseFunctionality && DS.sharedNotes) {
				ShareConnectorData[] SharedPointers = thePage.Session["SharedItems"] as ShareConnectorData[];
				if (SharedPointers != null) {
					foreach (ShareConnectorData SP in SharedPointers) {
						if (SP.ShareType == SharingItem.Notes) {
							subItem = new RadPanelItem();
							item.Items.Add(subItem);
							subItem.Text = SP.FriendlyName;
							subItem.ImageUrl = ImageUrl("notes-mapped.gif", thePage);
							subItem.NavigateUrl = WebPath.VirtualAppPath + "Main/frmNotes.aspx?mapped=true&user=" + System.Web.HttpUtility.UrlEncode(SP.OwnerUsername) + "&friendlyName=" + System.Web.HttpUtility.UrlEncode(SP.FriendlyName);
						}
					}
				}
			}
			
			// Same scoring step, recording "Note" on a new high score.
			int recordScore = FindAndExpandCurrentNode(item.Items, thePage.Request.Url.PathAndQuery);
			if (recordScore > (int)thePage.Session["OverallScore"]) {
				thePage.Session["OverallScore"] = recordScore;
				thePage.Session["OverallBest"] = "Note";
			}
		}
		
		/// <summary>
		/// Pre-order walk below the top level. bestScore and bestGuess are passed by reference, so
		/// one best result is shared across the whole tree. Because a node must score strictly
		/// higher to replace the current best, the first node visited wins ties.
		/// </summary>
		private static void RecursiveFindAndExpandCurrentNode(RadPanelItemCollection nodes, QualeLio.HelperClasses.Sharing.UrlComparer uc, ref int bestScore, ref RadPanelItem bestGuess)
		{
			int i;
			foreach (RadPanelItem node in nodes) {
				i = uc.Compare(node.NavigateUrl);
				if (i > bestScore) {
					bestScore = i;
					bestGuess = node;
				}
				if (node.Items.Count > 0)
					RecursiveFindAndExpandCurrentNode(node.Items, uc, ref bestScore, ref bestGuess);
			}
		}
		
		///
		///Searches through the tree structure to compare thre URL with the queriedURL.
		///If one of them is better than current foundscore, it replaces the foundScore
		///with that URLs score and the node it found.  Then it goes about searching all
		///the nodes.
		///
		///
		///
		///URL to compare to
		/// This returns the found nodes score.  if it is zero, no good node was found.
		public static int FindAndExpandCurrentNode(RadPanelItemCollection nodes, string url)
		{
			RadPanelItem node = null;
			// One comparer is built for the requested URL and reused for every node's NavigateUrl.
			QualeLio.HelperClasses.Sharing.UrlComparer uc = new QualeLio.HelperClasses.Sharing.UrlComparer(url);
			// Starting at zero means a node is chosen only for a positive score. If no node scores
			// above zero, node stays null and 0 is returned.
			int bestScore = 0;
			int i;
			foreach (RadPanelItem treeNode in nodes) {
				i = uc.Compare(treeNode.NavigateUrl);
				if (i > bestScore) {
					bestScore = i;
					node = treeNode;
				}
				if (treeNode.Items.Count > 0)
					RecursiveFindAndExpandCurrentNode(treeNode.Items, uc, ref bestScore, ref node);
			}
			// Only a match scoring above 20 is highlighted. Because bestScore is then positive,
			// node has been assigned. A weaker score, for example 15, is still returned to the
			// caller for the group comparison.
			if (bestScore > 20) {
				Expand(node);
			}
			return bestScore;
		}
		
		/// <summary>
		/// Marks a node as the current one by selecting it and giving it the "selected" CSS class;
		/// it does not change Expanded.
		/// </summary>
		public static void Expand(RadPanelItem node)
		{
			node.Selected = true;
			node.CssClass = "selected";
		}
		
		#region"Misc"
		
		internal static bool IsDownLevelBrowser(System.Web.HttpBrowserCapabilities Browser)
		{
			// && binds tighter than ||, so this returns true for any Safari, Mozilla when major
			// plus minor is below 1.9, any Netscape, and Firefox when major plus minor is below
			// 1.5. Example: Firefox 1.0 gives 1 + 0.0 = 1.0, which is down-level; Firefox 1.5
			// gives 1 + 0.5 = 1.5, which is not.
			if (Browser.Browser == "Safari" || Browser.Browser == "Mozilla" && Browser.MajorVersion + Browser.MinorVersion < 1.9 || (Browser.Browser == "Netscape" || (Browser.Browser == "Firefox" && Browser.MajorVersion + Browser.MinorVersion < 1.5)))
				return true;

			return false;
		}
		#endregion
	}

}
