using System;
using System.IO;
using EvbeDex.ZallaLio.MailStore;
using Xunit;

namespace Tests.Store
{
	public class ListTests : IDisposable
	{
		private string before = DataManager.mailRootPath;
		private string dataFolder = Path.Combine(Path.GetTempPath(), "lists-" + Guid.NewGuid().ToString("N"));

		public ListTests()
		{
			DataManager.mailRootPath = dataFolder;
		}

		public void Dispose()
		{
			DataManager.mailRootPath = before;
			if (Directory.Exists(dataFolder))
				Directory.Delete(dataFolder, true);
		}

		[Fact]
		public void SubscriptionsAreStoredAndReloadedFromTheDataFolder()
		{
			Mailman mailman = new Mailman();
			Assert.True(mailman.AddDomain("lists.test", ""));
			Assert.True(mailman.AddList("lists.test", "news", "alice@lists.test", "News"));
			List list;
			Assert.True(mailman.GetList("news@lists.test", out list));
			list.AddSubscribers(new string[] { "Bob@Example.org", "carol@example.org" });
			list.AddSubscribers(new string[] { "bob@example.org" });
			// A digest subscriber leaves the regular list.
			list.AddDigestSubscribers(new string[] { "carol@example.org" });

			Mailman reloaded = new Mailman();
			Assert.True(reloaded.GetList("News@Lists.test", out list));
			Assert.Equal("alice@lists.test", list.moderator);
			Assert.Equal(new string[] { "bob@example.org" }, list.GetSubscribers());
			Assert.Equal(new string[] { "carol@example.org" }, list.GetDigestSubscribers());
			Assert.True(list.IsSubscriber("carol@example.org"));
			Assert.False(list.IsSubscriber("dave@example.org"));
		}
	}
}
