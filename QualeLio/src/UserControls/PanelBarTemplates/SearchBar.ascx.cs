/*
 * Shows a search bar whose type list is rebuilt with localized labels on every load while keeping
 * the user's choice.
 */
using System;

namespace QualeLio.UserControls.PanelBarTemplates
{
	public class SearchBar : System.Web.UI.UserControl
	{
		#region Protected Variables
		protected System.Web.UI.WebControls.TextBox txtSearch;
		protected System.Web.UI.WebControls.DropDownList ddType;
		protected QualeLio.UserControls.SkinTextImageButton SearchButton;
		#endregion

		#region Events
		protected override void OnInit(EventArgs e)
		{
			this.Load += new System.EventHandler(SearchBar_Load);
			base.OnInit(e);
		}
		#endregion

		#region Private Variables
		#endregion
		#region Private Properties
		#endregion
		#region Private Functions
		#endregion

		#region Public Variables
		#endregion
		#region Public Properties
		/// <summary>
		/// Returns the application's virtual path, read again on each access.
		/// </summary>
		public string ThePath
		{
			get	{return EvbeDex.Web.WebPath.VirtualAppPath;}
		}
		#endregion
		#region Public Functions
		private void SearchBar_Load(object sender, System.EventArgs e)
		{
			// The selected value is read before Clear and then matched by value against the two
			// new items, "0" and "1". If it matches neither, no item is marked selected.
			string selected = ddType.SelectedValue;
			ddType.Items.Clear();
			ddType.Items.Add(new System.Web.UI.WebControls.ListItem(EvbeDex.Common.ResourceManager.GetGlobalResourceString("@Domain"),"0"));
			ddType.Items.Add(new System.Web.UI.WebControls.ListItem(EvbeDex.Common.ResourceManager.GetGlobalResourceString("@DomainAlias"),"1"));
			System.Web.UI.WebControls.ListItem item = ddType.Items.FindByValue(selected);
			if (item != null) item.Selected = true;
		}
		#endregion
	}
}
