/*
 * Lists the current user's SMTP blocked-sender items, read and written through the BlockedSenders
 * property, in a grid that links each row to frmSmtpBlockedSender.aspx by its SearchString. The
 * Add icon redirects to that page with no SearchString. Delete rebuilds the array without the
 * checked items and saves it, then the grid is regenerated from a fresh fetch. The grid is built
 * on the first request and again when HyperGrid1 raises its regenerate event.
 */
using System;
using System.Web;

using Telerik.WebControls;

using EvbeDex.ZallaLio.Remoting;
using EvbeDex.HyperControls;
using EvbeDex.Web;

namespace QualeLio.SystemAdmin
{
    public class frmSmtpBlockedSenders : QualeLio.HelperClasses.CustomPage
    {
        protected EvbeDex.Web.Controls.ButtonBarIcon AddIcon;
        protected EvbeDex.Web.Controls.ButtonBarEditIcon EditIcon;
        protected EvbeDex.Web.Controls.ButtonBarDeleteIcon DeleteIcon;
        protected EvbeDex.Web.Controls.HyperContextMenu HyperContextMenu1;

        protected System.Web.UI.UpdatePanel UP1;
        protected EvbeDex.HyperControls.HyperGrid HyperGrid1;

        protected override void OnInit(EventArgs e)
        {
            this.Load += new EventHandler(frmSmtpBlockedSenders_Load);
            base.OnInit(e);
        }

        private void frmSmtpBlockedSenders_Load(object sender, EventArgs e)
        {
            this.Title = GlobalString("@SMTPBlockedSenders");

            HyperContextMenu1.CreateMenu(HyperGrid1, null, EditIcon, DeleteIcon);

            if (!IsPostBack)
            {
                GenerateGrid();
            }
        }

        /// <summary>
        /// Nothing is cached: each get is a remote fetch and each set replaces the whole stored
        /// array.
        /// </summary>
        private EvbeDex.ZallaLio.Remoting.SmtpKillItem[] BlockedSenders
        {
            get
            {
                return QualeLio.HelperClasses.RemoteWrapper.GetSmtpKillItems(QualeLio.Global.CurrentUser);
            }
            set
            {
                QualeLio.HelperClasses.RemoteWrapper.SetSmtpKillItems(QualeLio.Global.CurrentUser, value);
            }
        }

        protected void HyperGrid1_RegenerateGrid(object sender, EventArgs args)
        {
            GenerateGrid();
        }

        public void GenerateGrid()
        {
            SetupGrid();

            SmtpKillItem[] senders = BlockedSenders;

            // The array is copied into a List only because QuickBind takes a typed list.
            System.Collections.Generic.List<SmtpKillItem> senderCollection = new System.Collections.Generic.List<SmtpKillItem>();
            foreach (SmtpKillItem item in senders) senderCollection.Add(item);
            HyperGrid1.QuickBind<SmtpKillItem>(senderCollection);
        }

        public void SetupGrid()
        {
            ShowGridFooter = true;
            HyperGrid1.Columns.Clear();

            // The {0} placeholder receives the row's SearchString, and the column is also the
            // double-click target, so double-clicking a row opens that item's edit page.
            EvbeDex.HyperControls.HGUrlColumn searchStringColumn = new HGUrlColumn("SearchString", WebPath.VirtualAppPath + "SystemAdmin/frmSmtpBlockedSender.aspx?SearchString={0}");
            HyperGrid1.Columns.Add(searchStringColumn);
            HyperGrid1.DoubleClickUrlColumn = searchStringColumn;
            // The checkbox is keyed on SearchString, so CheckedRows returns search strings, which
            // DeleteIcon_Click matches against.
            HyperGrid1.Columns.Add(new EvbeDex.HyperControls.HGCheckBoxColumn("SearchString"));
            HyperGrid1.Columns.Add(new EvbeDex.HyperControls.HGDataColumn("SearchString", PageString("SearchString")));
            HyperGrid1.Columns.Add(new EvbeDex.HyperControls.HGDataColumn("Description", GlobalString("@Description")));
        }


        protected void AddIcon_Click(object sender, EventArgs e)
        {
            Response.Redirect(WebPath.VirtualAppPath + "SystemAdmin/frmSmtpBlockedSender.aspx");
        }

        protected void EditIcon_Click(object sender, EventArgs e)
        {

        }

        /// <summary>
        /// Keeps each item whose SearchString matches no checked row. The comparison ignores case,
        /// so checking "Spam@Example" also removes "spam@example". With nothing checked, the list
        /// is saved unchanged.
        /// </summary>
        protected void DeleteIcon_Click(object sender, EventArgs e)
        {

            System.Collections.Generic.List<SmtpKillItem> items = new System.Collections.Generic.List<SmtpKillItem>();

            bool reserved;

            // BlockedSenders is fetched once here, so the loop filters a single snapshot of the
            // list.
            foreach (SmtpKillItem item in BlockedSenders)
            {
                reserved = false;
                foreach (string reservedString in HyperGrid1.CheckedRows)
                {
                    if (String.Compare(item.SearchString, reservedString, true) == 0)
                    {
                        reserved = true;
                        break;
                    }
                }
                if (!reserved)
                    items.Add(item);
            }

            // The filtered array replaces the whole stored list, and GenerateGrid then fetches it
            // again to show the result.
            BlockedSenders = items.ToArray();
            GenerateGrid();

        }
    }
}
