using System;
using System.Collections.Generic;
using System.IO;
using EvbeDex.ZallaLio.MailStore;
using EvbeDex.ZallaLio.MailStore.Stats;
using EvbeDex.ZallaLio.Mime;
using EvbeDex.ZallaLio.SmtpClient;
using EvbeDex.Common;
using EvbeDex.ZallaLio.GroupFileAccess;

namespace EvbeDex.ZallaLio.RelayServer
{
	/// <summary>
	/// Builds and sends digests for the mailing lists of all domains.
	/// </summary>
	public class ListDigestProcessor
	{
		Mailman mailman = Mailman.Get();
		bool isRunning = false;
		Log log;

      /// <summary>
      /// Whether digest processing is currently running
      /// </summary>
      public bool IsRunning {
         get { return isRunning; }
      }

		/// <summary>
		/// Creates a new list digest processor
		/// </summary>
		/// <param name="log">Log object to send updates too</param>
		public ListDigestProcessor(Log log)
		{
			this.log = log;
		}

		/// <summary>
		/// Run automatic list processing
		/// </summary>
		public void Run()
		{
			// The flag is not locked, so two simultaneous callers can both see false and process
			// at once.
			if (!isRunning)
				ProcessLists();
		}

		/// <summary>
		/// Stop automatic list processing
		/// </summary>
		public void Stop()
		{
			isRunning = false;
		}

		#region Private Methods
		/// <summary>
		/// Process all of the lists in all of the domains
		/// </summary>
		private void ProcessLists()
		{
			// Any error from a single domain is logged and skipped so the other domains still get
			// their digests.
			isRunning = true;

			List<Domain> dList = mailman.DomainsArr;

			foreach (Domain d in dList)
			{
				try
				{
					ProcessDomain(d);
				}
				catch(Exception ex)
				{
               if (log != null) {
                  log.Add(string.Format("{0}\r\n{1}", ex.Message, ex.StackTrace), LogLevels.CriticalError);
               }
				}
			}

			isRunning = false;
		}

		/// <summary>
		/// Process each list in the passed in domain
		/// </summary>
		/// <param name="domain">Domain to process lists in</param>
		private void ProcessDomain(Domain domain)
		{
			List[] lists = domain.MailingListArr;

			string listAddress = "";
			// Each list is handled on its own so one failing list does not stop the rest of the
			// domain.
			foreach (List l in lists)
			{
				try
				{
					listAddress = string.Format("{0}@{1}", l.name, domain.name);
					ProcessListItem(listAddress, l);
				}
				catch(Exception ex)
				{
               if (log != null) {
                  log.Add(string.Format("{0}\r\n{1}", ex.Message, ex.StackTrace), LogLevels.CriticalError);
               }
				}
			}
		}

		/// <summary>
		/// Process a list for automatic sending
		/// </summary>
		/// <param name="listAddress">Address of list to process</param>
		/// <param name="list">List to process</param>
		private void ProcessListItem(string listAddress, List list)
		{
			long size = GetDigestSize(listAddress);
			MailboxManager mailboxManager = null;
			string whoIsRequesting = "automatic list digest processing";
			// The digest is built only when the list's trigger accepts the current digest folder
			// size, and only if mailbox access is granted.
			if (list.CheckDigestTrigger(size))
			{					
				try
				{
					if (mailman.RequestMailbox(listAddress, whoIsRequesting, false, out mailboxManager) == MailboxAccessReplyType.AccessGranted)
					{
				         ProcessDigest(listAddress, list, mailboxManager);
					}
				}
				finally
				{
					// Access is released even if processing throws; mailboxManager stays null when
					// the request never returned one.
					if (mailboxManager != null) 
						mailboxManager.ReleaseAccess(whoIsRequesting);
				}
			}
		}

		/// <summary>
		/// Builds a digest from the messages in the list's digest folder and sends it to the digest subscribers
		/// </summary>
		/// <param name="listAddress">Address of list to send the digest for</param>
		/// <param name="list">List to send the digest for</param>
		/// <param name="mm">Mailbox manager of mailing list</param>
		public void ProcessDigest(string listAddress, List list, MailboxManager mm)
		{
			// The lookup uses "digest" while creation uses "Digest"; when nothing is found the
			// folder is created and no digest is sent on this pass.
			Mailbox mbox = mm.GetMailbox("digest");
         List<MailMessage> digestMessageList;
         string fileName = mailman.GetUniqueSpoolFileName();
         SpoolManager spoolManager = new SpoolManager();
         string filePathAndName = Path.Combine(spoolManager.NextPath, fileName + ".eml");
         DigestBuilder digestBuilder = null;
         RFC2822Header header = null;

			if (mbox == null)
			{
				mm.CreateMailbox("Digest");
				mbox = mm.GetMailbox("Digest");
			}
         else
         {
            // Expunging first drops messages already flagged deleted, so an empty folder ends the
            // run without writing a spool file.
            mbox.Expunge();

            if (mbox.MessageArr.Count == 0) {
               return;
            }

            try
            {
               bool partsStyle = false;
               bool mimeStyle = false;
               MailMessage message = null;

               if (list.digestSettings.sendType == DigestSendType.SendPartsDigest)
                  partsStyle = true;
               else if (list.digestSettings.sendType == DigestSendType.SendMimeDigest)
                  mimeStyle = true;

               digestBuilder = new DigestBuilder(list.digestSettings.stripNonTextAttachments, mimeStyle, partsStyle);
               if (list.digestSettings.useHeader)
                  digestBuilder.HeaderText = list.GetFileText(ListFileType.DigestHeader);

               if (list.digestSettings.useTrailer)
                  digestBuilder.FooterText = list.GetFileText(ListFileType.DigestFooter);

               if (list.digestSettings.useSeparator)
                  digestBuilder.Separator = list.GetFileText(ListFileType.DigestSeparator);

               digestMessageList = new List<MailMessage>(mbox.MessageArr);

               for (int i = 0; i < digestMessageList.Count; i++)
               {
                  message = digestMessageList[i];
                  digestBuilder.AddMessage(message);
                  // Messages are only flagged here; they are removed by the later expunge, which
                  // runs only after the digest has been fed to subscribers.
                  message.Flags.isDeleted = true;
               }

               header = new RFC2822Header(
                  string.Format("From: <{0}>\r\nTo: <{0}>\r\nSubject: {1}\r\n\r\n", listAddress, string.Format(list.digestSettings.subject, listAddress)));
               digestBuilder.Write(filePathAndName, header);
            }
            catch (Exception ex)
            {
               // A partly written digest file is removed so it is not left in the spool path.
               try { File.Delete(filePathAndName); }
               catch { }

               foreach (MailMessage m in mbox.MessageArr)
                  m.Flags.isDeleted = false;

               if (log != null) {
                  log.Add(string.Format("{0}\r\n{1}", ex.Message, ex.StackTrace), LogLevels.CriticalError);
               }
               return;
            }

            EvbeDex.ZallaLio.Mime.MimeReader messageReader = null;
            try
            {
               messageReader = new EvbeDex.ZallaLio.Mime.MimeReader(filePathAndName);
               MessageCopier messageCopier = new MessageCopier(messageReader, listAddress);
               messageCopier.isList = true;
               messageCopier.listAddress = listAddress;

               // One spool copy is made per batch of recipientsPerMessage subscribers, and the
               // returned count drives the size statistics.
               int countCreated = list.FeedDigestSubscribers(new ListSubcriberFeederDelegate(messageCopier.AddCopyToSpool), list.settings.recipientsPerMessage);

               mbox.Expunge();

               // The send dates are saved only after a successful feed, so a failure leaves the
               // schedule unchanged.
               list.digestSettings.lastSendDate = DateTime.Now;

               list.UpdateNextSendDate();
               list.Save();

               FileInfo fi = new FileInfo(filePathAndName);
               // Bytes sent are the digest file size times the number of copies, for example
               // 20,000 bytes times 3 copies gives 60,000.
               long messageDataSent = fi.Length * countCreated;
               ReportMessageDataSent(listAddress, messageDataSent, countCreated);
            }
            catch (Exception ex)
            {
               foreach (MailMessage m in digestMessageList)
                  m.Flags.isDeleted = false;

               if (log != null) {
                  log.Add(string.Format("{0}\r\n{1}", ex.Message, ex.StackTrace), LogLevels.CriticalError);
               }
               return;
            }
            finally
            {
               messageReader = null;
               // The temporary digest file is always deleted once the copies are spooled or the
               // feed has failed.
               try { File.Delete(filePathAndName); }
               catch { }
            }
         }
		}

      /// <summary>
      /// Reports the amount of bytes and messages sent
      /// </summary>
      /// <param name="listAddress">Address of the list that sent the data</param>
      /// <param name="messageDataSent">Number of bytes sent</param>
      /// <param name="recipientCount">Number of recipients sent to</param>
      private void ReportMessageDataSent(string listAddress, long messageDataSent, int recipientCount) {
         try {
            string domainName = Parser.StripDomain(listAddress);

            mailman.AddMessageDataSentStat(messageDataSent);

            // Per-domain and per-user statistics take an int, so totals over int.MaxValue are
            // capped there while the server total keeps the full long.
            int messageDataSizeToReport = (messageDataSent > int.MaxValue) ? int.MaxValue : (int)messageDataSent;
            mailman.AddDomainStat(domainName, DomainStatType.DataSent, messageDataSizeToReport);
            mailman.AddDomainStat(domainName, DomainStatType.RecipientsSent, recipientCount);
            mailman.AddUserStat(listAddress, UserStatType.DataSent, messageDataSizeToReport);
            mailman.AddUserStat(listAddress, UserStatType.RecipientsSent, recipientCount);
         }
         catch {
         }
      }

		/// <summary>
		/// Gets the size of the list's digest folder, creating the folder if it is missing
		/// </summary>
		/// <param name="listAddress">Address of the list</param>
		/// <returns>Size of the digest folder, or 0 if it does not exist</returns>
		private long GetDigestSize(string listAddress)
		{
			MailboxManager listMailboxManager = null;
			Mailbox digestBox = null;

			if (mailman.GetMailboxManager(listAddress, out listMailboxManager))
			{
				digestBox = listMailboxManager.GetMailbox("Digest");
				if (digestBox != null)
					return digestBox.Size;

				// A missing digest folder is created so later messages have somewhere to go, and
				// the size is reported as 0.
				listMailboxManager.CreateMailbox("Digest");
			}

			return 0;
		}
		#endregion
	}
}
