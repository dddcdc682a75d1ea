using System.Collections.Specialized;
using System.IO;
using EvbeDex.ZallaLio.Remoting;
using Tests.Service;
using Tests.Tcp;
using Xunit;

namespace Tests.Web
{
	/// <summary>
	/// The system administrator's domain page (SystemAdmin/frmDomain) through the web host with the mail service running.
	/// </summary>
	public class WebDomainPageTests : IClassFixture<WebFixture>
	{
		private WebFixture web;

		public WebDomainPageTests(WebFixture web) { this.web = web; }

		private static NameValueCollection Ports(int smtp, NameValueCollection form)
		{
			form["ctl00$MPH$txtIP"] = "127.0.0.1";
			form["ctl00$MPH$txtSmtpPort"] = smtp.ToString();
			form["ctl00$MPH$txtPopPort"] = TcpServerTests.FreePort().ToString();
			form["ctl00$MPH$txtImapPort"] = TcpServerTests.FreePort().ToString();
			form["ctl00$MPH$txtLdapPort"] = TcpServerTests.FreePort().ToString();
			return form;
		}

		/// <summary>
		/// With no domain (svc.test goes first: an unlicensed install holds one), the system administrator opens the page
		/// from frmDomains' add button and adds new.test with its administrator, who then signs in; a second domain is
		/// refused with the page's message; the domain's new SMTP port saved on the page is one the service listens on, and
		/// the list menu and the most users saved with it are the domain's. The domain's folder is the data folder's
		/// Domains/new.test; renamed to renamed.test, Domains/renamed.test, where its administrator still signs in.
		/// </summary>
		[Fact]
		public void SystemAdministratorAddsAndEditsDomain()
		{
			RemoteMail.DeleteDomain(web.Service.Admin.sessionStr, ServiceFixture.Domain, true);
			Browser admin = new Browser(web).LogIn("admin", "admin");
			Assert.Contains("window.location.href = &#39;frmDomain.aspx&#39;", admin.Get("SystemAdmin/frmDomains.aspx"));
			admin.Get("SystemAdmin/frmDomain.aspx");
			NameValueCollection form = Ports(TcpServerTests.FreePort(), new NameValueCollection());
			form["ctl00$MPH$txtDomainName"] = "new.test";
			form["ctl00$MPH$txtAdminUserName"] = "boss";
			form["ctl00$MPH$txtAdminPassword"] = "Boss-pw1";
			admin.PostBack("ctl00$MPH$SaveButton", form);
			Assert.True(admin.Address.Contains("frmDomains.aspx") && admin.Page.Contains("new.test"), admin.Page);
			Browser boss = new Browser(web).LogIn("boss@new.test", "Boss-pw1");
			Assert.DoesNotContain("Login.aspx", boss.Address);
			string domains = Path.Combine(Path.GetDirectoryName(RemoteMail.GetGlobalMailSettings(web.Service.Admin.sessionStr).spoolPath.TrimEnd('/')), "Domains");
			Assert.True(File.Exists(Path.Combine(domains, "new.test", "users.xml")), domains);

			admin.Get("SystemAdmin/frmDomain.aspx");
			form["ctl00$MPH$txtDomainName"] = "second.test";
			admin.PostBack("ctl00$MPH$SaveButton", form);
			Assert.True(admin.Address.Contains("frmDomain.aspx") && admin.Page.Contains("NoMoreDomains"), admin.Page);

			int smtp = TcpServerTests.FreePort();
			admin.Get("SystemAdmin/frmDomain.aspx?domain=new.test");
			form = Ports(smtp, WebDomainAdminTests.Fields(admin.Page));
			form["ctl00$MPH$chkShowListMenu"] = "on";
			form["ctl00$MPH$txtMaxUsers"] = "7";
			admin.PostBack("ctl00$MPH$SaveButton", form);
			Assert.True(admin.Address.Contains("frmDomains.aspx"), admin.Page);
			DomainSettingsData ds = RemoteMail.GetDomainSettings(web.Service.Admin.sessionStr, "new.test");
			Assert.True(ds.showListMenu && ds.maxUsers == 7);
			using (LineClient client = new LineClient(smtp))
				Assert.StartsWith("220 ", client.ReadLine());

			admin.Get("SystemAdmin/frmRenameDomain.aspx?domain=new.test");
			admin.PostBack("ctl00$MPH$SaveTextImageButton", new NameValueCollection { { "ctl00$MPH$txtNewDomainName", "renamed.test" } });
			Assert.True(File.Exists(Path.Combine(domains, "renamed.test", "users.xml")) && !Directory.Exists(Path.Combine(domains, "new.test")), domains);
			Assert.DoesNotContain("Login.aspx", new Browser(web).LogIn("boss@renamed.test", "Boss-pw1").Address);
		}
	}
}
