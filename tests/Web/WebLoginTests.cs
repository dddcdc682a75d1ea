using System.Collections.Specialized;
using EvbeDex.ZallaLio.Remoting;
using Tests.Service;
using Xunit;

namespace Tests.Web
{
	public class WebLoginTests : IClassFixture<WebFixture>
	{
		private WebFixture web;

		public WebLoginTests(WebFixture web) { this.web = web; }


		/// <summary>
		/// The user, the domain administrator and the system administrator each log in over HTTP and land on
		/// their start page (the welcome wizard, then Default.aspx with their navigation); a wrong password is
		/// refused with the page's message; a system administrator's page sends the others to the error page; Logout
		/// ends the session (their pages lead back to the login).
		/// </summary>
		[Fact]
		public void UserDomainAdminAndSystemAdminLogInAndOut()
		{
			// passwords of the length the default password rules ask (a shorter one leads to the change wizard)
			RemoteMail.AddUser(web.Service.Admin.sessionStr, ServiceFixture.Domain, new UserData(new SecurityFlagsData(), "Eve Ray", "eve", ServiceFixture.Domain, "secret1"));
			RemoteMail.AddUser(web.Service.Admin.sessionStr, ServiceFixture.Domain, new UserData(new SecurityFlagsData(false, true), "Dan Boss", "dan", ServiceFixture.Domain, "secret2"));
			Browser browser = new Browser(web);

			Assert.Contains(EvbeDex.Common.ResourceManager.GetGlobalResourceString("Login_ErrorUsernameNotFound"), browser.LogIn("eve@" + ServiceFixture.Domain, "wrong").Page);

			foreach (string[] login in new string[][] { new string[] { "eve@" + ServiceFixture.Domain, "secret1", "Main/frmWelcome.aspx", "/Main/frmMessages.aspx" }, new string[] { "dan@" + ServiceFixture.Domain, "secret2", "Main/frmWelcome.aspx", "/Main/frmMessages.aspx" }, new string[] { "admin", "admin", "SystemAdmin/frmWelcome.aspx", "/SystemAdmin/frmDomains.aspx" } })
			{
				browser.LogIn(login[0], login[1]);
				Assert.Contains(login[2], browser.Address);
				Assert.Contains(login[3], browser.Get("Default.aspx"));
				if (login[0] != "admin") // a user's way into a system administrator's page ends on the error page
				{
					browser.Get("SystemAdmin/frmGeneralSettings.aspx");
					Assert.Contains("frmError.aspx?permerror=true", browser.Address);
				}
				Assert.Contains("txtUserName", browser.Get("Logout.aspx"));
				Assert.Contains("txtUserName", browser.Get(login[2]));
			}
		}

		/// <summary>
		/// A user whose password is shorter than the default password rules ask is sent from the login to the
		/// change wizard, which refuses a new password that still breaks the rules and takes one that meets them;
		/// the user goes on to the start page and logs in with the new password.
		/// </summary>
		[Fact]
		public void WeakPasswordIsChangedOnTheWizard()
		{
			RemoteMail.AddUser(web.Service.Admin.sessionStr, ServiceFixture.Domain, new UserData(new SecurityFlagsData(), "Fay Low", "fay", ServiceFixture.Domain, "abc"));
			Browser browser = new Browser(web);
			browser.LogIn("fay@" + ServiceFixture.Domain, "abc");
			Assert.Contains("Main/frmChangePasswordWizard.aspx", browser.Address);

			NameValueCollection form = new NameValueCollection();
			form["ctl00$MPH$txtPassword"] = form["ctl00$MPH$txtConfirmPassword"] = "ab";
			browser.PostBack("ctl00$MPH$btnSave", form);
			Assert.Contains("Main/frmChangePasswordWizard.aspx", browser.Address);
			form["ctl00$MPH$txtPassword"] = form["ctl00$MPH$txtConfirmPassword"] = "longer7";
			browser.PostBack("ctl00$MPH$btnSave", form);
			Assert.Contains("Main/frmWelcome.aspx", browser.Address);

			browser.Get("Logout.aspx");
			browser.LogIn("fay@" + ServiceFixture.Domain, "longer7");
			Assert.Contains("Main/frmWelcome.aspx", browser.Address);
		}

		/// <summary>
		/// A login with remember-me ticked sets the settings cookie out of the page scripts' reach (HttpOnly); with that
		/// cookie alone the login page signs the user in again.
		/// </summary>
		[Fact]
		public void RememberMeCookieIsHttpOnlyAndSignsInAgain()
		{
			RemoteMail.AddUser(web.Service.Admin.sessionStr, ServiceFixture.Domain, new UserData(new SecurityFlagsData(), "Hal Dunn", "hal", ServiceFixture.Domain, "secret5"));
			Browser browser = new Browser(web);
			browser.Get("Login.aspx");
			NameValueCollection form = new NameValueCollection();
			form["ctl00$MPH$txtUserName"] = "hal@" + ServiceFixture.Domain;
			form["ctl00$MPH$txtPassword"] = "secret5";
			form["ctl00$MPH$chkAutoLogin"] = "on";
			browser.PostBack("ctl00$MPH$LoginImageButton", form);
			System.Net.Cookie settings = browser.Cookies.GetCookies(new System.Uri(web.Url))["settings"];
			Assert.True(settings.HttpOnly);

			Browser again = new Browser(web);
			again.Cookies.Add(new System.Net.Cookie("settings", settings.Value, "/", "127.0.0.1"));
			again.Get("Login.aspx");
			Assert.Contains("Main/frmWelcome.aspx", again.Address);
		}

		/// <summary>
		/// A link to the login page with the user's address, password and a folder logs the user in and opens
		/// that folder's message list.
		/// </summary>
		[Fact]
		public void LoginLinkWithFolderOpensThatFolder()
		{
			RemoteMail.AddUser(web.Service.Admin.sessionStr, ServiceFixture.Domain, new UserData(new SecurityFlagsData(), "Gil Park", "gil", ServiceFixture.Domain, "secret4"));
			Browser browser = new Browser(web);
			browser.Get("Login.aspx?email=gil@" + ServiceFixture.Domain + "&password=secret4&folder=Inbox");
			Assert.Contains("frmmessages.aspx?folder=inbox", browser.Address.ToLowerInvariant());
		}
	}
}
