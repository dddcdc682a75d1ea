namespace QualeLio.SystemAdmin
{
    public partial class frmDashboardSystem
    {
        protected global::EvbeDex.Web.Controls.FlashGaugeManager FlashGaugeManager1;
        protected global::Telerik.WebControls.RadMultiPage MP1;
        protected global::Telerik.WebControls.PageView PageViewServer;
        protected global::EvbeDex.Web.Controls.GlobalizedLabel Globalizedlabel45;
        protected global::EvbeDex.Web.Controls.GlobalizedLabel Globalizedlabel46;
        protected global::System.Web.UI.WebControls.Label lblStartTime;
        protected global::EvbeDex.Web.Controls.GlobalizedLabel Globalizedlabel47;
        protected global::System.Web.UI.UpdatePanel UpdatePanel1;
        protected global::System.Web.UI.WebControls.Label lblUpTime;
        protected global::EvbeDex.Web.Controls.GlobalizedLabel GlobalizedLabel5;
        protected global::EvbeDex.Web.Controls.GlobalizedLabel Globalizedlabel3;
        protected global::System.Web.UI.UpdatePanel UpdatePanel2;
        protected global::System.Web.UI.WebControls.Label lblTotalCached;
        protected global::EvbeDex.Web.Controls.GlobalizedLabel Globalizedlabel4;
        protected global::System.Web.UI.UpdatePanel UpdatePanel3;
        protected global::System.Web.UI.WebControls.Label lblHitsMisses;
        protected global::EvbeDex.Web.Controls.GlobalizedLabel GlobalizedLabel1;
        protected global::EvbeDex.Web.Controls.FlashGauge CpuHistGauge;
        protected global::EvbeDex.Web.Controls.FlashGauge FlashGauge1;
        protected global::EvbeDex.Web.Controls.GlobalizedLabel GlobalizedLabel2;
        protected global::EvbeDex.Web.Controls.FlashGauge MemoryHistGauge;
        protected global::EvbeDex.Web.Controls.FlashGauge FlashGauge2;
        protected global::Telerik.WebControls.PageView PageViewSecurity;
        protected global::System.Web.UI.WebControls.Literal litReport;
        protected global::Telerik.WebControls.RadTabStrip TabStrip;
        protected global::Telerik.WebControls.Tab Tab1;
        protected global::Telerik.WebControls.Tab Tab3;
    }
}
