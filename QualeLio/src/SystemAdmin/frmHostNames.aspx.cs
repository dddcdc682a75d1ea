/*
 * Shows the system's IP-to-hostname mappings in a grid and deletes the checked ones. Each mapping
 * is stored as an "ip=hostname" string in the global mail settings. LoadIPHostnames splits each
 * string into display columns and uses the whole string as the row key. Deleting reads fresh
 * settings, removes the checked keys, saves, and then rebinds the grid from that same settings
 * object.
 */
using System;
using System.ComponentModel;
using System.Web;
using System.Web.SessionState;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using EvbeDex.Web.Controls;
using QualeLio.HelperClasses;
using Telerik.WebControls;
using System.Data;
using EvbeDex.Web;
using EvbeDex.ZallaLio.Remoting;

namespace QualeLio.SystemAdmin
{
	public class frmHostNames : CustomPage
	{
		protected EvbeDex.Web.Controls.ButtonBarIcon AddTextImageButton;
		protected EvbeDex.Web.Controls.ButtonBarDeleteIcon btnDelete;
		protected EvbeDex.Web.Controls.HyperContextMenu HyperContextMenu1;
		protected EvbeDex.HyperControls.HyperGrid HyperGrid1;
		protected System.Web.UI.UpdatePanel UpdatePanel1;

        #region " Web Form Designer Generated Code "
        protected override void OnInit(EventArgs e)
        {
            //
            // CODEGEN: This call is required by the ASP.NET Web Form Designer.
            //
            this.btnDelete.Click += new System.EventHandler(this.btnDelete_Click);
            base.OnInit(e);
        }

        #endregion

        protected void Page_Load(object sender, System.EventArgs e)
		{
			Title = GlobalString("@Hostnames");

		    HyperContextMenu1.CreateMenu(HyperGrid1, null, btnDelete);

			if(!IsPostBack)
			{
				GlobalMailSettingsData mailSettings = RemoteWrapper.GetGlobalMailSettings(Global.CurrentUser);
				this.LoadIPHostnames(mailSettings);
			}
		}

		private void LoadIPHostnames(GlobalMailSettingsData settings)
		{
		    HyperGrid1.Columns.Clear();
		    HyperGrid1.Columns.Add(new EvbeDex.HyperControls.HGCheckBoxColumn("guid"));
		    HyperGrid1.Columns.Add(new EvbeDex.HyperControls.HGDataColumn("IP", GlobalString("@IPAddress")));
            HyperGrid1.Columns.Add(new EvbeDex.HyperControls.HGDataColumn("Hostname", GlobalString("@HostName")));
		    HyperGrid1.DeleteKeyCallback = btnDelete.GetJavascriptCommand();
		    
		    DataTable tempTable = new DataTable();
			tempTable.Columns.Add("IP");
			tempTable.Columns.Add("Hostname");
			tempTable.Columns.Add("deleteLink");
			tempTable.Columns.Add("guid");

			DataRow tempRow;

			foreach(string map in settings.ipHostnameMaps)
			{
				try
				{
					tempRow = tempTable.NewRow();

					// "x=y" gives IP "x" and hostname "y". "a=b=c" gives hostname "b" and drops
					// the rest. A string with no '=' throws on mapArray[1] and is skipped by the
					// catch below.
					string[] mapArray = map.Split('=');
					string ip = mapArray[0], hostname = mapArray[1];

					// The whole map string is the checkbox key, and btnDelete_Click passes it to
					// Remove, so a row is removed only when its stored string matches exactly.
					tempRow["guid"] = map;
					tempRow["IP"] = ip;
					tempRow["Hostname"] = hostname;
					tempRow["deleteLink"] = "<a href=\"frmProtocolSettings.aspx?delete=" + map + "\">" + GlobalString("@Delete") + "</a>";

					tempTable.Rows.Add(tempRow);
				}
				catch { } // Just continue on to skip rows that aren't matching the pattern
			}

			HyperGrid1.DataSource = tempTable;
			HyperGrid1.DataBind();
		}

		protected void btnDelete_Click(object sender, EventArgs e)
		{
			// The settings are read fresh here instead of reusing the ones from the first load, so
			// changes made to the global settings since then are kept when this saves.
			GlobalMailSettingsData settings = RemoteWrapper.GetGlobalMailSettings(Global.CurrentUser);
			
			foreach(string cb in HyperGrid1.CheckedRows)
				settings.ipHostnameMaps.Remove(cb);

			RemoteWrapper.SetGlobalMailSettings(Global.CurrentUser, settings);
			this.LoadIPHostnames(settings);
		}
	}
}
