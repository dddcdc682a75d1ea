namespace QualeLio.SystemAdmin.Reports
{
    public partial class frmConnections
    {
        protected global::EvbeDex.Web.Controls.ButtonBarIcon btnBlacklist;
        protected global::EvbeDex.Web.Controls.ButtonBarIcon GetReportButton;
        protected global::EvbeDex.Web.Controls.HyperContextMenu HyperContextMenu1;
        protected global::System.Web.UI.UpdatePanel UpdatePanel1;
        protected global::EvbeDex.HyperControls.HyperGrid HyperGrid1;
    }
}
