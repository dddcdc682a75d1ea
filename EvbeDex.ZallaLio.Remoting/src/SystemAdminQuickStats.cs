using System;

namespace EvbeDex.ZallaLio.Remoting
{
	/// <summary>
	/// Contains quick stats for the initial overview screen
	/// </summary>
	[Serializable]
	public class SystemAdminQuickStats
	{
		/// <summary>
		/// The total number of sites on the server
		/// </summary>
		public int totalSites;

		/// <summary>
		/// The maximum number of sites this application is licensed for
		/// </summary>
		public int maxSites;

		/// <summary>
		/// The total number of users on the server
		/// </summary>
		public int totalUsers;

		/// <summary>
		/// The maximum number of users this application is licensed for
		/// </summary>
		public int maxUsers;

		/// <summary>
		/// The number of SMTP threads active at the time of the query
		/// </summary>
		public int smtpThreads;

		/// <summary>
		/// The number of POP threads active at the time of the query
		/// </summary>
		public int popThreads;

		/// <summary>
		/// The number of POP Retrieval threads active at the time of the query
		/// </summary>
		public int popRetThreads;

		/// <summary>
		/// The number of LDAP threads active at the time of the query
		/// </summary>
		public int LDAP_Threads;

		/// <summary>
		/// The number of IMAP threads active at the time of the query
		/// </summary>
		public int imapThreads;

		/// <summary>
		/// The number of relay threads active at the time of the query
		/// </summary>
		public int relayThreads;

		/// <summary>
		/// The number of spool messages in the spool directories
		/// </summary>
		public int spoolSize;

		/// <summary>
		/// The uptime of the smartermail services since they were last restarted
		/// </summary>
		public TimeSpan upTime;

		/// <summary>
		/// Drive usage breakdown for the disk where the Domains folder lives
		/// </summary>
		public DriveData[] driveData = new DriveData[0];

		/// <summary>
		/// The client's process memory, in bytes
		/// </summary>
		public int ProcessMemory = -1;

		/// <summary>
		/// The client's percentage CPU usage, 0-100.
		/// </summary>
		public int CPU = -1;
	}
}
