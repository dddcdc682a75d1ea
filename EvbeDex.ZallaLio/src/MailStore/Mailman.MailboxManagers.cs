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
				key = list.name + "@" + GetDomainNameFromAlias(DomainPart(address.Trim()));
				directory = list.directory;
			}
			else
				return false;

			lock (mailboxManagers)
			{
				if (!mailboxManagers.TryGetValue(key, out manager))
				{
					manager = new MailboxManager(key, directory);
					if (user != null)
						manager.sizeUpdateEvent += user.domain.UpdateMailboxManagerSize;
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

		/// <summary>
		/// What a user may do in another user's folder, from the folder's shares in the owner's
		/// domain: a share naming the user decides; otherwise the widest share of a group the
		/// user is in; otherwise None.
		/// </summary>
		public SharingPermission GetMailboxSharePermission(string userAddress, ShareConnector connector, Mailbox mailbox)
		{
			User user = null;
			Domain domain;
			string ownerDomain = connector.OwnerUsername.IndexOf('@') != -1 ? DomainPart(connector.OwnerUsername) : DomainPart(userAddress);
			if (mailbox == null || !GetUser(userAddress, ref user) || !GetDomain(ownerDomain, out domain))
				return SharingPermission.None;

			mailbox.LoadShares(domain);
			SharingPermission best = SharingPermission.None;
			foreach (Share share in mailbox.Shares)
			{
				if (share.IsShareuserUserGroup)
				{
					UserGroup group = domain.UserGroups.GetUserGroup(share.ID);
					if (group != null && group.Contains(user.UserName, user.Security.isDomainAdmin) && share.Permission > best)
						best = share.Permission;
				}
				else if (String.Compare(share.ID.IndexOf('@') != -1 ? share.ID : share.ID + "@" + domain.name, user.EmailAddress, true) == 0)
					return share.Permission;
			}
			return best;
		}

		/// <summary>
		/// True when the user may read the shared folder (AppendOnly does not count).
		/// </summary>
		public bool IsAllowedAccessToSharedMailbox(string userAddress, ShareConnector connector, Mailbox mailbox)
		{
			return GetMailboxSharePermission(userAddress, connector, mailbox) > SharingPermission.AppendOnly;
		}
	}
}
