/*
 * Panel-bar user control that, on each load, has a new MiniReport write notification markup into a
 * string builder and shows the result in its literal.
 */
using System;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using System.Text;

namespace QualeLio.UserControls.PanelBarTemplates
{
    public partial class Notifications : System.Web.UI.UserControl
    {
        protected override void OnInit(EventArgs e)
        {
            this.Load += new EventHandler(Notifications_Load);
            base.OnInit(e);
        }


        /// <summary>
        /// Nothing is cached between requests, so the notification text is rebuilt every time the
        /// control loads.
        /// </summary>
        void Notifications_Load(object sender, EventArgs e)
        {
            MiniReport mr = new MiniReport();
            StringBuilder sb = new StringBuilder();
            mr.BuildNotification(sb);
            litReport.Text = sb.ToString();
        }
    }
}
