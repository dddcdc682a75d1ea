namespace QualeLio.Reports
{
    public partial class frmEditCustomReport
    {
        protected Telerik.WebControls.RadMultiPage MP1;
        protected Telerik.WebControls.PageView PV1;
        protected EvbeDex.Web.Controls.GlobalizedLabel NameLabel;
        protected System.Web.UI.WebControls.TextBox txtName;
        protected EvbeDex.Web.Controls.GlobalizedLabel DateRangeLabel;
        protected System.Web.UI.WebControls.DropDownList drpDateRange;
        protected Telerik.WebControls.PageView PV2;
        protected EvbeDex.Web.Controls.HyperContextMenu HyperContextMenu1;
        protected System.Web.UI.UpdatePanel UpdatePanel1;
        protected EvbeDex.HyperControls.HyperGrid HyperGrid1;
        protected EvbeDex.Web.Controls.ButtonBarIcon SaveIcon;
        protected EvbeDex.Web.Controls.ButtonBarIcon AddIcon;
        protected EvbeDex.Web.Controls.ButtonBarIcon EditIcon;
        protected EvbeDex.Web.Controls.ButtonBarDeleteIcon DeleteIcon;
        protected Telerik.WebControls.RadTabStrip TabStrip;
        protected Telerik.WebControls.Tab tabEditCustomReport;
        protected Telerik.WebControls.Tab tabEditReportItems;
    }
}
