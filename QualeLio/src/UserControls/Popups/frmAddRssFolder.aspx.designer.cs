namespace QualeLio.UserControls.Popups
{
    public partial class frmAddRssFolder
    {
        protected global::EvbeDex.Web.Controls.ButtonBarIcon CancelButton;
        protected global::EvbeDex.Web.Controls.ButtonBarIcon SaveButton;
        protected global::EvbeDex.Web.Controls.GlobalizedLabel Globalizedlabel2;
        protected global::System.Web.UI.WebControls.DropDownList ddFolders;
        protected global::System.Web.UI.HtmlControls.HtmlTableRow trOldName;
        protected global::EvbeDex.Web.Controls.GlobalizedLabel Globalizedlabel3;
        protected global::System.Web.UI.WebControls.Label lblOldFolderName;
        protected global::EvbeDex.Web.Controls.GlobalizedLabel Globalizedlabel1;
        protected global::EvbeDex.Web.Controls.HyperTextBox txtFolderName;
    }
}
