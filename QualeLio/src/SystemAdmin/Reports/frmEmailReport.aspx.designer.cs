namespace QualeLio.SystemAdmin.Reports
{
    public partial class frmEmailReport
    {
        protected global::QualeLio.UserControls.SkinTextImageButton SaveImageButton;
        protected global::QualeLio.UserControls.SkinTextImageButton CancelImageButton;
        protected global::EvbeDex.Web.Controls.GlobalizedLabel Globalizedlabel5;
        protected global::System.Web.UI.WebControls.TextBox txtReportName;
        protected global::EvbeDex.Web.Controls.GlobalizedLabel Globalizedlabel4;
        protected global::System.Web.UI.WebControls.TextBox txtMailFrom;
        protected global::EvbeDex.Web.Controls.GlobalizedLabel Globalizedlabel1;
        protected global::System.Web.UI.WebControls.TextBox txtMailTo;
        protected global::EvbeDex.Web.Controls.GlobalizedLabel Globalizedlabel2;
        protected global::System.Web.UI.WebControls.Literal reportList;
        protected global::EvbeDex.Web.Controls.GlobalizedLabel Globalizedlabel3;
        protected global::System.Web.UI.WebControls.DropDownList ddFrequency;
    }
}
