using System;
using System.Collections.Specialized;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace QualeLio.UserControls
{
	/// <summary>A date field (its text is the date in the user's short date form) with the browser's date picker.</summary>
	public class PopupCalendar : WebControl, IPostBackDataHandler
	{
		/// <summary>The date as text (short date form).</summary>
		public string DateValue
		{
			get { return (string)ViewState["DateValue"] ?? ""; }
			set { ViewState["DateValue"] = value; }
		}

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
			writer.AddAttribute(HtmlTextWriterAttribute.Value, DateValue);
			writer.AddAttribute(HtmlTextWriterAttribute.Class, "PopupCalendar");
			writer.RenderBeginTag(HtmlTextWriterTag.Input);
			writer.RenderEndTag();
		}

		bool IPostBackDataHandler.LoadPostData(string postDataKey, NameValueCollection postCollection)
		{
			string text = postCollection[postDataKey];
			if (text == null || text == DateValue)
				return false;
			DateValue = text.Trim();
			return true;
		}

		void IPostBackDataHandler.RaisePostDataChangedEvent()
		{
		}
	}
}
