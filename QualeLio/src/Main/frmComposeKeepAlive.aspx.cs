/*
 * Writes the current time and a random number into a label on each load, stores that number in
 * session under "keepalive", and requests the current user's mail settings remotely. Any exception
 * in these steps is swallowed, so the load ends quietly.
 */
using System;
using System.ComponentModel;
using System.Web;
using System.Web.SessionState;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using QualeLio.HelperClasses;
using EvbeDex.Web.Controls;

namespace QualeLio.Main
{
	public class frmComposeKeepAlive : System.Web.UI.Page
	{
        protected Label lblContent;

		#region Web Form Designer generated code
		override protected void OnInit(EventArgs e)
		{
			this.Load += new System.EventHandler(this.frmComposeKeepAlive_Load);
			base.OnInit(e);
		}
		#endregion

        /// <summary>
        /// Initiates session data and executes initial methods
        /// </summary>
        /// <param name="sender">The sender object</param>
        /// <param name="e">The event args</param>
        private void frmComposeKeepAlive_Load(object sender, System.EventArgs e)
        {
            try
            {
                Random r = new Random();
                int iRnd = r.Next();
                // The hh specifier is a 12-hour clock with no AM/PM marker, so the text reads like
                // "03:07:45.120 - 184467".
                this.lblContent.Text = string.Format("{0:hh:mm:ss.fff} - {1}", System.DateTime.Now, iRnd);
                // The session entry gets a new value on every load.
                this.Session["keepalive"] = iRnd;

                // The returned settings are discarded; only the remote call itself takes place.
                QualeLio.HelperClasses.RemoteWrapper.GetUsersMailSettings(Global.CurrentUser, Global.CurrentUser.EmailAddress);
            }
            catch { }
        }
	}
}
