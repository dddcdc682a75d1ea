/*
 * Provides two small layout controls. Spacer draws the transparent image s.gif at the pixel size
 * given by its own int Height and Width, and SpacerDesigner supplies a fixed preview for the
 * designer. IconBarSeparator draws a separator icon from the current page theme at run time, or
 * from a fixed local path in design mode.
 */
using System;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.Design;
using System.ComponentModel;
using System.ComponentModel.Design;
using EvbeDex.Web;

namespace QualeLio.UserControls
{
    public class SpacerDesigner : ControlDesigner
    {
        public override string GetDesignTimeHtml()
        {
            return "<img src=\"file:///c:/inetpub/wwwroot/qualelio/s.gif\" height=\"1\" width=\"1\" alt=\"\"/>";
        }
    }

    [
    Designer(typeof(SpacerDesigner)),
    DefaultProperty("Text"),
    ToolboxData("<{0}:Spacer runat=server />")
    ]
    public class Spacer : Label
    {
        /// <summary>
        /// Plain fields, not view state, and view state is turned off in OnInit, so sizes come from
        /// markup on each request. They start at 0; the DefaultValue attribute only guides
        /// designers.
        /// </summary>
        private int height;
        private int width;


        [
        Bindable(true),
        Category("Appearance"),
        DefaultValue(1)
        ]
        public int Width
        {
            get
            {
                return width;
            }
            set
            {
                width = value;
            }

        }

        [
        Bindable(true),
        Category("Appearance"),
        DefaultValue(1)
        ]
        public int Height
        {
            get
            {
                return height;
            }
            set
            {
                height = value;
            }

        }

        /// <summary>
        /// Walks up the Parent chain to the nearest enclosing CustomPage and returns null if none
        /// is found.
        /// </summary>
        public QualeLio.HelperClasses.CustomPage ParentPage
        {
            get
            {
                QualeLio.HelperClasses.CustomPage p = null;

                Control c = this;
                while (!(c is QualeLio.HelperClasses.CustomPage) && c != null)
                {
                    c = c.Parent;
                    if (c is QualeLio.HelperClasses.CustomPage)
                    {
                        p = (QualeLio.HelperClasses.CustomPage)c;
                    }
                }

                return p;
            }
        }

        protected override void OnInit(EventArgs e)
        {
            // Set before base.OnInit so the control stores nothing in view state.
            this.EnableViewState = false;
            base.OnInit(e);
        }

        /// <summary>
        /// Replaces Label's rendering entirely. Any text is ignored, and only the image tag is
        /// written, rooted at the application's virtual path.
        /// </summary>
        protected override void Render(HtmlTextWriter output)
        {
            string img = WebPath.VirtualAppPath + "s.gif";
            output.Write(string.Format("<img src=\"{0}\" height=\"{1}\" width=\"{2}\"/>", img, Height, Width));
        }
    }

    [
    ToolboxData("<{0}:IconBarSeparator runat=server />"),
    DefaultProperty("Text")
    ]
    public class IconBarSeparator : WebControl
    {
        protected override void Render(HtmlTextWriter output)
        {
            // Design mode has no real Page or theme, so a fixed local image path is used for the
            // preview.
            if (this.Site != null && this.Site.DesignMode)
            {
                output.Write(" &nbsp;<img src=\"file:///c:/inetpub/wwwroot/QualeLio/App_Themes/Default/Images/Icons/Sep.gif\" align=\"absMiddle\" />&nbsp; ");
                return;
            }
            else
            {
                // The path starts at the site root and uses the page's Theme as the folder name
                // under App_Themes.
                output.Write(" &nbsp;<img src=\"/App_Themes/" + this.Page.Theme + "/Images/Icons/Sep.gif\" align=\"absMiddle\" />&nbsp; ");
                return;
            }
        }
    }
}
