namespace QualeLio.UserControls.Popups
{
    public partial class frmExportReport
    {
        protected global::System.Web.UI.WebControls.Label InjectScript;
        protected global::EvbeDex.Web.Controls.ButtonBarIcon CancelIcon;
        protected global::EvbeDex.Web.Controls.ButtonBarIcon ExportReportButton;
        protected global::EvbeDex.Web.Controls.AutoLabel ExportPrompt;
        protected global::System.Web.UI.WebControls.DropDownList ExportList;
    }
}
