using System;
using System.IO;
using System.Threading;
using EvbeDex.ZallaLio.MailStore;
using EvbeDex.ZallaLio.RelayServer;
using Tests.Tcp;
using Xunit;

namespace Tests.Relay
{
	public class DeliveryTests
	{
		/// <summary>
		/// Waits up to 30 s for the user's Inbox to hold a message whose text contains marker.
		/// </summary>
		internal static bool InboxHas(Mailman mailman, string address, string marker)
		{
			for (int i = 0; i < 60; i++)
			{
				MailboxManager manager;
				if (mailman.GetMailboxManager(address, out manager) && manager.Inbox != null)
				{
					foreach (MailMessage message in manager.Inbox.MessageArr)
					{
						string text = "";
						message.GetText(ref text);
						if (text.Contains(marker))
							return true;
					}
				}
				Thread.Sleep(500);
			}
			return false;
		}

		[Fact]
		public void SpooledMessageReachesTheLocalInboxAndAnUnknownUserBouncesToTheSender()
		{
			Mailman mailman = TcpTestStore.Get();
			// Delivery settings of the test: a short virus-scan wait and a few queue threads.
			mailman.settings.relayInterval = 100;
			mailman.settings.maxSpamThreads = 2;
			mailman.settings.maxRelayThreads = 2;
			DeliveryManager2.Get().Start();
			string marker = Guid.NewGuid().ToString("N");
			SpoolMessage.AddMessageToSpool(new SpoolManager().NextPath, "carol@" + TcpTestStore.Domain,
				new string[] { "dave@" + TcpTestStore.Domain, "nobody@" + TcpTestStore.Domain },
				"From: carol@" + TcpTestStore.Domain + "\r\nSubject: " + marker + "\r\n\r\nhello\r\n");

			Assert.True(InboxHas(mailman, "dave@" + TcpTestStore.Domain, marker));
			// The report for nobody@ goes back to the sender and quotes the original header.
			Assert.True(InboxHas(mailman, "carol@" + TcpTestStore.Domain, "nobody@" + TcpTestStore.Domain));
		}
	}
}
