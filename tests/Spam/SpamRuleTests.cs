using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Sockets;
using EvbeDex.DNS;
using EvbeDex.ZallaLio.MailStore;
using EvbeDex.ZallaLio.MailStore.Spam1;
using Tests.Relay;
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
		public void GreyListRefusesANewTripletThenPassesItAfterTheDelay()
		{
			string before = DataManager.mailRootPath;
			DataManager.mailRootPath = Path.Combine(Path.GetTempPath(), "grey-" + Guid.NewGuid().ToString("N"));
			try
			{
				Mailman mailman = new Mailman();
				TimeSpan left;
				Assert.True(mailman.greyListManager.IsBlocked("192.0.2.9", "a@sender.test", "bob@tcp.test", out left));
				Assert.InRange(left.TotalMinutes, mailman.settings.greyList_BlockPeriodInMinutes - 1, mailman.settings.greyList_BlockPeriodInMinutes + 1);
				Assert.True(mailman.greyListManager.IsBlocked("192.0.2.9", "a@sender.test", "bob@tcp.test", out left));

				// Saved at shutdown; the entry's creation time is moved back past the block period,
				// as if the sender retried that much later.
				mailman.greyListManager.Write(DataManager.GreyListFilePath);
				using (FileStream file = File.Open(DataManager.GreyListFilePath, FileMode.Open))
				{
					BinaryReader reader = new BinaryReader(file);
					file.Position = 32;
					DateTime created = DateTime.FromBinary(reader.ReadInt64());
					file.Position = 32;
					new BinaryWriter(file).Write(created.AddMinutes(-mailman.settings.greyList_BlockPeriodInMinutes - 1).ToBinary());
				}

				Mailman restarted = new Mailman();
				Assert.False(restarted.greyListManager.IsBlocked("192.0.2.9", "a@sender.test", "bob@tcp.test", out left));
				restarted.greyListManager.MessageAccepted("192.0.2.9", "a@sender.test", "bob@tcp.test");
				Assert.True(restarted.greyListManager.IsBlocked("192.0.2.9", "other@sender.test", "bob@tcp.test", out left));
			}
			finally
			{
				Directory.Delete(DataManager.mailRootPath, true);
				DataManager.mailRootPath = before;
			}
		}
	}
}
