/*
 * Shows the recipients of one spooled message, named by the "spoolmessage" query string, and
 * passes "spoolpath" along as it is. On the first request the load handler checks the name, and
 * ShowDetails asks RemoteWrapper for the recipients. lblStuff then gets either an error text or an
 * HTML table of recipients.
 */
using System;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using Telerik.WebControls;
using System.Text;
using QualeLio.HelperClasses;
using EvbeDex.Web.Controls;
using EvbeDex.ZallaLio.Remoting;

namespace QualeLio.SystemAdmin
{
    public partial class frmSpoolDetails : HelperClasses.CustomPage
    {
        protected override void OnInit(EventArgs e)
        {
            Load += new EventHandler(frmSpoolDetails_Load);
            base.OnInit(e);
        }

        void frmSpoolDetails_Load(object sender, EventArgs e)
        {
            Title = GlobalString("@Recipients");
            PopupStyle = PopupType.Information;

            if (!IsPostBack)
            {
                string spoolFileName = Request.QueryString["spoolmessage"];
                // An absent or empty name shows ErrorInvalidFilename without calling the remote
                // service.
                if (spoolFileName != null && spoolFileName != string.Empty)
                {
                    ShowDetails(spoolFileName, Request.QueryString["spoolpath"]);
                }
                else
                {
                    lblStuff.Text = PageString("ErrorInvalidFilename");
                }
            }
        }


        private void ShowDetails(string filename, string spoolname)
        {
            try
            {
                // Keeps only the part before the first dot: "abc.eml" becomes "abc", and a name
                // without a dot is unchanged.
                filename = filename.Split('.')[0];
                SpoolMessageRecipient[] recipients = null;
                bool nonExistent = false;

                try
                {                    
                    recipients = RemoteWrapper.ListSpoolMessageRecipients(Global.CurrentUser, filename, spoolname);
                }
                catch (Exception ex)
                {
                    // Only an error whose message contains "exist", in any letter case, counts as
                    // a deleted message. Any other error leaves recipients null, which shows
                    // ErrorGettingRecipients.
                    if (ex.Message.ToLowerInvariant().IndexOf("exist") > -1)
                    {
                        nonExistent = true;
                    }
                }

                if (nonExistent)
                {
                    lblStuff.Text = PageString("ErrorMessageDeleted");
                }
                else if (recipients == null)
                {
                    lblStuff.Text = PageString("ErrorGettingRecipients");
                }
                else if (recipients.Length == 0)
                {
                    // An empty array is handled apart from a failed lookup.
                    lblStuff.Text = PageString("NoRecipients");
                }
                else
                {
                    System.Text.StringBuilder builder = new StringBuilder();
                    builder.Append("<table class=\"SettingsContent\">");
                    foreach (SpoolMessageRecipient recip in recipients)
                    {
                        string status = GlobalString("@Completed");
                        string err = "";
                        // Every status other than Pending is shown as Completed, and error text is
                        // shown only for pending recipients.
                        if (recip.status == SpoolMessageRecipientStatus.Pending)
                        {
                            if (!string.IsNullOrEmpty(recip.errorMessage))
                            {
                                err = HttpUtility.HtmlEncode(recip.errorMessage);
                            }
                            status = GlobalString("@Pending");
                        }
                        // Address and error text are HTML-encoded because the label writes its
                        // Text out as markup. The line break is added even when there is no error.
                        builder.AppendFormat("<tr><td class=\"SettingsSettingSingle\"><b>{0}</b>: {1}{2}</td></tr>", HttpUtility.HtmlEncode(recip.address), status, "<br />" + err);
                    }

                    builder.Append("</table>");
                    lblStuff.Text = builder.ToString();
                }
            }
            catch
            {
                // Any other exception, for example one raised while building the table, is
                // reported as a deleted message through ResultFailure rather than through
                // lblStuff.
                ResultFailure = PageString("ErrorMessageDeleted");
            }
        }
    }
}
