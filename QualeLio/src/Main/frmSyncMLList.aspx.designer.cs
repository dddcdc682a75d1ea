namespace QualeLio.Main
{
    public partial class frmSyncMLList
    {
        protected global::EvbeDex.Web.Controls.ButtonBarIcon btnAdd;
        protected global::EvbeDex.Web.Controls.ButtonBarEditIcon btnEdit;
        protected global::EvbeDex.Web.Controls.ButtonBarDeleteIcon btnDelete;
        protected global::EvbeDex.Web.Controls.HyperContextMenu HyperContextMenu1;
        protected global::System.Web.UI.UpdatePanel UP1;
        protected global::EvbeDex.HyperControls.HyperGrid HyperGrid1;
    }
}
