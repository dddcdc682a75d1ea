/*
 * Master page class that declares the shared form and content placeholder fields; its Page_Load
 * handler does nothing.
 */
using System;
using System.Web;
using System.Web.SessionState;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace QualeLio.MasterPages
{
    public class Default : System.Web.UI.MasterPage
    {
        protected System.Web.UI.HtmlControls.HtmlForm form1;
        protected System.Web.UI.WebControls.ContentPlaceHolder PH;

        protected void Page_Load(object sender, EventArgs e)
        {

        }

    }
}
