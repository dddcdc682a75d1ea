using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Threading;
using System.Xml;

namespace EvbeDex.Common
{
	/// <summary>
	/// Translated strings by id, read from the translation files (&lt;culture&gt;.xml, for example en.xml or
	/// de-DE.xml) of the language folder. A lookup tries the current UI culture, its neutral culture, then English.
	/// A file holds &lt;translations&gt;&lt;string id="..."&gt;text&lt;/string&gt;...&lt;/translations&gt;; ids match
	/// without case and without a leading '@' or '~'.
	/// </summary>
	public class ResourceManager
	{
		private static readonly ResourceManager mrm = new ResourceManager();
		private static string languageFolder = null;
		private readonly Dictionary<string, Dictionary<string, string>> languages = new Dictionary<string, Dictionary<string, string>>(StringComparer.OrdinalIgnoreCase);
		private readonly object sync = new object();

		/// <summary>
		/// The one manager the program shares.
		/// </summary>
		public static ResourceManager MRM
		{
			get { return mrm; }
		}

		/// <summary>
		/// Reads the translation files from this folder, relative to the program's base directory.
		/// </summary>
		public static void SetRelativeLanguageFolder(string relativeFolder)
		{
			SetLanguageFolder(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, relativeFolder));
		}

		/// <summary>
		/// Reads the translation files from this folder.
		/// </summary>
		public static void SetLanguageFolder(string folder)
		{
			lock (mrm.sync)
			{
				languageFolder = folder;
				mrm.languages.Clear();
			}
		}

		/// <summary>
		/// The folder in use: the one set, else App_Data/Translations (web) or Translations beside the program or this library.
		/// </summary>
		public static string LanguageFolder
		{
			get
			{
				if (languageFolder != null)
					return languageFolder;
				string baseDir = AppDomain.CurrentDomain.BaseDirectory;
				string[] candidates = {
					Path.Combine(baseDir, Path.Combine("App_Data", "Translations")),
					Path.Combine(baseDir, "Translations"),
					Path.Combine(baseDir, Path.Combine("bin", "Translations")),
					Path.Combine(Path.GetDirectoryName(typeof(ResourceManager).Assembly.Location), "Translations")
				};
				foreach (string c in candidates)
				{
					if (Directory.Exists(c))
						return c;
				}
				return candidates[1];
			}
		}

		/// <summary>
		/// The string for id; when no file has it, the id without its leading mark.
		/// </summary>
		public static string GetGlobalResourceString(string id)
		{
			return GetGlobalResourceString(id, "");
		}

		/// <summary>
		/// The string for id; when no file has it, the id without its leading mark and without prefixToStrip.
		/// </summary>
		public static string GetGlobalResourceString(string id, string prefixToStrip)
		{
			string text = mrm.Find(id);
			if (text != null)
				return text;
			string key = Normalize(id);
			if (!string.IsNullOrEmpty(prefixToStrip) && key.StartsWith(Normalize(prefixToStrip), StringComparison.OrdinalIgnoreCase))
				key = key.Substring(Normalize(prefixToStrip).Length);
			return key;
		}

		/// <summary>
		/// The string for id; when no file has it, the id exactly as given.
		/// </summary>
		public static string GetGlobalResourceStringNoReplaceIfNotPresent(string id)
		{
			return mrm.Find(id) ?? id;
		}

		private static string Normalize(string id)
		{
			return (id ?? "").TrimStart('@', '~');
		}

		private string Find(string id)
		{
			string key = Normalize(id);
			CultureInfo ui = Thread.CurrentThread.CurrentUICulture;
			List<string> names = new List<string>();
			if (!string.IsNullOrEmpty(ui.Name))
			{
				names.Add(ui.Name);
				if (ui.Name.Contains("-"))
					names.Add(ui.Name.Split('-')[0]);
			}
			names.Add("en");
			foreach (string name in names)
			{
				string text;
				if (Load(name).TryGetValue(key, out text))
					return text;
			}
			return null;
		}

		private Dictionary<string, string> Load(string culture)
		{
			lock (sync)
			{
				Dictionary<string, string> d;
				if (languages.TryGetValue(culture, out d))
					return d;
				d = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
				string file = Path.Combine(LanguageFolder, culture + ".xml");
				if (File.Exists(file))
				{
					try
					{
						XmlDocument doc = new XmlDocument();
						doc.Load(file);
						foreach (XmlNode n in doc.DocumentElement.ChildNodes)
						{
							XmlElement e = n as XmlElement;
							if (e != null && e.HasAttribute("id"))
								d[Normalize(e.GetAttribute("id"))] = e.InnerText;
						}
					}
					catch
					{
					}
				}
				languages[culture] = d;
				return d;
			}
		}
	}
}
