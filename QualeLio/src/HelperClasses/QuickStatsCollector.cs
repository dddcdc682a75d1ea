using EvbeDex.ZallaLio.Remoting;

namespace QualeLio.HelperClasses
{
	/// <summary>
	/// The server's quick statistics for the system administrator's dashboard panels
	/// </summary>
	internal static class QuickStatsCollector
	{
		public static SystemAdminQuickStats GetSystemAdminQuickStats(UserData usr)
		{
			return RemoteWrapper.GetSystemAdminQuickStats(usr);
		}
	}
}
