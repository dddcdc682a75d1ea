using System;
using System.Collections.Generic;
using System.IO;

namespace EvbeDex.Web
{
	/// <summary>The skins installed: the folders of App_Themes, by name.</summary>
	public static class SkinXml
	{
		public static string[] GetV5Skins()
		{
			List<string> skins = new List<string>();
			DirectoryInfo dir = new DirectoryInfo(WebPath.PhysicalSkinPath);
			if (dir.Exists)
				foreach (DirectoryInfo skin in dir.GetDirectories())
					skins.Add(skin.Name);
			skins.Sort(StringComparer.OrdinalIgnoreCase);
			return skins.ToArray();
		}
	}
}
