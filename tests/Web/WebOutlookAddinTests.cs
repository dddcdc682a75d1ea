using System;
using System.Text;
using System.Text.RegularExpressions;
using Tests.Service;
using Xunit;

namespace Tests.Web
{
	/// <summary>
	/// The Outlook add-in's web service through the web host with the mail service running (user ann, password pw1).
	/// </summary>
	public class WebOutlookAddinTests : IClassFixture<WebFixture>
	{
		private WebFixture web;

		public WebOutlookAddinTests(WebFixture web) { this.web = web; }

		private static string B64(string s) { return Convert.ToBase64String(Encoding.UTF8.GetBytes(s)); }

		/// <summary>
		/// A contact the add-in adds with a full name is listed with the hash AddContact returned, and GetContact
		/// gives it back with that hash and the full name.
		/// </summary>
		[Fact]
		public void AddedContactKeepsFullNameAndHash()
		{
			string auth = "<AuthUserName>ann@" + ServiceFixture.Domain + "</AuthUserName><AuthPassword>pw1</AuthPassword>";
			string guid = Guid.NewGuid().ToString().ToUpperInvariant();
			string item = "<item><key><string>fullName</string><string>firstName</string><string>lastName</string><string>email</string><string>guid</string></key>"
				+ "<val><string>" + B64("Carl Jones") + "</string><string>" + B64("Carl") + "</string><string>" + B64("Jones") + "</string><string>" + B64("carl@example.org") + "</string><string>" + B64(guid) + "</string></val></item>";
			string added = WebAdminTests.Soap(web, "svcOutlookAddin", "AddContact", auth + item);
			string hash = Regex.Match(added, "<Result>true</Result>.*<Hash>([^<]+)</Hash>").Groups[1].Value;
			Assert.NotEqual("", hash);

			Assert.Contains("<Guid>" + guid + "</Guid><Hash>" + hash + "</Hash>", WebAdminTests.Soap(web, "svcOutlookAddin", "RequestContactList", auth));
			string contact = WebAdminTests.Soap(web, "svcOutlookAddin", "GetContact", auth + "<guid>" + guid + "</guid>");
			Assert.Contains("<string>" + B64("Carl Jones") + "</string>", contact);
			Assert.Contains("<Hash>" + hash + "</Hash>", contact);
		}
	}
}
