// Stand-in for Telerik RadControls: a text field with suggestions (an HTML input with a datalist).
using System;
using System.Collections.Specialized;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace Telerik.WebControls
{
	/// <summary>
	/// The typed text posts back as Text. Suggestions are asked for with a GET carrying
	/// "<UniqueID>$request=<text>": ItemsRequested fills Items, which the page then lists.
	/// </summary>
	public class RadComboBox : RadSkinnedControl, IPostBackDataHandler
	{
		private readonly RadComboBoxItemCollection items = new RadComboBoxItemCollection();

		public event RadComboBoxItemsRequestedEventHandler ItemsRequested;

		public RadComboBoxItemCollection Items { get { return items; } }

		public string Text
		{
			get { return (string)ViewState["Text"] ?? ""; }
			set { ViewState["Text"] = value; }
		}

		/// <summary>Whether this request only asks for suggestions.</summary>
		public bool IsCallBack
		{
			get { return Page != null && Page.Request.QueryString[UniqueID + "$request"] != null; }
		}

		protected override void OnLoad(EventArgs e)
		{
			base.OnLoad(e);
			if (IsCallBack && ItemsRequested != null)
				ItemsRequested(this, new RadComboBoxItemsRequestedEventArgs(Page.Request.QueryString[UniqueID + "$request"]));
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
			writer.AddAttribute(HtmlTextWriterAttribute.Value, Text);
			writer.AddAttribute("list", ClientID + "_list");
			if (!string.IsNullOrEmpty(CssClass))
				writer.AddAttribute(HtmlTextWriterAttribute.Class, CssClass);
			writer.RenderBeginTag(HtmlTextWriterTag.Input);
			writer.RenderEndTag();
			writer.AddAttribute(HtmlTextWriterAttribute.Id, ClientID + "_list");
			writer.RenderBeginTag("datalist");
			foreach (RadComboBoxItem item in items)
			{
				writer.AddAttribute(HtmlTextWriterAttribute.Value, item.Text);
				writer.RenderBeginTag(HtmlTextWriterTag.Option);
				writer.RenderEndTag();
			}
			writer.RenderEndTag();
		}

		bool IPostBackDataHandler.LoadPostData(string postDataKey, NameValueCollection postCollection)
		{
			string text = postCollection[postDataKey];
			if (text == null || text == Text)
				return false;
			Text = text;
			return true;
		}

		void IPostBackDataHandler.RaisePostDataChangedEvent()
		{
		}
	}
}
