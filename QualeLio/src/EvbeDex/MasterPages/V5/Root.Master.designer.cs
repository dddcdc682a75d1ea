namespace EvbeDex.MasterPages.V5
{
    public partial class Root
    {
        protected global::System.Web.UI.HtmlControls.HtmlHead Head1;
        protected global::EvbeDex.Web.Controls.FavIconControl FavIcon1;
        protected global::System.Web.UI.HtmlControls.HtmlForm form;
        protected global::QualeLio.UserControls.CommonScripts Scripts1;
        protected global::System.Web.UI.WebControls.Literal LoadingLiteral;
        protected global::EvbeDex.Web.Controls.HeaderNavigator HeaderNav;
        protected global::EvbeDex.Web.Controls.ProductNameAndVersion PNAV;
        protected global::System.Web.UI.WebControls.ContentPlaceHolder KeepAlivePH;
        protected global::EvbeDex.Web.Controls.HeaderActions HA;
        protected global::Telerik.WebControls.RadSplitter Split2;
        protected global::Telerik.WebControls.RadPane LP;
        protected global::Telerik.WebControls.RadAjaxManager ajaxMan;
        protected global::Telerik.WebControls.RadPanelbar PB;
        protected global::Telerik.WebControls.RadSplitBar VS;
        protected global::Telerik.WebControls.RadPane PaneFrame;
        protected global::System.Web.UI.WebControls.ContentPlaceHolder PH;
        protected global::Telerik.WebControls.RadWindowManager RadWindowManager1;
        protected global::Telerik.WebControls.RadWindow HelpWindow;
        protected global::Telerik.WebControls.RadWindow LogoutWindow;
        protected global::Telerik.WebControls.RadWindow ConfirmWindow;
        protected global::Telerik.WebControls.RadWindow GenericWindow;
        protected global::QualeLio.UserControls.DeleteConfirmation DC1;
        protected global::System.Web.UI.WebControls.ContentPlaceHolder Scripts;
        protected global::System.Web.UI.WebControls.Literal NotesLiteral;
    }
}
