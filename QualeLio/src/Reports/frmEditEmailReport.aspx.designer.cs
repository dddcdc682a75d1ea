namespace QualeLio.Reports
{
    public partial class frmEditEmailReport
    {
        protected global::System.Web.UI.WebControls.Panel ReportItem;
        protected global::System.Web.UI.WebControls.DropDownList drpReportItem;
        protected global::System.Web.UI.WebControls.Panel UsedReportItem;
        protected global::System.Web.UI.WebControls.Label lblUsedItemContent;
        protected global::System.Web.UI.WebControls.TextBox txtTo;
        protected global::System.Web.UI.WebControls.TextBox txtCC;
        protected global::System.Web.UI.WebControls.TextBox txtSubject;
        protected global::System.Web.UI.WebControls.TextBox txtMessage;
        protected global::System.Web.UI.WebControls.DropDownList drpEmailFormat;
        protected global::System.Web.UI.WebControls.DropDownList drpFrequency;
        protected global::System.Web.UI.WebControls.CheckBox chkCharts;
    }
}
