using System;
using System.Collections.Generic;
using System.Web;
using System.Web.UI.WebControls;
using EvbeDex.ZallaLio.Remoting;
using QualeLio.HelperClasses;

namespace QualeLio.SystemAdmin
{
	/// <summary>
	/// The message archive rules: the archiving of all domains (global settings) and each domain's rule, each
	/// opening on frmMessageArchiveRule ("domain" query value, "all" for all domains); checked domain rules are deleted.
	/// </summary>
	public class frmMessageArchiving : CustomPage
	{
		protected EvbeDex.Web.Controls.ButtonBarIcon btnAdd;
		protected EvbeDex.Web.Controls.ButtonBarDeleteIcon btnDelete;
		protected Table tblRules;

		protected override void OnInit(EventArgs e)
		{
			this.Load += new EventHandler(this.Page_Load);
			this.btnDelete.Click += new EventHandler(this.btnDelete_Click);
			base.OnInit(e);
		}

		private void Page_Load(object sender, EventArgs e)
		{
			Title = GlobalString("@MessageArchiving");
			btnAdd.NavigateURL = "frmMessageArchiveRule.aspx";

			GlobalMailSettingsData settings = RemoteWrapper.GetGlobalMailSettings(Global.CurrentUser);
			AddRow(null, GlobalString("@AllDomains"), "all", settings.archivePath, settings.archiveAllIncomingMessages, settings.archiveAllOutgoingMessages);
			foreach (MessageArchiveRule rule in RemoteWrapper.GetDomainArchiveRules(Global.CurrentUser))
				AddRow(rule.domain, rule.domain, rule.domain, rule.archivePath, rule.incoming, rule.outgoing);
		}

		private void AddRow(string checkValue, string name, string domain, string path, bool incoming, bool outgoing)
		{
			TableRow row = new TableRow();
			TableCell check = new TableCell();
			if (checkValue != null)
				check.Text = "<input type=\"checkbox\" name=\"chk\" value=\"" + HttpUtility.HtmlAttributeEncode(checkValue) + "\" />";
			row.Cells.Add(check);
			HyperLink link = new HyperLink();
			link.Text = HttpUtility.HtmlEncode(name);
			link.NavigateUrl = "frmMessageArchiveRule.aspx?domain=" + HttpUtility.UrlEncode(domain);
			TableCell nameCell = new TableCell();
			nameCell.Controls.Add(link);
			row.Cells.Add(nameCell);
			TableCell pathCell = new TableCell();
			pathCell.Text = HttpUtility.HtmlEncode(path);
			row.Cells.Add(pathCell);
			TableCell direction = new TableCell();
			direction.Text = incoming && outgoing ? "IncomingAndOutgoing" : incoming ? "Incoming" : outgoing ? "Outgoing" : "None";
			row.Cells.Add(direction);
			tblRules.Rows.Add(row);
		}

		private void btnDelete_Click(object sender, EventArgs e)
		{
			List<string> checkedDomains = new List<string>((Request.Form["chk"] ?? "").Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries));
			List<MessageArchiveRule> rules = new List<MessageArchiveRule>();
			foreach (MessageArchiveRule rule in RemoteWrapper.GetDomainArchiveRules(Global.CurrentUser))
				if (!checkedDomains.Contains(rule.domain))
					rules.Add(rule);
			RemoteWrapper.SetDomainArchiveRules(Global.CurrentUser, rules.ToArray());
			Response.Redirect("frmMessageArchiving.aspx");
		}
	}
}
