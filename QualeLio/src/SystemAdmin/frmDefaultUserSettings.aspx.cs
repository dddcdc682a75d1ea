/*
 * Loads the system-wide default user settings into a shared settings user control and saves them
 * back through the remote wrapper. The page and the control pass a GlobalMailSettingsData object
 * between them. Page_Load fills the control from the current global settings. The save handler
 * reads a new object out of the control, writes it back, and reports a validation message, a saved
 * message or a failure message.
 */
using System;
using EvbeDex.ZallaLio;
using EvbeDex.ZallaLio.Remoting;
using EvbeDex.Web;
using QualeLio.HelperClasses;
using QualeLio.UserControls;
using Telerik.WebControls;
//Purpose: To allow the administrator to set default settings for users
namespace QualeLio.SystemAdmin
{
	public class frmDefaultUserSettings : CustomPage
	{
		protected EvbeDex.Web.Controls.ButtonBarIcon SaveIcon;
		
        protected override void OnInit(EventArgs e)
        {
            SaveIcon.Click += new EventHandler(SaveIcon_Click);
            base.OnInit(e);
            // This runs after base.OnInit, so the control has the tab strip before any load event
            // uses it.
            wucUserSettings.TabStrip = this.TabStrip;
        }
        #region " Page objects for user settings "
		protected Telerik.WebControls.RadTabStrip TabStrip;
		protected Telerik.WebControls.Tab Tab1;
		protected Telerik.WebControls.Tab Tab2;
		protected Telerik.WebControls.Tab Tab3;
		protected Telerik.WebControls.Tab Tab4;
		protected Telerik.WebControls.Tab Tab9;
		protected Telerik.WebControls.Tab Tab5;
		
		protected QualeLio.UserControls.UserSettings wucUserSettings;


        #endregion
        /// <summary>
        /// Runs on every request, postbacks included, and runs before SaveIcon_Click in the page
        /// lifecycle.
        /// </summary>
        protected void Page_Load(object sender, System.EventArgs e)
        {
            GlobalMailSettingsData gmsd = RemoteWrapper.GetGlobalMailSettings(Global.CurrentUser);
            
            
            wucUserSettings.SetFormForSystemDefaultSettings(gmsd);
            wucUserSettings.ShowLdapOptOutCheckbox = false;

        }
        // when they do save 
		protected void SaveIcon_Click(object sender, System.EventArgs e)
		{
			GlobalMailSettingsData gmsd;
			try
			{
				wucUserSettings.GetSystemSettings(out gmsd);
			}
			catch (InvalidInputException iie)
			{
                ResultFailure = iie.Message;
				return;
			}
			
			// Save the settings back
			try
			{
				// If the save fails, the full exception is logged, but the user sees only the
				// page's generic save error.
				RemoteWrapper.SetGlobalMailSettings(Global.CurrentUser, gmsd);
				ResultSuccess = GlobalString("@SettingsSaved");
			}
			catch (Exception ex)
			{
				Utility.LogError(ex, "Could not save system user default settings.");
                ResultFailure = PageString("SaveErrorMessage");
			}
        }
    }
}
