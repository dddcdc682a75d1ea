/*
 * Shows a single note for creating, editing or deleting. The note belongs either to the current
 * user or, with mapped=true, to another user whose notes are shared. Page_Load first resolves the
 * notes owner and access level through SetMappingVariables; everything after that, including the
 * lazily fetched EditNote, depends on those fields. On first load the form is filled from the
 * note, and on every postback the category checkboxes are rebuilt under hash-based IDs that
 * GetCategories reads back from the posted form. Save and delete either redirect to the notes list
 * with the current filter query or, inside a popup, refresh the opener's grid and close the
 * window.
 */
using System;
using System.Collections;
using System.Web;
using System.Text;
using System.Web.UI;
using System.Web.UI.WebControls;

using EvbeDex.Common;
using EvbeDex.Web;
using EvbeDex.Standards;
using EvbeDex.ZallaLio.Remoting;
using EvbeDex.ZallaLio.Remoting.Sharing;

using QualeLio.HelperClasses;
using QualeLio.HelperClasses.Sharing;

using RadHelper = EvbeDex.Web.RadHelper;

namespace QualeLio.Main
{
	
	/// <summary>
	/// Displays a single note for viewing
	/// </summary>
	public class frmNote : CustomPage
	{
		#region Controls
		
		protected EvbeDex.Web.Controls.ButtonBarIcon btnSave;
		protected EvbeDex.Web.Controls.ButtonBarIcon btnManageCategories;
		protected EvbeDex.Web.Controls.ButtonBarIcon btnDelete;
		protected EvbeDex.Web.Controls.ButtonBarIcon btnCancel;
		protected Telerik.WebControls.RadTabStrip TabStrip;
		protected Telerik.WebControls.Tab Tab1;
		protected Telerik.WebControls.Tab Tab2;
		protected Telerik.WebControls.RadMultiPage MP1;
		protected Telerik.WebControls.PageView OptionsTab;
		protected EvbeDex.Web.Controls.GlobalizedLabel Globalizedlabel3;
		protected System.Web.UI.WebControls.DropDownList lstColors;
		protected EvbeDex.Web.Controls.GlobalizedLabel Globalizedlabel1;
		protected System.Web.UI.WebControls.TextBox txtNote;
		protected Telerik.WebControls.PageView CategoriesTab;
		protected System.Web.UI.UpdatePanel UP1;
		protected System.Web.UI.WebControls.Table tblCategories;
		protected System.Web.UI.WebControls.TextBox txtCategoryCount;
		protected System.Web.UI.WebControls.TextBox txtCategories;
		protected System.Web.UI.WebControls.LinkButton lnkRefresh;
		protected Telerik.WebControls.RadWindowManager RadWindowManager1;
		protected Telerik.WebControls.RadWindow GenericWindow;
		
		#endregion
		
		#region Private / Protected
		
		/// <summary>
		/// isMapped and shareAccess come from VerifyAccess; readOnly is derived from them in
		/// SetMappingVariables and gates saving, deleting and the button layout.
		/// </summary>
		bool isMapped = false;
		/// <summary>
		/// Address whose notes are read and written: the current user's own address unless the page
		/// is mapped.
		/// </summary>
		string notesOwner = "";
		string notesOwnerUserName = "";
		ShareAccess shareAccess = ShareAccess.None;
		bool readOnly = false;
		/// <summary>
		/// editNoteLoaded makes EditNote fetch at most once per request, even when the query has no
		/// edit key and editNote stays null.
		/// </summary>
		bool editNoteLoaded = false;
		NoteData editNote = null;
		
		#region Methods
		
		protected override void OnInit(EventArgs e)
		{
			this.btnSave.Click += new EventHandler(this.btnSave_Click);
			this.btnDelete.Click += new EventHandler(this.btnDelete_Click);
			this.Load += new EventHandler(this.Page_Load);
			
			base.OnInit(e);
		}
		
		private void btnDelete_Click(object sender, EventArgs e)
		{
			// Access is checked again at click time; a mapped user without Full access gets
			// neither a delete nor a redirect.
			WebHelper.Current.VerifyAccess(SharingItem.Notes, "", out isMapped, out shareAccess);
			
			if (isMapped && shareAccess != ShareAccess.Full)
				return;
				
			if (EditNote != null)
				DeleteNote(EditNote.guid);
			
			
			if (Request.QueryString["inpopup"].HasValue())
			{
				// In a popup, the opener's grid is refreshed if it exposes UpdateGrid, and then
				// the window closes instead of navigating.
				ScriptManager.RegisterClientScriptBlock(Page, GetType(), "CloseWindow", "if (window.opener.UpdateGrid) window.opener.UpdateGrid(); window.close();", true);
			}
			else
			{
				Response.Redirect(btnCancel.NavigateURL);
			}
		}
		
		private void DeleteNote(string noteGuid)
		{
			// A read-only view, meaning mapped without Full access, never removes the note.
			if (!readOnly)
			{
				RemoteWrapper.RemoveNote(Global.CurrentUser, notesOwner, noteGuid);
			}
		}
		
		private void Page_Load(object sender, EventArgs e)
		{
			txtNote.Focus();
			
			if (Request.QueryString["friendlyName"] != null)
				Title = HttpUtility.HtmlEncode(HttpUtility.HtmlDecode(Request.QueryString["friendlyName"]));
			else
				Title = GlobalString("@MyNotes");
			
			// This must run before anything touches EditNote, because the fetch uses notesOwner.
			SetMappingVariables();
			
			if (!IsPostBack)
			{
				if (EditNote == null)
					btnDelete.Visible = false;
				
				SetFields();
			}
			else
				SetCategories();
		}
		
		protected override void OnPreRender(EventArgs e)
		{
			base.OnPreRender(e);
			
			if (!string.IsNullOrEmpty(Request.QueryString["inpopup"]))
			{
				//Shown in a popup window - the cancel button closes the window instead of navigating away
				btnCancel.ClientSideScriptOnClick = "window.close();";
				// Clearing the URL leaves only the client script, so the button closes the popup
				// rather than navigating away.
				btnCancel.NavigateURL = string.Empty;
				RadHelper.Setup(RadWindowManager1, Page);
			}
			else
			{
				RadWindowManager1.Visible = false;
			}
		}
		
		private NoteData EditNote
		{
			get 
			{
				if (!editNoteLoaded)
				{
					string edit = Request.QueryString["edit"];
					
					// The edit query value holds the note guid; without it the page creates a new
					// note on save.
					if (edit != null)
					{
						editNote = RemoteWrapper.GetNote(Global.CurrentUser, notesOwner, edit);
					}

					editNoteLoaded = true;
				}
				
				return editNote;
			}
		}
		
		private void SetFields()
		{
			SetTabs();
			FillColorsList();
			
			if (EditNote != null)
			{
				txtNote.Text = EditNote.text;
				
				try
				{
					// A stored color outside the five listed values makes this assignment throw,
					// and the catch keeps the default selection.
					lstColors.SelectedValue = EditNote.color.ToLowerInvariant();
				}
				catch
				{
				}
			}
			
			SetCategories();			
			SetButtons();
		}
		
		private void SetButtons()
		{
			string qs = "";
			
			if (isMapped)
				qs = string.Format("?mapped=true&user={0}", HttpUtility.UrlEncode(notesOwnerUserName));
				
			string category = Request.QueryString["category"];
			if (category != null)
			{
				// Each parameter starts with ? if it comes first and with & otherwise; for
				// example, mapped user u1 plus category Work gives
				// ?mapped=true&user=u1&category=Work.
				qs += qs.Length == 0 ? "?" : "&";
				qs += string.Format("category={0}", HttpUtility.UrlEncode(category));
			}
			
			string friendlyName = Request.QueryString["friendlyName"];
			if (friendlyName != null)
			{
				qs += qs.Length == 0 ? "?" : "&";
				qs += string.Format("friendlyName={0}", HttpUtility.UrlEncode(friendlyName));
			}
			
			string ret = Request.QueryString["ret"];
			if (ret != null)
			{
				btnCancel.Visible = true;
				// Every ret value leads back to the notes list with the same filter query.
				switch (ret.Trim().ToLowerInvariant())
				{
					default:
						btnCancel.NavigateURL = string.Format("frmNotes.aspx{0}", qs);
						break;
				}
			}
			else
			{
				btnCancel.Visible = false;
			}
			
			// In a popup the cancel button is always shown; OnPreRender turns it into a
			// close-window button.
			if (!Request.QueryString["inpopup"].IsNullOrEmpty())
			{
				btnCancel.Visible = true;
			}
			
			// Read-only viewers get no Save button, and Cancel becomes a Back button.
			if (readOnly)
			{
				btnSave.Visible = false;
				btnCancel.ResourceIDGlobal = "@Back";
				btnCancel.ImageFile = "Back.png";
			}
		}
		
		private void SetTabs()
		{
			RadHelper.Setup(TabStrip, MP1, this);
		}

		private void FillColorsList()
		{
			lstColors.Items.Clear();
			lstColors.Items.Add(new ListItem(GlobalString("@white"), "white"));
			lstColors.Items.Add(new ListItem(GlobalString("@yellow"), "yellow"));
			lstColors.Items.Add(new ListItem(GlobalString("@pink"), "pink"));
			lstColors.Items.Add(new ListItem(GlobalString("@green"), "green"));
			lstColors.Items.Add(new ListItem(GlobalString("@blue"), "blue"));
		}
		
		private void SetMappingVariables()
		{
			string mapped = Request.QueryString["mapped"];
			// Only the text true, ignoring case and surrounding spaces, switches the page to
			// another user's notes.
			if (mapped != null && mapped.Trim().ToLowerInvariant() == "true")
			{
				WebHelper.Current.VerifyAccess(SharingItem.Notes, "", out isMapped, out shareAccess);
				
				if (!isMapped || shareAccess == ShareAccess.None)
				{
					ResultFailure = GlobalString("@Sharing_NoAccessToResource");
					return;
				}
				
				// The owner address combines the user query value with the current user's domain,
				// so only users of the same domain can be addressed.
				notesOwner = string.Format("{0}@{1}", Request.QueryString["user"].Trim(), Global.CurrentUser.domain);
				notesOwnerUserName = Parser.StripUserName(notesOwner);
			}
			else
			{
				notesOwner = Global.CurrentUser.EmailAddress;
			}
			
			// readOnly holds only for a mapped view without Full access; the user's own notes are
			// always writable.
			readOnly = isMapped && shareAccess != ShareAccess.Full;
			if (readOnly)
				btnDelete.Visible = false;
		}
		
		private string[] GetCategories()
		{
			if (!isMapped)
			{
				ArrayList a = new ArrayList();
				try
				{
					// The hash is recomputed from the current category list so the IDs match those
					// written by WriteCategoryCell; if the list changed since rendering, no
					// checkbox key is found and no categories are taken.
					int hash = TextHelper.HashStringArray(RemoteWrapper.GetUsersCategories(Global.CurrentUser, Global.CurrentUser.EmailAddress));
					// txtCategoryCount and txtCategories are form fields written by SetCategories
					// that carry the count and the comma-joined names in display order.
					int count = int.Parse(txtCategoryCount.Text);
					if (count == 0)
						return new string[0];
					
					string[] allCategories = txtCategories.Text.Split(',');
					for (int i = 0; i < count; i++)
					{
						string id = string.Format("chkCategory_{1}_{0}", i, hash);
						// The checkbox keys share the text box's naming prefix, so replacing its
						// ID inside UniqueID gives the checkbox key; with hash 42 and i 3, the ID
						// part is chkCategory_42_3.
						string categoryVal = Request.Form[txtCategoryCount.UniqueID.Replace("txtCategoryCount", id)];
						if (categoryVal != null)
						{
							// Unchecked boxes are not posted at all, and a checked box posts the
							// value on.
							bool isChecked = categoryVal.ToLowerInvariant() == "on";
							if (isChecked)
								a.Add(allCategories[i]);
						}
					}
				}
				catch
				{}
				return (string[])a.ToArray(typeof(string));
			}
			else
				return new string[0];
		}
		
		public void SetCategories()
		{
			// Categories are offered only for the user's own notes; in mapped mode the Categories
			// tab and the manage button are hidden.
			if (!isMapped)
			{
				btnManageCategories.Visible = true;
				string[] allCategories = RemoteWrapper.GetUsersCategories(Global.CurrentUser, Global.CurrentUser.EmailAddress);
				int hash = TextHelper.HashStringArray(allCategories);
				string[] currCategories = new string[0];
				if (EditNote != null)
					currCategories = EditNote.categories;
					
				SetCategories(currCategories, allCategories, hash);
			}
			else
			{
				TabStrip.Tabs[1].Visible = false;
				btnManageCategories.Visible = false;
			}
		}
		
		public void SetCategories(string[] categories, string[] usersCategories, int hash)
		{
			StringBuilder sBuilder = new StringBuilder();
			Hashtable categoriesLookup = new Hashtable();
			// Matching against the note's categories ignores case and surrounding spaces.
			foreach (string category in categories)
				categoriesLookup[category.Trim().ToLowerInvariant()] = 0;
			
			tblCategories.Rows.Clear();
			// The count is written even when it is zero, so GetCategories then returns an empty
			// list.
			txtCategoryCount.Text = usersCategories.Length.ToString();
			if (usersCategories.Length == 0)
			{
				WriteEmptyCategoriesRow();
			}
			else
			{
				// Walks the list two at a time: with more than 10 categories each pair shares a
				// row, and otherwise each category gets its own row. For example, 11 categories
				// give five paired rows and a single last row, while 5 categories give five rows.
				for (int i = 0; i < usersCategories.Length; i += 2)
				{
					string cat1 = usersCategories[i];
					bool isChecked1 = categoriesLookup.Contains(cat1.Trim().ToLowerInvariant());
					// Names are joined with commas in index order, matching the indexes used in
					// the checkbox IDs.
					sBuilder.AppendFormat("{0}{1}", i > 0 ? "," : "", cat1);
					
					if (i + 1 < usersCategories.Length)
					{
						string cat2 = usersCategories[i + 1];
						bool isChecked2 = categoriesLookup.Contains(cat2.Trim().ToLowerInvariant());
						sBuilder.AppendFormat(",{0}", cat2);
						
						if (usersCategories.Length > 10)
						{
							WriteTwoCategoriesRow(cat1, isChecked1, cat2, isChecked2, i, hash);
						}
						else
						{
							WriteSingleCategoryRow(cat1, isChecked1, i, hash);
							WriteSingleCategoryRow(cat2, isChecked2, i + 1, hash);
						}
					}
					else
					{
						WriteSingleCategoryRow(cat1, isChecked1, i, hash);
					}
				}
			}
			
			txtCategories.Text = sBuilder.ToString();
		}
		
		private void WriteEmptyCategoriesRow()
		{
			TableRow categoryRow = new TableRow();
			
			TableCell categoryCell = new TableCell();
			categoryCell.CssClass = "SettingsSettingSingle";
			categoryCell.Text = GlobalString("@NoCategories");
			categoryRow.Cells.Add(categoryCell);
			
			tblCategories.Rows.Add(categoryRow);
		}
		
		private void WriteSingleCategoryRow(string category, bool isChecked, int index, int hash)
		{
			TableRow categoryRow = new TableRow();
			WriteCategoryCell(categoryRow, category, isChecked, index, hash);
			
			tblCategories.Rows.Add(categoryRow);
		}
		
		private void WriteTwoCategoriesRow(string category1, bool isChecked1, string category2, bool isChecked2, int index, int hash)
		{
			TableRow categoryRow = new TableRow();
			
			WriteCategoryCell(categoryRow, category1, isChecked1, index, hash);
			WriteCategoryCell(categoryRow, category2, isChecked2, index + 1, hash);
			
			tblCategories.Rows.Add(categoryRow);
		}
		
		private void WriteCategoryCell(TableRow categoryRow, string category, bool isChecked, int index, int hash)
		{
			CheckBox categoryCheckBox = new CheckBox();
			// The ID puts the hash before the index and must stay in step with the format used in
			// GetCategories.
			categoryCheckBox.ID = string.Format("chkCategory_{1}_{0}", index, hash);
			categoryCheckBox.Text = category;
			categoryCheckBox.Checked = isChecked;
			
			TableCell categoryCell = new TableCell();
			categoryCell.CssClass = "SettingsSettingSingle";
			categoryCell.Controls.Add(categoryCheckBox);
			
			categoryRow.Cells.Add(categoryCell);
		}

		private void btnSave_Click(object sender, EventArgs e)
		{
			// Only a completely empty text is rejected; whitespace alone passes.
			if (txtNote.Text == "")
			{
				ResultFailure = PageString("NoteErrorBlank");
				return;
			}
			
			string qs = "";
			
			if (isMapped)
				qs = string.Format("?mapped=true&user={0}", HttpUtility.UrlEncode(notesOwnerUserName));
				
			string category = Request.QueryString["category"];
			if (category != null)
			{
				qs += qs.Length == 0 ? "?" : "&";
				qs += string.Format("category={0}", HttpUtility.UrlEncode(category));
			}
			
			string friendlyName = Request.QueryString["friendlyName"];
			if (friendlyName != null)
			{
				qs += qs.Length == 0 ? "?" : "&";
				qs += string.Format("friendlyName={0}", HttpUtility.UrlEncode(friendlyName));
			}
			
			// ReturnQS begins with & whenever it is not empty, so a query that was still empty is
			// changed to start with ?; for example, only color=pink gives ?color=pink.
			qs += ReturnQS;
			if (qs.StartsWith("&"))
				qs = "?" + qs.Substring(1);
			
			string redirect = string.Format("frmNotes.aspx{0}", qs);
			
			if (readOnly)
			{
				// Response.Redirect ends the response here, so a read-only viewer never reaches
				// the update or add calls.
				Response.Redirect(redirect);
			}
			
			if (EditNote != null)
			{
				// EditNote is cached, so SetNoteValues and UpdateNote work on the same fetched
				// object.
				SetNoteValues(EditNote);
				RemoteWrapper.UpdateNote(Global.CurrentUser, notesOwner, EditNote);
			}
			else
			{
				NoteData nd = new NoteData();
				SetNoteValues(nd);
				RemoteWrapper.AddNote(Global.CurrentUser, notesOwner, nd);
			}
			
			if (Request.QueryString["inpopup"].HasValue())
			{
				ScriptManager.RegisterClientScriptBlock(Page, GetType(), "CloseWindow", "if (window.opener.UpdateGrid) window.opener.UpdateGrid(); window.close();", true);
			}
			else
			{
				Response.Redirect(redirect);
			}
		}
		
		private void SetNoteValues(NoteData note)
		{
			note.color = lstColors.SelectedValue;
			note.text = txtNote.Text;
			
			if (!isMapped)
			{
				// In mapped mode the note's categories are not touched.
				note.categories = GetCategories();
			}
		}

		private string ReturnQS
		{
			get
			{
				// The order is nocategory then color, and each part brings its own leading &.
				string color = Request.QueryString["color"] == null ? "" : "&color=" + HttpUtility.UrlEncode(Request.QueryString["color"]);
				string nocategory = Request.QueryString["nocategory"] == null ? "" : "&nocategory=" + HttpUtility.UrlEncode(Request.QueryString["nocategory"]);
				return nocategory + color;
			}
		}
		
		#endregion
		
		#endregion
	}
}
