using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Text.RegularExpressions;
using System.Threading;
using EvbeDex.Events;
using EvbeDex.ZallaLio.Remoting;
using Tests.Service;
using Tests.Tcp;
using Xunit;

namespace Tests.Web
{
	/// <summary>
	/// The alert pages through the web host with the mail service running: user rita (password secret3) of
	/// the fixture's domain, logged in over HTTP.
	/// </summary>
	public class WebAlertsTests : IClassFixture<WebFixture>
	{
		private const string Rita = "rita@" + ServiceFixture.Domain;
		private const string Tom = "tom@" + ServiceFixture.Domain;
		private WebFixture web;

		public WebAlertsTests(WebFixture web)
		{
			this.web = web;
			foreach (string name in new string[] { "rita", "tom" })
				if (ServiceFixture.Login(name + "@" + ServiceFixture.Domain, "secret3") == null)
					RemoteMail.AddUser(web.Service.Admin.sessionStr, ServiceFixture.Domain, new UserData(new SecurityFlagsData(), name, name, ServiceFixture.Domain, "secret3"));
		}

		private Browser LogIn()
		{
			return new Browser(web).LogIn(Rita, "secret3");
		}

		/// <summary>
		/// An alert on a received message whose subject contains ALERTME, made on the alert page with an email action
		/// added (from the actions tab) on the action page, keeps its condition and is on the alert list; a message
		/// with ALERTME in its subject arriving by SMTP makes the service send the alert's email (read over POP3).
		/// </summary>
		[Fact]
		public void AlertWithEmailActionIsListedAndRunsOnArrivingMessage()
		{
			Browser browser = LogIn();
			browser.Get("Main/Alerts/frmAlert.aspx?level=user");
			NameValueCollection form = new NameValueCollection();
			form["ctl00$MPH$txtHookName"] = "Mail watch";
			form["ctl00$MPH$ddEventCategory"] = "@EventCategory_Messages";
			form["ctl00$MPH$ddEventType"] = "30000";
			form["ctl00$MPH$enabled_subject"] = "on";
			form["ctl00$MPH$conditiontype_subject"] = "Contains";
			form["ctl00$MPH$condition_subject"] = "ALERTME";
			// the actions tab as its link does it: a post back, or a switch in the page that posts the tab chosen
			if (browser.Page.Contains("__doPostBack('ctl00$MPH$TabStrip','1')"))
				browser.PostBack("ctl00$MPH$TabStrip", form, "1");
			form["ctl00$MPH$TabStrip"] = "1";
			Assert.Contains("name=\"ctl00$MPH$condition_subject\"", browser.Page);
			browser.PostBack("ctl00$MPH$btnAdd", form);
			Assert.Contains("frmAlertAction.aspx?level=user&eventGuid=", browser.Address);

			form = new NameValueCollection();
			form["ctl00$MPH$ddActionType"] = "email";
			form["ctl00$MPH$input_emailfrom"] = Rita;
			form["ctl00$MPH$input_emailto"] = Tom;
			form["ctl00$MPH$input_emailsubject"] = "Rita has mail";
			form["ctl00$MPH$input_emailbody"] = "A message arrived.";
			browser.PostBack("ctl00$MPH$btnSave", form);
			Assert.Contains("frmAlert.aspx?level=user&edit=", browser.Address);
			Assert.Contains("emailto=" + Tom, browser.Page.Replace("EventAction_", ""));
			Assert.Contains("name=\"ctl00$MPH$enabled_subject\" checked=\"checked\"", browser.Page);
			Assert.Contains("value=\"ALERTME\"", browser.Page);
			Assert.Contains("Mail watch", browser.Get("Main/Alerts/frmAlerts.aspx?level=user"));

			using (LineClient client = new LineClient(web.Service.Smtp))
			{
				client.ReadLine();
				client.Send("HELO client.test");
				client.Send("MAIL FROM:<sam@outside.test>");
				Assert.StartsWith("250", client.Send("RCPT TO:<" + Rita + ">"));
				Assert.StartsWith("354", client.Send("DATA"));
				client.Write("Subject: Hello ALERTME\r\n\r\nHi Rita\r\n.\r\n");
				Assert.StartsWith("250", client.ReadLine());
				client.Send("QUIT");
			}
			string text = "";
			for (int i = 0; i < 120 && !text.Contains("Subject: Rita has mail"); i++, Thread.Sleep(500))
				using (LineClient pop = new LineClient(web.Service.Pop))
				{
					pop.ReadLine();
					pop.Send("USER " + Tom);
					Assert.StartsWith("+OK", pop.Send("PASS secret3"));
					if (pop.Send("STAT").StartsWith("+OK 1"))
						text = pop.Send("RETR 1") + pop.ReadUntil(".");
					pop.Send("QUIT");
				}
			Assert.Contains("A message arrived.", text);
		}

		/// <summary>
		/// An alert whose time of day runs overnight, from 22:00 to 06:00, keeps that window: its page shows it
		/// again from 22:00 to 06:00, not the daytime 06:00 to 22:00.
		/// </summary>
		[Fact]
		public void AlertTimeOfDayOvernightWindowIsKept()
		{
			Browser browser = LogIn();
			browser.Get("Main/Alerts/frmAlert.aspx?level=user");
			NameValueCollection form = new NameValueCollection();
			form["ctl00$MPH$txtHookName"] = "Night watch";
			form["ctl00$MPH$ddEventCategory"] = "@EventCategory_Messages";
			form["ctl00$MPH$ddEventType"] = "30000";
			form["ctl00$MPH$enabled_timeofday"] = "on";
			form["ctl00$MPH$conditiontype_timeofday"] = "Between";
			form["ctl00$MPH$condition_timeofday"] = "22:00";
			form["ctl00$MPH$condition2_timeofday"] = "06:00";
			browser.PostBack("ctl00$MPH$btnSave", form);
			string edit = Regex.Match(browser.Page, "frmAlert.aspx\\?level=user&amp;edit=([^\"]*)\">Night watch<").Groups[1].Value;
			Assert.NotEqual("", edit);
			browser.Get("Main/Alerts/frmAlert.aspx?level=user&edit=" + edit);
			Assert.Matches("name=\"ctl00\\$MPH\\$condition_timeofday\"[^>]*value=\"22:00\"", browser.Page);
			Assert.Matches("name=\"ctl00\\$MPH\\$condition2_timeofday\"[^>]*value=\"06:00\"", browser.Page);
		}

		/// <summary>
		/// The system administrator acting as the domain's administrator (from the domain list) sees that
		/// administrator's reminders on the reminders popup, besides the system's.
		/// </summary>
		[Fact]
		public void AdministratorActingAsDomainAdministratorSeesTheirReminders()
		{
			if (ServiceFixture.Login("dora@" + ServiceFixture.Domain, "secret3") == null)
				RemoteMail.AddUser(web.Service.Admin.sessionStr, ServiceFixture.Domain, new UserData(new SecurityFlagsData(false, true), "Dora Hale", "dora", ServiceFixture.Domain, "secret3"));
			Browser admin = new Browser(web).LogIn("admin", "admin");
			admin.Get("SystemAdmin/frmDomains.aspx?ImpersonateDomain=" + ServiceFixture.Domain);
			Assert.Contains("impersonating=true", admin.Address);
			string email = RemoteMail.GetPrimaryDomainAdmin(web.Service.Admin.sessionStr, ServiceFixture.Domain).EmailAddress;
			RemoteMail.SetUsersPopupAlerts(web.Service.Admin.sessionStr, email, new List<PopupAlertItem> { new PopupAlertItem("Renew the certificate", "Due this week.", DateTime.UtcNow) });
			Assert.Contains("Renew the certificate", admin.Get("Main/Alerts/frmAlertPopup.aspx"));
		}
	}
}
