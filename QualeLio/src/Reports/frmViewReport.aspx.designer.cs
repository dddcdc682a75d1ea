namespace QualeLio.Reports
{
    public partial class frmViewReport
    {
        protected EvbeDex.Web.Controls.ButtonBarIcon AddFavoritesIcon;
        protected EvbeDex.Web.Controls.ButtonBarIcon EmailIcon;
        protected EvbeDex.Web.Controls.ButtonBarIcon ExportIcon;
        protected EvbeDex.Web.Controls.ButtonBarIcon ManageItemsIcon;
        protected EvbeDex.Web.Controls.ButtonBarIcon DeleteReportIcon;
        protected EvbeDex.Web.Controls.ButtonBarIcon PrinterIcon;
        protected EvbeDex.Web.Controls.ButtonBarIcon BackIcon;
        protected System.Web.UI.WebControls.Literal BreadCrumbLiteral;
        protected Telerik.WebControls.RadSplitter RadSplitter1;
        protected Telerik.WebControls.RadPane ContentLeftPanel;
        protected System.Web.UI.UpdatePanel UP1;
        protected System.Web.UI.WebControls.Literal litReport;
        protected System.Web.UI.Timer tmrAutoRefresh;
        protected Telerik.WebControls.RadSplitBar VertSplit1;
        protected Telerik.WebControls.RadPane ContentRightPanel;
        protected QualeLio.UserControls.PanelBarTemplates.ReportOptions ReportOptions1;
        protected Telerik.WebControls.RadWindowManager RadWindowManager1;
        protected Telerik.WebControls.RadWindow AddFavoriteReportWindow;
        protected Telerik.WebControls.RadWindow ExportReportWindow;
        protected Telerik.WebControls.RadWindow AddEmailReportWindow;
    }
}
