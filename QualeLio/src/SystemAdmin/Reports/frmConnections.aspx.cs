/*
 * Shows a grid of the server's current network connections for the protocol chosen by the mode
 * query value. GenerateGrid sets up the columns and table, and LoadConnections fetches each
 * protocol's connections remotely. GetDataTable then folds them into one dictionary keyed by name,
 * port and SSL flag, so identical endpoints across protocols add up to a single row. The grid is
 * built on the first request and rebuilt whenever the report button is clicked, and the context
 * menu is bound to the grid and the blacklist button.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using EvbeDex.HyperControls;
using EvbeDex.ZallaLio.Remoting;
using EvbeDex.Web;

namespace QualeLio.SystemAdmin.Reports
{
    public partial class frmConnections : HelperClasses.CustomPage
    {
        private void Page_Load(object sender, EventArgs e)
        {
            this.Title = GlobalString("@CurrentConnections");

            HyperContextMenu1.CreateMenu(HyperGrid1, null, btnBlacklist);

            if(!IsPostBack)
                GenerateGrid();
        }

        protected override void OnInit(EventArgs e)
        {
            GetReportButton.Click += new EventHandler(GetReportButton_Click);
            // Page_Load is private and runs only through this manual subscription.
            this.Load += new EventHandler(Page_Load);
            base.OnInit(e);
        }

        private void GetReportButton_Click(object sender, EventArgs e)
        {
            GenerateGrid();
        }

        private void GenerateGrid()
        {
            HyperGrid1.Columns.Clear();
            HyperGrid1.AddColumn(new HGCheckBoxColumn("ip"));
            HyperGrid1.AddColumn(new HGDataColumn("ip", GlobalString("@IPAddress")));
            HyperGrid1.AddColumn(new HGNumberColumn("port", GlobalString("@Port")));
            HyperGrid1.AddColumn(new HGNumberColumn("count", GlobalString("@Connections")));
            HyperGrid1.AddColumn(new HGDataColumn("ssl", GlobalString("@SSL") + "/" + GlobalString("@TLS"))).HorizontalAlign = System.Web.UI.WebControls.HorizontalAlign.Center;

            DataTable data = new DataTable("data");
            data.Columns.Add("ip", typeof(string));
            data.Columns.Add("port", typeof(int));
            data.Columns.Add("ssl", typeof(string));
            data.Columns.Add("count", typeof(int));

            Dictionary<string, int> dict = new Dictionary<string, int>();

            // The mode value must be present. "all" merges SMTP, IMAP, POP and LDAP, and any
            // unrecognized value falls back to SMTP.
            switch (Request.QueryString["mode"].ToLowerInvariant())
            {
                case "imap":
                    LoadConnections(ServerType.Imap, dict);
                    break;
                case "pop":
                    LoadConnections(ServerType.Pop, dict);
                    break;
                case "ldap":
                    LoadConnections(ServerType.LDAP, dict);
                    break;
                case "all":
                    LoadConnections(ServerType.Smtp, dict);
                    LoadConnections(ServerType.Imap, dict);
                    LoadConnections(ServerType.Pop, dict);
                    LoadConnections(ServerType.LDAP, dict);
                    break;
                default:
                    LoadConnections(ServerType.Smtp, dict);
                    break;
            }

            foreach (string key in dict.Keys)
            {
                DataRow dr = data.NewRow();
                // Parts are taken from the end because the name may itself contain colons;
                // "::1:25:False" gives ip "::1", port "25" and SSL flag "False".
                string[] values = key.Split(':');
                dr["ip"] = string.Join(":", values, 0, values.Length - 2);
                dr["port"] = values[values.Length - 2];
                dr["ssl"] = values[values.Length - 1].EqualsInvariant("true") ? GlobalString("@Yes") : GlobalString("@No");
                // The count is the sum over every protocol loaded for this key.
                dr["count"] = dict[key];
                data.Rows.Add(dr);
            }

            HyperGrid1.DataSource = data;
            HyperGrid1.DataBind();
        }

        private void LoadConnections(ServerType type, Dictionary<string, int> dict)
        {
            // Starts empty so a failed remote call adds no rows for that protocol instead of
            // failing the page.
            ServerConnection[] infos = new ServerConnection[0];
            try
            {
                infos = HelperClasses.RemoteWrapper.GetConnections(Global.CurrentUser, type);
            }
            catch
            {
            }
            GetDataTable(infos, dict);
        }

        private void GetDataTable(ServerConnection[] info, Dictionary<string, int> dict)
        {
            foreach (ServerConnection sc in info)
            {
                // The key shape "name:port:True/False" must match the parsing in GenerateGrid.
                string key = sc.connectedName + ":" + sc.port + ":" + sc.isSSL.ToString();
                if (dict.ContainsKey(key))
                {
                    dict[key] += sc.count;
                }
                else
                    dict[key] = sc.count;
            }
        }
    }
}
