namespace EvbeDex.ZallaLio.Remoting
{
	using System;
	using System.Net;

	/// <summary>
	/// Client side of IServers: static calls forwarded to the mail service's "Servers" object over
	/// TCP remoting (port 17001). Connect names the service's host; the first call connects to the
	/// local service when Connect was not called.
	/// </summary>
	public class RemoteServers
	{
		static IServers servers;

		private static IServers Proxy
		{
			get
			{
				if (servers == null)
					Connect(null);
				if (servers == null)
					throw new Exception("Not connected to remote server.");
				return servers;
			}
		}

		public static void Connect(string webServerAddress)
		{
			if (webServerAddress == "IPC")
				servers = (IServers)Activator.GetObject(typeof(IServers), "ipc://ZallaLio/Servers");
			else if (string.IsNullOrEmpty(webServerAddress))
				servers = (IServers)Activator.GetObject(typeof(IServers), "tcp://127.0.0.1:17001/Servers");
			else
				servers = (IServers)Activator.GetObject(typeof(IServers), "tcp://" + webServerAddress + ":17001/Servers");
		}

		public static bool IsSMTPRunning
		{
			get { return Proxy.IsSMTPRunning(); }
		}

		public static bool IsPOPRunning
		{
			get { return Proxy.IsPOPRunning(); }
		}

		public static bool IsIMAPRunning
		{
			get { return Proxy.IsIMAPRunning(); }
		}

		public static bool IsSpoolRunning
		{
			get { return Proxy.IsSpoolRunning(); }
		}

		public static CurrentStatistics GetCurrentStatistics(string sessionStr)
		{
			return Proxy.GetCurrentStatistics(sessionStr);
		}

		public static MessageTrafficStatistics GetMessageTrafficStatistics(string sessionStr)
		{
			return Proxy.GetMessageTrafficStatistics(sessionStr);
		}

		public static void UpdateWebStatistics(WebStatistics webStats)
		{
			Proxy.UpdateWebStatistics(webStats);
		}

		public static StatisticDataResult GetStats2(string sessionStr, StatisticData2Request statRequest)
		{
			return Proxy.GetStats2(sessionStr, statRequest);
		}

		public static ServerStatInfoGroup GetStats(string sessionStr)
		{
			return Proxy.GetStats(sessionStr);
		}

		public static ServerConnection[] GetConnectionInfoByIP(string sessionStr, ServerType serverType)
		{
			return Proxy.GetConnectionInfoByIP(sessionStr, serverType);
		}

		public static bool IsDecludeInstalled(string sessionStr)
		{
			return Proxy.IsDecludeInstalled(sessionStr);
		}

		public static IPAddress[] GetIpList()
		{
			return Proxy.GetIpList();
		}

		public static LoggedInUserInfo[] GetImapLoggedInUsers(string sessionStr)
		{
			return Proxy.GetImapLoggedInUsers(sessionStr);
		}

		public static void KillImapSession(string sessionStr, string sessionId)
		{
			Proxy.KillImapSession(sessionStr, sessionId);
		}

		public static LicenseData GetLicenseInfo()
		{
			return Proxy.GetLicenseInfo();
		}

		public static void SetLicenseKey(string licenseKey)
		{
			Proxy.SetLicenseKey(licenseKey);
		}

		public static void SetActivationKey(string activationKey)
		{
			Proxy.SetActivationKey(activationKey);
		}

		public static FavoriteReport[] GetFavoriteReports(string sessionStr)
		{
			return Proxy.GetFavoriteReports(sessionStr);
		}

		public static FavoriteReport GetFavoriteReport(string sessionStr, string idReport)
		{
			return Proxy.GetFavoriteReport(sessionStr, idReport);
		}

		public static void AddFavoriteReport(string sessionStr, FavoriteReport favoriteReport)
		{
			Proxy.AddFavoriteReport(sessionStr, favoriteReport);
		}

		public static void UpdateFavoriteReport(string sessionStr, FavoriteReport favoriteReport)
		{
			Proxy.UpdateFavoriteReport(sessionStr, favoriteReport);
		}

		public static void RemoveFavoriteReport(string sessionStr, string idReport)
		{
			Proxy.RemoveFavoriteReport(sessionStr, idReport);
		}

		public static CustomReport[] GetCustomReports(string sessionStr)
		{
			return Proxy.GetCustomReports(sessionStr);
		}

		public static CustomReport GetCustomReport(string sessionStr, string idReport)
		{
			return Proxy.GetCustomReport(sessionStr, idReport);
		}

		public static void AddCustomReport(string sessionStr, CustomReport customReport)
		{
			Proxy.AddCustomReport(sessionStr, customReport);
		}

		public static void UpdateCustomReport(string sessionStr, CustomReport customReport)
		{
			Proxy.UpdateCustomReport(sessionStr, customReport);
		}

		public static void RemoveCustomReport(string sessionStr, string idReport)
		{
			Proxy.RemoveCustomReport(sessionStr, idReport);
		}
	}
}
