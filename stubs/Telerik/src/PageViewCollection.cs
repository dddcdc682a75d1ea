// Stand-in for Telerik RadControls: the page views of a RadMultiPage.
using System.Collections;
using System.Web.UI;

namespace Telerik.WebControls
{
	public class PageViewCollection : IEnumerable
	{
		private readonly ControlCollection controls;

		internal PageViewCollection(ControlCollection controls)
		{
			this.controls = controls;
		}

		public PageView this[int index] { get { return (PageView)controls[index]; } }
		public int Count { get { return controls.Count; } }
		public void Add(PageView view) { controls.Add(view); }
		public IEnumerator GetEnumerator() { return controls.GetEnumerator(); }
	}
}
