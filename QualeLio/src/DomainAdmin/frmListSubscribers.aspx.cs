/*
 * Shows and edits the addresses of one mailing list's subscriber, digest, kill or poster list
 * through RemoteWrapper. Page_Load reads listname and filetype from the query string into view
 * state, and every remote call then uses FullListName and ListType. The page has three modes:
 * view, add and upload. The AddMode and UploadMode view-state flags hold the mode, click handlers
 * flip them, and PreRender shows only the matching table and buttons. LoadSubscribers rebuilds the
 * grid from scratch each time: it fetches the list, filters by the session-stored search text and
 * shows one page. Add and upload parse addresses with a regex, drop duplicates, send them to the
 * server and report how much the list grew.
 */
namespace QualeLio.DomainAdmin
{
	using System;
	using System.Collections;
	using System.Data;
	using System.IO;
	using System.Text.RegularExpressions;
	using System.Web;
	using System.Web.UI;
	using System.Web.UI.HtmlControls;
	using System.Web.UI.WebControls;

	using EvbeDex.Web.Controls;

	using QualeLio.HelperClasses;

	public class frmListSubscribers : QualeLio.HelperClasses.CustomPage
	{
		protected System.Web.UI.HtmlControls.HtmlGenericControl btnView;
		protected EvbeDex.Web.Controls.ButtonBarIcon AddImageButton;
		protected EvbeDex.Web.Controls.ButtonBarDeleteIcon DeleteIcon;
		protected EvbeDex.Web.Controls.ButtonBarIcon DeleteAllIcon;
		protected EvbeDex.Web.Controls.ButtonBarIcon UploadIcon;
		protected EvbeDex.Web.Controls.ButtonBarIcon DownloadIcon;
		protected EvbeDex.Web.Controls.ButtonBarIcon btnShowHideSearchBar;
		protected System.Web.UI.HtmlControls.HtmlGenericControl btnAdd;
		protected EvbeDex.Web.Controls.ButtonBarIcon AddOkImageButton;
		protected System.Web.UI.HtmlControls.HtmlGenericControl btnUpload;
		protected EvbeDex.Web.Controls.ButtonBarIcon AttachOKImageButton;
		protected System.Web.UI.HtmlControls.HtmlGenericControl cnlView;
		protected EvbeDex.Web.Controls.ButtonBarIcon CancelTextImageButton;
		protected System.Web.UI.HtmlControls.HtmlGenericControl cnlAdd;
		protected EvbeDex.Web.Controls.ButtonBarIcon AddCancelImageButton;
		protected System.Web.UI.HtmlControls.HtmlGenericControl cnlUpload;
		protected EvbeDex.Web.Controls.ButtonBarIcon AttachCancelImageButton;

		protected EvbeDex.Web.Controls.GlobalizedLabel GlobalizedLabel2;
		protected System.Web.UI.WebControls.TextBox txtSearchString;
		protected EvbeDex.Web.Controls.ButtonBarIcon btnGo;
		protected EvbeDex.Web.Controls.ButtonBarIcon btnClear;
		protected EvbeDex.Web.Controls.HyperContextMenu HyperContextMenu1;
		protected System.Web.UI.WebControls.Literal DeleteLiteral;
		protected System.Web.UI.HtmlControls.HtmlGenericControl tblView;
		protected System.Web.UI.UpdatePanel UpdatePanel2;
		protected EvbeDex.HyperControls.HyperGrid HyperGrid1;
		protected System.Web.UI.HtmlControls.HtmlGenericControl tblAdd;

		protected EvbeDex.Web.Controls.GlobalizedLabel Globalizedlabel4;
		protected EvbeDex.Web.Controls.GlobalizedLabel Globalizedlabel3;
		protected System.Web.UI.WebControls.TextBox EntriesToAdd;
		protected System.Web.UI.HtmlControls.HtmlGenericControl tblUpload;
		protected EvbeDex.Web.Controls.GlobalizedLabel Globalizedlabel5;
		protected System.Web.UI.WebControls.RadioButton rbAppend;
		protected System.Web.UI.WebControls.RadioButton rbReplace;
		protected EvbeDex.Web.Controls.GlobalizedLabel Globalizedlabel6;
		protected System.Web.UI.HtmlControls.HtmlInputFile fiUpload;
		protected EvbeDex.Web.Controls.GlobalizedLabel Globalizedlabel1;
		protected System.Web.UI.UpdatePanel UpdatePanel1;
		protected EvbeDex.HyperControls.HyperPager HyperPager1;
		protected System.Web.UI.UpdatePanel UpdatePanel3;
		protected System.Web.UI.WebControls.Label CounterLabel;
		public enum UploadModes { None = 0, Append = 1, Replace };

		/// <summary>
		/// Number of grid rows on the current page as of the last LoadSubscribers call.
		/// </summary>
		private int itemcount;

		#region Web Form Designer generated code
		/// <summary>
		/// Handlers are attached before base.OnInit so they are in place before any load or
		/// postback event fires.
		/// </summary>
		override protected void OnInit(EventArgs e)
		{
			this.AddOkImageButton.Click += new EventHandler(this.AddOkImageButton_Click);
			this.AddCancelImageButton.Click += new EventHandler(this.AddCancelImageButton_Click);
			this.AttachOKImageButton.Click += new EventHandler(this.AttachOKImageButton_Click);
			this.AttachCancelImageButton.Click += new EventHandler(this.AttachCancelImageButton_Click);
			this.AddImageButton.Click += new EventHandler(this.AddImageButton_Click);
			this.btnGo.Click += new EventHandler(this.SearchImageButton_Click);
			this.btnClear.Click += new EventHandler(this.btnClear_Click);
			this.HyperGrid1.RegenerateGrid += new EvbeDex.HyperControls.HyperGrid.RegenerateGridEventHandler(this.HyperGrid1_RegenerateGrid);
			this.DeleteAllIcon.Click += new EventHandler(this.DeleteAllIcon_Click);
			this.DeleteIcon.Click += new EventHandler(this.DeleteIcon_Click);
			this.UploadIcon.Click += new EventHandler(this.UploadIcon_Click);
			this.DownloadIcon.Click += new EventHandler(this.DownloadIcon_Click);
			this.Load += new EventHandler(this.Page_Load);
			this.PreRender += new EventHandler(this.frmListSubscribers_PreRender);
			base.OnInit(e);
		}
		#endregion

		/// <summary>
		/// Rebuilds the grid from the remote list using the current search text and pager index.
		/// </summary>
		private void HyperGrid1_RegenerateGrid(object sender, EventArgs args)
		{
			LoadSubscribers();
		}

		private void Page_Load(object sender, System.EventArgs e)
		{
			Title = GlobalString("@MailingLists");

			// The grid footer is hidden while the add or upload form is showing.
			if (UploadMode || AddMode)
			{
				ShowGridFooter = false;
			}
			else
			{
				ShowGridFooter = true;
			}

		    // Both query values go inside a single-quoted JavaScript string, so they are passed
		    // through UrlEncodeForScript; if the user confirms, the browser navigates to the same
		    // page with deleteall=true.
		    DeleteLiteral.Text = "<script language=\"javascript\">function DeleteAllConfirm(){if (confirm('" + PageString("DeleteAllConfirm") + "')) { location.href = 'frmListSubscribers.aspx?deleteall=true&filetype=" + UrlEncodeForScript(Request.QueryString["filetype"]) + "&listname=" + UrlEncodeForScript(Request.QueryString["listname"]) + "'; }}</script>";
			SetLinks();

			// Without a listname there is nothing to show, so the user is sent back to the lists
			// page and the rest of the load is skipped.
			string listname = Request.QueryString["listname"];
			if (listname != null)
			{
				this.ListName = Request.QueryString["listname"];
			}
			else
			{
				Response.Redirect("frmLists.aspx");
				return;
			}

			// The filetype is matched by case-insensitive substring, checked in the order digest,
			// kill, poster. For example, "DigestList" becomes DigestSubscribers, while a missing
			// or unrecognised value falls back to ListSubscribers.
			string filetype = Request.QueryString["filetype"];
			if (filetype == null)
			{
				this.ListType = ListTypes.ListSubscribers;
			}
			else
			{
				filetype = filetype.ToLowerInvariant();
				if (filetype.IndexOf("digest") > -1)
				{
					this.ListType = ListTypes.DigestSubscribers;
				}
				else if (filetype.IndexOf("kill") > -1)
				{
					this.ListType = ListTypes.KillList;
				}
				else if (filetype.IndexOf("poster") > -1)
				{
					this.ListType = ListTypes.PosterList;
				}
				else
				{
					this.ListType = ListTypes.ListSubscribers;
				}
			}

			// Only the first request loads the grid here; on postbacks each event handler calls
			// LoadSubscribers itself.
			if (!IsPostBack)
			{
				try
				{
					LoadSubscribers();
					txtSearchString.Text = searchString;
				} 
				catch (Exception ex)
				{
					ResultFailure = string.Format(PageString("ErrorFailedToLoadList"), FullListName);
					Utility.LogError(ex, ResultFailure);
				}
			}

		    // The search row stays visible for as long as a search is stored in the session for
		    // this list.
		    if (!string.IsNullOrEmpty(searchString))
		    {
		        ShowSearchRow = true;
		    }
		}

		/// <summary>
		/// A null value becomes empty. Any apostrophe left after URL encoding becomes %27, so the
		/// value cannot end the single-quoted script string it is placed in.
		/// </summary>
		private static string UrlEncodeForScript(string value)
		{
			if (value == null)
				return string.Empty;
			return HttpUtility.UrlEncode(value).Replace("'", "%27");
		}

		public void SetLinks()
		{
			rbAppend.Text = PageString("Append");
			rbReplace.Text = PageString("Replace");
		}

		/// <summary>
		/// The search text is kept in Session under a key that includes the list name, so it
		/// survives requests and is separate for each list. It reads as "" when none is stored.
		/// </summary>
		protected string searchString
		{
			get
			{
				object o = Session["__listsearch" + this.ListName];
				if (o != null)
					return (string)o;
				else
					return "";
			}
			set
			{
				Session["__listsearch" + this.ListName] = value;
			}
		}

		/// <summary>
		/// Both mode flags read as false until they have been set on this page's view state.
		/// </summary>
		protected bool UploadMode
		{
			get
			{
				object o = ViewState["__uploadmode"];
				return (o != null && (bool)o);
			}
			set
			{
				ViewState["__uploadmode"] = value;
			}
		}


		protected bool AddMode
		{
			get
			{
				object o = ViewState["__addmode"];
				return (o != null && (bool)o);
			}
			set
			{
				ViewState["__addmode"] = value;
			}
		}

		/// <summary>
		/// Rebuilds the columns, fetches every address, filters and sorts them, then binds only the
		/// rows of the current page and gives the pager the filtered total.
		/// </summary>
		private void LoadSubscribers()
		{
			HyperGrid1.Columns.Clear();
			HyperGrid1.Columns.Add(new EvbeDex.HyperControls.HGCheckBoxColumn("Email"));
			HyperGrid1.Columns.Add(new EvbeDex.HyperControls.HGDataColumn("Email", GlobalString("@EmailAddress")));
			HyperGrid1.DeleteKeyCallback = DeleteIcon.GetJavascriptCommand();

			HyperPager1.HyperGridControl = HyperGrid1.ClientID;
			
			string[] addresses = RemoteWrapper.GetMailListSubscribers(Global.CurrentUser, FullListName, this.ListType);

			// Keys are lowercased addresses, so case variants collapse into one sorted entry; the
			// value is unused. The search runs against the address as returned, before
			// lowercasing. searchString never returns null, but with an empty search IndexOf("")
			// is 0, so every address passes.
			SortedList sl = new SortedList(addresses.Length);
			string search = this.searchString;
			bool searchEveryone = search == null;
			foreach(string address in addresses)
			{
				if (searchEveryone || address.IndexOf(search) >= 0)
					sl[address.ToLowerInvariant()] = string.Empty;
			}

			DataTable dt = new DataTable();
			dt.Columns.Add("Email");
			dt.Columns.Add("DeleteLink");

			// The page index is clamped to the last page. With 45 addresses and 20 per page,
			// (45-1)/20 = 2. With 0 addresses, (0-1)/20 truncates to 0.
			int pageIndex = HyperPager1.CurrentPageIndex;
			int itemsPerPage = QualeLio.HelperClasses.Paging.Constants.User_MaxItemsOnPage;
			if (pageIndex < 0)
				pageIndex = 0;
			if (pageIndex > (sl.Keys.Count - 1) / itemsPerPage)
				pageIndex = (sl.Keys.Count - 1) / itemsPerPage;

			int count = 0;
			int counter = QualeLio.HelperClasses.Paging.Constants.User_MaxItemsOnPage;

			CounterLabel.Text = string.Format(GlobalString("@NumAddresses"), sl.Keys.Count);
			foreach(string addr in sl.Keys)
			{
				// Only items whose count/itemsPerPage equals the page index are taken; page 1 at
				// 20 per page takes items 20 to 39. The counter stops the loop once a page is
				// full.
				if (count / itemsPerPage == pageIndex)
				{
					// Maps ListType back to the filetype word that Page_Load recognises, so the
					// delete link keeps the same list type.
					string filetype = "listsubscribers";
					switch (ListType)
					{
						case ListTypes.DigestSubscribers:
							filetype = "digest";
							break;
						case ListTypes.KillList:
							filetype = "kill";
							break;
						case ListTypes.PosterList:
							filetype = "poster";
							break;
						default:
							break;
					}

					DataRow dr = dt.NewRow();
					dr["Email"] = addr;
					// Placeholder {3} is the encoded address and {2} is the localized link text.
					dr["DeleteLink"] = string.Format("<a href=\"frmListSubscribers.aspx?filetype={0}&listname={1}&del={3}\">{2}</a>",
						filetype,
						HttpUtility.UrlEncode(this.ListName),
						this.GlobalString("@Delete"),
						HttpUtility.UrlEncode(addr));
					dt.Rows.Add(dr);
					counter--;
					if (counter <= 0)
						break;
				}
				count++;
			}

			itemcount = dt.Rows.Count;
			HyperGrid1.DataSource = dt;
			HyperGrid1.DataBind();

			// The pager gets the size of the filtered set, not the size of the whole list.
			HyperPager1.SetupPageLimits(itemsPerPage, sl.Count);

			sl = null;
		}

		/// <summary>
		/// Joins the stored local part with the current user's domain, e.g. "news" becomes
		/// "news@&lt;domain&gt;". It is empty until ListName is set.
		/// </summary>
		protected string FullListName
		{
			get
			{
				object obj = this.ViewState["__FullListName"];
				if (obj != null)
					return (string)obj + '@' + Global.CurrentUser.domain;
				return string.Empty;
			}
		}

		protected string ListName
		{
			get
			{
				object obj = ViewState["__FullListName"];
				if (obj != null)
					return (string)obj;
				return string.Empty;
			}
			set
			{
				string[] addrparts = value.Split('@');
				ViewState["__FullListName"] = addrparts[0];
			}
		}

		/// <summary>
		/// Switches to the upload form with Append preselected.
		/// </summary>
		private void btnUploadReplace_Click(object sender, System.EventArgs e)
		{
			UploadMode = true;
			AddMode = false;
			rbAppend.Checked = true;
		}

		/// <summary>
		/// Reads the text line by line, lowercases each line and skips lines without '@'. Every
		/// regex match is collected, so one line can yield several addresses and duplicates are
		/// kept. Lowercasing first matters because the domain part of the pattern only accepts
		/// [a-z].
		/// </summary>
		private string[] ParseEmailAddressFromString(string text)
		{
			StringReader entryReader = null;
			ArrayList entryAddrs = new ArrayList();

			try
			{
				entryReader = new StringReader(text);
				string line;
				string emailMatch = @"(([^<>()[\]\\.,;:\s@\""]+(\.[^<>()[\]\\.,;:\s@\""]+)*)|(\"".+\""))@((\[[0-9]{1,3}\.[0-9]{1,3}\.[0-9]{1,3}\.[0-9]{1,3}\])|(([a-z\-0-9]+\.)+[a-z]{2,}))";
				while (entryReader.Peek() != -1)
				{
					line = entryReader.ReadLine().ToLowerInvariant();
					if (line.IndexOf('@') > -1)
					{
						MatchCollection mc = Regex.Matches(line, emailMatch);
						foreach (Match m in mc)
						{
							entryAddrs.Add(m.Value);
						}
					}
				}
			}
			finally
			{
				if (entryReader != null)
					entryReader.Close();
			}

			return (string[]) entryAddrs.ToArray(typeof(string));
		}

		/// <summary>
		/// Reads the whole file into memory and parses it as text; the reader is closed even if
		/// parsing throws.
		/// </summary>
		private string[] ParseEmailAddressFromFile(string fullFileName)
		{
			StreamReader sr = null;

			try
			{
				sr = new StreamReader(fullFileName);
				string buffer = sr.ReadToEnd();

				return ParseEmailAddressFromString(buffer);
			}
			finally
			{
				if (sr != null)
					sr.Close();
			}
		}

		/// <summary>
		/// Defaults to ListSubscribers when view state has no list type.
		/// </summary>
		public QualeLio.HelperClasses.ListTypes ListType
		{
			get
			{
				object obj = ViewState["__ListType"];
				if (obj != null)
					return (QualeLio.HelperClasses.ListTypes)obj;
				return QualeLio.HelperClasses.ListTypes.ListSubscribers;
			}
			set
			{
				ViewState["__ListType"] = value;
			}
		}

		/// <summary>
		/// Everything is hidden first and then exactly one mode is shown; upload wins if both flags
		/// are set.
		/// </summary>
		private void frmListSubscribers_PreRender(object sender, System.EventArgs e)
		{
			tblUpload.Visible = false;
			btnUpload.Visible = false;
			cnlUpload.Visible = false;
			tblAdd.Visible = false;
			btnAdd.Visible = false;
			cnlAdd.Visible = false;
			tblView.Visible = false;
			btnView.Visible = false;
			cnlView.Visible = false;


			if (UploadMode)
			{
				tblUpload.Visible = true;
				btnUpload.Visible = true;
				cnlUpload.Visible = true;
			}
			else if (AddMode)
			{
				tblAdd.Visible = true;
				btnAdd.Visible = true;
				cnlAdd.Visible = true;

			}
			else
			{
				tblView.Visible = true;
				btnView.Visible = true;
				cnlView.Visible = true;
			}

			HyperContextMenu1.CreateMenu(HyperGrid1, null, DeleteIcon, DeleteAllIcon);
		}

		/// <summary>
		/// Saves the posted file under a GUID name in MailProcessingPath. An empty file is deleted
		/// and ends the request with an error. Any save failure, including a missing posted file,
		/// sets ErrorUploadFailed and the handler tries to delete the partial file.
		/// </summary>
		private void AttachOKImageButton_Click(object sender, System.EventArgs e)
		{
			string tempFile = "";
			bool okToParse = false;
			FileInfo fi;

			try
			{
				tempFile = Path.Combine(SmarterMailPaths.MailProcessingPath, Guid.NewGuid().ToString("D") + ".tmp");
				fiUpload.PostedFile.SaveAs(tempFile);
				fi = new FileInfo(tempFile);
				if (fi.Length <= 0L)
				{
					fi.Delete();
					ResultFailure = PageString("ErrorFileLength0");
					return;
				}

				okToParse = true;
			}
			catch
			{
				ResultFailure = PageString("ErrorUploadFailed");

				// just try to delete it... it may not exist
				if (tempFile.Length > 0)
				{
					try
					{
						File.Delete(tempFile);
					}
					catch
					{}
				}
			}

			// Get original list size
			int orilistsize = RemoteWrapper.GetMailListSubscribers(Global.CurrentUser, FullListName, this.ListType).Length;
			string[] currentAddrs;

			// Replace mode deduplicates the file and overwrites the list, then zeroes the baseline
			// so the message reports the new total. Append mode first drops addresses already on
			// the list. For example, 100 before plus 30 new gives 130-100 = 30.
			if (okToParse)
			{
				try
				{
					
					string[] newAddrs = ParseEmailAddressFromFile(tempFile);

					// now for the scary part... let's add the addresses to the list
					try
					{
						if (rbReplace.Checked)
						{
							newAddrs = RemoveDuplicateAddresses(newAddrs);
							RemoteWrapper.SetMailListSubscribers(Global.CurrentUser, FullListName, newAddrs, this.ListType);
							orilistsize = 0;
						}
						else
						{
							newAddrs = RemoveAlreadySubscribedAddresses(newAddrs);
							RemoteWrapper.AddMailListSubscribers(Global.CurrentUser, FullListName, newAddrs, this.ListType);
						}
					}
					catch (Exception ex)
					{
						ResultFailure = PageString("ErrorFailedToAddList");
						Utility.LogError(ex, "Failed to add uploaded info from file " + tempFile + " for list " + FullListName);
					}
				}
				catch (Exception ex)
				{
					ResultFailure = PageString("ErrorFailedToParseFile");
					Utility.LogError(ex, "Failed to parse mail list import file: " + tempFile);
				}
			}

			// ResultFailure stays empty only if no earlier step in this request set an error, and
			// only then does the page leave upload mode and report success.
			if (ResultFailure.Length == 0)
			{
				UploadMode = false;
				LoadSubscribers();
				ShowGridFooter = true;
				currentAddrs = RemoteWrapper.GetMailListSubscribers(Global.CurrentUser, FullListName, this.ListType);
				int curlistsize = currentAddrs.Length - orilistsize;
				ResultSuccess = string.Format(PageString("SuccessfulImport"),curlistsize);
			}
		}

		private void AttachCancelImageButton_Click(object sender, System.EventArgs e)
		{
			UploadMode = false;
			ShowGridFooter = true;
			LoadSubscribers();
		}

		/// <summary>
		/// Clears any earlier text and switches to the add form without a footer.
		/// </summary>
		private void AddImageButton_Click(object sender, System.EventArgs e)
		{
			EntriesToAdd.Text = "";
			AddMode = true;
			ShowGridFooter = false;
		}

		private void AddOkImageButton_Click(object sender, System.EventArgs e)
		{
			// Get original list size
			int orilistsize = RemoteWrapper.GetMailListSubscribers(Global.CurrentUser, FullListName, this.ListType).Length;
			string[] currentAddrs;
			
			// parse addresses
			try
			{
				// Addresses from the text box are filtered against the current list before being
				// added. The success count is the list size now minus the size read before
				// parsing.
				string[] newAddrs = ParseEmailAddressFromString(EntriesToAdd.Text);
				newAddrs = RemoveAlreadySubscribedAddresses(newAddrs);
				try
				{
					RemoteWrapper.AddMailListSubscribers(Global.CurrentUser, FullListName, newAddrs, this.ListType);
				}
				catch (Exception ex)
				{
					ResultFailure = PageString("ErrorFailedToAddList");
					Utility.LogError(ex, "Failed to add entries for list " + FullListName);
				}
			}
			catch (Exception ex)
			{
				ResultFailure = PageString("ErrorFailedToParseFile");
				Utility.LogError(ex, "Failed to add entries for list");
			}
			
			if (ResultFailure.Length == 0)
			{
				AddMode = false;
				ShowGridFooter = true;
				LoadSubscribers();
				currentAddrs = RemoteWrapper.GetMailListSubscribers(Global.CurrentUser, FullListName, this.ListType);
				int curlistsize = currentAddrs.Length - orilistsize;
				ResultSuccess = string.Format(PageString("SuccessfulImport"), curlistsize);
			}
		}

		private string[] RemoveAlreadySubscribedAddresses(string[] addresses)
		{
			ArrayList returnAddresses = new ArrayList();
			string[] currentAddrs = RemoteWrapper.GetMailListSubscribers(Global.CurrentUser, FullListName, this.ListType);
			Hashtable ht = new Hashtable();

			// First get * this adds removes duplicates in the list *
			foreach (string str in currentAddrs)
			{
				if (!ht.ContainsKey(str))
				{
					ht.Add(str, 0);
				}
			}
			
			//Compare to the addresses are entered
			for (int i = 0;i < addresses.Length;i++)
			{
				addresses[i] = addresses[i].Trim().ToLowerInvariant();
				if (!ht.ContainsKey(addresses[i]))
				{
					returnAddresses.Add(addresses[i]);
					ht.Add(addresses[i], 0);
				}
			}
			return (string[])returnAddresses.ToArray(typeof(string));
		}

		/// <summary>
		/// Works the same way without the server lookup: it trims and lowercases in place and keeps
		/// the first occurrence of each address, in input order.
		/// </summary>
		private string[] RemoveDuplicateAddresses(string[] addresses)
		{
			ArrayList returnAddresses = new ArrayList();
			Hashtable ht = new Hashtable();

			for (int i = 0;i < addresses.Length;i++)
			{
				addresses[i] = addresses[i].Trim().ToLowerInvariant();
				if (!ht.ContainsKey(addresses[i]))
				{
					returnAddresses.Add(addresses[i]);
					ht.Add(addresses[i], 0);
				}
			}
			return (string[])returnAddresses.ToArray(typeof(string));
		}
		
		/// <summary>
		/// Leaves add mode and rebuilds the grid.
		/// </summary>
		private void AddCancelImageButton_Click(object sender, System.EventArgs e)
		{
			AddMode = false;
			LoadSubscribers();
		}

		/// <summary>
		/// Clears the stored search and returns to the first page; the search row stays visible
		/// whether or not the reload fails.
		/// </summary>
		private void btnClear_Click(object sender, System.EventArgs e)
		{
			searchString = "";
			HyperPager1.CurrentPageIndex = 0;
			try
			{
				LoadSubscribers();
			}
			catch (Exception ex)
			{
				ResultFailure = string.Format(PageString("ErrorFailedToLoadList"), FullListName);
				Utility.LogError(ex, ResultFailure);
			}
			finally
			{
                ShowSearchRow = true;
			}
		}

		/// <summary>
		/// Stores the typed text as this list's search and resets to page 0 so the filtered result
		/// starts at its first page.
		/// </summary>
		private void SearchImageButton_Click(object sender, System.EventArgs e)
		{
			searchString = txtSearchString.Text;
			HyperPager1.CurrentPageIndex = 0;
			try
			{
				LoadSubscribers();
			}
			catch (Exception ex)
			{
				ResultFailure = string.Format(PageString("ErrorFailedToLoadList"), FullListName);
				Utility.LogError(ex, ResultFailure);
			}
			finally
			{
                ShowSearchRow = true;
			}
		}

		/// <summary>
		/// Passes the current query string, which carries listname and filetype, to the attachment
		/// page along with list=true.
		/// </summary>
		protected string DownloadLink
		{
			get
			{
				return EvbeDex.Web.WebPath.VirtualAppPath + "main/frmReadMail_Attachment.aspx?list=true&" + this.Request.QueryString.ToString();
			}
		}
		/// <summary>
		/// The same target as DownloadLink, but relative to the application root.
		/// </summary>
		protected string DownloadLinkForMenu
		{
			get
			{
				return "main/frmReadMail_Attachment.aspx?list=true&" + this.Request.QueryString.ToString();
			}
		}

		private void DownloadIcon_Click(object sender, System.EventArgs e)
		{
			Response.Redirect(this.DownloadLink);
		}

		private void UploadIcon_Click(object sender, System.EventArgs e)
		{
			UploadMode = true;
			AddMode = false;
			ShowGridFooter = false;
		}

		/// <summary>
		/// Removes the checked rows, whose keys come from the Email check-box column and so are the
		/// lowercased addresses. The grid is reloaded even when the removal fails.
		/// </summary>
		private void DeleteIcon_Click(object sender, System.EventArgs e)
		{
			try
			{
				RemoteWrapper.RemoveMailListSubscribers(Global.CurrentUser, FullListName, HyperGrid1.CheckedRows.ToArray(), ListType);
			}
			catch (Exception ex)
			{
				ResultFailure = PageString("ErrorFailedToDeleteUser");
				Utility.LogError(ex, string.Format("Failed to delete subscribers for list '{1}'", "",this.ListName));
			}

			LoadSubscribers();

		}


		/// <summary>
		/// Setting the list to an empty array clears every entry of the current list type.
		/// </summary>
		private void DeleteAllIcon_Click(object sender, System.EventArgs e)
		{
			try
			{
				RemoteWrapper.SetMailListSubscribers(Global.CurrentUser, FullListName, new string[] {}, this.ListType);
			}
			catch (Exception ex)
			{
				ResultFailure = PageString("ErrorFailedToClearList");
				Utility.LogError(ex, "failed to clear subscriber list");
			}
			LoadSubscribers();
		}

		/// <summary>
		/// Returns to the list settings page only when a listname is present in the query string.
		/// </summary>
		protected void CancelTextImageButton_Click(object sender, System.EventArgs e)
		{
			if(Request.QueryString["listname"] != null)
			{
				Response.Redirect(EvbeDex.Web.WebPath.VirtualAppPath + "DomainAdmin/frmListSettings.aspx?listname=" + Request.QueryString["listname"].ToString());
			}
		}

	}
}
