namespace QualeLio.Main
{
    public partial class frmRSS
    {
        protected EvbeDex.Web.Controls.ButtonBarEditIcon btnRead;
        protected EvbeDex.Web.Controls.ButtonBarIcon ForceUpdateButton;
        protected System.Web.UI.UpdatePanel UpdatePanel3;
        protected System.Web.UI.WebControls.Label CounterLabel;
        protected System.Web.UI.UpdatePanel UpdatePanel2;
        protected EvbeDex.HyperControls.HyperPager HyperPager1;
        protected EvbeDex.Web.Controls.HyperContextMenu HyperContextMenu1;
        protected System.Web.UI.UpdatePanel UP1;
        protected EvbeDex.HyperControls.HyperGrid HyperGrid1;
    }
}
