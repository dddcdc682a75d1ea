using System;
using System.Collections.Specialized;
using System.IO;
using System.Threading;
using Tests.Service;
using Tests.Tcp;
using Xunit;

namespace Tests.Web
{
	/// <summary>
	/// The message archive rules over HTTP with both programs started (WebFixture).
	/// </summary>
	public class WebArchiveRuleTests : IClassFixture<WebFixture>
	{
		private WebFixture web;

		public WebArchiveRuleTests(WebFixture web) { this.web = web; }


		/// <summary>
		/// The system administrator adds an incoming archive rule for the domain on frmMessageArchiveRule and lands
		/// on frmMessageArchiving, which lists it with its edit link; a message to a user of the domain by SMTP is
		/// copied into the rule's folder; the rule, checked and deleted on the list, is gone.
		/// </summary>
		[Fact]
		public void RuleAddedIsListedArchivesIncomingMailAndIsDeleted()
		{
			string folder = Path.Combine(Path.GetTempPath(), "archive-" + Guid.NewGuid().ToString("N"));
			Browser admin = new Browser(web).LogIn("admin", "admin");
			admin.Get("SystemAdmin/frmMessageArchiveRule.aspx");
			NameValueCollection form = WebDomainAdminTests.Fields(admin.Page);
			form["ctl00$MPH$ddDomain"] = ServiceFixture.Domain;
			form["ctl00$MPH$txtArchivePath"] = folder;
			form["ctl00$MPH$lstDirection"] = "Incoming";
			admin.PostBack("ctl00$MPH$SaveTextImageButton", form);
			Assert.EndsWith("SystemAdmin/frmMessageArchiving.aspx", admin.Address);
			Assert.Contains("frmMessageArchiveRule.aspx?domain=" + ServiceFixture.Domain, admin.Page);
			Assert.Contains(folder, admin.Page);

			using (LineClient client = new LineClient(web.Service.Smtp))
			{
				client.ReadLine();
				client.Send("HELO client.test");
				client.Send("MAIL FROM:<sam@outside.test>");
				Assert.StartsWith("250", client.Send("RCPT TO:<ann@" + ServiceFixture.Domain + ">"));
				Assert.StartsWith("354", client.Send("DATA"));
				client.Write("Subject: Kept\r\n\r\nTo be archived\r\n.\r\n");
				Assert.StartsWith("250", client.ReadLine());
				client.Send("QUIT");
			}
			string[] archived = new string[0];
			for (int i = 0; i < 120 && archived.Length == 0; i++, Thread.Sleep(500))
				archived = Directory.Exists(folder) ? Directory.GetFiles(folder, "*.eml", SearchOption.AllDirectories) : archived;
			Assert.Contains("To be archived", File.ReadAllText(Assert.Single(archived)));

			form = new NameValueCollection();
			form["chk"] = ServiceFixture.Domain;
			admin.PostBack("ctl00$MPH$btnDelete", form);
			Assert.DoesNotContain(folder, admin.Page);
			Directory.Delete(folder, true);
		}
	}
}
