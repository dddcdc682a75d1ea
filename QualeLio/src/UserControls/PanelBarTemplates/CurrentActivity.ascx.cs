/*
 * User control that fetches the system admin's quick statistics and has MiniReport write the
 * current-activity HTML into a literal.
 */
using System;
using System.Text;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;

using QualeLio.UserControls;
using QualeLio.HelperClasses;
using static EvbeDex.Web.ChartHelper;
using EvbeDex.ZallaLio.Remoting;

namespace QualeLio.UserControls.PanelBarTemplates
{
	/// <summary>
	/// Summary description for CurrentActivity.
	/// </summary>
	public class CurrentActivity : System.Web.UI.UserControl
	{
		#region Page Modifications
		protected Literal litReport;
		#endregion

		protected override void OnInit(EventArgs e)
		{
			this.Load+=new EventHandler(CurrentActivity_Load);
			base.OnInit (e);
		}
	
		private void CurrentActivity_Load(object sender, EventArgs e)
		{
			MiniReport mini = new MiniReport();
			StringBuilder outHtml = new StringBuilder();
			// Any failure while collecting or building is swallowed, and whatever HTML was already
			// appended, possibly none, is still shown.
			try
			{
				SystemAdminQuickStats data = QuickStatsCollector.GetSystemAdminQuickStats(Global.CurrentUser);
				mini.BuildCurrentActivity(outHtml, data);
			}
			catch {}
			litReport.Text = outHtml.ToString();
		}
	}
}
