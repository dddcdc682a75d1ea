namespace QualeLio.Main
{
    public partial class frmSyncML
    {
        protected global::EvbeDex.Web.Controls.ButtonBarIcon btnSave;
        protected global::EvbeDex.Web.Controls.ButtonBarIcon btnFullSync;
        protected global::EvbeDex.Web.Controls.ButtonBarIcon btnCancel;
        protected global::EvbeDex.Web.Controls.GlobalizedLabel Globalizedlabel6;
        protected global::System.Web.UI.WebControls.TextBox txtName;
        protected global::EvbeDex.Web.Controls.GlobalizedLabel Globalizedlabel8;
        protected global::System.Web.UI.WebControls.TextBox txtType;
        protected global::EvbeDex.Web.Controls.GlobalizedLabel Globalizedlabel2;
        protected global::System.Web.UI.WebControls.Label lblDeviceID;
        protected global::EvbeDex.Web.Controls.GlobalizedLabel Globalizedlabel4;
        protected global::System.Web.UI.WebControls.Label lblLastSync;
        protected global::EvbeDex.Web.Controls.GlobalizedLabel Globalizedlabel1;
        protected global::System.Web.UI.WebControls.TextBox txtSMSAddress;
        protected global::EvbeDex.Web.Controls.GlobalizedCheckbox chkSMSEnabled;
        protected global::EvbeDex.Web.Controls.GlobalizedLabel Globalizedlabel3;
        protected global::EvbeDex.Web.Controls.GlobalizedRadioButton optServer;
        protected global::EvbeDex.Web.Controls.GlobalizedRadioButton optClient;
    }
}
