// Stand-in for Telerik RadControls: a set of page views of which the selected one shows.
using System;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace Telerik.WebControls
{
	/// <summary>Renders every page view (so their fields post back) and hides all but the selected one.</summary>
	[ParseChildren(false)]
	[PersistChildren(true)]
	public class RadMultiPage : WebControl
	{
		public int SelectedIndex
		{
			get
			{
				for (int i = 0; i < Controls.Count; i++)
					if (Controls[i] is PageView && ((PageView)Controls[i]).Selected)
						return i;
				object o = ViewState["SelectedIndex"];
				return o == null ? 0 : (int)o;
			}
			set
			{
				ViewState["SelectedIndex"] = value;
				foreach (Control c in Controls)
					if (c is PageView)
						((PageView)c).Selected = false;
			}
		}

		public PageViewCollection PageViews { get { return new PageViewCollection(Controls); } }

		/// <summary>Only page views are kept from the markup (white space between them is dropped).</summary>
		protected override void AddParsedSubObject(object obj)
		{
			if (obj is PageView)
				base.AddParsedSubObject(obj);
		}

		public PageView SelectedPageView
		{
			get { int i = SelectedIndex; return i >= 0 && i < Controls.Count ? Controls[i] as PageView : null; }
		}

		protected override HtmlTextWriterTag TagKey { get { return HtmlTextWriterTag.Div; } }

		protected override void RenderContents(HtmlTextWriter writer)
		{
			int selected = SelectedIndex;
			for (int i = 0; i < Controls.Count; i++)
			{
				PageView view = Controls[i] as PageView;
				if (view != null && i == selected)
					view.Style.Remove("display");
				else if (view != null)
					view.Style["display"] = "none";
				Controls[i].RenderControl(writer);
			}
		}
	}
}
