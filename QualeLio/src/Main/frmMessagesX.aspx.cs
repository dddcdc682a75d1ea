/*
 * Shows one mail folder, the user's own or a shared one, as a paged and sortable grid. It also
 * runs searches over one or many folders and carries out list actions (move, delete, read flags,
 * spam, purge) that arrive as postback arguments. The folder, owner, current page, sort, search
 * criteria and the last bound table all live in Session. First loads reset the folder and owner,
 * and each later handler refreshes the view through ResetDataSource followed by BuildGrid. GetData
 * fetches one server-side page, while GetDataSearch caches every hit and slices a page from it;
 * both fill rows through GetEmptyTable and LoadMessageInfoRow. RaisePostBackEvent checks share
 * access, runs DoCommand, then rebinds and emits scripts that update the counters, title and
 * folder tree in the browser.
 */
using System;
using System.Collections;
using System.Data;
using System.Globalization;
using System.Drawing;
using System.Web;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;

using EvbeDex.Web.Controls;
using EvbeDex.Common;
using EvbeDex.Common.Text;
using EvbeDex.ZallaLio.Remoting;
using EvbeDex.ZallaLio.Remoting.Sharing;
using EvbeDex.Compression;

using QualeLio.HelperClasses;
using QualeLio.HelperClasses.Sharing;
using Telerik.WebControls;



namespace QualeLio.Main
{
	/// <summary>
	/// Summary description for frmMessages.
	/// </summary>
	public class frmMessagesX : CustomPage
	{
		#region MessageInfoWfolder Class
		/// <summary>
		/// Pairs a search hit with the folder and owner address it came from, because one search
		/// can span many folders and each row's links need its own folder and owner.
		/// </summary>
		private class MessageInfoWfolder
		{
			public MessageInfo MessageInfo;
			public string folder = string.Empty;
			public string owner = string.Empty;

			public MessageInfoWfolder(MessageInfo mi, string folderName, string owner)
			{
				MessageInfo = mi;
				folder = folderName;
				this.owner = owner;
			}

			/// <summary>
			/// Leaves MessageInfo null; the rows built here always come from the three-argument
			/// constructor.
			/// </summary>
			public MessageInfoWfolder()
			{
			}
		}
		#endregion

		#region ServerSearch Class
		/// <summary>
		/// Criteria of the active search, stored in Session through ServerSideSearch. In
		/// GetDataSearch an empty folder means every folder but drafts, and a leading backslash
		/// means that folder plus its subfolders.
		/// </summary>
		public class ServerSearch
		{
			public MailboxSearchType type;
			public string search;
			public string folder;
			public bool newonly;

			/// <summary>
			/// Defaults give a subject search of Inbox over all messages, not just unread ones.
			/// </summary>
			public ServerSearch()
			{
				newonly = false;
				type = MailboxSearchType.Subject;
				search = "";
				folder = "Inbox";
			}
		}
		#endregion

		/// <summary>
		/// Load builds MoveMenu on the first request; Items[0] is hidden for full access and
		/// Items[1] receives the folder tree for moving.
		/// </summary>
		protected Telerik.WebControls.RadMenu MoveMenu;
		protected Telerik.WebControls.RadMenuItem RadMenuItem1;
		protected Telerik.WebControls.RadMenuItem RadMenuItem2;
		protected Telerik.WebControls.RadMenuItem RadMenuItem3;
		protected Telerik.WebControls.RadMenuItem RadMenuItem4;
		protected Telerik.WebControls.RadMenuItem RadMenuItem5;
		protected Telerik.WebControls.RadMenuItem RadMenuItem6;
		protected Telerik.WebControls.RadMenuItem RadMenuItem7;
		protected Telerik.WebControls.RadMenuItem RadMenuItem8;
		protected Telerik.WebControls.RadMenuItem RadMenuItem9;
		protected Telerik.WebControls.RadMenuItem RadMenuItem10;
		protected Telerik.WebControls.RadMenuItem MoveTo;

		protected UserControls.SkinTextImageButton btnShowHideSearchBar;
		protected System.Web.UI.WebControls.Literal UsageGraphLiteral;
		
		protected UserControls.SkinTextImageButton RefreshImageButton;
		protected System.Web.UI.WebControls.Label MessageCounterLabel;
		protected System.Web.UI.WebControls.Image LoadingImage;
		
		protected GlobalizedLabel GL1;
		protected System.Web.UI.HtmlControls.HtmlGenericControl trSearchBar;
		protected GlobalizedLabel lblSearch;
		protected System.Web.UI.WebControls.TextBox txtSearchString;
		protected System.Web.UI.WebControls.DropDownList ddCrit;
		protected System.Web.UI.WebControls.DropDownList ddFolder;
		
		protected GlobalizedLabel Globalizedlabel1;
		protected GlobalizedLabel Globalizedlabel2;
		protected GlobalizedCheckbox chkNewOnly;
		
		protected System.Web.UI.WebControls.Literal decrementLiteral;
		
		protected System.Web.UI.HtmlControls.HtmlGenericControl trShareInfo;
		protected System.Web.UI.WebControls.Literal ShareLiteral;

		protected Telerik.WebControls.RadGrid Grid;
		protected System.Web.UI.WebControls.Literal BodyPlainTextLiteral;
		protected UserControls.Spacer Spacer1;

		/// <summary>
		/// Path of a script under the active theme, rebuilt from the application root on every
		/// read.
		/// </summary>
		public string DragDropJS
		{
			get
			{
				return EvbeDex.Web.WebPath.VirtualAppPath + "App_Themes/" + this.Page.Theme + "/dragdrop.js";
			}
		}

		public string JScript
		{
			get
			{
				return EvbeDex.Web.WebPath.VirtualAppPath + "App_Themes/" + this.Page.Theme + "/Messages.js";
			}
		}

		/// <summary>
		/// Keeps view state in a hidden form field of the page itself.
		/// </summary>
		protected override System.Web.UI.PageStatePersister PageStatePersister
		{
			get
			{
				return new System.Web.UI.HiddenFieldPageStatePersister(this);
			}
		}

		/// <summary>
		/// Reads the signed-in user's own settings even when a shared folder is shown, and returns
		/// lowercase text rather than a bool.
		/// </summary>
		public string AutoPreviewEnabled
		{
			get
			{
				if (HelperClasses.UserCache.GetUsersMailSettings(
					Global.CurrentUser, Global.CurrentUser.EmailAddress).previewAutoPreview)
					return "true";

				return "false";
			}
		}

		/// <summary>
		/// Any '&lt;' or '&gt;' left in the parser's result becomes an entity, so an address part
		/// like "&lt;a@b&gt;" shows as text instead of being read as a tag.
		/// </summary>
		public string GetFriendlyEmail(string address)
		{
			return Parser.GetFriendlyEmail(address).Replace("<", "&lt;").Replace(">", "&gt;");
		}

		/// <summary>
		/// Null means the plain folder listing. Any assignment also drops the cached hit list, so
		/// the next search binding queries the server again.
		/// </summary>
		public ServerSearch ServerSideSearch
		{
			get
			{
				if (Session["__SEARCH"] == null)
					return null;
				return (ServerSearch)Session["__SEARCH"];
			}
			set
			{
				Session["__SEARCH"] = value;
				Session["LastSearch"] = null;
			}
		}

		#region Session based toggles
		/// <summary>
		/// Per-request flag set by DoCommand when Purge or DeleteAll arrives during a search;
		/// RaisePostBackEvent turns it into an alert and clears it.
		/// </summary>
		bool invalidDuringSearch = false;
		/// <summary>
		/// Stored in Session so the direction survives postbacks; the first read defaults it to
		/// false.
		/// </summary>
		private bool SortAscending
		{
			get
			{
				if (Session["___SortAscending"] == null)
					Session["___SortAscending"] = false;
				return (bool)Session["___SortAscending"];
			}
			set
			{
				Session["___SortAscending"] = value;
			}
		}

		private void ToggleAscending()
		{
			if (SortAscending)
				SortAscending = false;
			else
				SortAscending = true;
		}

		/// <summary>
		/// On an empty session value the getter loads the user's saved sort key and sets
		/// SortAscending to the opposite of the saved descending flag. The setter toggles direction
		/// when the same key is chosen again and starts ascending for a new key, so Subject,
		/// Subject, Date gives ascending, descending, ascending.
		/// </summary>
		protected string SortString
		{
			get
			{
				string ss = (string)Session["___SortString"];
				if (ss == null || ss == "")
				{
					UserMailSettingsData um = HelperClasses.UserCache.GetUsersMailSettings(Global.CurrentUser, Global.CurrentUser.EmailAddress);
					ss = um.sortBy;
					Session["___SortString"] = ss;
					SortAscending = !um.sortDescending;
				}
				return ss;
			}
			set
			{
				if ((string)Session["___SortString"] == value)
					ToggleAscending();
				else
					SortAscending = true;
				Session["___SortString"] = value;
			}
		}

		/// <summary>
		/// Maps the stored key to the enum that GetData passes to the server and that
		/// LoadMessageInfoRow writes into each read link.
		/// </summary>
		protected MessageSortType SortType
		{
			get
			{
				return Utility.GetMessageSortType(SortString);
			}
		}

		/// <summary>
		/// Filled by CheckSharing on every load and postback; the Delete command overwrites
		/// m_access with the access for the message's own folder and owner.
		/// </summary>
		private EvbeDex.ZallaLio.Remoting.Sharing.ShareAccess m_access;
		private bool m_shared;
		/// <summary>
		/// Set by LoadMessageInfoRow but not read anywhere in this class.
		/// </summary>
		private bool IframeSet = false;
		/// <summary>
		/// Icon markup built in SetLinks from the skin path. SetLinks must run before any row is
		/// loaded, or rows get null icons.
		/// </summary>
		private string attString;
		private string newString;
		private string readString;
		private string repliedString;
		private string forwardedString;

		/// <summary>
		/// Cached in Session; a null value makes the next read refill it from the sharing helper,
		/// which Load relies on to pick up the newest owner on a first request.
		/// </summary>
		private string ownerUserName
		{
			get
			{
				if (Session["__OWNER"] == null)
					Session["__OWNER"] = HelperClasses.Sharing.WebHelper.Current.ResourceOwnerUsername;
				return (string)Session["__OWNER"];
			}
			set
			{
				Session["__OWNER"] = value;
			}
		}

		/// <summary>
		/// Joins the owner's username with the signed-in user's domain, so the owner is always
		/// taken to be in the same domain; assignments are discarded.
		/// </summary>
		private string ownerEmailAddress
		{
			get
			{
				return (ownerUserName + "@" + Global.CurrentUser.domain);
			}
			set
			{
			}
		}

		public int TotalPages
		{
			get
			{
				return Grid.PageCount;
			}
		}

		/// <summary>
		/// Zero-based page index. The first read seeds it from the "page" query value, parsed as
		/// given, so non-numeric text throws FormatException, or else from 0.
		/// </summary>
		public int CurPage
		{
			get
			{
				if (Session["__CURPAGE"] == null)
				{
					if (Request.QueryString["page"] != null)
						Session["__CURPAGE"] = int.Parse(Request.QueryString["page"]);
					else
						Session["__CURPAGE"] = 0;
				}

				return (int)Session["__CURPAGE"];
			}
			set
			{
				Session["__CURPAGE"] = value;
			}
		}

		private string _transFolderName = null;
		/// <summary>
		/// Cached for this request only. It finds the current folder in the user's folder list
		/// without regard to case and untranslates that listed name; with no match, the raw name is
		/// untranslated.
		/// </summary>
		private string TranslatedFolderName
		{
			get
			{
				if (_transFolderName != null)
					return _transFolderName;

				string f = FolderName;
				string[] fnames = HelperClasses.UserCache.ListFolderNames(
					Global.CurrentUser, Global.CurrentUser.EmailAddress);
				string ftemp = f.ToLower(CultureInfo.InvariantCulture);
				for (int i = 0; i < fnames.Length; i++)
				{
					string temp = fnames[i].ToLower(CultureInfo.InvariantCulture);
					if (temp == ftemp)
					{
						_transFolderName = FolderNameTranslater.UnTranslate(fnames[i]);
						return FolderNameTranslater.UnTranslate(fnames[i]);
					}
				}

				_transFolderName = FolderNameTranslater.UnTranslate(f);
				return FolderNameTranslater.UnTranslate(f);
			}
		}

		/// <summary>
		/// Seeds from the "folder" query value, or "Inbox", when the session holds nothing. Reads
		/// return the casing from the user's folder list when a match exists, so a stored "inbox"
		/// comes back as "Inbox"; unmatched names, such as a shared owner's folder, come back as
		/// stored. Assigning null makes the next read reseed from the query string.
		/// </summary>
		private string FolderName
		{
			get
			{
				if (Session["__FOLDER"] == null)
				{
					if (Request.QueryString["folder"] != null)
						Session["__FOLDER"] = Request.QueryString["folder"];
					else
						Session["__FOLDER"] = "Inbox";
				}
				
				string f = (string)Session["__FOLDER"];
				string[] fnames = HelperClasses.UserCache.ListFolderNames(
					Global.CurrentUser, Global.CurrentUser.EmailAddress);
				string ftemp = f.ToLower(CultureInfo.InvariantCulture);

				for(int i=0;i<fnames.Length;i++)
				{
					string temp = fnames[i].ToLower(CultureInfo.InvariantCulture);
					if (temp == ftemp)
						return fnames[i];
				}
				return f;
			}
			set
			{
				Session["__FOLDER"] = value;
			}
		}
		#endregion

		public frmMessagesX()
		{
		}

		/// <summary>
		/// Runs on every request, first loads and postbacks alike. Only first loads reset session
		/// state, build menus, read the folder info and bind the grid; postbacks leave binding to
		/// RaisePostBackEvent and the grid handlers.
		/// </summary>
		private void frmMessagesX_Load(object sender, System.EventArgs e)
		{
			if (!IsPostBack)	// the items keep their links in view state; translated again, the move links got the application path before "javascript:"
				HelperClasses.RadMenuHelper.BuildMenu(MoveMenu, this);

			// Points the loading indicator at the active theme's copy of the image.
			LoadingImage.ImageUrl = EvbeDex.Web.WebPath.VirtualAppPath + "App_Themes/" + this.Page.Theme + "/Images/Misc/LoadingIndicator.gif";

			// hack for IE 5.x - RadGrid 3.1
			if (Request.Browser.Browser == "IE" && Request.Browser.MajorVersion < 6)
			{
				Grid.EnableAJAX = false;
			}

			// figure out if this is a callback
			if (Grid.IsAjaxRequest)
				AjaxCallback = true;
			else
				AjaxCallback = false;
			// Runs on every request, after the AJAX flag for this request has been set.
			HelperClasses.RadGridHelper.Setup(Grid, this);

			// Determines if the folder has changed. Sessions are active across entire browser session, so we need to reset the "CurPage" 
			// if went from a folder with more messages into one with less messages
			string oldFolder = FolderName;
			string oldOwner = ownerUserName;
			if (!IsPostBack)
			{
				// Clearing both forces fresh values from the query string and the sharing helper.
				// Comparing them with the old values read above detects a switch, for example
				// Inbox page 3 to Sent Items, so the stale search is dropped and paging restarts
				// at 0.
				ownerUserName = null;		//reset the session variables so the newest ones are used
				FolderName = null;
				if (oldFolder != FolderName || oldOwner != ownerUserName)
				{
					ServerSideSearch = null;
					CurPage = 0;
				}
			}

			// Runs before the sharing check, so the icons, column headers and search options exist
			// even when access fails.
			SetLinks();			//configure labels

			// Check access granted to shared resource
			if (!CheckSharing())
				return;

			// contruct the iframe

			if(!IsPostBack)	//only on the first load
			{
				// Saved for later postbacks: the Move command reads it to decide whether the
				// source copies are deleted after copying.
				Session["Access"] = m_access;
				// Drops any table cached for another folder so BuildGrid below fetches this
				// folder's rows.
				ResetDataSource();

				// Register javascript to get things going...
				int Seconds = HelperClasses.UserCache.GetUsersMailSettings(
					Global.CurrentUser, Global.CurrentUser.EmailAddress).messageRefreshRateInSeconds * 1000;
				// The setting is multiplied by 1000, so a refresh rate of 60 passes 60000 to the
				// client function.
				Page.ClientScript.RegisterStartupScript(GetType(),"AutoCallback","<script language=\"javascript\"> SetupAutoCallback(" + Seconds + "); </script>");
				// Starts the preview frame empty until a message is picked.
				SetIframe("javascript:'';");		//make blank >
																		//user has to click on something	

				//configure the title
				try
				{
					// If the folder info cannot be read, the title is never set and the user is
					// sent to the site's default page.
					FolderInfo fi = HelperClasses.RemoteWrapper.GetFolderInfo(
						Global.CurrentUser, ownerEmailAddress, FolderName);
					SetTitle(fi);
				}
				catch
				{
					// folder probably doesn't exist
					Response.Redirect("../Default.aspx");
				}

				//build tree move menu
				HelperClasses.RadMenuHelper.BuildMoveMenu(
					this.MoveMenu.Items[1],	//"move to" submenu
					this, FolderName,
					m_shared, m_access,
					true);

				// A full-access share hides the first menu item.
				if (m_access == ShareAccess.Full)
					this.MoveMenu.Items[0].Visible = false;

				// Rendered once on the first load; postbacks keep the text from view state.
				UsageGraphLiteral.Text = UsageGraph;

				// Build Grid...
				BuildGrid();
			}
		}

		/// <summary>
		/// Sums the sizes of all the owner's folders and divides by the quota in bytes. For
		/// example, 30 MB used of a 50 MB quota gives 0.6, rounded to 60, which draws a 60% full
		/// cell, a 1% separator and a 39% empty cell. Results are clamped to 0 to 100, and 99 or
		/// more draws a single full cell. A quota of zero or less, or any failure, yields an empty
		/// string.
		/// </summary>
		public string UsageGraph
		{
			get
			{
				string temp = "";
				try
				{
					string ownerEmail = this.ownerEmailAddress;

					double maxMB = HelperClasses.UserCache.GetUsersMailSettings(Global.CurrentUser, ownerEmail).maxSize;

					if (maxMB > 0)
					{
						Folder[] folders = HelperClasses.RemoteWrapper.ListFolders(Global.CurrentUser, ownerEmail);
						double totalSize = 0;
						foreach (Folder f in folders)
							totalSize += f.Size;

						double percUsed = totalSize/(maxMB * 1024.0 * 1024.0);
						int iPercUsed = (int) System.Math.Round(percUsed*100,0);
						if (iPercUsed > 100) iPercUsed = 100;
						if (iPercUsed < 0) iPercUsed = 0;

						if (iPercUsed < 99)
						{
							temp = @"
								<table class=""UsageGraph"">
									<tr>
										<td class=""UsageHeader"">0 {3}&nbsp;</td>
										<td class=""UsageHeader"">
											<table class=""UsageChart"">
												<tr>
													<td class=""UsageFull"" width=""{1}%""><img src=""{4}s.gif"" width=""1"" height=""1""></td>
													<td class=""UsageSep"" width=""1%""><img src=""{4}s.gif"" width=""1"" height=""1""></td>
													<td class=""UsageEmpty"" width=""{2}%""><img src=""{4}s.gif"" width=""1"" height=""1""></td>
												</tr>
											</table>
										</td>
										<td class=""UsageHeader"">&nbsp;{0:N0} {3}</td>
									</tr>
								</table>";

							// Placeholders: {0} is the quota with no decimals, {1} the used
							// percent, {2} the rest after the 1% separator, {3} the MB label and
							// {4} the application path for the spacer image.
							temp = string.Format(temp,
								maxMB,
								iPercUsed,
								(100 - iPercUsed - 1),
								GlobalString("@MB"),
								EvbeDex.Web.WebPath.VirtualAppPath,
								string.Format(PageString("PercentUsage"), iPercUsed));
						}
						else
						{
							temp = @"
								<table class=""UsageGraph"">
									<tr>
										<td class=""UsageHeader"">0 {1}&nbsp;</td>
										<td class=""UsageHeader"">
											<table class=""UsageChart"">
												<tr>
													<td class=""UsageFull""><img src=""{2}s.gif"" width=""1"" height=""1""></td>
												</tr>
											</table>
										</td>
										<td class=""UsageHeader"">&nbsp;{0:N0} {1}</td>
									</tr>
								</table>";

							// Here {0} is the quota, {1} the MB label and {2} the application
							// path.
							temp = string.Format(temp,
								maxMB,
								GlobalString("@MB"),
								EvbeDex.Web.WebPath.VirtualAppPath,
								string.Format(PageString("PercentUsage"), 100));

						}
					}
				}
				catch {}
				return temp;
			}
		}
		
		/// <summary>
		/// Prepares everything that does not depend on the data. It must run before rows are
		/// loaded, because LoadMessageInfoRow uses the icon strings built here.
		/// </summary>
		private void SetLinks()
		{
			attString = "<img src=\"" + SkinPath + "Images/Misc/Paperclip.gif\">";
			newString = "<img src=\"" + SkinPath + "Images/Misc/Unread.gif\">";
			readString = "<img src=\"" + SkinPath + "Images/Misc/read.gif\">";
			repliedString = "<img src=\"" + SkinPath + "Images/Misc/replied.gif\">";
			forwardedString = "<img src=\"" + SkinPath + "Images/Misc/forwarded.gif\">";

			string folderName = FolderName.ToLowerInvariant();

			Grid.PagerStyle.PagerTextFormat = "<div id=\"divPager\">" + PageString("PagerFormatText") + "</div>";
			Grid.MasterTableView.NoMasterRecordsText = PageString("NoRecords");

			Grid.MasterTableView.Columns.FindByUniqueName("subject").HeaderText = GlobalString("@Subject");
			Grid.MasterTableView.Columns.FindByUniqueName("from").HeaderText = GlobalString("@From");
			// Sent items, sent and drafts show the To column and hide From; every other folder
			// does the reverse.
			Grid.MasterTableView.Columns.FindByUniqueName("from").Display =
				(folderName != "sent items" && folderName != "sent" && folderName != "drafts");
			Grid.MasterTableView.Columns.FindByUniqueName("to").HeaderText = GlobalString("@To");
			Grid.MasterTableView.Columns.FindByUniqueName("to").Display =
				(folderName == "sent items" || folderName == "sent" || folderName == "drafts");

			Grid.MasterTableView.Columns.FindByUniqueName("dateSent").HeaderText = GlobalString("@Date");
			Grid.MasterTableView.Columns.FindByUniqueName("size").HeaderText = GlobalString("@Size");

			ShowGridFooter = true;

			UserMailSettingsData um = HelperClasses.UserCache.GetUsersMailSettings(Global.CurrentUser, Global.CurrentUser.EmailAddress);
			// GetData and BuildTableFromMessageInfoArray both work out their start index from this
			// page size.
			Grid.PageSize = um.messagesPerPage;

			BuildSearchItems();
		}

		/// <summary>
		/// Fills the search criteria and folder lists, then restores the controls from a saved
		/// search. The folder values follow the ServerSearch rules: the folder's lowercase name,
		/// the same name with a leading backslash for its subfolders, and an empty value for all
		/// local folders.
		/// </summary>
		private void BuildSearchItems()
		{
			//criteria
			if (FolderName.ToLower(CultureInfo.InvariantCulture) == "sent items")
				ddCrit.Items.Add(new ListItem(GlobalString("@To"), "to"));
			else
				ddCrit.Items.Add(new ListItem(GlobalString("@From"), "from"));
			ddCrit.Items.Add(new ListItem(GlobalString("@Subject"), "subject"));
			ddCrit.Items.Add(new ListItem(GlobalString("@Body"), "body"));

			//folder
			string[] names = HelperClasses.UserCache.ListFolderNames(
				Global.CurrentUser, Global.CurrentUser.EmailAddress);
			
			string curFolder = FolderName.ToLower(CultureInfo.InvariantCulture);

			// The signed-in user's own mailbox, or an install without the enterprise features,
			// offers only the current folder (never drafts) and its subfolder option.
			if (!HasEnterpriseFunctionality || ownerEmailAddress == Global.CurrentUser.EmailAddress)
			{
				for (int i=0;i<names.Length;i++)
				{
					string temp = names[i].ToLower(CultureInfo.InvariantCulture);
					// exclude drafts
					if (temp != "drafts")
						if(temp == curFolder)
						{
							ddFolder.Items.Add(new ListItem(names[i], temp));
							ddFolder.Items.Add(new ListItem(string.Format(PageString("SubFolders"), names[i]),"\\"+temp));
						}
				}
			}
			else if (HasEnterpriseFunctionality)
			{
				// it is a shared resource, we need to limit the options in the drop down here...
				ShareConnectorData[] shares =HelperClasses.RemoteWrapper.GetUsersShareConnectors(Global.CurrentUser);
				// For a shared folder, only the share connector whose item and owner match the
				// shown folder is offered, under its friendly name.
				foreach (ShareConnectorData asi in shares)
				{
					if (asi.ShareType == SharingItem.Folder && 
						(asi.ItemID.ToLower(CultureInfo.InvariantCulture))== curFolder &&
						asi.OwnerUsername == ownerUserName)
					{
						ddFolder.Items.Add(new ListItem(asi.FriendlyName, asi.ItemID.ToLower(CultureInfo.InvariantCulture)));
						break;
					}
				}
			}
			// Always added last, so this entry is present even when no folder matched above.
			ddFolder.Items.Add(new ListItem(GlobalString("@AllLocalFoldersBracket"), ""));
			
			//if we were searching already, restore
			if (ServerSideSearch != null)
			{
				ddCrit.SelectedValue = ServerSideSearch.type.ToString().ToLowerInvariant();
				// Setting a value missing from the list throws, for example a folder search saved
				// in another folder; the catch keeps the default selection.
				try
				{
					ddFolder.SelectedValue = ServerSideSearch.folder.ToLowerInvariant();
				}
				catch {}
				txtSearchString.Text = ServerSideSearch.search;
				chkNewOnly.Checked = ServerSideSearch.newonly;
			}
			else	//if not, then hide the search options
				this.trSearchBar.Attributes["style"] = "display: none";

		}

		/// <summary>
		/// The URL is inserted into the src attribute as given; the fallback text shows only in
		/// browsers without iframe support.
		/// </summary>
		private void SetIframe(string BodyUrl)
		{
			BodyPlainTextLiteral.Text = "<iframe name=\"contentframe\" id=\"contentframe\" "
				+ "class=\"ReadMailFrame\" "
			+ "frameborder=\"0\" scrolling=\"no\" src=\"" + BodyUrl + "\">" + PageString("IFrameRequired") + "</iframe>";
		}

		/// <summary>
		/// Sets the title, for example "Inbox (1,234)" when 1234 messages are unread, and writes
		/// the DecrementUnread script. In that script, {0} is the starting unread count, {1} the
		/// folder element's id in the top document, {2} the escaped folder label, {3} the CSS
		/// class, {4} whether the folder is shared and {5} the escaped title name. For shared
		/// folders the script leaves the top document's folder element alone.
		/// </summary>
		private void SetTitle(FolderInfo fi)
		{
			string title;
			int numunread = fi.UnreadCount;

			if (numunread > 0)
				title = string.Format("{0} ({1:N0})", TranslatedFolderName, numunread);
			else
				title = string.Format("{0}", TranslatedFolderName);
	
			this.Title = title;

			// The element id is "fl" plus a hash of the lowercase folder name; RaisePostBackEvent
			// builds the same id to update the same element.
			string dbfolder = "fl" + TextHelper.HashString(FolderName.ToLowerInvariant());

			string CSSclass = "Unread";
			if (FolderName.ToLowerInvariant() == "junk e-mail")
				CSSclass = "UnreadJunk";


			bool isShared = ownerEmailAddress != Global.CurrentUser.EmailAddress;
			// A subfolder path shows only its last part, so "Inbox\Work" is labelled "Work".
			string tf = this.TranslatedFolderName;
			
			// setup unread count functionality...
			if (FolderName.Contains("\\"))
				tf = FolderName.Substring(FolderName.LastIndexOf('\\') + 1);

			decrementLiteral.Text = string.Format(
				@"
				<script type=""text/javascript"">
				var totalUnread = {0};
				function DecrementUnread()
				{{
					var shared = {4};
					totalUnread = totalUnread - 1;
					var tempUnread = "" <span class='{3}'>("" + totalUnread.toString() + "")</span>"";
					if (totalUnread == 0)
					{{
						tempUnread = '';
						if (shared==false)
							top.document.getElementById('{1}').style.fontWeight='normal';
						document.getElementById('ctl00_CustomPageTitle1').innerHTML = '{5}';
						document.title = '{5}';
					}}
					else
					{{
						document.getElementById('ctl00_CustomPageTitle1').innerHTML = '{5} (' + totalUnread.toString() + ')';
						document.title = '{5} (' + totalUnread.toString() + ')';
					}}

					if (shared==false)
						top.document.getElementById('{1}').innerHTML = '{2}' + tempUnread;
				}}
				</script>",
				fi.UnreadCount, dbfolder, TextHelper.EscapeString(tf), CSSclass,
				isShared ? "true" : "false",
				TextHelper.EscapeString(this.TranslatedFolderName));

			// The counter format receives the total, deleted and unread counts in that order.
			MessageCounterLabel.Text = string.Format(PageString("MessageCounter"), fi.TotalMessages, fi.DeletedMessages, fi.UnreadCount);
		}

		/// <summary>
		/// Reads the folder from the query string, not from Session, on every call. Any failure
		/// stores the message in ResultFailure and returns false, which stops both Load and
		/// RaisePostBackEvent.
		/// </summary>
		private bool CheckSharing()
		{
			try
			{
				string folder = Request.QueryString["folder"];
				QualeLio.HelperClasses.Sharing.WebHelper.Current.VerifyAccess(SharingItem.Folder, folder, out m_shared, out m_access);
				if (m_shared)
				{
					trShareInfo.Visible = true;
					ShareLiteral.Text = string.Format(GlobalString("@SharedResource"), 
						ownerUserName,
						GlobalString("@Sharing" + m_access.ToString())); 
				}
				else
				{
					trShareInfo.Visible = false;
				}

				return true;
			}
			catch (Exception ex)
			{
				ResultFailure = ex.Message;
				return false;
			}
		}

		/// <summary>
		/// Asks the server for one page at startIndex. With 25 per page and page index 2, that
		/// covers messages 50 to 74. Any failure returns a table with no columns.
		/// </summary>
		private DataTable GetData()
		{
			try
			{
				Grid.AllowSorting = true;

				int startIndex = Grid.PageSize * Grid.CurrentPageIndex;
				int endIndex = startIndex + Grid.PageSize;
				
				DataTable tempTable = this.GetEmptyTable();

				// Fetched before the page check, so when the count shows the page is past the end,
				// the fetch is repeated below.
				MessageListing ml =
					HelperClasses.RemoteWrapper.GetMessageList(Global.CurrentUser,
					ownerEmailAddress,
					FolderName,
					startIndex, Grid.PageSize, SortType, SortAscending);

				//Make sure we are on a valid page (case 21612)
				//Check to seec if the item indexes are available on the current page
				//If they are not, then drop down a page and call GetMessageList until we get a page that is valid
				while (startIndex >= ml.MailboxMessageCount && Grid.CurrentPageIndex > 0)
				{
					// Steps back until the start falls inside the folder. For example, with 60
					// messages and page index 3, the start of 75 moves to index 2 at start 50, and
					// CurPage follows.
					Grid.CurrentPageIndex = Grid.CurrentPageIndex - 1;
					CurPage = Grid.CurrentPageIndex;

					startIndex = Grid.PageSize * Grid.CurrentPageIndex;
					endIndex = startIndex + Grid.PageSize;
					ml = HelperClasses.RemoteWrapper.GetMessageList(Global.CurrentUser,
						ownerEmailAddress,
						FolderName,
						startIndex, Grid.PageSize, SortType, SortAscending);
				}
				
				int total = ml.MailboxMessageCount;
				
				// Only indexes from startIndex up to endIndex or the total are filled, and each
				// one maps to position i minus startIndex in the returned page.
				for (int i=0;i<total;i++)
				{
					if (i >= endIndex)
						break;
					if (i >= startIndex)
					{
						MessageInfo mi = ml.MessageInfoList[i - startIndex];
						DataRow newRow = tempTable.NewRow();

						// Holds the owner's username only; LoadMessageInfoRow compares it with the
						// signed-in username to set the mapped flag, so these two columns must be
						// filled first.
						newRow["owner"] = HttpUtility.UrlEncode(ownerEmailAddress.Split('@')[0]);
						newRow["folder"] = HttpUtility.UrlEncode(FolderName);

						LoadMessageInfoRow(mi, newRow);
						
						tempTable.Rows.Add(newRow);
					}
				}

				// The grid gets the full folder count so it shows every page while holding just
				// one.
				Grid.VirtualItemCount = total;
				return tempTable;
			}
			catch 
			{
				return new DataTable();
			}
		}

		/// <summary>
		/// Runs a fresh search only when no hit list is cached in Session. That cache is dropped by
		/// the ServerSideSearch setter, the Search command and every successful postback command,
		/// so paging through hits reuses it without querying the server again.
		/// </summary>
		private DataTable GetDataSearch()
		{
			Grid.AllowSorting = false;
			int total = 0;

			if (Session["LastSearch"] == null)
			{
				int recordstart = -1;
				int recordend = -1;
				ArrayList alist = new ArrayList();

				// A share with no access returns an empty table without caching anything, so the
				// next binding checks again.
				if (m_shared && m_access == ShareAccess.None)
				{
					// No access- return empty table
					return BuildTableFromMessageInfoArray(alist);
				}
				else if (this.ServerSideSearch.folder == "")
				{
					// An empty folder searches all of the signed-in user's own folders except
					// drafts, whatever owner is shown.
					Folder[] folders =
						HelperClasses.RemoteWrapper.ListFolders(Global.CurrentUser, Global.CurrentUser.EmailAddress);
					foreach (Folder cur in folders)
					{
						if (cur.Name.ToLowerInvariant() != "drafts")
							total += SearchFolder(Global.CurrentUser.EmailAddress, cur.Name, this.ServerSideSearch.type, this.ServerSideSearch.search, this.ServerSideSearch.newonly, ref alist);
					}
				}
				else if (this.ServerSideSearch.folder.StartsWith("\\"))
				{
					// "\inbox" matches "Inbox" and any "Inbox\..." path but not "Inboxes", because
					// the prefix test needs the backslash.
					string cleanfolder = this.ServerSideSearch.folder.Substring(1);

					Folder[] folders =
						HelperClasses.RemoteWrapper.ListFolders(Global.CurrentUser, Global.CurrentUser.EmailAddress);
					foreach (Folder curFolder in folders)
					{
						string curName = curFolder.Name.ToLowerInvariant();
						if (curName == cleanfolder
							|| curName.StartsWith(cleanfolder + "\\"))
							total += SearchFolder(Global.CurrentUser.EmailAddress, curFolder.Name, this.ServerSideSearch.type, this.ServerSideSearch.search, this.ServerSideSearch.newonly, ref alist);
					}
				}
				else
				{
					// Searches only the current folder of the shown owner; the "unread" filter is
					// passed when only new mail is wanted.
					MessageInfoContainer msgCont = 
						HelperClasses.RemoteWrapper.SearchMailbox(
							Global.CurrentUser, 
							ownerEmailAddress,
							FolderName,
							this.ServerSideSearch.type, 
							this.ServerSideSearch.search, 
							0, this.ServerSideSearch.newonly ? "unread" : "",
							recordstart,
							recordend
							);
					foreach (MessageInfo mi in msgCont.contents)
					{
						alist.Add(new MessageInfoWfolder(mi, FolderName, this.ownerEmailAddress));
					}
					total += msgCont.totalCount;
				}
				Session["LastSearch"] = alist as ArrayList;
				// The fresh count is the server's totals, while a cached list is counted by its
				// length.
				Grid.VirtualItemCount = total;
			}
			else
				Grid.VirtualItemCount = ((ArrayList)(Session["LastSearch"])).Count;

			return BuildTableFromMessageInfoArray((ArrayList)(Session["LastSearch"]));


		}

		/// <summary>
		/// Appends each hit, tagged with its folder and owner, to the shared list and returns the
		/// server's total for that folder.
		/// </summary>
		private int SearchFolder(string owneremail, string foldername, MailboxSearchType type, string search, bool newonly, ref ArrayList Messages)
		{
			MessageInfoContainer msgCont = 
				HelperClasses.RemoteWrapper.SearchMailbox(
				Global.CurrentUser, 
				owneremail,
				foldername,
				type, 
				search, 
				0, newonly ? "unread" : "",
				-1,
				-1
				);
			foreach (MessageInfo mi in msgCont.contents)
			{
				Messages.Add(new MessageInfoWfolder(mi, foldername, owneremail));
			}
			return msgCont.totalCount;
		}

		/// <summary>
		/// Cuts the current page out of the full hit list. With 30 hits, 25 per page and page index
		/// 1, only hits 25 to 29 become rows.
		/// </summary>
		private DataTable BuildTableFromMessageInfoArray(ArrayList Messages)
		{
			DataTable tempTable = this.GetEmptyTable();

			int startIndex = Grid.PageSize * Grid.CurrentPageIndex;
			int endIndex = startIndex + Grid.PageSize;

			for (int i=startIndex;((i<Messages.Count) && (i < endIndex));i++)
			{
				MessageInfoWfolder miwf = (MessageInfoWfolder)Messages[i];
				MessageInfo mi = miwf.MessageInfo;
				DataRow newRow = tempTable.NewRow();

				newRow["folder"] = HttpUtility.UrlEncode(miwf.folder);
				// The owner here is the username part of each hit's own owner address, so rows
				// from different folders keep their own links.
				newRow["owner"] = TextHelper.EscapeString(miwf.owner.Split('@')[0]);

				LoadMessageInfoRow(mi, newRow);
						
				tempTable.Rows.Add(newRow);

			}
			return tempTable;
		}

		/// <summary>
		/// Column names match the grid's bound fields; untyped columns hold strings.
		/// </summary>
		private DataTable GetEmptyTable()
		{
			DataTable tempTable = new DataTable("data");
			tempTable.Columns.Add("id", typeof(uint));
			tempTable.Columns.Add("NewIcon");
			tempTable.Columns.Add("Attachment");
			tempTable.Columns.Add("url");
			tempTable.Columns.Add("status");
			tempTable.Columns.Add(new DataColumn("HasBeenRead", typeof(bool)));
			tempTable.Columns.Add(new DataColumn("Deleted", typeof(bool)));
			tempTable.Columns.Add("From");
			tempTable.Columns.Add("To");
			tempTable.Columns.Add("Preview");
			tempTable.Columns.Add("Subject");
			tempTable.Columns.Add(new DataColumn("DateSent", typeof(DateTime)));
			tempTable.Columns.Add(new DataColumn("DateSentFriendly"));
			tempTable.Columns.Add(new DataColumn("Size", typeof(int)));
			tempTable.Columns.Add("SizeFriendlyString");
			tempTable.Columns.Add("Folder");
			tempTable.Columns.Add("owner");
			tempTable.Columns.Add("RealFolder");
			tempTable.Columns.Add("DeleteLink");
			tempTable.Columns.Add(new DataColumn("CheckboxControls", typeof(bool)));
			tempTable.Columns.Add(new DataColumn("DateSentFriendlyFull"));

			return tempTable;
		}

		/// <summary>
		/// Turns one message into display values. The folder and owner columns must already be set,
		/// because the read URL and the delete link are built from them.
		/// </summary>
		private void LoadMessageInfoRow(MessageInfo info, DataRow row)
		{
			string frmAddress = this.GetFriendlyEmail(info.From).Trim();
			if (frmAddress.Length < 1)
				frmAddress = GlobalString("@NoFromAddressBracket");

			// Subjects longer than 75 characters after trimming are cut and marked with "..."; an
			// empty one shows a placeholder.
			string subject = TextHelper.SizeDownString(info.Subject.Trim(), 75);
			if (subject != info.Subject.Trim())
				subject += "...";
			if (subject.Length < 1)
				subject = GlobalString("@NoSubjectBracket");

			string toAddress;
			// Only the first recipient is shown; a message with no recipients gets an empty To
			// cell.
			if (info.Recipients.Length == 0)
				toAddress = "";
			else
				toAddress = this.GetFriendlyEmail(info.Recipients[0]).Trim();

			row["id"] = info.Uid;
		
			// Drafts open in the compose page. Search hits open by their own folder and hide
			// previous/next, while plain listings pass the sort so previous/next follow the grid's
			// order.
			if (this.FolderName.ToLowerInvariant() == "drafts")
				row["url"] = "frmComposeInner.aspx?folder=" + HttpUtility.UrlEncode(FolderName)
					+ "&messageid=" + info.Uid
					+ "&isdraft=true";
			else if (ServerSideSearch != null)
				row["url"] = "frmReadMail_body.aspx?folder=" + row["folder"] + "&messageid=" + info.Uid
					+ "&hideprevnext=true";
			else
				row["url"] = "frmReadMail_body.aspx?folder=" + HttpUtility.UrlEncode(FolderName) + "&messageid=" + info.Uid + "&sortType=" + this.SortType + "&sortAscending=" + this.SortAscending;
			
			// Adds mapped=True when the row's owner differs from the signed-in username.
			row["url"] = (string)row["url"] + "&mapped=" + ((string)row["owner"] != Global.CurrentUser.userName) + "&user=" + row["owner"];
			if (!IframeSet)
			{
				IframeSet = true;
			}

			row["CheckboxControls"] = false;

			if (!info.MessageFlags.IsSeen)
			{
				row["NewIcon"] = newString;
				row["HasBeenRead"] = false;
			}
			else
			{
				row["NewIcon"] = readString;
				row["HasBeenRead"] = true;
			}

			row["Attachment"] = (info.HasAttachments ? attString : "&nbsp;");

			// Replied wins over forwarded, and both replace the read or unread icon.
			if (info.MessageFlags.IsReplied)
				row["NewIcon"] = repliedString;
			else if (info.MessageFlags.IsForwarded)
				row["NewIcon"] = forwardedString;

			row["Deleted"] = (info.MessageFlags.IsDeleted);

			row["DateSent"] = info.InternalDate;

			row["Size"] = info.Size;
			row["Preview"] = "";
			row["Subject"] = HttpUtility.HtmlEncode(subject);
			row["From"] = HttpUtility.HtmlEncode(frmAddress.Replace("\\(", "(").Replace("\\)", ")"));
			row["To"] = HttpUtility.HtmlEncode(toAddress);
			row["SizeFriendlyString"] = "&nbsp;" + info.SizeFriendlyString.Replace(" ", "&nbsp;") + "&nbsp;";

			DateTime sent = info.InternalDate;
			DateTime gmtSent = HelperClasses.UserInformation.ConvertUtcToLocal(sent.ToUniversalTime());

			DateTime now = HelperClasses.UserInformation.GetUsersLocalTime();
			
			string sentStr = null;
			string sentStrFull = gmtSent.ToString("d") + " " + gmtSent.ToString("t");

			// Today shows the time only. Each of the six days before shows the weekday and time:
			// on a Friday, the Saturday before still qualifies while the previous Friday falls
			// back to the date alone.
			if (gmtSent.Date == now.Date)
				sentStr = gmtSent.ToString("t");
			else
			{
				DateTime testTime = now.AddDays(-6);	//subtract 6 to give 7 day period
				if (testTime.Date <= gmtSent.Date)
					sentStr = gmtSent.ToString("ddd") + ", " + gmtSent.ToString("t");
				else
					sentStr = gmtSent.ToString("d");
			}

			row["DateSentFriendly"] = "&nbsp;" + sentStr.Replace(" ", "&nbsp;") + "&nbsp;";
			row["DateSentFriendlyFull"] = "&nbsp;" + sentStrFull.Replace(" ", "&nbsp;") + "&nbsp;";

			// The link passes "id*folder*owner" to the client's DM function. Encoded backslashes
			// "%5c" from subfolder paths are doubled first, and the click handler runs before
			// navigation.
			row["deleteLink"] = string.Format(
				"<a onclick=\"cb(event);\" href=\"javascript:DM('{0}*{1}*{2}')\">{3}</a>", 
				row["id"], 
				TextHelper.EscapeString((string)row["folder"]).Replace("%5c", "%5c%5c"),
				TextHelper.EscapeString((string)row["owner"]),
				GlobalString("@Delete"));
		}

		#region Private Methods ( getters and setters )



		#region callback handlers
		/// <summary>
		/// One group of selected message ids that share a folder and owner, so each server call can
		/// act on the whole group.
		/// </summary>
		private class MessageList
		{
			public uint[] selected;
			public string folder;
			public string owner;
		}

		/// <summary>
		/// Entries are split on '|' and fields on '*'. The first field is read as the message id,
		/// the second as the URL-decoded folder and the third as the URL-decoded owner username.
		/// Entries are grouped by "folder:owner", so "12*Inbox*ann|13*Inbox*ann" becomes one group
		/// for Inbox owned by ann at the signed-in user's domain, holding 12 and 13.
		/// </summary>
		private MessageList[] GetSelected(string list)
		{
			// structure of list: listget*folder*owner*message_id|listget*folder*owner*message_id|listget*folder*owner*message_id|listget*folder*owner*message_id|listget*folder*owner*message_id|

			string[] messages = list.Split('|');
			Hashtable folders = new Hashtable();

			foreach (string message in messages)
			{
				if (message.Length < 1)
					continue;

				string[] breakdown = message.Split('*');

				// Entries with fewer than three fields are skipped.
				if (breakdown.Length < 3)  //make sure there are enough elements here
					continue;

				uint messId = 0;
				string foldName = "Inbox";
				string ownEmail = Global.CurrentUser.UserName;

				// A bad field stops parsing here, so the remaining fields keep their defaults: id
				// 0, Inbox and the signed-in username.
				try
				{
					messId = Convert.ToUInt32(breakdown[0]);
					foldName = HttpUtility.UrlDecode(breakdown[1]);
					ownEmail = HttpUtility.UrlDecode(breakdown[2]);
					foldName = foldName + ":" + ownEmail;
				}
				catch {}	//something went wrong?
						
				if (folders[foldName] == null)
				{
					ArrayList arrlist = new ArrayList();
					arrlist.Add(messId);
					folders[foldName] = arrlist;
				}
				else
					((ArrayList)folders[foldName]).Add(messId);
			}

			MessageList[] returnlist = new MessageList[folders.Count];
			int c = 0;

			foreach (string folderCat in folders.Keys)
			{
				string[] sp = folderCat.Split(':');
				MessageList ml = new MessageList();
				// A key with no owner part falls back to the signed-in user's own address.
				if (sp.Length > 1)
				{
					ml.folder = sp[0];
					ml.owner = sp[1] + "@" + Global.CurrentUser.domain;
 				}
 				else
 				{
					ml.folder = sp[0];
					ml.owner = Global.CurrentUser.EmailAddress;
				}
 				// The grouped ids become a uint array so the server calls can take them as a
 				// batch.
 				ml.selected = (uint[])((ArrayList)folders[folderCat]).ToArray(typeof(uint));

				returnlist[c++] = ml;
			}

			return returnlist;
		}

		/// <summary>
		/// Executes the action based on the provided command
		/// </summary>
		/// <param name="eventArgument">Name of Command, event to perform</param>
		/// <returns>True if the command was found and executes</returns>
		private bool DoCommand(string eventArgument)
		{
			// Expects "Search <newonly> <criterion> <folder> <words...>". For example, "Search
			// false subject Inbox hello world" searches subjects in Inbox for "hello world".
			// Arguments with too few parts change nothing further but still count as handled.
			if (eventArgument.StartsWith("Search "))
			{

				// do the actual search
				Session["LastSearch"] = null;
				Grid.CurrentPageIndex = 0;
				CurPage = 0;
				eventArgument = eventArgument.Substring(7);
				int ind = eventArgument.IndexOf(" ");
				if (ind == -1)
					return true;
				string[] stuff = eventArgument.Split(' ');
				if (stuff.Length < 4)
					return true;

				string newmailonly = stuff[0];
				string crit = stuff[1];
				string folder = HttpUtility.UrlDecode(stuff[2]);
				string search = String.Join(" ", stuff,3, stuff.Length-3);
				ServerSearch ss = new ServerSearch();
				if (folder == "")
					ss.folder = "";
				else
					ss.folder = folder;
				ss.search = search;
				if (crit == "body")
					ss.type = MailboxSearchType.Body;
				else if (crit == "from")
					ss.type = MailboxSearchType.From;
				else if (crit == "to")
					ss.type = MailboxSearchType.To;
				else
					ss.type = MailboxSearchType.Subject;
				ss.newonly = (newmailonly == "true");

				// An empty search that is not limited to new mail clears the search and returns to
				// the plain listing.
				if (search == "" && newmailonly == "false")
				{
					this.ServerSideSearch = null;
					this.ServerSideSearch = null;
				}
				else
					this.ServerSideSearch = ss;

				CurPage = 0;
				Grid.CurrentPageIndex = 0;
			}
				// move all the checked items into the move folder
			else if (eventArgument.StartsWith("Move "))
			{

				// The destination sits between the first pair of double quotes and the selection
				// list follows. A destination "Folder*user" moves into that user's folder at the
				// same domain.
				string[] movetemp = eventArgument.Split('"');
				string folder = movetemp[1];
				string list = movetemp[2].Trim(new char[]{'|',' '});

				MessageList[] selected = GetSelected(list);
				string destOwner = Global.CurrentUser.EmailAddress;
				if (folder.Contains("*"))
				{
					string[] folderproc = folder.Split('*');
					folder = folderproc[0];
					destOwner = folderproc[1] + "@" + Global.CurrentUser.domain;
				}

				foreach (MessageList tul in selected)
				{
					// Groups already in the destination folder of the same owner are skipped.
					if (tul.folder.ToLowerInvariant() == folder.ToLowerInvariant() &&
						tul.owner.ToLowerInvariant() == destOwner.ToLowerInvariant())
						continue;	// move to same folder

					foreach (uint ui in tul.selected)
					{
						RemoteWrapper.CopyMessage(Global.CurrentUser, tul.owner, tul.folder, ui, folder,
							destOwner);
					}
					// Deletes the source copies only when the access stored on the first load is
					// Full, or when none was stored, so the copy becomes a move.
					ShareAccess access = ShareAccess.Full;
					if (Session["Access"] != null)
						access = (ShareAccess)Session["Access"];
					if (access == ShareAccess.Full)
					{
						HelperClasses.RemoteWrapper.DeleteMessages(Global.CurrentUser, tul.owner,
							tul.folder, tul.selected, true);
					}
				}
			}
				// Delete one item
			else if (eventArgument.StartsWith("Delete "))
			{
				// The whole argument is URL-decoded and read as "id*folder*owner". The delete runs
				// only when the share access for that owner and folder is Full or higher.
				int ind = eventArgument.IndexOf(' ');
				string obj = HttpUtility.UrlDecode(eventArgument.Substring(ind == -1 ? 0 : ind).Trim());
				string[] deleteitem = obj.Split('*');
				// uids, foldername, owner
				if (deleteitem.Length < 3)
					return true;
				this.m_access = HelperClasses.Sharing.WebHelper.Current.GetAccessToShare(Global.CurrentUser, deleteitem[2], SharingItem.Folder, deleteitem[1]);
				if (this.m_access >= ShareAccess.Full)
					HelperClasses.RemoteWrapper.DeleteMessage(Global.CurrentUser,
						deleteitem[2] + "@" + Global.CurrentUser.domain,
						deleteitem[1],
						Convert.ToUInt32(deleteitem[0]),
						false);
			}
				// mark all checked as deleted
			else if (eventArgument.StartsWith("DeleteChecked "))
			{
				// Marks every selected message deleted, one call per folder and owner group.
				MessageList[] arname = GetSelected(eventArgument.Substring("DeleteChecked ".Length));
				foreach (MessageList ml in arname)
					HelperClasses.RemoteWrapper.DeleteMessages(Global.CurrentUser,
						ml.owner, ml.folder, ml.selected, false);
			}
				// undelete all checked
			else if (eventArgument.StartsWith("UndeleteChecked "))
			{
				// Clears the deleted flag one message at a time, changing no other flag.
				MessageList[] arname = GetSelected(eventArgument.Substring("UndeleteChecked ".Length));
				foreach (MessageList ml in arname)
					foreach (uint ui in ml.selected)
					{
						MessageFlagsUpdateData mfud = new MessageFlagsUpdateData();
						mfud.IsDeleted = MessageFlagUpdateType.False;
						HelperClasses.RemoteWrapper.StoreMessageFlags(Global.CurrentUser, ml.owner, ml.folder, ui, mfud);
					}
			}
				// mark all as read
			else if (eventArgument.StartsWith("MarkRead "))
			{
				MessageList[] arname = GetSelected(eventArgument.Substring("MarkRead ".Length));
				foreach (MessageList ml in arname)
					foreach (uint ui in ml.selected)
					{
						MessageFlagsUpdateData mfud = new MessageFlagsUpdateData();
						mfud.IsSeen = MessageFlagUpdateType.True;
						HelperClasses.RemoteWrapper.StoreMessageFlags(Global.CurrentUser, ml.owner, ml.folder, ui, mfud);
					}
			}
				// mark all checked as unread
			else if (eventArgument.StartsWith("UnmarkRead "))
			{
				MessageList[] arname = GetSelected(eventArgument.Substring("UnmarkRead ".Length));
				foreach (MessageList ml in arname)
					foreach (uint ui in ml.selected)
					{
						MessageFlagsUpdateData mfud = new MessageFlagsUpdateData();
						mfud.IsSeen = MessageFlagUpdateType.False;
						HelperClasses.RemoteWrapper.StoreMessageFlags(Global.CurrentUser, ml.owner, ml.folder, ui, mfud);
					}
			}
				// mark as spam all checked, move to Spam folder, and delete
			else if (eventArgument.StartsWith("MarkSpam "))
			{
				// Reports each message, then copies it into the signed-in user's Junk E-Mail and
				// removes the source group. Messages already in Junk E-Mail are only reported.
				MessageList[] arname = GetSelected(eventArgument.Substring("MarkSpam ".Length));
				foreach (MessageList ml in arname)
				{
					foreach (uint ui in ml.selected)
					{
						HelperClasses.RemoteWrapper.ReportSpam(Global.CurrentUser, ml.owner, ml.folder, ui);
						if (ml.folder.ToLowerInvariant() != "junk e-mail")
							HelperClasses.RemoteWrapper.CopyMessage(Global.CurrentUser, ml.owner, ml.folder, ui, "Junk E-Mail",
								Global.CurrentUser.EmailAddress);
					}
					if (ml.folder.ToLowerInvariant() != "junk e-mail")
						HelperClasses.RemoteWrapper.DeleteMessages(Global.CurrentUser, ml.owner, ml.folder, ml.selected,
							true);
				}
			}
				// mark all checked as not spam, move to Inbox, and delete (from Junk E-Mail folder only)
			else if (eventArgument.StartsWith("UnmarkSpam "))
			{
				// The copy back to Inbox and the delete depend on the folder being shown, not on
				// each group's folder.
				MessageList[] arname = GetSelected(eventArgument.Substring("UnmarkSpam ".Length));
				foreach (MessageList ml in arname)
				{
					foreach (uint ui in ml.selected)
					{
						HelperClasses.RemoteWrapper.ReportNotSpam(Global.CurrentUser, ml.owner, ml.folder, ui);
						if (this.FolderName.ToLowerInvariant() == "junk e-mail")
							HelperClasses.RemoteWrapper.CopyMessage(Global.CurrentUser, ml.owner, ml.folder, ui, "Inbox",
								Global.CurrentUser.EmailAddress);
					}
					if (this.FolderName.ToLowerInvariant() == "junk e-mail")
						HelperClasses.RemoteWrapper.DeleteMessages(Global.CurrentUser, ml.owner, ml.folder, ml.selected,
							true);
				}
			}
			else if (eventArgument.StartsWith("Purge"))
			{
				// Purge and DeleteAll act on the whole shown folder, so during a search they are
				// refused and an alert is raised instead.
				if (ServerSideSearch != null)
				{
					invalidDuringSearch = true;
					return true;
				}
				HelperClasses.RemoteWrapper.ExpungeMessages(Global.CurrentUser, ownerEmailAddress, FolderName);
			}
			else if (eventArgument.StartsWith("DeleteAll"))
			{
				if (ServerSideSearch != null)
				{
					invalidDuringSearch = true;
					return true;
				}
				HelperClasses.RemoteWrapper.ClearFolder(Global.CurrentUser, ownerEmailAddress, FolderName);
			}
			else if (eventArgument.StartsWith("Refresh"))
			{
			}
			else
			{
				return false;	// didn't do a command
			}
			return true;	// did a command
		}

		/// <summary>
		/// The next BuildGrid call fetches from the server instead of reusing the table cached in
		/// Session.
		/// </summary>
		private void ResetDataSource()
		{
			Session["DataSource"] = null;
		}

		/// <summary>
		/// Place control specific actions in here</summary>
		private void BuildGrid()
		{
			// Binds from the table cached in Session when one exists. The item count is cached
			// beside it, because only a fresh fetch sets VirtualItemCount and the grid needs it to
			// show every page.
			Grid.CurrentPageIndex = CurPage;

			//whether this is a search of not we are passing in the full DataTable
			//to the grid so we only bind it here when it hasn't been bound yet
			if (Session["DataSource"] == null)
			{
				if (ServerSideSearch == null)
					Session["DataSource"] = GetData();
				else
					Session["DataSource"] = GetDataSearch();

				Session["DataSourceItems"] = Grid.VirtualItemCount;
			}

			Grid.DataSource = Session["DataSource"];
			Grid.VirtualItemCount = (int)Session["DataSourceItems"];

			Grid.DataBind();
		}
		#endregion
		#endregion

		/// <summary>
		/// Event Handler: Whenever the DataGrid is subjected to a PageIndexChanged event
		/// (switching pages) this handler is executed</summary>
		protected void Grid_PageIndexChanged(Object source, GridPageChangedEventArgs e)
		{
			// check for too large a page
			if (e.NewPageIndex > Grid.PageCount)
				CurPage = Grid.PageCount - 1;
			else
				CurPage = e.NewPageIndex;

			// The cached table holds only one page, so a page change must fetch again; the script
			// then scrolls the list area back to the top.
			ResetDataSource();
			BuildGrid();

			LiteralControl goTop = new LiteralControl("<script type='text/javascript'>" +
				"var el = document.getElementById('" + "GridAreaDiv"
				+ "'); if (el) el.scrollTop = " + "0" + ";" +
				"</script>");
			Grid.Controls.Add(goTop);
		}

		/// <summary>
		/// The Prev link only rebinds here. The page number box takes a one-based number, so "5"
		/// selects index 4. Text that fails to parse keeps the current page, and a blank box goes
		/// to the first page.
		/// </summary>
		protected void Grid_ItemCommand(object source, GridCommandEventArgs e)
		{
			if ((string)e.CommandArgument == "Prev")
			{
				ResetDataSource();
				BuildGrid();

				LiteralControl goTop = new LiteralControl("<script type='text/javascript'>" +
					"var el = document.getElementById('" + "GridAreaDiv"
					+ "'); if (el) el.scrollTop = " + "0" + ";" +
					"</script>");
				Grid.Controls.Add(goTop);
			}

			if (e.CommandName == "CustomChangePage")
			{
				TextBox txt = (TextBox)e.Item.FindControl("tbPageNumber");
				string temp = txt.Text;
				int result = 0;
				if (temp.Trim() != "")
				{
					try
					{
						result = int.Parse(temp) - 1;
					}
					catch
					{
						result = CurPage;
					}
				}

				CurPage = result;
				ResetDataSource();
				BuildGrid();

				LiteralControl goTop = new LiteralControl("<script type='text/javascript'>" +
					 "document.getElementById('" + "GridAreaDiv"
					 + "').scrollTop = " + "0" + ";" +
					 "</script>");
				Grid.Controls.Add(goTop);
			}

		}

		// =========================================================================
		//  Event Handler: ItemCreated
		//  Create custom paging buttons
		// ========================================================================= 
		protected void Grid_ItemCreated(object sender, GridItemEventArgs e)
		{
			// Builds the pager. The group links jump ten pages back or forward, clamped to the
			// first and last page. Up to nine numbered links start four pages before the current
			// one, so on index 10 the labels run from 7 to 15, with 11 shown as plain text.
			if (e.Item is GridPagerItem)
			{
				GridPagerItem pgItem = (GridPagerItem)e.Item;
				LinkButton lnkPrev = (LinkButton)pgItem.FindControl("lnkPrev");
				lnkPrev.CommandName = "Page";
				lnkPrev.CommandArgument = "Prev";
				lnkPrev.Text = PageString("Prev");

				lnkPrev = (LinkButton)pgItem.FindControl("lnkPrevGroup");
				lnkPrev.CommandName = "Page";
				int newIndex = CurPage - 10;
				if (newIndex < 0) newIndex = 0;
				// Page command arguments are one-based, hence the +1.
				lnkPrev.CommandArgument = (newIndex+1).ToString();
				lnkPrev.Text = PageString("PrevGroup");

				lnkPrev = (LinkButton)pgItem.FindControl("lnkFirst");
				lnkPrev.CommandName = "Page";
				lnkPrev.CommandArgument = "First";
				lnkPrev.Text = PageString("First");

				lnkPrev = (LinkButton)pgItem.FindControl("lnkLast");
				lnkPrev.CommandName = "Page";
				lnkPrev.CommandArgument = "Last";
				lnkPrev.Text = PageString("Last");

				lnkPrev = (LinkButton)pgItem.FindControl("lnkNext");
				lnkPrev.CommandName = "Page";
				lnkPrev.CommandArgument = "Next";
				lnkPrev.Text = PageString("Next");

				lnkPrev = (LinkButton)pgItem.FindControl("lnkNextGroup");
				lnkPrev.CommandName = "Page";
				newIndex = CurPage + 10;
				if (newIndex >= Grid.PageCount) newIndex = Grid.PageCount - 1;
				lnkPrev.CommandArgument = (newIndex+1).ToString();
				lnkPrev.Text = PageString("NextGroup");

				Literal lit = (Literal)pgItem.FindControl("litOf");
				lit.Text = string.Format(PageString("Of"), Grid.PageCount);

				HtmlGenericControl div = (HtmlGenericControl)pgItem.FindControl("divPages");
				
				int start = CurPage - 4;
				if (start < 0) start = 0;
				int c=0;
				for (int a=start;c<9 && a < Grid.PageCount;a++,c++)
				{
					if (c != 0) div.Controls.Add(new LiteralControl("&nbsp;"));
					if (a == CurPage)
						div.Controls.Add(new LiteralControl((a+1).ToString()));
					else
					{
						lnkPrev = new LinkButton();
						lnkPrev.CommandName = "Page";
						lnkPrev.CommandArgument = (a+1).ToString();
						lnkPrev.Text = (a+1).ToString();
						div.Controls.Add(lnkPrev);
					}
				}
			}
		}

		// =========================================================================
		//  Event Handler: DataBound
		//  Whenever grid is completed databinded, select the first row on the grid
		// ========================================================================= 
		protected void Grid_DataBound(object sender, EventArgs e)
		{
			// when we are deleting/marking as read/etc an item, we want to select the proper item, not just the first one
			int curRow = 0;
			// A saved row index picks which row to select after a change; a missing or unparsable
			// value selects row 0.
			if (Session["cRow"] != null)
				int.TryParse((string)Session["cRow"], out curRow);

			if (Grid.Items.Count == 0)
				Grid.ItemStyle.CssClass = "GridEmpty_Grid";

			// Rows are selected only when auto preview and preview are both on; a saved index past
			// the end falls back to the first row.
			if (HelperClasses.UserCache.GetUsersMailSettings(
				Global.CurrentUser, Global.CurrentUser.EmailAddress).previewAutoPreview == true &&
				HelperClasses.UserCache.GetUsersMailSettings(
				Global.CurrentUser, Global.CurrentUser.EmailAddress).previewUsePreview == true)
			{
				if (Grid.Items.Count > curRow && HelperClasses.UserCache.GetUsersMailSettings(
					Global.CurrentUser, Global.CurrentUser.EmailAddress).previewUsePreview)
					Grid.Items[curRow].Selected = true;
				else
					if (Grid.Items.Count > 0)
					Grid.Items[0].Selected = true;
			}
		}

		/// <summary>
		/// Maps the grid's display columns to server sort keys, so "DateSentFriendly DESC" becomes
		/// "InternalDate" with ascending set to false. The SortString setter toggles or resets the
		/// direction first, and any explicit direction in the expression then overrides it.
		/// </summary>
		protected void Grid_SortCommand(object source, GridSortCommandEventArgs e)
		{
			//purge old sort string info, if exist
			string[] temps;
			string tempStr = e.SortExpression;
			temps = tempStr.Split(' ');

			this.SortString =  temps[0].Replace("DateSentFriendly", "InternalDate").Replace("SizeFriendlyString", "Size");
			if (temps.Length > 1)
				this.SortAscending = temps[1].ToLowerInvariant() == "asc" ? true : false;

			ResetDataSource();
			BuildGrid();

			// The server already returned the rows in order, so the grid's own sort is cancelled.
			e.Canceled = true;
		}

		#region Define Control Specific Events Here...
		/// <summary>
		/// Odd item indexes get the alternate row class, and unread rows get the unread variants.
		/// Deleted messages are struck through in four columns.
		/// </summary>
		protected void Grid_ItemDataBound(object sender, GridItemEventArgs e)
		{
			if (e.Item is GridDataItem)
			{
				GridDataItem item = e.Item as GridDataItem;
				if (item["HasBeenRead"].Text == "False")
				{
					e.Item.CssClass = (e.Item.ItemIndex & 1) == 1 ? "GridAltRowUnread_Grid" : "GridRowUnread_Grid";
				}
				else
				{
					e.Item.CssClass = (e.Item.ItemIndex & 1) == 1 ? "GridAltRow_Grid" : "GridRow_Grid";
				}
				// The boolean column renders as "True" or "False", which bool.Parse reads back.
				if (bool.Parse(item["deleted"].Text))
				{
					item["subject"].Font.Strikeout = true;
					item["from"].Font.Strikeout = true;
					item["dateSent"].Font.Strikeout = true;
					item["size"].Font.Strikeout = true;
				}


				// set all the javascript onclick's
				item["chk"].Attributes["onclick"] = "javascript:return false;";
				item["blank"].Attributes["onclick"] = "javascript:return false;";
				item["Attachment"].Attributes["onclick"] = "javascript:return false;";
				item["DeleteLink"].Attributes["onclick"] = "javascript:return false;";
			}
		}
		#endregion

		#region Web Form Designer generated code
		override protected void OnInit(EventArgs e)
		{
			//
			// CODEGEN: This call is required by the ASP.NET Web Form Designer.
			//		
			this.Load += new System.EventHandler(this.frmMessagesX_Load);
			// Hooks frmMessagesX_Load to the Load event before the base class runs its own
			// initialisation.
			base.OnInit(e);
		}
		#endregion

		/// <summary>
		/// Checks share access first, then runs the command. Size-limit errors become alerts but
		/// still count as success so the list refreshes; any other error is swallowed with no
		/// refresh. On success the grid is rebound and scripts are added to the grid's controls to
		/// update the counter, title and, for the user's own mailbox, the folder tree and the
		/// unread total used by DecrementUnread.
		/// </summary>
		protected override void RaisePostBackEvent(System.Web.UI.IPostBackEventHandler source, string eventArgument)
		{
			// Check access granted to shared resource
			if (!CheckSharing())
				return;

			base.RaisePostBackEvent (source, eventArgument);
			bool success = false;
			LiteralControl extra = null;

			try
			{
				success = DoCommand(eventArgument);
			}
			catch (MailboxSizeLimitExceededException)
			{
				string temp = "<script type='text/javascript'>alert('{0}');</script>";
				temp = string.Format(temp, GlobalString("@MailboxSizeLimitExceeded"));
				extra = new LiteralControl(temp);
				success = true;
			}
			catch (DomainSizeLimitExceededException)
			{
				string temp = "<script type='text/javascript'>alert('{0}');</script>";
				temp = string.Format(temp, GlobalString("@DomainSizeLimitExceeded"));
				extra = new LiteralControl(temp);
				success = true;
			}
			catch (Exception)
			{
			}

			// A refused Purge or DeleteAll replaces any size-limit alert with this one.
			if (invalidDuringSearch)
			{
				string badSearch = "<script type='text/javascript'>alert('{0}');</script>";
				extra = new LiteralControl(string.Format(badSearch, PageString("InvalidDuringSearch")));
				invalidDuringSearch = false;
			}


			if (success)
			{
				Session["LastSearch"] = null;	//gets remove and picks up again if we purge/delete

				ResetDataSource();
				BuildGrid();

				FolderInfo fi = HelperClasses.RemoteWrapper.GetFolderInfo(Global.CurrentUser, ownerEmailAddress, FolderName);
				SetTitle(fi);

				// Same element id that SetTitle's script uses, so both update the same entry in
				// the folder tree.
				string dbfolder = "fl" + TextHelper.HashString(FolderName.ToLowerInvariant());

				string CSSclass = "Unread";
				string normalOrBold = "normal";
				string unreadDisplay = "";

				if (FolderName.ToLowerInvariant() == "junk e-mail")
					CSSclass = "UnreadJunk";

				// An unread count adds a bold label with a count span, for example " (3)"; none
				// leaves the label normal.
				if (fi.UnreadCount > 0)
				{
					normalOrBold = "bold";
					unreadDisplay = " <span class=\"" + CSSclass + "\">(" + fi.UnreadCount + ")</span>";
				}

				// setup unread count functionality...
				string tf = this.TranslatedFolderName;
				if (FolderName.Contains("\\"))
					tf = FolderName.Substring(FolderName.LastIndexOf('\\') + 1);

				string normalFolder = TextHelper.EscapeString(tf) + unreadDisplay;

				LiteralControl countJS = new LiteralControl("<script type='text/javascript'>" +
					"document.getElementById('" + MessageCounterLabel.ClientID
					+ "').innerHTML = '" + MessageCounterLabel.Text + "';" +
					"</script>");
				LiteralControl pageTitleJS = new LiteralControl("<script type='text/javascript'>" +
					"document.getElementById('" + "ctl00_CustomPageTitle1"
					+ "').innerHTML = '" + TextHelper.EscapeString(Title) + "';" +
					"</script>");
				LiteralControl pageTitleJS2 = new LiteralControl("<script type='text/javascript'>" +
					"document.title = '" + TextHelper.EscapeString(Title) + "';" +
					"</script>");
				LiteralControl js;

				// Only the user's own mailbox touches the top document's folder tree; shared
				// folders just reset the client's unread total.
				if (ownerEmailAddress.ToLowerInvariant() == Global.CurrentUser.EmailAddress.ToLowerInvariant())
				{
					js = new LiteralControl("<script type='text/javascript'>" +
						"top.document.getElementById('" + dbfolder
						+ "').innerHTML = '" + normalFolder + "'; top.document.getElementById('" + dbfolder
						+ "').style.fontWeight = '" + normalOrBold + "'; totalUnread = " + fi.UnreadCount + "; </script>");
				}
				else
				{
					js = new LiteralControl("<script type='text/javascript'>totalUnread = " + fi.UnreadCount + "; </script>");
				}

				Grid.Controls.Add(countJS);
				Grid.Controls.Add(pageTitleJS2);
				Grid.Controls.Add(pageTitleJS);
				Grid.Controls.Add(js);
				if (extra != null)
				{
					Grid.Controls.Add(extra);
				}
			}
		}

	}
}
