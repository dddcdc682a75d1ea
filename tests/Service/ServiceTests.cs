using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using EvbeDex.Common;
using EvbeDex.ZallaLio.Remoting;
using Tests.Relay;
using Tests.Tcp;
using Xunit;

namespace Tests.Service
{
	/// <summary>
	/// The mail service as README starts it (mono EvbeDex.ZallaLio.exe, ZALLALIO_DATA on a fresh folder),
	/// remoting on TCP 17001. The system administrator (admin/admin on a fresh folder) adds the domain
	/// svc.test on 127.0.0.1 with free SMTP, POP3, IMAP and LDAP ports, its user ann, and a gateway to
	/// a mail host on 127.0.0.1 for outside domains. The end of its standard input stops it.
	/// </summary>
	public class ServiceFixture : IDisposable
	{
		public const string Domain = "svc.test";
		public int Smtp = TcpServerTests.FreePort(), Pop = TcpServerTests.FreePort(), Imap = TcpServerTests.FreePort(), Ldap = TcpServerTests.FreePort();
		public List<string> HostLog = new List<string>();
		public StringBuilder HostData = new StringBuilder();
		public UserData Admin;
		private Process service;
		private TcpListener mailHost;
		private string folder = Path.Combine(Path.GetTempPath(), "svc-" + Guid.NewGuid().ToString("N"));

		public ServiceFixture()
		{
			string root = AppDomain.CurrentDomain.BaseDirectory;
			while (!File.Exists(Path.Combine(root, "ZallaLio.sln")))
				root = Path.GetDirectoryName(root.TrimEnd('/'));
			// Remoting's port is fixed: another service already on it would answer in this one's place.
			System.Net.Sockets.TcpListener probe = new System.Net.Sockets.TcpListener(System.Net.IPAddress.Loopback, 17001);
			probe.Start();
			probe.Stop();
			ProcessStartInfo psi = new ProcessStartInfo("mono", "\"" + Path.Combine(root, "EvbeDex.ZallaLio/bin/EvbeDex.ZallaLio.exe") + "\"");
			psi.UseShellExecute = false;
			psi.RedirectStandardInput = true;
			psi.EnvironmentVariables["ZALLALIO_DATA"] = folder;
			psi.EnvironmentVariables["MONO_IOMAP"] = "all";
			// The email reports' definitions, copied into the data folder as README says.
			Directory.CreateDirectory(folder);
			Process.Start("cp", "-r \"" + Path.Combine(root, "EvbeDex.ZallaLio/bin/Service/Reports") + "\" \"" + folder + "\"").WaitForExit();
			int hostPort = SmtpClientTests.StartMailHost(HostLog, HostData, out mailHost);
			service = Process.Start(psi);
			try
			{
				Prepare(hostPort);
			}
			catch
			{
				Dispose();
				throw;
			}
		}

		private void Prepare(int hostPort)
		{
			for (int i = 0; Admin == null; i++)
			{
				try { Admin = Login("admin", "admin"); }
				catch (Exception) { if (i > 120) throw; Thread.Sleep(500); }
			}
			RemoteMail.AddDomain(Admin.sessionStr, new DomainData(Domain, Path.Combine(folder, "Domains", Domain)));
			DomainSettingsData settings = RemoteMail.GetDomainSettings(Admin.sessionStr, Domain);
			settings.serverIP = "127.0.0.1";
			settings.smtpPort = Smtp;
			settings.popPort = Pop;
			settings.imapPort = Imap;
			settings.LDAP_Port = Ldap;
			RemoteMail.SetDomainSettings(Admin.sessionStr, Domain, settings);
			RemoteMail.AddUser(Admin.sessionStr, Domain, new UserData(new SecurityFlagsData(), "Ann Lee", "ann", Domain, "pw1"));

			// Delivery waits the relay interval (15 s fresh) before a new message's checks.
			GlobalMailSettingsData global = RemoteMail.GetGlobalMailSettings(Admin.sessionStr);
			global.relayInterval = 1000;
			RemoteMail.SetGlobalMailSettings(Admin.sessionStr, global);

			Gateway gateway = new Gateway();
			gateway.guid = Guid.NewGuid().ToString();
			gateway.address = "127.0.0.1:" + hostPort;
			RemoteMail.AddGateway(Admin.sessionStr, gateway);
		}

		/// <summary>
		/// A remoting login as the web does it: name and password sent encoded with the session key.
		/// </summary>
		public static UserData Login(string name, string password)
		{
			string sessionStr = RemoteMail.InitializeSession();
			string key = "";
			foreach (byte b in Convert.FromBase64String(sessionStr))
				key += (char)b;
			CryptographyHelper crypto = new CryptographyHelper(CryptographyHelper.HelperModes.SymmetricalReEncoding);
			Random keyRand = new Random(key.GetHashCode());
			crypto.SetKey(ref keyRand);
			byte[] n = crypto.Encode(StringConverter.StringToBytes(name));
			crypto = new CryptographyHelper(CryptographyHelper.HelperModes.SymmetricalReEncoding);
			keyRand = new Random(key.GetHashCode());
			crypto.SetKey(ref keyRand);
			UserData user = RemoteMail.Login(sessionStr, n, crypto.Encode(StringConverter.StringToBytes(password)));
			return user == UserData.Empty ? null : user;
		}

		public void Dispose()
		{
			mailHost.Stop();
			service.StandardInput.Close();
			if (!service.WaitForExit(30000))
				service.Kill();
			try { Directory.Delete(folder, true); } catch { }
		}
	}

	public class ServiceTests : IClassFixture<ServiceFixture>
	{
		private ServiceFixture service;

		public ServiceTests(ServiceFixture service)
		{
			this.service = service;
		}

		private void SendMessage(string from, string to, string subject, bool authenticate)
		{
			using (LineClient client = new LineClient(service.Smtp))
			{
				Assert.StartsWith("220 ", client.ReadLine());
				Assert.StartsWith("250", client.Send("EHLO client.test") + client.ReadUntil("250 "));
				if (authenticate)
				{
					Assert.StartsWith("334", client.Send("AUTH LOGIN"));
					Assert.StartsWith("334", client.Send(Convert.ToBase64String(Encoding.ASCII.GetBytes("ann@" + ServiceFixture.Domain))));
					Assert.StartsWith("235", client.Send(Convert.ToBase64String(Encoding.ASCII.GetBytes("pw1"))));
				}
				Assert.StartsWith("250", client.Send("MAIL FROM:<" + from + ">"));
				Assert.StartsWith("250", client.Send("RCPT TO:<" + to + ">"));
				Assert.StartsWith("354", client.Send("DATA"));
				client.Write("From: " + from + "\r\nTo: " + to + "\r\nSubject: " + subject + "\r\n\r\nhello\r\n.\r\n");
				Assert.StartsWith("250", client.ReadLine());
				client.Send("QUIT");
			}
		}

		/// <summary>
		/// Waits until the user's Inbox, read over POP3, holds the subject; gives its text.
		/// </summary>
		private string WaitForPop3(string subject)
		{
			for (int i = 0; i < 60; i++)
			{
				using (LineClient client = new LineClient(service.Pop))
				{
					client.ReadLine();
					client.Send("USER ann@" + ServiceFixture.Domain);
					Assert.StartsWith("+OK", client.Send("PASS pw1"));
					int count = int.Parse(client.Send("STAT").Split(' ')[1]);
					for (int n = 1; n <= count; n++)
					{
						client.Send("RETR " + n);
						string text = client.ReadUntil(".");
						if (text.Contains("Subject: " + subject))
							return text;
					}
					client.Send("QUIT");
				}
				Thread.Sleep(500);
			}
			return "";
		}

		[Fact]
		public void SmtpMessageForALocalUserIsDeliveredAndReadOverPop3AndImap()
		{
			string subject = "local " + Guid.NewGuid().ToString("N");
			SendMessage("someone@remote.test", "ann@" + ServiceFixture.Domain, subject, false);
			Assert.Contains("hello", WaitForPop3(subject));

			using (LineClient client = new LineClient(service.Imap))
			{
				client.ReadLine();
				Assert.StartsWith("a1 OK", client.Send("a1 LOGIN ann@" + ServiceFixture.Domain + " pw1"));
				Assert.Contains("a2 OK", client.Send("a2 SELECT INBOX") + client.ReadUntil("a2 "));
				string search = client.Send("a3 SEARCH SUBJECT \"" + subject + "\"");
				client.ReadUntil("a3 ");
				string uid = search.Split(' ')[2].Trim();
				Assert.Contains("Subject: " + subject, client.Send("a4 FETCH " + uid + " BODY[HEADER]") + client.ReadUntil("a4 "));
				client.Send("a5 LOGOUT");
			}
		}

		[Fact]
		public void AuthenticatedMessageForAnOutsideDomainIsHandedToItsMailHost()
		{
			string subject = "relay " + Guid.NewGuid().ToString("N");
			SendMessage("ann@" + ServiceFixture.Domain, "carol@remote.test", subject, true);
			for (int i = 0; i < 60 && !service.HostData.ToString().Contains(subject); i++)
				Thread.Sleep(500);
			Assert.Contains("Subject: " + subject, service.HostData.ToString());
			Assert.Contains("RCPT TO:<carol@remote.test>", service.HostLog);
		}

		[Fact]
		public void LdapBindsTheUserAndFindsHerInTheAddressBook()
		{
			using (TcpClient client = new TcpClient("127.0.0.1", service.Ldap))
			{
				NetworkStream stream = client.GetStream();
				byte[] bind = LdapServerTests.Tlv(0x30, LdapServerTests.Int(1), LdapServerTests.Tlv(0x60, LdapServerTests.Int(3), LdapServerTests.Str("ann@" + ServiceFixture.Domain), LdapServerTests.Str("pw1", 0x80)));
				stream.Write(bind, 0, bind.Length);
				Assert.Equal(0, LdapServerTests.ResultCode(LdapServerTests.ReadUntil(stream, TcpServerLib.LDAP.LdapApplication.BindResponse)[0]));
				byte[] search = LdapServerTests.Tlv(0x30, LdapServerTests.Int(2), LdapServerTests.Tlv(0x63, LdapServerTests.Str("dc=" + ServiceFixture.Domain), LdapServerTests.Int(2, 0x0A), LdapServerTests.Int(0, 0x0A), LdapServerTests.Int(0), LdapServerTests.Int(0), LdapServerTests.Int(0, 0x01),
					LdapServerTests.Tlv(0xA4, LdapServerTests.Str("cn"), LdapServerTests.Tlv(0x30, LdapServerTests.Str("an", 0x80))), LdapServerTests.Tlv(0x30, LdapServerTests.Str("mail"))));
				stream.Write(search, 0, search.Length);
				var found = LdapServerTests.ReadUntil(stream, TcpServerLib.LDAP.LdapApplication.SearchResultDone);
				Assert.Contains("ann@" + ServiceFixture.Domain, Encoding.UTF8.GetString(found[0].Content));
			}
		}

		[Fact]
		public void RemoteMailUserLogsInListsFoldersAndReadsTheMessage()
		{
			string subject = "remoting " + Guid.NewGuid().ToString("N");
			SendMessage("someone@remote.test", "ann@" + ServiceFixture.Domain, subject, false);
			WaitForPop3(subject);

			UserData ann = ServiceFixture.Login("ann@" + ServiceFixture.Domain, "pw1");
			Assert.NotNull(ann);
			Assert.Null(ServiceFixture.Login("ann@" + ServiceFixture.Domain, "wrong"));
			Assert.Contains(RemoteMail.ListFolders(ann.sessionStr, "ann@" + ServiceFixture.Domain, true), f => f.Name.ToLowerInvariant() == "inbox");
			MessageListing listing = RemoteMail.GetMessageList(ann.sessionStr, "ann@" + ServiceFixture.Domain, "Inbox");
			MessageInfo info = Array.Find(listing.MessageInfoList, m => m.Subject == subject);
			Assert.NotNull(info);
			MessageData message = RemoteMail.GetMessage(ann.sessionStr, "ann@" + ServiceFixture.Domain, "Inbox", info.Uid);
			Assert.Equal(subject, message.subject);
		}

		/// <summary>
		/// A user's session reaches her own notes, not another user's: ann's session asking for a second user's
		/// notes, or adding one to them, is refused; the system administrator's reads them.
		/// </summary>
		[Fact]
		public void UserSessionReachesHerOwnNotesNotAnotherUsers()
		{
			string ann = "ann@" + ServiceFixture.Domain, bob = "bob@" + ServiceFixture.Domain;
			RemoteMail.AddUser(service.Admin.sessionStr, ServiceFixture.Domain, new UserData(new SecurityFlagsData(), "Bob Ray", "bob", ServiceFixture.Domain, "pw2"));
			UserData annData = ServiceFixture.Login(ann, "pw1");
			NoteData note = new NoteData();
			note.text = "ann's note";
			RemoteMail.AddNote(annData.sessionStr, ann, note);
			Assert.Contains(RemoteMail.GetNotes(annData.sessionStr, ann), n => n.guid == note.guid);
			Assert.ThrowsAny<Exception>(() => RemoteMail.GetNotes(annData.sessionStr, bob));
			Assert.ThrowsAny<Exception>(() => RemoteMail.AddNote(annData.sessionStr, bob, new NoteData()));
			Assert.Empty(RemoteMail.GetNotes(service.Admin.sessionStr, bob));
		}

		/// <summary>
		/// ann's address book saved whole with a contact group keeps the group with its contact; a save without
		/// groups (the web's contact deletion reads them first, an older client sends none) keeps the stored ones.
		/// </summary>
		[Fact]
		public void AddressBookSavedWithItsGroupsKeepsThem()
		{
			string ann = "ann@" + ServiceFixture.Domain;
			UserData annData = ServiceFixture.Login(ann, "pw1");
			ContactData contact = new ContactData();
			contact.DisplayAs = "Dee Long";
			contact.email = "dee@far.test";
			ContactGroupData group = new ContactGroupData();
			group.Name = "Friends";
			group.AddContact(contact);
			ContactData[] contacts;
			ContactGroupData[] groups;
			ContactGroupData favorites;
			RemoteMail.SetAddressBook(annData.sessionStr, ann, new ContactData[] { contact }, new ContactGroupData[] { group }, null);
			RemoteMail.GetAddressBook(annData.sessionStr, ann, out contacts, out groups, out favorites);
			Assert.Equal(new string[] { contact.guid }, Array.Find(groups, g => g.Name == "Friends").ContactIDs);
			RemoteMail.SetAddressBook(annData.sessionStr, ann, contacts, null, null);
			RemoteMail.GetAddressBook(annData.sessionStr, ann, out contacts, out groups, out favorites);
			Assert.Contains(groups, g => g.ID == group.ID);
		}

		/// <summary>
		/// The system administrator's email report of the message traffic report (a trend of the server's own
		/// statistics), sent now, reaches ann with the report.
		/// </summary>
		[Fact]
		public void SystemEmailReportOfMessageTrafficIsSent()
		{
			CustomReport custom = new CustomReport();
			custom.id = Guid.NewGuid().ToString("N");
			custom.name = "Traffic";
			custom.defaultDateRange = "Today";
			CustomReportItem item = new CustomReportItem();
			item.id = "item1";
			item.idReport = "4E2C0A8B6D9F4C1E3A5B7D9F1C3E5A7B";
			item.groupBy = "Daily";
			item.chartType = "None";
			custom.reportItems = new CustomReportItem[] { item };
			RemoteServers.AddCustomReport(service.Admin.sessionStr, custom);
			EmailReport report = new EmailReport();
			report.id = Guid.NewGuid().ToString("N");
			report.idReport = custom.id;
			report.sendTo = "ann@" + ServiceFixture.Domain;
			report.emailFormat = "1";
			report.subject = "Traffic " + report.id;
			RemoteMail.AddEmailReport(service.Admin.sessionStr, report);

			RemoteMail.SendEmailReport(service.Admin.sessionStr, report.id);
			string text = WaitForPop3(report.subject);
			string body = Encoding.UTF8.GetString(Convert.FromBase64String(text.Substring(text.IndexOf("\n\n") + 2).TrimEnd('.', '\n').Replace("\n", "")));
			Assert.Contains("Message Traffic\nDaily\tMessagesReceived", body);
		}

		/// <summary>
		/// The user import's directory read, as the web's ImportUsers page calls it, against the Active Directory
		/// stand-in (stubs/ActiveDirectory, Debian's slapd) started on a free port with two users added by ldapadd.
		/// </summary>
		[Fact]
		public void ActiveDirectoryUsersAreListedFromTheDirectoryStandIn()
		{
			int port = TcpServerTests.FreePort();
			string folder = Path.Combine(Path.GetTempPath(), "ad-" + Guid.NewGuid().ToString("N")), ldif = folder + ".ldif";
			File.WriteAllText(ldif, "dn: cn=Carl Jones,cn=Users,dc=example,dc=test\nobjectClass: user\nobjectCategory: person\nsAMAccountName: carl\ncn: Carl Jones\nsn: Jones\ndisplayName: Carl Jones\n\n"
				+ "dn: cn=Dana Smith,cn=Users,dc=example,dc=test\nobjectClass: user\nobjectCategory: person\nsAMAccountName: dana\ncn: Dana Smith\nsn: Smith\ndisplayName: Dana Smith\n");
			Process.Start(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "../../stubs/ActiveDirectory/start"), "example.test " + port + " " + folder + " secret").WaitForExit();
			try
			{
				Process.Start("ldapadd", "-x -H ldap://127.0.0.1:" + port + " -D cn=admin,dc=example,dc=test -w secret -f " + ldif).WaitForExit();
				ContactData[] users = RemoteMail.GetActiveDirectoryUsers(service.Admin.sessionStr, "LDAP://127.0.0.1:" + port + "/CN=Users,DC=example,DC=test", false);
				Assert.Equal(new string[] { "carl Carl Jones", "dana Dana Smith" }, Array.ConvertAll(users, u => u.Username + " " + u.DisplayAs).OrderBy(s => s));
			}
			finally
			{
				if (File.Exists(Path.Combine(folder, "slapd.pid")))
					Process.Start("kill", File.ReadAllText(Path.Combine(folder, "slapd.pid")).Trim()).WaitForExit();
				File.Delete(ldif);
				try { Directory.Delete(folder, true); } catch { }
			}
		}

		/// <summary>
		/// The LDAP group and directory calls, like every other remoting call, refuse a caller without a valid
		/// session and change nothing; the system administrator's session reaches them.
		/// </summary>
		[Fact]
		public void LdapCallsWithoutASessionAreRefusedAndChangeNothing()
		{
			string[] domains = { ServiceFixture.Domain };
			RemoteMail.LDAP_AddGroup(service.Admin.sessionStr, new LDAP_Group(null, "kept", "pw", domains, ""));
			string kept = Array.Find(RemoteMail.LDAP_GetGroups(service.Admin.sessionStr, ServiceFixture.Domain), g => g.Name == "kept").ID;
			bool anonymous = RemoteMail.LDAP_IsAnonymousAccessEnabled(service.Admin.sessionStr);
			string[] defaults = RemoteMail.LDAP_GetDefaultGroupDomains(service.Admin.sessionStr);

			Assert.Throws<SessionTimeOutException>(() => RemoteMail.LDAP_AddGroup("bogus", new LDAP_Group(null, "added", "pw", domains, "")));
			Assert.Throws<SessionTimeOutException>(() => RemoteMail.LDAP_DeleteGroup("bogus", kept));
			Assert.Throws<SessionTimeOutException>(() => RemoteMail.LDAP_SetAnonymousAccess("bogus", !anonymous));
			Assert.Throws<SessionTimeOutException>(() => RemoteMail.LDAP_UpdateDefaultGroupDomains("bogus", new string[] { "other.test" }));
			Assert.Throws<SessionTimeOutException>(() => RemoteMail.LDAP_GetGroups("bogus", ServiceFixture.Domain));
			Assert.Throws<SessionTimeOutException>(() => RemoteMail.GetActiveDirectoryUsers("bogus", "LDAP://127.0.0.1:1/CN=Users,DC=example,DC=test", true));

			Assert.False(RemoteMail.LDAP_DoesGroupExist(service.Admin.sessionStr, "added"));
			Assert.NotNull(RemoteMail.LDAP_GetGroup(service.Admin.sessionStr, kept));
			Assert.Equal(anonymous, RemoteMail.LDAP_IsAnonymousAccessEnabled(service.Admin.sessionStr));
			Assert.Equal(defaults, RemoteMail.LDAP_GetDefaultGroupDomains(service.Admin.sessionStr));
			RemoteMail.LDAP_DeleteGroup(service.Admin.sessionStr, kept);
			Assert.False(RemoteMail.LDAP_DoesGroupExist(service.Admin.sessionStr, "kept"));
		}

		/// <summary>
		/// A folder auto-clean rule by size (Junk E-Mail, 50 MB down to 20 MB) that the system administrator saves,
		/// or a user for his own folders, reads back as a size rule with its figures.
		/// </summary>
		[Fact]
		public void AutoCleanRuleBySizeReadsBackAsSize()
		{
			GlobalMailSettingsData global = RemoteMail.GetGlobalMailSettings(service.Admin.sessionStr);
			global.autoCleanGlobalSettings = new AutoCleanSetting[] { new AutoCleanSetting(Guid.NewGuid().ToString(), "Junk E-Mail", true, 50, 20) };
			RemoteMail.SetGlobalMailSettings(service.Admin.sessionStr, global);
			AutoCleanSetting rule = RemoteMail.GetGlobalMailSettings(service.Admin.sessionStr).autoCleanGlobalSettings[0];
			Assert.Equal(AutoCleanType.Size, rule.Type);
			Assert.Equal(50, rule.ProcessThresholdMB);
			Assert.Equal(20, rule.ProcessGoalMB);

			string ann = "ann@" + ServiceFixture.Domain;
			UserMailSettingsData mine = RemoteMail.GetUsersMailSettings(service.Admin.sessionStr, ann);
			mine.autoCleanUserSettings = global.autoCleanGlobalSettings;
			RemoteMail.SetUsersMailSettings(service.Admin.sessionStr, ann, mine);
			rule = RemoteMail.GetUsersMailSettings(service.Admin.sessionStr, ann).autoCleanUserSettings[0];
			Assert.Equal(AutoCleanType.Size, rule.Type);
			Assert.Equal(50, rule.ProcessThresholdMB);
		}

		/// <summary>
		/// Domain settings read and saved back unchanged, as the web's domain settings page does, keep one entry a
		/// spam check: the built-in Bayesian, reverse DNS, SPF and DomainKeys entries are not added again each save.
		/// </summary>
		[Fact]
		public void DomainSettingsSavedBackUnchangedKeepOneEntryASpamCheck()
		{
			for (int i = 0; i < 2; i++)
				RemoteMail.SetDomainSettings(service.Admin.sessionStr, ServiceFixture.Domain, RemoteMail.GetDomainSettings(service.Admin.sessionStr, ServiceFixture.Domain));
			SpamCheckData[] checks = RemoteMail.GetDomainSettings(service.Admin.sessionStr, ServiceFixture.Domain).spamChecks;
			Assert.Equal(checks.Select(c => c.Name).Distinct().Count(), checks.Length);
		}

		/// <summary>
		/// The event groups saved with the domain settings are in the domain's settings file, which the service reads
		/// at its next start.
		/// </summary>
		[Fact]
		public void DomainSettingsSaveTheirEventGroupsToTheDomainsFile()
		{
			string group = "group-" + Guid.NewGuid().ToString("N");
			DomainSettingsData settings = RemoteMail.GetDomainSettings(service.Admin.sessionStr, ServiceFixture.Domain);
			settings.eventGroups = new List<string> { group };
			RemoteMail.SetDomainSettings(service.Admin.sessionStr, ServiceFixture.Domain, settings);
			string domains = Path.Combine(Path.GetDirectoryName(RemoteMail.GetGlobalMailSettings(service.Admin.sessionStr).spoolPath.TrimEnd('/')), "Domains");
			Assert.Contains(group, File.ReadAllText(Path.Combine(domains, ServiceFixture.Domain, "domainConfig.xml")));
		}

		/// <summary>
		/// Intrusion detection rules of each type, denial of service on IMAP and on POP, read back with the type
		/// and service they were saved with.
		/// </summary>
		[Fact]
		public void IntrusionDetectionRulesReadBackWithTheirTypeAndService()
		{
			TemporaryIPBlockingData[] rules = new TemporaryIPBlockingData[4];
			IntrusionDetectionType[] types = { IntrusionDetectionType.DenialOfService, IntrusionDetectionType.DenialOfService, IntrusionDetectionType.EmailHarvesting, IntrusionDetectionType.InternalSpammer };
			ServerType[] services = { ServerType.Imap, ServerType.Pop, ServerType.Smtp, ServerType.Smtp };
			for (int i = 0; i < rules.Length; i++)
			{
				rules[i] = new TemporaryIPBlockingData();
				rules[i].type = types[i];
				rules[i].service = services[i];
				rules[i].tempBlockWatchPeriod = rules[i].tempBlockConnectionThreshold = rules[i].tempBlockPeriod = 1000;
				rules[i].notifyEmail = "ann@" + ServiceFixture.Domain;
			}
			RemoteMail.SetTemporaryIPBlockingList(service.Admin.sessionStr, rules);
			TemporaryIPBlockingData[] saved = RemoteMail.GetTemporaryIPBlockingList(service.Admin.sessionStr);
			RemoteMail.SetTemporaryIPBlockingList(service.Admin.sessionStr, new TemporaryIPBlockingData[0]);
			Assert.Equal(4, saved.Length);
			foreach (TemporaryIPBlockingData rule in rules)
			{
				TemporaryIPBlockingData back = Array.Find(saved, r => r.guid == rule.guid);
				Assert.Equal(rule.type, back.type);
				Assert.Equal(rule.service, back.service);
			}
		}

		/// <summary>
		/// The domain and user the administrator added (the fixture) are listed; a fresh, unlicensed
		/// install keeps to one domain, so a second is refused. The servers the settings ask for run.
		/// </summary>
		[Fact]
		public void SystemAdministratorSeesTheAddedDomainAndUserAndNoSecondDomainUnlicensed()
		{
			Assert.Contains(RemoteMail.ListDomains(service.Admin.sessionStr), d => d.name == ServiceFixture.Domain);
			Assert.Contains(RemoteMail.ListUsers(service.Admin.sessionStr, ServiceFixture.Domain), u => u.userName == "ann");
			Assert.True(RemoteServers.IsSMTPRunning && RemoteServers.IsPOPRunning && RemoteServers.IsIMAPRunning && RemoteServers.IsSpoolRunning);
			Assert.ThrowsAny<Exception>(() => RemoteMail.AddDomain(service.Admin.sessionStr, new DomainData("second.test", Path.Combine(Path.GetTempPath(), "second.test"))));
		}

		/// <summary>
		/// A user the administrator disabled is listed as disabled, whether the list is searched or not.
		/// </summary>
		[Fact]
		public void DisabledUserIsListedAsDisabledWithOrWithoutASearch()
		{
			string cora = "cora@" + ServiceFixture.Domain;
			RemoteMail.AddUser(service.Admin.sessionStr, ServiceFixture.Domain, new UserData(new SecurityFlagsData(), "Cora Day", "cora", ServiceFixture.Domain, "pw3"));
			UserMailSettingsData settings = RemoteMail.GetUsersMailSettings(service.Admin.sessionStr, cora);
			settings.isEnabled = false;
			RemoteMail.SetUsersMailSettings(service.Admin.sessionStr, cora, settings);
			Assert.True(Array.Find(RemoteMail.ListUsers(service.Admin.sessionStr, ServiceFixture.Domain), u => u.userName == "cora").securityFlags.IsDisabled);
			Assert.True(Array.Find(RemoteMail.ListUsers(service.Admin.sessionStr, ServiceFixture.Domain, "cora"), u => u.userName == "cora").securityFlags.IsDisabled);
		}

		/// <summary>
		/// A caller without a valid session is refused (SessionTimeOutException) by the global settings, the system
		/// administrator's credentials, the update of the calendar share table and the spool; the share table keeps
		/// its entry.
		/// </summary>
		[Fact]
		public void CallsWithoutAValidSessionAreRefused()
		{
			string bogus = "no-such-session";
			CalendarLookupData share = new CalendarLookupData();
			share.guid = Guid.NewGuid().ToString("B");
			share.calendarName = share.password = share.shareOwner = "";
			share.type = "calendar";
			share.userName = "ann@" + ServiceFixture.Domain;
			CalendarLookup lookup = new CalendarLookup();
			lookup.Lookup[share.guid] = share;
			RemoteMail.UpdateCalendarLookup(service.Admin.sessionStr, lookup);

			Assert.Throws<SessionTimeOutException>(() => RemoteMail.GetGlobalMailSettings(bogus));
			Assert.Throws<SessionTimeOutException>(() => RemoteMail.GetCredentials(bogus));
			Assert.Throws<SessionTimeOutException>(() => RemoteMail.UpdateCalendarLookup(bogus, new CalendarLookup()));
			Assert.True(RemoteMail.GetCalendarLookup().Lookup.ContainsKey(share.guid));
			ISpool spool = (ISpool)Activator.GetObject(typeof(ISpool), "tcp://127.0.0.1:17001/Spool");
			Assert.Throws<SessionTimeOutException>(() => spool.GetSpoolMessages(bogus));
			Assert.Throws<SessionTimeOutException>(() => spool.GetSpoolMessageCount(bogus, true));
			Assert.Throws<SessionTimeOutException>(() => spool.GetDecludeMessageCount(bogus, true));
			Assert.Throws<SessionTimeOutException>(() => spool.GetGatewaySpoolCounts(bogus));
			Assert.Throws<SessionTimeOutException>(() => spool.GetSpoolMessage(bogus, "none.eml", ""));
			Assert.Throws<SessionTimeOutException>(() => spool.ListRecipients(bogus, "none.eml", ""));
			Assert.Throws<SessionTimeOutException>(() => spool.RemoveMessage(bogus, "none.eml", ""));
			Assert.Throws<SessionTimeOutException>(() => spool.RemoveAllMessages(bogus));
			Assert.Throws<SessionTimeOutException>(() => spool.ResetAllMessages(bogus));
			Assert.Throws<SessionTimeOutException>(() => spool.PushMessageDelivery(bogus, "none.eml", ""));
			Assert.Throws<SessionTimeOutException>(() => spool.SetMessagePriority(bogus, "none.eml", "", 1));
			Assert.Throws<SessionTimeOutException>(() => spool.SendMailListDigest(bogus, "list@" + ServiceFixture.Domain));
			Assert.Throws<SessionTimeOutException>(() => spool.IsRunning(bogus));
		}

		/// <summary>
		/// The server start and stop, ticketted process, statistics, online user and custom report calls and the
		/// update of the main RSS feeds refuse a caller without a valid session: SMTP and the spool keep running
		/// and the feeds keep their entry.
		/// </summary>
		[Fact]
		public void ServerCallsWithoutAValidSessionAreRefused()
		{
			string bogus = "bogus";
			RSSData feeds = RemoteMail.GetMainRSSFeeds();
			RSSFeedData feed = new RSSFeedData();
			feed.UID = Guid.NewGuid().ToString("N");
			feed.Data = "http://127.0.0.1/feed.xml";
			feeds.Feeds.Add(feed);
			RemoteMail.UpdateMainRSSFeeds(service.Admin.sessionStr, feeds);
			IServers servers = (IServers)Activator.GetObject(typeof(IServers), "tcp://127.0.0.1:17001/Servers");

			Assert.Throws<SessionTimeOutException>(() => servers.StopSMTPServer(bogus));
			Assert.Throws<SessionTimeOutException>(() => servers.StopSpool(bogus));
			Assert.Throws<SessionTimeOutException>(() => servers.StartTickettedProcess(bogus, "none", ""));
			Assert.Throws<SessionTimeOutException>(() => RemoteServers.GetStats(bogus));
			Assert.Throws<SessionTimeOutException>(() => RemoteServers.GetImapLoggedInUsers(bogus));
			Assert.Throws<SessionTimeOutException>(() => RemoteServers.RemoveCustomReport(bogus, "none"));
			Assert.Throws<SessionTimeOutException>(() => RemoteMail.UpdateMainRSSFeeds(bogus, new RSSData()));
			Assert.True(RemoteServers.IsSMTPRunning && RemoteServers.IsSpoolRunning);
			Assert.Contains(RemoteMail.GetMainRSSFeeds().Feeds.ToArray(), f => ((RSSFeedData)f).UID == feed.UID);
			Assert.NotNull(RemoteServers.GetStats(service.Admin.sessionStr));
		}
	}
}
