// Stand-in for Telerik RadControls: without client AJAX, a post back to it raises AjaxRequest and its scripts run at load.
using System;
using System.Collections.Generic;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace Telerik.WebControls
{
	public class RadAjaxManager : WebControl, IPostBackEventHandler
	{
		private readonly List<string> responseScripts = new List<string>();

		public delegate void AjaxRequestEventHandler(object sender, AjaxRequestEventArgs e);

		public event AjaxRequestEventHandler AjaxRequest;

		public bool EnableAJAX { get; set; } = true;
		public bool EnablePageHeadUpdate { get; set; } = true;

		/// <summary>Requests are whole-page post backs here, never partial ones.</summary>
		public bool IsAjaxRequest { get { return false; } }

		/// <summary>Scripts run when the answer loads.</summary>
		public List<string> ResponseScripts { get { return responseScripts; } }

		protected override void OnPreRender(EventArgs e)
		{
			base.OnPreRender(e);
			if (Page != null && responseScripts.Count > 0)
				Page.ClientScript.RegisterStartupScript(GetType(), UniqueID, string.Join("\r\n", responseScripts.ToArray()), true);
		}

		protected override void Render(HtmlTextWriter writer)
		{
		}

		void IPostBackEventHandler.RaisePostBackEvent(string eventArgument)
		{
			if (AjaxRequest != null)
				AjaxRequest(this, new AjaxRequestEventArgs(eventArgument));
		}
	}
}
