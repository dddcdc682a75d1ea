using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Net.Sockets;
using System.Text;
using EvbeDex.DNS;
using EvbeDex.ZallaLio.SmtpClient;
using Xunit;

namespace Tests.Relay
{
	public class SmtpClientTests
	{
		/// <summary>
		/// A mail host on 127.0.0.1 that refuses bad@ and keeps the message data as received.
		/// </summary>
		internal static int StartMailHost(List<string> log, StringBuilder data, out TcpListener listener)
		{
			bool inData = false;
			return LocalServers.StartLineServer("220 mx.remote.test ESMTP", delegate(string line, StreamReader r)
			{
				string cmd = line.ToUpperInvariant();
				if (inData)
				{
					if (line != ".") { data.Append(line).Append("\n"); return null; }
					inData = false;
					return "250 Queued\r\n";
				}
				if (cmd.StartsWith("EHLO")) return "250-mx.remote.test\r\n250 SIZE 1000000\r\n";
				if (cmd.StartsWith("RCPT") && cmd.Contains("BAD@")) return "550 No such user here\r\n";
				if (cmd == "DATA") { inData = true; return "354 go ahead\r\n"; }
				if (cmd == "QUIT") return "221 bye\r\n";
				return "250 OK\r\n";
			}, log, out listener);
		}

		[Fact]
		public void SendFileHandsTheMessageToTheGatewayAndReportsEachRecipient()
		{
			List<string> log = new List<string>();
			StringBuilder data = new StringBuilder();
			TcpListener listener;
			int port = StartMailHost(log, data, out listener);
			string file = Path.GetTempFileName();
			try
			{
				File.WriteAllText(file, "From: a@local.test\r\nSubject: hi\r\n\r\nline one\r\n.starts with a dot\r\n");
				MessageDelivery delivery = new MessageDelivery();
				delivery.SetGatewayAddress("127.0.0.1:" + port, false, "", "");
				ArrayList recipients = new ArrayList();
				recipients.Add(new Recipient("good@remote.test", "", false));
				recipients.Add(new Recipient("bad@remote.test", "", false));
				delivery.SendFile("a@local.test", recipients, file, (int)new FileInfo(file).Length);

				Recipient good = (Recipient)recipients[0], bad = (Recipient)recipients[1];
				Assert.True(good.result.succeeded);
				Assert.Equal(250, good.result.errorCode);
				Assert.False(bad.result.succeeded);
				Assert.Equal(550, bad.result.errorCode);
				Assert.Contains("MAIL FROM:<a@local.test>", log);
				Assert.Equal("From: a@local.test\nSubject: hi\n\nline one\n..starts with a dot\n", data.ToString());
			}
			finally
			{
				listener.Stop();
				File.Delete(file);
			}
		}

		[Fact]
		public void DomainWithoutMailHostGetsCode600()
		{
			UdpClient dns;
			DnsManager.DnsServers = new string[] { LocalServers.StartDns(new Dictionary<string, List<byte[]>>(), out dns) };
			DnsManager.ClearCache();
			try
			{
				MessageDelivery delivery = new MessageDelivery();
				ArrayList recipients = new ArrayList();
				recipients.Add(new Recipient("x@nowhere.test", "", false));
				delivery.SendFile("a@local.test", recipients, "unused.eml", 10);
				Assert.Equal(600, ((Recipient)recipients[0]).result.errorCode);
			}
			finally
			{
				dns.Close();
				DnsManager.DnsServers = null;
			}
		}
	}
}
