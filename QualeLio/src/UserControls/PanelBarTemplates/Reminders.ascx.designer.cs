namespace QualeLio.UserControls.PanelBarTemplates {
    
    
    public partial class Reminders {
        
        protected global::Telerik.WebControls.RadAjaxManager RadAjaxManager1;
        
        protected global::Telerik.WebControls.RadMenu RMenu;
        
        protected global::Telerik.WebControls.RadMenuItem RadMenuItem1;
        
        protected global::Telerik.WebControls.RadMenuItem RadMenuItem2;
        
        protected global::Telerik.WebControls.RadMenuItem RadMenuItem3;
        
        protected global::Telerik.WebControls.RadMenuItem RadMenuItem4;
        
        protected global::Telerik.WebControls.RadMenuItem RadMenuItem5;
        
        protected global::Telerik.WebControls.RadMenuItem RadMenuItem6;
        
        protected global::System.Web.UI.WebControls.Label Literal1;
        
        protected global::System.Web.UI.WebControls.TextBox EvtUID;
    }
}
