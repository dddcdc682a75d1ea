// Stand-in for Telerik RadControls: the common part of the date, time and date-time pickers.
using System;
using System.Collections.Specialized;
using System.Globalization;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace Telerik.WebControls
{
	/// <summary>A text field holding a date and/or time; the posted value becomes SelectedDate.</summary>
	public abstract class DatePickerBase : RadSkinnedControl, IPostBackDataHandler
	{
		private readonly RadDateInput dateInput = new RadDateInput();
		private readonly PickerPopupButton datePopupButton = new PickerPopupButton();
		private readonly PickerPopupButton timePopupButton = new PickerPopupButton();
		private readonly RadTimeView timeView = new RadTimeView();
		private readonly RadCalendar calendar = new RadCalendar();

		public event SelectedDateChangedEventHandler SelectedDateChanged;

		/// <summary>Format of the field's text (invariant culture).</summary>
		internal abstract string Format { get; }

		public DateTime? SelectedDate
		{
			get { return (DateTime?)ViewState["SelectedDate"]; }
			set { ViewState["SelectedDate"] = value; }
		}

		public DateTime MinDate { get; set; } = new DateTime(1980, 1, 1);
		public DateTime MaxDate { get; set; } = new DateTime(2099, 12, 31);
		public RadDateInput DateInput { get { return dateInput; } }
		public PickerPopupButton DatePopupButton { get { return datePopupButton; } }
		public PickerPopupButton TimePopupButton { get { return timePopupButton; } }
		public RadTimeView TimeView { get { return timeView; } }
		public RadCalendar Calendar { get { return calendar; } }

		protected override void OnPreRender(EventArgs e)
		{
			base.OnPreRender(e);
			if (Page != null)
				Page.RegisterRequiresPostBack(this);
		}

		protected override void Render(HtmlTextWriter writer)
		{
			writer.AddAttribute(HtmlTextWriterAttribute.Type, "text");
			writer.AddAttribute(HtmlTextWriterAttribute.Name, UniqueID);
			writer.AddAttribute(HtmlTextWriterAttribute.Id, ClientID);
			if (!string.IsNullOrEmpty(CssClass))
				writer.AddAttribute(HtmlTextWriterAttribute.Class, CssClass);
			if (!Enabled)
				writer.AddAttribute(HtmlTextWriterAttribute.Disabled, "disabled");
			writer.AddAttribute(HtmlTextWriterAttribute.Value, SelectedDate.HasValue ? SelectedDate.Value.ToString(Format, CultureInfo.InvariantCulture) : "");
			writer.RenderBeginTag(HtmlTextWriterTag.Input);
			writer.RenderEndTag();
		}

		bool IPostBackDataHandler.LoadPostData(string postDataKey, NameValueCollection postCollection)
		{
			string text = postCollection[postDataKey];
			if (text == null)
				return false;
			DateTime? old = SelectedDate;
			DateTime parsed;
			if (text.Trim().Length == 0)
				SelectedDate = null;
			else if (DateTime.TryParseExact(text.Trim(), Format, CultureInfo.InvariantCulture, DateTimeStyles.None, out parsed)
				|| DateTime.TryParse(text, CultureInfo.CurrentCulture, DateTimeStyles.None, out parsed))
			{
				if (Format == "HH:mm" && old.HasValue)
					parsed = old.Value.Date + parsed.TimeOfDay;
				SelectedDate = parsed < MinDate ? MinDate : parsed > MaxDate ? MaxDate : parsed;
			}
			return Shown(old) != Shown(SelectedDate);
		}

		/// <summary>The date as the field shows it.</summary>
		private string Shown(DateTime? date)
		{
			return date.HasValue ? date.Value.ToString(Format, CultureInfo.InvariantCulture) : "";
		}

		void IPostBackDataHandler.RaisePostDataChangedEvent()
		{
			if (SelectedDateChanged != null)
				SelectedDateChanged(this, new SelectedDateChangedEventArgs());
		}
	}
}
