using System.Collections.Generic;
using System;

namespace EvbeDex.ZallaLio.Remoting
{
	/// <summary>
	/// Represents current server statistics such as how many threads are in use, disk activity, etc.
	/// </summary>
	[Serializable]
	public class CurrentStatistics
	{
		/// <summary>
		/// Meant to represent the percent of CPU that is in use.
		/// </summary>
		public int cpu = 0;
		/// <summary>
		/// Total amount of memory in use by the application.
		/// </summary>
		public int memory = 0;
		/// <summary>
		/// Number of threads in use for SMTP
		/// </summary>
		public int smtpThreads = 0;
		/// <summary>
		/// Number of threads in use for POP
		/// </summary>
		public int popThreads = 0;
		/// <summary>
		/// Number of theads in use for IMAP
		/// </summary>
		public int imapThreads = 0;
		/// <summary>
		/// Number of threads in use for LDAP
		/// </summary>
		public int ldapThreads = 0;
		/// <summary>
		/// Number of threads in use to resolve message delivery
		/// </summary>
		public int deliveryThreads = 0;
		/// <summary>
		/// Number of threads in use for POP Retrieval
		/// </summary>
		public int popRetrievalThreads = 0;
		/// <summary>
		/// Number of messages in queue to remote delivery
		/// </summary>
		public int spoolCount = 0;
		/// <summary>
		/// Number of messages that have failed remote delivery and are waiting to retry sending.
		/// </summary>
		public int spoolRetryCount = 0;
		/// <summary>
		/// Number of current web sessions
		/// </summary>
		public int onlineUsers = 0;
		/// <summary>
		/// Represents the disk activity (in percent) since last check.
		/// </summary>
		public Dictionary<string, int> DiskActivity = new Dictionary<string, int>();
		/// <summary>
		/// Number of temporarily blocked ips for SMTP
		/// </summary>
		public int blockedSMTPIP = 0;
		/// <summary>
		/// Number of temporarily blocked ips for POP
		/// </summary>
		public int blockedPOPIP = 0;
		/// <summary>
		/// Number of temporarily blocked ips for IMAP
		/// </summary>
		public int blockedIMAPIP = 0;
		/// <summary>
		/// Total amount of system memory
		/// </summary>
		public long totalSystemMemory = 0;
		/// <summary>
		/// Total DNS cache misses
		/// </summary>
		public long dnsCacheMisses = 0;
		/// <summary>
		/// Total DNS cache hits
		/// </summary>
		public long dnsCacheHits = 0;
		/// <summary>
		/// Total items in DNS cache
		/// </summary>
		public long dnsCacheTotalItems = 0;
		
		/// <summary>
		/// Create a new CurrentStatistics
		/// </summary>
		public CurrentStatistics(){}
	}
}
