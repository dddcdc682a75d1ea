using System.Collections.Generic;
using System.Net;
using System.Text.RegularExpressions;
using EvbeDex.ZallaLio.Remoting;
using Tests.Service;
using Xunit;

namespace Tests.Web
{
	/// <summary>
	/// Each role signs in and follows only the links the pages show: from Default.aspx, the sections the header
	/// offers and the pages of each section's panel bar. The domain svc.test gets a domain administrator, a list
	/// moderated by ann, passwords the password rules take, and the settings that show every page (list menu, skins, POP retrieval, Declude).
	/// </summary>
	public class WebNavigationTests : IClassFixture<WebFixture>
	{
		/// <summary>A password the password rules take (a weak one leads every page to the password wizard).</summary>
		private const string Password = "Pass.word1";
		private static readonly HashSet<WebFixture> prepared = new HashSet<WebFixture>();
		private WebFixture web;

		public WebNavigationTests(WebFixture web)
		{
			this.web = web;
			if (!prepared.Add(web))
				return;
			string session = web.Service.Admin.sessionStr, domain = ServiceFixture.Domain;
			RemoteMail.AddUser(session, domain, new UserData(new SecurityFlagsData(false, true), "Dom Admin", "dadmin", domain, Password));
			RemoteMail.AddUser(session, domain, new UserData(new SecurityFlagsData(), "Bob Ray", "bob", domain, Password));
			RemoteMail.AddMailList(session, domain, "news", "ann@" + domain, "");
			UserData ann = RemoteMail.GetUser(session, "ann@" + domain);
			ann.enablePopRetrieval = true;
			ann.password = Password;
			RemoteMail.UpdateUser(session, "ann@" + domain, ann);
			DomainSettingsData settings = RemoteMail.GetDomainSettings(session, domain);
			settings.showListMenu = settings.enablePopRetrieval = settings.allowSkinSettingForUsers = true;
			RemoteMail.SetDomainSettings(session, domain, settings);
			GlobalMailSettingsData global = RemoteMail.GetGlobalMailSettings(session);
			global.allowSkinSettingForDomains = true;
			RemoteMail.SetGlobalMailSettings(session, global);
			SpamSettingsData spam = RemoteMail.GetGlobalSpamSettings(session);
			spam.spamCheckDecludeEnabled = true;
			RemoteMail.SetGlobalSpamSettings(session, spam);
		}

		/// <summary>
		/// The pages a person reaches from Default.aspx through the header's sections and their panel bars (without
		/// the query), each link opened and checked to show no error and to let the person in.
		/// </summary>
		private List<string> Pages(string name, string password)
		{
			Browser browser = new Browser(web).LogIn(name, password);
			List<string> sections = new List<string> { "Default.aspx" }, pages = new List<string>(), links = new List<string>();
			for (int i = 0; i < sections.Count; i++)
			{
				string page = browser.Get(sections[i]);
				foreach (Match m in Regex.Matches(page, "href=\"(\\?section=[^\"]*)\""))
					if (!sections.Contains("Default.aspx" + WebUtility.HtmlDecode(m.Groups[1].Value)))
						sections.Add("Default.aspx" + WebUtility.HtmlDecode(m.Groups[1].Value));
				foreach (Match m in Regex.Matches(page, "href=\"/([^\"]*)\" target=\"PaneFrame\""))
				{
					string link = WebUtility.HtmlDecode(m.Groups[1].Value);
					if (links.Contains(link))
						continue;
					links.Add(link);
					pages.Add(link.Split('?')[0]);
					string shown = browser.Get(link);
					Assert.False(browser.Address.Contains("frmError") || browser.Address.Contains("Login.aspx") || shown.Contains("Server Error"), link + " -> " + browser.Address);
				}
			}
			return pages;
		}

		private static void AssertHas(List<string> pages, string expected)
		{
			foreach (string page in expected.Split(' '))
				Assert.True(pages.Contains(page), page + " is not reached; reached: " + string.Join(" ", pages));
		}

		private static readonly string UserPages = "Main/frmMessages.aspx Main/frmComposeInner.aspx Main/frmFolders.aspx Main/frmFolderAutoClean.aspx "
			+ "Main/frmRSSList.aspx Main/frmPopRetrievalList.aspx Main/frmContacts.aspx Main/Calendar/frmOverview.aspx Main/frmTasks.aspx "
			+ "Main/frmNotes.aspx Main/Alerts/frmAlerts.aspx Main/frmMySharedResources.aspx Main/Sharing/frmMappedFolders.aspx Main/frmMyInfo.aspx "
			+ "Main/frmMySettings.aspx Main/frmMySkin.aspx Main/frmSyncMLList.aspx Main/frmSyncTool.aspx Main/frmClientUtils.aspx "
			+ "Main/frmMyStatistics.aspx About/frmAbout.aspx";

		[Fact]
		public void UserReachesTheUserSectionsPages()
		{
			List<string> pages = Pages("bob@" + ServiceFixture.Domain, Password);
			AssertHas(pages, UserPages.Replace(" Main/frmPopRetrievalList.aspx", ""));
			Assert.DoesNotContain(pages, p => p.StartsWith("DomainAdmin/") || p.StartsWith("SystemAdmin/"));
		}

		/// <summary>A list moderator (ann) is offered the lists, a user's pages beside them and no other domain administration page.</summary>
		[Fact]
		public void ListModeratorReachesTheListsPage()
		{
			List<string> pages = Pages("ann@" + ServiceFixture.Domain, Password);
			AssertHas(pages, UserPages + " DomainAdmin/frmLists.aspx");
			Assert.DoesNotContain(pages, p => p.StartsWith("SystemAdmin/") || p.StartsWith("DomainAdmin/") && p != "DomainAdmin/frmLists.aspx");
		}

		[Fact]
		public void DomainAdministratorReachesTheDomainPages()
		{
			List<string> pages = Pages("dadmin@" + ServiceFixture.Domain, Password);
			AssertHas(pages, "DomainAdmin/frmUsers.aspx DomainAdmin/frmUserGroups.aspx DomainAdmin/frmAliases.aspx DomainAdmin/frmEmailAliasCatchAll.aspx "
				+ "DomainAdmin/frmDomainAliases.aspx DomainAdmin/frmLists.aspx DomainAdmin/frmDomainSettings.aspx DomainAdmin/frmDomainKeys.aspx "
				+ "DomainAdmin/frmNewUserDefaultSettings.aspx DomainAdmin/frmSkins.aspx DomainAdmin/frmImportUsers.aspx DomainAdmin/frmDomainBandwidth.aspx "
				+ "DomainAdmin/frmDomainDiskSpace.aspx Main/frmMessages.aspx Main/frmMyInfo.aspx");
			Assert.DoesNotContain(pages, p => p.StartsWith("SystemAdmin/"));
		}

		[Fact]
		public void SystemAdministratorReachesTheSystemPages()
		{
			List<string> pages = Pages("admin", "admin");
			AssertHas(pages, "SystemAdmin/frmDomains.aspx SystemAdmin/frmSpool.aspx SystemAdmin/frmOnlineUsers.aspx SystemAdmin/frmSendEmail.aspx "
				+ "SystemAdmin/frmSendReminder.aspx SystemAdmin/frmViewLogs.aspx SystemAdmin/frmDashboard.aspx SystemAdmin/frmDashboardSystem.aspx "
				+ "SystemAdmin/frmGeneralSettings.aspx SystemAdmin/frmProtocolSettings.aspx SystemAdmin/frmDefaultUserSettings.aspx "
				+ "SystemAdmin/frmPublishDomainDefaults.aspx SystemAdmin/frmPasswordRequirements.aspx SystemAdmin/frmSkins.aspx SystemAdmin/frmHostNames.aspx "
				+ "SystemAdmin/frmSmartHost.aspx SystemAdmin/frmGatewayList.aspx SystemAdmin/frmMessagePriority.aspx SystemAdmin/frmMessageArchiving.aspx "
				+ "SystemAdmin/frmFolderAutoClean.aspx SystemAdmin/frmNotifications.aspx SystemAdmin/frmEnableDisableEvents.aspx SystemAdmin/frmLogging.aspx "
				+ "SystemAdmin/frmDeclude.aspx SystemAdmin/frmDomainForwards.aspx SystemAdmin/frmSpamAdministration.aspx SystemAdmin/frmVirusAdministration.aspx "
				+ "SystemAdmin/frmGreyListing.aspx SystemAdmin/frmBlackList.aspx SystemAdmin/frmWhiteList.aspx SystemAdmin/frmIntrusionDetection.aspx "
				+ "SystemAdmin/frmSmtpBlockedSenders.aspx SystemAdmin/frmSmtpBlockedRecipients.aspx SystemAdmin/frmSmtpAuthBypass.aspx "
				+ "SystemAdmin/Reports/frmServerStatistics.aspx SystemAdmin/Reports/frmDomainStatistics.aspx SystemAdmin/Reports/frmConnections.aspx "
				+ "SystemAdmin/Reports/frmDiskUsageReport.aspx SystemAdmin/Reports/frmDomainAliasReport.aspx SystemAdmin/Reports/frmInactiveUsers.aspx "
				+ "SystemAdmin/Reports/frmEmailReports.aspx About/frmAbout.aspx");
			Assert.DoesNotContain(pages, p => p.StartsWith("Main/frm") || p.StartsWith("DomainAdmin/"));
		}
	}
}
