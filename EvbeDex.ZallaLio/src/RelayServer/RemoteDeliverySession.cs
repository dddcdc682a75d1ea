/*
 * Delivers one spooled message to its remote recipients over SMTP and reports the outcome for each
 * recipient to subscribers. The constructor creates the SMTP sender, points it at the relay
 * gateway when the settings enable one, and subscribes to its per-recipient completion and traffic
 * events. Send splits the recipients into one shared batch and a group that each get their own
 * send: those with a custom header or a domain forwarding target. Each completion the sender
 * reports is matched to a RemoteRecipient and stored in resultList, which the finally block hands
 * to subscribers even when sending threw.
 */
using System;
using EvbeDex.ZallaLio.MailStore;
using EvbeDex.ZallaLio.SmtpClient;
using System.Collections;
using EvbeDex.ZallaLio.Utilities;
namespace EvbeDex.ZallaLio.RelayServer 
{
	/// <summary>
	/// This class will attempt to deliver a file to email address/es
	/// </summary>
	public class RemoteDeliverySession
	{

		/// <summary>
		/// Add and remove lock on the instance, so concurrent subscriptions cannot lose updates to
		/// deliveryResultsCallback.
		/// </summary>
		public event RemoteDeliveryResultsDelegate remoteDeliveryResultsEvent
		{
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
			add { deliveryResultsCallback += value; }
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
			remove { deliveryResultsCallback -= value; }
		}
		
		private RemoteDeliveryResultsDelegate deliveryResultsCallback;
		private SpoolMessage spoolMessage;
		private SmtpSend smtpSend;
		private Log  log = null;
		private Mailman mailman = null;

        public Log Log
        {
            get { return log; }
            set { log = value; }
        }

		
		private Mailman Mailman
		{
			get
			{
				if(mailman == null)
					mailman = Mailman.Get();
				return mailman;
			}
		}

		System.Collections.ArrayList successList = new System.Collections.ArrayList();
		System.Collections.ArrayList rejectionList = new System.Collections.ArrayList();
		System.Collections.ArrayList failureList = new System.Collections.ArrayList();
		/// <summary>
		/// Filled by RecipientCompleted with one entry for each reported address that the spool
		/// message could match.
		/// </summary>
		System.Collections.ArrayList resultList = new System.Collections.ArrayList();

		/// <summary>
		/// Constructor.
		/// </summary>
		public RemoteDeliverySession(SpoolMessage spoolMessage, string dns1, string dns2, string hostName, int commandTimeOut)
		{
            this.spoolMessage = spoolMessage;

		    smtpSend = new SmtpSend(dns1, dns2, hostName, commandTimeOut);

            if (Mailman.settings.relayToGatewayOnRetry >= 0 && Mailman.settings.relayGateway.Trim().Length > 0)
            {
                smtpSend.UseGateway(Mailman.settings.relayGateway);
            }

			smtpSend.recipientCompletionEvent +=new RecipientCompletionDelegate(RecipientCompleted);
			smtpSend.logEvent +=new LogDelegate(LogTraffic);
		}

		private void LogTraffic(string logLine)
		{
			if(log != null)
				log.Add(string.Format("[{0}] {1}", this.spoolMessage.ID, logLine), LogLevels.DebugMore);
		}


		private void RecipientCompleted(string recipientAddress, SmtpRecipientResult smtpResult)
		{

			RemoteRecipient remoteRecipient = spoolMessage.GetRemoteRecipient(recipientAddress);
			// An unknown address is logged with the current stack trace and dropped, so it never
			// reaches resultList.
			if(remoteRecipient == null)
			{
				if(log != null)
					log.Add(String.Format("[{2}] RemoteRecipient was not found for {0}.\r\n{1}", recipientAddress, Environment.StackTrace, spoolMessage.ID), LogLevels.LowLevelError);
				return;
			}
			resultList.Add(new RemoteDeliveryRecipientResult(remoteRecipient, smtpResult));


		}

		/// <summary>
		/// Sends the file
		/// </summary>
		public void Send()
		{
            try
            {
			if(log != null)
				log.Add(String.Format("[{1}] Sending remote mail for {0}", spoolMessage.HeaderFile.ReturnPath, spoolMessage.ID), LogLevels.Support);
			
			// Logging and the counter increment share a try with an empty catch, so a failure here
			// does not stop delivery.
			PerfCounterHelper.IncrementCounter("Messages delivered externally / sec");
            }
            catch{}
			try
			{
                RecipientCollection recips = new RecipientCollection();
                RecipientCollection recipsToDeliverPerSession = new RecipientCollection();
				string targetServerFromTable;
				RemoteRecipient r;
				for(int i = 0; i < spoolMessage.RemoteRecipients.Count; i++)
				{
					r = (RemoteRecipient)spoolMessage.RemoteRecipients[i];
					// A recipient with a custom header always gets its own send, even if its
					// domain is also forwarded. Otherwise a match in the domain forwarding table
					// stores the target server on the recipient.
					if(r.customHeader != null)
					{
						recipsToDeliverPerSession.Add(spoolMessage.RemoteRecipients[i]);
					}
					else if(mailman.settings.domainForwarding.GetTargetAddress(r.DomainName, out targetServerFromTable))
					{
						r.targetServer = targetServerFromTable;
						recipsToDeliverPerSession.Add(r);
					}
					else
					{
						recips.Add(r);
					}


				}

				string[] address = new string[recips.Count];
				for(int i=0; i<recips.Count; i++)
					address[i] = recips[i].RecipientAddress;

                // This is the same condition as in the constructor. When it holds, the shared
                // batch is sent explicitly to the trimmed gateway name.
                if (Mailman.settings.relayToGatewayOnRetry >= 0 && Mailman.settings.relayGateway.Trim().Length > 0)
                {
                    smtpSend.SendFromFileToGateway(this.spoolMessage.HeaderFile.ReturnPath, address, this.spoolMessage.MessageFilePath, (int)this.spoolMessage.Size, Mailman.settings.relayGateway.Trim());
                }
                else
                {
                    smtpSend.SendFromFile(this.spoolMessage.HeaderFile.ReturnPath, address, this.spoolMessage.MessageFilePath, (int)this.spoolMessage.Size);
                }

				for(int i=0; i<recipsToDeliverPerSession.Count; i++)
				{
                    r = (RemoteRecipient)recipsToDeliverPerSession[i];
					if(r.customHeader != null)
					{
						// customHeaderText is set for each recipient and cleared for recipients
						// without a header.
						smtpSend.customHeaderText = r.customHeader.ToString();
					}
					else
					{
						// Without this reset, the header of an earlier recipient in this loop
						// would carry over to the next send.
						smtpSend.customHeaderText = null;
					}
					
                    // A non-empty targetServer, set above from the forwarding table, sends this
                    // recipient to that server. Otherwise the regular path is used.
                    if(r.targetServer.Length > 0)
                        smtpSend.SendFromFileToGateway(this.spoolMessage.HeaderFile.ReturnPath, new string[1]{recipsToDeliverPerSession[i].RecipientAddress}, this.spoolMessage.MessageFilePath, (int)this.spoolMessage.Size, r.targetServer);
                    else
						smtpSend.SendFromFile(this.spoolMessage.HeaderFile.ReturnPath, new string[1]{recipsToDeliverPerSession[i].RecipientAddress}, this.spoolMessage.MessageFilePath, (int)this.spoolMessage.Size);
						
				}

			}
			catch(Exception exc)
			{
				if(log != null)
					log.Add(String.Format("[{2}] {0}\r\n{1}", exc.Message, exc.StackTrace, spoolMessage.ID), LogLevels.LowLevelError);
			}
            finally
            {
                // This runs in finally so subscribers also get partial results when an exception
                // stops delivery midway.
                if (this.deliveryResultsCallback != null)
                { 
                    this.deliveryResultsCallback(new RemoteDeliveryResultsEventArgs(spoolMessage, resultList));
                }
            }

		}



	}
}
