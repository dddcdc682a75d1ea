using EvbeDex.ZallaLio.Remoting.DataClasses;

namespace EvbeDex.ZallaLio.Remoting
{
	/// <summary>
	/// Server process control, statistics and licensing; the start, stop and license members take
	/// no session string.
	/// </summary>
	public interface IServers
	{
		/// <summary>
		/// Returns a ticket string used to poll GetTicketResults or to abort the running process.
		/// </summary>
		string				StartTickettedProcess(string processname, string options);
		/// <summary>
		/// includeResultBody decides whether the result body comes back with the status.
		/// </summary>
		TicketResult		GetTicketResults(string ticket, bool includeResultBody);
		void				AbortTickettedProcess(string ticket);

		bool				IsSMTPRunning();
		bool				IsSpoolRunning();
		bool				IsPOPRunning();
		bool				IsIMAPRunning();
		bool				IsPopRetrievalRunning();
		bool				LDAP_IsRunning();
		void				StartSMTPServer();
		void				StopSMTPServer();
		void				StartPOPServer();
		void				StopPOPServer();
		void				StartIMAPServer();
		void				StopIMAPServer();
		void				StartSpool();
		void				StopSpool();
		void				StartPopRetrievalServer();
		void				StopPopRetrievalServer();
		void				LDAP_StartServer();
		void				LDAP_StopServer();
		
		CurrentStatistics	GetCurrentStatistics(string sessionStr);
		MessageTrafficStatistics	GetMessageTrafficStatistics(string sessionStr);
		void				UpdateWebStatistics(WebStatistics webStats);

		// New
		StatisticDataResult	GetStats2(string sessionStr, StatisticData2Request statRequest);

		ServerStatInfoGroup	GetStats(string sessionStr);
		ServerConnection[]	GetConnectionInfoByIP(string sessionStr, ServerType serverType);

		bool				IsDecludeInstalled(string sessionStr);
		System.Net.IPAddress[] GetIpList();
		LoggedInUserInfo[]	GetImapLoggedInUsers(string sessionStr);
		void				KillImapSession(string sessionStr, string sessionId);

		/// <summary>
		/// License calls take no session string, unlike most of this contract.
		/// </summary>
		LicenseData			GetLicenseInfo();
		void				SetLicenseKey(string licenseKey);
		void				SetActivationKey(string activationKey);

		//Favorite Reports
		FavoriteReport[]				GetFavoriteReports(string sessionStr);
		FavoriteReport					GetFavoriteReport(string sessionStr, string idReport);
		void							AddFavoriteReport(string sessionStr, FavoriteReport favoriteReport);
		void							UpdateFavoriteReport(string sessionStr, FavoriteReport favoriteReport);
		void							RemoveFavoriteReport(string sessionStr, string idReport);

		//Custom Reports
		CustomReport[]					GetCustomReports(string sessionStr);
		CustomReport					GetCustomReport(string sessionStr, string idReport);
		void							AddCustomReport(string sessionStr, CustomReport customReport);
		void							UpdateCustomReport(string sessionStr, CustomReport customReport);
		void							RemoveCustomReport(string sessionStr, string idReport);
	}
}
