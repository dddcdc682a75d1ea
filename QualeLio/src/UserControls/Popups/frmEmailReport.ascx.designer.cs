namespace QualeLio.UserControls.Popups
{
    public partial class frmEmailReport
    {
        protected global::System.Web.UI.WebControls.Label InjectScript;
        protected global::EvbeDex.Web.Controls.ButtonBarIcon CancelIcon;
        protected global::EvbeDex.Web.Controls.ButtonBarIcon SendEmailButton;
        protected global::System.Web.UI.UpdatePanel Update1;
        protected global::System.Web.UI.WebControls.Label lblResult;
        protected global::EvbeDex.Web.Controls.GlobalizedLabel lblReportItem;
        protected global::System.Web.UI.WebControls.Label lblReportItemContent;
        protected global::EvbeDex.Web.Controls.GlobalizedLabel GlobalizedLabel1;
        protected global::System.Web.UI.WebControls.TextBox txtTo;
        protected global::EvbeDex.Web.Controls.GlobalizedLabel GlobalizedLabel2;
        protected global::System.Web.UI.WebControls.TextBox txtCC;
        protected global::EvbeDex.Web.Controls.GlobalizedLabel lblSubjectEmail;
        protected global::System.Web.UI.WebControls.TextBox txtSubject;
        protected global::EvbeDex.Web.Controls.GlobalizedLabel lblMessage;
        protected global::System.Web.UI.WebControls.TextBox txtMessage;
        protected global::EvbeDex.Web.Controls.AutoLabel lblEmailFormat;
        protected global::System.Web.UI.WebControls.DropDownList drpEmailFormat;
        protected global::System.Web.UI.WebControls.CheckBox chkCharts;
        protected global::System.Web.UI.WebControls.HiddenField HiddenGuid;
    }
}
