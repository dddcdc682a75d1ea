namespace QualeLio.MasterPages.Apathy
{
    public partial class TabbedSettingsPage
    {
        protected global::EvbeDex.Web.Controls.CustomPageTitle CustomPageTitle1;
        protected global::QualeLio.UserControls.Spacer Spacer0;
        protected global::System.Web.UI.WebControls.ContentPlaceHolder BPH;
        protected global::System.Web.UI.WebControls.ContentPlaceHolder BrPH;
        protected global::System.Web.UI.HtmlControls.HtmlTableRow trTipText;
        protected global::System.Web.UI.HtmlControls.HtmlTableCell TipText;
        protected global::System.Web.UI.WebControls.Literal litTipText;
        protected global::System.Web.UI.HtmlControls.HtmlTableCell trTabStrip;
        protected global::System.Web.UI.WebControls.ContentPlaceHolder TPH;
        protected global::System.Web.UI.HtmlControls.HtmlTableCell trTabStripBreak;
        protected global::QualeLio.UserControls.Spacer Spacer1;
        protected global::System.Web.UI.WebControls.ContentPlaceHolder MPH;
    }
}
