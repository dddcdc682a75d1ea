using System;
using System.Collections.Specialized;
using System.Globalization;
using System.Net;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using EvbeDex.Common;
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
			return new Browser(web).LogIn(Ivy, "secret1");
		}

		private void SendBySmtp(string to, string message, string from = "sam@outside.test")
		{
			using (LineClient client = new LineClient(web.Service.Smtp))
			{
				Assert.StartsWith("220 ", client.ReadLine());
				Assert.StartsWith("250", client.Send("EHLO client.test") + client.ReadUntil("250 "));
				Assert.StartsWith("250", client.Send("MAIL FROM:<" + from + ">"));
				Assert.StartsWith("250", client.Send("RCPT TO:<" + to + ">"));
				Assert.StartsWith("354", client.Send("DATA"));
				client.Write(message + "\r\n.\r\n");
				Assert.StartsWith("250", client.ReadLine());
				client.Send("QUIT");
			}
		}

		/// <summary>Opens the filter wizard at the given page, checks the subject condition and gives it the words;
		/// returns the page after the words step.</summary>
		private static string SubjectFilterWizard(Browser browser, string page, string words)
		{
			browser.Get(page);
			NameValueCollection form = new NameValueCollection();
			form["ctl00$MPH$RadTV$check"] = "1:0"; // subject
			browser.PostBack("ctl00$MPH$NextImageButton", form);
			form = new NameValueCollection();
			form["ctl00$MPH$txtWordsInSubject"] = words;
			return browser.PostBack("ctl00$MPH$NextImageButton", form);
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
			browser.Get("Main/frmEmptyPreview.aspx?noitems"); // the list's empty preview pane
			string uid = Regex.Match(list, "name=\"chk\" value=\"([0-9]+)\"").Groups[1].Value;
			string message = browser.Get("Main/frmReadMail.aspx?folder=Inbox&messageid=" + uid + "&sortType=Date&sortAscending=False");
			Assert.Contains("frmReadMail_Body.aspx?folder=Inbox", message);
			string body = browser.Get("Main/frmReadMail_Body.aspx?folder=Inbox&messageid=" + uid + "&sortType=Date&sortAscending=False");
			Assert.Contains("The figures are attached.", body);
			string attachment = WebUtility.HtmlDecode(Regex.Match(body, "frmReadMail_Attachment.aspx[^\"']*").Value);
			Assert.Contains("filename=figures.txt", attachment);
			Assert.Equal("q1 42", browser.Get("Main/" + attachment).Trim());
		}

		/// <summary>
		/// After a delivery the Email section's tree names the Inbox in the element that the pages update ("fl" and
		/// the hash of its path), bold with its unread count.
		/// </summary>
		[Fact]
		public void EmailTreeNamesTheInboxWithItsUnreadCount()
		{
			string uma = "uma@" + ServiceFixture.Domain;
			RemoteMail.AddUser(web.Service.Admin.sessionStr, ServiceFixture.Domain, new UserData(new SecurityFlagsData(), "Uma Ash", "uma", ServiceFixture.Domain, "secret1"));
			SendBySmtp(uma, "From: sam@outside.test\r\nTo: " + uma + "\r\nSubject: Hello\r\n\r\nhi");
			WaitFor(new Browser(web).LogIn(uma, "secret1"), "Default.aspx", "<span id=\"fl" + TextHelper.HashString("inbox") + "\" style=\"font-weight: bold\">Inbox <span class=\"Unread\">(1)</span></span>");
		}

		/// <summary>
		/// A message composed and sent on the compose page reaches another local user's mailbox (read over
		/// POP3) from the sender's address.
		/// </summary>
		[Fact]
		public void ComposedMessageReachesAnotherLocalUser()
		{
			RemoteMail.AddUser(web.Service.Admin.sessionStr, ServiceFixture.Domain, new UserData(new SecurityFlagsData(), "Joe Oak", "joe", ServiceFixture.Domain, "secret2"));
			Browser browser = LogIn();
			browser.Get("Main/frmComposeInner.aspx");
			NameValueCollection form = new NameValueCollection();
			form["ctl00$MPH$txtTo"] = "joe@" + ServiceFixture.Domain;
			form["ctl00$MPH$txtSubject"] = "Lunch on Friday";
			form["ctl00$MPH$PlainTextBox1"] = "Shall we meet at noon?";
			browser.PostBack("ctl00$MPH$SendImagebutton", form);

			string text = "";
			for (int i = 0; i < 60 && !text.Contains("Subject: Lunch on Friday"); i++, Thread.Sleep(500))
				using (LineClient pop = new LineClient(web.Service.Pop))
				{
					pop.ReadLine();
					pop.Send("USER joe@" + ServiceFixture.Domain);
					Assert.StartsWith("+OK", pop.Send("PASS secret2"));
					if (pop.Send("STAT").StartsWith("+OK 1"))
						text = pop.Send("RETR 1") + pop.ReadUntil(".");
					pop.Send("QUIT");
				}
			Assert.Contains("From: " + Ivy, text.Replace("\"Ivy Moss\" <", "").Replace(">", ""));
			Assert.Contains("Shall we meet at noon?", text);
		}

		/// <summary>
		/// A folder added on the folder page is in the folder list; renamed, the list has the new name only.
		/// </summary>
		[Fact]
		public void FolderIsAddedAndRenamed()
		{
			Browser browser = LogIn();
			browser.Get("Main/frmFolder.aspx");
			NameValueCollection form = new NameValueCollection();
			form["ctl00$MPH$txtFolderName"] = "Projects";
			browser.PostBack("ctl00$MPH$SaveTextImageButton", form);
			Assert.Contains("Projects", browser.Get("Main/frmFolders.aspx"));

			browser.Get("Main/frmFolderRename.aspx?folder=Projects");
			form["ctl00$MPH$txtFolderName"] = "Archive 2026";
			browser.PostBack("ctl00$MPH$SaveTextImageButton", form);
			string folders = browser.Get("Main/frmFolders.aspx");
			Assert.Contains("Archive 2026", folders);
			Assert.DoesNotContain("Projects", folders);
		}

		/// <summary>
		/// A folder stays when the user opens a link from elsewhere that names it for deletion (no token of the
		/// session); the delete link of the folder list deletes it.
		/// </summary>
		[Fact]
		public void FolderIsDeletedByTheFolderListOnly()
		{
			Browser browser = LogIn();
			browser.Get("Main/frmFolder.aspx");
			NameValueCollection form = new NameValueCollection();
			form["ctl00$MPH$txtFolderName"] = "Old letters";
			browser.PostBack("ctl00$MPH$SaveTextImageButton", form);
			browser.Get("Main/frmFolders.aspx?deletefolder=Old+letters");
			string folders = browser.Get("Main/frmFolders.aspx");
			Assert.Contains("Old letters", folders);
			browser.Get("Main/" + WebUtility.HtmlDecode(Regex.Match(folders, "href='(frmFolders.aspx\\?deletefolder=Old[^']*)'").Groups[1].Value));
			Assert.DoesNotContain("Old letters", browser.Get("Main/frmFolders.aspx"));
		}

		/// <summary>
		/// After the welcome wizard a new user (tia) lands on Default.aspx showing the Today page, which lists an unread
		/// message that came in by SMTP, an event of today and a task due today, each saved on its page.
		/// </summary>
		[Fact]
		public void TodayPageShowsUnreadMessageTodaysEventAndTaskDue()
		{
			string tia = "tia@" + ServiceFixture.Domain;
			RemoteMail.AddUser(web.Service.Admin.sessionStr, ServiceFixture.Domain, new UserData(new SecurityFlagsData(), "Tia Elm", "tia", ServiceFixture.Domain, "secret1"));
			SendBySmtp(tia, "From: sam@outside.test\r\nTo: " + tia + "\r\nSubject: Quarterly figures\r\n\r\nThey are ready.");

			Browser browser = new Browser(web).LogIn(tia, "secret1"); // the welcome wizard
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

			string page = WaitFor(browser, "Main/frmToday.aspx", "Quarterly figures");
			Assert.Contains("Figures review", page);
			Assert.Contains("File the quarterly figures", page);
		}

		/// <summary>
		/// A checked message moved from the Inbox's list into a folder of the user's own mailbox is in that folder
		/// and deleted from the Inbox (struck through there, as the user's delete option marks it).
		/// </summary>
		[Fact]
		public void MessageIsMovedFromTheListIntoAFolder()
		{
			SendBySmtp(Ivy, "From: sam@outside.test\r\nTo: " + Ivy + "\r\nSubject: File me away\r\n\r\nhello");
			Browser browser = LogIn();
			browser.Get("Main/frmFolder.aspx");
			NameValueCollection form = new NameValueCollection();
			form["ctl00$MPH$txtFolderName"] = "Kept";
			browser.PostBack("ctl00$MPH$SaveTextImageButton", form);
			string list = WaitFor(browser, "Main/frmMessages.aspx?folder=Inbox", "File me away");
			// the row's delete link, after its subject, names the message as the list's commands take it
			string item = Regex.Match(list.Substring(list.IndexOf("File me away")), "DM\\('([^']*)'\\)").Groups[1].Value;
			list = browser.PostBack("ctl00$MPH$RefreshImageButton", new NameValueCollection(), "Move \"Kept\" " + item + "|");
			list = list.Substring(0, list.IndexOf("File me away"));
			Assert.Contains("line-through", list.Substring(list.LastIndexOf("<tr")));
			Assert.Contains("File me away", browser.Get("Main/frmMessages.aspx?folder=Kept"));
		}

		/// <summary>
		/// A message whose move fails (the target mailbox does not exist) stays where it was, not marked deleted.
		/// </summary>
		[Fact]
		public void MessageWhoseMoveFailsIsKept()
		{
			UserData ivy = ServiceFixture.Login(Ivy, "secret1");
			ivy.password = "secret1";
			uint uid = RemoteMail.SaveDraftMessage(ivy.sessionStr, Ivy, "From: " + Ivy + "\r\nTo: sam@outside.test\r\nSubject: Keep me\r\n\r\nhello");
			System.Reflection.Assembly.Load("QualeLio").GetType("QualeLio.HelperClasses.RemoteWrapper").GetMethod("MoveMessage")
				.Invoke(null, new object[] { ivy, Ivy, "Drafts", "nobody@" + ServiceFixture.Domain, "Inbox", uid });
			Assert.False(RemoteMail.GetMessageInfo(ivy.sessionStr, Ivy, "Drafts", uid).MessageFlags.IsDeleted);
		}

		/// <summary>
		/// A contact, a task, a calendar event and a note saved on their pages are in the user's address book, task list,
		/// calendar and notes (a contact without DisplayAs listed by its first and last name); the global address list shows the domain's users.
		/// </summary>
		[Fact]
		public void ContactTaskEventAndNoteAreSaved()
		{
			Browser browser = LogIn();
			browser.Get("Main/frmContact.aspx");
			NameValueCollection form = new NameValueCollection();
			form["ctl00$MPH$wucContactInfo$txtDisplayAs"] = "Rosa Fern";
			form["ctl00$MPH$wucContactInfo$txtEmail"] = "rosa@outside.test";
			Assert.Contains("rosa@outside.test", browser.PostBack("ctl00$MPH$btnSave", form));
			browser.Get("Main/frmContact.aspx");
			form = new NameValueCollection();
			form["ctl00$MPH$wucContactInfo$txtFirstName"] = "Carol";
			form["ctl00$MPH$wucContactInfo$txtLastName"] = "Nguyen";
			form["ctl00$MPH$wucContactInfo$txtEmail"] = "carol@outside.test";
			Assert.Contains(">Carol Nguyen</a>", browser.PostBack("ctl00$MPH$btnSave", form)); // named by its name's parts, without DisplayAs
			Assert.Contains("Ivy Moss", browser.Get("Main/frmGAL.aspx"));

			browser.Get("Main/frmTask.aspx");
			form = new NameValueCollection();
			form["ctl00$MPH$SubjectBox"] = "File the quarterly figures";
			browser.PostBack("ctl00$MPH$SaveTextImageButton", form);
			Assert.Contains("File the quarterly figures", browser.Get("Main/frmTasks.aspx"));

			browser.Get("Main/Calendar/frmEvent.aspx?nc=true&returnTo=frmEvents");
			form = new NameValueCollection();
			form["ctl00$MPH$SubjectBox"] = "Figures review";
			form["ctl00$MPH$LocationBox"] = "Room 4";
			browser.PostBack("ctl00$MPH$SaveTextImageButton", form);
			Assert.Contains("Figures review", browser.Get("Main/Calendar/frmEvents.aspx"));
			string availability = Regex.Match(browser.Get("Main/frmPopupAvailability.aspx"), "MailProcessing/[0-9a-f]+\\.png").Value;
			Assert.Contains("IHDR", browser.Get(availability)); // the user's busy times, drawn as an image the page shows

			browser.Get("Main/frmNote.aspx");
			form = new NameValueCollection();
			form["ctl00$MPH$txtNote"] = "Call Rosa about the figures";
			browser.PostBack("ctl00$MPH$btnSave", form);
			Assert.Contains("Call Rosa about the figures", browser.Get("Main/frmNotes.aspx"));
		}

		/// <summary>
		/// An auto-responder saved on its page is kept: the page shown again has it switched on with its
		/// subject, text and once-a-day limit; a message from another local user by SMTP brings that user the auto-reply.
		/// </summary>
		[Fact]
		public void AutoResponderIsSaved()
		{
			Browser browser = LogIn();
			browser.Get("Main/frmMyAutoResponder.aspx");
			NameValueCollection form = new NameValueCollection();
			form["ctl00$MPH$chkEnabled"] = "on";
			form["ctl00$MPH$txtSubject"] = "Away until Monday";
			form["ctl00$MPH$chkLimit"] = "on";
			form["ctl00$MPH$drpOptions"] = "html";
			form["ctl00$MPH$RadAutoResponse"] = "I am out of the office.";
			Assert.Contains(EvbeDex.Common.ResourceManager.GetGlobalResourceString("@SettingsSaved"), browser.PostBack("ctl00$MPH$SaveTextImageButton", form));

			string page = browser.Get("Main/frmMyAutoResponder.aspx");
			Assert.Contains("value=\"Away until Monday\"", page);
			Assert.Contains("I am out of the office.", page);
			Assert.Matches("name=\"ctl00\\$MPH\\$chkEnabled\" checked=\"checked\"", page);
			Assert.Matches("name=\"ctl00\\$MPH\\$chkLimit\" checked=\"checked\"", page);

			string kim = "kim@" + ServiceFixture.Domain;
			RemoteMail.AddUser(web.Service.Admin.sessionStr, ServiceFixture.Domain, new UserData(new SecurityFlagsData(), "Kim Ash", "kim", ServiceFixture.Domain, "secret3"));
			SendBySmtp(Ivy, "From: " + kim + "\r\nTo: " + Ivy + "\r\nSubject: Meeting\r\n\r\nAre you in on Friday?", kim);
			string text = "";
			for (int i = 0; i < 60 && !text.Contains("Away until Monday"); i++, Thread.Sleep(500))
				using (LineClient pop = new LineClient(web.Service.Pop))
				{
					pop.ReadLine();
					pop.Send("USER " + kim);
					Assert.StartsWith("+OK", pop.Send("PASS secret3"));
					if (pop.Send("STAT").StartsWith("+OK 1"))
						text = pop.Send("RETR 1") + pop.ReadUntil(".");
					pop.Send("QUIT");
				}
			Assert.Contains("Subject: Away until Monday", text);
			Assert.Contains("I am out of the office.", text);
		}

		/// <summary>
		/// A content filter made on the filter wizard (subject contains a word, move to a folder) is applied
		/// by delivery: a message by SMTP with that word is in the folder, not in the Inbox.
		/// </summary>
		[Fact]
		public void ContentFilterIsAppliedByDelivery()
		{
			Browser browser = LogIn();
			SubjectFilterWizard(browser, "Main/frmContentFilters.aspx?add=true", "invoice");
			NameValueCollection form = new NameValueCollection();
			form["ctl00$MPH$txtRuleName"] = "Invoices";
			form["ctl00$MPH$chkMoveToFolder"] = "on";
			form["ctl00$MPH$txtMoveToFolder"] = "Receipts";
			Assert.Contains("Invoices", browser.PostBack("ctl00$MPH$SaveTextImageButton", form)); // the filter list

			SendBySmtp(Ivy, "From: sam@outside.test\r\nTo: " + Ivy + "\r\nSubject: Your invoice for March\r\n\r\nAmount due: 12.");
			WaitFor(browser, "Main/frmMessages.aspx?folder=Receipts", "Your invoice for March");
			Assert.DoesNotContain("Your invoice for March", browser.Get("Main/frmMessages.aspx?folder=Inbox"));
		}

		/// <summary>
		/// Words with braces typed on the filter wizard are shown as typed among the rule's conditions.
		/// </summary>
		[Fact]
		public void ContentFilterWordsWithBracesAreShown()
		{
			Browser browser = LogIn();
			Assert.Contains("<u>{draft}</u>", SubjectFilterWizard(browser, "Main/frmContentFilters.aspx?add=true", "{draft}"));
		}

		/// <summary>
		/// A user's content filters stay when the user opens a link from elsewhere that deletes one or all of them
		/// (no token of the session); the Delete All of the filter list deletes them.
		/// </summary>
		[Fact]
		public void ContentFiltersAreDeletedByTheirPageOnly()
		{
			RemoteMail.SetUserContentFilters(web.Service.Admin.sessionStr, Ivy, new ContentFilterGroup[] { new ContentFilterGroup(1, "Receipts", ContentFilterGroupMatchType.And) });
			Browser browser = LogIn();
			browser.Get("Main/frmContentFilters.aspx?del=1");
			browser.Get("Main/frmContentFilters.aspx?deleteall=true");
			Assert.Single(RemoteMail.GetUserContentFilters(web.Service.Admin.sessionStr, Ivy));
			browser.Get("Main/" + Regex.Match(browser.Page, "location.href = '([^']*)'").Groups[1].Value); // the page's Delete All
			Assert.Empty(RemoteMail.GetUserContentFilters(web.Service.Admin.sessionStr, Ivy));
		}

		/// <summary>
		/// A domain content filter that moves to a folder, edited by the domain administrator (ann, made one: the
		/// domain holds no more users) with the move box unchecked, moves no more.
		/// </summary>
		[Fact]
		public void DomainContentFilterMovesNoMoreWhenTheMoveBoxIsUnchecked()
		{
			UserData ann = RemoteMail.GetUser(web.Service.Admin.sessionStr, "ann@" + ServiceFixture.Domain);
			ann.securityFlags = new SecurityFlagsData(false, true);
			ann.password = "secret9";
			RemoteMail.UpdateUser(web.Service.Admin.sessionStr, "ann@" + ServiceFixture.Domain, ann);
			Browser browser = new Browser(web).LogIn("ann@" + ServiceFixture.Domain, "secret9");
			SubjectFilterWizard(browser, "Main/frmContentFilters.aspx?level=domain&add=true", "minutes");
			NameValueCollection form = new NameValueCollection();
			form["ctl00$MPH$txtRuleName"] = "Minutes";
			form["ctl00$MPH$chkMoveToFolder"] = "on";
			form["ctl00$MPH$txtMoveToFolder"] = "Minutes";
			browser.PostBack("ctl00$MPH$SaveTextImageButton", form);
			ContentFilterGroup rule = Array.Find(RemoteMail.GetDomainContentFilters(web.Service.Admin.sessionStr, ServiceFixture.Domain), g => g.title == "Minutes");
			Assert.Equal(ContentFilterActionType.MoveToFolder, Assert.Single(rule.actions).type);

			browser.Get("Main/frmContentFilters.aspx?level=domain&edit=" + rule.id);
			browser.PostBack("ctl00$MPH$NextImageButton", WebDomainAdminTests.Fields(browser.Page));
			browser.PostBack("ctl00$MPH$NextImageButton", WebDomainAdminTests.Fields(browser.Page));
			form = WebDomainAdminTests.Fields(browser.Page);
			Assert.Equal("Minutes", form["ctl00$MPH$txtMoveToFolder"]);
			form.Remove("ctl00$MPH$chkMoveToFolder");
			browser.PostBack("ctl00$MPH$SaveTextImageButton", form);
			Assert.Empty(Array.Find(RemoteMail.GetDomainContentFilters(web.Service.Admin.sessionStr, ServiceFixture.Domain), g => g.id == rule.id).actions);
		}

		/// <summary>
		/// A calendar another user shares with the user is on the shared resources page; mapped from there on the
		/// mapped folder page, it is among the user's mapped resources.
		/// </summary>
		[Fact]
		public void SharedCalendarIsMapped()
		{
			RemoteMail.AddUser(web.Service.Admin.sessionStr, ServiceFixture.Domain, new UserData(new SecurityFlagsData(), "Lea Park", "lea", ServiceFixture.Domain, "secret4"));
			UserData lea = ServiceFixture.Login("lea@" + ServiceFixture.Domain, "secret4");
			RemoteMail.ShareItem(lea, EvbeDex.ZallaLio.Remoting.Sharing.SharingItem.Calendar, "", new EvbeDex.ZallaLio.Remoting.Sharing.ShareUser[] { new EvbeDex.ZallaLio.Remoting.Sharing.ShareUser(ServiceFixture.Login(Ivy, "secret1"), EvbeDex.ZallaLio.Remoting.Sharing.ShareAccess.Read) });

			Browser browser = LogIn();
			string share = WebUtility.HtmlDecode(Regex.Match(browser.Get("Main/Sharing/frmMyShares.aspx"), "href=\"(frmMappedFolder.aspx\\?owner=lea[^\"]*)\"").Groups[1].Value);
			browser.Get("Main/Sharing/" + share);
			NameValueCollection form = new NameValueCollection();
			form["ctl00$MPH$txtFolderFriendlyName"] = "Lea's days";
			browser.PostBack("ctl00$MPH$btnConnect", form);
			Assert.Contains("frmMyShares.aspx", browser.Address);
			Assert.Contains("Lea's days", browser.Get("Main/Sharing/frmMappedFolders.aspx"));
		}

		/// <summary>
		/// A share of the user's calendar stays when the user opens a link from elsewhere that names it for removal
		/// (no token of the session); the delete button of the sharing page removes it.
		/// </summary>
		[Fact]
		public void ShareIsRemovedByTheSharingPageOnly()
		{
			RemoteMail.AddUser(web.Service.Admin.sessionStr, ServiceFixture.Domain, new UserData(new SecurityFlagsData(), "Max Fern", "max", ServiceFixture.Domain, "secret5"));
			UserData ivy = ServiceFixture.Login(Ivy, "secret1");
			RemoteMail.ShareItem(ivy, EvbeDex.ZallaLio.Remoting.Sharing.SharingItem.Calendar, "", new EvbeDex.ZallaLio.Remoting.Sharing.ShareUser[] { new EvbeDex.ZallaLio.Remoting.Sharing.ShareUser(ServiceFixture.Login("max@" + ServiceFixture.Domain, "secret5"), EvbeDex.ZallaLio.Remoting.Sharing.ShareAccess.Full) });

			Browser browser = LogIn();
			browser.Get("Main/frmSharingPermissions.aspx?type=Calendar&data=");
			browser.Get("Main/frmSharingPeople.aspx?mode=delete&people=user&id=max&type=Calendar&data=");
			Assert.Single(RemoteMail.GetShareUsers(ivy, EvbeDex.ZallaLio.Remoting.Sharing.SharingItem.Calendar, ""));
			browser.Get("Main/frmSharingPermissions.aspx?type=Calendar&data=");
			NameValueCollection check = new NameValueCollection();
			check["ctl00$MPH$HyperGrid1$check"] = "true|max";
			browser.PostBack("ctl00$MPH$DeleteIcon", check);
			Assert.Empty(RemoteMail.GetShareUsers(ivy, EvbeDex.ZallaLio.Remoting.Sharing.SharingItem.Calendar, ""));
		}

		/// <summary>
		/// The contacts of an uploaded CSV file are not imported when the user presses Continue on the column mapping
		/// page of an address book not shared with the user (the page says it is unavailable); Continue on the mapping
		/// page the upload leads to imports them into the user's contacts.
		/// </summary>
		[Fact]
		public void CsvContactsAreImportedOnlyWhereTheUserHasAccess()
		{
			RemoteMail.AddUser(web.Service.Admin.sessionStr, ServiceFixture.Domain, new UserData(new SecurityFlagsData(), "Ola Reed", "ola", ServiceFixture.Domain, "secret7"));
			Browser browser = new Browser(web).LogIn("ola@" + ServiceFixture.Domain, "secret7");
			browser.Get("Main/frmImportVcard.aspx");
			browser.PostBackFile("ctl00$MPH$btnOK", "ctl00$MPH$Uploader$FileInput", "people.csv", "Name,E-mail\r\nRosa Vine,rosa@far.test\r\n");
			Assert.Contains("frmContactMapping.aspx", browser.Address);
			string mapping = browser.Address;

			browser.Get("Main/frmContactMapping.aspx?mapped=true&user=ivy");
			browser.PostBack("ctl00$MPH$btnContinue", WebDomainAdminTests.Fields(browser.Page));
			Assert.Contains(EvbeDex.Common.ResourceManager.GetGlobalResourceString("@Sharing_ResourceUnavailable"), browser.Page);
			Assert.DoesNotContain("rosa@far.test", browser.Get("Main/frmContacts.aspx"));

			browser.Get(mapping);
			browser.PostBack("ctl00$MPH$btnContinue", WebDomainAdminTests.Fields(browser.Page));
			Assert.Contains("rosa@far.test", browser.Get("Main/frmContacts.aspx"));
		}

		/// <summary>
		/// A note saved from the notes list filtered by a colour leads back to that list.
		/// </summary>
		[Fact]
		public void NoteSavedFromAColourFilteredListReturnsToIt()
		{
			Browser browser = LogIn();
			browser.Get("Main/frmNote.aspx?color=Yellow");
			NameValueCollection form = new NameValueCollection();
			form["ctl00$MPH$txtNote"] = "Buy stamps";
			browser.PostBack("ctl00$MPH$btnSave", form);
			Assert.Contains("frmNotes.aspx?color=Yellow", browser.Address);
		}

		/// <summary>
		/// A feed two users added stays among the shared feeds when the first of them deletes it from the list.
		/// </summary>
		[Fact]
		public void SharedFeedStaysWhileAnotherUserHasIt()
		{
			RemoteMail.AddUser(web.Service.Admin.sessionStr, ServiceFixture.Domain, new UserData(new SecurityFlagsData(), "Noa Hill", "noa", ServiceFixture.Domain, "secret6"));
			string url = "http://127.0.0.1:1/news.xml";
			Browser ivy = LogIn();
			foreach (Browser browser in new Browser[] { ivy, new Browser(web).LogIn("noa@" + ServiceFixture.Domain, "secret6") })
			{
				browser.Get("Main/frmAddRss.aspx");
				NameValueCollection form = new NameValueCollection();
				form["ctl00$MPH$NewFeedName"] = "News";
				form["ctl00$MPH$NewFeedURL"] = url;
				browser.PostBack("ctl00$MPH$SaveNewFeed", form);
			}
			ivy.Get("Main/frmRSSList.aspx");
			NameValueCollection check = new NameValueCollection();
			check["ctl00$MPH$HyperGrid1$check"] = TextHelper.HashString(url).ToString();
			ivy.PostBack("ctl00$MPH$btnDelete", check);
			Assert.Contains(RemoteMail.GetMainRSSFeeds().Feeds.ToArray(), f => ((RSSFeedData)f).Data == url);
		}

		/// <summary>
		/// The calendar's overview of a range that starts at a time of day shows each day from the start to before
		/// the end.
		/// </summary>
		[Fact]
		public void CalendarRangeStartingAtATimeOfDayIsShown()
		{
			Assert.Contains("January 01, 2024 - January 02, 2024", LogIn().Get("Main/Calendar/frmOverview.aspx?sDate=2024-01-01+08:00&eDate=2024-01-03"));
		}
	}
}
