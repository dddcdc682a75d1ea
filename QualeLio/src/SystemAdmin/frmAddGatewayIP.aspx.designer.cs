namespace QualeLio.SystemAdmin
{
    public partial class frmAddGatewayIP
    {
        protected EvbeDex.Web.Controls.ButtonBarIcon btnSave;
        protected EvbeDex.Web.Controls.ButtonBarIcon btnCancel;
        protected EvbeDex.Web.Controls.GlobalizedLabel Globalizedlabel7;
        protected EvbeDex.Web.Controls.ValidatedTextBox AddIPAddress;
        protected EvbeDex.Web.Controls.GlobalizedLabel Globalizedlabel8;
        protected EvbeDex.Web.Controls.GlobalizedLabel Globalizedlabel9;
        protected EvbeDex.Web.Controls.ValidatedTextBox AddIPRangeStart;
        protected EvbeDex.Web.Controls.ValidatedTextBox AddIPRangeStop;
        protected EvbeDex.Web.Controls.GlobalizedLabel Globalizedlabel1;
        protected System.Web.UI.WebControls.TextBox txtDescription;
    }
}
