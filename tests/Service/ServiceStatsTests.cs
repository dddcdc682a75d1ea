using System;
using System.IO;
using EvbeDex.ZallaLio;
using EvbeDex.ZallaLio.Remoting;
using Xunit;

namespace Tests.Service
{
	public class ServiceStatsTests
	{
		/// <summary>
		/// A minute's frame goes into its ten-minute slot of the month's stat file and reads back by
		/// type; a counter never touched (-1) reads 0, as do the other slots of the day; one added to reads what was added.
		/// </summary>
		[Fact]
		public void FrameWrittenToItsSlotReadsBackByType()
		{
			string dir = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));
			try
			{
				int slot = ServerStatManager.CalculateSlotOffset(3, 10, 25);
				Assert.Equal(2 * 144 + 10 * 6 + 2, slot);

				ServerStatsFrame frame = new ServerStatsFrame(2026, 5, slot);
				frame.cpu.AddSample(30);
				frame.cpu.AddSample(50);
				frame.messagesIncoming += 7;
				frame.greyListing_Allowed += 4;
				new ServerStatManager(dir).WriteStats(frame, 2026, 5, slot);

				ServerStatManager reader = new ServerStatManager(dir);
				ServerStatManagerFileReadItem[] items = reader.ReadStats(
					new ServerStatType[] { ServerStatType.CPU, ServerStatType.MessagesIn, ServerStatType.GreyListing_Passed, ServerStatType.VirusCount },
					new DateTime(2026, 5, 3), new DateTime(2026, 5, 3, 23, 59, 0));
				Assert.Equal(4, items.Length);
				Assert.All(items, i => Assert.Equal(144, i.results.Length));
				Assert.Equal(40, items[0].results[62]);
				Assert.Equal(7, items[1].results[62]);
				Assert.Equal(4, items[2].results[62]);
				Assert.Equal(0, items[3].results[62]);
				Assert.Equal(0, items[1].results[61]);
				// a read from within the day starts at its start's slot
				Assert.Equal(7, reader.ReadStats(new ServerStatType[] { ServerStatType.MessagesIn }, new DateTime(2026, 5, 3, 10, 25, 0), new DateTime(2026, 5, 3, 12, 0, 0))[0].results[0]);

				// A month without a file reads as zeros; older months' files are cleaned.
				Assert.All(reader.ReadStats(new ServerStatType[] { ServerStatType.CPU }, new DateTime(2026, 4, 30), new DateTime(2026, 4, 30))[0].results, v => Assert.Equal(0, v));
				reader.CleanStatFiles(new DateTime(2026, 6, 1));
				Assert.Empty(Directory.GetFiles(dir, "*.stat"));
			}
			finally
			{
				if (Directory.Exists(dir))
					Directory.Delete(dir, true);
			}
		}

		/// <summary>
		/// Remoting calls pass only with the session string of a key the service handed out; the key
		/// itself checks the login, and unknown strings are refused.
		/// </summary>
		[Fact]
		public void OnlySessionsOfIssuedKeysAreValid()
		{
			SecurityKey sk = RemoteSecurity.GetNewKey();
			Assert.True(RemoteSecurity.IsValid(sk.EncryptedKey));
			Assert.Same(sk, RemoteSecurity.GetKey(sk.EncryptedKey));
			Assert.True(RemoteSecurity.IsSessionValid(sk.SessionStr));
			Assert.False(RemoteSecurity.IsSessionValid(sk.EncryptedKey + "x"));
			Assert.False(RemoteSecurity.IsValid(null));
			Assert.False(RemoteSecurity.IsSessionValid(""));
		}
	}
}
