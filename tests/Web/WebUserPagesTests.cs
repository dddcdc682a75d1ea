using System;
using System.Collections.Specialized;
using System.Net;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using EvbeDex.ZallaLio.Remoting;
using Tests.Service;
using Tests.Tcp;
using Xunit;

namespace Tests.Web
{
	/// <summary>
	/// The user's pages through the web host with the mail service running: user ivy (password secret1)
	/// of the fixture's domain, logged in over HTTP.
	/// </summary>
	public class WebUserPagesTests : IClassFixture<WebFixture>
	{
		private const string Ivy = "ivy@" + ServiceFixture.Domain;
		private WebFixture web;

		public WebUserPagesTests(WebFixture web)
		{
			this.web = web;
			if (ServiceFixture.Login(Ivy, "secret1") == null)
				RemoteMail.AddUser(web.Service.Admin.sessionStr, ServiceFixture.Domain, new UserData(new SecurityFlagsData(), "Ivy Moss", "ivy", ServiceFixture.Domain, "secret1"));
		}

		private Browser LogIn()
		{
			Browser browser = new Browser(web);
			browser.Get("Login.aspx");
			NameValueCollection form = new NameValueCollection();
			form["ctl00$MPH$txtUserName"] = Ivy;
			form["ctl00$MPH$txtPassword"] = "secret1";
			browser.PostBack("ctl00$MPH$LoginImageButton", form);
			return browser;
		}

		private void SendBySmtp(string to, string message)
		{
			using (LineClient client = new LineClient(web.Service.Smtp))
			{
				Assert.StartsWith("220 ", client.ReadLine());
				Assert.StartsWith("250", client.Send("EHLO client.test") + client.ReadUntil("250 "));
				Assert.StartsWith("250", client.Send("MAIL FROM:<sam@outside.test>"));
				Assert.StartsWith("250", client.Send("RCPT TO:<" + to + ">"));
				Assert.StartsWith("354", client.Send("DATA"));
				client.Write(message + "\r\n.\r\n");
				Assert.StartsWith("250", client.ReadLine());
				client.Send("QUIT");
			}
		}

		/// <summary>Gets the page until it holds the text (delivery runs apart from SMTP); gives the page.</summary>
		private static string WaitFor(Browser browser, string path, string text)
		{
			string page = "";
			for (int i = 0; i < 60 && !page.Contains(text); i++, Thread.Sleep(i == 1 ? 0 : 500))
				page = browser.Get(path);
			Assert.Contains(text, page);
			return page;
		}

		/// <summary>
		/// A message with an attachment that arrived by SMTP is in the Inbox's message list; its page shows
		/// the text and names the attachment, which downloads with its content.
		/// </summary>
		[Fact]
		public void MessageFromSmtpIsListedAndOpensWithItsAttachment()
		{
			SendBySmtp(Ivy, "From: sam@outside.test\r\nTo: " + Ivy + "\r\nSubject: Quarterly figures\r\nMIME-Version: 1.0\r\n"
				+ "Content-Type: multipart/mixed; boundary=\"b1\"\r\n\r\n--b1\r\nContent-Type: text/plain\r\n\r\nThe figures are attached.\r\n"
				+ "--b1\r\nContent-Type: text/plain; name=\"figures.txt\"\r\nContent-Disposition: attachment; filename=\"figures.txt\"\r\n\r\nq1 42\r\n--b1--");
			Browser browser = LogIn();
			string list = WaitFor(browser, "Main/frmMessages.aspx?folder=Inbox", "Quarterly figures");
			Assert.Contains("Paperclip", list);
			string uid = Regex.Match(list, "name=\"chk\" value=\"([0-9]+)\"").Groups[1].Value;
			string message = browser.Get("Main/frmReadMail.aspx?folder=Inbox&messageid=" + uid + "&sortType=Date&sortAscending=False");
			Assert.Contains("frmReadMail_Body.aspx?folder=Inbox", message);
			string body = browser.Get("Main/frmReadMail_Body.aspx?folder=Inbox&messageid=" + uid + "&sortType=Date&sortAscending=False");
			Assert.Contains("The figures are attached.", body);
			string attachment = WebUtility.HtmlDecode(Regex.Match(body, "frmReadMail_Attachment.aspx[^\"']*").Value);
			Assert.Contains("filename=figures.txt", attachment);
			Assert.Equal("q1 42", browser.Get("Main/" + attachment).Trim());
		}
	}
}
