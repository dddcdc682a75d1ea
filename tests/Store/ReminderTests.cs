using System;
using System.Threading;
using EvbeDex.ZallaLio.MailStore;
using EvbeDex.ZallaLio.MailStore.Calendaring;
using EvbeDex.ZallaLio.RelayServer;
using Tests.Relay;
using Tests.Tcp;
using Xunit;

namespace Tests.Store
{
	public class ReminderTests
	{
		/// <summary>
		/// An email alarm of a calendar event that fell due since the last run is mailed to the
		/// owner and delivered to the Inbox.
		/// </summary>
		[Fact]
		public void EmailAlarmThatFellDueIsMailedToTheOwner()
		{
			Mailman mailman = TcpTestStore.Get();
			string address = "erin@" + TcpTestStore.Domain;
			User user = null;
			if (!mailman.GetUser(address, ref user))
			{
				mailman.AddUser(TcpTestStore.Domain, "erin", "pw5", "", new SecurityFlags(), false, 0, "");
				mailman.GetUser(address, ref user);
			}
			// a short virus-scan wait, as the delivery tests use
			mailman.settings.relayInterval = 100;
			DeliveryManager2.Get().Start();
			// the alarm below falls after the store's last reminder run
			Thread.Sleep(2000);
			string marker = Guid.NewGuid().ToString("N");
			DateTime now = DateTime.UtcNow;
			CalendarEventData ev = new CalendarEventData();
			ev.UID = marker;
			ev.Data = "BEGIN:VCALENDAR\r\nBEGIN:VEVENT\r\nUID:" + marker + "\r\nSUMMARY:" + marker + "\r\nDTSTART:" + now.AddHours(1).ToString("yyyyMMdd'T'HHmmss'Z'") +
				"\r\nBEGIN:VALARM\r\nACTION:EMAIL\r\nTRIGGER;VALUE=DATE-TIME:" + now.ToString("yyyyMMdd'T'HHmmss'Z'") + "\r\nEND:VALARM\r\nEND:VEVENT\r\nEND:VCALENDAR\r\n";
			CalendarData calendar = user.GetCalendarEventList("");
			calendar.Events.Add(ev);
			calendar.Save();
			user.domain.SetUsersReminders(user.UserName, true);

			mailman.ProcessEmailReminders();

			Assert.True(DeliveryTests.InboxHas(mailman, address, marker));
		}
	}
}
