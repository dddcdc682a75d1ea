/*
 * Declares the spool management contract: listing, removing, resetting, prioritizing and pushing
 * queued messages, sending mail list digests, and reading spool counts. Every member takes the
 * session string first, and each single spooled message is named by the pair of a file name and a
 * spool name.
 */
using System.Collections.Generic;

namespace EvbeDex.ZallaLio.Remoting
{
	public interface ISpool
	{
		// Spool Management
		SpoolListData	GetSpoolMessages(string sessionStr);
		SpoolListData	GetSpoolMessages(string sessionStr, int count);
		/// <summary>
		/// The widest listing overload adds sort, search and filter strings to the count.
		/// </summary>
		SpoolListData	GetSpoolMessages(string sessionStr, int count, string sortStr, string search, string filter);
		void			RemoveMessage(string sessionStr, string fileName, string spoolName);
		void			RemoveAllMessages(string sessionStr);
		void			ResetAllMessages(string sessionStr);
		void			PushMessageDelivery(string sessionStr, string fileName, string spoolName);
		void			SetMessagePriority(string sessionStr, string fileName, string spoolName, int priority);
		SpoolMessageRecipient[] ListRecipients(string sessionStr, string fileName, string spoolName);
		MessageData		GetSpoolMessage(string sessionStr, string fileName, string spoolName);

		// Mail List Digest
		void SendMailListDigest(string sessionStr, string listAddress);

		// Misc
		bool IsRunning(string sessionStr);
		void Reload(string sessionStr, int count);

		int GetSpoolMessageCount(string sessionStr, bool reload);
        int GetDecludeMessageCount(string sessionStr, bool reload);
		GatewayStats[] GetGatewaySpoolCounts(string sessionStr);
	}
}
