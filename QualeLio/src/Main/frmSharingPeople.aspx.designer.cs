namespace QualeLio.Main
{
    public partial class frmSharingPeople
    {
        protected EvbeDex.Web.Controls.ButtonBarIcon btnSaveSharing;
        protected EvbeDex.Web.Controls.ButtonBarIcon btnCancelSharing;
        protected System.Web.UI.HtmlControls.HtmlTableRow trAddMode;
        protected System.Web.UI.WebControls.RadioButton radUser;
        protected System.Web.UI.WebControls.Label lblUsers;
        protected System.Web.UI.WebControls.RadioButton radGroup;
        protected System.Web.UI.WebControls.Label lblDomainGroups;
        protected System.Web.UI.WebControls.ListBox listUsers;
        protected System.Web.UI.WebControls.ListBox listGroups;
        protected System.Web.UI.HtmlControls.HtmlTableRow trEditMode;
        protected System.Web.UI.WebControls.Label lblSharedWithTitle;
        protected System.Web.UI.WebControls.Label lblSharedWithValue;
        protected System.Web.UI.WebControls.Label lblPermissions;
        protected System.Web.UI.WebControls.DropDownList ddPermissions;
        protected System.Web.UI.WebControls.Label InjectScript;
    }
}
