/*
 * Runs on each load of this page once a user is signed in: it writes the current UTC time into a
 * label, then reports pending alert counts. Alert counts are read from the user cache and removed
 * in the same step, so each stored count is reported only once. A negative count means a popup is
 * also wanted. The result is sent as startup scripts that update the parent document's header link
 * and may open the alerts popup.
 */
using System;
using System.Web.UI;
using System.Web.UI.WebControls;
using EvbeDex.ZallaLio.Remoting;

namespace QualeLio
{
    public partial class frmKeepAlive : System.Web.UI.Page
    {
        /// <summary>
        /// Any exception is swallowed, so the page still renders even if the cache or settings
        /// lookup fails.
        /// </summary>
        protected void Page_Load(object sender, EventArgs e)
        {
            try
            {
                if (Global.CurrentUser == null)
                    return;

                // "hh" is the 12-hour clock, so 14:05:09.123 UTC shows as "02:05:09.123".
                string content = string.Format("{0:hh:mm:ss.fff}", DateTime.UtcNow);
                ContentLabel.Text = content;


                CheckForAlerts();
            }
            catch
            { }
        }

        /// <summary>
        /// Admins read only the system-admin key; other users read their own key, plus their
        /// domain's key if they are a domain admin. Both counts are added together.
        /// </summary>
        private void CheckForAlerts()
        {
            string remindersText = EvbeDex.Common.ResourceManager.GetGlobalResourceString("@Reminders");
            int alertCount = 0;
            bool currentAlerts = false;
            if (Global.CurrentAdmin != null)
            {
                if (HelperClasses.UserCache.GetCachedItem("activealerts--systemadmin") != null)
                {
                    int alerts = (int)HelperClasses.UserCache.GetCachedItem("activealerts--systemadmin");

                    HelperClasses.UserCache.RemoveCachedItem("activealerts--systemadmin");

                    // The sign marks a popup request and is then dropped, so a stored -3 shows as
                    // 3.
                    if (alerts < 0)
                    {
                        alerts = -alerts;
                        ShowAlertsPopup();
                    }

                    alertCount = alerts;
                    currentAlerts = true;
                }
            }
            else
            {
                if (HelperClasses.UserCache.GetCachedItem("activealerts--" + Global.CurrentUser.EmailAddress.ToLowerInvariant()) != null)
                {
                    int alerts = (int)HelperClasses.UserCache.GetCachedItem("activealerts--" + Global.CurrentUser.EmailAddress.ToLowerInvariant());

                    HelperClasses.UserCache.RemoveCachedItem("activealerts--" + Global.CurrentUser.EmailAddress.ToLowerInvariant());

                    if (alerts < 0)
                    {
                        alerts = -alerts;
                        ShowAlertsPopup();
                    }

                    alertCount = alerts;
                    currentAlerts = true;
                }

                // Example: a user count of 2 and a domain count of -3 give "(5)" and a popup.
                if (Global.CurrentUser.securityFlags.IsDomainAdmin && HelperClasses.UserCache.GetCachedItem("activealerts--" + Global.CurrentUser.domain.ToLowerInvariant()) != null)
                {
                    int alerts = (int)HelperClasses.UserCache.GetCachedItem("activealerts--" + Global.CurrentUser.domain.ToLowerInvariant());

                    HelperClasses.UserCache.RemoveCachedItem("activealerts--" + Global.CurrentUser.domain.ToLowerInvariant());

                    if (alerts < 0)
                    {
                        alerts = -alerts;
                        
                        ShowAlertsPopup();
                    }

                    alertCount += alerts;
                    currentAlerts = true;
                }
            }

            if (alertCount > 0)
                remindersText = remindersText + " (" + alertCount + ")";
            // An entry of 0 still rewrites the link, to the text without a number.
            if (currentAlerts)
                ScriptManager.RegisterStartupScript(this.Page, GetType(), "remindersText", "parent.document.getElementById('HeaderAlertsLink').innerHTML = '" + remindersText + "';", true);

        }

        private void ShowAlertsPopup()
        {
            bool showInPopup = HelperClasses.UserCache.GetUsersMailSettings(Global.CurrentUser, Global.CurrentUser.EmailAddress).autoPopupReminders;
            
            if (showInPopup)
            {
                var script 
                  = string.Format("GenericPopup('{0}', 'AlertsPopup', 'width=600,height=400,resizable=no,scrollbars=no,status=no,toolbar=no');",
                                    EvbeDex.Web.WebPath.VirtualAppPath + "Main/Alerts/frmAlertPopup.aspx?auto=true");

                // Both alert branches may call this method, but the fixed "popupAlerts" key
                // registers the script only once per page.
                ScriptManager.RegisterStartupScript(this.Page, GetType(), "popupAlerts", script, true);
            }
        }
    }
}
