/*
 * Login master page code-behind: once the Load event fires it registers the shared style sheets
 * and fills the DynamicLinks literal with a product link followed by any configured keyword and
 * company links.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using EvbeDex.Common;
using EvbeDex.Web;
using EvbeDex.Web.Controls;
using System.Reflection;
using QualeLio.HelperClasses;
using System.Text;
using System.Threading;
using QualeLio;

namespace EvbeDex.MasterPages.V5
{
    public class Login : QualeLio.HelperClasses.CustomMasterPage
    {
        protected HtmlHead Head1;
        protected FavIconControl FavIcon1;
        protected HtmlForm form1;
        protected GlobalizedLabel Glbl6;
        protected ContentPlaceHolder MPH;
        protected Literal lblCopyright;
        protected Literal DynamicLinks;
        protected QualeLio.UserControls.CommonScripts Scripts1;
        protected ContentPlaceHolder Scripts;

        /// <summary>
        /// When the page is initialized
        /// </summary>
        /// <param name="e">Passed arguments</param>
        protected override void OnInit(System.EventArgs e)
        {
            // The handler is attached before base.OnInit so it is in place when this master's Load
            // event fires.
            this.Load += new EventHandler(LoginPageNewLook_Load);
            base.OnInit(e);
        }

        private void LoginPageNewLook_Load(object sender, EventArgs e)
        {
            Web.HttpHandlers.CommonCssHandler.RegisterCommonCssFile(this, "SM5;SV5;Telerik"); //All
            DynamicLinks.Text = string.Format("<a href='{0}' target='_blank'>{1}</a>", Global.Content_ProductUrl, CustomMailPage.ShortApplicationFriendlyName + " " + Assembly.GetExecutingAssembly().GetName(false).Version.ToString(2)) + GetPipedContentLinks();
        }

        public string GetPipedContentLinks()
        {
            StringBuilder result = new StringBuilder();
            // Each extra link is added only when both its URL and its text are non-empty, and each
            // is preceded by a pipe padded with non-breaking spaces.
            if (!string.IsNullOrEmpty(Global.Content_KeywordUrl) && !string.IsNullOrEmpty(Global.Content_KeywordText))
            {
                // #lang# in the URL becomes the current culture name, e.g. en-US, and #version#
                // the product version to three parts, e.g. 5.2.1.
                result.AppendFormat("&nbsp;|&nbsp;<a href='{0}' target='_blank'>{1}</a>", Global.Content_KeywordUrl.Replace("#lang#", System.Threading.Thread.CurrentThread.CurrentCulture.ToString()).Replace("#version#", EvbeDex.Web.Controls.ProductNameAndVersion.ProductVersion.ToString(3)), Global.Content_KeywordText);
            }
            if (!string.IsNullOrEmpty(Global.Content_CompanyText) && !string.IsNullOrEmpty(Global.Content_CompanyUrl))
            {
                result.AppendFormat("&nbsp;|&nbsp;&copy; {2} <a href='{0}' target='_blank'>{1}</a>", Global.Content_CompanyUrl.Replace("#lang#", System.Threading.Thread.CurrentThread.CurrentCulture.ToString()).Replace("#version#", EvbeDex.Web.Controls.ProductNameAndVersion.ProductVersion.ToString(3)), Global.Content_CompanyText, Math.Max(2008, DateTime.Now.Year));
            }
            return result.ToString();
        }
    }
}
