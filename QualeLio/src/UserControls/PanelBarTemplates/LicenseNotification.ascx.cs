using System;
using System.Web.UI.WebControls;

using EvbeDex.Common;

namespace QualeLio.UserControls.PanelBarTemplates
{
    /// <summary>
    /// Side panel telling the system administrator that the product is not activated.
    /// </summary>
    public class LicenseNotification : System.Web.UI.UserControl
    {
        protected Literal litLicense;

        /// <summary>
        /// The panel is shown only while the product is not activated.
        /// </summary>
        public bool ShowThisControl
        {
            get { return !Global.IsActivated; }
        }

        protected override void OnInit(EventArgs e)
        {
            Load += new EventHandler(LicenseNotification_Load);
            base.OnInit(e);
        }

        void LicenseNotification_Load(object sender, EventArgs e)
        {
            litLicense.Text = ShowThisControl ? ResourceManager.GetGlobalResourceString("@LicenseInfo") : "";
        }
    }
}
