using System;
using System.Web;
using System.Web.SessionState;
using EvbeDex.Web;

namespace QualeLio.HelperClasses
{
	/// <summary>
	/// Reads the values the browser keeps in cookies: single values by name (panel and section
	/// choices) and the "TreeToggle" cookie whose values ("prefix:node" = 1 or 0) say which tree
	/// nodes the user left open.
	/// </summary>
	public static class CookieParser
	{
		public static string GetCookieHashValue(HttpRequest request, string key)
		{
			HttpCookie cookie = request.Cookies[key];
			return cookie == null ? null : HttpUtility.UrlDecode(cookie.Value);
		}

		/// <summary>Copies the tree toggle states into the session for RadHelper.PerformTreeToggle.</summary>
		public static void ParseTreeToggle(HttpRequest request, HttpSessionState session)
		{
			HttpCookie cookie = request.Cookies["TreeToggle"];
			if (cookie == null || session == null)
				return;
			foreach (string key in cookie.Values.AllKeys)
			{
				int colon = key == null ? -1 : key.IndexOf(':');
				if (colon > 0)
					session[RadHelper.TreeToggleKey(key.Substring(0, colon), key.Substring(colon + 1))] = cookie.Values[key] == "1";
			}
		}
	}
}
