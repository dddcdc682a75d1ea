namespace QualeLio.SystemAdmin
{
    public partial class frmViewLogs
    {
        protected global::EvbeDex.Web.Controls.ButtonBarIcon btnSearch;
        protected global::EvbeDex.Web.Controls.ButtonBarIcon btnDownload;
        protected global::System.Web.UI.HtmlControls.HtmlTable tblSelect;
        protected global::Telerik.WebControls.RadDatePicker dtDate;
        protected global::EvbeDex.Web.Controls.GlobalizedLabel GlobalizedLabel1;
        protected global::System.Web.UI.WebControls.DropDownList ddType;
        protected global::EvbeDex.Web.Controls.GlobalizedLabel GlobalizedLabel2;
        protected global::System.Web.UI.WebControls.TextBox txtSearchString;
        protected global::EvbeDex.Web.Controls.GlobalizedCheckbox chkRelated;
        protected global::System.Web.UI.HtmlControls.HtmlTable tblResults;
        protected global::System.Web.UI.WebControls.TextBox txtResults;
    }
}
