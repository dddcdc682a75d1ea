using System;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace EvbeDex.Web.Controls
{
	/// <summary>A label whose text is a global resource when it starts with '@', else shown as set.</summary>
	public class AutoLabel : Label
	{
		public override string Text
		{
			get
			{
				string text = base.Text;
				return text != null && text.StartsWith("@") ? Localizer.Global(text) : text;
			}
			set { base.Text = value; }
		}
	}
}
