using System;
using System.IO;
using System.Text;
using System.Web;
using System.Web.UI;
using System.Web.UI.HtmlControls;

namespace EvbeDex.Web.HttpHandlers
{
	/// <summary>
	/// Serves, as one style sheet, the CSS files of the current skin named in the request
	/// ("CommonCss.ashx?files=SM5;SV5&amp;theme=..."), and links pages to it.
	/// </summary>
	public class CommonCssHandler : IHttpHandler
	{
		/// <summary>Added to the link so browsers fetch the sheet again after an upgrade.</summary>
		public static string ProductVersionIndicator = "";

		/// <summary>URL of the combined sheet of the given files (';'-separated) for the page's skin.</summary>
		public static string GetCommonCssFile(Page page, string files)
		{
			return WebPath.VirtualAppPath + "CommonCss.ashx?files=" + HttpUtility.UrlEncode(files) + "&theme=" + HttpUtility.UrlEncode(page.Theme ?? "") + "&v=" + HttpUtility.UrlEncode(ProductVersionIndicator);
		}

		/// <summary>Links the control's page to the combined sheet of the given files (once per page).</summary>
		public static void RegisterCommonCssFile(Control control, string files)
		{
			Page page = control.Page;
			if (page == null || page.Header == null || page.Items["CommonCss:" + files] != null)
				return;
			page.Items["CommonCss:" + files] = true;
			HtmlLink link = new HtmlLink();
			link.Href = GetCommonCssFile(page, files);
			link.Attributes["rel"] = "stylesheet";
			link.Attributes["type"] = "text/css";
			page.Header.Controls.Add(link);
		}

		public bool IsReusable { get { return true; } }

		public void ProcessRequest(HttpContext context)
		{
			string theme = Path.GetFileName(context.Request.QueryString["theme"] ?? "");
			StringBuilder css = new StringBuilder();
			foreach (string name in (context.Request.QueryString["files"] ?? "").Split(new char[] { ';' }, StringSplitOptions.RemoveEmptyEntries))
			{
				string path = Path.Combine(Path.Combine(WebPath.PhysicalSkinPath, theme), Path.GetFileName(name) + ".css");
				if (File.Exists(path))
					css.AppendLine(File.ReadAllText(path));
			}
			context.Response.ContentType = "text/css";
			context.Response.Write(css.ToString());
		}
	}
}
