// Stand-in for Telerik RadControls: an HTML editor, here a text area holding the HTML.
using System;
using System.Collections.Specialized;
using System.Web.UI;
using Telerik.WebControls.RadEditorUtils;

namespace Telerik.WebControls
{
	public class RadEditor : RadSkinnedControl, IPostBackDataHandler
	{
		private readonly EditorToolbarCollection toolbars = new EditorToolbarCollection();
		private readonly RadSpell radSpell = new RadSpell();

		/// <summary>The edited HTML (posted back from the text area).</summary>
		public string Html
		{
			get { return (string)ViewState["Html"] ?? ""; }
			set { ViewState["Html"] = value; }
		}

		public string[] CssFiles { get; set; }
		public string ToolsFile { get; set; }
		public EditorToolbarCollection Toolbars { get { return toolbars; } }
		public RadSpell RadSpell { get { return radSpell; } }
		public bool EnableDocking { get; set; }
		public bool EnableClientSerialize { get; set; }
		public bool EnableServerSideRendering { get; set; }
		public bool ShowSubmitCancelButtons { get; set; }
		public SpellCheckProvider SpellCheckProvider { get; set; }
		public string SpellCustomDictionarySuffix { get; set; }
		public string SpellDictionaryLanguage { get; set; }
		public string SpellDictionaryPath { get; set; }

		protected override void OnPreRender(EventArgs e)
		{
			base.OnPreRender(e);
			if (Page != null)
				Page.RegisterRequiresPostBack(this);
		}

		protected override void Render(HtmlTextWriter writer)
		{
			writer.AddAttribute(HtmlTextWriterAttribute.Name, UniqueID);
			writer.AddAttribute(HtmlTextWriterAttribute.Id, ClientID);
			writer.AddAttribute(HtmlTextWriterAttribute.Rows, "20");
			writer.AddAttribute(HtmlTextWriterAttribute.Cols, "80");
			writer.RenderBeginTag(HtmlTextWriterTag.Textarea);
			writer.WriteEncodedText(Html);
			writer.RenderEndTag();
		}

		bool IPostBackDataHandler.LoadPostData(string postDataKey, NameValueCollection postCollection)
		{
			string html = postCollection[postDataKey];
			if (html == null || html == Html)
				return false;
			Html = html;
			return true;
		}

		void IPostBackDataHandler.RaisePostDataChangedEvent()
		{
		}
	}
}
