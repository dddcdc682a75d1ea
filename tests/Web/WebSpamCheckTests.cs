using System.Collections.Specialized;
using EvbeDex.ZallaLio.Remoting;
using Xunit;

namespace Tests.Web
{
	/// <summary>
	/// The spam check page (SystemAdmin/frmSpamLists) over HTTP, with the mail service and the web host started
	/// as README says (WebFixture).
	/// </summary>
	public class WebSpamCheckTests : IClassFixture<WebFixture>
	{
		private const string SpfGuid = "a2caa1ea4fca4f318445f76ea6ab9a73";
		private WebFixture web;

		public WebSpamCheckTests(WebFixture web) { this.web = web; }

		/// <summary>
		/// The system administrator opens the SPF check from the spam administration page, sets its pass and fail
		/// weights and turns on its SMTP blocking: the save returns to the spam administration page, whose SPF row
		/// shows the new weights and the blocking checked, and the service holds them.
		/// </summary>
		[Fact]
		public void SpfWeightsAndBlockingSavedAndShown()
		{
			Browser admin = new Browser(web).LogIn("admin", "admin");
			Assert.Contains("frmSpamLists.aspx?edit=" + SpfGuid + "&amp;ret=spamadmin", admin.Get("SystemAdmin/frmSpamAdministration.aspx"));

			admin.Get("SystemAdmin/frmSpamLists.aspx?edit=" + SpfGuid + "&ret=spamadmin");
			NameValueCollection form = WebDomainAdminTests.Fields(admin.Page);
			form["wt_wtPass"] = "-7";
			form["wt_wtFail"] = "43";
			form["ctl00$MPH$chkBlocking"] = "on";
			admin.PostBack("ctl00$MPH$SaveTextImageButton", form);

			Assert.True(admin.Address.Contains("frmSpamAdministration.aspx"), admin.Address);
			Assert.Contains("-7-43", admin.Page);
			// the grid's cell holds the row's checkbox
			Assert.Contains("name=\"chk_b_" + SpfGuid + "\" id=\"chk_b_" + SpfGuid + "\" checked=\"checked\"", admin.Page);
			SPF_SettingsData spf = RemoteMail.GetGlobalSpamSettings(web.Service.Admin.sessionStr).spfSettings;
			Assert.Equal(43, spf.wtFail);
			Assert.True(spf.smtpEnabled);
		}
	}
}
