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

		/// <summary>The server's local time, as shown on pages.</summary>
		public static string ServerTimeString
		{
			get { return DateTime.Now.ToString("g"); }
		}
	}
}
