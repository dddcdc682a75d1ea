namespace QualeLio.SystemAdmin {
    
    
    public partial class frmGreyListing {
        
        protected global::EvbeDex.Web.Controls.ButtonBarIcon btnSave;
        
        protected global::System.Web.UI.HtmlControls.HtmlTable tblDefaultGroupNoteTitle;
        
        protected global::EvbeDex.Web.Controls.GlobalizedLabel GlobalizedLabel4;
        
        protected global::System.Web.UI.WebControls.TextBox txtBlockPeriod;
        
        protected global::EvbeDex.Web.Controls.GlobalizedLabel Globalizedlabel19;
        
        protected global::EvbeDex.Web.Controls.GlobalizedLabel GlobalizedLabel1;
        
        protected global::System.Web.UI.WebControls.TextBox txtPassPeriod;
        
        protected global::EvbeDex.Web.Controls.GlobalizedLabel Globalizedlabel2;
        
        protected global::EvbeDex.Web.Controls.GlobalizedLabel GlobalizedLabel3;
        
        protected global::System.Web.UI.WebControls.TextBox txtRecordExpiration;
        
        protected global::EvbeDex.Web.Controls.GlobalizedLabel Globalizedlabel5;
        
        protected global::System.Web.UI.WebControls.CheckBox chkEnabled;
        
        protected global::System.Web.UI.WebControls.CheckBox chkUserOverride;
        
        protected global::EvbeDex.Web.Controls.GlobalizedCheckbox chkGreyListSmartHost;
    }
}
