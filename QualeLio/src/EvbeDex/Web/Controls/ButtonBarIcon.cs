using System;
using System.ComponentModel;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace EvbeDex.Web.Controls
{
	/// <summary>
	/// A button of a page's button bar: an icon of the skin with a text. It runs ClientSideScriptOnClick
	/// when set, else with NavigateTarget "doubleclick" opens the first checked row of the page's grid as a
	/// double click would, else opens NavigateURL (in NavigateTarget), else posts back and raises Click.
	/// </summary>
	[DefaultEvent("Click")]
	public class ButtonBarIcon : WebControl, IPostBackEventHandler
	{
		public event EventHandler Click;

		/// <summary>Root namespace of the application's pages, left out of page resource IDs.</summary>
		public static string BaseNamespace = "";

		/// <summary>Image file under the skin's Images folder.</summary>
		public string ImageFile
		{
			get { return (string)ViewState["ImageFile"]; }
			set { ViewState["ImageFile"] = value; }
		}

		public string Text
		{
			get { return (string)ViewState["Text"]; }
			set { ViewState["Text"] = value; }
		}

		public string ResourceIDGlobal
		{
			get { return (string)ViewState["ResourceIDGlobal"]; }
			set { ViewState["ResourceIDGlobal"] = value; }
		}

		public string ResourceIDPage
		{
			get { return (string)ViewState["ResourceIDPage"]; }
			set { ViewState["ResourceIDPage"] = value; }
		}

		public string NavigateURL
		{
			get { return (string)ViewState["NavigateURL"]; }
			set { ViewState["NavigateURL"] = value; }
		}

		public string NavigateTarget
		{
			get { return (string)ViewState["NavigateTarget"]; }
			set { ViewState["NavigateTarget"] = value; }
		}

		public string ClientSideScriptOnClick
		{
			get { return (string)ViewState["ClientSideScriptOnClick"]; }
			set { ViewState["ClientSideScriptOnClick"] = value; }
		}

		/// <summary>Text shown: the text set, else that of the resource ID.</summary>
		public string DisplayText
		{
			get { return !string.IsNullOrEmpty(Text) ? Text : Localizer.Text(this, ResourceIDGlobal, ResourceIDPage) ?? ""; }
		}

		/// <summary>The script the button runs when clicked.</summary>
		public virtual string GetJavascriptCommand()
		{
			if (!string.IsNullOrEmpty(ClientSideScriptOnClick))
				return ClientSideScriptOnClick;
			// "doubleclick": as a double click on the first checked row of the nearest HyperGrid
			if (NavigateTarget == "doubleclick")
				return "var e=document.getElementById('" + ClientID + "'),g=null;while(e&&!(g=e.querySelector&&e.querySelector('table.HyperGrid')))e=e.parentNode;"
					+ "var c=g&&g.querySelector('tr[ondblclick] input[name$=\"$check\"]:checked');if(c)c.closest('tr').ondblclick();void 0;";
			if (!string.IsNullOrEmpty(NavigateURL))
			{
				string url = HttpUtility.JavaScriptStringEncode(ResolveClientUrl(NavigateURL));
				if (!string.IsNullOrEmpty(NavigateTarget))
					return "window.open('" + url + "', '" + HttpUtility.JavaScriptStringEncode(NavigateTarget) + "');";
				return "window.location.href = '" + url + "';";
			}
			return Page == null ? "" : Page.ClientScript.GetPostBackEventReference(this, "") + ";";
		}

		protected override HtmlTextWriterTag TagKey { get { return HtmlTextWriterTag.A; } }

		protected override void AddAttributesToRender(HtmlTextWriter writer)
		{
			base.AddAttributesToRender(writer);
			if (Enabled)
				writer.AddAttribute(HtmlTextWriterAttribute.Href, "javascript:" + GetJavascriptCommand());
			if (string.IsNullOrEmpty(CssClass))
				writer.AddAttribute(HtmlTextWriterAttribute.Class, "ButtonBarIcon");
		}

		protected override void RenderContents(HtmlTextWriter writer)
		{
			if (!string.IsNullOrEmpty(ImageFile) && Page != null)
			{
				writer.AddAttribute(HtmlTextWriterAttribute.Src, WebPath.VirtualSkinPath + Page.Theme + "/Images/" + ImageFile);
				writer.AddAttribute(HtmlTextWriterAttribute.Alt, "");
				writer.RenderBeginTag(HtmlTextWriterTag.Img);
				writer.RenderEndTag();
			}
			writer.WriteEncodedText(DisplayText);
		}

		void IPostBackEventHandler.RaisePostBackEvent(string eventArgument)
		{
			OnClick(EventArgs.Empty);
		}

		protected virtual void OnClick(EventArgs e)
		{
			if (Click != null)
				Click(this, e);
		}
	}
}
