namespace QualeLio.DomainAdmin
{
    public partial class frmEmailAliasCatchAll
    {
        protected EvbeDex.Web.Controls.ButtonBarIcon SaveTextImageButton;
        protected EvbeDex.Web.Controls.ButtonBarIcon btnCancel;
        protected EvbeDex.Web.Controls.GlobalizedLabel Globalizedlabel1;
        protected System.Web.UI.WebControls.DropDownList CatchAllDropDown;
    }
}
