using System;
using System.IO;
using EvbeDex.Web;

namespace QualeLio.HelperClasses
{
	/// <summary>Checks that the web interface may write where it keeps its files (App_Data and its Temp folder).</summary>
	public static class FolderPermissions
	{
		public static bool CheckFolderPermissions()
		{
			string appData = Path.Combine(WebPath.PhysicalAppPath, "App_Data");
			foreach (string folder in new[] { appData, Path.Combine(appData, "Temp") })
			{
				try
				{
					Directory.CreateDirectory(folder);
					string probe = Path.Combine(folder, "permcheck_" + Guid.NewGuid().ToString("N") + ".tmp");
					File.WriteAllText(probe, "");
					File.Delete(probe);
				}
				catch
				{
					return false;
				}
			}
			return true;
		}
	}
}
