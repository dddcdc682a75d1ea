#region Using directives

using System;
using TcpServerLib;
using EvbeDex.ZallaLio.MailStore;
using EvbeDex.ZallaLio.Mime;
using EvbeDex.ZallaLio.MailStore.Spam1;
using System.IO;
using System.Collections;
using EvbeDex.Common;
using System.Diagnostics;
using EvbeDex.ZallaLio.MailStore.Stats;
using System.Text;
using System.Threading;
#endregion

namespace EvbeDex.ZallaLio.RelayServer
{
	/// <summary>
	/// A message in the spool, made up of its header file, its message file and its recipients.
	/// </summary>
	public class SpoolMessage
	{
		private SpoolHeader headerFile;
		private MimeReader message;
		private DeliveryStatus deliveryStatus;
		private DateTime nextRelayAttempt;
		private int relayAttempts = 0;
		private bool kill = false;
		private long delay = 0;
		private int processLoops = 0;
		private Thread processingThread = null;
		private RecipientCollection localRecipients = new RecipientCollection();
		private RecipientCollection remoteRecipients = new RecipientCollection();
		private RecipientCollection completedRecipients = new RecipientCollection();
		private bool recipientsLoaded = false;
		private string fileName = "";
		private string headerFilePath = "";
		private string messageFilePath = "";
		private ArrayList postMasterList = new ArrayList();
		private DateTime creationDate = DateTime.Now;
		private ArrayList namesList = new ArrayList();
		private Domain sendersDomain;
		private bool triedToGetSendersDomain;
		private bool reportThread = true;
		public string[] archives = new string[10];
		private DateTime nextThrottleRetryDate = DateTime.MinValue;
		private int archiveAddIndex;
		private bool throttleStatsReported;
		private string id = "";

		/// <summary>
		/// Creates a spool message from the path of its header or message file.
		/// </summary>
		/// <param name="filePath">Path to the spool file.</param>
		public SpoolMessage(string filePath)
		{
			headerFilePath = Path.ChangeExtension(filePath, "hdr");
			messageFilePath = Path.ChangeExtension(filePath, "eml");
			headerFile = new SpoolHeader(headerFilePath);
			fileName = Path.GetFileNameWithoutExtension(filePath);
			nextRelayAttempt = DateTime.Now;
			relayAttempts = headerFile.Retrys;
			nextRelayAttempt = headerFile.NextRetry;
		}

		/// <summary>
		/// The spool type's name it is currently in
		/// </summary>
		public string SpoolName
		{
			get
			{
				return Path.GetDirectoryName(headerFilePath);
			}
		}

		/// <summary>
		/// Message object that holds the Mime parser for the email message.
		/// </summary>
		public MimeReader Message
		{
			get
			{
				// The parser is built again whenever the file length no longer matches the parsed
				// size, so a message file rewritten on disk is not served from a stale parse.
				if(message == null)
				{
					message = new MimeReader(messageFilePath);
				}
				else
				{
					FileInfo fi = new FileInfo(messageFilePath);
					if(fi.Length != message.Size)
						message = new MimeReader(messageFilePath);
				}
				return message;
			}
		}

		/// <summary>
		/// DOMAIN: Senders domain
		/// </summary>
		public Domain SendersDomain
		{
			get {
				// The lookup is cached only when the return path splits into exactly two parts at
				// '@'. Malformed return paths give null and are checked again on every call.
				if(!triedToGetSendersDomain) {
					string[] senderParts = HeaderFile.ReturnPath.Split(new char[]{'@'});
					if(senderParts.Length != 2)
						return null;

					mailman.GetDomain(senderParts[1].Trim(), out sendersDomain);

					triedToGetSendersDomain = true;
				}

				return sendersDomain;
			}	
		}

		/// <summary>
		/// The current message priority where 1 is highest and 10 is lowest.
		/// </summary>
		public int Priority
		{
			get
			{
				return HeaderFile.Priority;
			}
			set
			{
				HeaderFile.Priority = value;
			}
		}

		public bool PriorityDetermined
		{
			get
			{
				return HeaderFile.PriorityDetermined;
			}
		}

		public int ProcessLoops
		{
			get
			{
				return processLoops;
			}
			set
			{
				processLoops = value;
			}
		}

		public Thread ProcessingThread
		{
			get
			{
				return processingThread;
			}
			set
			{
				processingThread = value;
			}
		}

		public bool IsProcessing
		{
			get
			{
				try 
				{
					if ( processingThread != null && processingThread.IsAlive )
					{
						//Check the name (if it has one) to make sure we aren't only spam processing
						if (processingThread.Name == null || !processingThread.Name.StartsWith("spamCheck")) return true;
					}
					return false;
				}
				catch
				{
					return true;
				}
			}
		}

		public bool IsProcessingSpam
		{
			get
			{
				try 
				{
					if ( processingThread != null && processingThread.IsAlive && processingThread.Name != null && processingThread.Name.StartsWith("spamCheck") )
					{
						return true;
					}
					return false;
				}
				catch
				{
					return true;
				}
			}
		}

		public void ForceDelivery()
		{
			//The item should re-enter the queue as soon as cleanup is run
			HeaderFile.BypassThrottling = true;
			// The effective retry time is moved five minutes into the past, so the message is due
			// at once even with small clock differences.
			Priority = 10;
			//Need to clear throttled time
			nextThrottleRetryDate = DateTime.Now.AddMinutes(-5);
			//Make it try immediately
			nextRelayAttempt = DateTime.Now.AddMinutes(-5);
		}

		/// <summary>
		/// Specifies whether to bypass collecting statistics and reporting throttling for this message
		/// </summary>
		public bool BypassThrottling
		{
			get { return HeaderFile.BypassThrottling; }
			set
				{ 
					HeaderFile.BypassThrottling = value;
					headerFile.Write();
				}
		}

		public DateTime NextThrottleRetryDate
		{
			get { return nextThrottleRetryDate; }
		}

		public bool ThrottleStatsReported
		{
			get
			{
				return throttleStatsReported;
			}
			set
			{
				throttleStatsReported = value;
			}
		}

		/// <summary>
		/// Check if the ip, sender domain, or recipient domain are throttled
		/// </summary>
		public bool IsThrottled
		{
			get
			{
				if ( HeaderFile.BypassThrottling )
				{
					return false;
				}

				//If the delivery status is anything besides remote->deliveries, the recipient's domain is irrelevant. They could be sending to a local user
				//Also, if the message is currently being delivered, we don't want to throttle it, so we just let it continue to deliever. The fact that it is delivering excludes it from
				//being pulled into the queue
				if ( deliveryStatus != DeliveryStatus.RemoteDelivery && deliveryStatus != DeliveryStatus.RemoteDeliveryProcessing )
				{
					return false;
				}

				//First, check one field for speed's sake
				if ( DateTime.Now < nextThrottleRetryDate )
				{
					return true;
				}
				else if ( ThrottleHelper.CheckIsThrottled(this, out nextThrottleRetryDate) )
				{
					//Change the relay attempts if the user requests. This will force delivery to try in the future
					if ( nextRelayAttempt < nextThrottleRetryDate )
					{
						nextRelayAttempt = nextThrottleRetryDate;
					}
					return true;
				}

				return false;
			}
		}

		public bool ReportThread
		{
			get
			{
				return reportThread;
			}
			set
			{
				reportThread = value;
			}
		}

		public bool IsSmallMessage
		{
			get
			{
				// A message counts as small with fewer than 5 remote recipients and fewer than
				// 50,000 bytes. Reading RemoteRecipients here loads the recipients.
				return RemoteRecipients.Count < 5 && Size < 50 * 1000;
			}
		}

		/// <summary>
		/// Absolute Path to the message header file
		/// </summary>
		public string HeaderFilePath
		{
			get
			{
				return headerFilePath;
			}
		}

		/// <summary>
		/// Absolute Path to the message file
		/// </summary>
		public string MessageFilePath
		{
			get
			{
				return messageFilePath;
			}
		}

		/// <summary>
		/// File Name without the extension
		/// </summary>
		public string FileName
		{
			get
			{
				return fileName;
			}
		}

		public string ID
		{
			get
			{
				//Use the last five characters of the filename
				if ( id.Length == 0 )
				{
					// The ID is the last five characters of the file name, or the whole name if it
					// is five or shorter. It is cached after the first read.
					if ( fileName.Length > 5 )
					{
						id = fileName.Substring(fileName.Length - 5);
					}
					else
					{
						id = fileName;
					}
				}
				return id;
			}
		}

		/// <summary>
		/// Size of the message in bytes
		/// </summary>
		public long Size
		{
			get
			{
				try
				{
					FileInfo fi = new FileInfo(messageFilePath);
					return fi.Length;
				}
				catch
				{
					// A missing or unreadable message file reports size 0 and does not throw.
					return 0;
				}
			}
		}

		/// <summary>
		/// The time (ms) since last relay attempt.
		/// </summary>
		public long Delay
		{
			get
			{
				return delay;
			}
			set
			{
				delay = value;
			}
		}

		/// <summary>
		/// The SpoolHeader object.
		/// </summary>
		public SpoolHeader HeaderFile
		{
			get
			{
				return headerFile;
			}
		}

		/// <summary>
		/// Total amount of relay iterations tried. How many time the specific message has attempted a relay.
		/// </summary>
		public int RelayAttempts
		{
			get
			{
				return relayAttempts;
			}
			set
			{
				relayAttempts = value;
			}
		}

		/// <summary>
		/// The next date and time a relay should be attempted to the queue.
		/// </summary>
		public DateTime NextRelayAttempt
		{
			get
			{
				return nextRelayAttempt;
			}
			set
			{
				nextRelayAttempt = value;
			}
		}

		/// <summary>
		/// If the message has finished all of its steps and can be removed from the queue.
		/// </summary>
		public bool IsFinished
		{
			get
			{
				// A message is never finished while its header is being written. Otherwise a
				// half-written header could make it look empty.
				if ( headerFile.IsWriting ) return false;

				if(!recipientsLoaded)
					LoadRecipients();

				// A message is finished only when the local, remote and postmaster lists are all
				// empty.
				return localRecipients.Count + remoteRecipients.Count + postMasterList.Count == 0;
			}
		}

		/// <summary>
		/// Mark the message to be killed the next time it hits an internal queue checkpoint.
		/// </summary>
		public bool Kill
		{
			get
			{
				return kill;
			}
			set
			{
				kill = value;
			}
		}

		/// <summary>
		/// Current or stopped delivery process for the email message.
		/// </summary>
		public DeliveryStatus DeliveryStatus
		{
			get
			{
				return deliveryStatus;
			}
			set
			{
				deliveryStatus = value;
			}
		}

		/// <summary>
		/// If the spool files are currently locked for writing.
		/// </summary>
		public bool IsWriting
		{
			get
			{
				return headerFile.IsWriting;
			}
		}

		/// <summary>
		/// If a failure occured while retreiving the spool files.
		/// </summary>
		public bool Failed
		{
			get
			{
				return headerFile.Failed;
			}
		}

		/// <summary>
		/// If mail should be delivered to Postmaster in the postmasterList.
		/// </summary>
		public bool DeliverToPostmaster
		{
			get
			{
				if(!recipientsLoaded)
					LoadRecipients();

				return postMasterList.Count > 0;
			}
		}

		/// <summary>
		/// RECIPIENTCOLLECTION: Local recipients
		/// </summary>
		public RecipientCollection LocalRecipients
		{
			get
			{
				if(!recipientsLoaded)
					LoadRecipients();

				return localRecipients;
			}
		}

		/// <summary>
		/// RECIPIENTCOLLECTION: Remote recipients
		/// </summary>
		public RecipientCollection RemoteRecipients
		{
			get
			{
				if(!recipientsLoaded)
					LoadRecipients();

				return remoteRecipients;
			}
		}

		/// <summary>
		/// RECIPIENTCOLLECTION: Completed recipients
		/// </summary>
		public RecipientCollection CompletedRecipients
		{
			get
			{
				return completedRecipients;
			}
		}
		/// <summary>
		/// DateTime: creationDate: Date spool created(not en queue).
		/// </summary>
		public DateTime CreationDate
		{
			get
			{
				return creationDate;
			}
		}

		/// <summary>
		/// Copies the message file to a new path
		/// </summary>
		/// <param name="newPath"></param>
		public void CopyForForward(string newPath)
		{
			// Up to 10 attempts are made, 10 ms apart. If every attempt fails, the method returns
			// without error and the copy is simply missing.
			for(int i = 0; i < 10; i++)
			{
				// Copy may fail due to performance or the file being written to, so retry a few times
				try {
					File.Copy(MessageFilePath, newPath);
				} catch {
					Thread.Sleep(10);
					continue;
				}
				break;
			}
		}

		private bool spamHeaderValueLoaded = false;
		private string spamHeaderValue = "";
		public string SpamHeaderValue
		{
			get
			{
				if ( !spamHeaderValueLoaded )
				{
					//Retrieve the data from the header and convert it into something more easily readable
					//without removing too much detail
					SpoolHeaderKeyValuePair[] checks = HeaderFile.SpamCheckResults;
					bool first = true;
					foreach ( SpoolHeaderKeyValuePair check in checks )
					{
						//Skip passed
						if ( check.val != "passed")
						{
							if ( !first ) spamHeaderValue += ", ";

							string name = check.name.Trim().ToLowerInvariant();
							switch ( name )
							{
								case "_spamassassin":
									//Extracting score
									string[] parts = check.val.Split(':');
									// A SpamAssassin value must look like "raw:score". Anything
									// else adds nothing, but the comma separator has already been
									// written.
									if ( parts.Length != 2 )
									{
										break;
									}
									spamHeaderValue += string.Format("SpamAssassin {0} [raw: {1}]", parts[1], parts[0]);
									break;
								case "_customheader":
									spamHeaderValue += string.Format("Custom Header [{0}]", check.val);
									break;
								case "_reversednslookup":
									spamHeaderValue += "Reverse DNS Lookup";
									break;
								case "_verifysender":
									spamHeaderValue += "Verify Sender";
									break;
								case "_bayesianfiltering":
									spamHeaderValue += "Bayesian Filtering";
									break;
								case "_spf":
									spamHeaderValue += string.Format("SPF_{0}", check.val);
									break;
								case "_dk":
									spamHeaderValue += string.Format("DK_{0}", check.val);
									break;
								default:
									spamHeaderValue += check.name;
									break;
							}
							first = false;
						}
					}
					//Add Declude results if it was checked
					if ( headerFile.DecludeWeight != -1 )
					{
						if ( spamHeaderValue.Length > 0 ) spamHeaderValue += ", ";
						spamHeaderValue += "Declude: " + headerFile.DecludeWeight;
					}
					// The summary is built once and cached, so spam results added to the header
					// afterwards are not reflected.
					spamHeaderValueLoaded = true;
				}
				return spamHeaderValue;
			}
		}
		/// <summary>
		/// Run the outgoing spam checks configured on the server and report whether the total weight
		/// reaches the outgoing block threshold.
		/// </summary>
		/// <returns></returns>
		public bool IsOutgoingSpam(ref int TotalWeight)
		{
			SpamCheckResult[] results = new SpamCheckResult[0];
			try
			{
				//Build list of tests off of the server configuration
				ArrayList checks = new ArrayList();
				if ( mailman.settings.spamCheckOutCustomHeaders )
					checks.Add("CUSTOM HEADER");
				if ( mailman.settings.spamCheckSpamAssassinEnabledOut )
					checks.Add("SPAMASSASSIN");
				if ( mailman.settings.spamCheckOutBayesianFilteringEnabled )
					checks.Add("BAYESIAN FILTERING");
				if ( mailman.settings.spamCheckReverseDnsOutgoingSmtpEnabled )
					checks.Add("REVERSE DNS LOOKUP");
				if ( mailman.settings.spfSettings.smtpOutEnabled )
					checks.Add("_SPF");
				foreach ( Ip4rLookup ip4R in mailman.settings.spamIp4rLookups )
				{
					if ( ip4R.smtpEnabledOut )
					{
						checks.Add(ip4R.name);
					}
				}

				string[] checkArray = (string[])checks.ToArray(typeof(string));
				SpamCheckArgs scArgs = new SpamCheckArgs();
				scArgs.messageID = ID;
				scArgs.sender = HeaderFile.ReturnPath;
				scArgs.sendersIp = Message.Header.SendersIP;
				scArgs.messagePath = MessageFilePath;
				results = SpamChecks.RunChecks(checkArray, scArgs);

				// The total weight is the global weight plus the Declude weight and any extra
				// header weight, where -1 means absent. For example, 4 + 3 + 2 = 9 is blocked when
				// the threshold is 9 or less.
				int spamWeight = SpamChecks.GetGlobalSpamWeight(results);

				//Add Declude results if it was checked
				if ( mailman.settings.spamCheckDecludeEnabledOut )
				{
					int decludeWeight = HeaderFile.DecludeWeight;
					if ( decludeWeight != -1)
						spamWeight += decludeWeight;
				}

				//Add any additional weight to this
				int addSpam = HeaderFile.AddSpamWeight;
				if ( addSpam != -1 )
					spamWeight += addSpam;

				TotalWeight = spamWeight;

				if ( spamWeight >= mailman.settings.spamOutgoingBlockThreshold )
					return true;

			}
			catch
			{
			}
			return false;
		}
		/// <summary>
		/// Use a synchronized copy of the recipient collection with the backing
		/// array collection. Since the collection is synchronized, but the array
		/// isn't, there are multi-threading risks with the raw collection
		/// All the recipients that have already been delivered to
		/// </summary>
		public ArrayList GetCompletedRecipientsCopy()
		{
			ArrayList names = new ArrayList();
			RecipientCollection col = completedRecipients;// Switch this to be a local reference
			// The lock is taken on a local reference, so both the lock and the loop use the same
			// collection object.
			lock (col)
			{
				for ( int i = 0; i < completedRecipients.Count; i++ )
				{
					names.Add(completedRecipients[i]);
				}
			}
			return names;
		}

		/// <summary>
		/// Use a synchronized copy of the recipient collection with the backing
		/// array collection. Since the collection is synchronized, but the array
		/// isn't, there are multi-threading risks with the raw collection
		/// Retrieve all recipients that haven't received an email
		/// </summary>
		/// <returns></returns>
		public ArrayList GetPendingRecipientsCopy()
		{
			ArrayList names = new ArrayList();
			RecipientCollection col = remoteRecipients;
			// Both lists are copied under the remoteRecipients lock only. RecipientCompleted locks
			// each list on its own.
			lock (col)
			{
				for ( int i = 0; i < localRecipients.Count; i++ )
				{
					names.Add(localRecipients[i]);
				}
				for ( int i = 0; i < remoteRecipients.Count; i++ )
				{
					names.Add(remoteRecipients[i]);
				}
			}
			return names;
		}

		public void ReportDeliveries()
		{
			Domain domain = null;
			lock(namesList)
			{
				foreach(MessageTrackItem item in namesList)
				{
					if(item.sent && !item.writtenToStats)
					{
						// report stats
						string from = item.endPoint.from;
						// List mail is not counted as outbound for the sender.
						if(HeaderFile.ListAddress.Length == 0 && mailman.GetDomain(StripDomain(from), out domain))
						{
							mailman.AddDomainStat(domain.name, DomainStatType.MessagesOut, 1);
							mailman.AddUserStat(from, UserStatType.MessagesOut, 1);
						}

						if(mailman.GetDomain(StripDomain(item.endPoint.to), out domain))
						{
							string to = Parser.StripUserName(item.endPoint.to);
							bool isListCheck = domain.IsMailingList(to);
							// Mailing list addresses are not counted as inbound mail for the
							// recipient.
							if(!isListCheck)
							{
								mailman.AddDomainStat(domain.name, DomainStatType.MessagesIn, 1);
								mailman.AddUserStat(item.endPoint.to, UserStatType.MessagesIn, 1);
							
								mailman.AddDomainStat(domain.name, DomainStatType.BandwidthIn, (int)Size);
								mailman.AddUserStat(item.endPoint.to, UserStatType.BandwidthIn, (int)Size);

								mailman.AddMessageDataReceivedStat(Size);
							}
						}

						// Each item is written to stats once. A later call skips it.
						item.writtenToStats = true;
					}
				}
			}
		}

		public string GetHashKey()
		{
			return fileName.ToUpperInvariant();
		}

		public int CompareTo(object obj)
		{
			DateTime compareDate = ((SpoolMessage)obj).NextRelayAttempt;
			// This never returns 0. Equal dates order as greater, so sorting is not stable.
			if(nextRelayAttempt < compareDate) return -1;
			
			return 1;
		}

		public void PostmasterDeliveryCompleted()
		{
			lock(postMasterList.SyncRoot)
			{
				for(int i=0; i<postMasterList.Count; i++)
				{
					// Postmaster addresses are removed from the header without the completed or
					// forward flags, and the header is saved once after the loop.
					headerFile.RemoveRecipient((string)postMasterList[i], false, false);
				}
				headerFile.Write();

				postMasterList.Clear();
			}
		}

		public void RecipientCompleted(Recipient recipient)
		{
			lock(completedRecipients)
			{
				// add to the completed list
				completedRecipients.Add(new CompletedRecipient(recipient.RecipientAddress));
			}

			// remove from the header
			headerFile.RemoveRecipient(recipient.RecipientAddress, true, recipient.irs.isForward);
			
			//report for client delivery notification
			NamesListSent(recipient.RecipientAddress);

			// remove from the queue
			lock(localRecipients)
			{
				if(localRecipients.Contains(recipient))
				{
					localRecipients.Remove(recipient);
					return;
				}
			}

			lock(remoteRecipients)
			{
				if(remoteRecipients.Contains(recipient))
				{
					remoteRecipients.Remove(recipient);
					return;
				}
			}
		}

		/// <summary>
		/// Load email recipients from the header and categorize them according to recipient type (local vs remote)
		/// </summary>
		private void LoadRecipients()
		{
			// get the return path and any inherited settings
			string returnPath = HeaderFile.ReturnPath;
			
			//if it is an authenticated user, use the authenticated user's stuff as the return path
			if ( HeaderFile.IsAuthenticated && headerFile.AuthenticatedUser.Length > 0
				&& mailman.IsLocalAddress(headerFile.AuthenticatedUser) )
			{
				returnPath = headerFile.AuthenticatedUser;
			}

			// inherited recipient settings
			InheritedRecipientSettings irs = new InheritedRecipientSettings();
			string rootRecipient = "";
			irs.isForward = false;

			// for each recipient add it
			ArrayList recipients = (ArrayList)headerFile.Recipients.Clone();
			foreach(string recipient in recipients)
			{
				// A "<fwd>" prefix, ignoring case, marks a forwarded recipient. Its five
				// characters are cut off before the address is added.
				irs.isForward = recipient.ToLowerInvariant().StartsWith("<fwd>");
				rootRecipient = irs.isForward ? recipient.Substring(5) : recipient;

				AddRecipient(returnPath, rootRecipient, rootRecipient, irs);				
			}

			// we've loaded our recipients and we don't want to load again
			recipientsLoaded = true;
		}
		
		private bool NamesListContains(string recipientAddress)
		{
			string checkName = recipientAddress.ToLowerInvariant();
			lock(namesList.SyncRoot)
			{				
				for(int i=0; i<namesList.Count; i++)
				{
					MessageTrackItem item = (MessageTrackItem)namesList[i];
					if( item.endPoint.toLow == checkName )
						return true;
				}
			}

			return false;
		}

		private void NamesListAdd(string fromAddress, string recipientAddress)
		{
			NamesListAdd(new MessageTrackItem(fromAddress, recipientAddress));
		}

		private void NamesListAdd(MessageTrackItem trackItem)
		{
			lock(namesList.SyncRoot)
			{				
				namesList.Add(trackItem);
			}
		}

		private void NamesListSent(string recipientAddress)
		{
			string checkName = recipientAddress.ToLowerInvariant();
			lock(namesList.SyncRoot)
			{				
				for(int i=0; i<namesList.Count; i++)
				{
					MessageTrackItem item = (MessageTrackItem)namesList[i];
					if(item.endPoint.toLow == checkName)
					{
						item.sent = true;
						return;
					}
				}
			}
		}

		/// <summary>
		/// Add email recipient to email recipient collections, based on addressing, and validity
		/// </summary>
		/// <param name="fromAddress">sender of the email</param>
		/// <param name="recipientAddress">original requested email address</param>
		/// <param name="rootRecipient">original requested email address</param>
		public void AddRecipient(string fromAddress, string recipientAddress, string rootRecipient)
		{
			InheritedRecipientSettings irs = new InheritedRecipientSettings();
			irs.isForward = false;
			irs.fwdDomain = "";
			AddRecipient(fromAddress, recipientAddress, rootRecipient, irs);
		}

		/// <summary>
		///Add email recipient to email recipient collections, based on addressing, and validity
		/// </summary>
		/// <param name="fromAddress">sender of the email</param>
		/// <param name="recipientAddress">original requested email address</param>
		/// <param name="rootRecipient">original requested email address</param>
		/// <param name="irs">Inherited settings from the original recipient request</param>
		public void AddRecipient(string fromAddress, string recipientAddress, string rootRecipient, InheritedRecipientSettings irs)
		{
			Alias alias = null;
			string recipient = recipientAddress.ToLowerInvariant();
			MessageTrackItem trackItem = new MessageTrackItem(fromAddress, recipientAddress);

			InheritedRecipientSettings processedIrs;
			string rentry = recipientAddress;
			string mailboxName = "";
			User recipientUser = null;
			string DomainName = StripDomain(recipientAddress);

			bool plusAddressEnabled = false;

			//Look for a plus address ( sales+tagname@example.com )
			//Only if the recipient is a valid user and the entire address isn't already a valid user below
			while ( mailman.IsLocalAddress(rentry) && !mailman.GetUser(rentry, ref recipientUser) && rentry.IndexOf("+") > -1 )
			{
				//Use the first + sign as the plus sign.  The remainder is the tag
				string[] userTag = rentry.Split(new char[]{'@'});
				if ( userTag.Length < 1 )
				{
					//This shouldn't happen because IsLocalAddress returns false for an address without an @
					break;
				}

				string user = userTag[0];
				userTag = user.Split(new char[]{'+'});
				//find the longest user (shortest tag)
				for ( int i = userTag.Length - 1; i > 0; i-- )
				{
					//Build the user without the tag
					string thisUser = string.Join("+", userTag, 0, i);
					//Build a tag from the pieces (starting on the right)
					mailboxName = string.Join("+", userTag, i, userTag.Length - i).Replace("_", " ").Trim();
					rentry = thisUser + "@" + DomainName;
					if ( mailman.GetUser(rentry, ref recipientUser) )
					{
						// A user is matched only if that user has plus addressing enabled.
						// Otherwise the search goes on with shorter user parts.
						if ( recipientUser.Settings.plusAddressingEnabled )
						{
							plusAddressEnabled = true;
							break;
						}
					}
				}
			}
			// If no plus address was accepted, the address and tag go back to the original. rentry
			// may have been rewritten to some other user's address inside the loop.
			if ( !plusAddressEnabled ) 
			{
				//Cleanup the mailboxname.  We don't want it defined for non plus addresses down the line.  We could have
				//Generated a bad tag above if the user was just a catchall user
				mailboxName = "";
				rentry = recipientAddress;
			}

			
			// Checking by the original address, ignoring case, stops duplicates and alias loops.
			// An alias that expands back to an address already seen is dropped.
			if( NamesListContains(recipientAddress) )
				return; // already sending to this recipient

			// The track item is added before any branch, so every path below, including postmaster
			// and alias, is recorded for stats and notifications.
			NamesListAdd(trackItem);

			// if it is a postmaster address, they get all postmaster addresses put into their inbox
			if(mailman.IsLocalPostmasterAddress(recipient))
			{
				// we want to remove the name, and then attempt to send it to postmaster
				trackItem.sent = true; 
			 
				lock(postMasterList.SyncRoot)
					postMasterList.Add(recipientAddress);

				return;
			}

			// if it is a local address
			if(mailman.IsLocalAddress(rentry))
			{
				// copy irs
				processedIrs = new InheritedRecipientSettings();
				InheritedRecipientSettings.CopyInheritedRecipientSettings(irs, processedIrs);

				//if this is an alias, add all the alias recipients
				if(mailman.GetAlias(rentry, out alias))
				{
					string[] recipients = alias.AliasTargetList;

					// this is a forward
					processedIrs.isForward = true; 
					processedIrs.fwdDomain = "";
					try { processedIrs.fwdDomain = Parser.StripDomain(rentry).Trim().ToLowerInvariant(); } catch {}

					// The recursion carries rootRecipient unchanged, so nested aliases still point
					// back to the address first requested.
					foreach(string aliasedRecipient in recipients)
						AddRecipient(rentry, aliasedRecipient, rootRecipient, processedIrs);

					// remove the recipent we just aliased
					headerFile.RemoveRecipient(recipientAddress, true, false);
					
					//flag as "sent" for tracking client notifications
					trackItem.sent = true;
					ReportAliasData(rentry, recipients);
				}

					//if this is just a user
				else
				{
					// add it to the local recipients
					lock(localRecipients)
					{
						LocalRecipient locr = new LocalRecipient(rentry, rootRecipient, processedIrs);
						// Forward slashes in the tag become backslashes in the mailbox name.
						locr.mailboxName = mailboxName.Replace('/', '\\');
						localRecipients.Add(locr);
					}

					// don't remove it from the header file because that will determine client notifications
					headerFile.AddRecipient(rentry, true, irs.isForward);
				}
			}
				// must be remote
			else
			{
				// copy irs
				processedIrs = new InheritedRecipientSettings();
				InheritedRecipientSettings.CopyInheritedRecipientSettings(irs, processedIrs);

				lock(remoteRecipients)
				{
					// Remote recipients keep the original address, not rentry, because plus-tag
					// stripping applies only to local users.
					remoteRecipients.Add(new RemoteRecipient(recipientAddress, rootRecipient, processedIrs));
				}

				// don't remove it from the header file because that will determine client notifications
				headerFile.AddRecipient(recipientAddress, true, irs.isForward);
			}
		}

		/// <summary>
		/// Send alias message tracking so that in/out going mail can track its alias data counts towards bandwidth and other stats.
		/// </summary>
		/// <param name="aliasAddress">The alias address login</param>
		/// <param name="recipients">The recipients of the alias message</param>
		private void ReportAliasData(string aliasAddress, string[] recipients)
		{
			try
			{
				string aliasDomain = Parser.StripDomain(aliasAddress);
				// The bandwidth sent through the alias is the message size times the number of
				// targets. For example, 10,000 bytes to 3 targets counts as 30,000. The int cast
				// can overflow on very large messages.
				int mailOut = (int)Size * recipients.Length;

				mailman.AddMessageDataSentStat(mailOut);

				mailman.AddDomainStat(aliasDomain, DomainStatType.BandwidthOut, mailOut);
				mailman.AddUserStat(aliasAddress, UserStatType.BandwidthOut, mailOut);

				// Mailing list messages are left out of the sender's outbound counts.
				if (HeaderFile.ListAddress.Length <= 0)
				{
					string returnPath = HeaderFile.ReturnPath;
					if (HeaderFile.IsAuthenticated && HeaderFile.AuthenticatedUser.Length > 0 && mailman.IsLocalAddress(HeaderFile.AuthenticatedUser))
					{
						returnPath = HeaderFile.AuthenticatedUser;
					}
					else if (mailman.IsLocalAddress(HeaderFile.ReturnPath))
					{
						returnPath = HeaderFile.ReturnPath;
					}

					if (returnPath.Trim().Length > 0)
					{
						string returnDomain = Parser.StripDomain(returnPath);
						long internetMailOut = 0;
						int remoteRecipientCount = 0;
						foreach (string recipient in recipients)
						{
							if (!mailman.IsLocalAddress(recipient))
							{
								remoteRecipientCount += 1;
								internetMailOut += Size;
							}
						}
						// The internet bandwidth total is kept as a long and capped at
						// int.MaxValue before it is passed on, so large totals saturate instead of
						// wrapping.
						int remoteIntMailOut = (internetMailOut > int.MaxValue) ? int.MaxValue : (int)internetMailOut;
						mailman.AddDomainStat(returnDomain, DomainStatType.MessagesOut, remoteRecipientCount);
						mailman.AddDomainStat(returnDomain, DomainStatType.InternetBandwidthOut, remoteIntMailOut);
						mailman.AddUserStat(returnPath, UserStatType.MessagesOut, remoteRecipientCount);
						mailman.AddUserStat(returnPath, UserStatType.InternetBandwidthOut, remoteIntMailOut);

						// Throttle watchers are fed only for a local sender, using the
						// domain of that return path.
						if (mailman.IsLocalAddress(returnPath))
						{
							Domain d = null;
							mailman.GetDomain(returnDomain, out d);
							if (d != null)
							{
								d.throttleWatcher_MessagesOut.ReportValue(remoteRecipientCount);
								d.throttleWatcher_BandwidthOut.ReportValue(remoteIntMailOut);
							}
						}
				
					}
				}
			}
			catch{}
		}

		/// <summary>
		/// Get a Recipient that still needs to be processed from its email address. (Primary determination between local and remote sub-classes of recipient is based on internal queues).
		/// </summary>
		/// <param name="recipientAddress">Unique email address that belongs to a Recipient.</param>
		/// <returns>A local/remote recipient with matching email address.</returns>
		public Recipient GetRecipient(string recipientAddress)
		{
			Recipient rec = GetLocalRecipient(recipientAddress);
			if(rec == null)
				rec = GetRemoteRecipient(recipientAddress);

			return rec;
		}

		/// <summary>
		/// Get a LocalRecipient that still needs to be processed from its email address
		/// </summary>
		/// <param name="recipientAddress">Unique email address that belongs to a Recipient.</param>
		/// <returns>LocalRecipient: A local recipient with matching email address.</returns>
		public LocalRecipient GetLocalRecipient(string recipientAddress)
		{
			lock(localRecipients)
			{
				for(int i=0; i<localRecipients.Count; i++)
				{
					if(localRecipients[i].RecipientAddress.ToUpperInvariant() == recipientAddress.ToUpperInvariant())
						return (LocalRecipient)localRecipients[i];
				}
			}
			return null;
		}

		/// <summary>
		/// Get a RemoteRecipient that still needs to be processed from its email address
		/// </summary>
		/// <param name="recipientAddress">Unique email address that belongs to a Recipient.</param>
		/// <returns>RemoteRecipient: A remote recipient with matching email address.</returns>
		public RemoteRecipient GetRemoteRecipient(string recipientAddress)
		{
			lock(remoteRecipients)
			{
				for(int i=0; i<remoteRecipients.Count; i++)
				{
					if(remoteRecipients[i].RecipientAddress.ToUpperInvariant() == recipientAddress.ToUpperInvariant())
						return (RemoteRecipient)remoteRecipients[i];
				}
			}
			return null;
		}

		/// <summary>
		/// Check if it was archived so it isn't counted more than once if the message routes back to the same archive user
		/// </summary>
		/// <param name="archiveName"></param>
		/// <returns></returns>
		public bool IsArchived(string archiveName)
		{
			//Normalize the archive name
			archiveName = archiveName.Trim().ToLowerInvariant();

			for ( int i = 0; i < archives.Length; i++ )
			{
				// The first empty slot ends the search, because entries are filled in order with
				// no gaps.
				if ( archives[i] == null )
				{
					return false;
				}
				else if ( archives[i] == archiveName )
				{
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// Adds the archive user to the list of archives for the spool
		/// </summary>
		public void AddArchive(string archiveName)
		{
			// The array grows by 10 once it is full. Names are stored trimmed and lowercased, in
			// the same form IsArchived compares against.
			if ( archiveAddIndex >= archives.Length )
			{
				//Increase the size of our array
				string[] newArray = new string[archives.Length + 10];
				for ( int i = 0; i < archives.Length; i++ )
				{
					if ( archives[i] == null )
					{
						//done injecting
						break;
					}
					newArray[i] = archives[i];
				}
				archives = newArray;
			}
			archives[archiveAddIndex] = archiveName.Trim().ToLowerInvariant();
			archiveAddIndex++;
		}

		private string StripDomain(string email)
		{
			// The last '@' is used. Input without '@' is returned unchanged.
			int index = email.LastIndexOf('@');
			if(index != -1)
				return email.Substring(index + 1);
			return email;
		}

		#region Statics


		static Mailman mailman = Mailman.Get();

		/// <summary>
		/// Header file layout: a "Written" marker line, the return path, then the recipients joined
		/// by commas with no spaces. Format arguments are {0}=return path and {1}=recipient list.
		/// </summary>
		public static string headerFormatStr = "Written\r\n{0}\r\n{1}\r\nauth: bypass\r\n";

		/// <summary>
		/// Format arguments are {0}=from, {1}=bracketed recipient list, {2}=RFC 2822 date,
		/// {3}=subject and {4}=message id. The header section ends without a blank line so that
		/// extra header lines can still be appended before the body separator.
		/// </summary>
		public static string messageHeaderFormatStr = "Mime-Version: 1.0\r\n" +
			"Content-Type: text/plain; \r\n" +
			"\tcharset=iso-8859-1\r\n" +
			"Date: {2}\r\n" +
			"Subject: {3}\r\n" +
			"From: \"{0}\" <{0}>\r\n" +
			"Reply-To: {0}\r\n" +
			"To: {1}\r\n" +
			"message-id: {4}\r\n" +
			"Content-Transfer-Encoding: 7bit\r\n";

		public static string messageHeaderHtmlFormatStr = "Mime-Version: 1.0\r\n" +
			"Content-Type: text/html; \r\n" +
			"\tcharset=iso-8859-1\r\n" +
			"Date: {2}\r\n" +
			"Subject: {3}\r\n" +
			"From: \"{0}\" <{0}>\r\n" +
			"Reply-To: {0}\r\n" +
			"To: {1}\r\n" +
			"message-id: {4}\r\n" +
			"Content-Transfer-Encoding: 7bit\r\n";

		public static string GetHashKey(string filePath)
		{
			return (Path.GetFileNameWithoutExtension(filePath)).ToUpperInvariant();
		}
		/// <summary>
		/// Add a message to be delivered to the spool.
		/// </summary>
		/// <param name="spoolPath">Path to the spool.</param>
		/// <param name="returnPath">Return path of the message. (Not neccessarily the same as the from in the message header).</param>
		/// <param name="recipients">The recipients of the email.</param>
		/// <param name="subject">The subject of the message.</param>
		/// <param name="addtlHeaderLines">Additional header lines to put in the message file</param>
		/// <param name="messageText">The message text of the message.</param>
		public static void AddMessageToSpool(string spoolPath, string returnPath, string[] recipients, string subject, string[] addtlHeaderLines, string messageText)
		{
			AddMessageToSpool(spoolPath, returnPath, returnPath, recipients, subject, addtlHeaderLines, messageText);
		}

		/// <summary>
		/// Add an HTML message to be delivered to the spool
		/// </summary>
		/// <param name="spoolPath">Path to the spool.</param>
		/// <param name="returnPath">Return path of the message. (Not neccessarily the same as the from in the message header).</param>
		/// <param name="from">From field for the message</param>
		/// <param name="recipients">The recipients of the email.</param>
		/// <param name="subject">The subject of the message.</param>
		/// <param name="addtlHeaderLines">Additional header lines to put in the message file</param>
		/// <param name="messageText">The html content of the message.</param>
		public static void AddHtmlMessageToSpool(string spoolPath, string returnPath, string from, string[] recipients, string subject, string[] addtlHeaderLines, string messageText)
		{
			string uniqueName = mailman.GetUniqueSpoolFileName();
			string header = (Path.Combine(spoolPath, $"{uniqueName}.hdr"));
			string messageDateStr = RFC2822Formatter.FormatDate(DateTime.Now);
			string message = (Path.Combine(spoolPath, $"{uniqueName}.eml"));
			// The message id joins the tick count, the unique spool name and the host name, for
			// example "<123456_ABCDE@host>". The spool name keeps ids distinct even when two
			// messages get the same tick count.
			string messageIdValue = $"<{Environment.TickCount}_{uniqueName}@{mailman.settings.hostName}>";
			string recipientsStr = "";
			String recipientsCsvStr = "";

			StringBuilder messageBuilder = new StringBuilder();

			// With no recipients nothing is written and the call returns quietly, so no spool file
			// is created.
			if(recipients.Length > 0)
			{
				recipientsCsvStr += $"<{recipients[0]}>";
				recipientsStr += recipients[0];
				for(int i=1; i<recipients.Length; i++)
				{
					recipientsCsvStr += $", <{recipients[i]}>";
					recipientsStr += "," + recipients[i];
				}
			}
			else
			{
				return;
			}
			
			// The body must end with CRLF so the file ends on a complete line.
			if(!messageText.EndsWith("\r\n"))
				messageText += "\r\n";
			
			messageBuilder.AppendFormat(messageHeaderHtmlFormatStr, from, recipientsCsvStr, messageDateStr, subject, messageIdValue);

			// additional lines of the header
			for(int i=0;i<addtlHeaderLines.Length;i++)
			{
				// Blank extra header lines are skipped, because an empty line here would end the
				// MIME header early.
				if(addtlHeaderLines[i].Trim().Length > 0)
					messageBuilder.AppendFormat("{0}\r\n", addtlHeaderLines[i].Trim());
			}

			// message
			messageBuilder.AppendFormat("\r\n{0}", messageText);

			String messageFile = messageBuilder.ToString();
			String headerFile = string.Format(headerFormatStr, returnPath, recipientsStr);

			// The message file is written before the header file, so a header never points at a
			// missing message file. Keep this order when adding new writers.
			WriteToSpool(message, ref messageFile);
			WriteToSpool(header, ref headerFile);
		}

		/// <summary>
		/// Add a message to the spool to be delivered.
		/// </summary>
		/// <param name="spoolPath">Path to the spool.</param>
		/// <param name="returnPath">Return path for the message. (Not neccessarily the same as the from field in the message).</param>
		/// <param name="from">The from field in the message.</param>
		/// <param name="recipients">The recipients of the email.</param>
		/// <param name="subject">The subject of the message.</param>
		/// <param name="addtlHeaderLines">Additional header lines to put in the message file</param>
		/// <param name="messageText">The message text of the message.</param>
		public static void AddMessageToSpool(string spoolPath, string returnPath, string from, string[] recipients, string subject, string[] addtlHeaderLines, string messageText)
		{
			string uniqueName = mailman.GetUniqueSpoolFileName();
			string header = (Path.Combine(spoolPath, $"{uniqueName}.hdr"));
			string messageDateStr = RFC2822Formatter.FormatDate(DateTime.Now);
			string message = (Path.Combine(spoolPath, $"{uniqueName}.eml"));
			string messageIdValue = $"<{Environment.TickCount}_{uniqueName}@{mailman.settings.hostName}>";
			string recipientsStr = "";
			String recipientsCsvStr = "";

			StringBuilder messageBuilder = new StringBuilder();

			if(recipients.Length > 0)
			{
				recipientsCsvStr += $"<{recipients[0]}>";
				recipientsStr += recipients[0];
				for(int i=1; i<recipients.Length; i++)
				{
					recipientsCsvStr += $", <{recipients[i]}>";
					recipientsStr += "," + recipients[i];
				}
			}
			else
			{
				return;
			}
			
			if(!messageText.EndsWith("\r\n"))
				messageText += "\r\n";
			
			messageBuilder.AppendFormat(messageHeaderFormatStr, from, recipientsCsvStr, messageDateStr, subject, messageIdValue);
		
			// additional lines of the header
			for(int i=0;i<addtlHeaderLines.Length;i++)
			{
				if(addtlHeaderLines[i].Trim().Length > 0)
					messageBuilder.AppendFormat("{0}\r\n", addtlHeaderLines[i].Trim());
			}

			// message
			messageBuilder.AppendFormat("\r\n{0}", messageText);

			String messageFile = messageBuilder.ToString();
			String headerFile = string.Format(headerFormatStr, returnPath, recipientsStr);

			WriteToSpool(message, ref messageFile);
			WriteToSpool(header, ref headerFile);
		}

		/// <summary>
		/// Add a message to the spool to be delivered.
		/// </summary>
		/// <param name="spoolPath">Path to the spool.</param>
		/// <param name="returnPath">Return path for the message. (Not neccessarily the same as the from field in the message).</param>
		/// <param name="recipients">The recipients of the email.</param>
		/// <param name="messageText">The message text of the message.</param>
		public static void AddMessageToSpool(string spoolPath, string returnPath, string[] recipients, string messageText)
		{
			AddMessageToSpool(spoolPath, returnPath, recipients, messageText, "", SpoolMessageType.Normal);
		}

		/// <summary>
		/// Add a message to the spool to be delivered.
		/// </summary>
		/// <param name="spoolPath">Path to the spool.</param>
		/// <param name="returnPath">Return path for the message. (Not neccessarily the same as the from field in the message).</param>
		/// <param name="recipients">The recipients of the email.</param>
		/// <param name="messageText">The message text of the message.</param>
		/// <param name="messageType">Type of message</param>
		public static void AddMessageToSpool(string spoolPath, string returnPath, string[] recipients, string messageText, SpoolMessageType messageType)
		{
			AddMessageToSpool(spoolPath, returnPath, recipients, messageText, "", messageType);
		}

		/// <summary>
		/// Add a message to the spool to be delivered.
		/// </summary>
		/// <param name="spoolPath">Path to the spool.</param>
		/// <param name="returnPath">Return path for the message. (Not neccessarily the same as the from field in the message).</param>
		/// <param name="recipients">The recipients of the email.</param>
		/// <param name="messageText">The message text of the message.</param>
		/// <param name="authenticatedUser">The authenticated user name</param>
		/// <param name="messageType">Type of message</param>
		public static void AddMessageToSpool(string spoolPath, string returnPath, string[] recipients, string messageText, string authenticatedUser, SpoolMessageType messageType)
		{	
			string uniqueName = mailman.GetUniqueSpoolFileName();
			string header = (Path.Combine(spoolPath, $"{uniqueName}.hdr"));
			string message = (Path.Combine(spoolPath, $"{uniqueName}.eml"));
			string recipientsStr = "";
			if(recipients.Length > 0)
			{
				recipientsStr += recipients[0];
				for(int i=1; i<recipients.Length; i++)
				{
					recipientsStr += "," + recipients[i];
				}
			}
			else
			{
				return;
			}
	
			string messageFile = messageText;
			string headerFile = string.Format(headerFormatStr, returnPath, recipientsStr);
			// The message type is stored as its integer value, so renumbering SpoolMessageType
			// changes how messages already in the spool are read.
			headerFile += $"messageType: {(int)messageType}\r\n";
			if(!string.IsNullOrEmpty(authenticatedUser))
				headerFile += $"auth: {authenticatedUser}\r\n";

			// The message file goes first and the header second, as in the other writers, so the
			// header only appears once its message file exists.
			WriteToSpool(message, ref messageFile);
			WriteToSpool(header, ref headerFile);
			
		}

		/// <summary>
		/// Write text to a spool file
		/// </summary>
		/// <param name="filePath">Absolute path to file for writing.</param>
		/// <param name="text">text to write to the file.</param>
		public static void WriteToSpool(string filePath, ref string text)
		{
			StreamWriter sw = null;
			try
			{
				// FileMode.Create truncates an existing file of the same name, so a reused unique
				// name would overwrite the earlier spool file without error.
				Stream fs = new BufferedStream(new FileStream(filePath, FileMode.Create, FileAccess.Write));

				sw = new StreamWriter(fs, System.Text.Encoding.Default);
				sw.Write(text);
			}
			finally
			{
				if(sw != null)
					sw.Close();
			}
		}

		#endregion

	}
}
