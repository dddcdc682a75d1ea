/*
 * Declares the remoting contract for starting, stopping and checking the individual servers,
 * running ticketed processes, reading statistics and connections, managing the license, and
 * keeping session-level favorite and custom reports. Ticketed processes are started once and then
 * queried or aborted by a ticket string.
 */
using EvbeDex.ZallaLio.Remoting.DataClasses;

namespace EvbeDex.ZallaLio.Remoting
{
	/// <summary>
	/// Server process control, statistics and licensing; the status and license members take no
	/// session string.
	/// </summary>
	public interface IServers
	{
		/// <summary>
		/// Returns a string, and the two members after it address a process by a ticket string plus
		/// the session.
		/// </summary>
		string				StartTickettedProcess(string sessionStr, string processname, string options);
		TicketResult		GetTicketResults(string sessionStr, string ticket, bool includeResultBody);
		void				AbortTickettedProcess(string sessionStr, string ticket);

		/// <summary>
		/// The six running checks take no session; SMTP, POP, IMAP, spool, POP retrieval and LDAP
		/// each have a matching Start and Stop that do.
		/// </summary>
		bool				IsSMTPRunning();
		bool				IsSpoolRunning();
		bool				IsPOPRunning();
		bool				IsIMAPRunning();
		bool				IsPopRetrievalRunning();
		bool				LDAP_IsRunning();
		void				StartSMTPServer(string sessionStr);
		void				StopSMTPServer(string sessionStr);
		void				StartPOPServer(string sessionStr);
		void				StopPOPServer(string sessionStr);
		void				StartIMAPServer(string sessionStr);
		void				StopIMAPServer(string sessionStr);
		void				StartSpool(string sessionStr);
		void				StopSpool(string sessionStr);
		void				StartPopRetrievalServer(string sessionStr);
		void				StopPopRetrievalServer(string sessionStr);
		void				LDAP_StartServer(string sessionStr);
		void				LDAP_StopServer(string sessionStr);
		
		CurrentStatistics	GetCurrentStatistics(string sessionStr);
		MessageTrafficStatistics	GetMessageTrafficStatistics(string sessionStr);
		void				UpdateWebStatistics(WebStatistics webStats);

		// New
		StatisticDataResult	GetStats2(string sessionStr, StatisticData2Request statRequest);

		ServerStatInfoGroup	GetStats(string sessionStr);
		ServerConnection[]	GetConnectionInfoByIP(string sessionStr, ServerType serverType);

		bool				IsDecludeInstalled(string sessionStr);
		/// <summary>
		/// Takes no session and returns System.Net.IPAddress values, named in full because the file
		/// imports only the DataClasses namespace.
		/// </summary>
		System.Net.IPAddress[] GetIpList();
		LoggedInUserInfo[]	GetImapLoggedInUsers(string sessionStr);
		/// <summary>
		/// The IMAP session to end is named by its sessionId string, which is separate from the
		/// caller's own sessionStr.
		/// </summary>
		void				KillImapSession(string sessionStr, string sessionId);

		LicenseData			GetLicenseInfo();
		void				SetLicenseKey(string licenseKey);
		void				SetActivationKey(string activationKey);

		//Favorite Reports
		FavoriteReport[]				GetFavoriteReports(string sessionStr);
		/// <summary>
		/// These reports take only the session, unlike the IMail members of the same names, which
		/// add an email string.
		/// </summary>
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
