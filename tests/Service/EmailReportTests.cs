using System;
using System.Data;
using System.IO;
using System.Text;
using System.Threading;
using EvbeDex.ReportEngine;
using EvbeDex.ZallaLio.MailStore;
using EvbeDex.ZallaLio.MailStore.Stats;
using EvbeDex.ZallaLio.Remoting.EmailReports;
using EvbeDex.ZallaLio.Remoting.EmailReports.DataQueries;
using Tests.Tcp;
using Xunit;

namespace Tests.Service
{
	[Collection("Report engine")]
	public class EmailReportTests
	{
		private const string TrafficByUser = "9A7E5C3B1D2F4E6A8B0C2D4E6F8A0B1C";

		/// <summary>
		/// The report engine loaded from the definitions the build copies beside the service, answered
		/// by the service's queries, as MailServer sets it up.
		/// </summary>
		private static void LoadEngine()
		{
			ReportingEngine.ConfigDirectory = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Service", "Reports") + "\\";
			ReportingEngine.TemporaryDirectory = Path.Combine(Path.GetTempPath(), "reporttest");
			ReportingEngine.AddColorWheel(ReportingEngine.ConfigDirectory + @"Config\Colors.xml");
			ReportingEngine.AddDataItems(ReportingEngine.ConfigDirectory + @"Config\DataItems.xml");
			ReportingEngine.AddGlobalDefaults(ReportingEngine.ConfigDirectory + @"Config\DataDefaults.xml");
			ReportingEngine.AddReportFromConfig(ReportingEngine.ConfigDirectory + "XmlFilesToLoad.txt");
		}

		private static string AddUserWithStats(Mailman mailman, string name)
		{
			mailman.AddUser(TcpTestStore.Domain, name, "pw9", "", new SecurityFlags(), false, 0, "");
			string address = name + "@" + TcpTestStore.Domain;
			mailman.AddUserStat(address, UserStatType.MessagesIn, 3);
			mailman.AddUserStat(address, UserStatType.MessagesOut, 2);
			mailman.AddUserStat(address, UserStatType.TotalSpamReceived, 1);
			return address;
		}

		/// <summary>
		/// A user's email report (plain text, today's range) of a custom report holding the shipped
		/// "Message Traffic by User" definition goes into the spool with the user's counts written
		/// through the store's statistics.
		/// </summary>
		[Fact]
		public void EmailReportCarriesTheMessageCountsOfTheUser()
		{
			Mailman mailman = TcpTestStore.Get();
			string address = AddUserWithStats(mailman, "reportee");
			User user = null;
			Assert.True(mailman.GetUser(address, ref user));
			CustomReport custom = new CustomReport();
			custom.id = "traffic";
			custom.name = "Traffic";
			custom.defaultDateRange = "Today";
			CustomReportItem item = new CustomReportItem();
			item.id = "item1";
			item.idReport = TrafficByUser;
			item.chartType = "None";
			custom.AddReport(item);
			user.CustomReports.AddReport(custom);
			EvbeDex.ZallaLio.MailStore.Stats.EmailReport emailReport = new EvbeDex.ZallaLio.MailStore.Stats.EmailReport();
			emailReport.id = "daily";
			emailReport.idReport = "traffic";
			emailReport.sendTo = address;
			emailReport.emailFormat = "1";
			emailReport.subject = "Traffic report " + Guid.NewGuid().ToString("N");
			user.EmailReports.AddReport(emailReport);
			user.SaveReports();

			LoadEngine();
			ReportingEngine.OnQueryData += ReportQuery.ReportEngine_OnQueryData;
			try
			{
				EmailReportProcessor.ManualSendEmailReport(address, "daily");
			}
			finally
			{
				ReportingEngine.OnQueryData -= ReportQuery.ReportEngine_OnQueryData;
			}

			// The message is in the spool, or already delivered if a delivery runs in this process.
			string text = null;
			for (int i = 0; i < 50 && text == null; i++, Thread.Sleep(100))
				foreach (string file in Directory.GetFiles(Path.GetDirectoryName(mailman.settings.spoolPath.TrimEnd(Path.DirectorySeparatorChar)), "*.eml", SearchOption.AllDirectories))
					if (File.ReadAllText(file).Contains(emailReport.subject))
						text = File.ReadAllText(file);
			Assert.NotNull(text);
			string body = Encoding.UTF8.GetString(Convert.FromBase64String(text.Substring(text.IndexOf("\r\n\r\n") + 4).Trim()));
			Assert.Contains("reportee\t3\t2\t1\t0", body.Replace("\r", ""));
		}

		/// <summary>
		/// A report mail's quoted-printable HTML part keeps a title with characters beyond Latin-1: read back
		/// by the store's MIME reader in the part's charset, it holds the title as typed.
		/// </summary>
		[Fact]
		public void ReportMailKeepsTitleBeyondLatin1()
		{
			string path = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + ".eml");
			EmailReportSettings settings = new EmailReportSettings();
			settings.subject = "Zählung € Ōsaka";
			EmailReportBuilder.BuildReportEmail(settings, path);
			try
			{
				Assert.True(new EvbeDex.ZallaLio.Mime.MimeReader(path).Contains("<title>Zählung € Ōsaka</title>"));
			}
			finally
			{
				File.Delete(path);
			}
		}

		/// <summary>
		/// The system administrator's summary by domain gives a row a domain with the counters the
		/// store keeps for it: messages under the contract's other name, connections under the same.
		/// </summary>
		[Fact]
		public void SummaryByDomainGivesTheDomainsCounts()
		{
			Mailman mailman = TcpTestStore.Get();
			mailman.AddDomain("stats.test", Path.Combine(Path.GetDirectoryName(mailman.settings.spoolPath.TrimEnd(Path.DirectorySeparatorChar)), "Domains", "stats.test"));
			mailman.AddDomainStat("stats.test", DomainStatType.MessagesIn, 4);
			mailman.AddDomainStat("stats.test", DomainStatType.Connections, 6);
			DataTable table = new DataTable();
			table.Columns.Add("Domain", typeof(string));
			table.Columns.Add("Messages", typeof(long));
			table.Columns.Add("Connections", typeof(long));
			ReportConsoleEventArgs e = new ReportConsoleEventArgs("Daily", "", DateTime.Today, DateTime.Today.AddDays(1).AddSeconds(-1), table);

			QuerySASummary.GetMessageData(e);

			DataRow row = table.Select("Domain = 'stats.test'")[0];
			Assert.Equal(4L, row["Messages"]);
			Assert.Equal(6L, row["Connections"]);
		}
	}
}
