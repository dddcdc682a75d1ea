using System;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace EvbeDex.Web.Controls
{
	/// <summary>A checked text box (see ValidatedTextBox) used in the newer pages.</summary>
	public class HyperTextBox : ValidatedTextBox
	{
	}
}
