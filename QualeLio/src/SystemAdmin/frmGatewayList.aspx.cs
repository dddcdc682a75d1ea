/*
 * Builds an admin grid of gateway servers from two remote calls, one for the gateway list and one
 * for per-gateway spool statistics, and removes the gateways the user checks. Page_Load rebuilds
 * the context menu on every request but fills the grid only on the first one. After that, only the
 * delete handler reloads the grid, once all its removals are done. LoadGatewayList rebuilds the
 * grid columns from scratch, indexes the statistics by normalized guid, then adds one row per
 * gateway with its status icon, SmarterMail flag and spool count.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Web;
using System.Web.SessionState;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using Telerik.WebControls;
using EvbeDex.ZallaLio.Remoting;
using EvbeDex.Web.Controls;

using QualeLio.HelperClasses;
namespace QualeLio.SystemAdmin
{
    /// <summary>
    /// Lists gateway servers with an enabled/disabled icon, a SmarterMail flag and a spool count,
    /// and deletes checked gateways.
    /// </summary>
    public class frmGatewayList : CustomPage
    {
        #region Controls
        protected ButtonBarIcon AddGatewayImageButton;
        protected ButtonBarEditIcon btnEdit;
        protected ButtonBarDeleteIcon btnDelete;
        protected HyperContextMenu HyperContextMenu1;
        protected System.Web.UI.UpdatePanel UpdatePanel1;
        protected EvbeDex.HyperControls.HyperGrid HyperGrid1;
        #endregion Controls

        #region Object Events
        /// <summary>
        /// The load and delete handlers are attached before base.OnInit runs, so both are in place
        /// for the load and postback events later in the request.
        /// </summary>
        override protected void OnInit(EventArgs e)
        {
            this.Load += new EventHandler(this.Page_Load);
            this.btnDelete.Click += new EventHandler(this.btnDelete_Click);
            base.OnInit(e);
        }
        #endregion Object Events

        #region Control Events

        /// <summary>
        /// Each checked gateway is removed by its own remote call, and the grid is reloaded once at
        /// the end.
        /// </summary>
        private void btnDelete_Click(object sender, System.EventArgs e)
        {
            // The checkbox column is bound to the guid field in LoadGatewayList, so each checked
            // value is a gateway guid that can be passed straight to RemoveGateway.
            foreach (string guid in HyperGrid1.CheckedRows)
            {
                RemoteWrapper.RemoveGateway(Global.CurrentUser, guid);
            }

            // The grid is rebuilt from the server list after the removals, so the deleted gateways
            // disappear in the same postback.
            LoadGatewayList();
        }
        protected void Page_Load(object sender, System.EventArgs e)
        {
            this.Title = GlobalString("@GatewayServers");
            // LoadGatewayList builds the menu again, so a first request builds it twice.
            HyperContextMenu1.CreateMenu(HyperGrid1, null, btnEdit, btnDelete);
            // On postbacks the grid is not refilled here, and only the delete handler reloads it.
            if (!IsPostBack)
            {
                LoadGatewayList();
            }
        }
        #endregion Control Events

        #region Methods

        void LoadGatewayList()
        {
            DataTable dt = new System.Data.DataTable();
            dt.Columns.Add("editURL");
            dt.Columns.Add("imgLink");
            dt.Columns.Add("guid");
            dt.Columns.Add("gatewayAddress");
            dt.Columns.Add("deleteLink");
            // This column holds localized Yes or No text for display, not a boolean.
            dt.Columns.Add("isSmarterMailGateway");
            dt.Columns.Add("gatewaySpoolCount");

            HyperContextMenu1.CreateMenu(HyperGrid1, null, btnEdit, btnDelete);
            HyperGrid1.Columns.Clear();
            // This column comes first, at index 0, and its guid values are what CheckedRows
            // returns to the delete handler.
            HyperGrid1.Columns.Add(new EvbeDex.HyperControls.HGCheckBoxColumn("guid"));
            HyperGrid1.Columns.Add(new EvbeDex.HyperControls.HGImageColumn("imgLink", "{0}"));
            // Columns[1] and Columns[5] below are positional and depend on the order columns are
            // added here.
            HyperGrid1.Columns[1].CssClass = "SmallImage";
            HyperGrid1.Columns.Add(new EvbeDex.HyperControls.HGDataColumn("gatewayAddress", GlobalString("@ServerAddress")));
            EvbeDex.HyperControls.HGDataColumn sameServerColumn = new EvbeDex.HyperControls.HGDataColumn("isSmarterMailGateway", GlobalString("@SmarterMailGateway"));
            sameServerColumn.HorizontalAlign = HorizontalAlign.Center;
            HyperGrid1.Columns.Add(sameServerColumn);
            EvbeDex.HyperControls.HGDataColumn spoolCountColumn = new EvbeDex.HyperControls.HGDataColumn("gatewaySpoolCount", GlobalString("@SpoolCount"));
            spoolCountColumn.HorizontalAlign = HorizontalAlign.Center;
            HyperGrid1.Columns.Add(spoolCountColumn);
            HyperGrid1.Columns.Add(new EvbeDex.HyperControls.HGUrlColumn("editUrl"));
            // Index 5 is the URL column added just above. The order is checkbox 0, image 1,
            // address 2, SmarterMail 3, spool 4, URL 5, so inserting a column earlier would shift
            // this index.
            HyperGrid1.DoubleClickUrlColumn = HyperGrid1.Columns[5] as EvbeDex.HyperControls.HGUrlColumn;
            // Pressing Delete in the grid runs the same client command as the delete button, which
            // ends in btnDelete_Click.
            HyperGrid1.DeleteKeyCallback = btnDelete.GetJavascriptCommand();

            Gateway[] rules = RemoteWrapper.GetGatewayList(Global.CurrentUser);
            // The statistics come from a separate call and need not cover every gateway. Gateways
            // without an entry are handled in the row loop.
            GatewayStats[] stats = RemoteWrapper.GetGatewaySpoolCounts(Global.CurrentUser);
            // Stats are keyed by trimmed, lower-cased guid so the lookup below ignores case and
            // spacing. Two stats whose guids normalize to the same key make Add throw.
            Dictionary<string, GatewayStats> statsDictionary = new Dictionary<string,GatewayStats>();
            foreach (GatewayStats stat in stats)
            {
                statsDictionary.Add(stat.guid.Trim().ToLowerInvariant(), stat);
            }

            // The DataTable is bound by reference, so rows added after this point still appear at
            // DataBind.
            HyperGrid1.DataSource = dt;
            foreach (Gateway rule in rules)
            {
                string displayString = rule.address;
                // Enabled gateways get the green icon and their plain address. The branch below
                // switches disabled ones to red.
                string imgLinkString = SkinImages + "Misc/Green.gif";

                if (!rule.enabled)
                {
                    // A disabled gateway's address is followed by a red, localized "disabled" note
                    // as inline HTML, so this cell carries markup and not just the address.
                    displayString = string.Format("{0} {1}", rule.address, "  <font class=DataGridRed>(" + GlobalString("@ItemDisabled") + ")</font>");
                    imgLinkString = SkinImages + "Misc/Red.gif";
                }

                DataRow ndr = dt.NewRow();

                ndr["guid"] = rule.guid;
                // Double-clicking a row follows this link to the edit page, carrying the gateway
                // guid.
                ndr["editURL"] = string.Format("frmGateway.aspx?guid={0}", rule.guid);
                ndr["imgLink"] = imgLinkString;
                ndr["gatewayAddress"] = displayString;
                ndr["deleteLink"] = string.Format("<a href=\"frmGatewayList.aspx?del={0}\">{1}</a>", rule.guid, GlobalString("@delete"));
                // A spool count is shown only for SmarterMail gateways whose stats were fetched
                // successfully. A non-SmarterMail gateway, missing stats or a failed fetch all
                // show "-".
                if (rule.isZallaLioServer)
                {
                    // The guid is normalized the same way as the dictionary keys, so a guid that
                    // differs only in case or surrounding spaces still finds its statistics.
                    string guid = rule.guid.Trim().ToLowerInvariant();
                    if (statsDictionary.ContainsKey(guid))
                    {
                        GatewayStats stat = statsDictionary[guid];
                        if (stat.successfullyRetrievedStats)
                        {
                            ndr["gatewaySpoolCount"] = stat.spoolCount.ToString();
                        }
                        else
                        {
                            ndr["gatewaySpoolCount"] = "-";
                        }
                    }
                    else
                    {
                        ndr["gatewaySpoolCount"] = "-";
                    }

                    ndr["isSmarterMailGateway"] = GlobalString("@Yes");
                }
                else
                {
                    ndr["gatewaySpoolCount"] = "-";
                    ndr["isSmarterMailGateway"] = GlobalString("@No");
                }

                dt.Rows.Add(ndr);
            }

            // Binding happens once, after every row is added. With no gateways the grid binds an
            // empty table.
            HyperGrid1.DataBind();

        }
        #endregion Methods
    }
}
