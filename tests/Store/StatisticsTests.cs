using System;
using System.IO;
using EvbeDex.ZallaLio.MailStore;
using EvbeDex.ZallaLio.MailStore.Stats;
using Xunit;

namespace Tests.Store
{
	public class StatisticsTests : IDisposable
	{
		private string dataFolder = Path.Combine(Path.GetTempPath(), "stats-" + Guid.NewGuid().ToString("N"));

		public StatisticsTests()
		{
			DataManager.mailRootPath = dataFolder;
		}

		public void Dispose()
		{
			if (Directory.Exists(dataFolder))
				Directory.Delete(dataFolder, true);
		}

		[Fact]
		public void UserAndDomainStatsAreWrittenToStatFilesAndReadBack()
		{
			Mailman mailman = new Mailman();
			mailman.AddDomain("example.com", "");
			mailman.AddUser("example.com", "alice", "s3cret", "Alice", new SecurityFlags(), false, 0, "");
			mailman.AddUserStat("alice@example.com", UserStatType.SmtpConnections, 2);
			mailman.AddUserStat("alice@example.com", UserStatType.SmtpConnections, 3);
			mailman.AddDomainStat("example.com", DomainStatType.SmtpConnections, 4);
			mailman.AddDomainStat("example.com", DomainStatType.SmtpConnections, 1);

			Domain domain;
			Assert.True(new Mailman().GetDomain("example.com", out domain));
			DateTime today = DateTime.UtcNow.Date, end = today.AddDays(1).AddMinutes(-1);
			UserStatManagerFileReadItem[] user = domain.GetUserStatItem("alice").StatManager.ReadStats(new UserStatType[] { UserStatType.SmtpConnections }, today, end);
			DomainStatManagerFileReadItem[] dom = domain.StatManager.ReadStats(new DomainStatType[] { DomainStatType.SmtpConnections }, today, end);

			Assert.Equal(144, user[0].results.Length);
			Assert.Equal(5, Sum(user[0].results));
			Assert.Equal(5, Sum(dom[0].results));
		}

		private static int Sum(int[] values)
		{
			int sum = 0;
			foreach (int v in values)
				sum += v;
			return sum;
		}
	}
}
