/*
 * Creates or edits a saved report made of up to three charts, one per tab. The query string picks
 * the mode: "new" starts blank, "edit" loads the report with the guid it carries, and any other
 * request returns to the report list. On save, each of the three ReportItem controls fills the
 * same ReportingReport, which is then added or updated remotely before redirecting to the list.
 */
using System;
using System.Web;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using EvbeDex.ZallaLio;
using EvbeDex.ZallaLio.Remoting;
using QualeLio.HelperClasses;

namespace QualeLio.SystemAdmin.Reports
{
	public class frmReport : CustomPage
	{
		#region Web Controls
		protected QualeLio.UserControls.SkinTextImageButton SaveImageButton;
		protected QualeLio.UserControls.SkinTextImageButton CancelImageButton;
		protected Telerik.WebControls.RadTabStrip TabStrip;
		protected Telerik.WebControls.Tab Tab1;
		protected Telerik.WebControls.Tab Tab2;
		protected Telerik.WebControls.Tab Tab3;
		protected Telerik.WebControls.RadMultiPage MP1;
		protected Telerik.WebControls.PageView Chart1;
		protected EvbeDex.Web.Controls.GlobalizedLabel Globalizedlabel5;
		protected System.Web.UI.WebControls.TextBox txtReportName;
		protected QualeLio.UserControls.ReportItem rc1;
		protected Telerik.WebControls.PageView Chart2;
		protected QualeLio.UserControls.ReportItem rc2;
		protected Telerik.WebControls.PageView Chart3;
		protected QualeLio.UserControls.ReportItem rc3;
		#endregion
		
		#region General Page Events
		protected override void OnInit(EventArgs e)
		{
			this.SaveImageButton.Click += new EventHandler(this.SaveImageButton_Click);
			this.Load += new EventHandler(this.frmReport_Load);

			base.OnInit(e);
		}
		#endregion

		#region Local user functions
		private void SaveImageButton_Click(object sender, EventArgs e)
		{
			// An empty name stops the save; a name of only spaces passes.
			if (this.txtReportName.Text == "")
			{
				this.ResultFailure = PageString("ErrorName");
				return;
			}


			ReportingReport report = new ReportingReport();
			report.name = this.txtReportName.Text;
			// A fresh 32-hex-digit guid without hyphens is assigned; in edit mode it is replaced
			// below by the query-string guid so the update targets the existing report.
			report.guid = Guid.NewGuid().ToString("n");

			// Controls are asked in order and the first to return false stops the save, naming its
			// chart number; an empty chart list afterwards is reported separately.
			if (!rc1.GetReport(report))
			{
				this.ResultFailure = string.Format(PageString("ErrorChartName"), "1");
				return;
			}
			if (!rc2.GetReport(report))
			{
				this.ResultFailure = string.Format(PageString("ErrorChartName"), "2");
				return;
			}
			if (!rc3.GetReport(report))
			{
				this.ResultFailure = string.Format(PageString("ErrorChartName"), "3");
				return;
			}

			if (report.charts.Count == 0)
			{
				this.ResultFailure = PageString("ErrorNoChart");
				return;
			}

			// "new" wins when both keys are present; with neither, nothing is saved but the
			// redirect still happens.
			if (Request.QueryString["new"] != null)
				RemoteWrapper.AddReport(Global.CurrentUser, report);
			else if (Request.QueryString["edit"] != null)
			{
				report.guid = Request.QueryString["edit"];
				RemoteWrapper.UpdateReport(Global.CurrentUser, report);
			}

			Response.Redirect("frmReports.aspx");
		}

		private void frmReport_Load(object sender, System.EventArgs e)
		{
			// Tabs are localized on every request, postbacks included.
			QualeLio.HelperClasses.RadTabStripHelper.LocalizeTabs(TabStrip, MP1, this);
			SetLinks();		
			
			if (!IsPostBack)
			{
				// Setup runs only on the first load and before SetReport, so each control is
				// prepared before a stored chart is applied.
				this.rc1.Setup();
				this.rc2.Setup();
				this.rc3.Setup();

				if (Request.QueryString["new"] != null)
				{
					//Do nothing
				}
				else if (Request.QueryString["edit"] != null)
				{
					string guid = Request.QueryString["edit"];

					ReportingReport report = RemoteWrapper.GetReport(Global.CurrentUser, guid);

					this.txtReportName.Text = report.name;

					// Stored charts fill the tabs in order; any beyond the third are not shown.
					if (report.charts.Count>0)
						this.rc1.SetReport(report.charts[0]);
					if (report.charts.Count>1)
						this.rc2.SetReport(report.charts[1]);
					if (report.charts.Count>2)
						this.rc3.SetReport(report.charts[2]);
				}
				else
					Response.Redirect("frmReports.aspx");
			}
		}

		#endregion

		private void SetLinks()
		{}
	}
}
