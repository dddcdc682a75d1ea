using System;
using System.Collections.Generic;
using EvbeDex.ZallaLio.MailStore.Sharing;

namespace EvbeDex.ZallaLio.MailStore
{
	/// <summary>
	/// The mailboxes of the store: one MailboxManager per user address, kept while the store
	/// runs, so that every session and delivery works on the same folders.
	/// </summary>
	public partial class Mailman
	{
		private Dictionary<string, MailboxManager> mailboxManagers = new Dictionary<string, MailboxManager>(StringComparer.OrdinalIgnoreCase);

		/// <summary>
		/// The manager of a user's mailbox; false when the address is no local user.
		/// </summary>
		public bool GetMailboxManager(string address, out MailboxManager manager)
		{
			manager = null;
			User user = null;
			if (!GetUser(address, ref user))
				return false;

			string key = user.EmailAddress;
			lock (mailboxManagers)
			{
				if (!mailboxManagers.TryGetValue(key, out manager))
				{
					manager = new MailboxManager(key, user.MailboxPath);
					mailboxManagers[key] = manager;
				}
			}
			return true;
		}

		public bool GetMailboxManager(string domainName, string userName, out MailboxManager manager)
		{
			return GetMailboxManager(userName + "@" + domainName, out manager);
		}

		/// <summary>
		/// Hands out a user's mailbox manager to a session or delivery that holds it under id
		/// until it calls ReleaseAccess(id). NotFound when the address is no local user.
		/// </summary>
		public MailboxAccessReplyType RequestMailbox(string address, string id, bool exclusive, out MailboxManager manager)
		{
			if (!GetMailboxManager(address, out manager))
				return MailboxAccessReplyType.NotFound;

			return manager.RequestAccess(id, exclusive);
		}
	}
}
