namespace QualeLio.SystemAdmin
{
    public partial class frmFolderAutoCleanAdd
    {
        protected global::EvbeDex.Web.Controls.ButtonBarIcon SaveTextImageButton;
        protected global::EvbeDex.Web.Controls.ButtonBarIcon CancelTextImageButton;
        protected global::System.Web.UI.UpdatePanel UpdatePanel1;
        protected global::EvbeDex.Web.Controls.GlobalizedLabel Globalizedlabel16;
        protected global::System.Web.UI.WebControls.DropDownList ddFolder;
        protected global::EvbeDex.Web.Controls.GlobalizedCheckbox chkEnable;
        protected global::EvbeDex.Web.Controls.GlobalizedLabel Globalizedlabel6;
        protected global::System.Web.UI.WebControls.DropDownList drpType;
        protected global::System.Web.UI.HtmlControls.HtmlTableRow trDate;
        protected global::EvbeDex.Web.Controls.GlobalizedLabel Globalizedlabel3;
        protected global::System.Web.UI.WebControls.TextBox txtDays;
        protected global::EvbeDex.Web.Controls.GlobalizedLabel Globalizedlabel5;
        protected global::System.Web.UI.HtmlControls.HtmlTableRow trSize1;
        protected global::EvbeDex.Web.Controls.GlobalizedLabel Globalizedlabel1;
        protected global::System.Web.UI.WebControls.TextBox txtBefore;
        protected global::EvbeDex.Web.Controls.GlobalizedLabel Globalizedlabel13;
        protected global::System.Web.UI.HtmlControls.HtmlTableRow trSize2;
        protected global::EvbeDex.Web.Controls.GlobalizedLabel Globalizedlabel2;
        protected global::System.Web.UI.WebControls.TextBox txtAfter;
        protected global::EvbeDex.Web.Controls.GlobalizedLabel Globalizedlabel9;
    }
}
