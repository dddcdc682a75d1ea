namespace QualeLio.Main
{
    public partial class frmSelectResource
    {
        protected EvbeDex.Web.Controls.ButtonBarIcon btnSave;
        protected EvbeDex.Web.Controls.ButtonBarIcon btnBack;
        protected System.Web.UI.HtmlControls.HtmlTableCell tdContacts;
        protected EvbeDex.Web.Controls.GlobalizedRadioButton radContacts;
        protected System.Web.UI.HtmlControls.HtmlTableCell tdCalendars;
        protected EvbeDex.Web.Controls.GlobalizedRadioButton radCals;
        protected System.Web.UI.HtmlControls.HtmlTableCell tdTasks;
        protected EvbeDex.Web.Controls.GlobalizedRadioButton radTasks;
        protected System.Web.UI.HtmlControls.HtmlTableCell tdNotes;
        protected EvbeDex.Web.Controls.GlobalizedRadioButton radNotes;
        protected System.Web.UI.HtmlControls.HtmlTableCell tdFolders;
        protected EvbeDex.Web.Controls.GlobalizedRadioButton radFolders;
        protected System.Web.UI.WebControls.DropDownList ddFolders;
    }
}
