namespace QualeLio.SystemAdmin
{
    public partial class frmSmtpAuthBypass
    {
        protected System.Web.UI.HtmlControls.HtmlGenericControl divView;
        protected EvbeDex.Web.Controls.ButtonBarIcon AddWhiteIPImageButton;
        protected EvbeDex.Web.Controls.ButtonBarEditIcon btnEdit;
        protected EvbeDex.Web.Controls.ButtonBarDeleteIcon btnDelete;
        protected System.Web.UI.HtmlControls.HtmlGenericControl divAdd;
        protected EvbeDex.Web.Controls.ButtonBarIcon SaveTextImageButton;
        protected EvbeDex.Web.Controls.ButtonBarIcon CancelTextImageButton;
        protected EvbeDex.Web.Controls.HyperContextMenu HyperContextMenu1;
        protected System.Web.UI.UpdatePanel UpdatePanel1;
        protected EvbeDex.HyperControls.HyperGrid HyperGrid1;
        protected System.Web.UI.HtmlControls.HtmlTable tblAdd;
        protected EvbeDex.Web.Controls.GlobalizedLabel Globalizedlabel1;
        protected EvbeDex.Web.Controls.ValidatedTextBox AddIPAddress;
        protected EvbeDex.Web.Controls.GlobalizedLabel Globalizedlabel2;
        protected EvbeDex.Web.Controls.GlobalizedLabel Globalizedlabel4;
        protected EvbeDex.Web.Controls.ValidatedTextBox AddIPRangeStart;
        protected EvbeDex.Web.Controls.ValidatedTextBox AddIPRangeStop;
        protected EvbeDex.Web.Controls.GlobalizedLabel Globalizedlabel5;
        protected EvbeDex.Web.Controls.GlobalizedLabel Globalizedlabel3;
        protected System.Web.UI.WebControls.TextBox txtDescription;
        protected System.Web.UI.UpdatePanel UpdatePanel2;
        protected System.Web.UI.WebControls.Label lblTotalCount;
    }
}
