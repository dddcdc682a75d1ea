/*
 * Exposes the remoting calls that act on a user's stored mail, send outgoing mail, and manage
 * alert profiles and event hooks. Each public call first checks the session string and throws
 * SessionTimeOutException if it is not valid. Sending is done by writing a matching .eml body file
 * and .hdr envelope file into the spool and then calling MailServer.ReportNewWebmailMessage. The
 * two ham routines drop small messages into Ham\Type1 and Ham\Type2 under the mail root for
 * Bayesian training. They keep a file count and a "full" flag on the shared mailman object, and
 * those values last between calls.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Security.Cryptography.X509Certificates;

using EvbeDex.Common;
using EvbeDex.Events;
using EvbeDex.ZallaLio.MailStore;
using EvbeDex.Standards;
using EvbeDex.ZallaLio.GroupFileAccess;

namespace EvbeDex.ZallaLio.Remoting
{
	public partial class Mail : MarshalByRefObject, IMail
	{
		/// <summary>
		/// Treats a stored message as wanted mail. Its From and Reply-To addresses are added to the
		/// owner's whitelist, and if training still has room its text is copied into the Type1 ham
		/// store. Throws if the mailbox, user, folder or message cannot be found.
		/// </summary>
		public void ReportHam(string sessionStr, string emailAddress, string folderName, uint uid)
		{
			if (!RemoteSecurity.IsSessionValid(sessionStr))
			{
				throw new SessionTimeOutException();
			}

			MailboxManager mman = null;
			Mailbox mailbox = null;
			MailMessage msg = null;
			User testUser = null;
			// Both the mailbox manager and the User object are needed here, because the whitelist
			// lives on the user's settings rather than in the mailbox.
			if (!mailman.GetMailboxManager(emailAddress, out mman) || !mailman.GetUser(emailAddress, ref testUser))
			{
				throw new Exception("Failed to store flags. Mailbox not found.");
			}

			mailbox = mman.GetMailbox(folderName);
			if (mailbox == null)
			{
				throw new Exception("Failed to store flags. Folder not found.");
			}

			msg = mailbox.GetMessage(uint.MaxValue, uid);
			if (msg == null)
			{
				throw new Exception("Failed to store flags. Message not found.");
			}

			bool listModified = false;
			// New addresses go into a working copy, and the whitelist is replaced in a single
			// SetList call only if something was added.
			List<string> newWhitelist = new List<string>(testUser.Settings.emailWhitelist.Addresses);
			string header = "";
			string from = "";
			string rto = "";
			// Parser.StripAddress reduces the header value to a bare address, and that value is
			// what the whitelist is checked against. If there is no From header, 'from' stays as
			// an empty string.
			header = msg.Header["from"];
			if (header != null && header.Trim().Length > 0)
			{
				from = Parser.StripAddress(header);
				if (!testUser.Settings.emailWhitelist.IsWhitelisted(from))
				{
					newWhitelist.Add(from);
					listModified = true;
				}
			}
			header = msg.Header["reply-to"];
			if (header != null && header.Trim().Length > 0)
			{
				rto = Parser.StripAddress(header);
				if (rto.ToLowerInvariant() != from.ToLowerInvariant() && !testUser.Settings.emailWhitelist.IsWhitelisted(rto))
				{
					newWhitelist.Add(rto);
					listModified = true;
				}
			}
			// The user is saved only when at least one address was added, so a message from
			// already whitelisted senders causes no write.
			if (listModified)
			{
				testUser.Settings.emailWhitelist.SetList(newWhitelist.ToArray());
				testUser.Save();
			}

			// Once the Type1 store has reached its threshold, this flag makes every later call
			// stop here, after the whitelist update but before any file work.
			if (mailman.bayesianUpdate_HamType1Full)
			{
				return;
			}

			string text = "";
			// Only messages under 30 * 1024 = 30,720 bytes are loaded and stored. A 30,720-byte
			// message is skipped.
			if (msg.Size < 1024 * 30)
			{
				msg.GetText(ref text);
			}
			else
			{
				return;
			}

			// Type1 samples are files under the mail root. Each sample is one .eml file, so
			// counting the files in this folder gives the number of samples.
			string storagePath = Path.Combine(MailStore.DataManager.mailRootPath, "Ham\\Type1");
			if (!Directory.Exists(storagePath))
			{
				Directory.CreateDirectory(storagePath);
				// A folder that was just created starts at a count of zero, and the threshold is
				// not checked on this call.
				mailman.bayesianUpdate_HamType1Count = 0;
			}
			else
			{
				// A count of -1 means it has not been worked out yet. The .eml files on disk are
				// counted once, and later calls use the in-memory value.
				if (mailman.bayesianUpdate_HamType1Count == -1)
				{
					string[] files = Directory.GetFiles(storagePath, "*.eml");
					mailman.bayesianUpdate_HamType1Count = files.Length;
				}

				// With a threshold of 2,000, the 2,000th stored file sets the full flag on the
				// next call. From then on, nothing more is written until the flag is cleared
				// somewhere else.
				if (mailman.bayesianUpdate_HamType1Count >= mailman.settings.spamProcessBayesianStatsThreshold)
				{
					mailman.bayesianUpdate_HamType1Full = true;
					return;
				}
			}

			// The file name is a new GUID with the hyphens removed, plus ".eml", so each sample
			// gets its own file.
			string fname = Guid.NewGuid().ToString().Replace("-", "") + ".eml";
			string spoolPath = Path.Combine(storagePath, fname);


			using (StreamWriter sw = new StreamWriter(spoolPath, false))
			{
				sw.Write(text);
			}
			// The count goes up only after the file has been written, so a failed write leaves it
			// unchanged.
			mailman.bayesianUpdate_HamType1Count++;
		}

		/// <summary>
		/// Applies a partial flag update to one message. Each flag in MessageFlagsUpdateData either
		/// stays as it is or is set. Afterwards, any listener is notified and the mailbox state is
		/// saved.
		/// </summary>
		public void StoreMessageFlags(string sessionStr, string emailAddress, string folderName, uint uid, MessageFlagsUpdateData messageFlags)
		{
			if (!RemoteSecurity.IsSessionValid(sessionStr))
			{
				throw new SessionTimeOutException();
			}

			MailboxManager mman = null;
			Mailbox mailbox = null;
			MailMessage msg = null;
			if (!mailman.GetMailboxManager(emailAddress, out mman))
			{
				throw new Exception("Failed to store flags. Mailbox not found.");
			}

			mailbox = mman.GetMailbox(folderName);
			if (mailbox == null)
			{
				throw new Exception("Failed to store flags. Folder not found.");
			}

			msg = mailbox.GetMessage(uint.MaxValue, uid);
			if (msg == null)
			{
				throw new Exception("Failed to store flags. Message not found.");
			}

			// update the message

			if (messageFlags.IsAnswered != MessageFlagUpdateType.Unchanged)
			{
				// Each flag has three states. Unchanged leaves the stored value alone, Active sets
				// it to true, and any other value sets it to false. The same pattern is used for
				// all eight flags below.
				msg.Flags.isAnswered = messageFlags.IsAnswered == MessageFlagUpdateType.Active;
			}

			if (messageFlags.IsDeleted != MessageFlagUpdateType.Unchanged)
			{
				msg.Flags.isDeleted = messageFlags.IsDeleted == MessageFlagUpdateType.Active;
			}

			if (messageFlags.IsDraft != MessageFlagUpdateType.Unchanged)
			{
				msg.Flags.isDraft = messageFlags.IsDraft == MessageFlagUpdateType.Active;
			}

			if (messageFlags.IsFlagged != MessageFlagUpdateType.Unchanged)
			{
				msg.Flags.isFlagged = messageFlags.IsFlagged == MessageFlagUpdateType.Active;
			}

			if (messageFlags.IsSeen != MessageFlagUpdateType.Unchanged)
			{
				msg.Flags.isSeen = messageFlags.IsSeen == MessageFlagUpdateType.Active;
			}

			if (messageFlags.IsReceiptChecked != MessageFlagUpdateType.Unchanged)
			{
				msg.Flags.isReceiptChecked = messageFlags.IsReceiptChecked == MessageFlagUpdateType.Active;
			}

			if (messageFlags.IsReplied != MessageFlagUpdateType.Unchanged)
			{
				msg.Flags.isReplied = messageFlags.IsReplied == MessageFlagUpdateType.Active;
			}

			if (messageFlags.IsForwarded != MessageFlagUpdateType.Unchanged)
			{
				msg.Flags.isForwarded = messageFlags.IsForwarded == MessageFlagUpdateType.Active;
			}

			// If a listener is attached, it receives the message set built from this single UID,
			// so it can refresh that one message.
			if (mailbox.statusEvent != null)
			{
				mailbox.statusEvent(mailbox.GetMessageSet(uid.ToString(), true));
			}

			// State is saved after the flags change and after the listener has been notified.
			// Without this call the new flags would live only in memory.
			mailbox.SaveState(false);
		}


		/// <summary>
		/// Saves a draft message to the specified user's drafts folder
		/// </summary>
		/// <param name="sessionStr">A valid session</param>
		/// <param name="emailAddress">The user for which to save the draft</param>
		/// <param name="messageText">The message to save</param>
		/// <returns>Returns the UID of the saved draft.
		/// Returns 0 if the message was not saved.</returns>
		public uint SaveDraftMessage(string sessionStr, string emailAddress, string messageText)
		{
			if (!RemoteSecurity.IsSessionValid(sessionStr))
			{
				throw new SessionTimeOutException();
			}

			MailboxManager mman = null;
			Mailbox mailbox = null;
			uint newUid = 0;
			User oUser = null;

			if (!mailman.GetUser(emailAddress, ref oUser))
			{
				throw new Exception("user does not exist.");
			}

			try
			{
				// RequestMailbox takes access under this session. The finally block below always
				// gives it back through ReleaseAccess, even when an exception is thrown.
				mailman.RequestMailbox(emailAddress, sessionStr, false, out mman);
				if (mman == null)
				{
					throw new Exception(string.Format("User '{0}' not found", emailAddress));
				}
				// A maxMailboxSize of 0 means there is no limit. Otherwise the mailbox size is
				// reduced to megabytes and must stay below the limit. For example, with a 50 MB
				// limit, a 49 MB mailbox may save the draft and a 50 MB one may not.
				if (oUser.maxMailboxSize == 0 || oUser.maxMailboxSize > (mman.Size / 1024 / 1024))
				{
					mailbox =  mman.GetMailbox("Drafts");
					if (mailbox == null)
					{
						// If there is no Drafts folder, one is created and then looked up again.
						// If the second lookup still returns null, newUid stays 0.
						mman.CreateMailbox("Drafts");
						mailbox = mman.GetMailbox("Drafts");
					}								
					if (mailbox != null)
					{
						newUid = mailbox.AddMessage(ref messageText, new MailStore.MessageFlags(false, false, false, false, false, true, true), true);
					}
				}
				else
				{
					// When the user is over quota, uint.MaxValue is returned. This lets callers
					// tell a quota refusal apart from the 0 returned when nothing was saved.
					newUid = uint.MaxValue;
				}
			}
			finally
			{
				if (mman != null)
				{
					mman.ReleaseAccess(sessionStr);
				}
			}

			return newUid;
		}

		/// <summary>
		/// Sends a message on behalf of the system administrator by writing it to the spool.
		/// </summary>
		/// <param name="sessionStr">A valid session</param>
		/// <param name="fromAddress">From email address.</param>
		/// <param name="recipientsArr">List of recipients.</param>
		/// <param name="messageText">Message contents</param>
		public void SendMessageForSysAdmin(string sessionStr, string fromAddress, string[] recipientsArr, string messageText)
		{
			if (!RemoteSecurity.IsSessionValid(sessionStr))
			{
				throw new SessionTimeOutException();
			}
			StreamWriter f = null;
			string msg_filename, msg_email, msg_header;
			string recipients = "";

			string msgIDLogPath = Path.Combine(mailman.settings.logPath, "messageid.log");
			Log msgidLog = new Log(msgIDLogPath, mailman.settings.messageIDLogLevel);

			// Generate a new Spool File Name
			msg_filename = mailman.GetUniqueSpoolFileName();

			string spoolPath = mailman.settings.spoolPath;
			// If the Declude spam check or the proc folder setting is on, the message goes into a
			// "proc" subfolder of the spool, which is created on first use. Otherwise
			// SpoolManager.NextPath picks the folder.
			if (mailman.settings.spamCheckDecludeEnabled || mailman.settings.useProcFolder)
			{
				spoolPath = Path.Combine(spoolPath, "proc");
				if (!Directory.Exists(spoolPath))
				{
					Directory.CreateDirectory(spoolPath);
				}
			}
			else
			{
				SpoolManager spoolManager = new SpoolManager();
				spoolPath = spoolManager.NextPath;
			}

			// The .eml and .hdr files share one unique base name, and that shared name is how the
			// body and its envelope are paired.
			string msgPath = Path.Combine(spoolPath, msg_filename);
			msg_email = string.Format("{0}.eml", msgPath);
			msg_header = string.Format("{0}.hdr", msgPath);

			foreach (string r in recipientsArr)
			{
				recipients += (recipients.Length == 0 ? r : ("," + r));
			}

			// write message
			try
			{
				// The body is written in the system's default encoding and closed before the
				// header file is created. So by the time the .hdr exists, the .eml has been fully
				// written.
				f = new StreamWriter(
					new BufferedStream(
					new FileStream(msg_email, FileMode.Create, FileAccess.Write, FileShare.Read)),
					System.Text.Encoding.Default
					);

				f.Write(messageText);
			}
			finally
			{
				if (f != null) f.Close();
			}


			// write header
			try
			{
				// The header file has four lines, in this order: "Written ", the sender address,
				// the comma-joined recipients, and an auth line.
				f = new StreamWriter(new BufferedStream(new FileStream(msg_header, FileMode.Create, FileAccess.Write, FileShare.Read)), System.Text.Encoding.Default);
				f.WriteLine("Written ");
				f.WriteLine(fromAddress);
				f.WriteLine(recipients);
				// For administrator mail the auth line reads "auth: bypass", where SendMessage
				// writes the sending user's address instead.
				f.WriteLine("auth: bypass");
			}
			finally
			{
				if (f != null) f.Close();
			}
			// The server is told about the new spool entry only after both files have been closed.
			MailServer.ReportNewWebmailMessage();
		}

		/// <summary>
		/// Sends a message to specified domain and/or sysadmin recipients.  This is used
		/// for things such as sending notification emails when users are approaching
		/// their allowable mailbox size.
		/// </summary>
		/// <param name="sessionStr">A valid session</param>
		/// <param name="recipientType">"User" or "Domain" or"sysAdmin"</param>
		/// <param name="from">Email address of the send</param>
		/// <param name="recipient">To: email address on the envelope (eg. user@example.com)</param>
		/// <param name="toHeader">To: header of the message</param>
		/// <param name="subject">email subject</param>
		/// <param name="messageText">Message text</param>
		/// <param name="html">Whether the message text is HTML</param>
		public void SendEmailToUsers(string sessionStr, string recipientType, string from, string recipient, string toHeader, string subject, string messageText, bool html)
		{
			if (!RemoteSecurity.IsSessionValid(sessionStr))
			{
				throw new SessionTimeOutException();
			}
			// An EmailSender is built from the arguments and no reference to it is kept here.
			new EmailSender(html, recipientType, from, recipient, toHeader, subject, messageText);
		}

		/// <summary>
		/// Sends a reminder message to the specified recipient.
		/// </summary>
		/// <param name="sessionStr">A valid session</param>
		/// <param name="recipientType">"User" or "Domain" or"sysAdmin"</param>
		/// <param name="recipient">Recipient of the reminder</param>
		/// <param name="subject">email subject</param>
		/// <param name="messageText">Message text</param>
		public void SendReminder(string sessionStr, string recipientType, string recipient, string subject, string messageText)
		{			
			if (!RemoteSecurity.IsSessionValid(sessionStr))
			{
				throw new SessionTimeOutException();
			}
			// A ReminderSender is built from the arguments and not kept, in the same way as in
			// SendEmailToUsers.
			new ReminderSender(recipientType, recipient, subject, messageText);
		}


		/// <summary>
		/// Sends a message written by a user by writing it to the spool.  A copy is
		/// saved to the user's sent items if the user has chosen so.
		/// </summary>
		/// <param name="sessionStr">A valid session</param>
		/// <param name="emailAddress">From email address.</param>
		/// <param name="recipientsArr">List of recipients.</param>
		/// <param name="messageText">Message contents</param>
		public void SendMessage(string sessionStr, string emailAddress, string[] recipientsArr, string messageText)
		{
			if(!RemoteSecurity.IsSessionValid(sessionStr))
			{
				throw new SessionTimeOutException();
			}
			
			StreamWriter f = null;
			string msg_filename, msg_email, msg_header;
			string recipients = "";

			Domain oDomain;
			User oUser = null;

			string msgIDLogPath = Path.Combine(mailman.settings.logPath, "messageid.log");
			Log msgidLog = new Log(msgIDLogPath, mailman.settings.messageIDLogLevel);

			// The domain is found by stripping the domain part from the sender's address. Both the
			// domain and the user must exist before anything is written.
			if (!mailman.GetDomain(Remoting.Mail.StripDomain(emailAddress), out oDomain))
			{
				throw new Exception("domain does not exist.");
			}
			if (!mailman.GetUser(emailAddress, ref oUser))
			{
				throw new Exception("user does not exist.");
			}
			// The size check uses characters divided down to whole kilobytes, and a limit of 0
			// turns it off. With a limit of 9, a 10,239-character message gives 9 and passes,
			// while 10,240 characters gives 10 and is refused.
			if (oDomain.settings.maxMessageSize > 0 && messageText.Length / 1024 > oDomain.settings.maxMessageSize)
			{
				throw new DomainLimitExceededException();
			}

			// save a copy of the message in the sent folder
			if (oUser.Settings.saveCopyAsSent)
			{
				// The Sent Items copy is stored before the message is spooled. If the mailbox
				// cannot be opened or the user is over quota, the copy is skipped but sending
				// still goes ahead.
				MailboxManager mman = null;
				Mailbox mailbox = null;
				try
				{
					mailman.RequestMailbox(emailAddress, sessionStr, false, out mman);
					// This quota rule matches the one in SaveDraftMessage: 0 means unlimited,
					// otherwise the size in megabytes must be below maxMailboxSize.
					if (mman != null && (oUser.maxMailboxSize == 0 || oUser.maxMailboxSize > (mman.Size / 1024 / 1024)))
					{
						mailbox = mman.GetMailbox("Sent Items");
						if (mailbox == null)
						{
							mman.CreateMailbox("Sent Items");
							mailbox = mman.GetMailbox("Sent Items");
						}
						if (mailbox != null)
						{
							mailbox.AddMessage(ref messageText, new MailStore.MessageFlags(true, false, false, false, false, false, true));
						}
					}
				}
				finally
				{
					// Access is released before auto-cleaning runs. The mailbox object is still
					// used below, but only to read its size.
					if (mman != null)
					{
						mman.ReleaseAccess(sessionStr);
					}
				}

				//Now take care of Sent Items Mailbox Auto-cleaning if enabled
				if (mailbox != null)
				{
					try
					{
						// If the domain and user settings give an auto-clean rule for "sent items"
						// at the current size, the folder is queued with mailboxCleaner. Any error
						// is swallowed so that sending is not affected.
						long mailboxSize = mailbox.Size;
						MailStore.AutoCleanSetting acs = default(MailStore.AutoCleanSetting);
						if (MailboxCleaner.GetAutoCleanSetting(oDomain, oUser, "sent items", mailboxSize, ref acs))
							mailman.mailboxCleaner.Add(emailAddress, "sent items", acs);
					}
					catch
					{
						//fail silently
					}
				}
			}
			// Generate a new Spool File Name
			msg_filename = mailman.GetUniqueSpoolFileName();

			// The spool folder is chosen the same way as in SendMessageForSysAdmin, so both kinds
			// of message go into the same spool.
			string spoolPath = mailman.settings.spoolPath;
			if (mailman.settings.spamCheckDecludeEnabled || mailman.settings.useProcFolder)
			{
				spoolPath = Path.Combine(spoolPath, "proc");
				if (!Directory.Exists(spoolPath))
				{
					Directory.CreateDirectory(spoolPath);
				}
			}
			else
			{
				SpoolManager spoolManager = new SpoolManager();
				spoolPath = spoolManager.NextPath;
			}

			string msgPath = Path.Combine(spoolPath, msg_filename);
			msg_email = string.Format("{0}.eml", msgPath);
			msg_header = string.Format("{0}.hdr", msgPath);

			foreach(string r in recipientsArr)
			{
				recipients += (recipients.Length == 0 ? r : "," + r);
			}

			// write message
			try
			{                
				f = new StreamWriter(
				new BufferedStream(
				new FileStream(msg_email, FileMode.Create, FileAccess.Write, FileShare.Read)), System.Text.Encoding.Default
			);

				f.Write(messageText);
			}
			finally
			{
				if (f != null) f.Close();
			}


			// write header
			try
			{
				f = new StreamWriter(
					new BufferedStream(
					new FileStream(msg_header, FileMode.Create, FileAccess.Write, FileShare.Read)), System.Text.Encoding.Default
					);
				f.WriteLine("Written ");
				f.WriteLine(emailAddress);
				f.WriteLine(recipients);
				// Unlike the administrator path, the auth line carries the sending user's own
				// address.
				f.WriteLine("auth: {0}", emailAddress);
			}
			finally
			{
				if (f != null) f.Close();
			}
	        
			MailServer.ReportNewWebmailMessage();

			// Statistics are recorded after the files are spooled, and failures inside
			// ReportDataSent do not reach the caller.
			ReportDataSent(emailAddress, messageText.Length, recipientsArr.Length);

			// Outgoing user mail also feeds the Type2 ham store, until that store is marked full.
			if (!mailman.bayesianUpdate_HamType2Full)
			{
				ReportType2Ham(ref messageText);
			}
		}

		/// <summary>
		/// Adds the outbound volume to the server, domain and user statistics. Volume is the
		/// message length multiplied by the recipient count. Any exception is swallowed.
		/// </summary>
		private void ReportDataSent(string userAddress, int messageSize, int recipientCount)
		{
			try
			{
				// For example, a 2,000-character message sent to 3 recipients adds 6,000 to each
				// of the three statistics.
				int outboundBytes = messageSize * recipientCount;

				//Server Data Statistics
				mailman.AddMessageDataSentStat(outboundBytes);

				//Domain Data Statistics
				string domain = Parser.StripDomain(userAddress);
				mailman.AddDomainStat(domain, MailStore.Stats.DomainStatType.MessageDataSent, outboundBytes);

				//User Data So Far Statistics
				mailman.AddUserStat(userAddress, MailStore.Stats.UserStatType.MessageDataSent, outboundBytes);
			}
			catch
			{
				//fail silently
			}
		}

		/// <summary>
		/// Pulls the Message-ID value out of raw message text, without the angle brackets and
		/// trimmed. Returns null if there is no "Message-ID", no brackets, or the parse fails.
		/// </summary>
		public string getID (string text)
		{
			// The search is case-sensitive and finds the first "Message-ID" anywhere in the text,
			// not only in the headers.
			int x = text.IndexOf("Message-ID");
			if (x == -1)
				return null;

			string headerText = text.Substring(x);

			int lowerB;
			int upperB;
			string id = null;

			try
			{
				if (headerText.IndexOf('<') != -1 && headerText.IndexOf('>') != -1)
				{
					lowerB = headerText.IndexOf('<');
					upperB = headerText.IndexOf('>');

					// The id is whatever lies between the first '<' and the first '>' after the
					// match. For example, "Message-ID: < abc@host >" gives "abc@host". If '>'
					// comes before '<', Substring throws and the catch leaves id as null.
					id = headerText.Substring(lowerB + 1, (upperB - (lowerB + 1))).Trim();
				}
				else
				{
					id = null;
				}
			}
			catch
			{
				//fail silently
			}

			return id;
		}

		/// <summary>
		/// Stores the entire mesage, saving the message to the spam/ham source Type2 file.
		/// </summary>
		/// <param name="messageText">the entire message to save, complete with headers and body.</param>
		public void ReportType2Ham(ref string messageText)
		{
			// Every exception in this method is swallowed, so a storage failure never interrupts
			// the SendMessage call that triggered it.
			try
			{
				string storagePath = Path.Combine(MailStore.DataManager.mailRootPath, "Ham\\Type2");
				// Texts longer than 30,720 characters are skipped. A text of exactly 30,720
				// characters is still stored.
				if (messageText.Length > (30 * 1024))
				{
					return;
				}
				if (!Directory.Exists(storagePath))
				{
					Directory.CreateDirectory(storagePath);
					mailman.bayesianUpdate_HamType2Count = 0;
				}
				else
				{
					if (mailman.bayesianUpdate_HamType2Count == -1)
					{
						string[] files = Directory.GetFiles(storagePath, "*.eml");
						mailman.bayesianUpdate_HamType2Count = files.Length;
					}

					// let the type2 train to an additional 1000 messages
					if (mailman.bayesianUpdate_HamType2Count >= ( mailman.settings.spamProcessBayesianStatsThreshold + 1000))
					{
						// Type2 stops 1,000 samples past the shared threshold. With a threshold of
						// 2,000, the flag is set once 3,000 .eml files exist, and SendMessage then
						// stops calling this method.
						mailman.bayesianUpdate_HamType2Full = true;
						return;
					}
				}

				string fname = Guid.NewGuid().ToString().Replace("-","") + ".eml";
				string spoolPath = Path.Combine(storagePath, fname);

				using (StreamWriter sw = new StreamWriter(spoolPath, false))
				{
					sw.Write(messageText);
				}
				mailman.bayesianUpdate_HamType2Count++;
			}
			catch
			{
				//fail silently
			}
		}
		
		/// <summary>
		/// Adds an alert profile to the user's settings and saves the user. Throws if the user does
		/// not exist.
		/// </summary>
		public void AddUserAlertProfile(string sessionStr, string email, AlertProfile profile)
		{
			if (!RemoteSecurity.IsSessionValid(sessionStr))
			{
				throw new SessionTimeOutException();
			}

			User testUser = null;
			if (!mailman.GetUser(email, ref testUser) || testUser == null)
			{
				throw new Exception(string.Format("User \"{0}\" does not exist", email));
			}

			// A blank or whitespace-only Uid is replaced with a new GUID in "N" form, which is 32
			// lowercase hex digits with no hyphens. This keeps later lookups by Uid working.
			if (profile.Uid.Trim() == "")
			{
				profile.Uid = Guid.NewGuid().ToString("N").ToLowerInvariant();
			}
			testUser.Settings.alertProfiles.Add(profile);
			testUser.Save();
		}

		/// <summary>
		/// Copies the editable fields from the given profile onto the stored profile with the same
		/// Uid, ignoring case. Saves only if a match was found. An unknown Uid does nothing.
		/// </summary>
		public void UpdateUserAlertProfile(string sessionStr, string email, AlertProfile profile)
		{
			if (!RemoteSecurity.IsSessionValid(sessionStr))
			{
				throw new SessionTimeOutException();
			}

			User testUser = null;
			if (!mailman.GetUser(email, ref testUser) || testUser == null)
			{
				throw new Exception(string.Format("User \"{0}\" does not exist", email));
			}

			bool modified = false;
			// The loop stops at the first match, so only one stored profile is updated even if two
			// share a Uid.
			for (int i = 0; i < testUser.Settings.alertProfiles.Count; i++)
			{
				if (testUser.Settings.alertProfiles[i].Uid.ToLowerInvariant() == profile.Uid.ToLowerInvariant())
				{
					modified = true;
					testUser.Settings.alertProfiles[i].Name = profile.Name;
					testUser.Settings.alertProfiles[i].DoPopup = profile.DoPopup;
					testUser.Settings.alertProfiles[i].DoEmail = profile.DoEmail;
					testUser.Settings.alertProfiles[i].EmailAddress = profile.EmailAddress;
					testUser.Settings.alertProfiles[i].DoSMS = profile.DoSMS;
					testUser.Settings.alertProfiles[i].SMSAddress = profile.SMSAddress;
					testUser.Settings.alertProfiles[i].DoMSN = profile.DoMSN;
					testUser.Settings.alertProfiles[i].MSNAddress = profile.MSNAddress;
					break;
				}
			}
			if (modified)
			{
				testUser.Save();
			}
		}

		/// <summary>
		/// Removes the first profile whose Uid matches, ignoring case, and saves. A Uid that
		/// matches nothing leaves the user unsaved.
		/// </summary>
		public void RemoveUserAlertProfile(string sessionStr, string email, string profileGuid)
		{
			if (!RemoteSecurity.IsSessionValid(sessionStr))
			{
				throw new SessionTimeOutException();
			}

			User testUser = null;
			if (!mailman.GetUser(email, ref testUser) || testUser == null)
			{
				throw new Exception(string.Format("User \"{0}\" does not exist", email));
			}

			int test = -1;
			for (int i = 0; i < testUser.Settings.alertProfiles.Count; i++)
			{
				if (testUser.Settings.alertProfiles[i].Uid.ToLowerInvariant() == profileGuid.ToLowerInvariant())
				{
					test = i;
					break;
				}
			}
			if (test > -1)
			{
				testUser.Settings.alertProfiles.RemoveAt(test);
				testUser.Save();
			}
		}

		public List<AlertProfile> GetUserAlertProfiles(string sessionStr, string email)
		{
			if (!RemoteSecurity.IsSessionValid(sessionStr))
			{
				throw new SessionTimeOutException();
			}

			User retUser = null;
			if (!mailman.GetUser(email, ref retUser) || retUser == null)
			{
				throw new Exception(string.Format("User \"{0}\" does not exist", email));
			}
			// Returns the settings' own list object rather than a new list built here.
			return retUser.Settings.alertProfiles;
		}

		/// <summary>
		/// Looks up one profile by Uid, ignoring case. If there is no match, a new empty
		/// AlertProfile is returned instead of null.
		/// </summary>
		public AlertProfile GetUserAlertProfile(string sessionStr, string email, string profileGuid)
		{
			if (!RemoteSecurity.IsSessionValid(sessionStr))
			{
				throw new SessionTimeOutException();
			}

			User retUser = null;
			if (!mailman.GetUser(email, ref retUser) || retUser == null)
			{
				throw new Exception(string.Format("User \"{0}\" does not exist", email));
			}

			AlertProfile ap = new AlertProfile();
			// There is no break in this loop, so if several profiles share a Uid, the last one is
			// returned.
			for (int i = 0; i < retUser.Settings.alertProfiles.Count; i++)
			{
				if (retUser.Settings.alertProfiles[i].Uid.ToLowerInvariant() == profileGuid.ToLowerInvariant())
				{
					ap = retUser.Settings.alertProfiles[i];
				}			
			}
			return ap;
		}

		/// <summary>
		/// For domains, an unknown domain makes this method return silently, where the user version
		/// throws. A blank Uid gets a new GUID in the same way as for users.
		/// </summary>
		public void AddDomainAlertProfile(string sessionStr, string domain, AlertProfile profile)
		{
			if (!RemoteSecurity.IsSessionValid(sessionStr))
			{
				throw new SessionTimeOutException();
			}

			Domain d = null;
			if (!mailman.GetDomain(domain, out d) || d == null)
			{
				return;
			}
			
			if (profile.Uid.Trim() == "")
			{
				profile.Uid = Guid.NewGuid().ToString("N").ToLowerInvariant();
			}
			d.settings.alertProfiles.Add(profile);
			d.SaveSettings();
		}
		
		/// <summary>
		/// Updates the matching domain profile field by field and calls SaveSettings only when a
		/// Uid matched.
		/// </summary>
		public void UpdateDomainAlertProfile(string sessionStr, string domain, AlertProfile profile)
		{
			if (!RemoteSecurity.IsSessionValid(sessionStr))
			{
				throw new SessionTimeOutException();
			}

			Domain d = null;
			if (!mailman.GetDomain(domain, out d) || d == null)
			{
				return;
			}
			
			bool modified = false;
			for (int i = 0; i < d.settings.alertProfiles.Count; i++)
			{
				if (d.settings.alertProfiles[i].Uid.ToLowerInvariant() == profile.Uid.ToLowerInvariant())
				{
					modified = true;
					d.settings.alertProfiles[i].Name = profile.Name;
					d.settings.alertProfiles[i].DoPopup = profile.DoPopup;
					d.settings.alertProfiles[i].DoEmail = profile.DoEmail;
					d.settings.alertProfiles[i].EmailAddress = profile.EmailAddress;
					d.settings.alertProfiles[i].DoSMS = profile.DoSMS;
					d.settings.alertProfiles[i].SMSAddress = profile.SMSAddress;
					d.settings.alertProfiles[i].DoMSN = profile.DoMSN;
					d.settings.alertProfiles[i].MSNAddress = profile.MSNAddress;
					break;
				}
			}
			if (modified)
			{
				d.SaveSettings();
			}
		}
		
		/// <summary>
		/// Removes the first domain profile with a matching Uid. Nothing is saved when no profile
		/// matches or the domain is unknown.
		/// </summary>
		public void RemoveDomainAlertProfile(string sessionStr, string domain, string profileGuid)
		{
			if (!RemoteSecurity.IsSessionValid(sessionStr))
			{
				throw new SessionTimeOutException();
			}

			Domain d = null;
			if (!mailman.GetDomain(domain, out d) || d == null)
			{
				return;
			}
			
			int test = -1;
			for (int i = 0; i < d.settings.alertProfiles.Count; i++)
			{
				if (d.settings.alertProfiles[i].Uid.ToLowerInvariant() == profileGuid.ToLowerInvariant())
				{
					test = i;
					break;
				}
			}
			if (test > -1)
			{
				d.settings.alertProfiles.RemoveAt(test);
				d.SaveSettings();
			}
		}
		
		/// <summary>
		/// Returns null for an unknown domain. Otherwise it returns the domain settings' own list.
		/// </summary>
		public List<AlertProfile> GetDomainAlertProfiles(string sessionStr, string domain)
		{
			if (!RemoteSecurity.IsSessionValid(sessionStr))
			{
				throw new SessionTimeOutException();
			}

			Domain d = null;
			if (!mailman.GetDomain(domain, out d) || d == null)
			{
				return null;
			}			
			return d.settings.alertProfiles;
		}

		/// <summary>
		/// Returns null for an unknown domain, and an empty AlertProfile when the domain exists but
		/// no Uid matches. If several match, the last one wins.
		/// </summary>
		public AlertProfile GetDomainAlertProfile(string sessionStr, string domain, string profileGuid)
		{
			if (!RemoteSecurity.IsSessionValid(sessionStr))
			{
				throw new SessionTimeOutException();
			}

			Domain d = null;
			if (!mailman.GetDomain(domain, out d) || d == null)
			{
				return null;
			}

			AlertProfile ap = new AlertProfile();
			for (int i = 0; i < d.settings.alertProfiles.Count; i++)
			{
				if (d.settings.alertProfiles[i].Uid.ToLowerInvariant() == profileGuid.ToLowerInvariant())
				{
					ap = d.settings.alertProfiles[i];
				}			
			}
			return ap;
		}
		
		/// <summary>
		/// System-wide profiles are kept in the server settings and saved with settings.Save(). A
		/// blank Uid gets a new GUID.
		/// </summary>
		public void AddSystemAlertProfile(string sessionStr, AlertProfile profile)
		{
			if (!RemoteSecurity.IsSessionValid(sessionStr))
			{
				throw new SessionTimeOutException();
			}
			
			if (profile.Uid.Trim() == "")
			{
				profile.Uid = Guid.NewGuid().ToString("N").ToLowerInvariant();
			}
			mailman.settings.alertProfiles.Add(profile);
			mailman.settings.Save();
		}
		
		/// <summary>
		/// Works the same way as the user and domain updates: the first Uid match is overwritten
		/// field by field, and the server settings are saved only if a match was found.
		/// </summary>
		public void UpdateSystemAlertProfile(string sessionStr, AlertProfile profile)
		{
			if (!RemoteSecurity.IsSessionValid(sessionStr))
			{
				throw new SessionTimeOutException();
			}
			
			bool modified = false;
			for (int i = 0; i < mailman.settings.alertProfiles.Count; i++)
			{
				if (mailman.settings.alertProfiles[i].Uid.ToLowerInvariant() == profile.Uid.ToLowerInvariant())
				{
					modified = true;
					mailman.settings.alertProfiles[i].Name = profile.Name;
					mailman.settings.alertProfiles[i].DoPopup = profile.DoPopup;
					mailman.settings.alertProfiles[i].DoEmail = profile.DoEmail;
					mailman.settings.alertProfiles[i].EmailAddress = profile.EmailAddress;
					mailman.settings.alertProfiles[i].DoSMS = profile.DoSMS;
					mailman.settings.alertProfiles[i].SMSAddress = profile.SMSAddress;
					mailman.settings.alertProfiles[i].DoMSN = profile.DoMSN;
					mailman.settings.alertProfiles[i].MSNAddress = profile.MSNAddress;
					break;
				}
			}
			if (modified)
			{
				mailman.settings.Save();
			}
		}
		
		/// <summary>
		/// Removes the first system profile whose Uid matches, ignoring case. Settings are saved
		/// only after a removal.
		/// </summary>
		public void RemoveSystemAlertProfile(string sessionStr, string profileGuid)
		{
			if (!RemoteSecurity.IsSessionValid(sessionStr))
			{
				throw new SessionTimeOutException();
			}
			
			int test = -1;
			for (int i = 0; i < mailman.settings.alertProfiles.Count; i++)
			{
				if (mailman.settings.alertProfiles[i].Uid.ToLowerInvariant() == profileGuid.ToLowerInvariant())
				{
					test = i;
					break;
				}
			}
			if (test > -1)
			{
				mailman.settings.alertProfiles.RemoveAt(test);
				mailman.settings.Save();
			}
		}

		public List<AlertProfile> GetSystemAlertProfiles(string sessionStr)
		{
			if (!RemoteSecurity.IsSessionValid(sessionStr))
			{
				throw new SessionTimeOutException();
			}
			
			return mailman.settings.alertProfiles;
		}

		public AlertProfile GetSystemAlertProfile(string sessionStr, string profileGuid)
		{
			if (!RemoteSecurity.IsSessionValid(sessionStr))
			{
				throw new SessionTimeOutException();
			}

			// Returns an empty AlertProfile when nothing matches. If several Uids match, the last
			// one is returned.
			AlertProfile ap = new AlertProfile();
			for (int i = 0; i < mailman.settings.alertProfiles.Count; i++)
			{
				if (mailman.settings.alertProfiles[i].Uid.ToLowerInvariant() == profileGuid.ToLowerInvariant())
				{
					ap = mailman.settings.alertProfiles[i];
				}			
			}
			return ap;
		}
		
		public void AddEventHook(string sessionStr, EventHook hook)
		{
			if (!RemoteSecurity.IsSessionValid(sessionStr))
			{
				throw new SessionTimeOutException();
			}

			// The hook is handed straight to the event manager. No domain or ownership checks are
			// done in this method.
			mailman.eventManager.HookEvent(hook);
		}
		
		public void RemoveEventHook(string sessionStr, string guid)
		{
			if (!RemoteSecurity.IsSessionValid(sessionStr))
			{
				throw new SessionTimeOutException();
			}

			mailman.eventManager.UnhookEvent(guid);
		}

		public List<EventHook> GetEventHooksByOwner(string sessionStr, string owner)
		{
			if (!RemoteSecurity.IsSessionValid(sessionStr))
			{
				throw new SessionTimeOutException();
			}

			// Returns whatever list the event manager gives back for this owner string.
			return mailman.eventManager.GetHooksByOwner(owner);
		}

		public List<string> GetEventCategories(string sessionStr, string domain, bool systemLevel, bool domainLevel, bool userLevel)
		{
			if (!RemoteSecurity.IsSessionValid(sessionStr))
			{
				throw new SessionTimeOutException();
			}

			Domain d = null;
			List<int> restricted;
			// Events that a known domain restricts are passed on so they can be left out. An
			// unknown domain gives an empty restriction list, so no restrictions apply.
			if (mailman.GetDomain(domain, out d))
			{
				restricted = d.settings.restrictedEvents;
			}
			else
			{
				restricted = new List<int>();
			}

			// The level switches, the restriction list and the enterprise flag are all passed to
			// the event manager, which builds the category names.
			List<string> retList = mailman.eventManager.GetCategories(systemLevel, domainLevel, userLevel, restricted, mailman.IsEnterprise);

			try
			{
				// If sorting fails, the exception is swallowed and the list is returned in the
				// order it was built.
				retList.Sort();
			}
			catch
			{
				//fail silently
			}
			return retList;
		}

		public EventHook GetEventHookByGuid(string sessionStr, string guid)
		{
			if (!RemoteSecurity.IsSessionValid(sessionStr))
			{
				throw new SessionTimeOutException();
			}

			return mailman.eventManager.GetHookByGuid(guid);
		}

		
		public List<EvbeDex.Events.Event> GetEventsByCategory(string sessionStr, string domain, string category)
		{
			if (!RemoteSecurity.IsSessionValid(sessionStr))
			{
				throw new SessionTimeOutException();
			}

			Domain d = null;
			List<int> restricted;
			// The domain's restricted events are worked out the same way as in GetEventCategories
			// before the events for one category are fetched.
			if (mailman.GetDomain(domain, out d))
			{
				restricted = d.settings.restrictedEvents;
			}
			else
			{
				restricted = new System.Collections.Generic.List<int>();
			}

			List<Event> tmpList = mailman.eventManager.GetEvents(category, restricted);
			return tmpList;
		}

		public Dictionary<int, Event> GetEventList(string sessionStr)
		{
			if (!RemoteSecurity.IsSessionValid(sessionStr))
			{
				throw new SessionTimeOutException();
			}

			// Returns the event manager's cloned event list, which is keyed by integer id.
			return mailman.eventManager.GetEventListClone();
		}

		public Event GetEventByGuid(string sessionStr, string guid)
		{
			if (!RemoteSecurity.IsSessionValid(sessionStr))
			{
				throw new SessionTimeOutException();
			}

			return mailman.eventManager.GetEvent(guid);
		}
		
	}
}
