namespace QualeLio.Main
{
    public partial class frmContact
    {
        protected global::EvbeDex.Web.Controls.ButtonBarIcon btnSave;

        protected global::EvbeDex.Web.Controls.ButtonBarIcon btnDownloadVCard;

        protected global::EvbeDex.Web.Controls.ButtonBarIcon btnManageCategories;

        protected global::EvbeDex.Web.Controls.ButtonBarIcon btnDelete;

        protected global::EvbeDex.Web.Controls.ButtonBarIcon btnCancel;

        protected global::EvbeDex.Web.Controls.ButtonBarIcon btnSavePopup;

        protected global::QualeLio.UserControls.ContactInfo wucContactInfo;

        protected global::Telerik.WebControls.RadWindowManager RadWindowManager1;

        protected global::Telerik.WebControls.RadWindow GenericWindow;

        protected global::Telerik.WebControls.RadTabStrip TabStrip;

        protected global::Telerik.WebControls.Tab Tab1;

        protected global::Telerik.WebControls.Tab Tab2;

        protected global::Telerik.WebControls.Tab Tab3;

        protected global::Telerik.WebControls.Tab Tab5;

        protected global::Telerik.WebControls.Tab Tab4;
    }
}
