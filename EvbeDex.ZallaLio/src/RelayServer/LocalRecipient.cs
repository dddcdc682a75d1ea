using System;
using System.Collections.Generic;
using EvbeDex.ZallaLio.MailStore;

namespace EvbeDex.ZallaLio.RelayServer
{
	/// <summary>
	/// A recipient whose mailbox is on this server. Its user, domain and mailbox manager are
	/// looked up in the store on first use (null when the address has none), and the filter
	/// actions decided for it queue in deliveryActions.
	/// </summary>
	public class LocalRecipient : Recipient
	{
		public string mailboxName = "";
		public string filterName = "";
		public bool bounced = false;
		public bool deleted = false;
		public bool deletedOnForward = false;
		public bool delivered = false;
		public bool forwarded = false;

		/// <summary>
		/// Null until the first LoadActions.
		/// </summary>
		public List<DeliveryAction> deliveryActions = null;

		private User user;
		private Domain domain;
		private MailboxManager mailboxManager;

		public LocalRecipient(string recipientAddress)
			: this(recipientAddress, "", null)
		{
		}

		public LocalRecipient(string recipientAddress, string rootRecipient, InheritedRecipientSettings irs)
			: base(recipientAddress, rootRecipient, irs)
		{
		}

		public User User
		{
			get
			{
				if (user == null)
					Mailman.Get().GetUser(RecipientAddress, ref user);
				return user;
			}
		}

		public Domain Domain
		{
			get
			{
				if (domain == null)
					Mailman.Get().GetDomain(DomainName, out domain);
				return domain;
			}
		}

		public MailboxManager MailboxManager
		{
			get
			{
				if (mailboxManager == null)
					Mailman.Get().GetMailboxManager(RecipientAddress, out mailboxManager);
				return mailboxManager;
			}
		}

		/// <summary>
		/// Queues the actions after those already loaded.
		/// </summary>
		public void LoadActions(ContentFilterAction2[] actions)
		{
			if (deliveryActions == null)
				deliveryActions = new List<DeliveryAction>();

			foreach (ContentFilterAction2 action in actions)
				deliveryActions.Add(new DeliveryAction(action));
		}
	}
}
