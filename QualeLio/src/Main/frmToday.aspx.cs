using System;
using System.Collections.Generic;
using System.Web;
using System.Web.UI.WebControls;
using EvbeDex.Common;
using EvbeDex.Standards.Calendaring;
using EvbeDex.ZallaLio.Remoting;
using QualeLio.HelperClasses;

namespace QualeLio.Main
{
	/// <summary>
	/// The user's Today page, the start page of the "today" setting (the default), where Default.aspx, the welcome
	/// wizard and the header's today link lead: the Inbox's unread messages (their count, and those among the newest
	/// page of the Inbox), today's calendar events and the incomplete tasks due by the end of today, in the user's
	/// time zone; each section's label links to its own page.
	/// </summary>
	public class frmToday : CustomPage
	{
		protected System.Web.UI.WebControls.Label lblUnreadCount;
		protected System.Web.UI.WebControls.Table tblMessages;
		protected System.Web.UI.WebControls.Label lblEventCount;
		protected System.Web.UI.WebControls.Table tblEvents;
		protected System.Web.UI.WebControls.Label lblTaskCount;
		protected System.Web.UI.WebControls.Table tblTasks;

		protected override void OnInit(EventArgs e)
		{
			this.Load += new EventHandler(this.Page_Load);
			base.OnInit(e);
		}

		private void Page_Load(object sender, EventArgs e)
		{
			Title = GlobalString("@Today");
			DateTime today = UserInformation.GetUsersLocalTime().Date;
			ShowMessages();
			ShowEvents(today);
			ShowTasks(today);
		}

		/// <summary>Adds a row of the given texts, HTML-encoded, to the table.</summary>
		private static void AddRow(Table table, params string[] texts)
		{
			TableRow row = new TableRow();
			foreach (string text in texts)
			{
				TableCell cell = new TableCell();
				cell.Text = HttpUtility.HtmlEncode(text);
				row.Cells.Add(cell);
			}
			table.Rows.Add(row);
		}

		private void ShowMessages()
		{
			string email = Global.CurrentUser.EmailAddress;
			lblUnreadCount.Text = RemoteWrapper.GetFolderInfo(Global.CurrentUser, email, "Inbox").UnreadCount.ToString("N0");
			MessageListing listing = RemoteWrapper.GetMessageList(Global.CurrentUser, email, "Inbox", 0, HelperClasses.Paging.Constants.User_MaxItemsOnPage, MessageSortType.Date, false);
			foreach (MessageInfo info in listing.MessageInfoList)
			{
				if (info.MessageFlags.IsSeen)
					continue;
				string subject = info.Subject.Trim().Length > 0 ? info.Subject.Trim() : GlobalString("@NoSubjectBracket");
				AddRow(tblMessages, Parser.GetFriendlyEmail(info.From), subject);
			}
		}

		/// <summary>The day's occurrences of the user's events, cut to the day as the calendar's day view shows them.</summary>
		private void ShowEvents(DateTime today)
		{
			CalendarData calData = RemoteWrapper.GetCalendarEvents(Global.CurrentUser, Global.CurrentUser.domain, Global.CurrentUser.userName, "");
			List<Tuple<DateTime, DateTime, Event>> events = new List<Tuple<DateTime, DateTime, Event>>();
			if (calData != null)
			{
				foreach (VCalendar vcal in calData.ParsedEvents)
				{
					foreach (Event evt in vcal.EventList)
					{
						foreach (DateTime date in evt.DatesInRange(today, today.AddDays(1), vcal, UserInformation.GetUserTimeZoneBias(evt.DateStart.Date)))
						{
							DateTime[] startStop = evt.Constrain(date, today);
							if (startStop != null)
								events.Add(Tuple.Create(startStop[0], startStop[1], evt));
						}
					}
				}
			}
			events.Sort(delegate(Tuple<DateTime, DateTime, Event> x, Tuple<DateTime, DateTime, Event> y) { return x.Item1.CompareTo(y.Item1); });
			lblEventCount.Text = events.Count.ToString("N0");
			foreach (Tuple<DateTime, DateTime, Event> evt in events)
				AddRow(tblEvents, string.Format("{0:t} - {1:t}", evt.Item1, evt.Item2), evt.Item3.Summary, evt.Item3.Location);
		}

		/// <summary>The tasks not completed (as the task list's Incomplete filter) whose due date is today or earlier.</summary>
		private void ShowTasks(DateTime today)
		{
			TaskData tasks = RemoteWrapper.GetTasks(Global.CurrentUser, Global.CurrentUser.domain, Global.CurrentUser.userName, "");
			List<Tuple<DateTime, Todo>> due = new List<Tuple<DateTime, Todo>>();
			foreach (TaskEventData taskEvent in tasks.Events)
			{
				VCalendar v = VCalendar.Parse(taskEvent.Data);
				if (v.TodoList.Count == 0)
					continue;
				Todo todo = v.TodoList[0];
				if (todo.PercentComplete == 100 || todo.Status == EventStatus.Completed || todo.Due.Date == DateTime.MinValue)
					continue;
				DateTime dueDate = v.Adjust(todo.Due, UserInformation.GetUserTimeZoneBias(todo.Due.Date));
				if (dueDate.Date <= today)
					due.Add(Tuple.Create(dueDate, todo));
			}
			due.Sort(delegate(Tuple<DateTime, Todo> x, Tuple<DateTime, Todo> y) { return x.Item1.CompareTo(y.Item1); });
			lblTaskCount.Text = due.Count.ToString("N0");
			foreach (Tuple<DateTime, Todo> task in due)
				AddRow(tblTasks, String.Format("{0:MM/dd/yyyy} {0:t}", task.Item1), task.Item2.Summary);
		}
	}
}
