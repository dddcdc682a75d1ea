/*
 * Shows the current domain's email aliases in a paged, searchable grid and lets the user delete
 * the ones they tick. Page_Load fills the search dropdown on the first request, restores the last
 * search and page from session state, and calls GenerateGrid. GenerateGrid fetches every alias
 * remotely, filters and sorts them with PerformSearch, and binds only the current page as
 * GridEmailAlias rows. The search text, the search-type bitmask and the page number live in
 * session state, so they carry over to later visits within the session. The Go and Clear handlers
 * reset the page to 0 before rebuilding the grid, and delete clears the domain catch-all first
 * when it names a deleted alias.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using Telerik.WebControls;
using EvbeDex.Web.Controls;
using EvbeDex.HyperControls;
using EvbeDex.ZallaLio.Remoting;

using EvbeDex.Web;
using QualeLio.HelperClasses;

namespace QualeLio.DomainAdmin
{
	public class frmAliases : CustomPage
	{
		protected EvbeDex.Web.Controls.ButtonBarIcon		AddAliasImageButton;
		protected EvbeDex.Web.Controls.ButtonBarIcon		SetCatchAllImageButton;
		protected EvbeDex.Web.Controls.ButtonBarEditIcon	btnEdit;
		protected EvbeDex.Web.Controls.ButtonBarDeleteIcon	btnDelete;
		protected EvbeDex.Web.Controls.ButtonBarIcon		btnShowHideSearchBar;
		protected EvbeDex.Web.Controls.ButtonBarIcon		btnBack;
		protected EvbeDex.Web.Controls.GlobalizedLabel		lblSearch;
		protected System.Web.UI.WebControls.TextBox				txtSearchString;
		protected System.Web.UI.WebControls.DropDownList		ddSearchType;
		protected EvbeDex.Web.Controls.ButtonBarIcon		btnGo;
		protected EvbeDex.Web.Controls.ButtonBarIcon		btnClear;
		protected EvbeDex.Web.Controls.HyperContextMenu	HyperContextMenu1;
		protected System.Web.UI.UpdatePanel						UpdatePanel1;
		protected EvbeDex.HyperControls.HyperGrid			HyperGrid1;
		protected System.Web.UI.UpdatePanel						UpdatePanel2;
		protected EvbeDex.HyperControls.HyperPager			HyperPager1;
		protected System.Web.UI.UpdatePanel						UpdatePanel3;
		protected System.Web.UI.WebControls.Label				CounterLabel;

		#region Web Form Designer generated code
		/// <summary>
		/// Attaches the click handlers and Page_Load. AddAliasImageButton, SetCatchAllImageButton
		/// and btnEdit get no server-side handler here.
		/// </summary>
		override protected void OnInit(EventArgs e)
		{
			this.btnGo.Click +=new EventHandler(btnGo_Click);
			this.btnClear.Click +=new EventHandler(btnClear_Click);
			this.Load += new EventHandler(Page_Load);
			this.btnDelete.Click += new System.EventHandler(this.btnDelete_Click);
			this.btnBack.Click += new System.EventHandler(this.btnBack_Click);
			base.OnInit(e);
		}
		#endregion

		/// <summary>
		/// Row object bound to the grid. The columns added in GenerateGrid read its Alias,
		/// Destination, Url and Img properties by name.
		/// </summary>
		private class GridEmailAlias
		{
			public string alias;
			public string destination;
			public bool catchAll;

			public string Alias
			{
				get { return this.alias; }
			}

			public string Destination
			{
				get {
					return this.destination;
				}
			}

			public string Url
			{
				get {
					// The alias is URL-encoded so characters such as '&' or '+' in its name don't
					// break the query string. The grid uses this column as its double-click
					// target.
					return WebPath.VirtualAppPath + "DomainAdmin/frmUserAlias.aspx?mode=edit&Alias=" + HttpUtility.UrlEncode(this.alias);
				}
			}

			public string Img
			{
				get {
					// Only a file name is returned. The image column puts it into its "16x16/{0}"
					// path format.
					if ( this.catchAll == true )
						return "CatchAll.gif";
					else
						return "Aliases.gif";
				}
			}
		}

		private void Page_Load(object sender, System.EventArgs e)
		{
			this.Title = GlobalString("@Aliases");
			bool iscatchAllAllowed = false;
			// If the domain settings can't be read, the error is swallowed and the catch-all
			// button stays hidden.
			try 
			{
				iscatchAllAllowed = (UserCache.GetDomainSettings(Global.CurrentUser, Global.CurrentUser.domain).caRestrictionLevel != CatchAllRestrictionLevel.Disabled);
			} 
			catch
			{
			}
			SetCatchAllImageButton.Visible = iscatchAllAllowed;

			// Pressing Enter in the search box or the dropdown runs the same postback as clicking
			// btnGo.
			this.txtSearchString.Attributes.Add("OnKeyPress", "return EnterHandler(event, function(){" + ClientScript.GetPostBackEventReference(this.btnGo, "") + "});");
			this.ddSearchType.Attributes.Add("OnKeyPress", "return EnterHandler(event, function(){" + ClientScript.GetPostBackEventReference(this.btnGo, "") + "});");
			this.HyperContextMenu1.CreateMenu(this.HyperGrid1, null, this.btnEdit, this.btnDelete);
			this.ShowGridFooter = true;

			// The dropdown values map to the SearchType bitmask that btnGo_Click stores: Both=3,
			// Aliases=1, RelatedUsers=2. A stored type of 0 leaves the default selection.
			if ( !IsPostBack ) {
				this.ddSearchType.Items.Clear();
				this.ddSearchType.Items.Add(new ListItem(GlobalString("@AllFields"), "Both"));
				this.ddSearchType.Items.Add(new ListItem(GlobalString("@AliasName"), "Aliases"));
				this.ddSearchType.Items.Add(new ListItem(GlobalString("@EmailAddress"), "RelatedUsers"));
				this.txtSearchString.Text = this.SearchString;
				switch ( this.SearchType ) {
					case 3:
						this.ddSearchType.SelectedIndex = 0;
						break;
					case 1:
						this.ddSearchType.SelectedIndex = 1;
						break;
					case 2:
						this.ddSearchType.SelectedIndex = 2;
						break;
				}
				// GenerateGrid slices rows by SavedPageNum, so the pager index set afterwards only
				// syncs the pager display with the page already bound.
				GenerateGrid();
				if ( this.SearchType > 0 && this.SearchString.Length > 0 ) {
					this.ShowSearchRow = true;
				}
				this.HyperPager1.CurrentPageIndex = this.SavedPageNum;
			}

			// The posted event target is compared with a fixed client ID; when it matches, the
			// search runs directly.
			if ( this.Request.Form["__EVENTTARGET"] == "ctl00_SPH_btnGo" ) {
				this.btnGo_Click(null, null);
			}

			// While impersonating, the domain name is added to the title and a back button to the
			// domain list is shown.
			if ( Global.IsImpersonating == true ) {
				this.Title = GlobalString("@Aliases") + " [" + Global.CurrentUser.domain + "]";
				this.btnBack.Visible = true;
			}
		}

		protected void btnBack_Click(object sender, EventArgs e)
		{
			this.Response.Redirect(WebPath.VirtualAppPath + "SystemAdmin/frmDomains.aspx");
		}

		/// <summary>
		/// Bit 2 matches any target address and bit 1 matches the alias name, both as
		/// case-insensitive substrings. Example: with type 3 and "sales", alias "info" whose target
		/// is "sales@x" is added by the target check, and continue stops it from being added again
		/// by the name check. With no search text or type 0, the whole input array is sorted in
		/// place and returned.
		/// </summary>
		private AliasData[] PerformSearch(AliasData[] original)
		{
			if ( string.IsNullOrEmpty(this.SearchString) || this.SearchType == 0 ) {
				Array.Sort<AliasData>(original);
				return original;
			}

			System.Collections.Generic.List<AliasData> list = new System.Collections.Generic.List<AliasData>();
			string str = this.SearchString.ToLowerInvariant();

			foreach ( AliasData data in original ) {
				if ( (this.SearchType & 2) > 0 ) {
					bool flag = false;
					foreach ( string addr in data.aliasTargetList ) {
						if ( addr.ToLowerInvariant().Contains(str) ) {
							list.Add(data);
							flag = true;
							break;
						}
					}
					if ( flag )
						continue;
				}

				if ( (this.SearchType & 1) > 0 ) {
					if ( data.name.ToLowerInvariant().Contains(str) ) {
						list.Add(data);
					}
				}
			}


			AliasData[] results = list.ToArray();
			Array.Sort<AliasData>(results);
			return results;
		}

		private void GenerateGrid()
		{
			// The alias whose name equals the domain's catchAll value, compared in lower case, is
			// the one shown with the catch-all icon.
			DomainSettingsData domainSettings = UserCache.GetDomainSettings(Global.CurrentUser, Global.CurrentUser.domain);
			string catchAll = domainSettings.catchAll.ToLowerInvariant();

			bool canCreateCatchAllForDomain = false;
			try
			{
				canCreateCatchAllForDomain = (UserCache.GetDomainSettings(Global.CurrentUser, Global.CurrentUser.domain).caRestrictionLevel != CatchAllRestrictionLevel.Disabled);
			}
			catch
			{
			}


			int numItems = QualeLio.HelperClasses.Paging.Constants.User_MaxItemsOnPage;

			this.HyperGrid1.Columns.Add(new EvbeDex.HyperControls.HGCheckBoxColumn("Alias"));
			HGImageColumn imgCol = new HGImageColumn("Img", WebPath.ImagesPath(Page.Theme) + "16x16/{0}");
			imgCol.CssClass = "leftimage";
			this.HyperGrid1.Columns.Add(imgCol);
			this.HyperGrid1.Columns.Add(new HGDataColumn("Alias", GlobalString("@AliasName")));
			this.HyperGrid1.Columns.Add(new HGDataColumn("Destination", GlobalString("@EmailAddress")));
			HGUrlColumn hgurlcol = new HGUrlColumn("Url");
			this.HyperGrid1.Columns.Add(hgurlcol);

			this.HyperGrid1.DoubleClickUrlColumn = hgurlcol;
			this.HyperGrid1.DeleteKeyCallback = this.btnDelete.GetJavascriptCommand();

			// One remote call lists the names, then one more call per name fetches each alias's
			// data.
			string[] aliases = RemoteWrapper.ListAliases(Global.CurrentUser, Global.CurrentUser.domain);
			AliasData[] allAliases = new AliasData[aliases.Length];
			for ( int i = 0; i < allAliases.Length; i++ ) {
				allAliases[i] = RemoteWrapper.GetAlias(Global.CurrentUser, Global.CurrentUser.domain, aliases[i]);
			}

			AliasData[] newResults = this.PerformSearch(allAliases);

			System.Collections.Generic.List<GridEmailAlias> list = new System.Collections.Generic.List<GridEmailAlias>();

			// Only the current page is bound. Example: with 20 items per page and SavedPageNum 2,
			// indices 40 to 59 are taken, stopping early at the end of the results.
			for ( int i = SavedPageNum * numItems; i < (SavedPageNum + 1) * numItems && i < newResults.Length; i++ )
			{
				AliasData data = newResults[i];
				GridEmailAlias gridAlias = new GridEmailAlias();
				gridAlias.alias = data.name;
				// A row is flagged as catch-all only when the domain allows catch-alls.
				gridAlias.catchAll = canCreateCatchAllForDomain && catchAll == data.name.ToLowerInvariant();
				// A single target is shown as is; zero or several targets show a localized "None"
				// or "Multiple".
				if ( data.aliasTargetList.Length == 1 ) {
					gridAlias.destination = data.aliasTargetList[0];
				} else if ( data.aliasTargetList.Length == 0 ) {
					gridAlias.destination = GlobalString("@None");
				} else {
					gridAlias.destination = GlobalString("@Multiple");
				}
				list.Add(gridAlias);
			}

			HyperGrid1.DataSource = list;
			HyperGrid1.DataBind();

			this.HyperPager1.HyperGridControl = this.HyperGrid1.ClientID;
			// The pager gets the page size and the filtered total, not the full alias count.
			this.HyperPager1.SetupPageLimits(numItems, newResults.Length);

			if ( this.SearchString.Length == 0 ) {
				CounterLabel.Text = string.Format("{0} {1}", newResults.Length, PageString("Aliases"));
			} else {
				// With a search active the label shows filtered over total, for example "12
				// Results / 80 Aliases".
				CounterLabel.Text = string.Format("{0} {1} / {2} {3}", newResults.Length, PageString("Results"), allAliases.Length, PageString("Aliases"));
			}
		}

		protected void HyperGrid1_RegenerateGrid(object sender, EventArgs args)
		{
			// The new page index is stored before the rebuild because GenerateGrid reads it from
			// session state.
			this.SavedPageNum = HyperPager1.CurrentPageIndex;

			GenerateGrid();
		}

		private void btnGo_Click(object sender, EventArgs e)
		{
			// Trimmed text and the bitmask are saved to session state, where PerformSearch reads
			// them.
			this.SearchString = this.txtSearchString.Text.Trim();
			if ( this.ddSearchType.SelectedValue == "Both" ) {
				this.SearchType = 3;
			} else if ( this.ddSearchType.SelectedValue == "RelatedUsers" ) {
				this.SearchType = 2;
			} else {
				this.SearchType = 1;
			}

			// A new search starts again from the first page.
			this.SavedPageNum = 0;
			this.HyperPager1.CurrentPageIndex = 0;
			GenerateGrid();
		}

		private void btnClear_Click(object sender, EventArgs e)
		{
			this.SearchString = string.Empty;
			this.SearchType = 0;

			this.SavedPageNum = 0;
			this.HyperPager1.CurrentPageIndex = 0;
			GenerateGrid();
		}

		private void btnDelete_Click(object sender, System.EventArgs e)
		{
			DomainSettingsData dsd = RemoteWrapper.GetDomainSettings(Global.CurrentUser, Global.CurrentUser.domain);
			// CheckedRows holds values from the checkbox column, which is bound to Alias. If a
			// deleted alias is the domain catch-all, the catch-all is set to empty before the
			// alias is deleted.
			foreach ( string aliasString in HyperGrid1.CheckedRows) {
				AliasData alias = RemoteWrapper.GetAlias(Global.CurrentUser, Global.CurrentUser.domain, aliasString);
				if( dsd.catchAll.ToLowerInvariant() == aliasString.ToLowerInvariant() )
					RemoteWrapper.SetCatchAll(Global.CurrentUser, Global.CurrentUser.domain, String.Empty);
				RemoteWrapper.DeleteAlias(Global.CurrentUser, Global.CurrentUser.domain, alias.name);
			}
			// The grid is rebuilt so deleted aliases disappear and the counts update.
			GenerateGrid();
		}

		/// <summary>
		/// Session-backed; when the key is missing, an empty string is returned, which means no
		/// search.
		/// </summary>
		private string SearchString
		{
			get {
				if ( Session["LastAliasSearchString"] == null )
					return string.Empty;
				else
					return (string)Session["LastAliasSearchString"];
			}
			set {
				Session["LastAliasSearchString"] = value;
			}
		}

		/// <summary>
		/// Bitmask read by PerformSearch: 1 for alias names, 2 for target addresses, 3 for both, 0
		/// for no filter.
		/// </summary>
		private int SearchType
		{
			get {
				if ( Session["LastAliasSearchType"] == null )
					return 0;
				else
					return (int)Session["LastAliasSearchType"];
			}
			set {
				Session["LastAliasSearchType"] = value;
			}
		}

		/// <summary>
		/// Zero-based page index, saved by the pager callback and reset to 0 by a new search or
		/// clear.
		/// </summary>
		private int SavedPageNum
		{
			get {
				if ( Session["LastAliasSavedPageNum"] == null )
					return 0;
				else
					return (int)Session["LastAliasSavedPageNum"];
			}
			set {
				Session["LastAliasSavedPageNum"] = value;
			}
		}
	}
}
