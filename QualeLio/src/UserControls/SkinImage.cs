using System.ComponentModel;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using QualeLio.HelperClasses;

namespace QualeLio.UserControls
{
    /// <summary>
    /// Custom web server control that when rendered, places an image path depending on what skin 
    /// is currently selected for the user.
    /// </summary>
    [DefaultProperty("ImageFile"),
        ToolboxData("<{0}:SkinImage runat=server ImageFile=\"\"></{0}:SkinImage>")]
    public class SkinImage : System.Web.UI.WebControls.WebControl
    {
        #region Data Members
        /// <summary>
        /// Backing field for ImageFile; it is null until set.
        /// </summary>
        private string text;
        #endregion

        #region Member Properties
        /// <summary>
        /// Image file path that will prepend the skin's path when rendered.
        /// </summary>
        [
        Bindable(true),
        Category("Appearance"),
        DefaultValue(""),
        ]
        public string ImageFile
        {
          get
          {
            return text;
          }

          set
          {
            text = value;
          }
        }
        #endregion

        #region Control Functions
        /// <summary>
        /// Renders the image control
        /// </summary>
        /// <param name="output"></param>
        protected override void RenderContents(HtmlTextWriter output)
        {
            // Designer preview uses a fixed default skin path because no page skin exists at
            // design time.
            if (Site != null && Site.DesignMode)
            {
                output.Write("<img src=\"/SMWeb2/Skins/_default/Images/" + ImageFile + "\" align=absMiddle border=0>");
            }
            else
            {
                // The page must derive from CustomPage; on any other page this throws. ImageFile
                // is written without encoding.
                output.Write("<img src=\"" + ((this.Page as CustomPage).SkinPath + "Images/" + ImageFile) + "\" align=absMiddle border=0>");
            }
        }
        #endregion
    }
}
