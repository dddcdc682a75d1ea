using System;
using System.Collections.Generic;

namespace EvbeDex.ZallaLio.Remoting
{
    /// <summary>
    /// Sends a new email from the system administrator's send page: to one user ("email"), the users
    /// of a domain ("domain"), all users ("allusers") or each domain's main administrator
    /// ("alldomainadmins"), as ReminderSender does with alerts. The message goes into the spool on a
    /// lowest-priority background thread; an unknown recipient type sends nothing.
    /// </summary>
    public class EmailSender
    {
        public System.Threading.Thread thread = null;
        private bool html;
        private string recipientType, from, recipient, toHeader, subject, messageText;

        public EmailSender(bool html, string recipientType, string from, string recipient, string toHeader, string subject, string messageText)
        {
            this.html = html;
            this.recipientType = recipientType.ToLowerInvariant();
            this.from = from;
            this.recipient = recipient;
            this.toHeader = toHeader;
            this.subject = subject;
            this.messageText = messageText;
            if (this.recipientType != "email" && this.recipientType != "domain" && this.recipientType != "allusers" && this.recipientType != "alldomainadmins")
                return;

            thread = new System.Threading.Thread(new System.Threading.ThreadStart(Send));
            thread.Priority = System.Threading.ThreadPriority.Lowest;
            thread.Start();
        }

        private void Send()
        {
            try
            {
                MailStore.Mailman mailman = MailStore.Mailman.Get();
                List<string> addresses = new List<string>();
                MailStore.Domain dom = null;
                switch (recipientType)
                {
                    case "email":
                        addresses.Add(recipient);
                        break;
                    case "domain":
                        if (mailman.GetDomain(recipient, out dom))
                            foreach (MailStore.User user in dom.UsersArr)
                                addresses.Add(user.EmailAddress);
                        break;
                    case "allusers":
                        foreach (MailStore.Domain d in mailman.DomainsArr)
                            foreach (MailStore.User user in d.UsersArr)
                                addresses.Add(user.EmailAddress);
                        break;
                    case "alldomainadmins":
                        foreach (MailStore.Domain d in mailman.DomainsArr)
                            if (!string.IsNullOrEmpty(d.MainDomainAdminEmail))
                                addresses.Add(d.MainDomainAdminEmail);
                        break;
                }
                if (addresses.Count > 0)
                    MailStore.EventHelper.SendEmailBCC(html, from, string.Join(",", addresses.ToArray()), toHeader, subject, messageText);
            }
            catch
            { }
        }
    }
}
