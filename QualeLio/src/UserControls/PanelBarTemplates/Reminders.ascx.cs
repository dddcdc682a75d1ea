/*
 * Builds the sidebar list of pending calendar and task reminders for the current user and handles
 * the context-menu actions on them. Generate runs in OnInit and calls UpdateReminders, which
 * rescans each store at most every five minutes. It then merges the active reminders of both
 * stores into one time-sorted list and writes rows into the shared sbs skin, which Page_Load
 * renders into Literal1 through FillControl. ManageMenu_ItemClick changes one reminder in the
 * stored calendar or task data and rebuilds sbs, so the same postback shows the result.
 */
namespace QualeLio.UserControls.PanelBarTemplates {
	using System;
	using System.Web;
	using System.Web.UI.WebControls;
	using System.Web.UI.HtmlControls;
	using EvbeDex.ZallaLio.Remoting;
	using System.Collections;
	using EvbeDex.Standards.Calendaring;

	public partial class Reminders : System.Web.UI.UserControl 
	{
		/// <summary>
		/// Holds the built reminder box between Generate and FillControl; null means there is
		/// nothing to show.
		/// </summary>
		QualeLio.HelperClasses.SidebarSkinNewLook sbs;
		
		protected override void OnInit(EventArgs e)
		{
			Load += new EventHandler(this.Page_Load);
			Generate();

			base.OnInit(e);
		}

		/// <summary>
		/// Generate runs in OnInit, once Page is set, so the reminder list is built from stored
		/// data alone on every request.
		/// </summary>
		public Reminders()
		{
		}
		
		public bool HasReminders
		{
			get 
			{
				CalendarData data = QualeLio.HelperClasses.RemoteWrapper.GetCalendarEvents(Global.CurrentUser, Global.CurrentUser.domain, Global.CurrentUser.userName, "");
				TaskData taskData = QualeLio.HelperClasses.RemoteWrapper.GetTasks(Global.CurrentUser, Global.CurrentUser.domain, Global.CurrentUser.userName, "");

				// A null calendar or task store counts as zero reminders, so the property is true
				// when either store has at least one active reminder.
				if ((data != null ? data.ActiveReminders.Count : 0) + (taskData != null ? taskData.ActiveReminders.Count : 0) > 0)
				{										
					return true;
				}
				return false;
			}
		}

		private void Page_Load(object sender, System.EventArgs e)
		{	
			FillControl();
			if(Request.Browser.Browser == "IE" && Request.Browser.MajorVersion < 6)
			{
				RadAjaxManager1.EnableAJAX = false;
			}
			QualeLio.HelperClasses.RadHelperMail.Setup(RMenu, this.Page as QualeLio.HelperClasses.CustomPage);
		}

		protected string PageString(string ID)
		{
			return EvbeDex.Common.ResourceManager.GetGlobalResourceString("UserControls.Reminders_" + ID);
		}

		protected string GlobalString(string ID)
		{
			return EvbeDex.Common.ResourceManager.GetGlobalResourceString(ID);
		}

		private void Generate()
		{
			sbs = new QualeLio.HelperClasses.SidebarSkinNewLook(PageString("Reminders"));
			// UpdateReminders returns false when no row was written, when the calendar could not
			// be read or when anything threw; sbs is then dropped so FillControl renders an empty
			// label.
			if (!UpdateReminders(sbs))
			{
				sbs = null;				
				return;
			}
			sbs.EndRow();
		}

		private void FillControl()
		{
			if (sbs == null)
			{
				Literal1.Text = "";
				return;
			}
			Literal1.Text = sbs.GenerateHTML();
		}

		private bool UpdateReminders(QualeLio.HelperClasses.SidebarSkinNewLook sbs)
		{
			bool retVal = false;

			try
			{

				CalendarData userCal = QualeLio.HelperClasses.RemoteWrapper.GetCalendarEvents(Global.CurrentUser, Global.CurrentUser.domain, Global.CurrentUser.userName, "");
				if (userCal != null)
				{
					if (!userCal.Parsed)
					{
						userCal.ParseAllEvents();
					}
				}
				else
					return false;
				// Check for new reminders and remove invalid active reminders
				if (userCal.LastReminderCheck.AddMinutes(5) < DateTime.Now)
				{
					// Skipped when the user just logged in; otherwise just a periodic check
					if (userCal.LastReminderCheck != DateTime.MinValue)
					{
						if (userCal != null)
						{
							if (!userCal.Parsed)
							{
								userCal.ParseAllEvents();
							}

							// Find new reminders to add to active reminders
							foreach (VCalendar cal in userCal.ParsedEvents)
							{
								foreach (Event evt in cal.EventList)
								{
									// Get the latest time to check for alerts
									DateTime currentReminderSentTime = DateTime.UtcNow;

									// Find the most recent and soonest alert that has passed since our last check (keep in UTC)
									DateTime newReminderSendTime = evt.GetAlertsInRange(userCal.LastReminderCheck.ToUniversalTime(), currentReminderSentTime, cal, QualeLio.HelperClasses.UserInformation.GetUserTimeZoneBias(userCal.LastReminderCheck.ToUniversalTime()));

									// Make sure we have an actual alert
									if (newReminderSendTime != DateTime.MinValue)
									{
										// Keyed by event UID, so a newly found alert time replaces
										// any time stored earlier for that event.
										userCal.ActiveReminders[evt.UID] = newReminderSendTime;	
									}
								}
							}

							// Check each active notice to see if it still exists
							string[] activeReminderUIDs = new String[userCal.ActiveReminders.Keys.Count];
							// Keys are copied to an array first so entries can be removed from
							// ActiveReminders inside the loop.
							userCal.ActiveReminders.Keys.CopyTo(activeReminderUIDs, 0);
							for (int iKeyUIDs = 0; iKeyUIDs < activeReminderUIDs.Length; iKeyUIDs++)
							{
								bool bFound = false;
								foreach (VCalendar cal in userCal.ParsedEvents)
								{
									foreach (Event evt in cal.EventList)
									{								
										if (activeReminderUIDs[iKeyUIDs] == evt.UID)
										{
											bFound = true;
											break;
										}
									}
								}
								if (!bFound)
								{
									// A reminder whose event UID no longer appears in any parsed
									// calendar is dropped, which clears alerts for deleted events.
									userCal.ActiveReminders.Remove(activeReminderUIDs[iKeyUIDs]);
								}
							}
						}
					}
					// The check time is stamped and saved even on the first pass, when
					// LastReminderCheck was DateTime.MinValue and no scan ran. For example, after
					// a stamp at 10:00, a request at 10:04 only displays, while one at 10:06
					// rescans alerts due between 10:00 and 10:06.
					userCal.LastReminderCheck = DateTime.Now;
					QualeLio.HelperClasses.RemoteWrapper.UpdateCalendarEvents(Global.CurrentUser, Global.CurrentUser.domain, Global.CurrentUser.userName, "", userCal);
				}
				// Display the most recent reminders
				SortedList slActiveReminders = new SortedList();

				// Task reminders go into the list first. The list is keyed by alert time, so an
				// event whose time equals a task's replaces that task, and only one item per exact
				// time is shown.
				UpdateRemindersTasks(ref slActiveReminders);

				foreach (VCalendar cal in userCal.ParsedEvents)
				{
					foreach (Event evt in cal.EventList)
					{
						if (userCal.ActiveReminders[evt.UID] != null)
						{
							slActiveReminders[userCal.ActiveReminders[evt.UID]] = evt;
						}
					}
				}

				// Display the reminders
				DateTime prevReminderAlertDate = DateTime.MinValue.Date;
				// The current time is UTC shifted by the user's time zone bias, matching the bias
				// added to task alert times when they were stored.
				DateTime timeNow = DateTime.UtcNow.Add(QualeLio.HelperClasses.UserInformation.GetUserTimeZoneBias(DateTime.UtcNow));
				foreach (DateTime reminderAlertTime in slActiveReminders.Keys)
				{
					string sReminderAlertTime = "";
										
					if (reminderAlertTime < timeNow)
					{
						sReminderAlertTime = "<b>" + PageString("Overdue") + "</b>";
					}
					else
					{
						TimeSpan timeUntilReminderAlert = reminderAlertTime.Subtract(timeNow);
						// Only the largest whole unit is shown: 26 hours ahead gives "1 day", 90
						// minutes gives "1 hour", and less than one minute ahead counts as
						// overdue.
						if (timeUntilReminderAlert.TotalDays >= 1)
						{
							sReminderAlertTime = timeUntilReminderAlert.Days + " " + (timeUntilReminderAlert.Days == 1 ? PageString("day") : PageString("days"));
						}
						else if (timeUntilReminderAlert.TotalHours >= 1)
						{
							sReminderAlertTime = timeUntilReminderAlert.Hours + " " + (timeUntilReminderAlert.Hours == 1 ? PageString("hour") : PageString("hours"));
						}
						else if (timeUntilReminderAlert.TotalMinutes >= 1)
						{
							sReminderAlertTime = timeUntilReminderAlert.Minutes+ " " + (timeUntilReminderAlert.Minutes == 1 ? PageString("minute") : PageString("minutes"));
						}
						else
						{
							sReminderAlertTime = "<b>" + PageString("Overdue") + "</b>";
						}
					}
					string sReminderData = "";
					string sReminderText = "";
					if(slActiveReminders[reminderAlertTime].GetType() == typeof(Event))
					{
						Event evt = (Event)slActiveReminders[reminderAlertTime];
						sReminderData = "E" + evt.UID; // E or T so we know which it was, as they could have the same UID
						sReminderText = evt.Summary;
					}
					else
					{
						Todo todo = (Todo)slActiveReminders[reminderAlertTime];
						sReminderData = "T" + todo.UID; // E or T so we know which it was, as they could have the same UID
						sReminderText = todo.Summary;
					}
					// The prefixed id is escaped by JavaScriptStringEncode before it goes into the
					// double-quoted script string inside the single-quoted onClick attribute.
					sReminderAlertTime = String.Format("<a href=\"#\" onClick='SetHiddenField(\"{0}\"); ShowRemMenu(event);'>{1}<img src=\"{2}\" align</a>", 
						JavaScriptStringEncode(sReminderData), 
						sReminderAlertTime, 
						(this.Page as QualeLio.HelperClasses.CustomPage).SkinPath + "images/misc/contextmenu.gif");
					retVal = true;
					sbs.NewRow();
					// An alert exactly at midnight shows only the date, such as "3/05:". Otherwise
					// the date and time appear on the first row of each day and later rows on that
					// day show the time alone, which works because keys arrive in ascending time
					// order.
					if (reminderAlertTime.TimeOfDay.TotalSeconds < 1)
					{
						sbs.AddColumn(String.Format("{0:M/dd}:", reminderAlertTime), "Label");
					}
					else if(reminderAlertTime.Date != prevReminderAlertDate)
					{
						sbs.AddColumn(String.Format("{0:M/dd} {0:t}:", reminderAlertTime), "Label");
					}
					else
					{
						sbs.AddColumn(String.Format("{0:t}:", reminderAlertTime), "Label");
					}
					sbs.AddColumn(sReminderAlertTime,"Right");
					sbs.NewRow();
					// The summary is HTML-encoded and the prefixed id is URL-encoded into the link
					// to the reminder page.
					sbs.AddColumn(String.Format("<a href=\"{1}\">{0}</a>", HttpUtility.HtmlEncode(sReminderText), EvbeDex.Web.WebPath.VirtualAppPath + "Main/Calendar/frmReminder.aspx?view=" + HttpUtility.UrlEncode(sReminderData)), 2, "Text");
					prevReminderAlertDate = reminderAlertTime.Date;
				}
			}
			catch{ retVal = false; }
			// Any exception inside the try yields false, so Generate discards the partly built box
			// rather than showing it.
			return retVal;
		}


		private static string JavaScriptStringEncode(string value)
		{
			if (value == null)
				return "";
			System.Text.StringBuilder sb = new System.Text.StringBuilder(value.Length);
			foreach (char c in value)
			{
				if ((c >= 'a' && c <= 'z') || (c >= 'A' && c <= 'Z') || (c >= '0' && c <= '9') || c == '-' || c == '_' || c == '.' || c == '@')
					sb.Append(c);
				else
					sb.AppendFormat("\\u{0:x4}", (int)c);
			}
			return sb.ToString();
		}

		/// <summary>
		/// Does for tasks what UpdateReminders does for events: it rescans at most every five
		/// minutes, prunes reminders for deleted tasks and saves. It then adds every active task
		/// reminder to the caller's list, keyed by its time.
		/// </summary>
		private void UpdateRemindersTasks(ref SortedList sl)
		{
			TaskData userTasks = QualeLio.HelperClasses.RemoteWrapper.GetTasks(Global.CurrentUser, Global.CurrentUser.domain, Global.CurrentUser.userName, "");
			if (userTasks != null)
			{
				if (!userTasks.Parsed)
				{
					userTasks.ParseAllEvents();
				}
			}
			else
				return;
			// Check for new reminders and remove invalid active reminders
			if (userTasks.LastReminderCheck.AddMinutes(5) < DateTime.Now)
			{
				// Skipped when the user just logged in; otherwise just a periodic check
				if (userTasks.LastReminderCheck != DateTime.MinValue)
				{
					if (userTasks != null)
					{
						if (!userTasks.Parsed)
						{
							userTasks.ParseAllEvents();
						}

						// Find new reminders to add to active reminders
						foreach (VCalendar cal in userTasks.ParsedEvents)
						{
							foreach (Todo todo in cal.TodoList)
							{
								// Get the latest time to check for alerts
								DateTime currentReminderSentTime = DateTime.UtcNow;
								
								// Find the most recent and soonest alert that has passed since our last check (keep in UTC)
								DateTime newReminderSendTime = todo.GetAlertsInRange(userTasks.LastReminderCheck.ToUniversalTime(), currentReminderSentTime, cal);

								// Make sure we have an actual alert
								if (newReminderSendTime != DateTime.MinValue)
								{
									// The user's time zone bias is added to the task alert time
									// before it is stored, so stored task times share the shifted
									// clock used for display.
									userTasks.ActiveReminders[todo.UID] = newReminderSendTime.Add(QualeLio.HelperClasses.UserInformation.GetUserTimeZoneBias(newReminderSendTime));	
								}							
							}
						}

						// Check each active notice to see if it still exists
						string[] activeReminderUIDs = new String[userTasks.ActiveReminders.Keys.Count];
						userTasks.ActiveReminders.Keys.CopyTo(activeReminderUIDs, 0);
						for (int iKeyUIDs = 0; iKeyUIDs < activeReminderUIDs.Length; iKeyUIDs++)
						{
							bool bFound = false;
							foreach (VCalendar cal in userTasks.ParsedEvents)
							{
								foreach (Todo todo in cal.TodoList)
								{								
									if (activeReminderUIDs[iKeyUIDs] == todo.UID)
									{
										bFound = true;
										break;
									}
								}
							}
							if (!bFound)
							{
								userTasks.ActiveReminders.Remove(activeReminderUIDs[iKeyUIDs]);
							}
						}
					}
				}
				userTasks.LastReminderCheck = DateTime.Now;
				QualeLio.HelperClasses.RemoteWrapper.UpdateTasks(Global.CurrentUser, Global.CurrentUser.domain, Global.CurrentUser.userName, "", userTasks);
			}
			// Collect the active task reminders

			foreach (VCalendar cal in userTasks.ParsedEvents)
			{
				foreach (Todo todo in cal.TodoList)
				{
					if (userTasks.ActiveReminders[todo.UID] != null)
					{
						sl[userTasks.ActiveReminders[todo.UID]] = todo;
					}
				}
			}			
		}

		/// <summary>
		/// Clears calendar reminders only and empties the label; task reminders stay stored.
		/// </summary>
		private void DismissAllButton_Click(object sender, System.EventArgs e)
		{
			CalendarData userCal = QualeLio.HelperClasses.RemoteWrapper.GetCalendarEvents(Global.CurrentUser, Global.CurrentUser.domain, Global.CurrentUser.userName, "");
			userCal.ActiveReminders.Clear();
			QualeLio.HelperClasses.RemoteWrapper.UpdateCalendarEvents(Global.CurrentUser, Global.CurrentUser.domain, Global.CurrentUser.userName, "", userCal);
			Literal1.Text = "";
		}

		private DateTime UserNow
		{
			get { return QualeLio.HelperClasses.UserInformation.GetUsersLocalTime(); }
		}
		protected void ManageMenu_ItemClick(object sender, Telerik.WebControls.RadMenuEventArgs e)
		{
			// EvtUID is expected to hold the id written by UpdateReminders, which starts with 'E'
			// for events or 'T' for tasks. An empty value returns at once, and any other first
			// letter leaves the data untouched but still rebuilds the list.
			string activeReminderUID = EvtUID.Text;
			//assume that the active reminder is active in the calendar data
			DateTime activeReminderSendTime = DateTime.MinValue;

			if (activeReminderUID.Length < 1)
				return;
			if (activeReminderUID[0] == 'T')
			{
				TaskData dat = QualeLio.HelperClasses.RemoteWrapper.GetTasks(Global.CurrentUser, Global.CurrentUser.domain, Global.CurrentUser.userName, "");
				activeReminderUID = activeReminderUID.Substring(1);
				// A reminder that is no longer in the active list, for example one already
				// dismissed, ends the handler without saving or rebuilding.
				if (dat.ActiveReminders[activeReminderUID] != null)
				{
					activeReminderSendTime = (DateTime)dat.ActiveReminders[activeReminderUID];
				}
				else
				{
					return;
				}
				switch (e.Item.Value.ToLowerInvariant())
				{
					case "dismiss":
						dat.ActiveReminders.Remove(activeReminderUID);
						break;
					// Dismiss all clears task and calendar reminders alike, saving the calendar
					// store here and the task store after the switch.
					case "dismissall":
						dat.ActiveReminders.Clear();
						CalendarData userCal = QualeLio.HelperClasses.RemoteWrapper.GetCalendarEvents(Global.CurrentUser, Global.CurrentUser.domain, Global.CurrentUser.userName, "");
						userCal.ActiveReminders.Clear();
						QualeLio.HelperClasses.RemoteWrapper.UpdateCalendarEvents(Global.CurrentUser, Global.CurrentUser.domain, Global.CurrentUser.userName, "", userCal);
					break;
					case "snooze":
						// Snoozing moves the reminder's stored time to 30 minutes after UserNow,
						// the user's local time.
						dat.ActiveReminders[activeReminderUID] = UserNow.AddMinutes(30);
						break;
				}
				// A value starting with snooze may carry its own minute count after the seventh
				// character. When that is missing or not a number, snoozetime stays 0 and any
				// 30-minute snooze set by the plain "snooze" case stands.
				if (e.Item.Value.ToLowerInvariant().StartsWith("snooze"))
				{
					int snoozetime = 0;
					try
					{
						snoozetime = int.Parse(e.Item.Value.Substring(7));
					}
					catch
					{
						snoozetime = 0;
					}
					if (snoozetime != 0)
						dat.ActiveReminders[activeReminderUID] = UserNow.AddMinutes(snoozetime);
				}
			
				QualeLio.HelperClasses.RemoteWrapper.UpdateTasks(Global.CurrentUser, Global.CurrentUser.domain, Global.CurrentUser.userName, "", dat);
			}
			else if (activeReminderUID[0] == 'E')
			{
				CalendarData dat = QualeLio.HelperClasses.RemoteWrapper.GetCalendarEvents(Global.CurrentUser, Global.CurrentUser.domain, Global.CurrentUser.userName, "");
				activeReminderUID = activeReminderUID.Substring(1);
				if (dat.ActiveReminders[activeReminderUID] != null)
				{
					activeReminderSendTime = (DateTime)dat.ActiveReminders[activeReminderUID];
				}
				else
				{
					return;
				}
				switch (e.Item.Value.ToLowerInvariant())
				{
					case "dismiss":
						dat.ActiveReminders.Remove(activeReminderUID);
						break;
					case "dismissall":
						dat.ActiveReminders.Clear();
						TaskData usertasks = QualeLio.HelperClasses.RemoteWrapper.GetTasks(Global.CurrentUser, Global.CurrentUser.domain, Global.CurrentUser.userName, "");
						usertasks.ActiveReminders.Clear();
						QualeLio.HelperClasses.RemoteWrapper.UpdateTasks(Global.CurrentUser, Global.CurrentUser.domain, Global.CurrentUser.userName, "", usertasks);
						break;
					case "snooze":
						dat.ActiveReminders[activeReminderUID] = UserNow.AddMinutes(30);
						break;
				}
				// Same snooze handling as for tasks, but the minutes start after the sixth
				// character: "snooze15" sets the reminder 15 minutes after UserNow, while plain
				// "snooze" parses an empty string, fails and keeps 30 minutes.
				if (e.Item.Value.ToLowerInvariant().StartsWith("snooze"))
				{
					int snoozetime = 0;
					try
					{
						snoozetime = int.Parse(e.Item.Value.Substring(6));
					}
					catch
					{
						snoozetime = 0;
					}
					if (snoozetime != 0)
						dat.ActiveReminders[activeReminderUID] = UserNow.AddMinutes(snoozetime);
				}

				QualeLio.HelperClasses.RemoteWrapper.UpdateCalendarEvents(Global.CurrentUser, Global.CurrentUser.domain, Global.CurrentUser.userName, "", dat);
			}
			// Page_Load already rendered the box built in OnInit before this handler ran, so the
			// box is rebuilt and rendered again to show the change.
			Generate();
			FillControl();
		}

}
}
