namespace QualeLio.Reports
{
    public partial class frmPrintPreview
    {
        protected global::System.Web.UI.ScriptManager scriptManager;
        protected global::System.Web.UI.UpdatePanel UpdatePanel1;
        protected global::System.Web.UI.Timer tmr1;
        protected global::System.Web.UI.WebControls.Literal litReport;
    }
}
