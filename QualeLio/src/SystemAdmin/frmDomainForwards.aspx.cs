/*
 * Lists, creates, edits and deletes domain forwarding blocks through RemoteWrapper calls made as
 * the current user; each block pairs a target address with a set of domains and a greylist-bypass
 * flag. On the first request the page hides the form, then opens it when the query string carries
 * "add" or "edit". With "edit" it also fills the fields from the stored block. It then binds the
 * grid. Saving checks "edit" in the query string again to choose between merging into a block by
 * target (AddBlock) and replacing a block's domains (EditBlock), then returns to the list. Delete
 * removes every checked grid row by block ID before rebuilding the list.
 */
using System;
using System.Collections;
using System.Collections.Specialized;
using System.Data;
using EvbeDex.Web.Controls;
using EvbeDex.HyperControls;
using QualeLio.HelperClasses;
using System.Text;
using EvbeDex.ZallaLio.Remoting;

namespace QualeLio.SystemAdmin
{
	public class frmDomainForwards : CustomPage
	{
        protected System.Web.UI.HtmlControls.HtmlGenericControl divView;
        protected ButtonBarIcon AddServerButton;
        protected ButtonBarEditIcon btnEdit;
        protected ButtonBarDeleteIcon btnDelete;
        protected System.Web.UI.HtmlControls.HtmlGenericControl divAdd;
        protected ButtonBarIcon SaveTextImageButton;
        protected System.Web.UI.HtmlControls.HtmlGenericControl divAdd2;
        protected ButtonBarIcon CancelTextImageButton;
        protected EvbeDex.Web.Controls.HyperContextMenu HyperContextMenu1;
        protected System.Web.UI.UpdatePanel UpdatePanel1;
        protected EvbeDex.HyperControls.HyperGrid HyperGrid1;
        protected System.Web.UI.HtmlControls.HtmlTable tblAdd;
        protected EvbeDex.Web.Controls.GlobalizedLabel Globalizedlabel1;
        protected System.Web.UI.WebControls.TextBox TargetBox;
        protected EvbeDex.Web.Controls.GlobalizedCheckbox chkBypassGreylist;
        protected EvbeDex.Web.Controls.GlobalizedLabel Globalizedlabel4;
        protected EvbeDex.Web.Controls.GlobalizedLabel Globalizedlabel2;
        protected System.Web.UI.WebControls.TextBox DomainsList;
        protected System.Web.UI.UpdatePanel UpdatePanel2;
        protected System.Web.UI.WebControls.Label lblTotalCount;

        #region Constructor
        /// <summary>
        /// Load and the delete click are wired before base.OnInit so both handlers are attached for
        /// every request, postbacks included.
        /// </summary>
        protected override void OnInit(EventArgs e)
        {
            Load += new EventHandler(this.frmDomainForwards_Load);
            btnDelete.Click += new EventHandler(this.btnDelete_Click);
            base.OnInit(e);
        }
        #endregion

        #region Events
        /// <summary>
        /// Each checked row's key is the "uid" column value, which LoadList fills with the block
        /// ID, so int.Parse turns it back into the ID RemoveBlock expects.
        /// </summary>
        private void btnDelete_Click(object sender, EventArgs e)
        {
            foreach (string s in HyperGrid1.CheckedRows)
            {
                RemoveBlock(int.Parse(s));
            }

            LoadList();
        }

        private void frmDomainForwards_Load(object sender, EventArgs e)
        {
            // The context menu is built on every request, postbacks included, because this call
            // sits outside the IsPostBack check.
            HyperContextMenu1.CreateMenu(HyperGrid1, null, btnEdit, btnDelete);

            if (!IsPostBack)
            {
                // HideForm runs first so the list view is the default. A later AddIfRequested or
                // EditIfRequested can then switch the panels to the form.
                HideForm();
                AddIfRequested();
                EditIfRequested();
                LoadList();
            }
        }
        #endregion

        #region Methods
        /// <summary>
        /// Any exception from the remote delete is discarded, so one failing ID does not stop the
        /// loop in btnDelete_Click from removing the rest.
        /// </summary>
        public void RemoveBlock(int blockID)
        {
            try
            {
                RemoteWrapper.DeleteDomainForwardingBlock(Global.CurrentUser, blockID);
            }
            catch { }
        }

        /// <summary>
        /// Only an exact, case-sensitive match on the target address counts as an existing block.
        /// If several blocks share that target, the last one enumerated is the one merged into.
        /// </summary>
        public void AddBlock(string target, string[] domains)
        {
            DomainForwardingData blocks = RemoteWrapper.GetDomainForwarding(Global.CurrentUser, true);
            ArrayList alBlocks = new ArrayList();
            DomainForwardingBlockData existingBlock = null;
            foreach (DomainForwardingBlockData b in blocks.blocks)
            {
                alBlocks.Add(b);
                if (b.targetAddress == target)
                {
                    existingBlock = b;
                }
            }

            if (existingBlock == null)
            {
                //Create new block if doesn't already exist
                ArrayList al = new ArrayList();
                foreach (string x in domains)
                {
                    // Splitting "a.com\r\nb.com" on the separators yields "a.com", "" and "b.com",
                    // so this filter drops the empty piece before the block is created.
                    if (x.Trim().Length > 0)
                    {
                        al.Add(x.Trim());
                    }
                }

                RemoteWrapper.AddDomainForwardingBlock(Global.CurrentUser, target, (string[]) al.ToArray(typeof(string)), chkBypassGreylist.Checked);
            }
            else
            {
                //Add domains to existing block if it already exists
                Hashtable ht = CollectionsUtil.CreateCaseInsensitiveHashtable();
                foreach (string x in existingBlock.domains)
                {
                    ht[x.Trim()] = 1;
                }

                foreach (string x in domains)
                {
                    ht[x.Trim()] = 1;
                }


                ArrayList al = new ArrayList();
                foreach (string x in ht.Keys)
                {
                    // Blank keys made from empty split pieces are dropped here, after merging,
                    // because the table above accepts them.
                    if (x.Trim().Length > 0)
                    {
                        al.Add(x);
                    }
                }
                existingBlock.domains = (string[])al.ToArray(typeof(string));
                
                //Save back to remote
                RemoteWrapper.SetDomainForwardingBlock(Global.CurrentUser, existingBlock.blockID, existingBlock.targetAddress, existingBlock.domains, chkBypassGreylist.Checked);
            }
        }

        /// <summary>
        /// Unlike AddBlock, the stored domain list is replaced rather than merged. It is
        /// deduplicated case-insensitively, and blank pieces are dropped the same way.
        /// </summary>
        public void EditBlock(int blockID, string target, string[] domains)
        {
            DomainForwardingBlockData block = RemoteWrapper.GetDomainForwardingBlock(Global.CurrentUser, blockID);
            block.targetAddress = target;

            Hashtable ht = CollectionsUtil.CreateCaseInsensitiveHashtable();
            foreach (string x in domains)
            {
                ht[x.Trim()] = 1;
            }

            ArrayList al = new ArrayList();
            foreach (string x in ht.Keys)
            {
                if (x.Trim().Length > 0)
                {
                    al.Add(x);
                }
            }
            block.domains = (string[])al.ToArray(typeof(string));

            //Save back to remote
            RemoteWrapper.SetDomainForwardingBlock(Global.CurrentUser, block.blockID, block.targetAddress, block.domains, chkBypassGreylist.Checked);
        }

        /// <summary>
        /// Any non-empty "add" value opens an empty form. Save then takes the add path, since
        /// "edit" is absent.
        /// </summary>
        public void AddIfRequested()
        {
            string a = Request.QueryString["add"];
            if (a == null || a == "")
            {
                return; //Not requested
            }

            ShowForm();
        }

        public void EditIfRequested()
        {
            string a = Request.QueryString["edit"];
            if (a == null || a == "")
            {
                return; //Not requested
            }

            try
            {
                // A non-numeric ID or a failed lookup is caught below. The form still opens, with
                // whatever fields were filled before the failure.
                DomainForwardingBlockData block = RemoteWrapper.GetDomainForwardingBlock(Global.CurrentUser, int.Parse(a));
                TargetBox.Text = block.targetAddress;

                StringBuilder sb = new StringBuilder();
                foreach (string x in block.domains)
                {
                    // Domains are written one per line with "\r\n", which the save handler splits
                    // back apart.
                    sb.AppendFormat("{0}\r\n", x);
                }
                DomainsList.Text = sb.ToString();
                chkBypassGreylist.Checked = block.bypassGreylist;
            }
            catch { }

            ShowForm();
        }
        #endregion

        #region HyperGridStuff
        /// <summary>
        /// The grid columns are cleared and rebuilt each time, so calling this again after a save
        /// or delete does not add duplicate columns.
        /// </summary>
        private void LoadList()
        {
            try
            {
                HyperContextMenu1.CreateMenu(HyperGrid1, null, btnEdit, btnDelete);

                HyperGrid1.Columns.Clear();

                HGCheckBoxColumn checkColumn = new HGCheckBoxColumn("uid");
                HyperGrid1.Columns.Add(checkColumn);

                HyperGrid1.Columns.Add(new HGDataColumn("Item", GlobalString("@IPAddress")));

                HyperGrid1.Columns.Add(new HGDataColumn("DomainsToForward", PageString("DomainsToForward")));

                HGUrlColumn urlColumn = new HGUrlColumn("editUrl");
                HyperGrid1.Columns.Add(urlColumn);
                HyperGrid1.DoubleClickUrlColumn = urlColumn;

                HyperGrid1.DeleteKeyCallback = btnDelete.GetJavascriptCommand();

                DomainForwardingData data = RemoteWrapper.GetDomainForwarding(Global.CurrentUser, true);

                DataTable dt = new DataTable();
                dt.Columns.Add("img");
                dt.Columns.Add("Item");
                dt.Columns.Add("DomainsToForward");
                dt.Columns.Add("deletelink");
                dt.Columns.Add("editURL");
                dt.Columns.Add("uid");

                foreach (DomainForwardingBlockData block in data.blocks)
                {
                    string domains = "";
                    // The domains column shows the single domain when there is exactly one, a
                    // localized "multiple" text when there are more, and stays empty when there
                    // are none.
                    if (block.domains.Length == 1)
                    {
                        domains = block.domains[0];
                    }
                    else if (block.domains.Length > 1)
                    {
                        domains = GlobalString("@Multiple");
                    }

                    DataRow dr = dt.NewRow();
                    dr["img"] = SkinImages + "Misc/IP.gif";
                    dr["Item"] = block.targetAddress;
                    dr["DomainsToForward"] = domains;
                    dr["uid"] = block.blockID;
                    dr["deletelink"] = string.Format("<a href='frmDomainForwards.aspx?del={0}'>{1}</a>", block.blockID, GlobalString("@Delete"));
                    // Double-clicking a row follows this URL and reloads the page with "edit" set,
                    // which is what EditIfRequested reads.
                    dr["editURL"] = string.Format("frmDomainForwards.aspx?edit={0}", block.blockID);
                    dt.Rows.Add(dr);
                }
                // The count comes from the rows built above, so it equals the number of blocks
                // returned.
                lblTotalCount.Text = string.Format(PageString("NumForwards"), dt.Rows.Count);

                HyperGrid1.DataSource = dt;
                HyperGrid1.DataBind();
            }
            catch
            {
                ResultFailure = PageString("ErrorFailedToLoad");
            }
        }
        #endregion 

        #region Actions
        protected void SaveTextImageButton_Click(object sender, EventArgs e)
        {
            // Only the target is required. An empty domain list passes and, on the add path,
            // creates a block with no domains.
            if (TargetBox.Text.Trim().Length == 0)
            {
                ResultFailure = PageString("ErrorNoTarget");
                return;
            }
            else
            {
                string a = Request.QueryString["edit"];
                if (a == null || a == "")
                {
                    // Carriage return, newline, semicolon and comma are all treated as separators,
                    // so domains can be pasted in any of those forms.
                    AddBlock(TargetBox.Text, DomainsList.Text.Split("\r\n;,".ToCharArray()));
                }
                else
                {
                    //Current is EDIT mode
                    EditBlock(int.Parse(a), TargetBox.Text, DomainsList.Text.Split("\r\n;,".ToCharArray()));
                }
            }
            HideForm();
            LoadList();
        }
        #endregion

        #region UIStuff
        /// <summary>
        /// ShowForm and HideForm set the same panels to opposite states. A panel changed in one
        /// needs the matching change in the other.
        /// </summary>
        private void ShowForm()
        {
            ShowGridFooter = false;
            divAdd2.Visible = true;
            divAdd.Visible = true;
            divView.Visible = false;
            tblAdd.Visible = true;
            HyperGrid1.Visible = false;
        }

        private void HideForm()
        {
            ShowGridFooter = true;
            divAdd2.Visible = false;
            divAdd.Visible = false;
            divView.Visible = true;
            tblAdd.Visible = false;
            HyperGrid1.Visible = true;
        }
        #endregion
    }
}
