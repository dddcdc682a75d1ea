/*
 * A panel bar template that renders a hard-drive usage mini report for the current user into a
 * literal. Statistics come from QuickStatsCollector and are formatted by MiniReport into a
 * StringBuilder.
 */
using System;
using System.Text;
using System.Web.UI.WebControls;

using QualeLio.HelperClasses;

using EvbeDex.Web.Controls;
using EvbeDex.ZallaLio.Remoting;

namespace QualeLio.UserControls.PanelBarTemplates
{
    public class HardDrives : System.Web.UI.UserControl
    {
        protected Literal litReport;

        protected override void OnInit(EventArgs e)
        {
            Load += new EventHandler(HardDrives_Load);
            base.OnInit(e);
        }

        void HardDrives_Load(object sender, EventArgs e)
        {
            MiniReport report = new MiniReport();
            StringBuilder builder = new StringBuilder();

            // Any failure while fetching or formatting is swallowed, so the panel still renders.
            try
            {
                SystemAdminQuickStats stats = QuickStatsCollector.GetSystemAdminQuickStats(Global.CurrentUser);
                report.BuildHardDriveUsage(builder, stats);
            }
            catch
            {
            }

            // After a failure this is whatever the builder held by then, possibly empty.
            litReport.Text = builder.ToString();
        }
    }
}
