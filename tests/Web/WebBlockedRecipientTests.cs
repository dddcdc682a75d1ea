using System.Collections.Specialized;
using EvbeDex.ZallaLio.Remoting;
using Tests.Service;
using Xunit;

namespace Tests.Web
{
	/// <summary>
	/// The system administrator's forwarding blacklist pages through the web host with the mail service running.
	/// </summary>
	public class WebBlockedRecipientTests : IClassFixture<WebFixture>
	{
		private WebFixture web;

		public WebBlockedRecipientTests(WebFixture web) { this.web = web; }


		/// <summary>
		/// The system administrator adds blocked.test on the entry page; the list page shows it, and the service
		/// then refuses an alias that forwards to that domain.
		/// </summary>
		[Fact]
		public void AddedEntryIsListedAndForwardingToItRefused()
		{
			Browser admin = new Browser(web).LogIn("admin", "admin");
			admin.Get("SystemAdmin/frmSmtpBlockedRecipient.aspx");
			NameValueCollection form = new NameValueCollection();
			form["ctl00$MPH$txtDomainName"] = "Blocked.test";
			admin.PostBack("ctl00$MPH$SaveIcon", form);
			Assert.True(admin.Address.Contains("frmSmtpBlockedRecipients.aspx"), admin.Page);
			Assert.Contains("blocked.test", admin.Page);

			Assert.Throws<ForwardNotAllowedException>(() => RemoteMail.AddAlias(web.Service.Admin.sessionStr, ServiceFixture.Domain,
				new AliasData("away", new string[] { "someone@blocked.test" }, false)));
		}
	}
}
