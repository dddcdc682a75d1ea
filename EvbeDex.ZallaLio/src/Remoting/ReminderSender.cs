/*
 * Delivers a popup alert with a subject and message on a low-priority background thread. The
 * constructor stores the fields and picks the target by recipient type: one user, every user of
 * one domain, every user of every domain, or the settings of every domain. Each target method
 * stamps the alert time with the current UTC time, appends a PopupAlertItem and saves the user or
 * domain settings.
 */
using System;

namespace EvbeDex.ZallaLio.Remoting
{
    public class ReminderSender
    {
        public System.Threading.Thread thread = null;
        public string recipientType = "";
        public string recipient = "";
        public string subject = "";
        public string message = "";

        public ReminderSender(string recipientType, string recipient, string subject, string message)
        {
            this.recipientType = recipientType;
            this.recipient = recipient;
            this.subject = subject;
            this.message = message;

            System.Threading.ThreadStart threadStart = null;

            // The match ignores case, so "Email" and "EMAIL" both select SendToUser.
            switch (recipientType.ToLowerInvariant())
            {
                case "email":
                    threadStart = new System.Threading.ThreadStart(SendToUser);
                    break;
                case "domain":
                    threadStart = new System.Threading.ThreadStart(SendToDomain);
                    break;
                case "allusers":
                    threadStart = new System.Threading.ThreadStart(SendToAllUsers);
                    break;
                case "alldomainadmins":
                    threadStart = new System.Threading.ThreadStart(SendToAllDomainAdmins);
                    break;
                default:
                    // An unknown recipient type sends nothing and leaves thread null.
                    return;
            }

            thread = new System.Threading.Thread(threadStart);
            thread.Priority = System.Threading.ThreadPriority.Lowest;
            thread.Start();
        }

        public void SendToAllUsers()
        {
            // The try wraps both loops, so an exception ends the whole send silently and any
            // remaining users are left without the alert.
            try
            {
                foreach (MailStore.Domain dom in MailStore.Mailman.Get().DomainsArr)
                {
                    foreach (MailStore.User user in dom.UsersArr)
                    {
                        user.Settings.popupAlertTimeUTC = DateTime.UtcNow;
                        user.Settings.popupAlerts.Add(new Events.PopupAlertItem(subject, message, DateTime.UtcNow));
                        user.Save();
                    }
                }
            }
            catch
            { }
        }

        public void SendToAllDomainAdmins()
        {
            try
            {
                foreach (MailStore.Domain dom in MailStore.Mailman.Get().DomainsArr)
                {
                    // The alert goes into each domain's own settings, not into its users'
                    // settings.
                    dom.settings.popupAlertTimeUTC = DateTime.UtcNow;
                    dom.settings.popupAlerts.Add(new Events.PopupAlertItem(subject, message, DateTime.UtcNow));
                    dom.SaveSettings();
                }
            }
            catch
            { }
        }

        public void SendToDomain()
        {
            MailStore.Domain dom = null;
            try
            {
                // Here recipient is a domain name; if it isn't found, nothing is sent.
                if (MailStore.Mailman.Get().GetDomain(recipient, out dom))
                {
                    foreach (MailStore.User user in dom.UsersArr)
                    {
                        user.Settings.popupAlertTimeUTC = DateTime.UtcNow;
                        user.Settings.popupAlerts.Add(new Events.PopupAlertItem(subject, message, DateTime.UtcNow));
                        user.Save();
                    }
                }
            }
            catch
            { }
        }

        public void SendToUser()
        {
            MailStore.User user = null;

            try
            {
                // Here recipient is the user's address; if the lookup fails, nothing is sent.
                if (MailStore.Mailman.Get().GetUser(recipient, ref user))
                {
                    user.Settings.popupAlertTimeUTC = DateTime.UtcNow;
                    user.Settings.popupAlerts.Add(new Events.PopupAlertItem(subject, message, DateTime.UtcNow));
                    user.Save();
                }
            }
            catch
            { }
        }
    }
}
