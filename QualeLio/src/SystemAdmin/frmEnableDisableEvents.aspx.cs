/*
 * Builds a table of event checkboxes for each event category, plus a dropdown for picking which
 * category's table is shown. The categories and their events come from remote calls on every load.
 * The first category's table is visible and its client id is kept in shownTable; each later table
 * is hidden with an inline style. Dropdown values are built with the client prefix so that each
 * one can be matched to a table's client id.
 */
using System;
using System.Collections.Generic;
using System.Web;
using System.Web.SessionState;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using EvbeDex.ZallaLio;
using EvbeDex.Web;
using EvbeDex.Common;
using QualeLio.HelperClasses;
using Telerik.WebControls;
using EvbeDex.Web.Controls;
using System.Web.UI.WebControls.WebParts;
using EvbeDex.ZallaLio.Remoting;
using EvbeDex.Events;

namespace QualeLio.SystemAdmin
{
	public class frmEnableDisableEvents : CustomPage
	{
		protected EvbeDex.Web.Controls.ButtonBarIcon btnSave;
		protected EvbeDex.Web.Controls.GlobalizedLabel Globalizedlabel7;
		protected System.Web.UI.WebControls.DropDownList ddCategories;
		protected System.Web.UI.HtmlControls.HtmlGenericControl TableContainer;
		private string prefix; 
		private string prefixClient;
		public string shownTable = "";
		
        protected void Page_Load(object sender, System.EventArgs e)
		{
			Title = GlobalString("@ManageEvents");
			
			// The prefix is whatever comes before the control's own ID in its full name. For a
			// UniqueID of "ctl00$Main$ddCategories" it is "ctl00$Main$", and prefixClient, cut the
			// same way from the ClientID, is "ctl00_Main_".
			prefix = ddCategories.UniqueID.Substring(0, ddCategories.UniqueID.IndexOf(ddCategories.ID));
			prefixClient = ddCategories.ClientID.Substring(0, ddCategories.ClientID.IndexOf(ddCategories.ID));

			// Tables are built on every load so that the checkboxes exist on postback; the
			// dropdown items are added only on the first load.
			{
				List<String> categories = RemoteWrapper.GetEventCategories(Global.CurrentUser, Global.CurrentUser.domain, true, true, true);
				if(!Page.IsPostBack)
					ddCategories.ClearSelection();

				bool first = true;

				foreach(string category in categories)
				{
					if(!Page.IsPostBack)
						ddCategories.Items.Add(new ListItem(GlobalString(category), prefixClient + "tbl" + category.Replace("@", "")));
					if(first)
						shownTable = prefixClient + "tbl" + category.Replace("@", "");
					Table tbl = new Table();
					tbl.ID = "tbl" + category.Replace("@", "");
					tbl.CssClass = "TabStripContent";
					if (!first)
						tbl.Attributes["style"] = "display:none";

					List<EvbeDex.Events.Event> categoryEvents = RemoteWrapper.GetEventsByCategory(Global.CurrentUser, Global.CurrentUser.domain, category);
					foreach (EvbeDex.Events.Event ev in categoryEvents)
					{
						TableRow tr = new TableRow();
						TableCell td = new TableCell();
						td.CssClass = "SettingsLabel";
						td.Text = "&nbsp;";
						tr.Cells.Add(td);

						TableCell td2 = new TableCell();
						td2.CssClass = "SettingsSetting";
						CheckBox cb = new CheckBox();
						cb.Text = GlobalString(ev.NameResourceId);
						// The tables are not naming containers, so these IDs must be unique across
						// all categories, not only within one table.
						cb.ID = "event_" + ev.EventId;
						td2.Controls.Add(cb);

						tr.Cells.Add(td2);
						tbl.Rows.Add(tr);
					}

					TableContainer.Controls.Add(tbl);

					first = false;
				}
			}
		}
	}
}
