namespace QualeLio.SystemAdmin
{
    public partial class frmSpoolDetails
    {
        protected global::EvbeDex.Web.Controls.ButtonBarIcon SaveTextImageButton;
        protected global::System.Web.UI.WebControls.Label lblStuff;
    }
}
