using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using ClamAV;
using EvbeDex.ZallaLio.MailStore;
using EvbeDex.ZallaLio.MailStore.Spam1;
using Tests.Tcp;
using Xunit;

namespace Tests.Spam
{
	/// <summary>
	/// The SpamAssassin client against Debian's spamd, the ClamAV client against the clamd stand-in.
	/// </summary>
	public class ScannerTests
	{
		private const string Gtube = "XJS*C4JDBQADN1.NSBN3*2IDNEN*GTUBE-STANDARD-ANTI-UBE-TEST-EMAIL*C.34X";
		private const string Eicar = @"X5O!P%@AP[4\PZX54(P^)7CC)7}$EICAR-STANDARD-ANTIVIRUS-TEST-FILE!$H+H*";

		private static string Message(string body)
		{
			string path = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + ".eml");
			File.WriteAllText(path, "From: a@sender.test\r\nTo: bob@tcp.test\r\nSubject: hello\r\n\r\n" + body + "\r\n");
			return path;
		}

		[Fact]
		public void SpamdScoresTheGtubeMessageAsSpamAndAPlainOneNot()
		{
			TcpListener free = new TcpListener(IPAddress.Loopback, 0);
			free.Start();
			int port = ((IPEndPoint)free.LocalEndpoint).Port;
			free.Stop();
			// Local rules only (-L), no per-user files (-x).
			ProcessStartInfo start = new ProcessStartInfo(File.Exists("/usr/sbin/spamd") ? "/usr/sbin/spamd" : "spamd", "-L -x -u nobody --listen=127.0.0.1:" + port + " --syslog=stderr");
			start.UseShellExecute = false;
			start.RedirectStandardError = true;
			Process spamd = Process.Start(start);
			StringBuilder log = new StringBuilder();
			spamd.ErrorDataReceived += delegate(object sender, DataReceivedEventArgs e) { lock (log) log.AppendLine(e.Data); };
			spamd.BeginErrorReadLine();
			string gtube = Message(Gtube), plain = Message("See you at lunch tomorrow.");
			try
			{
				DateTime until = DateTime.UtcNow.AddSeconds(60);
				while (true)
				{
					try { using (new TcpClient("127.0.0.1", port)) break; }
					catch (SocketException) { Assert.True(DateTime.UtcNow < until && !spamd.HasExited, "spamd did not listen: " + log); Thread.Sleep(200); }
				}
				Mailman mailman = TcpTestStore.Get();
				mailman.settings.spamCheckSpamAssassinEnabled = true;
				mailman.settings.spamCheckSpamAssassinIP = "127.0.0.1";
				mailman.settings.spamCheckSpamAssassinPort = port;

				// As the spool's spam check runs it.
				SpamCheckArgs args = new SpamCheckArgs();
				args.messagePath = gtube;
				args.fileSize = new FileInfo(gtube).Length;
				SpamCheckResult[] results = SpamChecks.RunChecks(new string[] { "SpamAssassin" }, args);
				Assert.Equal("_SPAMASSASSIN", results[0].name);
				Assert.True(float.Parse(results[0].result.Split(':')[0]) >= 1000);
				Assert.True(SpamChecks.DidSpamCheckFail(results[0]));

				SpamAssassinClient client = new SpamAssassinClient(plain);
				client.Check();
				Assert.True(client.result.checkSucceeded);
				Assert.False(client.result.isSpam);
				Assert.Equal(5f, client.result.threshold);
			}
			finally
			{
				Process.Start("kill", "-TERM " + spamd.Id).WaitForExit();
				spamd.WaitForExit(10000);
				File.Delete(gtube);
				File.Delete(plain);
			}
		}

		[Fact]
		public void ClamdStandInFindsEicarByPathAndByStreamAndPassesAPlainMessage()
		{
			ClamdServer clamd = new ClamdServer(IPAddress.Loopback, 0);
			Mailman mailman = TcpTestStore.Get();
			mailman.settings.spamCheckClamDIP = "127.0.0.1";
			mailman.settings.spamCheckClamDPort = clamd.Port;
			string infected = Message(Eicar), plain = Message("See you at lunch tomorrow.");
			try
			{
				ClamDClient scan = new ClamDClient(infected);
				scan.CheckScan();
				Assert.True(scan.result.virus);
				Assert.Equal("Eicar-Test-Signature", scan.result.virusName);

				ClamDClient clean = new ClamDClient(plain);
				clean.CheckScan();
				Assert.True(clean.result.checkSucceeded);
				Assert.False(clean.result.virus);

				// A remote clamd gets the message over its stream port.
				ClamDClient stream = new ClamDClient(infected);
				stream.CheckStream();
				Assert.False(stream.result.errored);
				Assert.True(stream.result.virus);

				// With clamd down the scan reports an error, not a virus: delivery goes on.
				clamd.Stop();
				ClamDClient down = new ClamDClient(infected);
				down.CheckScan();
				Assert.True(down.result.errored);
				Assert.False(down.result.virus);
			}
			finally
			{
				clamd.Stop();
				File.Delete(infected);
				File.Delete(plain);
			}
		}
	}
}
