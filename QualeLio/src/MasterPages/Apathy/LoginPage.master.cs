using System;
using EvbeDex.Common;
using EvbeDex.ZallaLio.Remoting;

namespace QualeLio.MasterPages.Apathy
{
    public class LoginPage : System.Web.UI.MasterPage
    {
        #region Controls

        protected System.Web.UI.HtmlControls.HtmlHead Head1;
        protected UserControls.FavIcon FavIcon1;
        protected System.Web.UI.HtmlControls.HtmlForm form1;
        protected EvbeDex.Web.Controls.GlobalizedLabel Glbl6;
        protected UserControls.Spacer Spacer0;
        protected System.Web.UI.WebControls.ContentPlaceHolder PH;
        protected System.Web.UI.WebControls.Literal lblCopyright;

        protected override void OnInit(EventArgs e)
        {
            Load += LoginPageNewLook_Load;

            base.OnInit(e);
        }

        private void LoginPageNewLook_Load(object sender, EventArgs e)
        {
            // The resource key is looked up on every request, postbacks included, so the literal
            // never relies on view state.
            lblCopyright.Text = ResourceManager.GetGlobalResourceString("@Copyright1");
        }

        #endregion
    }
}
