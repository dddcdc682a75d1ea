namespace QualeLio.UserControls.PanelBarTemplates
{
    public partial class Events
    {
        protected EvbeDex.Web.Controls.MiniButtonBar MBB;
        protected Telerik.WebControls.RadTreeView EventsTV;
    }
}
