using System;
using System.IO;
using System.Web;
using System.Web.Hosting;

namespace EvbeDex.Web
{
	/// <summary>
	/// Paths of the web application: virtual ones (for links) end with '/', physical ones (on disk)
	/// end with the directory separator.
	/// </summary>
	public static class WebPath
	{
		/// <summary>The application's virtual root, e.g. "/" or "/Mail/".</summary>
		public static string VirtualAppPath
		{
			get
			{
				string root = HttpRuntime.AppDomainAppVirtualPath ?? "/";
				return root.EndsWith("/") ? root : root + "/";
			}
		}

		/// <summary>The application's virtual root without the closing '/'.</summary>
		public static string VirtualAppPathNS
		{
			get { return VirtualAppPath.TrimEnd('/'); }
		}

		/// <summary>Virtual folder of the skins (themes).</summary>
		public static string VirtualSkinPath
		{
			get { return VirtualAppPath + "App_Themes/"; }
		}

		/// <summary>Virtual folder of a skin's images.</summary>
		public static string ImagesPath(string theme)
		{
			return VirtualSkinPath + theme + "/Images/";
		}

		/// <summary>The application's folder on disk.</summary>
		public static string PhysicalAppPath
		{
			get
			{
				string root = HttpRuntime.AppDomainAppPath ?? AppDomain.CurrentDomain.BaseDirectory;
				return root.EndsWith(Path.DirectorySeparatorChar.ToString()) ? root : root + Path.DirectorySeparatorChar;
			}
		}

		/// <summary>Folder of the skins on disk.</summary>
		public static string PhysicalSkinPath
		{
			get { return PhysicalAppPath + "App_Themes" + Path.DirectorySeparatorChar; }
		}

		/// <summary>Folder of the spelling dictionaries on disk.</summary>
		public static string PhysicalSpellPath
		{
			get { return PhysicalAppPath + "App_Data" + Path.DirectorySeparatorChar + "Dictionaries" + Path.DirectorySeparatorChar; }
		}

		/// <summary>Absolute URL of the application's root as the current request reached it, e.g. "http://host:8080/".</summary>
		public static string HttpAbsoluteRootPath
		{
			get
			{
				HttpContext context = HttpContext.Current;
				if (context == null)
					return VirtualAppPath;
				return context.Request.Url.GetLeftPart(UriPartial.Authority) + VirtualAppPath;
			}
		}
	}
}
