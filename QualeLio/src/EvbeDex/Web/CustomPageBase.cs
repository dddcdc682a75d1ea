using System;
using System.Web.UI;

namespace EvbeDex.Web
{
	/// <summary>
	/// Base of the web interface's pages: the title of the HTML document and the server's time.
	/// </summary>
	public class CustomPageBase : Page
	{
		/// <summary>Title written into the HTML document's head.</summary>
		public virtual string HTMLTitle
		{
			get { return Title; }
		}

		/// <summary>Whether this request only refreshes part of the page (an AJAX call back).</summary>
		public bool AjaxCallback { get; set; }

		/// <summary>Message of a successful action, shown at the top of the page.</summary>
		public string ResultSuccess { get; set; }

		/// <summary>Message of a failed action, shown at the top of the page.</summary>
		public string ResultFailure { get; set; }

		/// <summary>Whether the page's output is sent as written, without the optimizing of its markup.</summary>
		public bool DontOptimize { get; set; }

		/// <summary>The part of the skin the page is drawn with ("Standard", "Plain" ...).</summary>
		public string SkinPart { get; set; }

		/// <summary>Whether the page is shown inside the system administrator's master page.</summary>
		public bool AdminPage { get; set; }

		/// <summary>Adds markup (a meta tag, a base element ...) to the page's head.</summary>
		public void AddHeadItem(string html)
		{
			if (Header != null)
				Header.Controls.Add(new LiteralControl(html));
		}

		/// <summary>The server's local time, as shown on pages.</summary>
		public static string ServerTimeString
		{
			get { return DateTime.Now.ToString("g"); }
		}
	}
}
