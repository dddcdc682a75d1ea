using System;
using System.Globalization;
using System.Web.UI;
using EvbeDex.Common;
using EvbeDex.Web;
using EvbeDex.Standards.Calendaring;
using EvbeDex.ZallaLio.Remoting;
using EvbeDex.ZallaLio.Remoting.Sharing;
using QualeLio.HelperClasses;
using QualeLio.HelperClasses.Sharing;

namespace QualeLio.Main.Calendar
{
	/// <summary>
	/// Adds a calendar event, or shows and edits the one named by "edit", in the calendar named by "cal"
	/// of the user or of the owner named by "user"; the calendar pages, the panel bar and invitations link here.
	/// </summary>
	public class frmEvent : CustomPage
	{
		protected EvbeDex.Web.Controls.ButtonBarIcon SaveTextImageButton;
		protected EvbeDex.Web.Controls.ButtonBarIcon DeleteImageButton;
		protected EvbeDex.Web.Controls.ButtonBarIcon CancelTextImageButton;
		protected System.Web.UI.WebControls.TextBox SubjectBox;
		protected System.Web.UI.WebControls.TextBox LocationBox;
		protected Telerik.WebControls.RadDateTimePicker StartDatePicker;
		protected Telerik.WebControls.RadDateTimePicker EndDatePicker;
		protected EvbeDex.Web.Controls.ValidatedTextBox DescriptionBox;
		protected Telerik.WebControls.RadWindowManager RadWindowManager1;

		private ShareAccess m_access;
		private bool m_shared;

		protected override void OnInit(EventArgs e)
		{
			SaveTextImageButton.Click += new EventHandler(SaveTextImageButton_Click);
			DeleteImageButton.Click += new EventHandler(DeleteImageButton_Click);
			this.Load += new EventHandler(Page_Load);
			base.OnInit(e);

			RadHelperMail.Setup(StartDatePicker, this);
			RadHelperMail.Setup(EndDatePicker, this);
		}

		protected string CalendarName
		{
			get { return Request.QueryString["cal"] ?? ""; }
		}

		private string ReturnUrl
		{
			get
			{
				string page = Request.QueryString["returnTo"] == "frmEvents" ? "frmEvents.aspx?" : "frmOverview.aspx?";
				return page + "cal=" + Server.UrlEncode(CalendarName) + "&user=" + Server.UrlEncode(Request.QueryString["user"] ?? "")
					+ "&mapped=" + Server.UrlEncode(Request.QueryString["mapped"] ?? "");
			}
		}

		private CalendarData GetCalendar()
		{
			return RemoteWrapper.GetCalendarEvents(Global.CurrentUser, Global.CurrentUser.domain, WebHelper.Current.ResourceOwnerUsername, CalendarName);
		}

		/// <summary>
		/// Takes the event with the given UID out of the calendar and returns its calendar, or null if there is none.
		/// </summary>
		private VCalendar RemoveEvent(CalendarData calData, string UID)
		{
			foreach (CalendarEventData ced in calData.Events)
			{
				if (ced.UID == UID)
				{
					calData.Events.Remove(ced);
					return VCalendar.Parse(ced.Data);
				}
			}
			return null;
		}

		private void Page_Load(object sender, EventArgs e)
		{
			if (Request.QueryString["nc"] != null && Request.QueryString["inpopup"].IsNullOrEmpty())
				CancelTextImageButton.Visible = false;

			try
			{
				WebHelper.Current.VerifyAccess(SharingItem.Calendar, CalendarName, out m_shared, out m_access);
			}
			catch (Exception ex)
			{
				ResultFailure = ex.Message;
				return;
			}
			CancelTextImageButton.NavigateURL = ReturnUrl;

			if (!IsPostBack)
			{
				string UID = Request.QueryString["edit"];
				DeleteImageButton.Visible = UID.HasValue() && m_access == ShareAccess.Full;
				Event evt = null;
				VCalendar v = null;
				if (UID.HasValue())
				{
					CalendarData calData = GetCalendar();
					v = RemoveEvent(calData, UID);
					if (v != null && v.EventList.Count > 0)
						evt = v.EventList[0];
				}

				if (evt != null)
				{
					SubjectBox.Text = evt.Summary;
					LocationBox.Text = evt.Location;
					DescriptionBox.Text = evt.Description;
					StartDatePicker.SelectedDate = v.Adjust(evt.DateStart, UserInformation.GetUserTimeZoneBias(evt.DateStart.Date));
					EndDatePicker.SelectedDate = v.Adjust(evt.DateEnd, UserInformation.GetUserTimeZoneBias(evt.DateEnd.Date));
				}
				else
				{
					// A new event starts on the day ("dt") and hour ("Time") it was asked for, else at the next full hour
					DateTime start = UserInformation.GetUsersLocalTime();
					start = start.Date.AddHours(start.Hour + 1);
					if (Request.QueryString["dt"].HasValue())
						start = DateTime.Parse(Request.QueryString["dt"], CultureInfo.InvariantCulture).Date.AddHours(start.Hour);
					if (Request.QueryString["Time"].HasValue())
						start = start.Date.AddHours(int.Parse(Request.QueryString["Time"]));
					StartDatePicker.SelectedDate = start;
					EndDatePicker.SelectedDate = start.AddHours(1);
				}
			}

			if (m_shared && m_access != ShareAccess.Full)
				WebHelper.Current.SetReadOnly(this);
		}

		protected override void OnPreRender(EventArgs e)
		{
			if (!string.IsNullOrEmpty(Request.QueryString["inpopup"]))
			{
				CancelTextImageButton.ClientSideScriptOnClick = "window.close();";
				CancelTextImageButton.NavigateURL = string.Empty;
				RadHelper.Setup(RadWindowManager1, Page);
			}
			else
				RadWindowManager1.Visible = false;

			base.OnPreRender(e);
		}

		private void Done()
		{
			if (Request.QueryString["inpopup"].HasValue())
				ScriptManager.RegisterClientScriptBlock(Page, GetType(), "CloseWindow", "if (window.opener.UpdateGrid) window.opener.UpdateGrid(); window.close();", true);
			else
				Response.Redirect(ReturnUrl);
		}

		private void DeleteImageButton_Click(object sender, EventArgs e)
		{
			WebHelper.Current.VerifyAccess(SharingItem.Calendar, CalendarName, out m_shared, out m_access);
			if (m_access != ShareAccess.Full)
				return;

			CalendarData calData = GetCalendar();
			VCalendar cal = RemoveEvent(calData, Request.QueryString["edit"]);
			if (cal != null)
			{
				QualeLio.UserControls.EventInvitation.CancelInvitation(cal);
				RemoteWrapper.UpdateCalendarEvents(Global.CurrentUser, Global.CurrentUser.domain, WebHelper.Current.ResourceOwnerUsername, CalendarName, calData);
			}
			Done();
		}

		private void SaveTextImageButton_Click(object sender, EventArgs e)
		{
			WebHelper.Current.VerifyAccess(SharingItem.Calendar, CalendarName, out m_shared, out m_access);
			if (m_access != ShareAccess.Full)
				return;

			if (SubjectBox.Text.Length < 1)
			{
				ResultFailure = PageString("NeedTitle");
				return;
			}
			if (StartDatePicker.SelectedDate == null || EndDatePicker.SelectedDate == null)
			{
				ResultFailure = PageString("InvalidDateOrTime");
				return;
			}

			CalendarData calData = GetCalendar();
			string UID = Request.QueryString["edit"];
			Event evt = new Event();
			VCalendar old = UID.HasValue() ? RemoveEvent(calData, UID) : null;
			if (old != null && old.EventList.Count > 0)
				evt = old.EventList[0]; // an edit keeps what this page does not show (attendees, recurrence, alarms)
			else
			{
				UID = Guid.NewGuid().ToString("n");
				evt.UID = UID;
				evt.Created = new DateTimeZone(DateTime.UtcNow, "UTC");
			}

			DateTime start = StartDatePicker.SelectedDate.Value;
			DateTime end = EndDatePicker.SelectedDate.Value;
			evt.Summary = SubjectBox.Text;
			evt.Location = LocationBox.Text;
			evt.Description = DescriptionBox.Text;
			evt.DateStart = new DateTimeZone(start.Subtract(UserInformation.GetUserTimeZoneBias(start)), "UTC");
			evt.DateEnd = new DateTimeZone(end.Subtract(UserInformation.GetUserTimeZoneBias(end)), "UTC");
			evt.LastModified = new DateTimeZone(DateTime.UtcNow, "UTC");

			VCalendar cal = new VCalendar();
			cal.Method = MethodTypes.Publish;
			cal.EventList.Add(evt);

			CalendarEventData ced = new CalendarEventData();
			ced.UID = UID;
			ced.Data = cal.ToString();
			ced.NextEvent = evt.DateStart.Date;
			calData.Events.Add(ced);
			RemoteWrapper.UpdateCalendarEvents(Global.CurrentUser, Global.CurrentUser.domain, WebHelper.Current.ResourceOwnerUsername, CalendarName, calData);

			Done();
		}
	}
}
