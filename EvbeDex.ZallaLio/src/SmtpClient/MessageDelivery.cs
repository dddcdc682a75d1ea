using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Text;

namespace EvbeDex.ZallaLio.SmtpClient
{
	/// <summary>
	/// Sends one message file over SMTP to its recipients: to the gateway when one is set, else to
	/// the mail hosts (MX) of each recipient domain, trying them in order. Each Recipient's result
	/// holds the outcome.
	/// </summary>
	public class MessageDelivery
	{
		private const int SmtpPort = 25;
		private static List<string> localIps = new List<string>();

		public SmtpClientSession clientSession = new SmtpClientSession();

		public event GatewayFailed gatewayFailure;
		public event LogDelegate logEvent;
		public event SmtpClientStatReportDelegate statReportEvent;

		private string dkSignature = "";
		private string customHeaderText = "";
		private string gatewayAddress = "";
		private bool gatewayAuthenticate = false;
		private string gatewayUser = "";
		private string gatewayPassword = "";
		private string localIpBinding = "";
		private bool fallbackToPrimary = true;

		public MessageDelivery()
		{
			clientSession.logEvent += new LogDelegate(Log);
		}

		/// <summary>
		/// Registers an IP address of this machine that outgoing connections may bind to.
		/// </summary>
		public static void AddLocalIP(string ip)
		{
			lock (localIps)
			{
				if (!localIps.Contains(ip))
					localIps.Add(ip);
			}
		}

		/// <summary>
		/// DomainKeys header put in front of the message.
		/// </summary>
		public string DkSignature
		{
			get { return dkSignature; }
			set { dkSignature = value == null ? "" : value; }
		}

		/// <summary>
		/// Header block sent in place of the message file's own header; "" sends the file as is.
		/// </summary>
		public string CustomHeaderText
		{
			get { return customHeaderText; }
			set { customHeaderText = value == null ? "" : value; }
		}

		/// <summary>
		/// Binds outgoing connections to ip ("" for the primary IP). An IP that is not registered
		/// with AddLocalIP is used only if fallbackToPrimary is false; otherwise the primary IP is.
		/// </summary>
		public void SetLocalIpBinding(string ip, string hostName, bool fallbackToPrimary)
		{
			this.fallbackToPrimary = fallbackToPrimary;
			localIpBinding = ip == null ? "" : ip.Trim();
			if (localIpBinding.Length > 0 && fallbackToPrimary)
			{
				lock (localIps)
				{
					if (!localIps.Contains(localIpBinding))
						localIpBinding = "";
				}
			}
		}

		/// <summary>
		/// Sends everything to this gateway ("host" or "host:port") instead of the MX hosts.
		/// </summary>
		public void SetGatewayAddress(string address, bool shouldAuthenticate, string userName, string password)
		{
			gatewayAddress = address == null ? "" : address.Trim();
			gatewayAuthenticate = shouldAuthenticate;
			gatewayUser = userName;
			gatewayPassword = password;
		}

		/// <summary>
		/// Sends the message file from returnPath to the Recipient objects in recipients.
		/// </summary>
		public void SendFile(string returnPath, ArrayList recipients, string filePath, int size)
		{
			if (gatewayAddress.Length > 0)
			{
				string host = gatewayAddress;
				int port = SmtpPort;
				int colon = host.LastIndexOf(':');
				if (colon > 0 && host.IndexOf(':') == colon && int.TryParse(host.Substring(colon + 1), out port))
					host = host.Substring(0, colon);
				else
					port = SmtpPort;

				if (!SendToHosts(ResolveHost(host), port, returnPath, recipients, filePath, gatewayAuthenticate))
				{
					if (gatewayFailure != null)
						gatewayFailure(gatewayAddress);
				}
				return;
			}

			// Recipients are grouped by domain, one transaction per domain.
			Dictionary<string, ArrayList> byDomain = new Dictionary<string, ArrayList>();
			List<string> order = new List<string>();
			foreach (Recipient recipient in recipients)
			{
				string domain = recipient.address.Substring(recipient.address.LastIndexOf('@') + 1).Trim().ToLowerInvariant();
				if (!byDomain.ContainsKey(domain))
				{
					byDomain[domain] = new ArrayList();
					order.Add(domain);
				}
				byDomain[domain].Add(recipient);
			}

			foreach (string domain in order)
			{
				List<string> ips = new List<string>();
				try
				{
					foreach (EvbeDex.DNS.MXRecord mx in EvbeDex.DNS.MXLookup.Lookup(domain))
						foreach (string ip in mx.IPs)
							if (!ips.Contains(ip))
								ips.Add(ip);
				}
				catch (Exception ex)
				{
					Log(string.Format("MX lookup for {0} failed: {1}", domain, ex.Message));
				}

				if (ips.Count == 0)
				{
					foreach (Recipient recipient in byDomain[domain])
						SetResult(recipient, 600, "Unable to find a mail server for " + domain);
					continue;
				}

				SendToHosts(ips, SmtpPort, returnPath, byDomain[domain], filePath, false);
			}
		}

		private List<string> ResolveHost(string host)
		{
			List<string> ips = new List<string>();
			IPAddress address;
			if (IPAddress.TryParse(host, out address))
			{
				ips.Add(address.ToString());
				return ips;
			}
			try
			{
				foreach (IPAddress a in Dns.GetHostAddresses(host))
					ips.Add(a.ToString());
			}
			catch (Exception ex)
			{
				Log(string.Format("Lookup of {0} failed: {1}", host, ex.Message));
			}
			return ips;
		}

		/// <summary>
		/// Tries the hosts in order until one takes the transaction. Returns false when none could
		/// be reached.
		/// </summary>
		private bool SendToHosts(List<string> ips, int port, string returnPath, ArrayList recipients, string filePath, bool authenticate)
		{
			foreach (string ip in ips)
			{
				string binding = localIpBinding;
				bool connected = clientSession.Connect(ip, port, binding);
				if (!connected && binding.Length > 0 && fallbackToPrimary)
					connected = clientSession.Connect(ip, port, "");
				if (!connected)
				{
					Report(SmtpClientStatType.FailedConnection, 1);
					continue;
				}
				Report(SmtpClientStatType.NewConnection, 1);

				try
				{
					if (Transaction(returnPath, recipients, filePath, authenticate))
						return true;
				}
				finally
				{
					clientSession.Close();
				}
			}
			return false;
		}

		/// <summary>
		/// Runs one SMTP transaction on the open session. Returns false when another host should be
		/// tried (the server was not ready or gave a temporary refusal before any recipient).
		/// </summary>
		private bool Transaction(string returnPath, ArrayList recipients, string filePath, bool authenticate)
		{
			string text;
			int code = clientSession.ReadReply(out text);
			if (code != 220)
			{
				if (code == 0)
					Report(SmtpClientStatType.TerminatedConnection, 1);
				return false;
			}

			string helo = clientSession.HeloName;
			code = clientSession.Command("EHLO " + helo, out text);
			if (code != 250)
			{
				code = clientSession.Command("HELO " + helo, out text);
				if (code != 250)
					return Failed(recipients, code, text, false);
			}

			if (authenticate)
			{
				code = clientSession.Command("AUTH LOGIN", out text);
				if (code == 334)
					code = clientSession.Command(Convert.ToBase64String(Encoding.UTF8.GetBytes(gatewayUser)), out text);
				if (code == 334)
					code = clientSession.Command(Convert.ToBase64String(Encoding.UTF8.GetBytes(gatewayPassword)), out text);
				if (code != 235)
					return Failed(recipients, code, text, false);
			}

			code = clientSession.Command("MAIL FROM:<" + returnPath + ">", out text);
			if (code != 250)
				return Failed(recipients, code, text, code >= 500);

			ArrayList accepted = new ArrayList();
			foreach (Recipient recipient in recipients)
			{
				code = clientSession.Command("RCPT TO:<" + recipient.address + ">", out text);
				if (code == 250 || code == 251)
					accepted.Add(recipient);
				else if (code == 0)
					return Failed(recipients, code, text, false);
				else
					SetResult(recipient, code, text);
			}

			if (accepted.Count == 0)
			{
				clientSession.Command("QUIT", out text);
				return true;
			}

			code = clientSession.Command("DATA", out text);
			if (code != 354)
				return Failed(accepted, code, text, code >= 500);

			long sent;
			using (FileStream file = new FileStream(filePath, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
			{
				sent = clientSession.SendData(dkSignature + HeaderReplacement(file), file);
			}
			Report(SmtpClientStatType.Bandwidth, sent);

			code = clientSession.ReadReply(out text);
			foreach (Recipient recipient in accepted)
			{
				SetResult(recipient, code, text);
				recipient.result.succeeded = code == 250;
			}
			if (code == 0)
			{
				Report(SmtpClientStatType.TerminatedConnection, 1);
				return true;
			}

			clientSession.Command("QUIT", out text);
			return true;
		}

		/// <summary>
		/// With a custom header set, returns it and moves the file past its own header.
		/// </summary>
		private string HeaderReplacement(FileStream file)
		{
			if (customHeaderText.Length == 0)
				return "";

			int state = 0;
			int b;
			// Skips to just after the first empty line (CRLF CRLF or LF LF).
			while ((b = file.ReadByte()) != -1)
			{
				if (b == '\n')
				{
					if (state == 1)
						break;
					state = 1;
				}
				else if (b != '\r')
					state = 0;
			}
			return customHeaderText.TrimEnd('\r', '\n') + "\r\n\r\n";
		}

		/// <summary>
		/// Marks every recipient that has no answer yet with the reply; a connection loss (code 0)
		/// or a temporary refusal lets the next host be tried unless final is set.
		/// </summary>
		private bool Failed(ArrayList recipients, int code, string text, bool final)
		{
			foreach (Recipient recipient in recipients)
				if (!recipient.result.succeeded)
					SetResult(recipient, code, text);
			if (code == 0)
			{
				Report(SmtpClientStatType.TerminatedConnection, 1);
				return false;
			}
			string ignored;
			clientSession.Command("QUIT", out ignored);
			return final;
		}

		private void SetResult(Recipient recipient, int code, string text)
		{
			recipient.result.errorCode = code;
			recipient.result.errorText = text;
			recipient.result.succeeded = false;
			recipient.result.finished = code != 0;
		}

		private void Report(SmtpClientStatType type, long total)
		{
			if (statReportEvent != null)
				statReportEvent(type, total);
		}

		private void Log(string line)
		{
			if (logEvent != null)
				logEvent(line);
		}
	}
}
