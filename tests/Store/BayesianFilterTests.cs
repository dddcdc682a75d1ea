using System;
using System.IO;
using EvbeDex.ZallaLio.MailStore;
using EvbeDex.ZallaLio.MailStore.Bayesian_Filtering;
using Xunit;

namespace Tests.Store
{
	public class BayesianFilterTests : IDisposable
	{
		private string dataFolder = Path.Combine(Path.GetTempPath(), "bayes-" + Guid.NewGuid().ToString("N"));

		public BayesianFilterTests()
		{
			DataManager.mailRootPath = dataFolder;
		}

		public void Dispose()
		{
			if (Directory.Exists(dataFolder))
				Directory.Delete(dataFolder, true);
		}

		private void Store(string folder, string text, int count)
		{
			string path = Path.Combine(dataFolder, folder);
			Directory.CreateDirectory(path);
			for (int i = 0; i < count; i++)
				File.WriteAllText(Path.Combine(path, Guid.NewGuid().ToString("N") + ".eml"), text);
		}

		[Fact]
		public void TrainedSpamWordsScoreHighAndHamWordsLow()
		{
			Store("Spam\\Type1", "Subject: cheap viagra\r\n\r\nbuy cheap viagra pills now", 10);
			Store("Ham\\Type1", "Subject: meeting\r\n\r\nthe project meeting agenda for monday", 10);
			Mailman mailman = new Mailman();
			mailman.UpdateStats();
			Assert.NotNull(mailman.BayesianFilter);

			string spam = Path.Combine(dataFolder, "spam.eml");
			File.WriteAllText(spam, "Subject: viagra\r\n\r\ncheap pills");
			string ham = Path.Combine(dataFolder, "ham.eml");
			File.WriteAllText(ham, "Subject: agenda\r\n\r\nproject meeting monday");

			Assert.True(new SpamChecker(spam, mailman.BayesianFilter).GetSpamProbability() > 0.9f);
			Assert.True(new SpamChecker(ham, mailman.BayesianFilter).GetSpamProbability() < 0.1f);
		}
	}
}
