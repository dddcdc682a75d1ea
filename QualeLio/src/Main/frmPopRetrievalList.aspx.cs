/*
 * Shows the current user's POP retrieval accounts in a grid and lets the user delete the checked
 * ones. Page_Load builds the context menu on every request but fills the grid only on the first
 * request. LoadPopRetrievalList fetches the accounts through RemoteWrapper, copies them into a
 * DataTable and binds it. DeleteIcon_Click removes each checked account and then calls
 * LoadPopRetrievalList again, so the grid shows what remains on the server.
 */
using System;
using System.Linq;
using EvbeDex.ZallaLio.Remoting;
using System.Data;
using EvbeDex.HyperControls;
using QualeLio.HelperClasses;
using EvbeDex.Web.Controls;
using Telerik.WebControls;

namespace QualeLio.Main
{
    public class frmPopRetrievalList : QualeLio.HelperClasses.CustomPage
    {
        protected ButtonBarIcon AddPopRetrievalImageButton;
        protected ButtonBarEditIcon EditIcon;
        protected ButtonBarDeleteIcon DeleteIcon;
        protected HyperContextMenu HyperContextMenu1;
        protected System.Web.UI.UpdatePanel UP1;
        protected HyperGrid HyperGrid1;

        protected override void OnInit(EventArgs e)
        {
            DeleteIcon.Click += DeleteIcon_Click;
            InitializeComponent();
            base.OnInit(e);
        }

        /// <summary>
        /// Each checked value comes from the checkbox column bound to "guid" and is passed as the
        /// account id. With nothing checked, no removal is made but the grid is still reloaded.
        /// </summary>
        private void DeleteIcon_Click(object sender, EventArgs e)
        {
            // Loop through each guid that is checked in the delete list
            foreach (string guid in HyperGrid1.CheckedRows)
            {
                // Delete the pop account
                RemoteWrapper.RemoveUsersPopAccount(Global.CurrentUser, Global.CurrentUser.EmailAddress, guid);
            }

            // Reload the list
            LoadPopRetrievalList();
        }

        private void InitializeComponent()
        {
            this.Load += Page_Load;
        }
        protected void Page_Load(object sender, EventArgs e)
        {
            Title = GlobalString("@PopRetrieval");

            HyperContextMenu1.CreateMenu(HyperGrid1, null, EditIcon, DeleteIcon);

            // If this is not a post back of any kind, perform page init
            if (IsPostBack == false)
            {
                LoadPopRetrievalList();
            }
        }

        /// <summary>
        /// Loads the pop retrieval list.
        /// </summary>
        private void LoadPopRetrievalList()
        {
            // Create a table to load data from...
            DataTable tbl = new DataTable();
            tbl.Columns.Add("guid");
            tbl.Columns.Add("serverName");
            tbl.Columns.Add("userName");
            tbl.Columns.Add("folder");

            // Define our columns
            HyperGrid1.Columns.Clear();
            // This method also runs after deletes, so the columns are cleared first to avoid
            // adding them twice. The checkbox column keyed on guid supplies the values that
            // DeleteIcon_Click reads.
            HyperGrid1.AddColumn(new HGCheckBoxColumn("guid"));
            HyperGrid1.AddColumn(new HGDataColumn("serverName", GlobalString("@ServerAddress")));
            HyperGrid1.AddColumn(new HGDataColumn("userName", GlobalString("@User")));
            HyperGrid1.AddColumn(new HGDataColumn("folder", GlobalString("Main.frmPopRetrievalSettings_DownloadToFolder")));
            // Double-clicking a row opens the settings page with that row's guid put into {0}; a
            // guid of abc opens frmPopRetrievalSettings.aspx?guid=abc.
            HyperGrid1.DoubleClickUrlColumn = (HGUrlColumn)HyperGrid1.AddColumn(new HGUrlColumn("guid",
                "frmPopRetrievalSettings.aspx?guid={0}"));
            // Pressing the delete key in the grid runs the delete icon's own client command.
            HyperGrid1.DeleteKeyCallback = DeleteIcon.GetJavascriptCommand();
                       
            // Read in the list of pop accounts
            PopAccount[] accProps = RemoteWrapper.GetUsersPopAccounts(Global.CurrentUser, Global.CurrentUser.EmailAddress);

            // Add elements to the table...
            foreach (PopAccount pop in accProps)
            {
                // All four columns are untyped strings, and one row is added per account in the
                // order returned; an empty array binds an empty grid.
                DataRow tblRow = tbl.NewRow();
                tblRow["guid"] = pop.guid;
                tblRow["serverName"] = pop.server;
                tblRow["userName"] = pop.userName;
                tblRow["folder"] = pop.downloadToFolder;
                tbl.Rows.Add(tblRow);
            }

            // Bind
            HyperGrid1.DataSource = tbl;
            HyperGrid1.DataBind();
        }
    }
}
