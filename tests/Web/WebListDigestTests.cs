using System.Collections.Specialized;
using EvbeDex.ZallaLio.Remoting;
using Tests.Service;
using Xunit;

namespace Tests.Web
{
	/// <summary>
	/// A list's digest settings page over HTTP with both programs started (WebFixture).
	/// </summary>
	public class WebListDigestTests : IClassFixture<WebFixture>
	{
		private WebFixture web;

		public WebListDigestTests(WebFixture web) { this.web = web; }


		/// <summary>
		/// The domain's administrator boss is added through svcUserAdmin, the list news through svcMailListAdmin;
		/// boss saves the digest subject on the digest page, which returns to the list's settings, and the list's
		/// digest settings read back over remoting hold it. With digests on and anyone allowed to post (as the pages
		/// save it), an outside post goes to the digest, which Send now on the page sends to the digest subscriber.
		/// </summary>
		[Fact]
		public void DomainAdministratorSetsDigestSubjectAndSendsDigestOverHttp()
		{
			string domain = ServiceFixture.Domain, auth = "<AuthUserName>admin</AuthUserName><AuthPassword>admin</AuthPassword>";
			Assert.Contains("<Result>true</Result>", WebAdminTests.Soap(web, "svcUserAdmin", "AddUser", auth + "<NewUsername>boss</NewUsername><NewPassword>Pw-2boss</NewPassword><DomainName>"
				+ domain + "</DomainName><FirstName>A</FirstName><LastName>B</LastName><IsDomainAdmin>true</IsDomainAdmin>"));
			string list = "<DomainName>" + domain + "</DomainName><ListName>news</ListName>";
			Assert.Contains("<Result>true</Result>", WebAdminTests.Soap(web, "svcMailListAdmin", "AddList", auth + list + "<Moderator>boss</Moderator><Description>News</Description>"));

			Browser boss = new Browser(web).LogIn("boss@" + domain, "Pw-2boss");
			boss.Get("DomainAdmin/frmListDigestSettings.aspx?listname=news");
			NameValueCollection form = WebDomainAdminTests.Fields(boss.Page);
			form["ctl00$MPH$txtSubject"] = "News digest";
			boss.PostBack("ctl00$MPH$SaveTextImageButton", form);
			Assert.True(boss.Address.Contains("frmListSettings.aspx?listname=news"), boss.Page);
			UserData admin = ServiceFixture.Login("boss@" + domain, "Pw-2boss");
			Assert.Equal("News digest", RemoteMail.GetMailListDigestSettings(admin.sessionStr, "news@" + domain).subject);

			MailListBaseSettings main = RemoteMail.GetMailListMainSettings(admin.sessionStr, "news@" + domain);
			main.enableDigest = true;
			main.postingPermissions = MailListPostOptions.Anyone;
			RemoteMail.SetMailListMainSettings(admin.sessionStr, "news@" + domain, main);
			RemoteMail.AddMailListDigestSubscribers(admin.sessionStr, "news@" + domain, new string[] { "ann@" + domain });
			using (Tests.Tcp.LineClient client = new Tests.Tcp.LineClient(web.Service.Smtp))
			{
				client.ReadLine();
				client.Send("HELO client.test");
				client.Send("MAIL FROM:<someone@remote.test>");
				Assert.StartsWith("250", client.Send("RCPT TO:<news@" + domain + ">"));
				client.Send("DATA");
				client.Write("Subject: digest me\r\n\r\nhello digest\r\n.\r\n");
				Assert.StartsWith("250", client.ReadLine());
			}
			// Send now on the page sends the waiting digest to the digest subscriber
			UserData ann = ServiceFixture.Login("ann@" + domain, "pw1");
			string text = "";
			for (int i = 0; i < 60 && !text.Contains("News digest"); i++, System.Threading.Thread.Sleep(500))
			{
				if (i % 10 == 0)
				{
					boss.Get("DomainAdmin/frmListDigestSettings.aspx?listname=news");
					boss.PostBack("ctl00$MPH$SendNowImageButton", WebDomainAdminTests.Fields(boss.Page));
				}
				foreach (MessageInfo m in RemoteMail.GetMessageList(ann.sessionStr, "ann@" + domain, "Inbox").MessageInfoList)
					text += m.Subject + "\n";
			}
			Assert.Contains("News digest", text);
		}
	}
}
