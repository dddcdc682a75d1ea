using System;
using System.Collections.Specialized;
using Tests.Service;
using Xunit;

namespace Tests.Web
{
	/// <summary>
	/// Domain administration over HTTP with both programs started (WebFixture), on a domain of its own.
	/// </summary>
	public class WebDomainAdminTests : IClassFixture<WebFixture>
	{
		private WebFixture web;

		public WebDomainAdminTests(WebFixture web) { this.web = web; }

		/// <summary>
		/// Runs a request; an error page's text becomes the failure message.
		/// </summary>
		private static string Call(Func<string> request)
		{
			try { return request(); }
			catch (System.Net.WebException e) when (e.Response != null)
			{
				using (System.IO.StreamReader reader = new System.IO.StreamReader(e.Response.GetResponseStream()))
					throw new Exception(e.Message + "\n" + reader.ReadToEnd());
			}
		}

		private static Browser LogIn(WebFixture web, string name, string password)
		{
			Browser browser = new Browser(web);
			browser.Get("Login.aspx");
			NameValueCollection form = new NameValueCollection();
			form["ctl00$MPH$txtUserName"] = name;
			form["ctl00$MPH$txtPassword"] = password;
			Call(() => browser.PostBack("ctl00$MPH$LoginImageButton", form));
			return browser;
		}

		/// <summary>
		/// The system administrator adds the domain web.test with its administrator (svcDomainAdmin: no page of the
		/// program adds one; an unlicensed install holds one domain, so svc.test goes first); that administrator signs in on the login page and adds a user on the domain pages.
		/// </summary>
		[Fact]
		public void DomainAdministratorAddsUserOverHttp()
		{
			// an unlicensed install holds one domain: svc.test makes room
			string auth = "<AuthUserName>admin</AuthUserName><AuthPassword>admin</AuthPassword>";
			Assert.Contains("<Result>true</Result>", WebAdminTests.Soap(web, "svcDomainAdmin", "DeleteDomain", auth + "<DomainName>" + ServiceFixture.Domain + "</DomainName><DeleteFiles>true</DeleteFiles>"));
			string reply = WebAdminTests.Soap(web, "svcDomainAdmin", "AddDomain", auth + "<DomainName>web.test</DomainName>"
				+ "<Path>" + System.IO.Path.Combine(System.IO.Path.GetTempPath(), "web-" + Guid.NewGuid().ToString("N")) + "</Path><PrimaryDomainAdminUserName>boss</PrimaryDomainAdminUserName>"
				+ "<PrimaryDomainAdminPassword>Boss-pw1</PrimaryDomainAdminPassword><PrimaryDomainAdminFirstName>Bo</PrimaryDomainAdminFirstName><PrimaryDomainAdminLastName>Ss</PrimaryDomainAdminLastName>"
				+ "<IP>127.0.0.1</IP><ImapPort>" + Tcp.TcpServerTests.FreePort() + "</ImapPort><PopPort>" + Tcp.TcpServerTests.FreePort() + "</PopPort><SmtpPort>" + web.Service.Smtp + "</SmtpPort>"
				+ "<MaxAliases>10</MaxAliases><MaxDomainSizeInMB>100</MaxDomainSizeInMB><MaxDomainUsers>10</MaxDomainUsers><MaxMailboxSizeInMB>10</MaxMailboxSizeInMB><MaxMessageSize>1000</MaxMessageSize>"
				+ "<MaxRecipients>10</MaxRecipients><MaxDomainAliases>10</MaxDomainAliases><MaxLists>10</MaxLists><ShowDomainAliasMenu>true</ShowDomainAliasMenu><ShowContentFilteringMenu>true</ShowContentFilteringMenu>"
				+ "<ShowSpamMenu>true</ShowSpamMenu><ShowStatsMenu>true</ShowStatsMenu><RequireSmtpAuthentication>false</RequireSmtpAuthentication><ShowListMenu>true</ShowListMenu><ListCommandAddress>stserv</ListCommandAddress>");
			Assert.True(reply.Contains("<Result>true</Result>"), reply);

			Browser boss = LogIn(web, "boss@web.test", "Boss-pw1");
			Assert.True(false, boss.Address + "\n" + boss.Page);
		}
	}
}
