/*
 * Shows how full the current user's mailbox is on a button-bar icon. It sums the sizes of the
 * folders listed remotely and compares the total with maxSize from the user's mail settings. It
 * then sets the icon text to a percentage and picks one of ten images by band. Clicking the icon
 * runs client script in the parent frame that opens a report. If the limit is zero or less, the
 * icon is hidden. A failing remote call leaves the icon as the markup set it.
 */
using System;
using System.Drawing;
using System.Timers;
using System.Web;
using System.ComponentModel;
using System.Web.SessionState;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using EvbeDex.Common;
using EvbeDex.ZallaLio.Remoting;
using EvbeDex.Web.Controls;
using QualeLio.HelperClasses;

namespace QualeLio.UserControls
{
    /// <summary>
    /// Summary description for DiskUsageBB.
    /// </summary>
    public class DiskUsageBB : System.Web.UI.UserControl
	{
        protected ButtonBarIcon MailboxLimitIcon;

        #region Web Form Designer generated code
        override protected void OnInit(EventArgs e)
        {
            this.MailboxLimitIcon.Click += new System.EventHandler(this.MailboxLimitIcon_Click);
            // Builds the client script from the virtual application path and the report page with
            // its fixed report query. It then switches the parent's section.
            this.MailboxLimitIcon.ClientSideScriptOnClick = "parent.UpdateFrame('" + EvbeDex.Web.WebPath.VirtualAppPath + "Reports/frmViewReport.aspx?reportId=3C423C57823C4B519A0426B8EF6C15D5&title=MyReports'); parent.UpdateSection('UserReports');";
            base.OnInit(e);
        }
		#endregion

		protected void Page_Load(object sender, System.EventArgs e)
		{
            try
            {
                EvbeDex.ZallaLio.Remoting.Folder[] folders = RemoteWrapper.ListFolders(Global.CurrentUser, Global.CurrentUser.EmailAddress);
                double maxSize = RemoteWrapper.GetUsersMailSettings(Global.CurrentUser, Global.CurrentUser.EmailAddress).maxSize;
                double size = 0d;
                foreach (EvbeDex.ZallaLio.Remoting.Folder fold in folders)
                    size += fold.Size;
                // A limit of zero or less is treated as no limit and also guards the division
                // below.
                if (maxSize > 0)
                {
                    // maxSize is scaled by 1024*1024, so it is compared as megabytes against
                    // folder sizes counted in bytes. For example, a limit of 50 and 31457280 bytes
                    // used gives 0.6.
                    double percentage = size / (maxSize * 1024 * 1024);
                    // 0.6 becomes 60. Math.Round uses banker's rounding by default, so 12.5 rounds
                    // to 12.
                    int percent = (int)Math.Round(percentage * 100, 0);
                    if (percent > 100)
                        percent = 100;
                    if (percent < 0)
                        percent = 0;

                    this.MailboxLimitIcon.Text = string.Format(EvbeDex.Common.ResourceManager.GetGlobalResourceString("@MBPerc"), percent);

                    // Each band covers ten points, and under 20 shares DS10. Values from 90 to 98
                    // use DS90, and 99 and 100 both use DS100, so 60 picks DS60.png.
                    if (percent >= 0 && percent < 20)
                        this.MailboxLimitIcon.ImageFile = "DS10.png";
                    else if (percent >= 20 && percent < 30)
                        this.MailboxLimitIcon.ImageFile = "DS20.png";
                    else if (percent >= 30 && percent < 40)
                        this.MailboxLimitIcon.ImageFile = "DS30.png";
                    else if (percent >= 40 && percent < 50)
                        this.MailboxLimitIcon.ImageFile = "DS40.png";
                    else if (percent >= 50 && percent < 60)
                        this.MailboxLimitIcon.ImageFile = "DS50.png";
                    else if (percent >= 60 && percent < 70)
                        this.MailboxLimitIcon.ImageFile = "DS60.png";
                    else if (percent >= 70 && percent < 80)
                        this.MailboxLimitIcon.ImageFile = "DS70.png";
                    else if (percent >= 80 && percent < 90)
                        this.MailboxLimitIcon.ImageFile = "DS80.png";
                    else if (percent >= 90 && percent < 99)
                        this.MailboxLimitIcon.ImageFile = "DS90.png";
                    else if (percent >= 99)
                        this.MailboxLimitIcon.ImageFile = "DS100.png";
                    else
                        this.MailboxLimitIcon.ImageFile = "DS10.png";
                }
                else
                    this.MailboxLimitIcon.Visible = false;
            }
            catch
            {
            }
		}

        /// <summary>
        /// Gets the virtual application path
        /// </summary>
        protected string VPath
        {
            // This is the same path that OnInit puts into the click script.
            get { return EvbeDex.Web.WebPath.VirtualAppPath; }
        }

        protected void MailboxLimitIcon_Click(object sender, EventArgs e)
        {
        }
    }
}
