namespace QualeLio.SystemAdmin
{
    public partial class frmMessagePriorityOverride
    {
        protected EvbeDex.Web.Controls.ButtonBarIcon btnSave;
        protected EvbeDex.Web.Controls.ButtonBarIcon btnCancel;
        protected System.Web.UI.HtmlControls.HtmlTableRow trAddressInput;
        protected EvbeDex.Web.Controls.GlobalizedLabel Globalizedlabel1;
        protected System.Web.UI.WebControls.TextBox txtAddress;
        protected System.Web.UI.HtmlControls.HtmlTableRow trAddressLabel;
        protected EvbeDex.Web.Controls.GlobalizedLabel Globalizedlabel2;
        protected System.Web.UI.WebControls.Label lblAddress;
        protected EvbeDex.Web.Controls.GlobalizedLabel GlobalizedLabel6;
        protected System.Web.UI.WebControls.DropDownList lstPriority;
        protected EvbeDex.Web.Controls.GlobalizedLabel Globalizedlabel3;
        protected System.Web.UI.WebControls.TextBox txtDescription;
    }
}
