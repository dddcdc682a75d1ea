namespace QualeLio.SystemAdmin
{
    public partial class frmGateway
    {
        protected Telerik.WebControls.RadTabStrip TabStrip;
        protected Telerik.WebControls.Tab Tab1;
        protected Telerik.WebControls.Tab Tab2;
        protected EvbeDex.Web.Controls.ButtonBarIcon SaveTextImageButton;
        protected EvbeDex.Web.Controls.ButtonBarIcon btnCancel;
        protected Telerik.WebControls.RadMultiPage MP1;
        protected Telerik.WebControls.PageView OptionsTab;
        protected System.Web.UI.HtmlControls.HtmlTable tblPopRetrievalSettings;
        protected EvbeDex.Web.Controls.GlobalizedLabel Globalizedlabel1;
        protected System.Web.UI.WebControls.TextBox txtGatewayAddress;
        protected System.Web.UI.WebControls.CheckBox chkEnabled;
        protected System.Web.UI.HtmlControls.HtmlTableRow trRequireUser;
        protected EvbeDex.Web.Controls.GlobalizedLabel Globalizedlabel7;
        protected System.Web.UI.WebControls.TextBox txtAuthUsername;
        protected EvbeDex.Web.Controls.GlobalizedCheckbox chkRequireAuth;
        protected System.Web.UI.HtmlControls.HtmlTableRow trRequireAuth;
        protected EvbeDex.Web.Controls.GlobalizedLabel Globalizedlabel8;
        protected System.Web.UI.WebControls.TextBox txtAuthPassword;
        protected System.Web.UI.HtmlControls.HtmlTableRow trPriorityRange;
        protected EvbeDex.Web.Controls.GlobalizedLabel Globalizedlabel5;
        protected System.Web.UI.WebControls.DropDownList lstPriorityLow;
        protected EvbeDex.Web.Controls.GlobalizedLabel Globalizedlabel6;
        protected System.Web.UI.WebControls.DropDownList lstPriorityHigh;
        protected System.Web.UI.WebControls.CheckBox chkIsSmarterMailServer;
        protected Telerik.WebControls.PageView DetailsTab;
        protected EvbeDex.Web.Controls.GlobalizedLabel Globalizedlabel3;
        protected System.Web.UI.WebControls.TextBox txtSmarterMailUrl;
        protected EvbeDex.Web.Controls.GlobalizedLabel Globalizedlabel2;
        protected System.Web.UI.WebControls.TextBox txtUserName;
        protected EvbeDex.Web.Controls.GlobalizedLabel Globalizedlabel4;
        protected System.Web.UI.WebControls.TextBox txtPassword;
    }
}
