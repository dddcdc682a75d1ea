using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Sockets;
using EvbeDex.ZallaLio.POP3Client;
using Xunit;

namespace Tests.Relay
{
	public class Pop3ClientTests
	{
		/// <summary>
		/// A POP3 server on 127.0.0.1 holding the given messages for user/secret.
		/// </summary>
		internal static int StartPopServer(string[] messages, List<string> log, out TcpListener listener)
		{
			return LocalServers.StartLineServer("+OK POP3 ready", delegate(string line, StreamReader r)
			{
				string[] parts = line.Split(' ');
				switch (parts[0].ToUpperInvariant())
				{
					case "USER": return parts[1] == "user" ? "+OK\r\n" : "-ERR unknown\r\n";
					case "PASS": return parts[1] == "secret" ? "+OK logged in\r\n" : "-ERR bad password\r\n";
					case "STAT": return string.Format("+OK {0} 100\r\n", messages.Length);
					case "UIDL":
						string uidl = "+OK\r\n";
						for (int i = 0; i < messages.Length; i++)
							uidl += string.Format("{0} uid{0}\r\n", i + 1);
						return uidl + ".\r\n";
					case "RETR": return "+OK\r\n" + messages[int.Parse(parts[1]) - 1] + ".\r\n";
					case "QUIT": return "+OK bye\r\n";
					default: return "+OK\r\n";
				}
			}, log, out listener);
		}

		[Fact]
		public void RetrievalStoresEveryMessageAndDeletesThemFromTheServer()
		{
			List<string> log = new List<string>();
			TcpListener listener;
			int port = StartPopServer(new string[] { "Subject: one\r\n\r\nfirst\r\n", "Subject: two\r\n\r\nsecond\r\n" }, log, out listener);
			string folder = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));
			Directory.CreateDirectory(folder);
			try
			{
				POP3Client client = new POP3Client(new POP3ClientAccountSettings("127.0.0.1", port, "user", "secret"), folder);
				client.DoPOPRetrieval();

				Assert.True(client.Success);
				List<string> bodies = new List<string>();
				foreach (string f in Directory.GetFiles(folder, "*.eml"))
					bodies.Add(File.ReadAllText(f));
				bodies.Sort();
				Assert.Equal(2, bodies.Count);
				Assert.Contains("first", bodies[0]);
				Assert.Contains("second", bodies[1]);
				Assert.Contains("DELE 1", log);
				Assert.Contains("DELE 2", log);
			}
			finally
			{
				listener.Stop();
				Directory.Delete(folder, true);
			}
		}

		[Fact]
		public void MessageLeftOnTheServerThatFailedToDownloadIsFetchedOnTheNextRetrieval()
		{
			List<string> log = new List<string>();
			TcpListener listener;
			bool serverBusy = true;
			int port = LocalServers.StartLineServer("+OK POP3 ready", delegate(string line, StreamReader r)
			{
				switch (line.Split(' ')[0].ToUpperInvariant())
				{
					case "UIDL": return "+OK\r\n1 uid1\r\n.\r\n";
					case "RETR": return serverBusy ? "-ERR busy\r\n" : "+OK\r\nSubject: one\r\n\r\nfirst\r\n.\r\n";
					default: return "+OK\r\n";
				}
			}, log, out listener);
			string folder = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));
			Directory.CreateDirectory(folder);
			try
			{
				POP3ClientAccountSettings settings = new POP3ClientAccountSettings("127.0.0.1", port, "user", "secret");
				settings.leaveMailOnServer = true;
				new POP3Client(settings, folder).DoPOPRetrieval();

				serverBusy = false;
				new POP3Client(settings, folder).DoPOPRetrieval();

				string retrieved = "";
				foreach (string f in Directory.GetFiles(folder, "*.eml"))
					retrieved += File.ReadAllText(f);
				Assert.Contains("first", retrieved);
			}
			finally
			{
				listener.Stop();
				Directory.Delete(folder, true);
			}
		}

		[Fact]
		public void WrongPasswordRetrievesNothing()
		{
			List<string> log = new List<string>();
			TcpListener listener;
			int port = StartPopServer(new string[] { "Subject: one\r\n\r\nfirst\r\n" }, log, out listener);
			string folder = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));
			Directory.CreateDirectory(folder);
			try
			{
				POP3Client client = new POP3Client(new POP3ClientAccountSettings("127.0.0.1", port, "user", "wrong"), folder);
				client.DoPOPRetrieval();

				Assert.False(client.Success);
				Assert.Empty(Directory.GetFiles(folder));
				Assert.DoesNotContain("RETR 1", log);
			}
			finally
			{
				listener.Stop();
				Directory.Delete(folder, true);
			}
		}
	}
}
