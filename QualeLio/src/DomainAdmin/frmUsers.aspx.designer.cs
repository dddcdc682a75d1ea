namespace QualeLio.DomainAdmin
{
    public partial class frmUsers
    {
        protected EvbeDex.Web.Controls.ButtonBarIcon AddUserImageButton;
        protected EvbeDex.Web.Controls.ButtonBarEditIcon btnEdit;
        protected EvbeDex.Web.Controls.ButtonBarDeleteIcon btnDelete;
        protected EvbeDex.Web.Controls.ButtonBarIcon btnShowHideSearchBar;
        protected EvbeDex.Web.Controls.ButtonBarIcon btnBack;
        protected EvbeDex.Web.Controls.GlobalizedLabel lblSearch;
        protected System.Web.UI.WebControls.TextBox txtSearchString;
        protected System.Web.UI.WebControls.DropDownList ddSearchType;
        protected EvbeDex.Web.Controls.ButtonBarIcon btnGo;
        protected EvbeDex.Web.Controls.ButtonBarIcon btnClear;
        protected EvbeDex.Web.Controls.HyperContextMenu HyperContextMenu1;
        protected System.Web.UI.UpdatePanel UpdatePanel1;
        protected EvbeDex.HyperControls.HyperGrid HyperGrid1;
        protected System.Web.UI.UpdatePanel UpdatePanel2;
        protected EvbeDex.HyperControls.HyperPager HyperPager1;
        protected System.Web.UI.UpdatePanel UpdatePanel3;
        protected System.Web.UI.WebControls.Label CounterLabel;
    }
}
