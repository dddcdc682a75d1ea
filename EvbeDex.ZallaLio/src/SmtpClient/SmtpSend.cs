using System;
using System.Collections;

namespace EvbeDex.ZallaLio.SmtpClient
{
	/// <summary>
	/// The older sending interface: sends a message file to a list of addresses (through a gateway
	/// when one is given) and reports each recipient through recipientCompletionEvent.
	/// </summary>
	public class SmtpSend
	{
		public string customHeaderText = "";

		public event RecipientCompletionDelegate recipientCompletionEvent;
		public event LogDelegate logEvent;

		private string hostName;
		private string gateway = "";

		/// <summary>
		/// dns1 and dns2, when given, become the DNS servers MX hosts are looked up with.
		/// </summary>
		public SmtpSend(string dns1, string dns2, string hostName, int commandTimeOut)
		{
			this.hostName = hostName;
			ArrayList servers = new ArrayList();
			if (dns1 != null && dns1.Trim().Length > 0)
				servers.Add(dns1.Trim());
			if (dns2 != null && dns2.Trim().Length > 0)
				servers.Add(dns2.Trim());
			if (servers.Count > 0)
				EvbeDex.DNS.DnsManager.DnsServers = (string[])servers.ToArray(typeof(string));
			if (commandTimeOut > 0)
				SmtpClientSession.timeout = commandTimeOut;
		}

		public void UseGateway(string gateway)
		{
			this.gateway = gateway == null ? "" : gateway.Trim();
		}

		public void SendFromFile(string returnPath, string[] addresses, string filePath, int size)
		{
			SendFromFileToGateway(returnPath, addresses, filePath, size, gateway);
		}

		public void SendFromFileToGateway(string returnPath, string[] addresses, string filePath, int size, string gateway)
		{
			if (addresses.Length == 0)
				return;

			MessageDelivery delivery = new MessageDelivery();
			delivery.clientSession.lookupDelegate += new LookupDelegate(HostNameFor);
			delivery.SetLocalIpBinding(SmtpClientSession.localIPBindingOld, hostName, true);
			delivery.logEvent += new LogDelegate(Log);
			delivery.CustomHeaderText = customHeaderText;
			if (gateway != null && gateway.Trim().Length > 0)
				delivery.SetGatewayAddress(gateway, false, "", "");

			ArrayList recipients = new ArrayList();
			foreach (string address in addresses)
				recipients.Add(new Recipient(address, "", false));
			delivery.SendFile(returnPath, recipients, filePath, size);

			if (recipientCompletionEvent != null)
				foreach (Recipient recipient in recipients)
					recipientCompletionEvent(recipient.address, recipient.result);
		}

		private string HostNameFor(string ip)
		{
			return hostName;
		}

		private void Log(string line)
		{
			if (logEvent != null)
				logEvent(line);
		}
	}
}
