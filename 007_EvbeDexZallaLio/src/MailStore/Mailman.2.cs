using System;
using System.Collections.Generic;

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
		/// The manager of a user's mailbox, or of a mailing list's (its digest folders live in the
		/// list directory); false when the address is neither.
		/// </summary>
		public bool GetMailboxManager(string address, out MailboxManager manager)
		{
			manager = null;
			User user = null;
			List list;
			string key, directory;
			if (GetUser(address, ref user))
			{
				key = user.EmailAddress;
				directory = user.MailboxPath;
			}
			else if (GetList(address, out list))
			{
				key = address.Trim();
				directory = list.directory;
			}
			else
				return false;

			lock (mailboxManagers)
			{
				if (!mailboxManagers.TryGetValue(key, out manager))
				{
					manager = new MailboxManager(key, directory);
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
		/// Hands out a mailbox manager to a session or delivery that holds it under id until it
		/// calls ReleaseAccess(id). NotFound when the address is no local user or list.
		/// </summary>
		public MailboxAccessReplyType RequestMailbox(string address, string id, bool exclusive, out MailboxManager manager)
		{
			if (!GetMailboxManager(address, out manager))
				return MailboxAccessReplyType.NotFound;

			return manager.RequestAccess(id, exclusive);
		}
	}
}
