using System;
using System.Collections.Generic;
using System.Web;
using System.Web.UI.WebControls;
using EvbeDex.Events;
using QualeLio.HelperClasses;

namespace QualeLio.Main.Alerts
{
	/// <summary>
	/// The event hooks (alerts) of the user, of the user's domain ("level=domain", domain admins) or of the system
	/// ("level=system", admins), of one event group ("bygroup") or category ("bycat") when given; the panel bar
	/// and frmAlert link here. Each hook opens on frmAlert; checked ones are deleted.
	/// </summary>
	public class frmAlerts : CustomPage
	{
		protected EvbeDex.Web.Controls.ButtonBarIcon btnAdd;
		protected EvbeDex.Web.Controls.ButtonBarDeleteIcon btnDelete;
		protected Table tblAlerts;

		private string queryStringText = "";

		protected override void OnInit(EventArgs e)
		{
			this.Load += new EventHandler(this.Page_Load);
			this.btnDelete.Click += new EventHandler(this.btnDelete_Click);
			base.OnInit(e);
		}

		/// <summary>
		/// The owner of the level's hooks, as frmAlert saves them: "" for the system, the domain, or the address.
		/// </summary>
		private string Owner
		{
			get
			{
				if (Request.QueryString["level"] == "system" && Global.CurrentAdmin != null)
					return "";
				if (Request.QueryString["level"] == "domain" && Global.CurrentUser.securityFlags.IsDomainAdmin)
					return Global.CurrentUser.domain;
				return Global.CurrentUser.EmailAddress;
			}
		}

		private void Page_Load(object sender, EventArgs e)
		{
			Title = GlobalString("@Events");
			string owner = Owner;
			queryStringText = owner == "" ? "?level=system" : (owner.Contains("@") ? "?level=user" : "?level=domain");
			string byGroup = Request.QueryString["bygroup"];
			string byCat = Request.QueryString["bycat"];
			if (!string.IsNullOrEmpty(byGroup))
				queryStringText += "&bygroup=" + byGroup;
			if (!string.IsNullOrEmpty(byCat))
				queryStringText += "&bycat=" + byCat;
			btnAdd.NavigateURL = "frmAlert.aspx" + queryStringText;

			Dictionary<int, Event> events = RemoteWrapper.GetEventList(Global.CurrentUser);
			foreach (EventHook hook in RemoteWrapper.GetEventHooksByOwner(Global.CurrentUser, owner))
			{
				Event evt;
				events.TryGetValue(hook.EventGuid, out evt);
				if (!string.IsNullOrEmpty(byGroup) && hook.EventGroup != byGroup)
					continue;
				if (!string.IsNullOrEmpty(byCat) && (evt == null || evt.CategoryResourceId != byCat))
					continue;

				TableRow row = new TableRow();
				TableCell check = new TableCell();
				check.Text = "<input type=\"checkbox\" name=\"chk\" value=\"" + HttpUtility.HtmlAttributeEncode(hook.Guid) + "\" />";
				row.Cells.Add(check);
				HyperLink link = new HyperLink();
				link.Text = HttpUtility.HtmlEncode(hook.Name);
				link.NavigateUrl = "frmAlert.aspx" + queryStringText + "&edit=" + HttpUtility.UrlEncode(hook.Guid);
				TableCell name = new TableCell();
				name.Controls.Add(link);
				row.Cells.Add(name);
				TableCell type = new TableCell();
				type.Text = HttpUtility.HtmlEncode(evt != null ? GlobalString(evt.NameResourceId) : "");
				row.Cells.Add(type);
				TableCell group = new TableCell();
				group.Text = HttpUtility.HtmlEncode(hook.EventGroup.StartsWith("@") ? GlobalString(hook.EventGroup) : hook.EventGroup);
				row.Cells.Add(group);
				tblAlerts.Rows.Add(row);
			}
		}

		private void btnDelete_Click(object sender, EventArgs e)
		{
			foreach (string guid in (Request.Form["chk"] ?? "").Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries))
				RemoteWrapper.RemoveEventHook(Global.CurrentUser, guid);
			Response.Redirect("frmAlerts.aspx" + queryStringText);
		}
	}
}
