/*
 * Fills the delete confirmation's header and message texts from global resources on every load.
 */
using System;

using Telerik.WebControls;

using EvbeDex.Web.Controls;
using EvbeDex.Common;

namespace QualeLio.UserControls
{
	public class DeleteConfirmation : System.Web.UI.UserControl
	{
		protected System.Web.UI.WebControls.Literal HeaderText;
		protected System.Web.UI.WebControls.Literal ConfirmDeleteText;
		protected System.Web.UI.WebControls.Literal ConfirmDeleteAll;
		protected System.Web.UI.WebControls.Literal ConfirmPurgeAll;
		protected System.Web.UI.HtmlControls.HtmlGenericControl Button;
		protected EvbeDex.Web.Controls.ButtonBarIcon CancelButton;
		protected EvbeDex.Web.Controls.ButtonBarIcon SaveButton;

		protected void Page_Load(object sender, EventArgs e)
		{
			HeaderText.Text = ResourceManager.GetGlobalResourceString("@Message");
			// The generic delete text is a format string. Its first placeholder receives a span
			// with id DeleteConfirmCount holding 0, which becomes part of the literal's HTML.
			ConfirmDeleteText.Text    = String.Format(ResourceManager.GetGlobalResourceString("@GenericDelete"), "<span id=\"DeleteConfirmCount\">0</span>");
			ConfirmDeleteAll.Text     = ResourceManager.GetGlobalResourceString("@DeleteConfirm");
			ConfirmPurgeAll.Text      = ResourceManager.GetGlobalResourceString("@PurgeConfirm");
		}
	}
}
