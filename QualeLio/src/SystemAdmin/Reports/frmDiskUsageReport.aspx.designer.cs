namespace QualeLio.SystemAdmin.Reports
{
    public partial class frmDiskUsageReport
    {
        protected global::QualeLio.UserControls.SkinTextImageButton GetReportButton;
        protected global::EvbeDex.Web.Controls.GlobalizedLabel GlobalizedLabel1;
        protected global::EvbeDex.Web.Controls.GlobalizedLabel Globalizedlabel4;
        protected global::EvbeDex.Web.Controls.GlobalizedLabel Globalizedlabel6;
        protected global::System.Web.UI.WebControls.DropDownList SortList;
        protected global::System.Web.UI.WebControls.CheckBox SortDescendingCheck;
        protected global::System.Web.UI.HtmlControls.HtmlTable ResultsTable;
        protected global::System.Web.UI.WebControls.Image imgChart;
        protected global::EvbeDex.Web.Controls.HoverGrid HoverGridStats;
    }
}
