/*
 * Edits one entry of the current user's SMTP blocked-senders list through the remote wrapper. On
 * first load, the entry named in the SearchString query parameter is shown with its description.
 * On save, the list is fetched again. An entry whose text matches the typed text exactly gets its
 * description replaced. Otherwise the entry named by the query parameter is dropped and a new
 * wildcard entry is appended, so changing the text acts as a rename. Both buttons return to the
 * list page.
 */
namespace QualeLio.SystemAdmin {
    using System;
    using System.Collections.Generic;
    using System.Web;
    using System.Web.Security;
    using System.Web.UI;
    using System.Web.UI.WebControls;
    using System.Web.UI.WebControls.WebParts;
    using System.Web.UI.HtmlControls;
    using EvbeDex.ZallaLio.Remoting;

    using RemoteWrapper = QualeLio.HelperClasses.RemoteWrapper;
    using EvbeDex.Common;
    using EvbeDex.Web;
    using EvbeDex.Common.Text;
    using System.Globalization;

    public class frmSmtpBlockedSender : HelperClasses.CustomPage {
        protected EvbeDex.Web.Controls.ButtonBarIcon SaveIcon;
        protected EvbeDex.Web.Controls.ButtonBarIcon CancelIcon;
        protected EvbeDex.Web.Controls.GlobalizedLabel GlobalizedLabel6;
        protected EvbeDex.Web.Controls.HyperTextBox txtDomainName;
        protected EvbeDex.Web.Controls.GlobalizedLabel Globalizedlabel1;
        protected System.Web.UI.WebControls.TextBox txtDescription;

        protected void Page_Load(object sender, EventArgs e) {
            this.Title = GlobalString("@SMTPBlockedSenders");

            // Fields are filled only on first load so the user's edits are not overwritten on
            // postback; without SearchString the form starts empty for a new entry.
            if (!IsPostBack) {
                if (Request.QueryString["SearchString"] != null) {
                    txtDomainName.Text = Request.QueryString["SearchString"].ToString();
                    // The match is exact and case-sensitive, and the first match wins.
                    foreach (EvbeDex.ZallaLio.Remoting.SmtpKillItem item in BlockedSenders) {
                        if (item.SearchString == txtDomainName.Text) {
                            this.txtDescription.Text = item.Description;
                            break;
                        }
                    }
                }
                txtDomainName.Focus();
            }
        }

        protected void SaveIcon_Click(object sender, EventArgs e)
        {
            // Only a completely empty string is refused; whitespace-only text passes.
            if (txtDomainName.Text == "")
            {
                this.ResultFailure = PageString("ResultNoText");
                return;
            }

            EvbeDex.ZallaLio.Remoting.SmtpKillItem[] oldList = BlockedSenders;

            //look to see if this already exists, if it does we just save and exit
            bool exists = true;
            // exists stays true only when no item's text equals the typed text exactly; each
            // matching item has its description updated and the whole array is written back
            // through BlockedSenders.
            for (int i = 0; i < oldList.Length; i++)
            {
                if (oldList[i].SearchString == txtDomainName.Text)
                {
                    exists = false;

                    oldList[i].SearchString = txtDomainName.Text;
                    oldList[i].Description = this.txtDescription.Text;
                    BlockedSenders = oldList;
                }
            }

            //its new, save and exit
            if (exists)
            {
                List<EvbeDex.ZallaLio.Remoting.SmtpKillItem> list = new List<EvbeDex.ZallaLio.Remoting.SmtpKillItem>();
                // Dropping the entry named by the original query string, compared
                // case-insensitively, turns an edited text into a rename: editing spam.com to
                // spam.net removes spam.com and appends spam.net.
                string searchString = Request.QueryString["SearchString"] ?? "";

                for (int i = 0; i < oldList.Length; i++)
                {
                    if (string.Compare(searchString, oldList[i].SearchString, true, CultureInfo.InvariantCulture) != 0)
                    {
                        list.Add(oldList[i]);
                    }
                }

                // New entries are always created with the WildCard compare type.
                EvbeDex.ZallaLio.Remoting.SmtpKillItem item = new EvbeDex.ZallaLio.Remoting.SmtpKillItem(txtDomainName.Text, this.txtDescription.Text, EvbeDex.ZallaLio.Remoting.KillListCompareType.WildCard);
                list.Add(item);
                BlockedSenders = list.ToArray();
            }
            Response.Redirect(WebPath.VirtualAppPath + "SystemAdmin/frmSmtpBlockedSenders.aspx");
        }


        /// <summary>
        /// Each get is a fresh remote call for the current user, so SaveIcon_Click reads it once
        /// into oldList and writes the edited array back through set.
        /// </summary>
        private EvbeDex.ZallaLio.Remoting.SmtpKillItem[] BlockedSenders {
            get { return RemoteWrapper.GetSmtpKillItems(Global.CurrentUser); }
            set { RemoteWrapper.SetSmtpKillItems(Global.CurrentUser, value); }
        }

        protected void CancelIcon_Click(object sender, EventArgs e) {
            Response.Redirect(WebPath.VirtualAppPath + "SystemAdmin/frmSmtpBlockedSenders.aspx");
        }
    }
}
