using System;
using System.IO;
using System.Web;
using System.Web.Caching;
using System.Web.Hosting;

namespace EvbeDex.Web
{
	/// <summary>Files of the web application read once and kept in the cache for a while.</summary>
	public static class CacheHelper
	{
		/// <summary>The text of the file at the virtual path, cached for the given minutes (or until the file changes).</summary>
		public static string GetTextFileVirtual(string virtualPath, int minutes)
		{
			string key = "TextFile:" + virtualPath;
			string text = HttpRuntime.Cache[key] as string;
			if (text != null)
				return text;
			string path = HostingEnvironment.MapPath(virtualPath);
			text = File.ReadAllText(path);
			HttpRuntime.Cache.Insert(key, text, new CacheDependency(path), DateTime.UtcNow.AddMinutes(minutes), Cache.NoSlidingExpiration);
			return text;
		}
	}
}
