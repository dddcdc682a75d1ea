/*
 * Fills a help popup with three links that open the help site in a new window. The first link
 * points to help for the calling page, and the others to the help topics and help search. The
 * product name and version are also shown.
 */
using System;
using System.Web;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using EvbeDex.ZallaLio.Remoting;
using EvbeDex.Web;
using EvbeDex.Web.Controls;
using QualeLio.HelperClasses;

namespace QualeLio.UserControls.Popups
{
    public class frmHelp : CustomPage
    {
        protected ButtonBarIcon CancelButton;
        protected Label InjectScript;
        protected GlobalizedLabel GlobalizedLabel1;
        protected Literal HelpForThisPage;
        protected Literal HelpContents;
        protected Literal HelpSearch;
        protected Literal ProductName;
        protected GlobalizedLabel GlobalizedLabel2;
        protected GlobalizedLabel Globalizedlabel3;
        protected HtmlAnchor STLink;

        protected void Page_Load(object sender, System.EventArgs e)
        {
            PopupStyle = PopupType.Information;


            string url = Request.QueryString["url"];
            if (string.IsNullOrEmpty(url))
                url = "";

            string extraInfo = Request.QueryString["extraInfo"];
            if (string.IsNullOrEmpty(extraInfo))
                extraInfo = "";

            // The page name is trimmed of spaces and slashes and lowercased before it is used as
            // the help page name.
            url = url.Trim(new char[] {' ', '/'}).ToLowerInvariant();

            // When extraInfo is given, it is URL-encoded and used as the page value instead of the
            // url; otherwise the url is path-encoded and then attribute-encoded, because it goes
            // into an href.
            HelpForThisPage.Text = String.Format("<a target=\"_blank\" href=\"{1}\">{0}</a>", GlobalString("MENU_HelpForThisPage"), String.Format(Utility.GetHelpURL() + "&page={0}", string.IsNullOrEmpty(extraInfo) ? HttpUtility.HtmlAttributeEncode(HttpUtility.UrlPathEncode(url)) : HttpUtility.UrlEncode(extraInfo)));
            HelpContents.Text = String.Format("<a target=\"_blank\" href=\"{1}\">{0}</a>", GlobalString("MENU_HelpTopics"), Utility.GetHelpURL());
            HelpSearch.Text = String.Format("<a target=\"_blank\" href=\"{1}\">{0}</a>", GlobalString("MENU_HelpSearch"), Utility.GetHelpURL() + "&page=search");

            ProductName.Text = CustomMailPage.ApplicationFriendlyName + " " + ApplicationVersion;
        }
    }
}
