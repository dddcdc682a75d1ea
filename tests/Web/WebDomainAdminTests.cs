using System;
using System.Collections.Specialized;
using System.Net;
using System.Text.RegularExpressions;
using System.Threading;
using EvbeDex.ZallaLio.Remoting;
using Tests.Tcp;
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
		/// The values a browser sends of the page's text boxes and checked boxes.
		/// </summary>
		public static NameValueCollection Fields(string page)
		{
			NameValueCollection form = new NameValueCollection();
			foreach (Match m in Regex.Matches(page, "<input[^>]*>"))
			{
				string type = Regex.Match(m.Value, "type=\"([^\"]*)\"").Groups[1].Value, name = Regex.Match(m.Value, "name=\"([^\"]*)\"").Groups[1].Value;
				if (type == "text" || (type == "checkbox" && m.Value.Contains("checked")))
					form[name] = WebUtility.HtmlDecode(Regex.Match(m.Value, "value=\"([^\"]*)\"").Groups[1].Value);
			}
			foreach (Match m in Regex.Matches(page, "<select[^>]*name=\"([^\"]*)\"[^>]*>(.*?)</select>", RegexOptions.Singleline))
			{
				Match option = Regex.Match(m.Groups[2].Value, "<option[^>]*selected[^>]*value=\"([^\"]*)\"");
				form[m.Groups[1].Value] = WebUtility.HtmlDecode((option.Success ? option : Regex.Match(m.Groups[2].Value, "<option[^>]*value=\"([^\"]*)\"")).Groups[1].Value);
			}
			return form;
		}

		private void Send(string from, string to, string subject)
		{
			using (LineClient client = new LineClient(web.Service.Smtp))
			{
				client.ReadLine();
				client.Send("HELO client.test");
				Assert.StartsWith("250", client.Send("MAIL FROM:<" + from + ">"));
				Assert.StartsWith("250", client.Send("RCPT TO:<" + to + ">"));
				Assert.StartsWith("354", client.Send("DATA"));
				client.Write("From: " + from + "\r\nTo: " + to + "\r\nSubject: " + subject + "\r\n\r\nhello\r\n.\r\n");
				Assert.StartsWith("250", client.ReadLine());
				client.Send("QUIT");
			}
		}


		/// <summary>
		/// The system administrator adds the domain web.test with its administrator through svcDomainAdmin (no page
		/// of the program adds one; an unlicensed install holds one domain, so svc.test goes first); that administrator
		/// signs in on the login page and, on the domain pages, adds a user (no mailbox size typed), an alias to him and a
		/// list with him as subscriber, and makes the alias the catch-all; mail to the alias, to the list and to an unknown
		/// user reaches him.
		/// </summary>
		[Fact]
		public void DomainAdministratorAddsUserAliasAndListOverHttp()
		{
			string auth = "<AuthUserName>admin</AuthUserName><AuthPassword>admin</AuthPassword>";
			Assert.Contains("<Result>true</Result>", WebAdminTests.Soap(web, "svcDomainAdmin", "DeleteDomain", auth + "<DomainName>" + ServiceFixture.Domain + "</DomainName><DeleteFiles>true</DeleteFiles>"));
			string reply = WebAdminTests.Soap(web, "svcDomainAdmin", "AddDomain", auth + "<DomainName>web.test</DomainName>"
				+ "<Path>" + System.IO.Path.Combine(System.IO.Path.GetTempPath(), "web-" + Guid.NewGuid().ToString("N")) + "</Path><PrimaryDomainAdminUserName>boss</PrimaryDomainAdminUserName>"
				+ "<PrimaryDomainAdminPassword>Boss-pw1</PrimaryDomainAdminPassword><PrimaryDomainAdminFirstName>Bo</PrimaryDomainAdminFirstName><PrimaryDomainAdminLastName>Ss</PrimaryDomainAdminLastName>"
				+ "<IP>127.0.0.1</IP><ImapPort>" + TcpServerTests.FreePort() + "</ImapPort><PopPort>" + TcpServerTests.FreePort() + "</PopPort><SmtpPort>" + web.Service.Smtp + "</SmtpPort>"
				+ "<MaxAliases>10</MaxAliases><MaxDomainSizeInMB>100</MaxDomainSizeInMB><MaxDomainUsers>10</MaxDomainUsers><MaxMailboxSizeInMB>10</MaxMailboxSizeInMB><MaxMessageSize>1000</MaxMessageSize>"
				+ "<MaxRecipients>10</MaxRecipients><MaxDomainAliases>10</MaxDomainAliases><MaxLists>10</MaxLists><ShowDomainAliasMenu>true</ShowDomainAliasMenu><ShowContentFilteringMenu>true</ShowContentFilteringMenu>"
				+ "<ShowSpamMenu>true</ShowSpamMenu><ShowStatsMenu>true</ShowStatsMenu><RequireSmtpAuthentication>false</RequireSmtpAuthentication><ShowListMenu>true</ShowListMenu><ListCommandAddress>stserv</ListCommandAddress>");
			Assert.True(reply.Contains("<Result>true</Result>"), reply);

			Browser boss = new Browser(web).LogIn("boss@web.test", "Boss-pw1");
			boss.Get("DomainAdmin/frmUser.aspx");
			NameValueCollection form = Fields(boss.Page);
			form["ctl00$MPH$wucUserSettings$txtUserName"] = "carl";
			form["ctl00$MPH$wucUserSettings$txtFullName"] = "Carl Stone";
			form["ctl00$MPH$wucUserSettings$txtPassword"] = form["ctl00$MPH$wucUserSettings$txtConfirmPassword"] = "Carl-pw1";
			boss.PostBack("ctl00$MPH$btnSave", form);
			Assert.True(boss.Address.Contains("frmUsers.aspx"), boss.Page);
			Assert.Contains("carl", boss.Page);

			boss.Get("DomainAdmin/frmUserAlias.aspx");
			form = Fields(boss.Page);
			form["ctl00$MPH$txtName"] = "team";
			form["ctl00$MPH$txtEmails"] = "carl@web.test";
			boss.PostBack("ctl00$MPH$SaveTextImageButton", form);
			Assert.True(boss.Address.Contains("frmAliases.aspx"), boss.Page);

			boss.Get("DomainAdmin/frmListSettings.aspx");
			form = Fields(boss.Page);
			form["ctl00$MPH$txtListName"] = "news";
			form["ctl00$MPH$lstListAdmin"] = "boss@web.test";
			form["ctl00$MPH$txtMaxMessageSize"] = form["ctl00$MPH$txtMaxRecipientsPerMessage"] = "0";
			boss.PostBack("ctl00$MPH$SaveTextImageButton", form);
			Assert.True(boss.Address.Contains("frmLists.aspx"), boss.Page);
			boss.Get("DomainAdmin/frmListSubscribers.aspx?filetype=listsubscribers&listname=news@web.test");
			boss.PostBack("ctl00$MPH$AddImageButton", Fields(boss.Page));
			form = Fields(boss.Page);
			form["ctl00$MPH$EntriesToAdd"] = "carl@web.test";
			boss.PostBack("ctl00$MPH$AddOkImageButton", form);
			Assert.True(boss.Page.Contains("carl@web.test"), boss.Page);

			boss.Get("DomainAdmin/frmEmailAliasCatchAll.aspx");
			form = Fields(boss.Page);
			form["ctl00$MPH$CatchAllDropDown"] = "team";
			boss.PostBack("ctl00$MPH$SaveTextImageButton", form);

			// mail to the alias, to the list and to an unknown user (through the catch-all alias) reaches carl
			Send("someone@remote.test", "team@web.test", "to the alias");
			Send("carl@web.test", "news@web.test", "to the list");
			Send("someone@remote.test", "nobody@web.test", "to the catch-all");
			UserData carl = ServiceFixture.Login("carl@web.test", "Carl-pw1");
			for (int i = 0; i < 60 && RemoteMail.GetMessageList(carl.sessionStr, "carl@web.test", "Inbox").MessageInfoList.Length < 3; i++)
				Thread.Sleep(500);
			MessageInfo[] inbox = RemoteMail.GetMessageList(carl.sessionStr, "carl@web.test", "Inbox").MessageInfoList;
			Assert.Contains(inbox, m => m.Subject == "to the alias");
			Assert.Contains(inbox, m => m.Subject.Contains("to the list"));
			Assert.Contains(inbox, m => m.Subject == "to the catch-all");
		}

		/// <summary>
		/// The DomainKeys page of a domain administrator selects at first the largest key size the default maximum
		/// offers (1024 bits), not 512; the smaller sizes stay on offer.
		/// </summary>
		[Fact]
		public void DomainKeysPageSelectsTheLargestKeySizeAtFirst()
		{
			string domain = RemoteMail.ListDomains(web.Service.Admin.sessionStr)[0].name;
			RemoteMail.AddUser(web.Service.Admin.sessionStr, domain, new UserData(new SecurityFlagsData(false, true), "Kim Keys", "kim", domain, "Kim-pw1"));
			string page = new Browser(web).LogIn("kim@" + domain, "Kim-pw1").Get("DomainAdmin/frmDomainKeys.aspx");
			string list = Regex.Match(page, "<select[^>]*lstKeySize.*?</select>", RegexOptions.Singleline).Value;
			Assert.Contains("value=\"512\"", list);
			Assert.Equal("1024", Regex.Match(list, "<option[^>]*selected[^>]*value=\"([0-9]+)\"").Groups[1].Value);
		}
	}
}
