/*
 * Error-screen master page whose only code registers the shared SM5, SV5 and Telerik style sets on
 * every load; its head, form, content placeholders and script controls come from its markup.
 */
using System;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using QualeLio.HelperClasses;
using EvbeDex.ZallaLio.Remoting;
using EvbeDex.Web;
using Telerik.WebControls;
using EvbeDex.Web.HttpHandlers;

namespace EvbeDex.MasterPages.V5
{
    /// <summary>
    /// Master page that sets up an error screen
    /// </summary>
    public partial class Error : CustomMasterPage
    {
        protected void Page_Load(object sender, EventArgs e)
        {
            CommonCssHandler.RegisterCommonCssFile(this, "SM5;SV5;Telerik");
        }

    }
}
