using System;
using System.IO;
using EvbeDex.ZallaLio.MailStore;
using EvbeDex.ZallaLio.MailStore.Calendaring;
using EvbeDex.ZallaLio.MailStore.Sharing;
using Xunit;

namespace Tests.Store
{
	public class CalendarTests : IDisposable
	{
		private string before = DataManager.mailRootPath;
		private string dataFolder = Path.Combine(Path.GetTempPath(), "calendar-" + Guid.NewGuid().ToString("N"));

		public CalendarTests()
		{
			DataManager.mailRootPath = dataFolder;
		}

		public void Dispose()
		{
			DataManager.mailRootPath = before;
			if (Directory.Exists(dataFolder))
				Directory.Delete(dataFolder, true);
		}

		[Fact]
		public void CalendarEventsTasksSharesAndRemindersAreReloaded()
		{
			Mailman mailman = new Mailman();
			mailman.AddDomain("example.com", "");
			mailman.AddUser("example.com", "alice", "s3cret", "Alice", new SecurityFlags(), false, 0, "");
			User user = null;
			mailman.GetUser("example.com", "alice", ref user);

			CalendarData calendar = user.GetCalendarEventList("");
			CalendarEventData ev = new CalendarEventData();
			ev.UID = "ev1";
			ev.Data = "BEGIN:VCALENDAR\r\nEND:VCALENDAR\r\n";
			ev.DataVersion = 3;
			calendar.Events.Add(ev);
			calendar.ActiveReminders["ev1"] = new DateTime(2026, 1, 2, 3, 4, 5);
			calendar.AddShare(new Share("bob", false, SharingPermission.Read));
			calendar.Save();
			TaskData tasks = user.GetTaskList("default");
			TaskEventData task = new TaskEventData();
			task.UID = "t1";
			tasks.Events.Add(task);
			tasks.Save();

			User reloaded = null;
			new Mailman().GetUser("alice@example.com", ref reloaded);
			CalendarData back = reloaded.GetCalendarEventList("default");
			Assert.Equal("", back.Name);
			CalendarEventData backEvent = Assert.IsType<CalendarEventData>(Assert.Single(back.Events));
			Assert.Equal(ev.Data, backEvent.Data);
			Assert.Equal(3, backEvent.DataVersion);
			Assert.Equal(new DateTime(2026, 1, 2, 3, 4, 5), back.ActiveReminders["ev1"]);
			Share share = Assert.Single(back.Shares);
			Assert.Equal("bob", share.ID);
			Assert.Equal(SharingPermission.Read, share.Permission);
			Assert.Equal("t1", Assert.IsType<TaskEventData>(Assert.Single(reloaded.GetTaskList("").Events)).UID);
		}

		[Fact]
		public void SyncMLDeviceWithItsIdMappingsIsReloadedAndDeleted()
		{
			string folder = Path.Combine(dataFolder, "user");
			SyncMLDevice device = new SyncMLDevice(folder, "phone1");
			device.CalSyncAnchor = "42";
			device.ZallaLioToDeviceMap["ev1"] = "d1";
			device.DeviceToZallaLioMap["d1"] = "ev1";
			device.ZallaLioGuidType["ev1"] = EvbeDex.ZallaLio.Remoting.GuidType.Calendar;
			device.Save();

			SyncMLDevice back = new SyncMLDevice(folder, "phone1");
			Assert.Equal("42", back.CalSyncAnchor);
			Assert.Equal("ev1", back.DeviceToZallaLioMap["d1"]);
			Assert.Equal(EvbeDex.ZallaLio.Remoting.GuidType.Calendar, back.ZallaLioGuidType["ev1"]);
			SyncMLDevice.Delete(folder, "phone1");
			Assert.Empty(SyncMLDevice.GetAllDevices(folder));
		}
	}
}
