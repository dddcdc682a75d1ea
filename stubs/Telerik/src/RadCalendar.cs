// Stand-in for Telerik RadControls: a month calendar whose days post back to select them.
using System;
using System.Globalization;
using System.Web.UI;
using System.Web.UI.WebControls;
using Telerik.WebControls.Base.Calendar.Events;
using DayRenderEventArgs = Telerik.WebControls.Base.Calendar.Events.DayRenderEventArgs;

namespace Telerik.WebControls
{
	/// <summary>
	/// Renders the month of FocusedDate as a table; a day link selects that day (SelectionChanged),
	/// the arrows move the month (DefaultViewChanged). DayRender lets the page change each day cell.
	/// </summary>
	public class RadCalendar : RadSkinnedControl, IPostBackEventHandler
	{
		private readonly RadDateCollection selectedDates = new RadDateCollection();

		public delegate void SelectedDatesEventHandler(object sender, SelectedDatesEventArgs e);
		public delegate void DayRenderEventHandler(object sender, DayRenderEventArgs e);
		public delegate void DefaultViewChangedEventHandler(object sender, DefaultViewChangedEventArgs e);

		public event SelectedDatesEventHandler SelectionChanged;
		public event DayRenderEventHandler DayRender;
		public event DefaultViewChangedEventHandler DefaultViewChanged;

		public DayNameFormat DayNameFormat { get; set; } = DayNameFormat.FirstTwoLetters;
		public bool ShowRowHeaders { get; set; }
		public bool ShowColumnHeaders { get; set; } = true;
		public string RowHeaderImage { get; set; }
		public string ViewSelectorImage { get; set; }
		public bool EnableViewSelector { get; set; }
		public bool UseColumnHeadersAsSelectors { get; set; } = true;

		public DateTime FocusedDate
		{
			get { object o = ViewState["FocusedDate"]; return o == null ? DateTime.Today : (DateTime)o; }
			set { ViewState["FocusedDate"] = value; }
		}

		public RadDateCollection SelectedDates { get { return selectedDates; } }

		public DateTime SelectedDate
		{
			get { return selectedDates.Count > 0 ? selectedDates[0].Date : DateTime.MinValue; }
			set
			{
				selectedDates.Clear();
				selectedDates.Add(new RadDate(value.Date));
			}
		}

		protected override object SaveViewState()
		{
			long[] ticks = new long[selectedDates.Count];
			for (int i = 0; i < ticks.Length; i++)
				ticks[i] = selectedDates[i].Date.Ticks;
			return new Pair(base.SaveViewState(), ticks);
		}

		protected override void LoadViewState(object savedState)
		{
			Pair p = (Pair)savedState;
			base.LoadViewState(p.First);
			selectedDates.Clear();
			foreach (long t in (long[])p.Second)
				selectedDates.Add(new RadDate(new DateTime(t)));
		}

		protected override HtmlTextWriterTag TagKey { get { return HtmlTextWriterTag.Table; } }

		protected override void RenderContents(HtmlTextWriter writer)
		{
			DateTime month = new DateTime(FocusedDate.Year, FocusedDate.Month, 1);
			DateTimeFormatInfo dtf = CultureInfo.CurrentCulture.DateTimeFormat;
			writer.RenderBeginTag(HtmlTextWriterTag.Tr);
			writer.AddAttribute(HtmlTextWriterAttribute.Colspan, ShowRowHeaders ? "8" : "7");
			writer.RenderBeginTag(HtmlTextWriterTag.Th);
			RenderLink(writer, "month:" + month.AddMonths(-1).ToString("yyyy-MM-dd"), "&lt;");
			writer.Write(" " + month.ToString("Y") + " ");
			RenderLink(writer, "month:" + month.AddMonths(1).ToString("yyyy-MM-dd"), "&gt;");
			writer.RenderEndTag();
			writer.RenderEndTag();
			DateTime day = month.AddDays(-(((int)month.DayOfWeek - (int)dtf.FirstDayOfWeek + 7) % 7));
			if (ShowColumnHeaders)
			{
				writer.RenderBeginTag(HtmlTextWriterTag.Tr);
				if (ShowRowHeaders)
				{
					writer.RenderBeginTag(HtmlTextWriterTag.Th);
					if (EnableViewSelector)
						RenderLink(writer, "view:" + month.ToString("yyyy-MM-dd"), "&gt;&gt;");	// selects the whole month
					writer.RenderEndTag();
				}
				for (int i = 0; i < 7; i++)
				{
					writer.RenderBeginTag(HtmlTextWriterTag.Th);
					string name = dtf.GetDayName(day.AddDays(i).DayOfWeek);
					writer.WriteEncodedText(DayNameFormat == DayNameFormat.Full ? name : dtf.GetAbbreviatedDayName(day.AddDays(i).DayOfWeek).Substring(0, Math.Min(DayNameFormat == DayNameFormat.FirstLetter ? 1 : 2, name.Length)));
					writer.RenderEndTag();
				}
				writer.RenderEndTag();
			}
			for (int week = 0; week < 6; week++)
			{
				writer.RenderBeginTag(HtmlTextWriterTag.Tr);
				if (ShowRowHeaders)
				{
					writer.RenderBeginTag(HtmlTextWriterTag.Th);
					RenderLink(writer, "week:" + day.ToString("yyyy-MM-dd"), "&gt;");
					writer.RenderEndTag();
				}
				for (int i = 0; i < 7; i++, day = day.AddDays(1))
				{
					TableCell cell = new TableCell();
					RadCalendarDay info = new RadCalendarDay { Date = day, IsSelected = selectedDates.Contains(day), IsToday = day == DateTime.Today };
					cell.CssClass = (day.Month != month.Month ? "OtherMonth " : "") + (info.IsSelected ? "Selected " : "") + (info.IsToday ? "Today" : "");
					if (DayRender != null)
						DayRender(this, new DayRenderEventArgs(cell, info));
					// the day's link holds the day's text when DayRender wrote one (a cell with controls shows no text), unless that text has links of its own
					if (Page != null && cell.Text.Length == 0)
						cell.Controls.AddAt(0, new LiteralControl("<a href=\"" + Page.ClientScript.GetPostBackClientHyperlink(this, "day:" + day.ToString("yyyy-MM-dd")) + "\">" + day.Day + "</a>"));
					else if (Page != null && cell.Text.IndexOf("<a ", StringComparison.OrdinalIgnoreCase) < 0)
						cell.Text = "<a href=\"" + Page.ClientScript.GetPostBackClientHyperlink(this, "day:" + day.ToString("yyyy-MM-dd")) + "\">" + cell.Text + "</a>";
					cell.RenderControl(writer);
				}
				writer.RenderEndTag();
			}
		}

		private void RenderLink(HtmlTextWriter writer, string argument, string html)
		{
			if (Page != null)
				writer.AddAttribute(HtmlTextWriterAttribute.Href, Page.ClientScript.GetPostBackClientHyperlink(this, argument));
			writer.RenderBeginTag(HtmlTextWriterTag.A);
			writer.Write(html);
			writer.RenderEndTag();
		}

		void IPostBackEventHandler.RaisePostBackEvent(string eventArgument)
		{
			int colon = eventArgument.IndexOf(':');
			DateTime date;
			if (colon < 0 || !DateTime.TryParseExact(eventArgument.Substring(colon + 1), "yyyy-MM-dd", CultureInfo.InvariantCulture, DateTimeStyles.None, out date))
				return;
			switch (eventArgument.Substring(0, colon))
			{
				case "month":
					FocusedDate = date;
					if (DefaultViewChanged != null)
						DefaultViewChanged(this, new DefaultViewChangedEventArgs(date));
					return;
				case "view":
					selectedDates.Clear();
					for (DateTime d = date; d.Month == date.Month; d = d.AddDays(1))
						selectedDates.Add(new RadDate(d));
					break;
				case "week":
					selectedDates.Clear();
					for (int i = 0; i < 7; i++)
						selectedDates.Add(new RadDate(date.AddDays(i)));
					break;
				default:
					SelectedDate = date;
					break;
			}
			FocusedDate = date;
			if (SelectionChanged != null)
				SelectionChanged(this, new SelectedDatesEventArgs(selectedDates));
		}
	}
}
