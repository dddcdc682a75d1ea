using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using EvbeDex.DNS;
using EvbeDex.ZallaLio.MailStore;
using EvbeDex.ZallaLio.MailStore.Spam1;
using Tests.Relay;
using TcpServerLib.Pooled;
using Tests.Tcp;
using Xunit;

namespace Tests.Spam
{
	public class SpamRuleTests
	{
		[Fact]
		public void SpfPassesTheListedAddressAndFailsAnother()
		{
			TcpTestStore.Get();
			Dictionary<string, List<byte[]>> table = new Dictionary<string, List<byte[]>>();
			table["spf.test/16"] = new List<byte[]> { LocalServers.Txt("v=spf1 ip4:192.0.2.0/24 -all") };
			UdpClient dns;
			// As the delivery manager sets the resolver from the settings' DNS servers.
			DnsManager.DnsServers = new string[] { LocalServers.StartDns(table, out dns) };
			DnsManager.ClearCache();
			try
			{
				// The SMTP session's check of MAIL FROM.
				SpamCheckArgs args = new SpamCheckArgs();
				args.sender = "news@spf.test";
				args.sendersIp = "192.0.2.7";
				SpamCheckResult[] pass = SpamChecks.RunChecks(new string[] { "_SPF" }, args);
				Assert.Equal("Pass", pass[0].result);
				Assert.False(SpamChecks.DidSpamCheckFail(pass[0]));

				args = new SpamCheckArgs();
				args.sender = "news@spf.test";
				args.sendersIp = "198.51.100.1";
				SpamCheckResult[] fail = SpamChecks.RunChecks(new string[] { "_SPF" }, args);
				Assert.Equal("Fail", fail[0].result);
				Assert.True(SpamChecks.DidSpamCheckFail(fail[0]));
			}
			finally
			{
				dns.Close();
				DnsManager.DnsServers = null;
			}
		}

		[Fact]
		public void SpfPermErrorCountsWithItsSetWeight()
		{
			Mailman mailman = TcpTestStore.Get();
			Dictionary<string, List<byte[]>> table = new Dictionary<string, List<byte[]>>();
			// The included domain publishes no policy.
			table["spf.test/16"] = new List<byte[]> { LocalServers.Txt("v=spf1 include:nopolicy.test -all") };
			UdpClient dns;
			DnsManager.DnsServers = new string[] { LocalServers.StartDns(table, out dns) };
			DnsManager.ClearCache();
			int weight = mailman.settings.spfSettings.wtPermError;
			mailman.settings.spfSettings.wtPermError = 7;
			try
			{
				SpamCheckArgs args = new SpamCheckArgs();
				args.sender = "news@spf.test";
				args.sendersIp = "192.0.2.7";
				SpamCheckResult[] result = SpamChecks.RunChecks(new string[] { "_SPF" }, args);
				Assert.Equal("PermError", result[0].result);
				Assert.True(SpamChecks.DidSpamCheckFail(result[0]));
				Assert.Equal(7, SpamChecks.GetGlobalSpamWeight(result));
			}
			finally
			{
				mailman.settings.spfSettings.wtPermError = weight;
				dns.Close();
				DnsManager.DnsServers = null;
			}
		}

		[Fact]
		public void SmtpGreylistsANewTripletThenTakesItsRetryAfterTheDelay()
		{
			Mailman mailman = TcpTestStore.Get();
			mailman.settings.greyList_Enabled = true;
			int port = TcpServerTests.FreePort();
			PooledSMTPServer server = new PooledSMTPServer(PopServerTests.Settings("smtp"));
			server.AddEndPoint(new IPEndPoint(IPAddress.Loopback, port));
			server.Start();
			string saved = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + ".dat");
			try
			{
				using (LineClient client = new LineClient(port))
				{
					client.ReadLine();
					client.Send("EHLO client.remote.test");
					client.ReadUntil("250 ");
					Assert.StartsWith("250", client.Send("MAIL FROM:<grey@remote.test>"));
					string refusal = client.Send("RCPT TO:<carol@" + TcpTestStore.Domain + ">");
					Assert.StartsWith("451", refusal);
					Assert.Contains(" " + mailman.settings.greyList_BlockPeriodInMinutes * 60 + " seconds", refusal);

					// The list saved and loaded again, every entry made as long ago as the block period
					// and a minute: the sender's retry after the delay.
					mailman.greyListManager.Write(saved);
					using (FileStream file = File.Open(saved, FileMode.Open))
					{
						BinaryReader reader = new BinaryReader(file);
						BinaryWriter writer = new BinaryWriter(file);
						file.Position = 8;
						int count = reader.ReadInt32();
						for (int i = 0; i < count; i++)
						{
							file.Position = 12 + i * 32 + 20;
							DateTime created = DateTime.FromBinary(reader.ReadInt64());
							file.Position -= 8;
							writer.Write(created.AddMinutes(-mailman.settings.greyList_BlockPeriodInMinutes - 1).ToBinary());
						}
					}
					mailman.greyListManager.Load(saved);
					Assert.StartsWith("250", client.Send("RCPT TO:<carol@" + TcpTestStore.Domain + ">"));
					// Another recipient is another triplet.
					Assert.StartsWith("451", client.Send("RCPT TO:<dave@" + TcpTestStore.Domain + ">"));
					client.Send("QUIT");
				}
			}
			finally
			{
				mailman.settings.greyList_Enabled = false;
				server.Stop();
				server.KillSessions();
				File.Delete(saved);
			}
		}
	}
}
