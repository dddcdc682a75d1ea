using System;

namespace EvbeDex.Web.Controls
{
	/// <summary>The bar's "Edit" button (edit icon and text unless others are set).</summary>
	public class ButtonBarEditIcon : ButtonBarIcon
	{
		public ButtonBarEditIcon()
		{
			ImageFile = "Icons/Edit.png";
			ResourceIDGlobal = "@Edit";
		}
	}
}
