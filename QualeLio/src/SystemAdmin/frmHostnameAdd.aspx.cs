/*
 * Checks an IP address and hostname typed by an administrator, then stores them as an
 * "ip=hostname" entry in the global mail settings fetched through RemoteWrapper. Saving reads the
 * whole settings object and removes the first entry whose IP part matches the typed IP, ignoring
 * case. It then appends the new pair, writes the full object back and redirects to the hostname
 * list.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Web;
using System.Web.SessionState;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;

using EvbeDex.Web.Controls;
using QualeLio.HelperClasses;
using EvbeDex.ZallaLio.Remoting;
namespace QualeLio.SystemAdmin
{
    public class frmHostnameAdd : CustomPage
    {
        #region Controls
        protected ButtonBarIcon SaveTextImageButton;
        protected ButtonBarIcon CancelTextImageButton;
        protected GlobalizedLabel Globalizedlabel16;
        protected TextBox txtIP;
        protected GlobalizedLabel Globalizedlabel4;
        protected TextBox txtHostname;
        #endregion
        #region Object Events
        override protected void OnInit(EventArgs e)
        {
            Page.Load += new EventHandler(this.Page_Load);
            base.OnInit(e);
        }
        #endregion
        #region Control Events
        protected void Page_Load(object sender, System.EventArgs e)
        {
            this.Title = GlobalString("@Hostnames");
        }

        public void SaveTextImageButton_Click(object sender, System.EventArgs e)
        {
            if (txtIP.Text.Length == 0)
            {
                ResultFailure = PageString("NoIP");
                return;
            }
            if (txtHostname.Text.Length == 0)
            {
                ResultFailure = PageString("NoHost");
                return;
            }
            try
            {
                // IPAddress.Parse throws on text that is not an IPv4 or IPv6 address, and the
                // catch turns any exception into the formatted failure message.
                IPAddress.Parse(txtIP.Text);
            }
            catch
            {
                ResultFailure = String.Format(GlobalString("@IPNotValid"), txtIP.Text);
                return;
            }

            GlobalMailSettingsData data = RemoteWrapper.GetGlobalMailSettings(Global.CurrentUser);
            // The loop walks a copy, so the live data.ipHostnameMaps can be changed inside it.
            List<string> ipHosts = new List<string>(data.ipHostnameMaps);
            foreach (string ipHost in ipHosts)
            {
                try
                {
                    // An entry with no '=' makes split[1] throw, and the empty catch skips that
                    // entry. Only the text before the first '=' is compared.
                    string[] split = ipHost.Split('=');
                    string ip = split[0];
                    string hostname = split[1];
                    if (ip.ToLowerInvariant() == txtIP.Text.ToLowerInvariant())
                    {
                        data.ipHostnameMaps.Remove(ipHost);
                        break;
                    }
                }
                catch
                {
                }
            }
            data.ipHostnameMaps.Add(txtIP.Text + "=" + txtHostname.Text);
            RemoteWrapper.SetGlobalMailSettings(Global.CurrentUser, data);
            Response.Redirect("frmHostNames.aspx");
        }
        #endregion
    }
}
