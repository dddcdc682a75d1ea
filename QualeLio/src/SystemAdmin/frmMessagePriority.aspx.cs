/*
 * Shows sender priority overrides in a grid that can be searched, sorted and paged, and removes
 * the checked ones. The search text, search type, sort string and page index are kept in Session
 * under this page's keys, so the grid looks the same on later requests. Go, Clear, delete, sort
 * change and page regeneration each update that Session state and then call GenerateGrid.
 * GenerateGrid fetches all overrides, filters them through CheckSearchMatch, sorts them with a
 * DataView and limits the view to one page by row number.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using EvbeDex.HyperControls;
using EvbeDex.ZallaLio;
using System.Data;
using EvbeDex.Web;
using EvbeDex.Web.Controls;
using EvbeDex.ZallaLio.Remoting;
using QualeLio.HelperClasses;

namespace QualeLio.SystemAdmin
{
    public class frmMessagePriority : HelperClasses.CustomPage
    {
        protected ButtonBarIcon btnAdd;
        protected ButtonBarEditIcon btnEdit;
        protected ButtonBarDeleteIcon btnDelete;
        protected ButtonBarIcon btnSearch;
        protected GlobalizedLabel lblSearch;
        protected TextBox txtSearchString;
        protected DropDownList ddSearchType;
        protected ButtonBarIcon btnGo;
        protected ButtonBarIcon btnClear;
        protected HyperContextMenu HyperContextMenu1;
        protected System.Web.UI.UpdatePanel UpdatePanel1;
        protected HyperGrid HyperGrid1;
        protected System.Web.UI.UpdatePanel UpdatePanel2;
        protected HyperPager HyperPager1;
        protected System.Web.UI.UpdatePanel UpdatePanel3;
        protected Label CounterLabel;

        /// <summary>
        /// Defaults to address descending when no sort has been stored.
        /// </summary>
        private string SortString
        {
            get
            {
                if (Session["LastMessagePrioritySortString"] == null)
                    return "address desc";
                else
                    return (string)Session["LastMessagePrioritySortString"];
            }
            set { Session["LastMessagePrioritySortString"] = value; }
        }
        /// <summary>
        /// Empty when unset, and a blank search shows every override.
        /// </summary>
        private string SearchString
        {
            get
            {
                if (Session["LastMessagePrioritySearchString"] == null)
                    return string.Empty;
                else
                    return (string)Session["LastMessagePrioritySearchString"];
            }
            set { Session["LastMessagePrioritySearchString"] = value; }
        }

        /// <summary>
        /// Holds the drop-down value, "Address" or "Priority". It is empty when unset, and
        /// CheckSearchMatch treats that as matching everything.
        /// </summary>
        private string SearchType
        {
            get
            {
                if (Session["LastMessagePrioritySearchType"] == null)
                    return string.Empty;
                else
                    return (string)Session["LastMessagePrioritySearchType"];
            }
            set { Session["LastMessagePrioritySearchType"] = value; }
        }

        /// <summary>
        /// Zero-based page index, which GenerateGrid multiplies by the page size to choose the rows
        /// to show.
        /// </summary>
        private int SavedPageNum
        {
            get
            {
                if (Session["LastMessagePrioritySavedPageNum"] == null)
                    return 0;
                else
                    return (int)Session["LastMessagePrioritySavedPageNum"];
            }
            set { Session["LastMessagePrioritySavedPageNum"] = value; }
        }

        protected override void OnInit(EventArgs e)
        {
            HyperGrid1.SortChanged += HyperGrid1_SortChanged;
            btnGo.Click += btnGo_Click;
            btnClear.Click += btnClear_Click;

            btnDelete.Click += btnDelete_Click;

            Load += Page_Load;
            base.OnInit(e);
        }

        protected void Page_Load(object sender, EventArgs e)
        {
            Title = GlobalString("@SenderPriorityOverrides");

            // Pressing Enter in the search box or the type list runs the same postback as the Go
            // button, through the client EnterHandler function.
            txtSearchString.Attributes.Add("OnKeyPress", "return EnterHandler(event, function(){" + ClientScript.GetPostBackEventReference(btnGo, "") + "});");
            ddSearchType.Attributes.Add("OnKeyPress", "return EnterHandler(event, function(){" + ClientScript.GetPostBackEventReference(btnGo, "") + "});");

            HyperContextMenu1.CreateMenu(HyperGrid1, null, btnEdit, btnDelete);

            ShowGridFooter = true;
            // On the first view the controls are restored from Session and the grid is built. The
            // search row opens only if both a stored type and a stored text exist.
            if (!IsPostBack)
            {
                InitializeControls();
                GenerateGrid();
                if (SearchType.Length > 0 && SearchString.Length > 0)
                    ShowSearchRow = true;
                HyperPager1.CurrentPageIndex = SavedPageNum;
            }

            // When the posted event target matches this client id of the Go button, the search is
            // run straight from Load.
            if (Request.Form["__EVENTTARGET"] == "ctl00_SPH_btnGo")
            {
                btnGo_Click(null, null);
            }
        }

        /// <summary>
        /// Rebuilds the search type list and restores the last search text and type from Session.
        /// An empty or unknown type leaves the list's default selection in place.
        /// </summary>
        private void InitializeControls()
        {
                ddSearchType.Items.Clear();
                ddSearchType.Items.Add(new ListItem(GlobalString("@EmailAddress"), "Address"));
                ddSearchType.Items.Add(new ListItem(GlobalString("@MessageDeliveryPriority"), "Priority"));

                txtSearchString.Text = SearchString;

                switch (SearchType)
                {
                    case "Address":
                        ddSearchType.SelectedIndex = 0;
                        break;
                    case "Priority":
                        ddSearchType.SelectedIndex = 1;
                        break;
                }
        }

        /// <summary>
        /// Rebuilds columns and data from the full remote list on each call. The Session state
        /// decides which rows pass the filter, their order and which page is shown.
        /// </summary>
        private void GenerateGrid()
        {
            //Setup the pager to get the properties it needs
            int maxItems = HelperClasses.Paging.Constants.Admin_MaxItemsOnPage;

            HyperGrid1.Columns.Clear();
            HyperGrid1.SortString = SortString;
            HyperGrid1.SortDownImg = SkinImages + "Misc/down.gif";
            HyperGrid1.SortUpImg = SkinImages + "Misc/up.gif";
            // The check box column is keyed by address, so CheckedRows returns addresses, and
            // btnDelete_Click passes those to RemovePriorityOverride.
            HyperGrid1.Columns.Add(new HGCheckBoxColumn("address"));
            // The doubled braces become a literal {0}, which the URL column fills with the row's
            // id to open the edit page. Double-clicking a row follows the same link.
            string columnUrl = string.Format("{0}SystemAdmin/frmMessagePriorityOverride.aspx?edit={{0}}", WebPath.VirtualAppPath);
            HGUrlColumn CheckColumn = new HGUrlColumn("id", columnUrl);
            HyperGrid1.Columns.Add(CheckColumn);
            HyperGrid1.DoubleClickUrlColumn = CheckColumn;

            var ColumnObject = new HGDataColumn("address", GlobalString("@EmailAddress"));

            ColumnObject.EnableSorting("address asc", "address desc", "address asc");
            HyperGrid1.AddColumn(ColumnObject);

            var priorityColumn = new HGNumberColumn("priority", GlobalString("@MessageDeliveryPriority"));
            priorityColumn.EnableSorting("priority asc", "priority desc", "priority desc");
            HyperGrid1.AddColumn(priorityColumn);

            ColumnObject = new HGDataColumn("Description", GlobalString("@Description"));
            ColumnObject.EnableSorting("description asc", "description desc", "description asc");

            HyperGrid1.Columns.Add(ColumnObject);

            // Pressing the Delete key in the grid runs the same command as the Delete button.
            HyperGrid1.DeleteKeyCallback = btnDelete.GetJavascriptCommand();

            HyperPager1.HyperGridControl = HyperGrid1.ClientID;
            HyperPager1.CurrentPageIndex = SavedPageNum;

            var priorityOverrides = RemoteWrapper.GetPriorityOverrides(Global.CurrentUser);
            var priorityOverridesDataTable = new DataTable("PriorityOverrides");
            priorityOverridesDataTable.Columns.Add("id");
            priorityOverridesDataTable.Columns.Add("address");
            // priority is typed int so the DataView sorts it as a number, for example 10 after 9
            // rather than before it.
            priorityOverridesDataTable.Columns.Add("priority", typeof(int));
            priorityOverridesDataTable.Columns.Add("description");
            priorityOverridesDataTable.Columns.Add("rowNum");

            foreach (PriorityOverride priorityOverride in priorityOverrides)
            {
                // A blank search keeps every override. Otherwise CheckSearchMatch decides which
                // ones are kept.
                if (SearchString.Trim().Length <= 0 || CheckSearchMatch(priorityOverride))
                {
                    var r = priorityOverridesDataTable.NewRow();
                    // id holds the address, because the edit link is built from the id column.
                    r["id"] = priorityOverride.address;
                    r["address"] = priorityOverride.address;
                    r["priority"] = priorityOverride.priority;
                    r["description"] = priorityOverride.description;

                    priorityOverridesDataTable.Rows.Add(r);
                }
            }

            // Page limits are set from the filtered count, before sorting and paging.
            HyperPager1.SetupPageLimits(maxItems, priorityOverridesDataTable.Rows.Count);
            priorityOverridesDataTable.DefaultView.Sort = SortString;
            // ToTable copies the rows in the sorted view order, so the row numbers given out next
            // follow the sort.
            priorityOverridesDataTable = priorityOverridesDataTable.DefaultView.ToTable("newTable");
            for (int x = 0; x < priorityOverridesDataTable.Rows.Count; x++)
            {
                priorityOverridesDataTable.Rows[x]["rowNum"] = x;
            }
            // Shows one page by row number. For example, with SavedPageNum 2 and a page size of 25
            // the filter keeps rowNum 50 through 74.
            priorityOverridesDataTable.DefaultView.RowFilter = "rowNum >= " + SavedPageNum * maxItems + " AND rowNum < " + (SavedPageNum + 1) * maxItems;

            HyperGrid1.DataSource = priorityOverridesDataTable;
            HyperGrid1.DataBind();
        }

        /// <summary>
        /// An Address search is a case-insensitive substring match. A Priority search needs the
        /// trimmed text to parse as a whole integer equal to the override's priority, so "abc"
        /// matches nothing. Any other type matches everything.
        /// </summary>
        private bool CheckSearchMatch(PriorityOverride priorityOverride)
        {
            string lowerSearch = SearchString.Trim().ToLowerInvariant();
            int parsedInt;
            switch (SearchType)
            {
                case "Address":
                    return priorityOverride.address.ToLowerInvariant().Contains(lowerSearch);
                case "Priority":

                    parsedInt = 5;
                    if (!int.TryParse(SearchString.Trim(), out parsedInt))
                        return false;
                    else
                        return priorityOverride.priority == parsedInt;
                default:
                    break;
            }

            return true;
        }

        /// <summary>
        /// The pager's new index is saved before the rebuild, so that page is the one filtered in.
        /// </summary>
        protected void HyperGrid1_RegenerateGrid(object sender, EventArgs args)
        {
            SavedPageNum = HyperPager1.CurrentPageIndex;
            GenerateGrid();
        }


        /// <summary>
        /// Stores the new search in Session and resets to the first page, because the filtered
        /// count can fall below the old page.
        /// </summary>
        private void btnGo_Click(object sender, EventArgs e)
        {
                SearchString = txtSearchString.Text.Trim();
                SearchType = ddSearchType.SelectedValue;
                SavedPageNum = 0;
                HyperPager1.CurrentPageIndex = 0;
                GenerateGrid();
        }


        /// <summary>
        /// Only the text is cleared and the stored search type stays, but with empty text every
        /// override is shown again.
        /// </summary>
        private void btnClear_Click(object sender, EventArgs e)
        {
            SearchString = "";
            SavedPageNum = 0;
            HyperPager1.CurrentPageIndex = 0;
            GenerateGrid();
        }

        /// <summary>
        /// Each checked address is removed remotely, and then the grid is rebuilt so the removed
        /// rows disappear.
        /// </summary>
        private void btnDelete_Click(object sender, EventArgs e)
        {
            foreach (string entry in HyperGrid1.CheckedRows)
            {
                RemoteWrapper.RemovePriorityOverride(Global.CurrentUser, entry);
            }

            GenerateGrid();
        }

        /// <summary>
        /// The grid's new sort string is stored before the rebuild, so the DataView sort in
        /// GenerateGrid uses it.
        /// </summary>
        void HyperGrid1_SortChanged(object sender, HyperGrid.SortChangedEventArgs args)
        {
            SortString = args.SortString;
            GenerateGrid();
        }
    }
}
