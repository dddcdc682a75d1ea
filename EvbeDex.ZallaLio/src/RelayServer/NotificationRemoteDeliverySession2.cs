using System;
using EvbeDex.ZallaLio.MailStore;
using EvbeDex.ZallaLio.SmtpClient;
using EvbeDex.ZallaLio.Mime;
namespace EvbeDex.ZallaLio.RelayServer 
{
	/// <summary>
	/// This class will attempt to deliver a file to email address/es
	/// </summary>
	public class NotificationRemoteDeliverySession2
	{
		/// <summary>
		/// This matches NotificationRemoteDeliverySession except that it keeps the message file and
		/// never subscribes to the traffic log.
		/// </summary>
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
				if(mailman == null)
					mailman = Mailman.Get();
				return mailman;
			}
		}

		/// <summary>
		/// Constructor for a single recipient.
		/// </summary>
		public NotificationRemoteDeliverySession2(Mime.MimeReader message, string recipientAddress, string dns1, string dns2, string hostName, int commandTimeOut)
		{			
			this.message = message;
			this.recipientAddress = recipientAddress;

			smtpSend = new SmtpSend(dns1, dns2, hostName, commandTimeOut);

            // The gateway is used on the same condition as in the other sessions.
            if (Mailman.settings.relayToGatewayOnRetry >= 0 && Mailman.settings.relayGateway.Trim().Length > 0)
            {
                smtpSend.UseGateway(Mailman.settings.relayGateway);
            }
			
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
                // The return path is empty, so the sender is null, and any failure is only logged.
                smtpSend.SendFromFile("", new string[] { this.recipientAddress }, this.message.FilePath, this.message.Size);
			}
			catch(Exception exc)
			{				
				if(log != null)
					log.Add(String.Format("{0}\r\n{1}", exc.Message, exc.StackTrace), LogLevels.LowLevelError);
			}

		}
	}
}
