using System;
using System.Web.UI;

namespace EvbeDex.Web
{
	/// <summary>A user control shown inside an item of the sidebar's panel bar.</summary>
	public class SmarterPanelItem : UserControl
	{
		/// <summary>URL of the page shown in the content frame; the template marks the entry leading there.</summary>
		public string PageURL { get; set; }
	}
}
