using EvbeDex.Common;

namespace QualeLio.UserControls
{
	/// <summary>
	/// What the sidebar controls share: their strings come from the global resources.
	/// </summary>
	internal static class SidebarCommon
	{
		public static string GlobalString(string id)
		{
			return ResourceManager.GetGlobalResourceString(id);
		}
	}
}
