using System;
using System.IO;
using EvbeDex.ZallaLio.MailStore;
using Xunit;

namespace Tests.Store
{
	public class MailmanTests : IDisposable
	{
		private string dataFolder = Path.Combine(Path.GetTempPath(), "store-" + Guid.NewGuid().ToString("N"));

		public MailmanTests()
		{
			DataManager.mailRootPath = dataFolder;
		}

		public void Dispose()
		{
			if (Directory.Exists(dataFolder))
				Directory.Delete(dataFolder, true);
		}

		[Fact]
		public void DomainAndUserAddedAreReloadedLoggedInAndLocal()
		{
			Mailman mailman = new Mailman();
			Assert.True(mailman.AddDomain("example.com", ""));
			Assert.True(mailman.AddUser("example.com", "alice", "s3cret", "Alice", new SecurityFlags(), false, 0, ""));
			Assert.True(mailman.AddDomainAlias("example.net", "example.com"));

			Mailman reloaded = new Mailman();
			User user = null;
			Assert.True(reloaded.Login("alice@example.com", "s3cret", ref user));
			Assert.Equal("alice", user.UserName);
			Assert.True(reloaded.IsLocalAddress("bob@example.com"));
			Assert.True(reloaded.Exists("Alice@Example.NET"));
			Assert.False(reloaded.IsLocalAddress("alice@example.org"));
		}

		[Fact]
		public void LoginRefusesAWrongPasswordAndAnUnknownDomain()
		{
			Mailman mailman = new Mailman();
			mailman.AddDomain("example.com", "");
			mailman.AddUser("example.com", "alice", "s3cret", "Alice", new SecurityFlags(), false, 0, "");

			Assert.False(mailman.Login("alice@example.com", "wrong"));
			Assert.False(mailman.Login("alice@unknown.com", "s3cret"));
		}

		/// <summary>
		/// A fresh folder is the free edition, activated with its limits (one domain, ten users, which
		/// the remoting API enforces); a paid functionality with an activation no licence server signed
		/// is neither activated nor Enterprise.
		/// </summary>
		[Fact]
		public void FreeEditionIsActivatedAndAPaidOneOnlyWithASignedActivation()
		{
			Mailman mailman = new Mailman();
			Assert.True(mailman.IsActivated);
			Assert.False(mailman.IsEnterprise);
			Assert.Equal(1, mailman.settings.maxDomains);
			Assert.Equal(10, mailman.settings.maxUsers);

			mailman.settings.functionality = 2;
			mailman.settings.licenseKey = "K1";
			mailman.settings.Activation = "made-up activation";
			Assert.False(mailman.IsActivated);
			Assert.False(mailman.IsEnterprise);
		}
	}
}
