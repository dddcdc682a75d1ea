using System;
using System.Collections.Generic;
using System.Text;
using EvbeDex.ZallaLio.GroupFileAccess;
using EvbeDex.ZallaLio.MailStore;

namespace EvbeDex.ZallaLio.RelayServer
{
	/// <summary>
	/// Writes non-delivery reports into the spool, addressed to the return path of the message
	/// that failed and sent with an empty return path so that they are never bounced in turn.
	/// </summary>
	public class Bouncer
	{
		/// <summary>
		/// Reports each failed recipient with the reply the delivery got for it.
		/// </summary>
		public static void Bounce(string spoolPath, SpoolMessage spoolMessage, List<RemoteDeliveryRecipientResult> results, Log log)
		{
			StringBuilder body = new StringBuilder();
			body.Append("Your message could not be delivered to the following recipients:\r\n\r\n");
			foreach (RemoteDeliveryRecipientResult result in results)
				body.AppendFormat("{0}: {1} {2}\r\n", result.recipient.RecipientAddress, result.result.errorCode, result.result.errorText.Replace("\r\n", " "));

			if (Write(spoolPath, spoolMessage, "Undeliverable Mail", body.ToString()) && log != null)
				log.Add(string.Format("[{0}] Bounce sent to {1}", spoolMessage.ID, spoolMessage.HeaderFile.ReturnPath), LogLevels.Verbose);
		}

		/// <summary>
		/// Tells the sender that the message was held back as infected.
		/// </summary>
		public static void BounceVirus(string spoolPath, SpoolMessage spoolMessage, string quarantinedFilePath)
		{
			Write(spoolPath, spoolMessage, "Virus found in your message",
				"Your message was found to contain a virus and was not delivered to any of its recipients.\r\n");
		}

		/// <summary>
		/// The report quotes the original message's header. A message without a return path gets
		/// no report.
		/// </summary>
		private static bool Write(string spoolPath, SpoolMessage spoolMessage, string subject, string body)
		{
			string to = spoolMessage.HeaderFile.ReturnPath.Trim();
			if (to.Length == 0)
				return false;

			Mailman mailman = Mailman.Get();
			StringBuilder text = new StringBuilder();
			text.AppendFormat("From: \"Mail Delivery System\" <postmaster@{0}>\r\n", mailman.settings.hostName);
			text.AppendFormat("To: <{0}>\r\n", to);
			text.AppendFormat("Date: {0}\r\n", RFC2822Formatter.FormatDate(DateTime.Now));
			text.AppendFormat("Subject: {0}\r\n", subject);
			text.AppendFormat("Message-ID: <{0}@{1}>\r\n", Guid.NewGuid().ToString("N"), mailman.settings.hostName);
			text.Append("MIME-Version: 1.0\r\nContent-Type: text/plain; charset=utf-8\r\n\r\n");
			text.Append(body);
			text.Append("\r\n------ Header of the original message ------\r\n\r\n");
			text.Append(spoolMessage.Message.Header.ToString().TrimEnd('\r', '\n')).Append("\r\n");

			SpoolMessage.AddMessageToSpool(spoolPath, "", new string[] { to }, text.ToString(), SpoolMessageType.Bounce);
			return true;
		}
	}
}
