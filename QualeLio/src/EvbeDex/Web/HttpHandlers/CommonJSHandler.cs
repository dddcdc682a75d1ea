using System;
using System.IO;
using System.Text;
using System.Web;
using System.Web.UI;

namespace EvbeDex.Web.HttpHandlers
{
	/// <summary>
	/// Serves the web interface's scripts as one file: the named files (';'-separated, without
	/// ".js") of the Scripts folder, or all of them when none is named.
	/// </summary>
	public class CommonJSHandler : IHttpHandler
	{
		/// <summary>URL of the combined script of the given files (all when empty).</summary>
		public static string GetCommonJSLink(Page page, string files)
		{
			return WebPath.VirtualAppPath + "CommonJS.ashx?files=" + HttpUtility.UrlEncode(files ?? "") + "&v=" + HttpUtility.UrlEncode(CommonCssHandler.ProductVersionIndicator);
		}

		public bool IsReusable { get { return true; } }

		public void ProcessRequest(HttpContext context)
		{
			string folder = Path.Combine(WebPath.PhysicalAppPath, "Scripts");
			string[] names = (context.Request.QueryString["files"] ?? "").Split(new char[] { ';' }, StringSplitOptions.RemoveEmptyEntries);
			StringBuilder js = new StringBuilder();
			if (names.Length == 0 && Directory.Exists(folder))
				foreach (string file in Directory.GetFiles(folder, "*.js"))
					js.AppendLine(File.ReadAllText(file));
			foreach (string name in names)
			{
				string path = Path.Combine(folder, Path.GetFileName(name) + ".js");
				if (File.Exists(path))
					js.AppendLine(File.ReadAllText(path));
			}
			context.Response.ContentType = "text/javascript";
			context.Response.Write(js.ToString());
		}
	}
}
