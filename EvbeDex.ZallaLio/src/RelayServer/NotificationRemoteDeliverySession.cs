/*
 * Sends one notification message, read from a file on disk, to a single recipient over SMTP and
 * then removes that file. The constructor builds the SMTP sender, routes it through the relay
 * gateway when the settings enable one, and hooks up its traffic log. Send logs the attempt,
 * sends, and deletes the file only after a send that did not throw.
 */
using System;
using System.IO;
using EvbeDex.ZallaLio.MailStore;
using EvbeDex.ZallaLio.SmtpClient;
using EvbeDex.ZallaLio.Mime;
namespace EvbeDex.ZallaLio.RelayServer 
{
	/// <summary>
	/// This class will attempt to deliver a file to email address/es
	/// </summary>
	public class NotificationRemoteDeliverySession
	{
		private Mime.MimeReader message;
		private SmtpSend smtpSend;		
		private Log  log = null;
		private string recipientAddress = "";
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
				// Fetched on first use and cached, so the constructor's settings check is what
				// first obtains it.
				if(mailman == null)
					mailman = Mailman.Get();
				return mailman;
			}
		}

		/// <summary>
		/// Constructor for a single recipient.
		/// </summary>
		public NotificationRemoteDeliverySession(Mime.MimeReader message, string recipientAddress, string dns1, string dns2, string hostName, int commandTimeOut)
		{			
			this.message = message;
			this.recipientAddress = recipientAddress;

			smtpSend = new SmtpSend(dns1, dns2, hostName, commandTimeOut);

            // The gateway is used only when relayToGatewayOnRetry is zero or more and relayGateway
            // is not blank after trimming.
            if (Mailman.settings.relayToGatewayOnRetry >= 0 && Mailman.settings.relayGateway.Trim().Length > 0)
            {
                smtpSend.UseGateway(Mailman.settings.relayGateway);
            }
			
			// Each line of SMTP traffic goes to the log at DebugMore level, and is dropped when no
			// log is set.
			smtpSend.logEvent +=new LogDelegate(LogTraffic);
		}

		private void LogTraffic(string logLine)
		{
			if(log != null)
				log.Add(logLine, LogLevels.DebugMore);
		}
	


		/// <summary>
		/// Sends the file
		/// </summary>
		public void Send()
		{

			// first, log progress to file on disk so user has something to watch.

            try
            {
                if (log != null)
                {
                    log.Add(String.Format("Sending notification message to {0}", this.recipientAddress), LogLevels.Support);
                }
                    
            }
            catch{}
			
            
            try
			{				
				smtpSend.SendFromFile("", new string[] {this.recipientAddress}, this.message.FilePath, this.message.Size);
                // Reached only when the send did not throw, so the file of a failed message stays
                // on disk.
                File.Delete(this.message.FilePath);
			}
			catch(Exception exc)
			{				
				if(log != null)
					log.Add(String.Format("{0}\r\n{1}", exc.Message, exc.StackTrace), LogLevels.LowLevelError);
			}
		}

	}
}
