using System;
using System.Data;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using QualeLio.HelperClasses;
using EvbeDex.Web;
using EvbeDex.ZallaLio.Remoting;

namespace QualeLio.SystemAdmin.Reports
{
    using EvbeDex.Web.Controls;
    using QualeLio.UserControls;

    /// <summary>
	/// This page provides the user interface to add, edit, and remove email reports.
	/// </summary>
	public class frmEmailReports : CustomPage
	{
		protected SkinTextImageButton AddReportImageButton;
		protected HoverGrid HoverGridResults;

		protected override void OnInit(EventArgs e)
		{
			this.Load += new System.EventHandler(this.frmReports_Load);
			base.OnInit(e);
		}

		/// <summary>
		/// If a delete command is issued first with the session's delete token, the report and all setings
		/// associated with the report are deleted.
		/// </summary>
		private void frmReports_Load(object sender, EventArgs e)
		{
			SetLinks();
			if (!IsPostBack)
			{
				//check for delete command
				if (Request.QueryString["del"] != null && Request.QueryString["del"] != "")
				{
					string guid = Request.QueryString["del"];
					if (Request.QueryString["tok"] == GetDeleteToken("frmEmailReports"))
						RemoteWrapper.RemoveEmailReport(QualeLio.Global.CurrentUser, guid);
					Response.Redirect("frmEmailReports.aspx"); //This refreshes the page without the del request, as it would otherwise resubmit
					return;
				}
				//no command has been issued, thus show the grid
				BuildGrid();
			}
		}

		/// <summary>
		/// Produces the DataGrid used on the page.
		/// </summary>
		private void BuildGrid()
		{
			DataTable dt = new DataTable();
			dt.Columns.Add("editURL");
			dt.Columns.Add("report");
			dt.Columns.Add("email");
			dt.Columns.Add("deleteLink");
			HoverGridResults.DataSource = dt;

			EmailReport[] reports = RemoteWrapper.GetEmailReports(QualeLio.Global.CurrentUser);
			foreach (EmailReport report in reports)
			{
				DataRow dr = dt.NewRow();
				dr["editURL"] = string.Format("frmEmailReport.aspx?edit={0}", report.id);
				dr["report"] = report.name;
				dr["deleteLink"] = string.Format("<a href=\"frmEmailReports.aspx?del={0}&amp;tok={2}\">{1}</a>", report.id, GlobalString("@delete"), GetDeleteToken("frmEmailReports"));
				dr["email"] = report.sendTo;
				dt.Rows.Add(dr);
			}

			try
			{
				HoverGridResults.DataBind();
			}
			catch
			{
				HoverGridResults.CurrentPageIndex = 0;
				HoverGridResults.DataBind();
			}
		}

		/// <summary>
		/// Sets the links for the page, such as headers
		/// </summary>
		private void SetLinks()
		{
			// DataGrid Columns
			HoverGridResults.Columns[0].HeaderText = GlobalString("@Report");
			HoverGridResults.Columns[1].HeaderText = PageString("SendTo");
			HoverGridResults.Columns[2].HeaderText = "";
			HoverGridResults.Columns[3].HeaderText = "";
		}
	}
}
