/*
 * Code-behind for a master page that only declares the head, form, title, tip text and three
 * content placeholders of the welcome layout. It has no logic of its own.
 */
using System;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;

using EvbeDex.Common;
using EvbeDex.Web;
using EvbeDex.Web.Controls;

using QualeLio.HelperClasses;

using EvbeDex.ZallaLio.Remoting;

namespace QualeLio.MasterPages.Apathy
{
    public class WelcomePage : System.Web.UI.MasterPage
    {
        protected HtmlHead Head1;
        protected HtmlForm form1;
        protected CustomPageTitle CustomPageTitle1;
        protected QualeLio.UserControls.Spacer Spacer0;
        protected ContentPlaceHolder BPH;
        protected ContentPlaceHolder BrPH;
        protected QualeLio.UserControls.TipText TipText1;
        protected ContentPlaceHolder MPH;
        protected Literal lblCopyright;

        /// <summary>
        /// Nothing happens on load. All content comes from the markup and the pages that fill the
        /// placeholders.
        /// </summary>
        protected void Page_Load(object sender, EventArgs e)
        {
        }
    }
}
