/*
 * Lets a system administrator send one message to all users, one domain, all domain admins, or one
 * user. On the first request, Page_Load fills the sender text and the four target choices, and it
 * shows either a plain text box or a rich editor for the body. Changing the target shows the
 * recipient row only for a single user or domain, and pre-render relabels that row to match. The
 * send button checks required fields before handing everything to the remote server.
 */
using System;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using QualeLio.HelperClasses;

namespace QualeLio.SystemAdmin
{
    public partial class frmSendEmail : CustomPage
    {
        protected override void OnInit(EventArgs e)
        {
            // Handlers are attached during init, before postback events are raised, so they fire
            // on every request.
            ddTo.SelectedIndexChanged += ddTo_SelectedIndexChanged;
            btnSend.Click += btnSend_Click;
            base.OnInit(e);
        }

        void btnSend_Click(object sender, EventArgs e)
        {
            // Recipient text is required only for the single-user and domain targets, and the
            // checks stop at the first missing field.
            if (ddTo.SelectedValue == "email" && string.IsNullOrEmpty(txtTo.Text))
            {
                SetFieldValidationFailure(GlobalString("@EmailAddress"), EvbeDex.Web.ValidationFailureType.MissingField);
                return;
            }
            else if (ddTo.SelectedValue == "domain" && string.IsNullOrEmpty(txtTo.Text))
            {
                SetFieldValidationFailure(GlobalString("@DomainName"), EvbeDex.Web.ValidationFailureType.MissingField);
                return;
            }
            else if (string.IsNullOrEmpty(txtSubject.Text))
            {
                SetFieldValidationFailure(GlobalString("@Subject"), EvbeDex.Web.ValidationFailureType.MissingField);
                return;
            }

            bool sendHtml = false;
            string body = txtBody.Text;
            // The body comes from whichever control Page_Load made visible, and the editor's HTML
            // also switches the send to HTML mode.
            if (editorBody.Visible)
            {
                body = editorBody.Html;
                sendHtml = true;
            }
            if (string.IsNullOrEmpty(body))
            {
                SetFieldValidationFailure(GlobalString("@Message"), EvbeDex.Web.ValidationFailureType.MissingField);
                return;
            }
            // The target kind, sender, recipient, header label, subject and body go to the server
            // in one call, and success shows a page string.
            RemoteWrapper.SendEmailToUsers(Global.CurrentAdmin, ddTo.SelectedValue, txtFrom.Text, txtTo.Text, txtToHeader.Text, txtSubject.Text, body, sendHtml);
            ResultSuccess = PageString("SentEmails");
        }

        void ddTo_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (ddTo.SelectedValue == "email" || ddTo.SelectedValue == "domain")
                trTo.Visible = true;
            else
                trTo.Visible = false;
        }


        protected override void OnPreRender(EventArgs e)
        {
            // Any target other than a single user, including targets whose row is hidden, gets the
            // domain label.
            if (ddTo.SelectedValue == "email")
                GL4.ResourceIDGlobal = "@EmailAddress";
            else
                GL4.ResourceIDGlobal = "@DomainName";

            base.OnPreRender(e);
        }


        protected void Page_Load(object sender, EventArgs e)
        {
            Title = GlobalString("@SendEmail");
            RadHelperMail.Setup(editorBody, (CustomPage)this.Page, Request.Browser);

            if (!IsPostBack)
            {
                // Down-level browsers get the plain text box instead of the rich editor.
                if (EvbeDex.Web.RadHelper.EditorDownlevel(Request.Browser))
                {
                    txtBody.Visible = true;
                    editorBody.Visible = false;
                }
                else
                {
                    txtBody.Visible = false;
                    editorBody.Visible = true;
                }


                EvbeDex.ZallaLio.Remoting.GlobalMailSettingsData settingsData = RemoteWrapper.GetGlobalMailSettings(Global.CurrentAdmin);
                // With a postmaster mailbox set, the sender becomes a quoted display name followed
                // by the address in angle brackets; otherwise it is the name alone.
                if (string.IsNullOrEmpty(settingsData.postMasterMailbox))
                    txtFrom.Text = GlobalString("@SystemAdministrator");
                else
                    txtFrom.Text = "\"" + GlobalString("@SystemAdministrator") + "\" <" + settingsData.postMasterMailbox + ">";
                txtToHeader.Text = GlobalString("@User");

                ddTo.Items.Add(new ListItem(GlobalString("@AllUsers"), "allusers"));
                ddTo.Items.Add(new ListItem(GlobalString("@SpecificDomain"), "domain"));
                ddTo.Items.Add(new ListItem(GlobalString("@AllDomainAdmins"), "alldomainadmins"));
                ddTo.Items.Add(new ListItem(GlobalString("@SpecificUser"), "email"));
            }
        }
    }
}
