/*
 * Shows a user's notes, or another user's shared notes, in a paged and sortable grid filtered by
 * text, category and color. Page_Load first works out whose notes are shown and the access level
 * through SetMappingVariables. On the first request it then merges query-string filters into
 * session state (LoadSearch), sets up buttons and lists, and builds the grid. PopulateGrid fetches
 * every note, filters them in memory into a DataTable, sorts and numbers the rows, and shows one
 * page through a row filter. Search text, category, color, sort and page index live in session
 * keys, so they persist across requests; the event handlers update them and rebuild the grid.
 */
namespace QualeLio.Main
{
    using EvbeDex.HyperControls;
    using EvbeDex.ZallaLio.Remoting;
    using QualeLio.HelperClasses;
    using QualeLio.HelperClasses.Paging;
    using System;
    using System.Data;
    using System.Web;
    using System.Web.UI.WebControls;

    public class frmNotes : CustomPage
    {
        protected EvbeDex.Web.Controls.ButtonBarIcon btnAddNote;
        protected EvbeDex.Web.Controls.ButtonBarEditIcon EditIcon;
        protected EvbeDex.Web.Controls.ButtonBarDeleteIcon DeleteIcon;
        protected EvbeDex.Web.Controls.ButtonBarIcon btnShowHideSearchBar;
        protected EvbeDex.Web.Controls.GlobalizedLabel lblSearch;
        protected TextBox txtSearchString;
        protected DropDownList lstColors;
        protected DropDownList lstCategories;
        protected EvbeDex.Web.Controls.ButtonBarIcon btnGo;
        protected EvbeDex.Web.Controls.ButtonBarIcon btnClear;
        protected Literal ShareLiteral;
        protected EvbeDex.Web.Controls.HyperContextMenu HyperContextMenu1;
        protected System.Web.UI.UpdatePanel UP1;
        protected EvbeDex.HyperControls.HyperGrid HyperGrid1;
        protected System.Web.UI.UpdatePanel UpdatePanel2;
        protected HyperPager HyperPager1;
        protected System.Web.UI.UpdatePanel UpdatePanel3;
        protected Label CounterLabel;
        /// <summary>
        /// True only after sharing access to another user's notes has been verified in
        /// SetMappingVariables.
        /// </summary>
        private bool isMapped;
        private EvbeDex.ZallaLio.Remoting.Sharing.ShareAccess shareAccess;
        /// <summary>
        /// Address whose notes are read and removed: the current user's own address, or for a
        /// mapped share the user query value joined with the current user's domain.
        /// </summary>
        private string notesOwner = "";
        private string notesOwnerUserName = "";
        /// <summary>
        /// True for a mapped share without Full access; it hides the add button and makes
        /// DeleteNote do nothing.
        /// </summary>
        private bool readOnly;

        public frmNotes()
        {
            this.SkinPart = "Standard";
        }

        protected override void OnInit(System.EventArgs e)
        {
            // Handlers are attached before base.OnInit, so they are in place before Load and the
            // postback events fire.
            Load += new System.EventHandler(this.Page_Load);
            this.btnGo.Click += new System.EventHandler(this.btnGo_Click);
            this.btnClear.Click += new System.EventHandler(this.btnClear_Click);
            this.HyperGrid1.SortChanged += new HyperGrid.SortChangedEventHandler(this.HyperGrid1_SortChanged);
            base.OnInit(e);
        }

        private void HyperGrid1_SortChanged(object sender, HyperGrid.SortChangedEventArgs args)
        {
            // The sort order is stored in session so it survives later requests, and the grid is
            // rebuilt with it at once.
            this.SortString = args.SortString;
            this.PopulateGrid();
        }

        private void Page_Load(object sender, System.EventArgs e)
        {
            if (Request.QueryString["friendlyName"] != null)
            {
                // Decoding before encoding keeps a value that arrives already HTML-encoded from
                // being encoded twice. For example, "A &amp; B" becomes "A & B" and is re-encoded
                // once.
                this.Title = HttpUtility.HtmlEncode(HttpUtility.HtmlDecode(Request.QueryString["friendlyName"]));
            }
            else
            {
                this.Title = GlobalString("@MyNotes");
            }

            // Pressing Enter in the search box or in either list posts back as if btnGo were
            // clicked, through the client-side EnterHandler function.
            this.txtSearchString.Attributes.Add("OnKeyPress",
                "return EnterHandler(event, function(){" + Page.ClientScript.GetPostBackEventReference(this.btnGo, "") +
                "});");
            this.lstCategories.Attributes.Add("OnKeyPress",
                "return EnterHandler(event, function(){" + Page.ClientScript.GetPostBackEventReference(this.btnGo, "") +
                "});");
            this.lstColors.Attributes.Add("OnKeyPress",
                "return EnterHandler(event, function(){" + Page.ClientScript.GetPostBackEventReference(this.btnGo, "") +
                "});");
            this.HyperContextMenu1.CreateMenu(this.HyperGrid1, null, new object[] {this.EditIcon, this.DeleteIcon});
            // Must run before anything reads notesOwner, isMapped, shareAccess or readOnly, which
            // SetButtonsAndBars and PopulateGrid both depend on.
            SetMappingVariables();
            // Setup runs only on the first request; on postbacks the event handlers rebuild the
            // grid themselves.
            if (!this.Page.IsPostBack)
            {
                LoadSearch();
                this.txtSearchString.Text = this.SearchString;
                SetButtonsAndBars();
                PopulateGrid();
            }

            // When the posted event target is the search button's client id, the search is also
            // run directly here.
            if (Request.Form["__EVENTTARGET"] == "ctl00_SPH_btnGo")
            {
                btnGo_Click(null, null);
            }
        }

        #region Search functions

        /// <summary>
        /// Loads the search settings.
        /// </summary>
        /// <param name="clearAll">if set to <c>true</c> [clear all].</param>
        private void LoadSearch(bool clearAll)
        {
            // Clearing first leaves the query string as the only source for the reload; with no
            // filter parameters, all criteria stay empty.
            if (clearAll)
            {
                this.SearchString = "";
                this.SearchCat = "";
                this.SearchColor = "";
            }

            LoadSearch();
        }

        /// <summary>
        /// Loads the search.
        /// </summary>
        private void LoadSearch()
        {
            // A color parameter that differs (ignoring case) from the stored color starts a fresh
            // color-only search: text and category are dropped and the method stops. For example,
            // stored "yellow" and URL color=Blue compare as "blue" != "yellow", so SearchColor
            // becomes "Blue".
            if (Request.QueryString["color"] != null &&
                Request.QueryString["color"].ToLowerInvariant() != this.SearchColor.ToLowerInvariant())
            {
                this.SearchString = "";
                this.SearchCat = "";
                this.IsAllSearch = false;
                this.SearchColor = Request.QueryString["color"].ToString();
                return;
            }

            // With the same color as before and text or a category also stored, those criteria are
            // kept and the search row is shown.
            if ((Request.QueryString["color"] != null && this.SearchString.Length > 0) ||
                (Request.QueryString["color"] != null && this.SearchCat.Length > 0))
            {
                this.ShowSearchRow = true;
            }

            // Category parameters follow the same pattern; this is reached only when no differing
            // color was given.
            if (Request.QueryString["category"] != null &&
                Request.QueryString["category"].ToLowerInvariant() != this.SearchCat.ToLowerInvariant())
            {
                this.SearchString = "";
                this.SearchColor = "";
                this.IsAllSearch = false;
                this.SearchCat = Request.QueryString["category"].ToString();
                return;
            }

            if ((Request.QueryString["category"] != null && this.SearchString.Length > 0) ||
                (Request.QueryString["category"] != null && this.SearchColor.Length > 0))
            {
                this.ShowSearchRow = true;
            }

            // nocategory selects notes without categories. It is stored as the single-space value
            // that also marks the No category list item, and any value of the parameter counts.
            if (Request.QueryString["nocategory"] != null && this.SearchCat != " ")
            {
                this.SearchString = "";
                this.SearchColor = "";
                this.IsAllSearch = false;
                this.SearchCat = " ";
                return;
            }

            if ((Request.QueryString["nocategory"] != null && this.SearchString.Length > 0) ||
                (Request.QueryString["nocategory"] != null && this.SearchColor.Length > 0))
            {
                this.ShowSearchRow = true;
            }

            // Without filter parameters, the first visit after a filtered link (IsAllSearch false)
            // wipes all criteria and marks an all-notes search. Later visits keep the typed
            // criteria and reveal the search row only when some are set.
            if (Request.QueryString["color"] == null && Request.QueryString["category"] == null &&
                Request.QueryString["nocategory"] == null)
            {
                if (!this.IsAllSearch)
                {
                    this.SearchString = "";
                    this.SearchColor = "";
                    this.SearchCat = "";
                    this.IsAllSearch = true;
                }
                else if (this.SearchString != "" || this.SearchColor != "" || this.SearchCat != "")
                    ShowSearchRow = true;

                // The stored list indices fall back to 0, the All entry in both lists.
                this.ClearSearchCat = 0;
                this.ClearSearchColor = 0;
            }
        }

        #endregion

        #region Page function
        /// <summary>
        /// Applies the access level and sharing state to the toolbar and lists, so it must run
        /// after SetMappingVariables. The lists are filled before SetButtonNavigateUrls because
        /// that method reads the category selection the fill restores from SearchCat.
        /// </summary>
        private void SetButtonsAndBars()
        {
            // Read-only shares lose the delete button, and the edit button is relabelled as view.
            if (this.shareAccess == EvbeDex.ZallaLio.Remoting.Sharing.ShareAccess.Read)
            {
                this.DeleteIcon.Visible = false;
                this.EditIcon.ResourceIDGlobal = "ButtonBar_View";
            }

            this.btnAddNote.Visible = !this.readOnly;

            if (this.isMapped)
            {
                // The shared-resource format receives the owner's user name and a localized access
                // label, which is looked up by the ShareAccess name.
                string mapSharedResource = GlobalString("@SharedResource");
                string mapShareType = GlobalString("@Sharing" + this.shareAccess.ToString());
                this.ShareLiteral.Text = string.Format(mapSharedResource, this.notesOwnerUserName, mapShareType);
                this.ShowShareInfo = true;
                // Mapped views never offer categories; FillCategoriesListBox also stops after its
                // fixed entries in that case.
                this.lstCategories.Visible = false;
            }
            else
            {
                this.ShowShareInfo = false;
                this.lstCategories.Visible = true;
            }

            this.FillCategoriesListBox();
            this.FillColorsListBox();
            this.SetButtonNavigateUrls();
        }

        /// <summary>
        /// Builds the add-note link so a new note starts in the selected category and, for a mapped
        /// share, under the owner's account.
        /// </summary>
        private void SetButtonNavigateUrls()
        {
            var sCategory = "";
            var reCategory = "";

            // Index 0 is All categories and adds no parameter. Index 1 is No category, whose
            // single-space value is URL-encoded as category=+.
            if (this.lstCategories.SelectedIndex > 0)
            {
                sCategory = this.lstCategories.SelectedValue;
            }

            if (sCategory.Length > 0)
            {
                reCategory = string.Format("&category={0}", HttpUtility.UrlEncode(sCategory));
            }

            if (this.isMapped)
            {
                this.btnAddNote.NavigateURL = string.Format("frmNote.aspx?ret=1&mapped=true&user={0}{1}{2}",
                    HttpUtility.UrlEncode(this.notesOwnerUserName), reCategory, this.AppendFriendlyName);
            }
            else
            {
                this.btnAddNote.NavigateURL = string.Format("frmNote.aspx?ret=1{0}", reCategory);
                GetReturnPathWithCategory();
            }

            // With pop-up notes enabled, the link moves into a client script that opens it in a
            // 600 by 500 window. NavigateURL is then cleared, so the button only runs the script.
            if (UserCache.GetUsersMailSettings(Global.CurrentUser, Global.CurrentUser.EmailAddress).popupNotes)
            {
                string onClick = "OpenNewMessage('" + EncodeUrlForScript(this.btnAddNote.NavigateURL) + "&inpopup=true', 600, 500);";
                this.btnAddNote.ClientSideScriptOnClick = onClick;
                this.btnAddNote.NavigateURL = String.Empty;
            }
        }

        /// <summary>
        /// Percent-encodes backslashes, single quotes and double quotes so the URL can sit inside a
        /// single-quoted script string without ending it; for example, a'b becomes a%27b. Null or
        /// empty input is returned unchanged.
        /// </summary>
        private static string EncodeUrlForScript(string url)
        {
            if (string.IsNullOrEmpty(url))
            {
                return url;
            }

            return url.Replace("\\", "%5C").Replace("'", "%27").Replace("\"", "%22");
        }

        /// <summary>
        /// Reports a selected category for own notes only; for a mapped share both outputs keep
        /// their defaults, false and empty.
        /// </summary>
        private void GetCategorySettings(out bool isCategorySelected, out string selectedCategory)
        {
            isCategorySelected = false;
            selectedCategory = "";

            if (!this.isMapped)
            {
                if (this.lstCategories.SelectedIndex > 0)
                {
                    isCategorySelected = true;
                    selectedCategory = this.lstCategories.SelectedValue;
                }
            }
        }

        /// <summary>
        /// The two fixed entries come first: value "" means all categories and a single space means
        /// no category, matching the SearchCat values used by LoadSearch and PopulateGrid.
        /// </summary>
        private void FillCategoriesListBox()
        {
            this.lstCategories.Items.Clear();
            this.lstCategories.Items.Add(new ListItem(GlobalString("@AllCategories"), ""));
            this.lstCategories.Items.Add(new ListItem(GlobalString("@NoCategory"), " "));
            if (this.isMapped)
                return;

            var categories = RemoteWrapper.GetUsersCategories(Global.CurrentUser, this.notesOwner);
            // Items are sorted by their stored text. Each value is trimmed and lower-cased, so the
            // selection from SearchCat matches regardless of case or padding.
            Array.Sort(categories);
            for (int i = 0; i < categories.Length; i++)
            {
                string cat = categories[i].Trim().ToLowerInvariant();
                this.lstCategories.Items.Add(new ListItem(categories[i], cat));
            }

            string category = this.SearchCat;
            if (category != null && category != string.Empty)
            {
                // Setting SelectedValue to a value not in the list throws in ASP.NET list
                // controls; the empty catch leaves the selection as it was.
                try
                {
                    this.lstCategories.SelectedValue = category == " "
                        ? " "
                        : category.Trim().ToLowerInvariant();
                    this.ClearSearchCat = this.lstCategories.SelectedIndex;
                    this.ClearSearchColor = 0;
                }
                catch
                {
                }
            }
        }

        private void FillColorsListBox()
        {
            this.lstColors.Items.Clear();
            this.lstColors.Items.Add(new ListItem(GlobalString("@AllColors"), ""));
            this.lstColors.Items.Add(new ListItem(GlobalString("MENU_White"), "white"));
            this.lstColors.Items.Add(new ListItem(GlobalString("MENU_Yellow"), "yellow"));
            this.lstColors.Items.Add(new ListItem(GlobalString("MENU_Pink"), "pink"));
            this.lstColors.Items.Add(new ListItem(GlobalString("MENU_Green"), "green"));
            this.lstColors.Items.Add(new ListItem(GlobalString("MENU_Blue"), "blue"));

            // The selection is restored from the color query parameter only, trimmed and
            // lower-cased to match the item values; an unlisted color ends in the empty catch.
            string color = Request.QueryString["color"];
            if (color != null)
            {
                try
                {
                    this.lstColors.SelectedValue = color.Trim().ToLowerInvariant();
                    this.ClearSearchCat = 0;
                    this.ClearSearchColor = this.lstColors.SelectedIndex;
                }
                catch
                {
                }
            }
        }

        /// <summary>
        /// Decides whose notes the page shows. With mapped=true it asks the sharing helper for
        /// notes access; on success the owner is the user query value plus the current user's
        /// domain, and the bare user name is kept for display and links.
        /// </summary>
        private void SetMappingVariables()
        {
            string mapped = Request.QueryString["mapped"];
            if (mapped != null && mapped.Trim().ToLowerInvariant() == "true")
            {
                QualeLio.HelperClasses.Sharing.WebHelper.Current.VerifyAccess(EvbeDex.ZallaLio.Remoting.Sharing.SharingItem.Notes,
                    "",
                    out this.isMapped,
                    out this.shareAccess);
                // With no mapping or no access, a failure message is set and the method returns,
                // leaving the owner empty.
                if (!this.isMapped || this.shareAccess == EvbeDex.ZallaLio.Remoting.Sharing.ShareAccess.None)
                {
                    this.ResultFailure = GlobalString("@Sharing_NoAccessToResource");
                    return;
                }

                this.notesOwner = string.Format("{0}@{1}", Request.QueryString["user"].Trim(), Global.CurrentUser.domain);
                this.notesOwnerUserName = EvbeDex.Common.Parser.StripUserName(this.notesOwner);
            }
            else
            {
                this.notesOwner = Global.CurrentUser.EmailAddress;
            }

            // Only Full access allows adding and deleting on a mapped share; the user's own notes
            // are never read-only.
            this.readOnly = this.isMapped && this.shareAccess != EvbeDex.ZallaLio.Remoting.Sharing.ShareAccess.Full;
        }

        /// <summary>
        /// Text form of the user's pop-up notes setting, either "true" or "false".
        /// </summary>
        public string PopupInNewWindow
        {
            get
            {
                if (!UserCache.GetUsersMailSettings(Global.CurrentUser, Global.CurrentUser.EmailAddress).popupNotes)
                {
                    return "false";
                }
                else
                {
                    return "true";
                }
            }
        }

        /// <summary>
        /// Rebuilds the grid columns and data on every call. All notes of notesOwner are fetched,
        /// filtered by category, color and text in memory, sorted by SortString and cut to the
        /// current page, while the counter and pager use the full filtered count.
        /// </summary>
        public void PopulateGrid()
        {
            string popup = "";

            // In pop-up mode the edit links carry inpopup=true and the edit button acts on
            // double-click.
            if (UserCache.GetUsersMailSettings(Global.CurrentUser, Global.CurrentUser.EmailAddress).popupNotes)
            {
                popup = "inpopup=true&";
                this.EditIcon.NavigateTarget = "doubleclick";
            }

            int itemsOnPage = Constants.User_MaxItemsOnPage;
            this.ShowGridFooter = true;
            this.HyperGrid1.Columns.Clear();
            this.HyperGrid1.SortString = this.SortString;
            this.HyperGrid1.SortDownImg = this.SkinImages + "Misc/down.gif";
            this.HyperGrid1.SortUpImg = this.SkinImages + "Misc/up.gif";

            string mapAdd = "";
            if (this.isMapped)
            {
                mapAdd = string.Format("&mapped=true&user={0}", HttpUtility.UrlEncode(this.notesOwnerUserName));
            }

            /* Add notes to the grid */
            HGUrlColumn col = new HGUrlColumn("id",
                EvbeDex.Web.WebPath.VirtualAppPath + "Main/frmNote.aspx?" + popup + "ret=true&edit={0}" + mapAdd + this.AppendSearchQS + this.AppendFriendlyName);
            // The URL template gets each note guid in {0}, plus the mapped, search and
            // friendly-name parameters, so the note editor can return to the same view; it is also
            // the double-click target.
            this.HyperGrid1.Columns.Add(col);
            this.HyperGrid1.DoubleClickUrlColumn = col;
            this.HyperGrid1.DoubleClickCallback = "DoubleClick";

            this.HyperGrid1.Columns.Add(new HGCheckBoxColumn("id"));
            this.HyperGrid1.AddColumn(new HGDataColumn("color", "")).CssClass = "SmallImage";
            this.HyperGrid1.AddColumn(new HGDataColumn("text", GlobalString("@Note"))).EnableSorting("text", "text desc");
            // The date column shows short-date text but sorts by realdate, a DateTime column, so
            // the order is chronological rather than textual.
            this.HyperGrid1.AddColumn(new HGDataColumn("date", GlobalString("@Date"))).EnableSorting("realdate", "realdate desc", "realdate desc");
            this.HyperGrid1.DeleteKeyCallback = this.DeleteIcon.GetJavascriptCommand();

            this.HyperPager1.HyperGridControl = this.HyperGrid1.ClientID;

            // The pager and the row filter below both use the page index stored in session.
            this.HyperPager1.CurrentPageIndex = this.SavedPageNum;

            bool bUseCategories = false;
            // The single-space value means notes that have no category at all.
            if (this.SearchCat == " ")
            {
                bUseCategories = true;
            }

            // Trimming turns the no-category value into an empty hash, so the category loop below
            // is skipped and bUseCategories does the filtering instead.
            string hash = this.SearchCat.ToLowerInvariant().Trim();
            string hash2 = this.SearchColor.ToLowerInvariant().Trim();

            var notes = RemoteWrapper.GetNotes(Global.CurrentUser, this.notesOwner);
            var table = new DataTable("Notes");
            table.Columns.Add("id");
            table.Columns.Add("color");
            table.Columns.Add("text");
            table.Columns.Add("date");
            // realdate is typed DateTime so sorting is by date; rowNum is filled only after
            // sorting, for paging.
            table.Columns.Add("realdate", typeof(DateTime));
            table.Columns.Add("url");
            table.Columns.Add("rowNum");

            string searchString = this.SearchString.ToLowerInvariant().Trim();

            // HTML color swatch; {0} receives the note's color name in both the bgcolor attribute
            // and the inline style.
            string colorString =
                "<table class=\"NoteColor\" cellSpacing=\"0\" cellPadding=\"0\" bgcolor=\"{0}\" style=\"border:solid 1px gray\" bordercolor=\"Black\"><tr><td style=\"background-color: {0};\">&nbsp;&nbsp;&nbsp;&nbsp;&nbsp;&nbsp;</td></tr></table>";

            foreach (var noteData in notes)
            {
                bool hasCategory = true;
                // The category match is exact after trimming and lower-casing each of the note's
                // categories; for example, "Work " matches the hash "work".
                if (hash.Length > 0)
                {
                    hasCategory = false;
                    for (var i = 0; i < noteData.categories.Length; i++)
                    {
                        if (noteData.categories[i].Trim().ToLowerInvariant() == hash)
                        {
                            hasCategory = true;
                            break;
                        }
                    }
                }

                if (bUseCategories && noteData.categories.Length > 0)
                {
                    continue;
                }

                if (!hasCategory)
                {
                    continue;
                }

                // The note's stored color is compared as is against the lowered, trimmed search
                // color.
                if (hash2.Length > 0 && noteData.color != hash2)
                {
                    continue;
                }

                // The text search is a case-insensitive substring match on the whole note text.
                if (this.SearchString.Length > 0)
                {
                    if (!noteData.text.ToLowerInvariant().Contains(searchString))
                    {
                        continue;
                    }
                }

                var row = table.NewRow();
                // Notes longer than 70 characters are cut to 67 plus "...", then only the first
                // line is kept. For example, a 100-character note with a line break after 20
                // characters shows just those 20, without the ellipsis.
                var noteText = noteData.text.Length > 70 ? noteData.text.Substring(0, 67) + "..." : noteData.text;
                var preliminaryfn = noteText.Split('\n')[0];
                noteText = preliminaryfn.Trim('\r');

                var url = string.Format("frmNote.aspx?ret=1&edit={0}{1}", noteData.guid, mapAdd);

                row["id"] = noteData.guid;
                row["text"] = noteText;
                row["date"] = noteData.dateCreated.ToShortDateString();
                row["realdate"] = noteData.dateCreated;
                row["color"] = string.Format(colorString, noteData.color);
                row["url"] = url;
                table.Rows.Add(row);
            }

            // The pager gets the filtered count before paging, so its page links cover all
            // matches.
            this.HyperPager1.SetupPageLimits(itemsOnPage, table.Rows.Count);

            this.CounterLabel.Text = string.Format(PageString("NoteCount"),
                                 table.Rows.Count);
            // Copying the sorted view into a new table fixes the order, so the rowNum values below
            // follow the sort.
            table.DefaultView.Sort = this.SortString;
            table = table.DefaultView.ToTable("newTable");

            for (var i = 0; i < table.Rows.Count; i++)
            {
                table.Rows[i]["rowNum"] = i;
            }

            // Only one page stays visible; for example, page 2 with 20 items per page keeps rowNum
            // 40 to 59.
            table.DefaultView.RowFilter = "rowNum >= " + (this.SavedPageNum * itemsOnPage) +
                                          " AND rowNum < " + ((this.SavedPageNum + 1) * itemsOnPage);
            this.HyperGrid1.DataSource = table;
            this.HyperGrid1.DataBind();
        }

        /// <summary>
        /// Does nothing for read-only shares; otherwise the owner address decides whose note is
        /// removed.
        /// </summary>
        private void DeleteNote(string noteGuid)
        {
            if (this.readOnly)
            {
                return;
            }
            RemoteWrapper.RemoveNote(Global.CurrentUser, this.notesOwner, noteGuid);
        }

        /// <summary>
        /// Returns the current path and query without the category parameter and, for own notes
        /// with a selected category, with a freshly encoded one appended.
        /// </summary>
        private string GetReturnPathWithCategory()
        {
            bool isCategorySelected = false;
            string selectedCategory = "";
            GetCategorySettings(out isCategorySelected, out selectedCategory);

            string pagePath = PagePathAndQuery;

            // Everything from the first category parameter onward is cut; for example,
            // page.aspx?x=1&category=a&y=2 becomes page.aspx?x=1.
            int idx = pagePath.IndexOf("&category=");
            if (idx == -1)
            {
                idx = pagePath.IndexOf("?category=");
            }

            if (idx != -1)
            {
                pagePath = pagePath.Substring(0, idx);
            }

            if (isCategorySelected)
            {
                // The parameter is joined with ? or & depending on whether a query string remains
                // after the cut.
                int cIdx = pagePath.IndexOf("?");
                if (cIdx == -1)
                {
                    pagePath = pagePath + "?category=" + HttpUtility.UrlEncode(selectedCategory);
                }
                else
                {
                    pagePath = pagePath + "&category=" + HttpUtility.UrlEncode(selectedCategory);
                }
            }

            return pagePath;
        }
        #endregion

        #region Event Handlers

        private void lstCategories_SelectedIndexChanged(object sender, System.EventArgs e)
        {
            PopulateGrid();
            SetButtonNavigateUrls();
        }

        protected void EditIcon_Click(object sender, System.EventArgs e)
        {
        }

        /// <summary>
        /// Deletes every checked row by its note guid, taken from the id checkbox column, then
        /// rebuilds the grid once.
        /// </summary>
        protected void DeleteIcon_Click(object sender, System.EventArgs e)
        {
            foreach (string code in this.HyperGrid1.CheckedRows)
            {
                DeleteNote(code);
            }

            PopulateGrid();
        }
        /// <summary>
        /// Runs when the pager changes page; the new index is saved in session before the rebuild
        /// reads it.
        /// </summary>
        protected void HyperGrid1_RegenerateGrid(object sender, System.EventArgs args)
        {
            this.SavedPageNum = this.HyperPager1.CurrentPageIndex;
            this.PopulateGrid();
        }
        /// <summary>
        /// Copies the current inputs into the session criteria and returns to the first page, since
        /// the number of matches may shrink.
        /// </summary>
        private void btnGo_Click(object sender, System.EventArgs e)
        {
            this.SearchString = this.txtSearchString.Text.Trim();
            this.SearchCat = this.lstCategories.SelectedValue;
            this.SearchColor = this.lstColors.SelectedValue;
            this.SavedPageNum = 0;
            this.HyperPager1.CurrentPageIndex = 0;
            this.PopulateGrid();
        }

        /// <summary>
        /// Resets the criteria to what the query string alone implies and returns to the first
        /// page.
        /// </summary>
        private void btnClear_Click(object sender, System.EventArgs e)
        {
            LoadSearch(true);
            this.SavedPageNum = 0;
            this.HyperPager1.CurrentPageIndex = 0;
            PopulateGrid();
        }
        #endregion

        #region HelperProperties
        // Keep the search query string when user edits a note
        private string AppendSearchQS
        {
            get
            {
                // Parameters are copied from this request's query string, not from session, and
                // each is URL-encoded again; absent ones add nothing.
                string catQS = Request.QueryString["category"] == null ? "" : "&category=" + HttpUtility.UrlEncode(Request.QueryString["category"]);
                string noCatQS = Request.QueryString["nocategory"] == null ? "" : "&nocategory=" + HttpUtility.UrlEncode(Request.QueryString["nocategory"]);
                string colQS = Request.QueryString["color"] == null ? "" : "&color=" + HttpUtility.UrlEncode(Request.QueryString["color"]);
                return catQS + noCatQS + colQS;
            }
        }

        public string AppendFriendlyName
        {
            get
            {
                // Returns an extra friendlyName parameter, HTML-encoded and then URL-encoded, or
                // an empty string when the request has none.
                string friendlyName = Request.QueryString["friendlyName"];
                if (friendlyName != null)
                {
                    return "&friendlyName=" + HttpUtility.UrlEncode(HttpUtility.HtmlEncode(friendlyName));
                }
                else
                {
                    return "";
                }
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether [is all search].
        /// </summary>
        /// <value><c>true</c> if [is all search]; otherwise, <c>false</c>.</value>
        private bool IsAllSearch
        {
            get
            {
                // Backed by session, so every request in one session shares it; a missing key
                // reads as false.
                if (Session["LastNoteAllSearch"] == null)
                {
                    return false;
                }
                else
                {
                    return (bool) Session["LastNoteAllSearch"];
                }
            }

            set { Session["LastNoteAllSearch"] = value; }
        }

        /// <summary>
        /// Gets or sets the sort string.
        /// </summary>
        /// <value>The sort string.</value>
        private string SortString
        {
            get
            {
                // A missing key gives newest first by creation date.
                if (Session["LastNoteSortString"] == null)
                {
                    return "realdate desc";
                }
                else
                {
                    return (string) Session["LastNoteSortString"];
                }
            }

            set { Session["LastNoteSortString"] = value; }
        }

        /// <summary>
        /// Gets or sets the search string.
        /// </summary>
        /// <value>The search string.</value>
        private string SearchString
        {
            get
            {
                if (Session["LastNoteSearchString"] == null)
                {
                    return String.Empty;
                }
                else
                {
                    return (string) Session["LastNoteSearchString"];
                }
            }

            set { Session["LastNoteSearchString"] = value; }
        }

        /// <summary>
        /// Gets or sets the search category.
        /// </summary>
        /// <value>The search category.</value>
        private string SearchCat
        {
            get
            {
                // Empty means any category and a single space means no category.
                if (Session["LastNoteCatType"] == null)
                {
                    return String.Empty;
                }
                else
                {
                    return (string) Session["LastNoteCatType"];
                }
            }

            set { Session["LastNoteCatType"] = value; }
        }

        /// <summary>
        /// Gets or sets the index of the selected search category.
        /// </summary>
        public int ClearSearchCat
        {
            get
            {
                // Index into lstCategories as last set by FillCategoriesListBox or LoadSearch; 0
                // when unset.
                if (Session["LastClearNoteCat"] == null)
                {
                    return 0;
                }
                else
                {
                    return (int) Session["LastClearNoteCat"];
                }
            }

            set { Session["LastClearNoteCat"] = value; }
        }

        /// <summary>
        /// Gets or sets the search color.
        /// </summary>
        /// <value>The search color.</value>
        private string SearchColor
        {
            get
            {
                if (Session["LastNoteColorType"] == null)
                {
                    return String.Empty;
                }
                else
                {
                    return (string) Session["LastNoteColorType"];
                }
            }

            set { Session["LastNoteColorType"] = value; }
        }

        /// <summary>
        /// Gets or sets the index of the selected search color.
        /// </summary>
        public int ClearSearchColor
        {
            get
            {
                if (Session["LastClearNoteType"] == null)
                {
                    return 0;
                }
                else
                {
                    return (int) Session["LastClearNoteType"];
                }
            }

            set { Session["LastClearNoteType"] = value; }
        }

        /// <summary>
        /// Gets or sets the saved page index.
        /// </summary>
        /// <value>The index of the saved page.</value>
        private int SavedPageNum
        {
            get
            {
                // Zero-based page index shared by the pager and the row filter in PopulateGrid; 0
                // when unset.
                if (Session["LastNoteSavedPageNum"] == null)
                {
                    return 0;
                }
                else
                {
                    return (int) Session["LastNoteSavedPageNum"];
                }
            }

            set { Session["LastNoteSavedPageNum"] = value; }
        }
        #endregion
    }
}
