using System;
using System.Collections.Generic;
using System.IO;
using System.Web;

namespace EvbeDex.Web.Localization
{
	/// <summary>
	/// A language the interface is translated into: a folder of App_Data/Translations named after
	/// the culture. The visitor's choice is kept in the session.
	/// </summary>
	public class Translation
	{
		private const string SessionKey = "CurrentTranslation";

		public Translation(string culture, string folder)
		{
			Culture = culture;
			Folder = folder;
		}

		public string Culture { get; private set; }
		public string Folder { get; private set; }

		/// <summary>The translations there are, by culture name (case-insensitive).</summary>
		public static Dictionary<string, Translation> GetDictionary()
		{
			Dictionary<string, Translation> translations = new Dictionary<string, Translation>(StringComparer.OrdinalIgnoreCase);
			DirectoryInfo dir = new DirectoryInfo(Path.Combine(Path.Combine(WebPath.PhysicalAppPath, "App_Data"), "Translations"));
			if (dir.Exists)
				foreach (DirectoryInfo sub in dir.GetDirectories())
					translations[sub.Name] = new Translation(sub.Name, sub.FullName);
			return translations;
		}

		/// <summary>The translation the visitor chose (null: the browser's language).</summary>
		public static Translation CurrentTranslation
		{
			get
			{
				HttpContext context = HttpContext.Current;
				return context == null || context.Session == null ? null : context.Session[SessionKey] as Translation;
			}
			set
			{
				HttpContext context = HttpContext.Current;
				if (context != null && context.Session != null)
					context.Session[SessionKey] = value;
			}
		}
	}
}
