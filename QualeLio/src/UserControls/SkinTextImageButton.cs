/*
 * Renders a web control as one anchor holding an optional themed image and a localized label.
 * Settings are kept in ViewState, so they survive postbacks. Render picks the label from a global
 * resource, a page-scoped resource or plain Text. It then picks the link's action: a URL, a client
 * script, or a server postback. A postback comes back through RaisePostBackEvent, which fires
 * Click.
 */
using System;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.ComponentModel;
using System.Drawing.Design;
using System.Drawing.Drawing2D;
using System.Web;
using EvbeDex.Web;
using EvbeDex.Common;

namespace QualeLio.UserControls
{
	[DefaultProperty("Text"), ToolboxData("<{0}:SkinTextImageButton runat=server></{0}:SkinTextImageButton>"), DefaultEvent("Click")]
	public class SkinTextImageButton : WebControl, IPostBackEventHandler
	{
        #region Properties
		[Bindable(true)]
		[Category("Appearance")]
		[DefaultValue("")]
		public string Text
		{
			get
			{
				return (string)ViewState["Text"];
			}

			set
			{
				ViewState["Text"] = value;
			}
		}

        [Bindable(true)]
        [Category("Appearance")]
        [DefaultValue("")]
        public string ResourceIDPage
        {
            get
            {
                return (string)ViewState["ResourceIDPage"];
            }

            set
            {
                ViewState["ResourceIDPage"] = value;
            }
        }

        [Bindable(true)]
        [Category("Appearance")]
        [DefaultValue("True")]
        public bool ShowText
        {
            get
            {
                // An unset value counts as true, matching the designer default.
                if (ViewState["ShowText"] == null)
                    return true;
                return (bool)ViewState["ShowText"];
            }

            set
            {
                ViewState["ShowText"] = value;
            }
        }

        [Bindable(true)]
        [Category("Appearance")]
        [DefaultValue("")]
        public string ResourceIDGlobal
        {
            get
            {
                return (string)ViewState["ResourceIDGlobal"];
            }

            set
            {
                ViewState["ResourceIDGlobal"] = value;
            }
        }

		[Bindable(true)]
		[Category("Appearance")]
		[DefaultValue("")]
		public string ImageFile
		{
			get
			{
				return (string) ViewState["ImageFile"];
			}

			set
			{
                ViewState["ImageFile"] = value;
			}
		}

		[Bindable(true)]
		[Category("Behavior")]
		[DefaultValue("")]
		public string NavigateTarget
		{
			get
			{
				return (string)ViewState["NavigateTarget"];
			}

			set
			{
				ViewState["NavigateTarget"] = value;
			}
		}

		[Bindable(true)]
		[Category("Behavior")]
		[DefaultValue("")]
		public string NavigateURL
		{
			get
			{
				return (string) ViewState["NavigateURL"];
			}

			set
			{
				ViewState["NavigateURL"] = value;
			}
		}

		[Bindable(true)]
		[Category("Behavior")]
		[DefaultValue("")]
		public string ClientSideScriptOnClick
		{
			get
			{
				return (string) ViewState["ClientSideScriptOnClick"];
			}

			set
			{
				ViewState["ClientSideScriptOnClick"] = value;
			}
		}
        #endregion

		protected override void Render(HtmlTextWriter output)
		{
            string sTranslatedText = "";
            string sResourceID = "";

            // A global resource id takes priority over a page resource id, and either one takes
            // priority over Text.
            if (ResourceIDGlobal != null && ResourceIDGlobal.Length > 0)
            {
                sResourceID = ResourceIDGlobal;
                sTranslatedText = ResourceManager.GetGlobalResourceString(ResourceIDGlobal);
            }
            else if (ResourceIDPage != null && ResourceIDPage.Length > 0) //Chops out 'QualeLio.' from the page class name
            {
                string sClassID = "QualeLio.";
                // The base type is used because the runtime page class derives from the
                // code-behind class. For example, QualeLio.Settings.Account becomes
                // Settings.Account, which gives the key Settings.Account_ followed by
                // ResourceIDPage.
                string sClassName = this.Page.GetType().BaseType.ToString();
                if (sClassName.StartsWith(sClassID))
                {
                    sClassName = sClassName.Substring(sClassID.Length);
                }

                sResourceID = ResourceIDPage;
                sTranslatedText = ResourceManager.GetGlobalResourceString(sClassName + "_" + ResourceIDPage, sClassName + "_");
            }
            else
            {
                sTranslatedText = Text;
            }

			// A URL takes priority over a client script, and the link posts back only when neither
			// is set. The target is applied for URL and postback links but not for script links.
			if (NavigateURL != null && NavigateURL.Length > 0)
			{
				output.AddAttribute("href", NavigateURL);
				if (NavigateTarget != null && NavigateTarget.Length > 0)
				{
					output.AddAttribute("target", NavigateTarget);
				}
			}
			else if (ClientSideScriptOnClick != null && ClientSideScriptOnClick.Length > 0)
			{
				output.AddAttribute("href", "#");
				output.AddAttribute("onclick", ClientSideScriptOnClick);
			}
			else
			{
				// The postback reference names this control, so the page sends the event to
				// RaisePostBackEvent.
				output.AddAttribute("href", "javascript:" + Page.ClientScript.GetPostBackEventReference(new PostBackOptions(this)));
				if (NavigateTarget != null && NavigateTarget.Length > 0)
				{
					output.AddAttribute("target", NavigateTarget);
				}
			}

			if (CssClass != null && CssClass.Length > 0)
			{
				output.AddAttribute ( "class", CssClass );
			}
            // Copies an onClick set through Attributes, which this override would not otherwise
            // write because it builds its own tag.
            if (Attributes["onClick"] != null && Attributes["onClick"] != "")
            {
                output.AddAttribute("onClick", Attributes["onClick"]);
            }

			output.RenderBeginTag("a");

            // No image is drawn for the serenity theme, which leaves only text. Page.Theme must be
            // set, or ToLowerInvariant throws.
            if (ImageFile != null && ImageFile.Length > 0 && Page.Theme.ToLowerInvariant() != "serenity")
			{
				if (Site != null && Site.DesignMode) //When DesignMode images will not resolve correctly 
				{
                    output.AddAttribute("src", "file:///c:/inetpub/wwwroot/" + "qualelio/App_Themes/NewLook/Images/" + ImageFile);
				}
				else
				{
					// At run time the image resolves under the skin path for the current theme.
					output.AddAttribute("src", WebPath.VirtualSkinPath + Page.Theme + "/Images/" + ImageFile);
				}
				// The CSS class is put on the img as well as on the anchor.
				if (CssClass != null && CssClass.Length > 0)
				{
					output.AddAttribute ( "class", CssClass );
				}

				output.AddAttribute("border", "0");
				output.RenderBeginTag ( "img" );
				output.RenderEndTag ();
			}
			
			// Design mode shows the resource id. A missing translation falls back to the control
			// ID in brackets, so untranslated buttons stay visible.
			if (ShowText)
			{
				if (Site != null && Site.DesignMode)
				{
                    output.Write("&nbsp;{0}", sResourceID);
				}
                else if (sTranslatedText != null && sTranslatedText.Length > 0)
                {
                    output.Write("&nbsp;" + sTranslatedText);
                }
                else
                {
                    output.Write("&nbsp;[{0}]", ID);
                }
			}

			output.RenderEndTag ();
		}
 
		#region Events

		/// <summary>
		/// The event argument is ignored, and Click is raised only if a handler is attached.
		/// </summary>
		public void RaisePostBackEvent(string eventArgument)
		{
			if (Click != null)
			{
				Click(this, EventArgs.Empty);
			}
		}  

		public event EventHandler Click;

		/// <summary>
		/// Raises Click with EventArgs.Empty, not with the e passed in.
		/// </summary>
		protected virtual void OnClick(EventArgs e)
		{
			if (Click != null)
			{
				Click(this, EventArgs.Empty);
			}
		}

		#endregion
	}   

}

namespace QualeLio.UserControls
{
    /// <summary>
    /// An exception type that carries only a message.
    /// </summary>
    public class InvalidInputException : Exception
    {
        public InvalidInputException(string message)
            : base(message)
        {
        }
    }
}
