using System;
using System.Web;
using System.Web.Security;
using System.Web.SessionState;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;

namespace QualeLio
{
    public class Logout : QualeLio.HelperClasses.CustomPage
	{
		protected System.Web.UI.HtmlControls.HtmlForm form1;

        public Logout()
        {
            AllowEveryone = true;
        }

        protected override void OnInit(EventArgs e)
        {
            Load += new System.EventHandler(Page_Load);
            base.OnInit(e);
        }

        void Page_Load(object sender, EventArgs e)
        {
            if (!string.IsNullOrEmpty(Request.QueryString["logoutimpersonation"]))
            {
                Global.CurrentUser = null;
                ClientScript.RegisterStartupScript(GetType(), "closeWindow", "window.close();", true);
                return;
            }

            string redirect = "Login.aspx";

            try
            {
                EvbeDex.ZallaLio.Remoting.GlobalMailSettingsData gms = HelperClasses.RemoteWrapper.GetGlobalMailSettings(Global.CurrentUser);
                if (gms.redirectOnLogout)
                    redirect = gms.serverUrl;

				if (Global.CurrentUser != null && Global.CurrentUser != Global.CurrentAdmin)
				{
					EvbeDex.ZallaLio.Remoting.DomainSettingsData ds = HelperClasses.RemoteWrapper.GetDomainSettings(Global.CurrentUser, Global.CurrentUser.domain);
					if (gms.allowDomainsToOverrideUrl && ds.redirectOnLogout)
						redirect = ds.domainUrl;
				}
            }
            catch { }

            FormsAuthentication.SignOut();
            Global.CurrentUser = null;
            Global.CurrentAdmin = null;
            Session.Abandon();

            try
            {
                Response.Cookies["settings"].Value = "";
                Response.Cookies["settings"].Expires = DateTime.MinValue;
            }
            catch { }

            Response.Redirect(redirect);
        }

    }
}
