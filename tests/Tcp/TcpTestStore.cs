using System;
using System.IO;
using EvbeDex.ZallaLio.MailStore;

namespace Tests.Tcp
{
	/// <summary>
	/// The mail store the server tests share (Mailman.Get() is one per process): a data folder made
	/// here, with the domain tcp.test and its users alice (password pw1, Alice Smith), bob (pw2), carol (pw3) and dave (pw4), one a test,
	/// and the protocol limits an administrator sets.
	/// </summary>
	internal static class TcpTestStore
	{
		internal const string Domain = "tcp.test";
		private static Mailman mailman;

		internal static Mailman Get()
		{
			lock (typeof(TcpTestStore))
			{
				if (mailman == null)
				{
					string folder = Path.Combine(Path.GetTempPath(), "tcptest-" + Guid.NewGuid().ToString("N"));
					DataManager.mailRootPath = folder;
					mailman = Mailman.Get();
					mailman.AddDomain(Domain, Path.Combine(folder, "Domains", Domain));
					mailman.AddUser(Domain, "alice", "pw1", "Alice Smith", new SecurityFlags(), false, 0, "");
					mailman.AddUser(Domain, "bob", "pw2", "", new SecurityFlags(), false, 0, "");
					mailman.AddUser(Domain, "carol", "pw3", "", new SecurityFlags(), false, 0, "");
					mailman.AddUser(Domain, "dave", "pw4", "", new SecurityFlags(), false, 0, "");
				}
				return mailman;
			}
		}
	}
}
