/*
 * Renames the domain named in the "domain" query value. On load, the page sets its title, points
 * the cancel button back to that domain's page and shows the old name. On save, the page checks
 * the new name, asks RemoteWrapper to rename the domain, and redirects to the return path carrying
 * the new name.
 */
#region

using System;
using EvbeDex.Common;
using EvbeDex.Web.Controls;
using QualeLio.HelperClasses;

#endregion

namespace QualeLio.SystemAdmin
{
    public class frmRenameDomain : CustomPage
    {
        #region Protected Functions

        protected override void OnInit(EventArgs e)
        {
            // The handler is attached before base.OnInit so it is in place when the Load event
            // fires.
            Load += frmRenameDomain_Load;
            base.OnInit(e);
        }

        #endregion

        #region Protected Controls

        #region SaveTextImageButton

        /// <summary>
        /// The new name is checked by prefixing a placeholder local part and testing the result as
        /// an e-mail address. A rejected name sets ResultFailure and returns before any rename is
        /// attempted.
        /// </summary>
        protected void SaveTextImageButton_Click(object sender, EventArgs e)
        {
            // Check if the new domain name is a valid name
            if (!Parser.VerifyEmail("bob@" + txtNewDomainName.Text))
            {
                ResultFailure = PageString("ErrorBadDomainName");
                return;
            }

            try
            {
                RemoteWrapper.RenameDomain(Global.CurrentUser, DomainName, txtNewDomainName.Text);
            }
            catch (Exception exception)
            {
                // The log entry keeps both names, while the user sees only a generic error string.
                Utility.LogError(exception, string.Format("Failed to rename the domain '{0}' to '{1}'", DomainName, txtNewDomainName.Text));

                ResultFailure = PageString("ErrorRenameFailed");
                return;
            }

            string query = UrlHelper.SetQuerystringValue(GetReturnPath(), "domain", txtNewDomainName.Text, true);
            // The new name goes into both the "domain" and "reloaddomain" query values of the
            // return URL.
            query = UrlHelper.SetQuerystringValue(query, "reloaddomain", txtNewDomainName.Text, true);
            // Passing true ends the response here, so no later page code runs.
            Response.Redirect(query, true);
        }

        #endregion

        #region btnCancel

        protected ButtonBarIcon btnCancel;

        #endregion

        #region SaveTextImageButton

        protected ButtonBarIcon SaveTextImageButton;

        #endregion

        #region Globalizedlabel1

        protected GlobalizedLabel Globalizedlabel1;

        #endregion

        #region Globalizedlabel3

        protected GlobalizedLabel Globalizedlabel3;

        #endregion

        #region lblOldName

        protected System.Web.UI.WebControls.Label lblOldName;

        #endregion

        #region txtNewDomainName

        protected System.Web.UI.WebControls.TextBox txtNewDomainName;

        #endregion

        #endregion

        #region Private Functions

        private void frmRenameDomain_Load(object sender, EventArgs e)
        {
            Title = GlobalString("@Domains");
            // The name is URL-encoded so characters such as '&' cannot break the query string.
            btnCancel.NavigateURL = "frmdomain.aspx?domain=" + Server.UrlEncode(DomainName);
            SetLinks();

            if (!Page.IsPostBack)
                lblOldName.Text = Server.HtmlEncode(DomainName);
        }

        #endregion

        #region Public functions

        public void SetLinks()
        {
        }

        #endregion

        #region Properties

        private string DomainName
        {
            get
            {
                // A missing key gives an empty string rather than null.
                var tmpStr = Request.QueryString["domain"];
                if (tmpStr != null)
                    return tmpStr;
                return string.Empty;
            }
        }

        #endregion
    }
}
