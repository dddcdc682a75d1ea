/*
 * Delivers one spooled message to its remote recipients over SMTP through a MessageDelivery
 * client. Send first attaches a DomainKeys signature when allowed, then sorts recipients into
 * revoked (outgoing spam, or forwarding to a blacklisted domain), cloud (custom header or a
 * domain-forwarding target) and normal groups. Normal recipients go out in one SendFile call
 * through the priority gateway. Cloud recipients are sent one at a time so each can have its own
 * header, relay and sender. The results of all three groups are collected and raised once through
 * remoteDeliveryResultsEvent, while client stat callbacks feed subscribers, performance counters
 * and per-domain and per-user stats.
 */
using System;
using TcpServerLib;
using EvbeDex.ZallaLio.MailStore;
using Stats = EvbeDex.ZallaLio.MailStore.Stats;
using EvbeDex.ZallaLio.SmtpClient;
using System.Collections;
using EvbeDex.ZallaLio.SPF;
using EvbeDex.ZallaLio.DomainKeys;
using EvbeDex.ZallaLio.Utilities;
using EvbeDex.Common.Text;
using System.Collections.Generic;
using EvbeDex.Events;
using EvbeDex.Common;
using System.Runtime.CompilerServices;

namespace EvbeDex.ZallaLio.RelayServer
{
	public class RemoteDeliverySession2
	{
		public RemoteDeliverySession2(SpoolMessage spoolMessage)
		{
			// spoolMessage must be assigned first, because reading OutboundIpBinding below
			// resolves the binding from the message's return path or authenticated user.
			this.spoolMessage = spoolMessage;
			messageSender = new EvbeDex.ZallaLio.SmtpClient.MessageDelivery();
			// Gateway failures, log lines, host name lookups and stat reports from the SMTP client
			// are all routed to handlers on this session.
			messageSender.gatewayFailure += new GatewayFailed(messageSender_gatewayFailure);
			messageSender.logEvent += new LogDelegate(this.messageSender_logEvent);
			messageSender.clientSession.lookupDelegate += new LookupDelegate(this.HostNameLookup);
			messageSender.statReportEvent += new SmtpClientStatReportDelegate(this.messageSender_statReportEvent);

			string bindingHostName = "";
			// A host name is looked up only for a non-empty binding; an empty binding is passed as
			// is, together with the fallbackToPrimary setting.
			if (OutboundIpBinding != "")
				bindingHostName = mailman.settings.GetHostName(OutboundIpBinding);

			messageSender.SetLocalIpBinding(OutboundIpBinding, bindingHostName, mailman.settings.fallbackToPrimary);

			SetStatReportingUser(spoolMessage);
		}

		/// <summary>
		/// Raises server event 10012 with the failing gateway address as "gatewayip". Errors while
		/// raising it are ignored, and the handler always returns an empty string.
		/// </summary>
		private string messageSender_gatewayFailure(string str)
		{
			try
			{
				List<EventArgument> args = new List<EventArgument>();
				args.Add(new EventArgumentString("gatewayip", str));
				Mailman.Get().eventManager.FireEvent(10012, args);
			}
			catch { }
			
			return "";
		}

		#region DomainKeys

		/// <summary>
		/// Returns the DomainKeys header to send, or "" when signing doesn't apply or anything
		/// throws. Only authenticated messages qualify. A signature already stored base64 in the
		/// header file is decoded and reused, so a retried message isn't signed again. The signer
		/// must be local: the authenticated user, or else the return path.
		/// </summary>
		private string GetDkSignature()
		{
			string signedHeader = "";

			try
			{
				//is local user?
				//get local domain
				//if domain key signing enabled and user has perms to sign mail.. allow

				if (!spoolMessage.HeaderFile.IsAuthenticated)
					return "";

				if (spoolMessage.HeaderFile.DkSignature.Length > 0)
					return CommonTextConverter.base64Decode(spoolMessage.HeaderFile.DkSignature);

				string uname = spoolMessage.HeaderFile.AuthenticatedUser;
				if (!mailman.IsLocalAddress(uname))
				{
					uname = spoolMessage.HeaderFile.ReturnPath;
					if (!mailman.IsLocalAddress(uname))
						return "";
				}

				Domain domain = null;

				// The signing domain comes from the Sender header, else From, reduced to its
				// address. If that is empty or parsing throws, the local signer's domain is used.
				// The chosen domain must be local with both signing flags on.
				string sdomain = Parser.StripDomain(uname);

				string sdomainnew = string.Empty;
				try
				{
					string fromheader = spoolMessage.Message.Header["sender"];
					if (string.IsNullOrEmpty(fromheader))
						fromheader = spoolMessage.Message.Header["from"];

					fromheader = EmailParser.GetEmailAddress(fromheader);
					if (string.IsNullOrEmpty(fromheader))
						sdomainnew = sdomain;
					else
						sdomainnew = Parser.StripDomain(fromheader);
				}
				catch { sdomainnew = sdomain; }

				if (!mailman.GetDomain(sdomainnew, out domain))
					return "";

				if (!domain.settings.enableDomainKeySigning || !domain.settings.enableDomainKeySigning_DA)
					return "";

				User user = null;
				// A user who is found with signing off blocks signing. If the user can't be
				// loaded, the domain settings alone decide.
				if (mailman.GetUser(uname, ref user) && !user.Settings.enableDomainKeySigning)
					return "";

				int maxsize = mailman.settings.dkMaxMessageSign;
				// Whole megabytes plus one: 500 KB gives 0+1 = 1, 1.5 MB gives 1+1 = 2, and
				// exactly 2 MB (2097152 bytes) gives 2+1 = 3. With a limit of 2 only the last is
				// skipped; a limit of 0 or less turns the check off.
				int mailsize = (int)(spoolMessage.Size / 1048576) + 1;
				if (maxsize > 0 && mailsize > maxsize)
					return "";

				System.Security.Cryptography.RSACryptoServiceProvider rsaKey = domain.RsaKey;
				if (rsaKey == null)
					return "";

				string text = "";
				spoolMessage.Message.GetText(ref text);

				string canonAlgo = domain.settings.domainKeysSettings.canonicalizationAlgorithm;
				MailSigner signer = new MailSigner();
				// Signs the full message text with the domain's key, selector and
				// canonicalization. On success the header is stored base64 in the header file for
				// later retries and also returned.
				if (!signer.signMail(rsaKey, sdomainnew, domain.settings.domainKeysSettings.selector, canonAlgo, ref text))
					return "";

				spoolMessage.HeaderFile.DkSignature = CommonTextConverter.base64Encode(signer.signedHeader);

				return signer.signedHeader;
			}
			catch { }

			return signedHeader;
		}

		#endregion

		#region statreporting

		/// <summary>
		/// Filled by SetStatReportingUser. While reportDomainAndUserStats is false, stats go only
		/// to subscribers and performance counters.
		/// </summary>
		private string reportStatSendersAddress = "";
		private string reportStatDomainName = "";
		private bool reportDomainAndUserStats;

		/// <summary>
		/// Picks the address that stats are charged to: the mailing-list address first, then a
		/// local authenticated user, then a local return path. Each later check runs only when no
		/// earlier one matched, and if none match nothing is set. The domain is the text after the
		/// last '@'.
		/// </summary>
		private void SetStatReportingUser(SpoolMessage spoolMessage)
		{
			//set the email address to work off of
			string senderaddress = "";

			//if its a mailing list, stats should be reported for the destination account
			if (spoolMessage.HeaderFile.ListAddress.Length > 0)
			{
				senderaddress = spoolMessage.HeaderFile.ListAddress;
				reportDomainAndUserStats = true;
			}

			//authenticated user..
			if (!reportDomainAndUserStats && spoolMessage.HeaderFile.IsAuthenticated && spoolMessage.HeaderFile.AuthenticatedUser.Length > 0 && mailman.IsLocalAddress(spoolMessage.HeaderFile.AuthenticatedUser))
			{
				senderaddress = spoolMessage.HeaderFile.AuthenticatedUser;
				reportDomainAndUserStats = true;
			}

			if (!reportDomainAndUserStats && mailman.IsLocalAddress(spoolMessage.HeaderFile.ReturnPath))
			{
				senderaddress = spoolMessage.HeaderFile.ReturnPath;
				reportDomainAndUserStats = true;
			}

			//set the stat reporting to go against the authenticated user
			if (reportDomainAndUserStats)
			{
				reportStatSendersAddress = senderaddress;
				reportStatDomainName = this.StripDomain(senderaddress);
			}
		}

		/// <summary>
		/// Maps each client stat to the matching domain and user stat type and raises the matching
		/// subscriber with the amount and the message priority. On enterprise installs it also
		/// increments a performance counter. Bandwidth maps to Nothing for both stat types, and
		/// total is cast to int throughout.
		/// </summary>
		private void messageSender_statReportEvent(SmtpClientStatType type, long total)
		{
			Stats.DomainStatType domainType = Stats.DomainStatType.Nothing;
			Stats.UserStatType userType = Stats.UserStatType.Nothing;

			switch (type)
			{
				case SmtpClientStatType.Bandwidth:
					domainType = Stats.DomainStatType.Nothing;
					userType = Stats.UserStatType.Nothing;

					if (this.reportBandwidthHandler != null)
						this.reportBandwidthHandler(new DeliverySessionStatArgs(total, spoolMessage.Priority));

                    if (mailman.IsEnterprise)
                        PerfCounterHelper.IncrementCounter("SMTP Out Bandwidth", (int)total);

					break;

				case SmtpClientStatType.NewConnection:
					domainType = Stats.DomainStatType.Connections;
					userType = Stats.UserStatType.Connections;

					if (this.reportNewConnectionsHandler != null)
						this.reportNewConnectionsHandler(new DeliverySessionStatArgs(total, spoolMessage.Priority));

                    if (mailman.IsEnterprise)
                        PerfCounterHelper.IncrementCounter("SMTP Out New Connections", (int)total);

					break;

				case SmtpClientStatType.FailedConnection:
					domainType = Stats.DomainStatType.FailedConnections;
					userType = Stats.UserStatType.FailedConnections;

					if (this.reportFailedConnectionsHandler != null)
						this.reportFailedConnectionsHandler(new DeliverySessionStatArgs(total, spoolMessage.Priority));

                    if (mailman.IsEnterprise)
                        PerfCounterHelper.IncrementCounter("SMTP Out Failed Connections", (int)total);

					break;

				case SmtpClientStatType.TerminatedConnection:
					domainType = Stats.DomainStatType.TerminatedConnections;
					userType = Stats.UserStatType.TerminatedConnections;

					if (this.reportTerminatedConnectionHandler != null)
						this.reportTerminatedConnectionHandler(new DeliverySessionStatArgs(total, spoolMessage.Priority));

                    if (mailman.IsEnterprise)
                        PerfCounterHelper.IncrementCounter("SMTP Out Terminated Connections", (int)total);
					break;
			}

			// Runs only when SetStatReportingUser found a sender address to charge.
			if (reportDomainAndUserStats)
			{
				//add the stats
				mailman.AddDomainStat(reportStatDomainName, domainType, (int)total);
				mailman.AddUserStat(reportStatSendersAddress, userType, (int)total);

				//report the throttling
				//NOTE: Original implementation (without batching) reported throttling at this point.
				//Can not report throttling with a batching implementation, because connections can be re-used.
				//Thus, stats can be reported on connection attempts, but not throttled until a message is successully sent
				if (type == SmtpClientStatType.Bandwidth)
					ThrottleHelper.ReportThrottleValue(spoolMessage, ThrottleType.outgoingBandwidth, (int)total);
			}
		}

		#endregion

		#region events

		/// <summary>
		/// Raised once per Send from the outer finally, carrying every result collected while a
		/// subscriber was attached.
		/// </summary>
		private RemoteDeliveryResultsDelegate remoteDeliveryResultsHandler;

		public event RemoteDeliveryResultsDelegate remoteDeliveryResultsEvent
		{
			[MethodImpl(MethodImplOptions.Synchronized)]
			add
			{
				this.remoteDeliveryResultsHandler = (RemoteDeliveryResultsDelegate)Delegate.Combine(this.remoteDeliveryResultsHandler, value);
			}
			[MethodImpl(MethodImplOptions.Synchronized)]
			remove
			{
				this.remoteDeliveryResultsHandler = (RemoteDeliveryResultsDelegate)Delegate.Remove(this.remoteDeliveryResultsHandler, value);
			}
		}


		/// <summary>
		/// Receives the forwarding domain and the recipient address each time a forward is blocked.
		/// </summary>
		private ForwardProhibitedDelegate forwardProhibitedHandler;

		public event ForwardProhibitedDelegate forwardProhibitedEvent
		{
			[MethodImpl(MethodImplOptions.Synchronized)]
			add
			{
				this.forwardProhibitedHandler = (ForwardProhibitedDelegate)Delegate.Combine(this.forwardProhibitedHandler, value);
			}
			[MethodImpl(MethodImplOptions.Synchronized)]
			remove
			{
				this.forwardProhibitedHandler = (ForwardProhibitedDelegate)Delegate.Remove(this.forwardProhibitedHandler, value);
			}
		}



		/// <summary>
		/// Receives the sender (the authenticated user, or the return path when that is blank) once
		/// for each recipient of a message flagged as outgoing spam.
		/// </summary>
		private OutgoingSpamCheckDelegate outGoingSpamHandler;

		public event OutgoingSpamCheckDelegate outGoingSpamEvent
		{
			[MethodImpl(MethodImplOptions.Synchronized)]
			add
			{
				this.outGoingSpamHandler = (OutgoingSpamCheckDelegate)Delegate.Combine(this.outGoingSpamHandler, value);
			}
			[MethodImpl(MethodImplOptions.Synchronized)]
			remove
			{
				this.outGoingSpamHandler = (OutgoingSpamCheckDelegate)Delegate.Remove(this.outGoingSpamHandler, value);
			}
		}



		/// <summary>
		/// Bandwidth, new, failed and terminated connection subscribers each receive the amount and
		/// the message priority.
		/// </summary>
		private DeliverySessionStatDelegate reportBandwidthHandler = null;

		public event DeliverySessionStatDelegate reportBandwidthEvent
		{
			[MethodImpl(MethodImplOptions.Synchronized)]
			add
			{
				this.reportBandwidthHandler = (DeliverySessionStatDelegate)Delegate.Combine(this.reportBandwidthHandler, value);
			}
			[MethodImpl(MethodImplOptions.Synchronized)]
			remove
			{
				this.reportBandwidthHandler = (DeliverySessionStatDelegate)Delegate.Remove(this.reportBandwidthHandler, value);
			}
		}



		private DeliverySessionStatDelegate reportNewConnectionsHandler = null;

		public event DeliverySessionStatDelegate reportNewConnectionsEvent
		{
			[MethodImpl(MethodImplOptions.Synchronized)]
			add
			{
				this.reportNewConnectionsHandler = (DeliverySessionStatDelegate)Delegate.Combine(this.reportNewConnectionsHandler, value);
			}
			[MethodImpl(MethodImplOptions.Synchronized)]
			remove
			{
				this.reportNewConnectionsHandler = (DeliverySessionStatDelegate)Delegate.Remove(this.reportNewConnectionsHandler, value);
			}
		}



		private DeliverySessionStatDelegate reportFailedConnectionsHandler = null;

		public event DeliverySessionStatDelegate reportFailedConnectionsEvent
		{
			[MethodImpl(MethodImplOptions.Synchronized)]
			add
			{
				this.reportFailedConnectionsHandler = (DeliverySessionStatDelegate)Delegate.Combine(this.reportFailedConnectionsHandler, value);
			}
			[MethodImpl(MethodImplOptions.Synchronized)]
			remove
			{
				this.reportFailedConnectionsHandler = (DeliverySessionStatDelegate)Delegate.Remove(this.reportFailedConnectionsHandler, value);
			}
		}



		private DeliverySessionStatDelegate reportTerminatedConnectionHandler = null;

		public event DeliverySessionStatDelegate reportTerminatedConnectionEvent
		{
			[MethodImpl(MethodImplOptions.Synchronized)]
			add
			{
				this.reportTerminatedConnectionHandler = (DeliverySessionStatDelegate)Delegate.Combine(this.reportTerminatedConnectionHandler, value);
			}
			[MethodImpl(MethodImplOptions.Synchronized)]
			remove
			{
				this.reportTerminatedConnectionHandler = (DeliverySessionStatDelegate)Delegate.Remove(this.reportTerminatedConnectionHandler, value);
			}
		}

		#endregion

		/// <summary>
		/// Client log lines are tagged with the spool message ID and written only when Log has been
		/// assigned.
		/// </summary>
		private void messageSender_logEvent(string logLine)
		{
			if (log != null)
				log.Add(String.Format("[{0}] {1}", spoolMessage.ID, logLine), LogLevels.noRedLineUpdate);
		}


		private ArrayList successList = new ArrayList();
		private ArrayList rejectionList = new ArrayList();
		private ArrayList failureList = new ArrayList();
		/// <summary>
		/// Gathers one RemoteDeliveryRecipientResult per recipient across the normal, cloud and
		/// revoked groups. Entries are added only while a results subscriber exists.
		/// </summary>
		private ArrayList resultList = new ArrayList();

		private SpoolMessage spoolMessage;
		private MessageDelivery messageSender;
		private Log log;
		public Log Log
		{
			get { return log; }
			set { log = value; }
		}


		Mailman _mailman;
		/// <summary>
		/// Fetches Mailman.Get() on first use and keeps it for the rest of the session.
		/// </summary>
		private Mailman mailman
		{
			get
			{
				if (_mailman == null)
				{
					_mailman = Mailman.Get();
				}
				return _mailman;
			}
		}


		/// <summary>
		/// Handed to the client session so it can turn an address into a host name through the
		/// server settings.
		/// </summary>
		public string HostNameLookup(string str) { return mailman.settings.GetHostName(str); }

		bool outBoundIpBindingLoaded = false;
		string outboundIpBinding = "";

		/// <summary>
		/// Resolved on the first read and cached, including an empty result; the constructor does
		/// that first read.
		/// </summary>
		public string OutboundIpBinding
		{
			get
			{
				if (!outBoundIpBindingLoaded)
				{
					outboundIpBinding = GetOutboundIPBinding();
					outBoundIpBindingLoaded = true;
				}

				return outboundIpBinding;
			}
		}
		public void Send()
		{
			try
			{
				if (log != null)
				{
					log.Add(String.Format("[{1}] Sending remote mail for {0}", spoolMessage.HeaderFile.ReturnPath, spoolMessage.ID), LogLevels.remoteDelivery);
				}
			}
			catch { }

			
			ArrayList normalDeliveries = new ArrayList();
			ArrayList cloudDeliveries = new ArrayList();
			ArrayList revokedDeliveries = new ArrayList();
			
			string cloudRelay = "";
			RemoteRecipient rr;
			EvbeDex.ZallaLio.SmtpClient.Recipient smtpRecipient;
			bool isCloudRecipient = false;
			string returnpath = spoolMessage.HeaderFile.ReturnPath;
			string senderDomain = StripDomain(returnpath);

			bool bypassSend = false;
			Domain domain = null;

			string dkSignature = "";
			// The signature is handed to the client only when it isn't empty.
			dkSignature = this.GetDkSignature();
			if (dkSignature.Length > 0)
				messageSender.DkSignature = dkSignature;

			try
			{
				// Taken from the return path's domain. It stays false if that domain isn't local
				// or the lookup throws, and when true it lets forwards skip the blacklist.
				if (mailman.GetDomain(StripDomain(returnpath), out domain))
					bypassSend = domain.settings.bypassForwardBlackList;
			}
			catch
			{
			}

			//spam check
			int weight = 0;
			bool allRecipientsAreSpam = false;
			// The outgoing spam check runs once for the whole message. When it flags the message
			// every recipient is revoked, and the weight it fills in is reported and logged.
			if (mailman.settings.spamOutgoingSpamBlockingEnabled)
				allRecipientsAreSpam = spoolMessage.IsOutgoingSpam(ref weight);

			bool logSpamMessage = false;

			//sort deliveries
			for (int i = 0; i < spoolMessage.RemoteRecipients.Count; i++)
			{
				rr = (RemoteRecipient)spoolMessage.RemoteRecipients[i];
				isCloudRecipient = false;

				// Check if outgoing spam
				if (mailman.settings.spamOutgoingSpamBlockingEnabled && allRecipientsAreSpam == true)
				{
					// Invoked once per revoked recipient, not once per message.
					if (outGoingSpamHandler != null)
					{
						string senderaddress = spoolMessage.HeaderFile.AuthenticatedUser;

						if (senderaddress.Trim().Length == 0)
							senderaddress = spoolMessage.HeaderFile.ReturnPath;

						outGoingSpamHandler(senderaddress);
					}

					//need to fire an event so we can fire void messages
					try
					{
						// Server event 10017 is raised once per recipient with the sender,
						// recipient, spool file, weight and subject; failures are ignored.
						List<EventArgument> args = new List<EventArgument>();
						args.Add(new EventArgumentString("fromaddress", spoolMessage.HeaderFile.ReturnPath));
						args.Add(new EventArgumentString("toaddress", rr.RecipientAddress));
						args.Add(new EventArgumentString("filename", spoolMessage.FileName));
						args.Add(new EventArgumentInt("weight", weight));
						args.Add(new EventArgumentString("subject", spoolMessage.Message.Header["subject"]));

						Mailman.Get().eventManager.FireEvent(10017, args);
					}
					catch { }

					// Marked finished and failed with code 550 and the outgoing-block flag, so the
					// recipient is reported but never sent.
					smtpRecipient = new EvbeDex.ZallaLio.SmtpClient.Recipient(rr.RecipientAddress, rr.irs.fwdDomain, rr.irs.isForward);
					smtpRecipient.result.errorCode = 550;
					smtpRecipient.result.isOutgoingBlock = true;
					smtpRecipient.result.finished = true;
					smtpRecipient.result.succeeded = false;
					smtpRecipient.result.errorText = "This message cannot be delivered as it was marked as spam.";
					revokedDeliveries.Add(smtpRecipient);

					// logSpamMessage limits the log entry to the first revoked recipient.
					if (log != null && !logSpamMessage)
					{
						log.Add(String.Format("[{0}] {1}", spoolMessage.ID, smtpRecipient.result.errorText + " Weight: " + weight.ToString()), LogLevels.remoteDelivery);
						logSpamMessage = true;
					}
				}

				// See if a forward destination is prohibited by the server administrator
				else if (!bypassSend && rr.irs.isForward && mailman.settings.forwardBlackList.IsBlackListed(rr.DomainName))
				{
					// The blacklist applies only to forwarded recipients and is skipped when
					// bypassSend is true; a blocked forward is revoked with code 550.
					smtpRecipient = new EvbeDex.ZallaLio.SmtpClient.Recipient(rr.RecipientAddress, rr.irs.fwdDomain, rr.irs.isForward);
					smtpRecipient.result.errorCode = 550;
					smtpRecipient.result.finished = true;
					smtpRecipient.result.succeeded = false;
					smtpRecipient.result.errorText = string.Format("Forwarding to {1} is not allowed", spoolMessage.ID, rr.DomainName);
					revokedDeliveries.Add(smtpRecipient);

					if (log != null)
					{
						log.Add(String.Format("[{0}] {1}", spoolMessage.ID, smtpRecipient.result.errorText), LogLevels.remoteDelivery);
					}

					if (this.forwardProhibitedHandler != null)
						this.forwardProhibitedHandler(rr.irs.fwdDomain, rr.RecipientAddress);
				}
				//else try to place in a list of local users that are forwarding to other domains
				else
				{
					//Set up gateways first because they take precedence over cloud and normal
					if (rr.customHeader != null)
						isCloudRecipient = true;

					// Clears the forward flag on the recipient record, so the SMTP recipient built
					// below carries false.
					rr.irs.isForward = false;
					// A domain-forwarding target for the recipient's domain becomes the
					// recipient's targetServer and routes it to the cloud group, as a custom
					// header does.
					if (mailman.settings.domainForwarding.GetTargetAddress(rr.DomainName, out cloudRelay))
					{
						rr.targetServer = cloudRelay;
						isCloudRecipient = true;
					}

					//Everything can finally fall into place
					if (isCloudRecipient)
						cloudDeliveries.Add(new EvbeDex.ZallaLio.SmtpClient.Recipient(rr.RecipientAddress, rr.irs.fwdDomain, rr.irs.isForward));
					else
						normalDeliveries.Add(new EvbeDex.ZallaLio.SmtpClient.Recipient(rr.RecipientAddress, rr.irs.fwdDomain, rr.irs.isForward));
				}
			}

			try
			{
				//send to normal recipients
				if (normalDeliveries.Count > 0)
				{
					Gateway gw;
					try
					{
						try
						{
							// One gateway is chosen per message priority. When none is returned,
							// SetGatewayAddress isn't called. A send exception is logged with the
							// spool ID and stack trace.
							gw = GatewayManager.GetGateway(this.spoolMessage.Priority);

							if (gw != null)
								messageSender.SetGatewayAddress(gw.address, gw.shouldAuthenticate, gw.authUsername, gw.authPassword);

							messageSender.SendFile(spoolMessage.HeaderFile.ReturnPath, normalDeliveries, spoolMessage.MessageFilePath, (int)spoolMessage.Size);
						}
						catch (Exception deliverEx)
						{
							if (log != null)
								log.Add(String.Format("[{2}] {0}\r\n{1}", deliverEx.Message, deliverEx.StackTrace, spoolMessage.ID), LogLevels.exceptions);
						}
					}
					finally
					{
						// Results are read from each Recipient after the send, even when it threw,
						// and only while a results subscriber exists.
						if (this.remoteDeliveryResultsHandler != null)
						{
							foreach (EvbeDex.ZallaLio.SmtpClient.Recipient tempRecipient in normalDeliveries)
							{
								rr = spoolMessage.GetRemoteRecipient(tempRecipient.address);
								resultList.Add(new RemoteDeliveryRecipientResult(rr, tempRecipient.result));
							}
						}
					}
				}

				//send to recipients destined for the cloud relay server
				if (cloudDeliveries.Count > 0)
				{
					ArrayList tempCloudDeliveries;
					int p;
					string deliveryAddress;

					Gateway gw;
					try
					{
						tempCloudDeliveries = new ArrayList();

						// Each cloud recipient is sent alone through a list that is cleared and
						// reused. The per-recipient catch keeps the loop going after a failure.
						for (p = 0; p < cloudDeliveries.Count; p++)
						{
							try
							{

								smtpRecipient = (EvbeDex.ZallaLio.SmtpClient.Recipient)cloudDeliveries[p];
								rr = spoolMessage.GetRemoteRecipient(smtpRecipient.address);
								tempCloudDeliveries.Clear();
								tempCloudDeliveries.Add(smtpRecipient);

								// The custom header is set or cleared for every recipient, so one
								// recipient's header never carries over to the next.
								if (rr.customHeader != null)
									messageSender.CustomHeaderText = rr.customHeader.ToString();
								else
									messageSender.CustomHeaderText = null;

								deliveryAddress = spoolMessage.HeaderFile.ReturnPath;
								// When the recipient is a forward with a forwarding domain, the
								// sender is rewritten with SRS. If the rewrite throws, the
								// original return path is kept.
								if (rr.irs.isForward && rr.irs.fwdDomain.Length > 0)
								{
									//sender rewrite scheme OEMs
									try { deliveryAddress = SRS.WrapToForward(deliveryAddress, rr.irs.fwdDomain); }
									catch { }
								}

								// The recipient's own target server is used without
								// authentication; otherwise the priority gateway is used.
								if (rr.targetServer.Length > 0)
									messageSender.SetGatewayAddress(rr.targetServer, false, string.Empty, string.Empty);
								else
								{
									gw = GatewayManager.GetGateway(this.spoolMessage.Priority);
									if (gw != null)
										messageSender.SetGatewayAddress(gw.address, gw.shouldAuthenticate, gw.authUsername, gw.authPassword);
								}

								messageSender.SendFile(deliveryAddress, tempCloudDeliveries, spoolMessage.MessageFilePath, (int)spoolMessage.Size);
							}
							catch { }
						}
					}
					catch (Exception deliverEx)
					{
						if (log != null)
							log.Add(String.Format("[{2}] {0}\r\n{1}", deliverEx.Message, deliverEx.StackTrace, spoolMessage.ID), LogLevels.exceptions);
					}
					finally
					{
						if (this.remoteDeliveryResultsHandler != null)
						{
							foreach (EvbeDex.ZallaLio.SmtpClient.Recipient tempRecipient in cloudDeliveries)
							{
								rr = spoolMessage.GetRemoteRecipient(tempRecipient.address);
								resultList.Add(new RemoteDeliveryRecipientResult(rr, tempRecipient.result));
							}
						}
					}
				}


				//send revoked delivery results
				if (revokedDeliveries.Count > 0 && this.remoteDeliveryResultsHandler != null)
				{
					foreach (EvbeDex.ZallaLio.SmtpClient.Recipient tempRecipient in revokedDeliveries)
					{
						rr = spoolMessage.GetRemoteRecipient(tempRecipient.address);
						resultList.Add(new RemoteDeliveryRecipientResult(rr, tempRecipient.result));
					}
				}
			}
			finally
			{
				// Raised even when sending threw, so subscribers always get the results collected
				// so far.
				if (this.remoteDeliveryResultsHandler != null)
					this.remoteDeliveryResultsHandler(new RemoteDeliveryResultsEventArgs(spoolMessage, resultList));
			}
		}

		private string GetOutboundIPBinding()
		{
			//does the server even use Outbound bindings?
			Domain domain = null;
			string domainip = "";

			switch (mailman.settings.outboundDeliveryBinding)
			{
				case OutboundDeliveryBindingOption.DomainsIP://use it
					try
					{
						//try domain brute force on the returnpath
						string sdomain = StripDomain(spoolMessage.HeaderFile.ReturnPath);
						if (sdomain.Length > 0 && mailman.GetDomain(sdomain, out domain))
						{
							domainip = domain.settings.serverIP.Trim();
							break;
						}

						sdomain = StripDomain(spoolMessage.HeaderFile.AuthenticatedUser);
						if (sdomain.Length > 0 && mailman.GetDomain(sdomain, out domain))
						{
							domainip = domain.settings.serverIP.Trim();
							break;
						}

						domainip = "";
					}
					catch
					{
						domainip = "";
					}
					break;


				case OutboundDeliveryBindingOption.SpecifiedIP:
					return mailman.settings.DefaultOutboundDeliveryBinding.Trim();
				default://primary ip
					return "";
			}


			return domainip;
		}

		private string StripDomain(string email)
		{
			int atpos = email.LastIndexOf('@');

			if (atpos != -1)
				return email.Substring(atpos + 1);

			return email;
		}
	}
}
