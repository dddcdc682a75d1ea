namespace QualeLio.Main.Alerts
{
	public partial class frmAlertPopup
	{
		protected EvbeDex.Web.Controls.ButtonBarIcon btnSnooze;
		protected System.Web.UI.WebControls.DropDownList ddSnooze;
		protected EvbeDex.Web.Controls.GlobalizedCheckbox chkShowSnooze;
		protected EvbeDex.Web.Controls.ButtonBarIcon btnClose;
		protected EvbeDex.Web.Controls.ButtonBarIcon btnDismiss;
		protected EvbeDex.Web.Controls.ButtonBarIcon btnDismissAll;
		protected System.Web.UI.UpdatePanel UpdatePanel4;
		protected Telerik.WebControls.RadTabStrip TabStrip;
		protected Telerik.WebControls.Tab tabUser;
		protected Telerik.WebControls.Tab tabDomain;
		protected Telerik.WebControls.Tab tabSystem;
		protected EvbeDex.Web.Controls.HyperContextMenu HyperContextMenuUser;
		protected EvbeDex.Web.Controls.HyperContextMenu HyperContextMenuDomain;
		protected EvbeDex.Web.Controls.HyperContextMenu HyperContextMenuSystem;
		protected System.Web.UI.Timer tmrRefresh;
		protected Telerik.WebControls.RadMultiPage MP1;
		protected Telerik.WebControls.PageView UsersTab;
		protected System.Web.UI.UpdatePanel UP1;
		protected EvbeDex.HyperControls.HyperGrid HyperGridUser;
		protected System.Web.UI.UpdatePanel UpdatePanel1;
		protected System.Web.UI.WebControls.Label lblInfoUser;
		protected System.Web.UI.WebControls.LinkButton lnkItemSelectedUser;
		protected Telerik.WebControls.PageView DomainsTab;
		protected System.Web.UI.UpdatePanel Up2;
		protected EvbeDex.HyperControls.HyperGrid HyperGridDomain;
		protected System.Web.UI.UpdatePanel UpdatePanel2;
		protected System.Web.UI.WebControls.Label lblInfoDomain;
		protected System.Web.UI.WebControls.LinkButton lnkItemSelectedDomain;
		protected Telerik.WebControls.PageView SystemTab;
		protected System.Web.UI.UpdatePanel Up3;
		protected EvbeDex.HyperControls.HyperGrid HyperGridSystem;
		protected System.Web.UI.UpdatePanel UpdatePanel3;
		protected System.Web.UI.WebControls.Label lblInfoSystem;
		protected System.Web.UI.WebControls.LinkButton lnkItemSelectedSystem;
	}
}
