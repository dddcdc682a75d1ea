/*
 * Manages the signed-in user's own settings page. On load it fetches the user's mail settings and
 * forward list from the server and fills the embedded settings control with them. On save it reads
 * the control back, writes user, forward and mail settings through RemoteWrapper, then updates the
 * user's entry in the domain GAL and registers client scripts that refresh the parent frame. The
 * session "WeakPassword" flag links the two handlers: load shows the password requirements while
 * it is true, and a save that passes input checks clears it.
 */
namespace QualeLio.Main
{
    using System;
    using System.Web;
    using System.Web.UI;
    using System.Web.UI.WebControls;

    using QualeLio.HelperClasses;
    using QualeLio.UserControls;

    using EvbeDex.ZallaLio.Remoting;
    using EvbeDex.ZallaLio.Remoting.DataClasses;
    using EvbeDex.Web.Controls;

    using Telerik.WebControls;

    /// <summary>
    /// Form to manage the user settings.
    /// </summary>
    public class frmMySettings : CustomPage
    {
        protected ButtonBarIcon btnSave;
        protected ButtonBarIcon btnShowPassword;
        protected RadTabStrip TabStrip;
        protected Telerik.WebControls.Tab Tab1;
        protected Telerik.WebControls.Tab Tab3;
        protected Telerik.WebControls.Tab Tab4;
        protected Telerik.WebControls.Tab Tab2;
        protected Telerik.WebControls.Tab Tab5;
        protected Telerik.WebControls.Tab Tab6;
        protected Telerik.WebControls.Tab Tab7;
        protected UserControls.UserSettings wucUserSettings;

        protected override void OnInit(EventArgs e)
        {
            // Handlers are attached before base.OnInit runs, and the tab strip is handed to the
            // settings control after it.
            this.Load += this.frmMySettings_Load;
            this.btnSave.Click += this.btnSave_Click;
            this.btnShowPassword.Click += this.btnShowPassword_Click;
            base.OnInit(e);

            // Initialize the user settings control by providing it a reference to the
            // tab strip on this form.
            this.wucUserSettings.TabStrip = this.TabStrip;
        }

        /// <summary>
        /// Handles the page load event where depending on the parameters passed 
        /// it will show the password requirements etc.
        /// </summary>
        /// <param name="sender">Param is ignored.</param>
        /// <param name="e">Param is ignored.</param>
        private void frmMySettings_Load(object sender, System.EventArgs e)
        {
            // The flag must be present and true; a missing entry skips the requirements message.
            if (Session["WeakPassword"] != null && (bool)Session["WeakPassword"])
            {
                string details;
                ResultFailure = PasswordStrength.GetRequirementsText(Global.CurrentUser.password, out details, false);
            }

            UserMailSettingsData settings = null;
            MailboxForwardList forwards = null;

            try
            {
                settings = RemoteWrapper.GetUsersMailSettings(Global.CurrentUser, Global.CurrentUser.EmailAddress);
                forwards = RemoteWrapper.GetMailboxForwardList(Global.CurrentUser, Global.CurrentUser.EmailAddress);
                RemoteWrapper.GetDomainSettings(Global.CurrentUser, Global.CurrentUser.domain);
            }
            catch (Exception ex)
            {
                Utility.LogError(ex, "Could not retrieve user information.");
                // Returning here leaves the settings control unfilled, so the page shows only the
                // error text.
                ResultFailure = PageString("ErrorNoUserSettings");
                return;
            }

            this.wucUserSettings.SetFormForExistingUserByUser(Global.CurrentUser, settings, forwards);
            this.wucUserSettings.ShowLdapOptOutCheckbox = false;
            this.wucUserSettings.ShowDomainString = false;

            // Only system admins see the show-password button; everyone else has it hidden on
            // every load.
            if (Global.CurrentUser.securityFlags.IsSystemAdmin)
                this.btnShowPassword.Visible = true;
            else
                this.btnShowPassword.Visible = false;
        }

        /// <summary>
        /// Shows the current password.
        /// </summary>
        /// <param name="sender">Param is ignored</param>
        /// <param name="e">Param is ignored</param>
        private void btnShowPassword_Click(object sender, EventArgs e)
        {
            this.wucUserSettings.ShowPassword();
        }

        /// <summary>
        /// Handles the save button click where it updates the user's settings from the settings form.
        /// </summary>
        /// <param name="sender">Param is ignored</param>
        /// <param name="e">Param is ignored</param>
        private void btnSave_Click(object sender, EventArgs e)
        {
            UserData globalSettings;
            UserMailSettingsData mailSettings;
            MailboxForwardList forwards;

            try
            {
                // Input problems surface as either of two exception types, and both only set the
                // failure text and stop before anything is sent to the server.
                this.wucUserSettings.GetSettings(out globalSettings, out mailSettings, out forwards);
            } 
            catch (HelperClasses.UserInputException userInputException)
            {
                ResultFailure = userInputException.Message;
                return;
            } 
            catch (InvalidInputException invalidInputException)
            {
                ResultFailure = invalidInputException.Message;
                return;
            }


            // Cleared as soon as the input validates, before the server calls below, so it stays
            // false even if those calls then fail.
            Session["WeakPassword"] = false;

            try
            {
                // The three writes run in order, so a forward-list rejection leaves the user
                // update applied and the mail settings unsent.
                RemoteWrapper.UpdateUser(Global.CurrentUser, Global.CurrentUser.EmailAddress, globalSettings);
                RemoteWrapper.SetMailboxForwardList(Global.CurrentUser, Global.CurrentUser.EmailAddress, forwards);
                RemoteWrapper.SetUsersMailSettings(Global.CurrentUser, Global.CurrentUser.EmailAddress, mailSettings);
                ResultSuccess = GlobalString("@SettingsSaved");
            }
            catch (ForwardNotAllowedException ForwardError)
            {
                ResultFailure = GlobalString("@Error_ForwardNotAllowed");
                // Each rejected address is appended on its own line, e.g. two failures give the
                // message followed by "<br>a" and "<br>b".
                foreach (string address in ForwardError.failedAddresses)
                    ResultFailure += "<br>" + address;
                // Returning skips the GAL update and both client scripts.
                return;
            }
            catch (Exception ex)
            {
                // This path does not return, so the GAL update and the left-bar script below still
                // run after a general save failure.
                Utility.LogError(ex, "Could not save changes made to user settings.");
                ResultFailure = PageString("ErrorUserSettingsNotSaved");
            }

            try
            {
                GALCache edit = RemoteWrapper.GetGAL(Global.CurrentUser, Global.CurrentUser.domain);
                UserData user = globalSettings;
                bool newEntry = true;
                // The loop has no break, so every entry whose email matches exactly, case
                // included, gets the new display name, hidden flag, full name and guid.
                foreach (GALUser entry in edit.RawUserList)
                {
                    if (entry.email == user.EmailAddress)
                    {
                        entry.DisplayAs = mailSettings.UserContactInfo.DisplayAs;
                        entry.HideFromLdap = mailSettings.UserContactInfo.HideFromLdap;
                        entry.FullName = mailSettings.UserContactInfo.fullName;
                        entry.guid = mailSettings.UserContactInfo.guid;
                        newEntry = false;
                    }
                }
                // When no entry matched, one is built from the same contact fields and appended,
                // so the user appears in the list exactly once if they were absent.
                if (newEntry)
                {
                    GALUser gAddUser = new GALUser(mailSettings.UserContactInfo.DisplayAs, user.EmailAddress);
                    gAddUser.guid = mailSettings.UserContactInfo.guid;
                    gAddUser.FullName = mailSettings.UserContactInfo.fullName;
                    gAddUser.HideFromLdap = mailSettings.UserContactInfo.HideFromLdap;
                    edit.RawUserList.Add(gAddUser);
                }
                RemoteWrapper.SetGAL(user, user.domain, edit);

                // The full parent reload is only registered while no theme is stored in the
                // session.
                if (Session["Theme"] == null)
                {
                    ScriptManager.RegisterClientScriptBlock(Page, GetType(), "reload", "parent.document.location.reload(true);", true);
                }
            }
            catch { }

            // Registered on every path that reaches the end, both after success and after a
            // general save failure; the parent only reloads its section when it is showing
            // "UserEmail".
            ScriptManager.RegisterStartupScript(Page, GetType(), "UpdateLeftBar", "if (parent.currentSection == 'UserEmail')\r\n                {\r\n                    parent.UpdateSection('reload');\r\n                }", true);
        }

    }
}
