using System;
using System.Web;

namespace EvbeDex.Web.Controls
{
	/// <summary>The bar's "Delete" button: asks for confirmation in the browser before posting back.</summary>
	public class ButtonBarDeleteIcon : ButtonBarIcon
	{
		public ButtonBarDeleteIcon()
		{
			ImageFile = "Icons/Delete.png";
			ResourceIDGlobal = "@Delete";
		}

		/// <summary>Global resource ID of the confirmation question.</summary>
		public string ConfirmResourceIDGlobal { get; set; } = "@ConfirmDelete";

		public override string GetJavascriptCommand()
		{
			return "if (confirm('" + HttpUtility.JavaScriptStringEncode(Localizer.Global(ConfirmResourceIDGlobal)) + "')) { " + base.GetJavascriptCommand() + " }";
		}
	}
}
