using System;
using System.Collections.Specialized;
using System.IO;
using System.Linq;
using System.Net;
using System.Reflection;
using System.Text;
using System.Text.RegularExpressions;
using System.Web;
using System.Web.SessionState;
using EvbeDex.ZallaLio.Remoting;
using Tests.Service;
using Tests.Tcp;
using Xunit;

namespace Tests.Web
{
	/// <summary>
	/// The administration side of the web interface over HTTP, with the mail service and the web host started
	/// as README says (WebFixture).
	/// </summary>
	public class WebAdminTests : IClassFixture<WebFixture>
	{
		private WebFixture web;

		public WebAdminTests(WebFixture web) { this.web = web; }

		/// <summary>
		/// A SOAP call to one of the web services through the host; a fault's text is the answer.
		/// </summary>
		public static string Soap(WebFixture web, string service, string method, string parameters)
		{
			WebClient client = new WebClient();
			client.Headers["Content-Type"] = "text/xml; charset=utf-8";
			client.Headers["SOAPAction"] = "\"http://tempuri.org/" + method + "\"";
			string envelope = "<?xml version=\"1.0\" encoding=\"utf-8\"?><soap:Envelope xmlns:soap=\"http://schemas.xmlsoap.org/soap/envelope/\"><soap:Body>"
				+ "<" + method + " xmlns=\"http://tempuri.org/\">" + parameters + "</" + method + "></soap:Body></soap:Envelope>";
			try { return Encoding.UTF8.GetString(client.UploadData(web.Url + "Services/" + service + ".asmx", Encoding.UTF8.GetBytes(envelope))); }
			catch (WebException e) when (e.Response != null)
			{
				// A SOAP fault comes with status 500: its text is the answer.
				using (System.IO.StreamReader reader = new System.IO.StreamReader(e.Response.GetResponseStream()))
					return reader.ReadToEnd();
			}
		}

		/// <summary>
		/// The system administrator adds a user through svcUserAdmin and lists the domains through svcDomainAdmin,
		/// both as SOAP calls over HTTP; the user then exists in the mail service.
		/// </summary>
		[Fact]
		public void SoapAddUserAndDomainList()
		{
			string auth = "<AuthUserName>admin</AuthUserName><AuthPassword>admin</AuthPassword>";
			string reply = Soap(web, "svcUserAdmin", "AddUser", auth + "<NewUsername>bob</NewUsername><NewPassword>Pw-2bob</NewPassword><DomainName>"
				+ ServiceFixture.Domain + "</DomainName><FirstName>Bob</FirstName><LastName>Gray</LastName><IsDomainAdmin>false</IsDomainAdmin>");
			Assert.True(reply.Contains("<Result>true</Result>"), reply);
			Assert.Contains("<string>" + ServiceFixture.Domain + "</string>", Soap(web, "svcDomainAdmin", "GetAllDomains", auth));

			UserData bob = RemoteMail.GetUser(web.Service.Admin.sessionStr, "bob@" + ServiceFixture.Domain);
			Assert.Equal("bob", bob.userName);
		}

		/// <summary>
		/// ConfigUser.GetAll with a search string lists, for the signed-in system administrator, only the domain's
		/// users whose names hold it.
		/// </summary>
		[Fact]
		public void ConfigUsersListedBySearchString()
		{
			HttpContext.Current = new HttpContext(new HttpRequest("", web.Url, ""), new HttpResponse(TextWriter.Null));
			SessionStateUtility.AddHttpSessionStateToContext(HttpContext.Current, new HttpSessionStateContainer("s", new SessionStateItemCollection(),
				new HttpStaticObjectsCollection(), 20, true, HttpCookieMode.UseCookies, SessionStateMode.InProc, false));
			HttpContext.Current.Session["--CurrentUser--"] = web.Service.Admin;
			try
			{
				Array users = (Array)Assembly.Load("QualeLio").GetType("QualeLio.HelperClasses.ConfigUser").GetMethod("GetAll", new Type[] { typeof(string), typeof(string) })
					.Invoke(null, new object[] { ServiceFixture.Domain, "ann" });
				Assert.Equal(new string[] { "ann" }, users.Cast<UserData>().Select(u => u.userName));
			}
			finally
			{
				HttpContext.Current = null;
			}
		}

		/// <summary>
		/// svcGlobalUpdate's UpdateAllDomainSettings switches the domains' catch-alls off and on again: SMTP then
		/// refuses, and again takes, a message to an unknown user of a domain whose catch-all is an alias.
		/// </summary>
		[Fact]
		public void GlobalUpdateSwitchesCatchAllsOffAndOn()
		{
			RemoteMail.AddAlias(web.Service.Admin.sessionStr, ServiceFixture.Domain, new AliasData("everyone", new string[] { "ann@" + ServiceFixture.Domain }, false));
			DomainSettingsData settings = RemoteMail.GetDomainSettings(web.Service.Admin.sessionStr, ServiceFixture.Domain);
			settings.catchAll = "everyone";
			RemoteMail.SetDomainSettings(web.Service.Admin.sessionStr, ServiceFixture.Domain, settings);
			foreach (string on in new string[] { "false", "true" })
			{
				Assert.Contains("<Result>true</Result>", Soap(web, "svcGlobalUpdate", "UpdateAllDomainSettings", "<AuthUserName>admin</AuthUserName><AuthPassword>admin</AuthPassword>"
					+ "<fields><DomainSettingFieldStruct><name>CaRestrictionLevel</name><val>" + on + "</val></DomainSettingFieldStruct></fields>"));
				string reply = "";
				for (int i = 0; i < 40 && !reply.StartsWith(on == "true" ? "250" : "550"); i++, System.Threading.Thread.Sleep(250))
					using (LineClient client = new LineClient(web.Service.Smtp))
					{
						client.ReadLine();
						client.Send("HELO client.test");
						client.Send("MAIL FROM:<someone@remote.test>");
						reply = client.Send("RCPT TO:<nobody@" + ServiceFixture.Domain + ">");
						client.Send("QUIT");
					}
				Assert.StartsWith(on == "true" ? "250" : "550", reply);
			}
		}

		/// <summary>
		/// svcServerAdmin's SetRequestedSystemSettings renames the system administrator and gives a password holding
		/// '=' in one call: the new name signs in with the whole new password. admin/admin is put back after.
		/// </summary>
		[Fact]
		public void SystemSettingsChangeAdministratorNameAndPassword()
		{
			string reply = Soap(web, "svcServerAdmin", "SetRequestedSystemSettings", "<AuthUserName>admin</AuthUserName><AuthPassword>admin</AuthPassword>"
				+ "<newSettings><string>adminusername=root</string><string>adminpassword=Pw=2root</string></newSettings>");
			try
			{
				Assert.Contains("<Result>true</Result>", reply);
				reply = Soap(web, "svcDomainAdmin", "GetAllDomains", "<AuthUserName>root</AuthUserName><AuthPassword>Pw=2root</AuthPassword>");
				Assert.True(reply.Contains("<Result>true</Result>"), reply);
			}
			finally
			{
				foreach (string login in new string[] { "<AuthUserName>root</AuthUserName><AuthPassword>Pw=2root</AuthPassword>", "<AuthUserName>admin</AuthUserName><AuthPassword>Pw</AuthPassword>" })
					Soap(web, "svcServerAdmin", "SetRequestedSystemSettings", login + "<newSettings><string>adminusername=admin</string><string>adminpassword=admin</string></newSettings>");
			}
			Assert.Contains("<Result>true</Result>", Soap(web, "svcDomainAdmin", "GetAllDomains", "<AuthUserName>admin</AuthUserName><AuthPassword>admin</AuthPassword>"));
		}

		/// <summary>
		/// svcDomainAdmin reads back a domain's autoresponderrestriction as SetRequestedDomainSettings was given it.
		/// </summary>
		[Fact]
		public void DomainSettingsReadAutoResponderRestrictionAsSet()
		{
			string auth = "<AuthUserName>admin</AuthUserName><AuthPassword>admin</AuthPassword><DomainName>" + ServiceFixture.Domain + "</DomainName>";
			foreach (string restricted in new string[] { "True", "False" })
			{
				Assert.Contains("<Result>true</Result>", Soap(web, "svcDomainAdmin", "SetRequestedDomainSettings", auth
					+ "<newSettings><string>autoresponderrestriction=" + restricted + "</string></newSettings>"));
				Assert.Contains("<string>autoresponderrestriction=" + restricted + "</string>", Soap(web, "svcDomainAdmin", "GetRequestedDomainSettings", auth
					+ "<requestedSettings><string>autoresponderrestriction</string></requestedSettings>"));
			}
		}

		/// <summary>
		/// svcMailListAdmin takes back a list's whocanpost as GetRequestedListSettings wrote it: a list anyone may post
		/// to stays so when a client writes the value it read.
		/// </summary>
		[Fact]
		public void ListSettingsTakeWhoCanPostAsRead()
		{
			string auth = "<AuthUserName>admin</AuthUserName><AuthPassword>admin</AuthPassword><DomainName>" + ServiceFixture.Domain + "</DomainName><ListName>open</ListName>";
			Assert.Contains("<Result>true</Result>", Soap(web, "svcMailListAdmin", "AddList", auth + "<Moderator>ann</Moderator><Description>Open</Description>"));
			Assert.Contains("<Result>true</Result>", Soap(web, "svcMailListAdmin", "SetRequestedListSettings", auth + "<newSettings><string>whocanpost=anyone</string></newSettings>"));
			string read = Regex.Match(Soap(web, "svcMailListAdmin", "GetRequestedListSettings", auth + "<requestedSettings><string>whocanpost</string></requestedSettings>"), "whocanpost=[^<]*").Value;
			Assert.Contains("<Result>true</Result>", Soap(web, "svcMailListAdmin", "SetRequestedListSettings", auth + "<newSettings><string>" + read + "</string></newSettings>"));
			Assert.Equal(MailListPostOptions.Anyone, RemoteMail.GetMailListMainSettings(web.Service.Admin.sessionStr, "open@" + ServiceFixture.Domain).postingPermissions);
		}

		/// <summary>
		/// svcMailListAdmin's RemoveSubscriber takes out an address that SetSubscriberList was given twice, in two
		/// cases, and writes back the others alone.
		/// </summary>
		[Fact]
		public void SubscriberListedTwiceInTwoCasesIsRemoved()
		{
			string auth = "<AuthUserName>admin</AuthUserName><AuthPassword>admin</AuthPassword><DomainName>" + ServiceFixture.Domain + "</DomainName><ListName>twice</ListName>";
			Assert.Contains("<Result>true</Result>", Soap(web, "svcMailListAdmin", "AddList", auth + "<Moderator>ann</Moderator><Description>Twice</Description>"));
			Assert.Contains("<Result>true</Result>", Soap(web, "svcMailListAdmin", "SetSubscriberList", auth + "<Subscribers><string>Dee@far.test</string><string>dee@far.test</string><string>eve@far.test</string></Subscribers>"));
			Assert.Contains("<Result>true</Result>", Soap(web, "svcMailListAdmin", "RemoveSubscriber", auth + "<Subscriber>dee@far.test</Subscriber>"));
			Assert.Equal(new string[] { "eve@far.test" }, RemoteMail.GetMailListSubscribers(web.Service.Admin.sessionStr, "twice@" + ServiceFixture.Domain));
		}

		/// <summary>
		/// An activation asked for through svcProductInfo goes to the licence server's stand-in, which refuses the key;
		/// the program stays unlicensed: the service holds no activation string and the licence is not activated.
		/// </summary>
		[Fact]
		public void ActivationRefusedProgramStaysUnlicensed()
		{
			string auth = "<AuthUserName>admin</AuthUserName><AuthPassword>admin</AuthPassword>";
			Assert.Contains("<Result>true</Result>", Soap(web, "svcProductInfo", "SetLicenseKey", auth + "<Key>A1B2C3-D4E5F6-A1B2C3-D4E5F6-A1B2C3-D4E5F6</Key>"));
			string reply = Soap(web, "svcProductInfo", "ActivateLicenseKey", auth + "<AccountEmailAddress>admin@example.com</AccountEmailAddress><AccountPassword>pw</AccountPassword>");
			Assert.True(reply.Contains("<ResultCode>13</ResultCode>"), reply);

			LicenseData licence = RemoteServers.GetLicenseInfo();
			Assert.Equal("", licence.activationString);
			Assert.False(new EvbeDex.Licensing.License(licence.activationString).IsActivated);
		}

		/// <summary>
		/// A SyncML device signs in as ann (basic credentials in the header) and asks for a slow sync of her contacts
		/// (./card): Sync/Default.aspx answers with the sign-in accepted (212), the alert taken and her stored contact sent.
		/// </summary>
		[Fact]
		public void SyncMLRequestForContactsAnswered()
		{
			UserData ann = ServiceFixture.Login("ann@" + ServiceFixture.Domain, "pw1");
			ContactData contact = new ContactData();
			contact.DisplayAs = "Carl Stone";
			contact.FirstName = "Carl";
			contact.LastName = "Stone";
			contact.email = "carl@example.com";
			RemoteMail.AddContactToAddressBook(ann.sessionStr, "ann@" + ServiceFixture.Domain, contact);

			string cred = Convert.ToBase64String(Encoding.UTF8.GetBytes("ann@" + ServiceFixture.Domain + ":pw1"));
			string request = "<?xml version=\"1.0\" encoding=\"UTF-8\"?><SyncML xmlns=\"SYNCML:SYNCML1.1\"><SyncHdr><VerDTD>1.1</VerDTD><VerProto>SyncML/1.1</VerProto>"
				+ "<SessionID>1</SessionID><MsgID>1</MsgID><Target><LocURI>" + web.Url + "Sync/Default.aspx</LocURI></Target><Source><LocURI>IMEI:0001</LocURI></Source>"
				+ "<Cred><Meta><Format xmlns=\"syncml:metinf\">b64</Format><Type xmlns=\"syncml:metinf\">syncml:auth-basic</Type></Meta><Data>" + cred + "</Data></Cred></SyncHdr>"
				+ "<SyncBody><Alert><CmdID>1</CmdID><Data>201</Data><Item><Target><LocURI>./card</LocURI></Target><Source><LocURI>./contacts</LocURI></Source>"
				+ "<Meta><Anchor xmlns=\"syncml:metinf\"><Last>0</Last><Next>1</Next></Anchor></Meta></Item></Alert>"
				+ "<Sync><CmdID>2</CmdID><Target><LocURI>./card</LocURI></Target><Source><LocURI>./contacts</LocURI></Source></Sync><Final/></SyncBody></SyncML>";
			WebClient client = new WebClient();
			client.Headers["Content-Type"] = "application/vnd.syncml+xml";
			string reply = Encoding.UTF8.GetString(client.UploadData(web.Url + "Sync/Default.aspx", Encoding.UTF8.GetBytes(request)));

			Assert.True(reply.Contains("<Cmd>SyncHdr</Cmd>") && reply.Contains("<Data>212</Data>"), reply);
			Assert.Contains("<Cmd>Alert</Cmd>", reply);
			// her contact goes out as an Add of its vCard (base64), under the contact's id
			Assert.Contains("<Add>", reply);
			Assert.Contains("<LocURI>" + contact.guid + "</LocURI>", reply);
		}

		/// <summary>
		/// A SyncML device signs in as a user whose password holds a colon: the basic credentials split at the
		/// first colon only, so the sign-in is accepted (212).
		/// </summary>
		[Fact]
		public void SyncMLSignInWithColonInPasswordAccepted()
		{
			if (ServiceFixture.Login("cole@" + ServiceFixture.Domain, "pw:1") == null)
				RemoteMail.AddUser(web.Service.Admin.sessionStr, ServiceFixture.Domain, new UserData(new SecurityFlagsData(), "Cole Reed", "cole", ServiceFixture.Domain, "pw:1"));

			string cred = Convert.ToBase64String(Encoding.UTF8.GetBytes("cole@" + ServiceFixture.Domain + ":pw:1"));
			string request = "<?xml version=\"1.0\" encoding=\"UTF-8\"?><SyncML xmlns=\"SYNCML:SYNCML1.1\"><SyncHdr><VerDTD>1.1</VerDTD><VerProto>SyncML/1.1</VerProto>"
				+ "<SessionID>1</SessionID><MsgID>1</MsgID><Target><LocURI>" + web.Url + "Sync/Default.aspx</LocURI></Target><Source><LocURI>IMEI:0002</LocURI></Source>"
				+ "<Cred><Meta><Format xmlns=\"syncml:metinf\">b64</Format><Type xmlns=\"syncml:metinf\">syncml:auth-basic</Type></Meta><Data>" + cred + "</Data></Cred></SyncHdr>"
				+ "<SyncBody><Final/></SyncBody></SyncML>";
			WebClient client = new WebClient();
			client.Headers["Content-Type"] = "application/vnd.syncml+xml";
			string reply = Encoding.UTF8.GetString(client.UploadData(web.Url + "Sync/Default.aspx", Encoding.UTF8.GetBytes(request)));

			Assert.True(reply.Contains("<Cmd>SyncHdr</Cmd>") && reply.Contains("<Data>212</Data>"), reply);
		}

		/// <summary>
		/// The system administrator, signed in over HTTP, sees on the spool page a message waiting for its outside
		/// host (the gateway's host does not answer) and opens its preview, lowers the largest message size on the
		/// protocol settings page and black-lists 127.0.0.1 for SMTP: the SMTP server then refuses a larger message
		/// and then the address.
		/// </summary>
		[Fact]
		public void SystemAdministratorSettingsReachSmtpAndSpoolListsWaitingMessage()
		{
			Gateway gateway = RemoteMail.GetGatewayList(web.Service.Admin.sessionStr)[0];
			gateway.address = "127.0.0.1:" + TcpServerTests.FreePort();
			RemoteMail.UpdateGateway(web.Service.Admin.sessionStr, gateway);
			using (LineClient client = new LineClient(web.Service.Smtp))
			{
				client.ReadLine();
				client.Send("EHLO client.test");
				client.ReadUntil("250 ");
				Assert.StartsWith("334", client.Send("AUTH LOGIN"));
				Assert.StartsWith("334", client.Send(Convert.ToBase64String(Encoding.ASCII.GetBytes("ann@" + ServiceFixture.Domain))));
				Assert.StartsWith("235", client.Send(Convert.ToBase64String(Encoding.ASCII.GetBytes("pw1"))));
				Assert.StartsWith("250", client.Send("MAIL FROM:<ann@" + ServiceFixture.Domain + ">"));
				Assert.StartsWith("250", client.Send("RCPT TO:<waiting@remote.test>"));
				Assert.StartsWith("354", client.Send("DATA"));
				client.Write("Subject: waiting\r\n\r\nhello\r\n.\r\n");
				Assert.StartsWith("250", client.ReadLine());
			}

			Browser admin = new Browser(web).LogIn("admin", "admin");
			// a row of the spool grid: ann's message, not yet delivered to its one recipient, waiting
			string row = "<tr class=\"GridRow\"[^\n]*<td>ann@" + ServiceFixture.Domain + "</td><td>[^<]*</td><td>0 / 1</td>[^\n]*Waiting";
			for (int i = 0; i < 30 && !System.Text.RegularExpressions.Regex.IsMatch(admin.Get("SystemAdmin/frmSpool.aspx"), row); i++)
				System.Threading.Thread.Sleep(500);
			Assert.Matches(row, admin.Page);
			// the row opens the spooled message's preview
			string preview = WebUtility.HtmlDecode(System.Text.RegularExpressions.Regex.Match(admin.Page, "OpenMessage\\(&#39;/([^&]*&amp;[^&]*)&#39;").Groups[1].Value);
			Assert.Contains("hello", admin.Get(preview));

			admin.Get("SystemAdmin/frmProtocolSettings.aspx");
			NameValueCollection form = WebDomainAdminTests.Fields(admin.Page);
			form["ctl00$MPH$txtMaxIncomingMessageSizeInMB"] = "1";
			admin.PostBack("ctl00$MPH$SaveTextImageButton", form);
			Assert.DoesNotContain("TipTextFailure", admin.Page);
			using (LineClient client = new LineClient(web.Service.Smtp))
			{
				client.ReadLine();
				client.Send("EHLO client.test");
				client.ReadUntil("250 ");
				Assert.StartsWith("552", client.Send("MAIL FROM:<someone@remote.test> SIZE=2000000"));
			}

			admin.Get("SystemAdmin/frmBlacklistAdd.aspx?add=blacklist");
			form = WebDomainAdminTests.Fields(admin.Page);
			form["ctl00$MPH$AddIPAddress"] = "127.0.0.1";
			form["ctl00$MPH$AddSMTPBox"] = "on";
			admin.PostBack("ctl00$MPH$SaveTextImageButton", form);
			Assert.True(admin.Address.Contains("frmBlacklist.aspx") && admin.Page.Contains("127.0.0.1"), admin.Page);
			using (LineClient client = new LineClient(web.Service.Smtp))
			{
				client.ReadLine();
				string reply;
				try { reply = client.Send("EHLO client.test"); }
				catch (System.IO.IOException) { reply = null; }
				Assert.Null(reply);
			}
		}
		/// <summary>
		/// A domain's view link on the disk usage report (frmDomains with ImpersonateDomain and no page) signs the
		/// system administrator in as the domain's administrator and opens the application.
		/// </summary>
		[Fact]
		public void DiskUsageReportViewLinkOpensTheDomain()
		{
			RemoteMail.AddUser(web.Service.Admin.sessionStr, ServiceFixture.Domain, new UserData(new SecurityFlagsData(false, true), "Gil Head", "gil", ServiceFixture.Domain, "secret6"));
			Browser admin = new Browser(web).LogIn("admin", "admin");
			admin.Get("SystemAdmin/Reports/frmDiskUsageReport.aspx");
			Assert.Contains("../frmDomains.aspx?ImpersonateDomain=" + ServiceFixture.Domain, admin.PostBack("ctl00$MPH$GetReportButton", WebDomainAdminTests.Fields(admin.Page)));
			admin.Get("SystemAdmin/frmDomains.aspx?ImpersonateDomain=" + ServiceFixture.Domain);
			Assert.Contains("impersonating=true", admin.Address);
		}

		/// <summary>
		/// An email report stays when the system administrator opens a link from elsewhere that names it for deletion
		/// (no token of the session); the delete link of the email report list removes it.
		/// </summary>
		[Fact]
		public void EmailReportIsDeletedByTheListsLinkOnly()
		{
			EmailReport report = new EmailReport();
			report.id = Guid.NewGuid().ToString();
			report.name = "Weekly totals";
			report.sendTo = "ann@" + ServiceFixture.Domain;
			RemoteMail.AddEmailReport(web.Service.Admin.sessionStr, report);
			Browser admin = new Browser(web).LogIn("admin", "admin");
			string link = WebUtility.HtmlDecode(Regex.Match(admin.Get("SystemAdmin/Reports/frmEmailReports.aspx"), "frmEmailReports.aspx\\?del=" + report.id + "[^\"]*").Value);

			admin.Get("SystemAdmin/Reports/frmEmailReports.aspx?del=" + report.id);
			Assert.Contains(RemoteMail.GetEmailReports(web.Service.Admin.sessionStr), r => r.id == report.id);
			admin.Get("SystemAdmin/Reports/" + link);
			Assert.DoesNotContain(RemoteMail.GetEmailReports(web.Service.Admin.sessionStr), r => r.id == report.id);
		}

			/// <summary>
		/// Two messages sent by SMTP to ann are counted on the server statistics report that the system
		/// administrator's report menu opens: in the messages grid the since-start row (read live) and, once the
		/// service's six-second statistics frame has passed, the last-5-minutes row (delivered, local) grow by two.
		/// The system dashboard renders its tables; once the minute's frame is in the stat file, the message traffic
		/// report, exported from its page's export popup as CSV, counts them today, and the domain statistics count
		/// them with their bytes for svc.test; its space used grows after a later delivery.
		/// </summary>
		[Fact]
		public void ServerStatisticsReportCountsMessagesSent()
		{
			Browser admin = new Browser(web).LogIn("admin", "admin");
			int trafficBefore = ReceivedToday(admin);
			long domainBefore = long.Parse(DomainStatistics(admin)[4]);
			string before = MessageCounts(admin.Get("SystemAdmin/Reports/frmServerStatistics.aspx"));
			// its threads chart is served to the page's reader
			string chart = WebUtility.HtmlDecode(Regex.Match(admin.Page, "ThreadsChart\" src=\"/([^\"]*)\"").Groups[1].Value);
			Assert.StartsWith("TempResourceHandler.ashx?file=", chart);
			admin.Get(chart);
			for (int n = 0; n < 2; n++)
				Deliver("hello\r\n");
			// counts before: last 5 minutes delivered|local, since start delivered|local; each grows by two
			int[] b = Array.ConvertAll(before.Split('|'), int.Parse);
			string expected = (b[0] + 2) + "|" + (b[1] + 2) + "|" + (b[2] + 2) + "|" + (b[3] + 2);
			string after = before;
			for (int i = 0; i < 60 && after != expected; i++, System.Threading.Thread.Sleep(500))
				after = MessageCounts(admin.Get("SystemAdmin/Reports/frmServerStatistics.aspx"));
			Assert.Equal(expected, after);

			// the system dashboard shows its spam, greylisting and virus tables
			Assert.Contains("Greylisting", admin.Get("SystemAdmin/frmDashboardSystem.aspx"));

			// the message traffic report counts them today once the minute's frame is written (the minute after the one
			// that counts them: up to two minutes); the domain statistics count them and their bytes once they are delivered
			int traffic = trafficBefore;
			for (int i = 0; i < 80 && traffic < trafficBefore + 2; i++, System.Threading.Thread.Sleep(2000))
				traffic = ReceivedToday(admin);
			Assert.True(traffic >= trafficBefore + 2, trafficBefore + " -> " + traffic);
			string[] domain = DomainStatistics(admin);
			for (int i = 0; i < 30 && long.Parse(domain[4]) < domainBefore + 2; i++, System.Threading.Thread.Sleep(1000))
				domain = DomainStatistics(admin);
			Assert.True(long.Parse(domain[4]) >= domainBefore + 2, domainBefore + " -> " + domain[4]);
			Assert.NotEqual("0 KB", domain[2]);

			// a later delivery of 8 KB grows the domain's space used
			string space = domain[6];
			Deliver(new StringBuilder().Insert(0, new string('x', 78) + "\r\n", 100).ToString());
			for (int i = 0; i < 30 && KB(domain[6]) < KB(space) + 7; i++, System.Threading.Thread.Sleep(1000))
				domain = DomainStatistics(admin);
			Assert.True(KB(domain[6]) >= KB(space) + 7, space + " -> " + domain[6]);
		}

		/// <summary>
		/// On the message traffic report (the last 7 days) with its date fields shown, Get Report with the start date
		/// left empty says that the dates are not valid and keeps the report's 7 days.
		/// </summary>
		[Fact]
		public void ReportWithEmptyStartDateShowsErrorAndKeepsItsDays()
		{
			Browser admin = new Browser(web).LogIn("admin", "admin");
			admin.Get("Reports/frmViewReport.aspx?reportID=4E2C0A8B6D9F4C1E3A5B7D9F1C3E5A7B");
			admin.PostBack("ctl00$MPH$ReportOptions1$ShowDateRange", new NameValueCollection());
			NameValueCollection form = WebDomainAdminTests.Fields(admin.Page);
			form["ctl00$MPH$ReportOptions1$RadStartDate"] = "";
			admin.PostBack("ctl00$MPH$ReportOptions1$GenReportButton", form);
			Assert.Contains("TipTextFailure", admin.Page);
			Assert.Equal(7, Regex.Matches(admin.Page, "<td align=\"left\">[0-9]+[./-][0-9]+[./-][0-9]+</td>").Count);
		}

		private static long KB(string text)
		{
			return long.Parse(text.Split(' ')[0].Replace(",", ""));
		}

		/// <summary>
		/// Sends a message with that body to ann of the test domain over SMTP.
		/// </summary>
		private void Deliver(string body)
		{
			using (LineClient client = new LineClient(web.Service.Smtp))
			{
				client.ReadLine();
				client.Send("EHLO client.test");
				client.ReadUntil("250 ");
				Assert.StartsWith("250", client.Send("MAIL FROM:<someone@remote.test>"));
				Assert.StartsWith("250", client.Send("RCPT TO:<ann@" + ServiceFixture.Domain + ">"));
				Assert.StartsWith("354", client.Send("DATA"));
				client.Write("Subject: counted\r\n\r\n" + body + ".\r\n");
				Assert.StartsWith("250", client.ReadLine());
			}
		}

		/// <summary>
		/// The message traffic report (the last 7 days), exported as CSV on its page's export popup: the messages
		/// received on its last day, today.
		/// </summary>
		private static int ReceivedToday(Browser admin)
		{
			admin.Get("Reports/frmViewReport.aspx?reportID=4E2C0A8B6D9F4C1E3A5B7D9F1C3E5A7B");
			admin.Get("UserControls/Popups/frmExportReport.aspx?reportType=reportitem&reportID=4E2C0A8B6D9F4C1E3A5B7D9F1C3E5A7B");
			NameValueCollection form = new NameValueCollection();
			form["ExportList"] = "CSV";
			Assert.StartsWith("Message Traffic", admin.PostBack("ExportReportButton", form));
			Assert.Contains("Daily,MessagesReceived,MessagesSent", admin.Page);
			string[] lines = admin.Page.Replace("\r", "").Split('\n');
			return int.Parse(lines[Array.FindIndex(lines, l => l.StartsWith("Total")) - 1].Split(',')[1]);
		}

		/// <summary>
		/// The cells of svc.test's row on the domain statistics page after GetReport (the last week to today): rank,
		/// domain, bytes received, bytes sent, messages received, messages sent, space used.
		/// </summary>
		private static string[] DomainStatistics(Browser admin)
		{
			admin.Get("SystemAdmin/Reports/frmDomainStatistics.aspx");
			admin.PostBack("ctl00$MPH$GetReportButton", WebDomainAdminTests.Fields(admin.Page));
			Match row = Regex.Match(admin.Page, "<tr[^>]*>((?:(?!</tr>).)*>" + ServiceFixture.Domain + "<.*?)</tr>", RegexOptions.Singleline);
			Assert.True(row.Success, admin.Page);
			MatchCollection cells = Regex.Matches(row.Groups[1].Value, "<td[^>]*>(.*?)</td>", RegexOptions.Singleline);
			string[] text = new string[cells.Count];
			for (int i = 0; i < cells.Count; i++)
				text[i] = Regex.Replace(cells[i].Groups[1].Value, "<[^>]*>", "").Trim();
			return text;
		}

		/// <summary>
		/// From the report's messages grid: delivered and local counts of the last-5-minutes row and of the
		/// since-start row, as "d5|l5|d|l".
		/// </summary>
		private static string MessageCounts(string page)
		{
			string grid = page.Substring(page.IndexOf("HoverGridMessages"));
			grid = grid.Substring(0, grid.IndexOf("</table>"));
			MatchCollection rows = Regex.Matches(grid, "<tr[^>]*>(.*?)</tr>", RegexOptions.Singleline);
			string counts = "";
			foreach (Match row in new Match[] { rows[1], rows[rows.Count - 1] })
			{
				MatchCollection cells = Regex.Matches(row.Groups[1].Value, "<td[^>]*>(.*?)</td>", RegexOptions.Singleline);
				counts += (counts == "" ? "" : "|") + cells[1].Groups[1].Value.Replace(",", "") + "|" + cells[2].Groups[1].Value.Replace(",", "");
			}
			return counts;
		}
	}
}
