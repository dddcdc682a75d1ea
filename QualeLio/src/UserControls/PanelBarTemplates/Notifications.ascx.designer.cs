namespace QualeLio.UserControls.PanelBarTemplates
{
    public partial class Notifications
    {
        protected global::System.Web.UI.WebControls.Literal litReport;
    }
}
