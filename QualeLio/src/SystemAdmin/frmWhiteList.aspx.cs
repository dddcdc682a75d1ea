/*
 * Lists every address whitelisted on at least one service and lets the admin delete them. FillGrid
 * reads the IP access lists of four service types from the remote wrapper, merges them by trimmed,
 * case-insensitive address into one BlacklistItem per address with a state for each service, and
 * binds the whitelisted ones to HyperGrid1 in sorted order. The Delete button removes the
 * whitelist entry for each checked row from all four lists, then rebuilds the grid. Each row links
 * to the shared add/edit page with the address URL-encoded in the query string.
 */
using System;
using System.Collections;
using System.Collections.Specialized;
using System.Data;
using System.Web;
using System.Web.UI.WebControls;
using SmarterMail = EvbeDex.ZallaLio;

namespace QualeLio.SystemAdmin
{
	public class frmWhiteList : HelperClasses.CustomPage
	{
        protected EvbeDex.Web.Controls.ButtonBarIcon AddWhiteIPImageButton;
        protected EvbeDex.Web.Controls.ButtonBarEditIcon btnEdit;
        protected EvbeDex.Web.Controls.ButtonBarDeleteIcon btnDelete;
        protected EvbeDex.Web.Controls.HyperContextMenu HyperContextMenu1;
        protected System.Web.UI.UpdatePanel UpdatePanel1;
        protected EvbeDex.HyperControls.HyperGrid HyperGrid1;

        /// <summary>
        /// In-memory merge of one address across services; each per-service field starts as Normal
        /// and FillGrid changes it to Blacklist or Whitelist.
        /// </summary>
        protected class BlacklistItem
        {
            
            public enum ItemTypes : int { IP = 0, IPRange = 1, Sender = 2 };
            public enum EntryType : int { Blacklist = 0, Whitelist = 1, Normal = 2 };
            /// <summary>
            /// Maps an entry type to its display label; Normal, and any value besides Blacklist and
            /// Whitelist, gives "-".
            /// </summary>
            public string GetEntryTypeString(EntryType t)
            {
                switch (t)
                {
                    case EntryType.Blacklist:
                        return "DENY";
                    case EntryType.Whitelist:
                        return "PERMIT";
                    default:
                        return "-";
                }
            }

            public ItemTypes ItemType;
            public string Item = "";
            public string Description = "";
            public bool BypassSMTPAuth;
            /// <summary>
            /// Normal means the address does not appear in that service's list.
            /// </summary>
            public EntryType SMTP = EntryType.Normal, POP = EntryType.Normal, IMAP = EntryType.Normal, GreyList = EntryType.Normal;

        }
        /// <summary>
        /// Raises the <see cref="E:System.Web.UI.Control.Init"/> event.
        /// </summary>
        /// <param name="e">An <see cref="T:System.EventArgs"/> object that contains the event data.</param>
        protected override void OnInit(EventArgs e)
        {

            // Only the Delete click is attached here; it must be wired before base.OnInit so
            // postback events reach it.
            this.btnDelete.Click += new System.EventHandler(this.btnDelete_Click);
            base.OnInit(e);
        }

		protected void Page_Load(object sender, System.EventArgs e)
		{
            // The context menu is built on every request, postbacks included, and offers the edit
            // and delete buttons on grid rows.
            HyperContextMenu1.CreateMenu(HyperGrid1, null, new object[] { btnEdit, btnDelete });
            Title = GlobalString("@Whitelist");

            if (!IsPostBack)
            {
                // The grid is filled only on the first GET; the delete handler refills it itself
                // after changing the lists.
                FillGrid();
            }
		}

        
        private void btnDelete_Click(object sender, System.EventArgs e)
        {
            // CheckedRows yields the uid value of each checked row, which is the address as
            // stored, without the display spacing added to the Item column.
            foreach (string sitem in HyperGrid1.CheckedRows)
            {
            
                RemoveWhitelist(sitem, SmarterMail.Remoting.ServerType.Smtp);
                RemoveWhitelist(sitem, SmarterMail.Remoting.ServerType.POP3);
                RemoveWhitelist(sitem, SmarterMail.Remoting.ServerType.IMAP);

                // Also clears the address from the list that FillGrid shows in the GreyList
                // column.
                RemoveWhitelist(sitem, SmarterMail.Remoting.ServerType.PGRY);
            }
            FillGrid();

        }


        /// <summary>
        /// Fetches one service's list and copies every entry except those matching both the address
        /// (compared exactly) and the type, then writes back only if something was dropped.
        /// Example: [A white, A black, B white] with A and WhiteList leaves [A black, B white]; the
        /// count goes from 3 to 2, so the list is saved.
        /// </summary>
        private void RemoveBlackWhitelistItem(string itemval, SmarterMail.Remoting.ServerType st, SmarterMail.Remoting.IPAccessDataType dt)
        {
            //remove whitelist item from all lists...
            SmarterMail.Remoting.IPAccessData[] ips = HelperClasses.RemoteWrapper.GetIpAccess(Global.CurrentUser, st);
            System.Collections.ArrayList newips = new System.Collections.ArrayList(ips.Length);

            foreach (EvbeDex.ZallaLio.Remoting.IPAccessData  ip in ips)
            {
                if (ip.address != itemval || ip.type != dt)
                {
                    newips.Add(ip);
                }
            }

            // An unchanged count means nothing matched, and the remote write is skipped.
            if (newips.Count != ips.Length)
            {
                ips = (SmarterMail.Remoting.IPAccessData[])newips.ToArray(typeof(SmarterMail.Remoting.IPAccessData));
                HelperClasses.RemoteWrapper.SetIpAccess(Global.CurrentUser, ips, st);
            }
        }
        private void RemoveBlacklist(string itemval, SmarterMail.Remoting.ServerType st)
        {
            // Wrappers that fix the entry type, so callers pass only the address and service.
            RemoveBlackWhitelistItem(itemval, st, SmarterMail.Remoting.IPAccessDataType.BlackList);
        }
        private void RemoveWhitelist(string itemval, SmarterMail.Remoting.ServerType st)
        {
            RemoveBlackWhitelistItem(itemval, st, SmarterMail.Remoting.IPAccessDataType.WhiteList);
        }

        /// <summary>
        /// Fills the grid with the whitelisted addresses of all services.
        /// </summary>
        public void FillGrid()
        {
            // Keys are trimmed addresses in a case-insensitive table, so entries differing only in
            // case or surrounding spaces merge into one item.
            Hashtable items = CollectionsUtil.CreateCaseInsensitiveHashtable(); 

            // The greylist service is read first. Whichever list first contains an address sets
            // that item's type, description and stored Item text.
            SmarterMail.Remoting.IPAccessData[] gw = HelperClasses.RemoteWrapper.GetIpAccess(Global.CurrentUser, SmarterMail.Remoting.ServerType.PGRY);
            foreach (SmarterMail.Remoting.IPAccessData ip in gw)
            {
                object obj = items[ip.address.Trim()];
                BlacklistItem item;
                if (obj == null)
                {
                    //make new blacklist entry
                    item = new BlacklistItem();
                    if (ip.address.IndexOf('-') != -1)
                    {
                        item.ItemType = BlacklistItem.ItemTypes.IPRange;
                    }
                    else
                    {
                        item.ItemType = BlacklistItem.ItemTypes.IP;
                    }

                    item.Item = ip.address;
                    item.Description = ip.description;
                    items[ip.address.Trim()] = item;
                }
                else
                {
                    item = (BlacklistItem)obj;
                }
                // Whitelist wins: a blacklist entry never downgrades a service already marked
                // Whitelist, while any type other than BlackList counts as a whitelist entry.
                if (ip.type == SmarterMail.Remoting.IPAccessDataType.BlackList)
                {
                    if (item.GreyList != BlacklistItem.EntryType.Whitelist)
                    {
                        item.GreyList = BlacklistItem.EntryType.Blacklist;
                    }
                }
                else
                {
                    item.GreyList = BlacklistItem.EntryType.Whitelist;
                }
            }

            // Same merge as above, recorded in the SMTP field.
            SmarterMail.Remoting.IPAccessData[] smtp = HelperClasses.RemoteWrapper.GetIpAccess(Global.CurrentUser, SmarterMail.Remoting.ServerType.Smtp);
            foreach (SmarterMail.Remoting.IPAccessData ip in smtp)
            {
                object obj = items[ip.address.Trim()];
                BlacklistItem item;
                if (obj == null)
                {
                    //make new blacklist entry
                    item = new BlacklistItem();
                    if (ip.address.IndexOf('-') != -1)
                    {
                        item.ItemType = BlacklistItem.ItemTypes.IPRange;
                    }
                    else
                    {
                        item.ItemType = BlacklistItem.ItemTypes.IP;
                    }

                    item.Item = ip.address;
                    item.Description = ip.description;
                    items[ip.address.Trim()] = item;
                }
                else
                {
                    item = (BlacklistItem)obj;
                }
                if (ip.type == SmarterMail.Remoting.IPAccessDataType.BlackList)
                {
                    if (item.SMTP != BlacklistItem.EntryType.Whitelist)
                    {
                        item.SMTP = BlacklistItem.EntryType.Blacklist;
                    }
                }
                else
                {
                    item.SMTP = BlacklistItem.EntryType.Whitelist;
                }
            }

            // Same merge again, recorded in the POP field.
            SmarterMail.Remoting.IPAccessData[] pop = HelperClasses.RemoteWrapper.GetIpAccess(Global.CurrentUser, SmarterMail.Remoting.ServerType.POP3);
            foreach (SmarterMail.Remoting.IPAccessData ip in pop)
            {
                object obj = items[ip.address.Trim()];
                BlacklistItem item;
                if (obj == null)
                {
                    //make new blacklist entry
                    item = new BlacklistItem();
                    if (ip.address.IndexOf('-') != -1)
                    {
                        item.ItemType = BlacklistItem.ItemTypes.IPRange;
                    }
                    else
                    {
                        item.ItemType = BlacklistItem.ItemTypes.IP;
                    }

                    item.Item = ip.address;
                    item.Description = ip.description;
                    items[ip.address.Trim()] = item;
                }
                else
                {
                    item = (BlacklistItem)obj;
                }
                if (ip.type == SmarterMail.Remoting.IPAccessDataType.BlackList)
                {
                    if (item.POP != BlacklistItem.EntryType.Whitelist)
                    {
                        item.POP = BlacklistItem.EntryType.Blacklist;
                    }
                }
                else
                {
                    item.POP = BlacklistItem.EntryType.Whitelist;
                }
            }

            // Same merge again, recorded in the IMAP field.
            SmarterMail.Remoting.IPAccessData[] imap = HelperClasses.RemoteWrapper.GetIpAccess(Global.CurrentUser, SmarterMail.Remoting.ServerType.IMAP);
            foreach (SmarterMail.Remoting.IPAccessData ip in imap)
            {
                object obj = items[ip.address.Trim()];
                BlacklistItem item;
                if (obj == null)
                {
                    //make new blacklist entry
                    item = new BlacklistItem();
                    if (ip.address.IndexOf('-') != -1)
                    {
                        item.ItemType = BlacklistItem.ItemTypes.IPRange;
                    }
                    else
                    {
                        item.ItemType = BlacklistItem.ItemTypes.IP;
                    }

                    item.Item = ip.address;
                    item.Description = ip.description;
                    items[ip.address.Trim()] = item;
                }
                else
                {
                    item = (BlacklistItem)obj;
                }
                if (ip.type == SmarterMail.Remoting.IPAccessDataType.BlackList)
                {
                    if (item.IMAP != BlacklistItem.EntryType.Whitelist)
                    {
                        item.IMAP = BlacklistItem.EntryType.Blacklist;
                    }
                }
                else
                {
                    item.IMAP = BlacklistItem.EntryType.Whitelist;
                }
            }

            // The table holds one row per displayed address; uid keeps the raw address for the
            // checkbox column and deletion, while Item carries the display text.
            System.Data.DataTable dt = new System.Data.DataTable();
            dt.Columns.Add("img");
            dt.Columns.Add("ItemType");	//IP, IPRange, or Sender
            dt.Columns.Add("Item");
            dt.Columns.Add("Description");
            dt.Columns.Add("uid");
            dt.Columns.Add("SMTP");
            dt.Columns.Add("POP");
            dt.Columns.Add("IMAP");
            dt.Columns.Add("GreyList");
            dt.Columns.Add("BypassSMTP");
            dt.Columns.Add("editURL");
            dt.Columns.Add("deleteURL");
            dt.Columns.Add("deleteLink");
            

            // colurl is the first grid column and the double-click target. Columns are cleared
            // before being added, so repeated fills do not stack them.
            EvbeDex.HyperControls.HGUrlColumn colurl = new EvbeDex.HyperControls.HGUrlColumn("editURL");
            HyperGrid1.Columns.Clear();
            HyperGrid1.Columns.Add(colurl);
            HyperGrid1.Columns.Add(new EvbeDex.HyperControls.HGCheckBoxColumn("uid"));
            HyperGrid1.Columns.Add(new EvbeDex.HyperControls.HGDataColumn("Item", GlobalString("@IPs")));
            EvbeDex.HyperControls.HGDataColumn col = new EvbeDex.HyperControls.HGDataColumn("SMTP", GlobalString("@SMTP"));
            col.HorizontalAlign = HorizontalAlign.Center;
            HyperGrid1.Columns.Add(col);
            col = new EvbeDex.HyperControls.HGDataColumn("POP", GlobalString("@POP"));
            col.HorizontalAlign = HorizontalAlign.Center;
            HyperGrid1.Columns.Add(col);
            col = new EvbeDex.HyperControls.HGDataColumn("IMAP", GlobalString("@IMAP"));
            col.HorizontalAlign = HorizontalAlign.Center;
            HyperGrid1.Columns.Add(col);
            col = new EvbeDex.HyperControls.HGDataColumn("GreyList", GlobalString("@DisableGreylisting"));
            col.HorizontalAlign = HorizontalAlign.Center;
            HyperGrid1.Columns.Add(col);
            HyperGrid1.Columns.Add(new EvbeDex.HyperControls.HGDataColumn("Description", GlobalString("@Description")));
            HyperGrid1.Columns.Add(new EvbeDex.HyperControls.HGUrlColumn("editURL"));
            HyperGrid1.DoubleClickUrlColumn = colurl;
            // Pressing Delete in the grid runs the same client command as the delete button.
            HyperGrid1.DeleteKeyCallback = this.btnDelete.GetJavascriptCommand();
            HyperGrid1.Columns[0].HorizontalAlign = HorizontalAlign.Center;
            

            ArrayList keys = new ArrayList(items.Keys);
            keys.Sort();
            foreach (string k in keys)
            {
                BlacklistItem item = (BlacklistItem)items[k];

                DataRow dr = dt.NewRow();
                dr["uid"] = item.Item;
                if (item.ItemType == BlacklistItem.ItemTypes.IP)
                {
                    dr["img"] = SkinImages + "Misc/IP.gif";
                }
                else if (item.ItemType == BlacklistItem.ItemTypes.IPRange)
                {
                    dr["img"] = SkinImages + "Misc/IPRange.gif";
                }
                else if (item.ItemType == BlacklistItem.ItemTypes.Sender)
                {
                    dr["img"] = SkinImages + "Misc/UserGreen.gif";
                }
                dr["ItemType"] = item.ItemType.ToString();
                // Spaces around the hyphen are display only; uid and the links keep the original
                // address.
                dr["Item"] = item.Item.Replace("-", " - ");
                dr["Description"] = item.Description;
                if (item.SMTP == BlacklistItem.EntryType.Whitelist)
                {
                    dr["SMTP"] = "Yes";
                }
                else
                {
                    dr["SMTP"] = "No";
                }
                if (item.POP == BlacklistItem.EntryType.Whitelist)
                {
                    dr["POP"] = "Yes";
                }
                else
                {
                    dr["POP"] = "No";
                }
                if (item.IMAP == BlacklistItem.EntryType.Whitelist)
                {
                    dr["IMAP"] = "Yes";
                }
                else
                {
                    dr["IMAP"] = "No";
                }
                if (item.BypassSMTPAuth == true)
                {
                    dr["BypassSMTP"] = "Bypass";
                }
                else
                {
                    dr["BypassSMTP"] = "-";
                }
                if (item.GreyList == BlacklistItem.EntryType.Whitelist)
                {
                    dr["GreyList"] = "Yes";
                }
                else
                {
                    dr["GreyList"] = "No";
                }

                // The address is URL-encoded so range hyphens and any other characters survive the
                // query string.
                dr["editURL"] = "frmBlackListAdd.aspx?edit=whitelist&item=" + HttpUtility.UrlEncode(item.Item);
                dr["deleteURL"] = "frmBlackListAdd.aspx?del=whitelist&item=" + HttpUtility.UrlEncode(item.Item);
                dr["deleteLink"] = String.Format("<a href='frmBlackList.aspx?del=whitelist&item={0}'>{1}</a>", HttpUtility.UrlEncode(item.Item), GlobalString("@Delete"));

                // Only addresses whitelisted on at least one service get a row; blacklist-only
                // addresses are merged above but dropped here.
                if (item.SMTP == BlacklistItem.EntryType.Whitelist
                    || item.POP == BlacklistItem.EntryType.Whitelist
                    || item.IMAP == BlacklistItem.EntryType.Whitelist
                    || item.GreyList == BlacklistItem.EntryType.Whitelist)
                {
                    dt.Rows.Add(dr);
                }
            }
            HyperGrid1.DataSource = dt;
            // Binding replaces the grid's previous rows with the rebuilt table.
            HyperGrid1.DataBind();
        }

	}
}
