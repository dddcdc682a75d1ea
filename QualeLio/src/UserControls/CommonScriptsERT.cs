using System;
using System.ComponentModel;
using System.Web;
using System.Web.UI;
using System.Web.UI.Design;
using System.Web.UI.WebControls;
using EvbeDex.Web.HttpHandlers;

namespace QualeLio.UserControls
{
	public class CommonScriptsDesigner : ControlDesigner
	{
		public override string GetDesignTimeHtml()
		{
			return "";
		}
	}

	[ToolboxData("<{0}:CommonScripts runat=server />"),
		Designer(typeof(CommonScriptsDesigner)),
		DefaultProperty("Text")]
	public class CommonScripts : System.Web.UI.WebControls.Label
	{
		[Bindable(true),
		Category("Appearance"),
		DefaultValue(1)]
		public int Width
		{
			get
			{
				return (int)ViewState["Width"];
			}

			set
			{
				ViewState["Width"] = value;
			}
		}

		[Bindable(true),
		Category("Appearance"),
		DefaultValue(1)]
		public int Height
		{
			get
			{
				return (int)ViewState["Height"];
			}

			set
			{
				ViewState["Height"] = value;
			}
		}
		
		/// <summary>
		/// Returns the parent page
		/// </summary>
        public QualeLio.HelperClasses.CustomPage ParentPage
		{
			get
			{
                QualeLio.HelperClasses.CustomPage returnPage = null;

				Control ctrl = this;
                while (!(ctrl is QualeLio.HelperClasses.CustomPage) && (ctrl != null))
				{
					ctrl = ctrl.Parent;
                    if (ctrl is QualeLio.HelperClasses.CustomPage)
					{
                        returnPage = (QualeLio.HelperClasses.CustomPage)ctrl;
					}
				}
				return returnPage;
			}
		}

		protected override void OnInit(EventArgs e)
		{
			base.EnableViewState = false;
			base.OnInit(e);
		}
		
		protected override void Render(HtmlTextWriter output)
		{
			output.Write("<script type=\"text/javascript\" src=\"" + CommonJSHandler.GetCommonJSLink(Page, "") + "\"></script>");
		}
	}
}
