// Stand-in for Telerik RadControls: one page of a RadMultiPage.
using System;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace Telerik.WebControls
{
	[ParseChildren(false)]
	[PersistChildren(true)]
	public class PageView : WebControl
	{
		public bool Selected
		{
			get { object o = ViewState["Selected"]; return o != null && (bool)o; }
			set { ViewState["Selected"] = value; }
		}

		protected override HtmlTextWriterTag TagKey { get { return HtmlTextWriterTag.Div; } }
	}
}
