using System;
using System.Collections.Specialized;
using System.Globalization;
using System.Text.RegularExpressions;
using System.Threading;
using EvbeDex.ZallaLio.Remoting;
using Tests.Service;
using Tests.Tcp;
using Xunit;

namespace Tests.Web
{
	/// <summary>
	/// The Today page, the start page of a user with the default settings: user tia (password secret1) of the
	/// fixture's domain, logged in over HTTP.
	/// </summary>
	public class WebTodayTests : IClassFixture<WebFixture>
	{
		private const string Tia = "tia@" + ServiceFixture.Domain;
		private WebFixture web;

		public WebTodayTests(WebFixture web)
		{
			this.web = web;
			RemoteMail.AddUser(web.Service.Admin.sessionStr, ServiceFixture.Domain, new UserData(new SecurityFlagsData(), "Tia Elm", "tia", ServiceFixture.Domain, "secret1"));
		}

		/// <summary>
		/// After the welcome wizard the user lands on Default.aspx showing the Today page, which lists an unread
		/// message that came in by SMTP, an event of today and a task due today, each saved on its page.
		/// </summary>
		[Fact]
		public void TodayPageShowsUnreadMessageTodaysEventAndTaskDue()
		{
			using (LineClient client = new LineClient(web.Service.Smtp))
			{
				client.ReadLine();
				client.Send("HELO client.test");
				client.Send("MAIL FROM:<sam@outside.test>");
				client.Send("RCPT TO:<" + Tia + ">");
				Assert.StartsWith("354", client.Send("DATA"));
				client.Write("From: sam@outside.test\r\nTo: " + Tia + "\r\nSubject: Quarterly figures\r\n\r\nThey are ready.\r\n.\r\n");
				Assert.StartsWith("250", client.ReadLine());
				client.Send("QUIT");
			}

			Browser browser = new Browser(web).LogIn(Tia, "secret1"); // the welcome wizard
			NameValueCollection form = new NameValueCollection();
			form["ctl00$MPH$ddTimeZone"] = Regex.Match(browser.Page, "<option selected=\"selected\" value=\"([^\"]*)\"").Groups[1].Value;
			Assert.Contains("src=\"/Main/frmToday.aspx\"", browser.PostBack("ctl00$MPH$SaveTextImageButton", form));

			// the user's hour now, in the user's time zone: a new event starts at the next full hour
			browser.Get("Main/Calendar/frmEvent.aspx?nc=true&returnTo=frmEvents");
			DateTime hour = DateTime.ParseExact(Regex.Match(browser.Page, "name=\"ctl00\\$MPH\\$StartDatePicker\"[^>]*value=\"([^\"]*)\"").Groups[1].Value, "yyyy-MM-dd HH:mm", CultureInfo.InvariantCulture).AddHours(-1);
			form = new NameValueCollection();
			form["ctl00$MPH$SubjectBox"] = "Figures review";
			form["ctl00$MPH$StartDatePicker"] = hour.ToString("yyyy-MM-dd HH:mm", CultureInfo.InvariantCulture);
			form["ctl00$MPH$EndDatePicker"] = hour.AddMinutes(30).ToString("yyyy-MM-dd HH:mm", CultureInfo.InvariantCulture);
			browser.PostBack("ctl00$MPH$SaveTextImageButton", form);

			browser.Get("Main/frmTask.aspx");
			form = new NameValueCollection();
			form["ctl00$MPH$SubjectBox"] = "File the quarterly figures";
			form["ctl00$MPH$EndDatePicker"] = hour.AddMinutes(30).ToString("yyyy-MM-dd HH:mm", CultureInfo.InvariantCulture);
			browser.PostBack("ctl00$MPH$SaveTextImageButton", form);

			string page = "";
			for (int i = 0; i < 60 && !page.Contains("Quarterly figures"); i++, Thread.Sleep(i == 1 ? 0 : 500))
				page = browser.Get("Main/frmToday.aspx");
			Assert.Contains("Quarterly figures", page);
			Assert.Contains("Figures review", page);
			Assert.Contains("File the quarterly figures", page);
		}
	}
}
