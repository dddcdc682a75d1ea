/*
 * Shows and saves the settings that new users in the current user's domain start with, by driving
 * a shared UserSettings control. OnInit wires the handlers and hands the tab strip to that
 * control. Page_Load fetches the stored defaults through RemoteWrapper on every request and puts
 * the control into new-user-defaults mode. btnSave_Click reads the control back and writes the
 * settings to the domain.
 */
namespace QualeLio.DomainAdmin
{
    using System;
    using EvbeDex.ZallaLio.Remoting;
	using QualeLio.HelperClasses ;

    public class frmNewUserDefaultSettings : CustomPage
    {
        protected EvbeDex.Web.Controls.ButtonBarIcon btnSave;
        protected EvbeDex.Web.Controls.ButtonBarIcon btnBack;
        protected Telerik.WebControls.RadTabStrip TabStrip;
        protected Telerik.WebControls.Tab Tab1;
        protected Telerik.WebControls.Tab Tab3;
        protected Telerik.WebControls.Tab Tab4;
        protected Telerik.WebControls.Tab Tab2;
        protected Telerik.WebControls.Tab Tab5;
        protected Telerik.WebControls.Tab Tab9;
        protected Telerik.WebControls.Tab Tab6;
        protected Telerik.WebControls.Tab Tab7;
        protected QualeLio.UserControls.UserSettings wucUserSettings;

        protected override void OnInit(EventArgs e)
        {
            btnSave.Click += new EventHandler(this.btnSave_Click);
            Load += new EventHandler(this.Page_Load);
            btnBack.Click += new EventHandler(this.btnBack_Click);

            base.OnInit(e);

            // Set after base.OnInit, so the control already has the page's tab strip when
            // Page_Load configures it.
            wucUserSettings.TabStrip = TabStrip;
        }

        #region Event Handlers
        private void Page_Load(object sender, System.EventArgs e)
        {
			// Runs on postbacks too, so the control is configured before btnSave_Click, which
			// ASP.NET raises after Load.
			UserSettings settings = RemoteWrapper.GetNewUserDefaultSettings(Global.CurrentUser, Global.CurrentUser.domain);
            wucUserSettings.ShowLdapOptOutCheckbox = false;
            wucUserSettings.SetFormForSettingNewUserDefaults(settings);

            // Fill form if it is not a post back
            if (!IsPostBack)
            {
                // Title and back button are set only on the first request. The back button leads
                // to the system domain list, so it appears only while impersonating.
                if(Global.IsImpersonating) 
                {
                    Title = PageString("TITLE") + " [" + Global.CurrentUser.domain + "]";
                    btnBack.Visible = true;
                }
                
                // This tab is shown only when CustomMailPage.HasEnterpriseFunctionality is true.
                Tab9.Visible = CustomMailPage.HasEnterpriseFunctionality;
            }
        }

        protected void btnBack_Click(object sender, System.EventArgs e)
        {
            Response.Redirect(EvbeDex.Web.WebPath.VirtualAppPath + "SystemAdmin/frmDomains.aspx");
        }

        private void btnSave_Click(object sender, EventArgs e)
        {
            UserSettings settings;


            try
            {
                // Invalid input stops the save, shows the exception's message and makes no remote
                // call.
                wucUserSettings.GetSettings(out settings);
            }
            catch (UserControls.InvalidInputException ex)
            {
                ResultFailure = ex.Message;
                return;
            }

            try
            {
              // Settings are written for Global.CurrentUser.domain. Any failure is logged with the
              // exception, and the user sees the page's generic save error rather than the
              // exception text.
              RemoteWrapper.UpdateDomain(Global.CurrentUser, Global.CurrentUser.domain, settings);
                ResultSuccess = GlobalString("@SettingsSaved");
            }
            catch (Exception ex)
			{
                Utility.LogError(ex, "Could not save new user default settings.");
                ResultFailure = PageString("SaveErrorMessage");
            }
        }
		#endregion
   }
}
