using System;
using System.Collections.Generic;
using System.IO;
using System.Web;

namespace EvbeDex.Web.HttpHandlers
{
	/// <summary>
	/// Serves a file of App_Data/Temp (a rendered chart, an export) to whoever holds the certificate
	/// it was registered with, until the registration runs out.
	/// </summary>
	public class TempResourceHandler : IHttpHandler
	{
		private static readonly Dictionary<string, KeyValuePair<string, DateTime>> certs = new Dictionary<string, KeyValuePair<string, DateTime>>(StringComparer.OrdinalIgnoreCase);

		/// <summary>Allows the file to be fetched with the certificate for the given time.</summary>
		public static void RegisterCert(string file, string cert, TimeSpan lifetime)
		{
			lock (certs)
				certs[file] = new KeyValuePair<string, DateTime>(cert, DateTime.UtcNow + lifetime);
		}

		public bool IsReusable { get { return true; } }

		public void ProcessRequest(HttpContext context)
		{
			string file = context.Request.QueryString["file"];
			string cert = context.Request.QueryString["cert"];
			KeyValuePair<string, DateTime> entry;
			bool valid;
			lock (certs)
				valid = file != null && certs.TryGetValue(file, out entry) && entry.Key == cert && entry.Value > DateTime.UtcNow;
			string path = valid ? Path.Combine(Path.Combine(WebPath.PhysicalAppPath, "App_Data"), Path.Combine("Temp", Path.GetFileName(file))) : null;
			if (path == null || !File.Exists(path))
			{
				context.Response.StatusCode = 404;
				return;
			}
			context.Response.ContentType = MimeType(path);
			context.Response.WriteFile(path);
		}

		private static string MimeType(string path)
		{
			switch (Path.GetExtension(path).ToLowerInvariant())
			{
				case ".png": return "image/png";
				case ".gif": return "image/gif";
				case ".jpg":
				case ".jpeg": return "image/jpeg";
				case ".svg": return "image/svg+xml";
				case ".csv": return "text/csv";
				case ".htm":
				case ".html": return "text/html";
				default: return "application/octet-stream";
			}
		}
	}
}
