/*
 * Answers IMAP LIST and LSUB requests for one user. The constructor snapshots the user's own
 * mailboxes, their subscriptions and any shared mailboxes the user may access into MailboxWrapper
 * lists carrying unseen counts. List then joins the reference and pattern, upper-cases the result
 * and matches it against one of those lists by a trailing "%", a trailing "*" or the exact name,
 * producing one response line per match. Errors while reading shared mailboxes are swallowed, so
 * the user's own mailboxes are still listed.
 */
using System.Collections;
using EvbeDex.Common;
using EvbeDex.ZallaLio.MailStore;
using EvbeDex.ZallaLio.MailStore.Sharing;

namespace TcpServerLib.IMAP
{
	public class ListParser
	{
		private static Mailman mailman;

		private static Mailman Mailman
		{
			get
			{
				if (mailman == null)
				{
					mailman = Mailman.Get();
				}
				return mailman;
			}
		}
		private User _user;
		/// <summary>
		/// Loaded on first use through Mailman.GetUser with userName, so userName must be set
		/// before this is read, as the constructor does.
		/// </summary>
		private User User
		{
			get
			{
				if (_user == null)
				{
					Mailman.GetUser(userName, ref _user);
				}
				return _user;
			}
		}

		private ArrayList subscribedList = new ArrayList();
		private ArrayList mailboxList = new ArrayList();
		private string userName = "";
		private bool subscriptionsOnly;
		private MailboxManager mm;

		public ListParser(string userName, MailboxManager mm, bool subscriptionsOnly)
		{
			// Requires a string to list mailboxes
			this.userName = userName;
			this.mm = mm;
			this.subscriptionsOnly = subscriptionsOnly;

			string userOnly = Parser.StripDomain(userName);
			Mailbox mailbox = null;

			// Iterates over a copied list, so changes to the manager's collection during the loop
			// cannot break the enumeration; names whose mailbox cannot be fetched are skipped.
			foreach (EvbeDex.ZallaLio.MailStore.MailboxInfo mi in new System.Collections.Generic.List<EvbeDex.ZallaLio.MailStore.MailboxInfo>(mm.MailboxNames))
			{
				mailbox = mm.GetMailbox(mi.name);
				if (mailbox != null)
				{
					mailboxList.Add(new MailboxWrapper(mi.name, mailbox.GetUnseenCount()));
				}
			}
			foreach (string mailboxName in (ArrayList)mm.SubscribedList.Clone())
			{
				mailbox = mm.GetMailbox(mailboxName);
				if (mailbox != null)
				{
					subscribedList.Add(new MailboxWrapper(mailboxName, mailbox.GetUnseenCount()));
				}
			}

			try
			{
				MailboxManager sharedManager = null;
				Mailbox sharedMailbox = null;
				string ownerMatch;
				foreach (ShareConnector sc in User.ShareConnectors)
				{
					if (sc.Type == ShareType.Mailbox)
					{
						ownerMatch = string.Format("{0}@{1}", sc.OwnerUsername, userOnly);
						Mailman.GetMailboxManager(ownerMatch, out sharedManager);
						sharedMailbox = sharedManager.GetMailbox(sc.ItemOriginalName);
						if (sharedMailbox != null && Mailman.IsAllowedAccessToSharedMailbox(userName, sc, sharedMailbox))
						{
							int unseenCount = sharedMailbox.GetUnseenCount();
							// Shared mailboxes appear under the connector's friendly name, not the
							// owner's original name, and share one unseen count between both
							// lists.
							mailboxList.Add(new MailboxWrapper(sc.ItemFriendlyName, unseenCount));
							if (sc.Subscribed)
								subscribedList.Add(new MailboxWrapper(sc.ItemFriendlyName, unseenCount));
						}
					}
				}
			}
			catch
			{
			}
		}

		/// <summary>
		/// Keeps the text up to and including the last delimiter, e.g. "INBOX/SUB/A%" gives
		/// "INBOX/SUB/"; no delimiter, or one only at position 0, gives "".
		/// </summary>
		private string StripToHierarchy(string matchStr, char delimeter)
		{
			int lastDiv = matchStr.LastIndexOf(delimeter);
			if (lastDiv == -1 || lastDiv == 0) return "";
			else return matchStr.Substring(0, lastDiv) + delimeter;
		}

		public ArrayList List(string reference, string mailboxName)
		{
			ArrayList list = new ArrayList();

			string command = subscriptionsOnly ? "* LSUB" : "* LIST";	// we use this to send the correct string back
			// If name begins with "/", strips off the initial "/" and concatenates it to
			// the end of reference argument (e.g. if arguments are "inbox/sub" and "/a*'
			// we get "inbox/sub/a*")

			// In standard IMAP an empty mailboxName will return the root
			// see http://www.faqs.org/rfcs/rfc2060.html section 6.3.8
			if (mailboxName.Length == 0)
			{
				// An empty pattern yields only the hierarchy line, reporting "/" as the delimiter
				// and marking the root as not selectable.
				list.Add(command + " (\\Noselect) \"/\" \"\"\r\n");
			}
			else
			{
				// Have to turn the mailboxName into a LIKE/CONTAINS argument that we can then turn around and search via
				ArrayList listToUse = subscriptionsOnly ? subscribedList : mailboxList;
				// Upper-cased so matching against each wrapper's upper-cased name ignores case.
				string combined = Combine(reference, mailboxName).ToUpperInvariant();
				if (combined.EndsWith("%"))
				{
					// Text after the last "/" is dropped before matching, so "INBOX/S%" becomes
					// "INBOX/" and lists every direct child of INBOX.
					combined = StripToHierarchy(combined, '/');
					foreach (MailboxWrapper mi in listToUse)
						if (mi.MatchPercent(combined))
							list.Add(string.Format("{0} ({1}) \"/\" \"{2}\"\r\n", command, mi.MarkedFlag, mi.Name));
				}
				else if (combined.EndsWith("*"))
				{
					combined = combined.Replace("*", "");
					foreach (MailboxWrapper mi in listToUse)
						if (mi.MatchStar(combined))
							list.Add(string.Format("{0} ({1}) \"/\" \"{2}\"\r\n", command, mi.MarkedFlag, mi.Name));
				}
				else
				{
					foreach (MailboxWrapper mi in listToUse)
					{
						if (mi.MatchExact(combined))
						{
							list.Add(string.Format("{0} ({1}) \"/\" \"{2}\"\r\n", command, mi.MarkedFlag, mi.Name));
							// Stops at the first hit, so at most one line is returned even if a
							// name appears twice.
							break;
						}
					}
				}
			}
			return list;
		}

		/// <summary>
		/// Examples: ("INBOX", "A") gives "INBOX/A"; ("INBOX", "/a*") gives "INBOX/a*"; ("INBOX",
		/// "*") gives "INBOX*", since no "/" is added before a leading "*". An empty reference
		/// returns the name unchanged, leading "/" included.
		/// </summary>
		private string Combine(string reference, string mailboxName)
		{
			if (reference.Length == 0)
			{
				// We're done here!
				return mailboxName;
			}
			if (!reference.EndsWith("/") && !mailboxName.StartsWith("*"))
			{
				reference += "/";
			}
			if (mailboxName.StartsWith("/"))
			{
				mailboxName = mailboxName.Substring(1);
			}
			return reference + mailboxName;
		}

		public class MailboxWrapper
		{
			private string name = "";
			private string nameUp = "";
			private int unseenCount;
			public string Name
			{
				get { return name; }
			}
			public string MarkedFlag
			{
				get { return unseenCount > 0 ? "\\Marked" : "\\Unmarked"; }
			}

			public MailboxWrapper(string name, int unseenCount)
			{
				// Backslashes become "/" so every name uses the delimiter that List reports and
				// matches on.
				this.name = name.Replace("\\", "/");
				this.nameUp = this.name.ToUpperInvariant();
				this.unseenCount = unseenCount;
			}
			public bool MatchPercent(string matchStr)
			{
				// Example with prefix "INBOX/" (length 6): "INBOX/A" has its last "/" at 5 and
				// matches; "INBOX/A/B" has one at 7 and is excluded as a deeper level.
				int matchChars = matchStr.Length;
				return nameUp.StartsWith(matchStr.ToUpperInvariant())
				       && !(nameUp.LastIndexOf('/') > matchChars);
			}
			public bool MatchStar(string matchStr)
			{
				return nameUp.StartsWith(matchStr.ToUpperInvariant());
			}
			public bool MatchExact(string matchStr)
			{
				return nameUp == matchStr.ToUpperInvariant();
			}
		}
	}
}
