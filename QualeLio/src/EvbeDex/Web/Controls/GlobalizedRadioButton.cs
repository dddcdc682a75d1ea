using System;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace EvbeDex.Web.Controls
{
	/// <summary>A radiobutton whose text comes from the language resources (a global or a page resource ID).</summary>
	public class GlobalizedRadioButton : RadioButton
	{
		public string ResourceIDGlobal
		{
			get { return (string)ViewState["ResourceIDGlobal"]; }
			set { ViewState["ResourceIDGlobal"] = value; }
		}

		public string ResourceIDPage
		{
			get { return (string)ViewState["ResourceIDPage"]; }
			set { ViewState["ResourceIDPage"] = value; }
		}

		/// <summary>The text set, or else the text of the resource ID.</summary>
		public override string Text
		{
			get
			{
				string text = base.Text;
				if (string.IsNullOrEmpty(text))
					text = Localizer.Text(this, ResourceIDGlobal, ResourceIDPage) ?? "";
				return text;
			}
			set { base.Text = value; }
		}
	}
}
