using System;
using System.Collections.Generic;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace EvbeDex.Web.Controls
{
	/// <summary>A small bar of icon buttons, each running a script.</summary>
	public class MiniButtonBar : WebControl
	{
		private readonly List<string[]> buttons = new List<string[]>();

		/// <summary>Adds a button: its id, icon, icon when disabled, tool tip and script.</summary>
		public void AddButton(string id, string image, string disabledImage, string toolTip, string script)
		{
			buttons.Add(new[] { id, image, disabledImage, toolTip, script });
		}

		protected override HtmlTextWriterTag TagKey { get { return HtmlTextWriterTag.Div; } }

		protected override void RenderContents(HtmlTextWriter writer)
		{
			string images = WebPath.VirtualSkinPath + (Page != null ? Page.Theme : "") + "/Images/Icons/";
			foreach (string[] b in buttons)
			{
				writer.AddAttribute(HtmlTextWriterAttribute.Id, ClientID + "_" + b[0]);
				writer.AddAttribute(HtmlTextWriterAttribute.Href, "javascript:" + b[4]);
				writer.AddAttribute(HtmlTextWriterAttribute.Title, b[3]);
				writer.RenderBeginTag(HtmlTextWriterTag.A);
				writer.AddAttribute(HtmlTextWriterAttribute.Src, images + b[1]);
				writer.AddAttribute(HtmlTextWriterAttribute.Alt, b[3]);
				writer.RenderBeginTag(HtmlTextWriterTag.Img);
				writer.RenderEndTag();
				writer.RenderEndTag();
			}
		}
	}
}
