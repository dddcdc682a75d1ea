namespace QualeLio.SystemAdmin
{
    public partial class frmSendEmail
    {
        protected EvbeDex.Web.Controls.ButtonBarIcon btnSend;
        protected System.Web.UI.UpdatePanel UpdatePanel1;
        protected EvbeDex.Web.Controls.GlobalizedLabel Globalizedlabel5;
        protected System.Web.UI.WebControls.TextBox txtFrom;
        protected EvbeDex.Web.Controls.GlobalizedLabel Globalizedlabel1;
        protected System.Web.UI.WebControls.DropDownList ddTo;
        protected System.Web.UI.HtmlControls.HtmlTableRow trTo;
        protected EvbeDex.Web.Controls.GlobalizedLabel GL4;
        protected System.Web.UI.WebControls.TextBox txtTo;
        protected EvbeDex.Web.Controls.GlobalizedLabel Globalizedlabel4;
        protected System.Web.UI.WebControls.TextBox txtToHeader;
        protected EvbeDex.Web.Controls.GlobalizedLabel Globalizedlabel3;
        protected System.Web.UI.WebControls.TextBox txtSubject;
        protected EvbeDex.Web.Controls.GlobalizedLabel Globalizedlabel2;
        protected System.Web.UI.WebControls.TextBox txtBody;
        protected Telerik.WebControls.RadEditor editorBody;
    }
}
