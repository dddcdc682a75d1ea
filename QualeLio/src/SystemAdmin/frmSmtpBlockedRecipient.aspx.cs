namespace QualeLio.SystemAdmin {
    using System;
    using System.Collections.Generic;
    using EvbeDex.Web;
    using QualeLio.HelperClasses;

    /// <summary>
    /// Adds a domain to the server's forwarding blacklist, or renames the one named by "DomainName";
    /// frmSmtpBlockedRecipients links and redirects here, and the page returns there.
    /// </summary>
    public class frmSmtpBlockedRecipient : CustomPage {
        protected EvbeDex.Web.Controls.ButtonBarIcon SaveIcon;
        protected EvbeDex.Web.Controls.ButtonBarIcon CancelIcon;
        protected EvbeDex.Web.Controls.HyperTextBox txtDomainName;

        protected void Page_Load(object sender, EventArgs e) {
            this.Title = GlobalString("@ForwardingBlacklist");

            if (!IsPostBack) {
                txtDomainName.Text = Request.QueryString["DomainName"] ?? "";
                txtDomainName.Focus();
            }
        }

        protected void SaveIcon_Click(object sender, EventArgs e) {
            string domainName = txtDomainName.Text.Trim();
            if (domainName == "") {
                this.ResultFailure = PageString("ResultNoText");
                return;
            }

            // The edited entry and any entry of the new name are dropped, then the new name is added.
            string oldName = Request.QueryString["DomainName"] ?? "";
            List<string> list = new List<string>();
            foreach (string item in RemoteWrapper.GetForwardBlackList(Global.CurrentUser)) {
                if (String.Compare(item, oldName, true) != 0 && String.Compare(item, domainName, true) != 0)
                    list.Add(item);
            }
            list.Add(domainName);
            RemoteWrapper.SetForwardBlackList(Global.CurrentUser, list.ToArray());
            Response.Redirect(WebPath.VirtualAppPath + "SystemAdmin/frmSmtpBlockedRecipients.aspx");
        }

        protected void CancelIcon_Click(object sender, EventArgs e) {
            Response.Redirect(WebPath.VirtualAppPath + "SystemAdmin/frmSmtpBlockedRecipients.aspx");
        }
    }
}
