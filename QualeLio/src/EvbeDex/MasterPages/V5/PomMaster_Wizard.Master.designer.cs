namespace EvbeDex.MasterPages.V5
{
    public partial class Wizard
    {
        protected global::System.Web.UI.HtmlControls.HtmlHead Head1;
        protected global::EvbeDex.Web.Controls.FavIconControl FavIcon1;
        protected global::QualeLio.UserControls.CommonScripts Scripts1;
        protected global::System.Web.UI.WebControls.ContentPlaceHolder Scripts;
        protected global::System.Web.UI.HtmlControls.HtmlForm form1;
        protected global::System.Web.UI.ScriptManager ScriptManager2;
        protected global::EvbeDex.Web.Controls.CustomPageTitle CustomPageTitle1;
        protected global::System.Web.UI.UpdatePanel UpdatePanel1;
        protected global::System.Web.UI.HtmlControls.HtmlGenericControl TipTextDiv;
        protected global::System.Web.UI.WebControls.Literal litTipText;
        protected global::System.Web.UI.UpdatePanel UpdatePanel2;
        protected global::System.Web.UI.WebControls.ContentPlaceHolder LPH;
        protected global::System.Web.UI.WebControls.ContentPlaceHolder MPH;
        protected global::System.Web.UI.WebControls.ContentPlaceHolder BPH;
        protected global::System.Web.UI.WebControls.ContentPlaceHolder BrPH;
        protected global::System.Web.UI.WebControls.Literal lblCopyright;
    }
}
