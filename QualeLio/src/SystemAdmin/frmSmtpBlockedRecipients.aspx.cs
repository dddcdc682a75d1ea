/*
 * Shows the current user's forwarding blacklist, stored remotely, as a grid whose URL, checkbox
 * and text columns all carry the same entry value. Row links and the Add button lead to a
 * single-entry page, while Delete removes every checked entry and writes the remaining list back.
 * Each read or write of BlockedSenders is a separate remote call, and GenerateGrid must run after
 * any change so the grid matches the stored list.
 */
using System;
using System.Web;
using System.Collections.Generic;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using Telerik.WebControls;
using EvbeDex.Web;
using EvbeDex.Web.Controls;
using EvbeDex.HyperControls;
using QualeLio.HelperClasses;


namespace QualeLio.SystemAdmin {
    public class frmSmtpBlockedRecipients : CustomPage
    {
        protected ButtonBarIcon AddIcon;
        protected ButtonBarEditIcon EditIcon;
        protected ButtonBarDeleteIcon DeleteIcon;
        protected HyperContextMenu HyperContextMenu1;
        protected UpdatePanel UP1;
        protected global::EvbeDex.HyperControls.HyperGrid HyperGrid1;

        override protected void OnInit(EventArgs e)
        {
            // Registered before base.OnInit so the handler is attached when Load fires.
            this.Load += new EventHandler(this.frmSmtpBlockedRecipients_Load);
            base.OnInit(e);
        }

        private void frmSmtpBlockedRecipients_Load(object sender, EventArgs e)
        {
            this.Title = GlobalString("@ForwardingBlacklist");

            // The context menu is rebuilt on every request, postbacks included, and GenerateGrid
            // rebuilds it again.
            HyperContextMenu1.CreateMenu(
                HyperGrid1, null, EditIcon, DeleteIcon);
            // On postbacks the grid is rebuilt only through RegenerateGrid or after a delete.
            if (!IsPostBack)
            {
                GenerateGrid();
            }
        }

        /// <summary>
        /// Wraps each blacklist string in an object so grid columns can reach it by the property
        /// name DomainName.
        /// </summary>
        class blockedSender
        {
            string domainName;
            public blockedSender(string name)
            {
                domainName = name;
            }
            public string DomainName
            {
                get { return domainName; }
                set { domainName = value; }
            }
        }


        /// <summary>
        /// Gets or sets blocked senders
        /// </summary>
        private string[] BlockedSenders
        {
            // No caching: every read fetches the list again, and every assignment replaces the
            // whole stored list.
            get
            {
                return RemoteWrapper.GetForwardBlackList(Global.CurrentUser);
            }
            set
            {
                string[] list = value;
                RemoteWrapper.SetForwardBlackList(Global.CurrentUser, list);
            }
        }        

        protected void HyperGrid1_RegenerateGrid(object sender, EventArgs args)
        {
            GenerateGrid();
        }

        /// <summary>
        /// Generates the grid
        /// </summary>
        public void GenerateGrid()
        {
            HyperContextMenu1.CreateMenu(
                HyperGrid1, null, EditIcon, DeleteIcon);
            SetupGrid();
            string[] list = BlockedSenders;
            
            List<blockedSender> senders = new List<blockedSender>();
            foreach (string addr in list) 
            {
                senders.Add(new blockedSender(addr));
            }
            
            HyperGrid1.QuickBind<blockedSender>(senders);
        }

        /// <summary>
        /// Sets up the grid
        /// </summary>
        public void SetupGrid()
        {
            ShowGridFooter = true;
            HyperGrid1.Columns.Clear();
            // The {0} placeholder takes each row's DomainName, so an entry "example.com" links to
            // the edit page with DomainName=example.com.
            HGUrlColumn ugc = new HGUrlColumn("DomainName", WebPath.VirtualAppPath + "SystemAdmin/frmSmtpBlockedRecipient.aspx?DomainName={0}");
            HyperGrid1.Columns.Add(ugc);
            HyperGrid1.DoubleClickUrlColumn = ugc;
            // The checkbox column is keyed on DomainName, so CheckedRows returns entry values that
            // DeleteIcon_Click compares against.
            HyperGrid1.Columns.Add(new HGCheckBoxColumn("DomainName"));
            HyperGrid1.Columns.Add(new HGDataColumn("DomainName", GlobalString("@DomainName")));
        }

        protected void AddIcon_Click(object sender, EventArgs e)
        {
            // No DomainName is passed here, unlike the row links, so the entry page opens without
            // an existing entry.
            Response.Redirect(WebPath.VirtualAppPath + "SystemAdmin/frmSmtpBlockedRecipient.aspx");
        }

        protected void EditIcon_Click(object sender, EventArgs e)
        {

        }

        /// <summary>
        /// Keeps each stored entry that matches no checked row, ignoring case: stored {"a.com",
        /// "B.com"} with "b.com" checked leaves {"a.com"}, and duplicates of a checked value are
        /// all removed.
        /// </summary>
        protected void DeleteIcon_Click(object sender, EventArgs e)
        {
            List<string> senders = new List<string>();
            bool exists;
            foreach (string blockedAddress in BlockedSenders) 
            {
                exists = false;
                foreach (string checkedSender in HyperGrid1.CheckedRows) 
                {
                    if (String.Compare(blockedAddress,checkedSender,true)==0) 
                    {
                        exists = true;
                        break;
                    }
                }
                if (!exists) 
                {
                    senders.Add(blockedAddress);
                }
            }
            // The filtered list replaces the stored one in a single remote write, then the grid is
            // rebuilt from a fresh read.
            BlockedSenders = senders.ToArray();
            GenerateGrid();
        }
    }
}
