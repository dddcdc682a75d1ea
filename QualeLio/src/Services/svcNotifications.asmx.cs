/*
 * Serves popup alerts, which RemoteWrapper stores as system, domain and user lists, to clients as
 * reminders through a SOAP web service that implements INotifyProvider. Every web method logs in
 * with the auth credentials on each call and checks through VerifyUser that the auth account may
 * act for dataUsername. Failures come back as Result false with a negative ResultCode instead of
 * an exception. The auth account decides which lists a call uses: a system admin gets only the
 * system list, a domain admin gets the domain list of the data user's domain and then that user's
 * list, and anyone else gets only the user list. Reads convert alerts with GetReminderValue, and
 * the dismiss and snooze calls read a whole list, change it and write the whole list back.
 */
using System;
using System.Collections.Generic;
using System.Web.Services;
using SmarterNotify.Connector;
using QualeLio.HelperClasses;
using EvbeDex.Events;
using EvbeDex.Common;

namespace QualeLio.Services
{
    /// <summary>
    /// Keeps no fields, so nothing carries over between requests; every call depends only on its
    /// arguments and RemoteWrapper.
    /// </summary>
    [WebService(Namespace = "SmarterNotify")]
    [WebServiceBinding(ConformsTo = WsiProfiles.BasicProfile1_1)]
    [System.ComponentModel.ToolboxItem(false)]
    public class svcNotifications : WebService, INotifyProvider
    {
        /// <summary>
        /// Checks only the auth credentials and ignores dataUsername; a Login result of null or
        /// UserData.Empty both give IsAvailable false.
        /// </summary>
        [WebMethod(Description = "Attempts to connect to the web service using the provided credentials")]
        public IsAvailableResult PingService(string authUsername, string authPassword, string dataUsername)
        {
            EvbeDex.ZallaLio.Remoting.UserData authUser = RemoteWrapper.Login(authUsername, authPassword, Context);
            return new IsAvailableResult() { IsAvailable = authUser != null && authUser != EvbeDex.ZallaLio.Remoting.UserData.Empty };
        }

        /// <summary>
        /// For a domain admin the domain alerts come first and the user alerts after them, so 2
        /// domain and 3 user alerts give 5 reminders in that order.
        /// </summary>
        [WebMethod(Description = "Retrieves all reminders that exist for the specified data username")]
        public RemindersResult GetAllReminders(string authUsername, string authPassword, string dataUsername, List<InputValue> customVariables)
        {
            // Starts as success with an empty list, so every failure branch below returns no
            // reminders.
            RemindersResult result = new RemindersResult();
            result.Message = "";
            result.Reminders = new List<ReminderValue>();
            result.Result = true;
            result.ResultCode = 0;

            EvbeDex.ZallaLio.Remoting.UserData authUser = RemoteWrapper.Login(authUsername, authPassword, Context);
            EvbeDex.ZallaLio.Remoting.UserData dataUser = null;
            // The first failing check sets the code: null from Login gives -20, UserData.Empty
            // gives -1, a refusal by VerifyUser gives -21, and a missing data user for anyone but
            // a system admin also gives -21.
            if (authUser == null)
            {
                result.ResultCode = -20;
                result.Message = "You have already attempted to log in too many times within a short period. You must wait a set amount of time before trying again. If you require assistance, please contact your email administrator.";
                result.Result = false;
            }
            else if (authUser == EvbeDex.ZallaLio.Remoting.UserData.Empty)
            {
                result.ResultCode = -1;
                result.Message = "Failed to log in.";
                result.Result = false;
            }
            else if (!VerifyUser(authUser, dataUsername, out dataUser))
            {
                result.ResultCode = -21;
                result.Message = "Invalid Permissions.";
                result.Result = false;
            }
            else if (dataUser == null && !authUser.securityFlags.IsSystemAdmin)
            {
                result.ResultCode = -21;
                result.Message = "Unable to get user information at this time.";
                result.Result = false;
            }
            else
            {
                try
                {
                    List<ReminderValue> reminders = new List<ReminderValue>();

                    // The domain admin and plain user branches read dataUser.domain or
                    // dataUser.EmailAddress, which the checks above ensure is set for anyone who
                    // is not a system admin.
                    if (authUser.securityFlags.IsSystemAdmin)
                    {
                        foreach (PopupAlertItem alert in RemoteWrapper.GetSystemPopupAlerts(authUser))
                        {
                            // The type label is the localized @System resource string, so clients
                            // receive a translated name rather than a fixed key.
                            reminders.Add(GetReminderValue(alert, ResourceManager.GetGlobalResourceString("@System")));
                        }
                    }
                    else if (authUser.securityFlags.IsDomainAdmin)
                    {
                        foreach (PopupAlertItem alert in RemoteWrapper.GetDomainsPopupAlerts(authUser, dataUser.domain))
                        {
                            reminders.Add(GetReminderValue(alert, ResourceManager.GetGlobalResourceString("@Domain")));
                        }

                        foreach (PopupAlertItem alert in RemoteWrapper.GetUsersPopupAlerts(authUser, dataUser.EmailAddress))
                        {
                            reminders.Add(GetReminderValue(alert, ResourceManager.GetGlobalResourceString("@User")));
                        }
                    }
                    else
                    {
                        foreach (PopupAlertItem alert in RemoteWrapper.GetUsersPopupAlerts(authUser, dataUser.EmailAddress))
                        {
                            reminders.Add(GetReminderValue(alert, ResourceManager.GetGlobalResourceString("@User")));
                        }
                    }

                    // Assigned only after every list has been read, so an exception partway
                    // through leaves the initial empty list in the result.
                    result.Reminders = reminders;
                }
                catch (Exception)
                {
                    result.ResultCode = -2;
                    result.Message = "Failed to get the active remidners for user '" + authUser.EmailAddress + "'";
                    result.Result = false;
                }
            }

            return result;
        }

        /// <summary>
        /// Searches the same lists as GetAllReminders and returns the first alert whose Guid equals
        /// reminderID; for a domain admin the user list is read only when the domain list has no
        /// match.
        /// </summary>
        [WebMethod(Description = "Retrieves a reminder that exists for the specified data username with the provided ID")]
        public ReminderResult GetReminder(string authUsername, string authPassword, string dataUsername, string reminderID, List<InputValue> customVariables)
        {
            ReminderResult result = new ReminderResult();
            result.Message = "";
            result.Result = true;
            result.ResultCode = 0;

            EvbeDex.ZallaLio.Remoting.UserData authUser = RemoteWrapper.Login(authUsername, authPassword, Context);
            EvbeDex.ZallaLio.Remoting.UserData dataUser = null;
            if (authUser == null)
            {
                result.ResultCode = -20;
                result.Message = "You have already attempted to log in too many times within a short period. You must wait a set amount of time before trying again. If you require assistance, please contact your email administrator.";
                result.Result = false;
            }
            else if (authUser == EvbeDex.ZallaLio.Remoting.UserData.Empty)
            {
                result.ResultCode = -1;
                result.Message = "Failed to log in.";
                result.Result = false;
            }
            else if (!VerifyUser(authUser, dataUsername, out dataUser))
            {
                result.ResultCode = -21;
                result.Message = "Invalid Permissions.";
                result.Result = false;
            }
            else if (dataUser == null && !authUser.securityFlags.IsSystemAdmin)
            {
                result.ResultCode = -21;
                result.Message = "Unable to get user information at this time.";
                result.Result = false;
            }
            else
            {
                try
                {
                    // If nothing matches, this newly constructed value is returned as it is, and
                    // the result still reports success with code 0.
                    ReminderValue reminder = new ReminderValue();

                    if (authUser.securityFlags.IsSystemAdmin)
                    {
                        foreach (PopupAlertItem alert in RemoteWrapper.GetSystemPopupAlerts(authUser))
                        {
                            // String equality here is ordinal and case-sensitive, so an ID that
                            // differs only in letter case does not match.
                            if (alert.Guid == reminderID)
                            {
                                reminder = GetReminderValue(alert, ResourceManager.GetGlobalResourceString("@System"));
                                break;
                            }
                        }
                    }
                    else
                    {
                        // Set only by a match in the domain list, so a user alert with the same
                        // Guid is never reached once a domain alert matched.
                        bool bFound = false;
                        if (authUser.securityFlags.IsDomainAdmin)
                        {
                            foreach (PopupAlertItem alert in RemoteWrapper.GetDomainsPopupAlerts(authUser, dataUser.domain))
                            {
                                if (alert.Guid == reminderID)
                                {
                                    reminder = GetReminderValue(alert, ResourceManager.GetGlobalResourceString("@Domain"));
                                    bFound = true;
                                    break;
                                }
                            }
                        }

                        if (!bFound)
                        {
                            foreach (PopupAlertItem alert in RemoteWrapper.GetUsersPopupAlerts(authUser, dataUser.EmailAddress))
                            {
                                if (alert.Guid == reminderID)
                                {
                                    reminder = GetReminderValue(alert, ResourceManager.GetGlobalResourceString("@User"));
                                    break;
                                }
                            }
                        }
                    }

                    result.Reminder = reminder;
                }
                catch (Exception)
                {
                    result.ResultCode = -2;
                    result.Message = "Failed to get the active reminders for user '" + authUser.EmailAddress + "'";
                    result.Result = false;
                }
            }

            return result;
        }

        /// <summary>
        /// A system admin empties only the system list; a domain admin empties the domain list of
        /// dataUser's domain and then the user's own list, and anyone else only their user list.
        /// </summary>
        [WebMethod(Description = "Dismisses all reminders that exists for the specified data username")]
        public GenericResult DismissAllReminders(string authUsername, string authPassword, string dataUsername, List<InputValue> customVariables)
        {
            GenericResult result = new GenericResult();
            result.Message = "";
            result.Result = true;
            result.ResultCode = 0;

            EvbeDex.ZallaLio.Remoting.UserData authUser = RemoteWrapper.Login(authUsername, authPassword, Context);
            EvbeDex.ZallaLio.Remoting.UserData dataUser = null;
            if (authUser == null)
            {
                result.ResultCode = -20;
                result.Message = "You have already attempted to log in too many times within a short period. You must wait a set amount of time before trying again. If you require assistance, please contact your email administrator.";
                result.Result = false;
            }
            else if (authUser == EvbeDex.ZallaLio.Remoting.UserData.Empty)
            {
                result.ResultCode = -1;
                result.Message = "Failed to log in.";
                result.Result = false;
            }
            else if (!VerifyUser(authUser, dataUsername, out dataUser))
            {
                result.ResultCode = -21;
                result.Message = "Invalid Permissions.";
                result.Result = false;
            }
            else if (dataUser == null && !authUser.securityFlags.IsSystemAdmin)
            {
                result.ResultCode = -21;
                result.Message = "Unable to get user information at this time.";
                result.Result = false;
            }
            else
            {
                try
                {
                    if (authUser.securityFlags.IsSystemAdmin)
                    {
                        // Clear the system reminders
                        RemoteWrapper.SetSystemPopupAlerts(authUser, new List<PopupAlertItem>());
                    }
                    else
                    {
                        // The user list is written after the domain list, so an exception from the
                        // domain write leaves the user list as it was and the call reports -2.
                        if (authUser.securityFlags.IsDomainAdmin)
                        {
                            // Clear the domain reminders
                            RemoteWrapper.SetDomainsPopupAlerts(authUser, dataUser.domain, new List<PopupAlertItem>());
                        }

                        // Clear the user reminders
                        RemoteWrapper.SetUsersPopupAlerts(authUser, dataUser.EmailAddress, new List<PopupAlertItem>());
                    }
                }
                catch (Exception)
                {
                    result.ResultCode = -2;
                    // dataUser is null for a system admin, so the message falls back to the auth
                    // account in that case.
                    result.Message = "Failed to dismiss the active reminders for user '" + (dataUser != null ? dataUser.EmailAddress : authUser.EmailAddress) + "'";
                    result.Result = false;
                }
            }

            return result;
        }

        /// <summary>
        /// Only the first matching alert is removed and saved, and the list is written back only
        /// when a match is found. An alert matches only when its Guid equals reminderID.
        /// </summary>
        [WebMethod(Description = "Dismisses a reminder that exists for the specified data username with the provided ID")]
        public GenericResult DismissReminder(string authUsername, string authPassword, string dataUsername, string reminderID, List<InputValue> customVariables)
        {
            GenericResult result = new GenericResult();
            result.Message = "";
            result.Result = true;
            result.ResultCode = 0;

            EvbeDex.ZallaLio.Remoting.UserData authUser = RemoteWrapper.Login(authUsername, authPassword, Context);
            EvbeDex.ZallaLio.Remoting.UserData dataUser = null;
            if (authUser == null)
            {
                result.ResultCode = -20;
                result.Message = "You have already attempted to log in too many times within a short period. You must wait a set amount of time before trying again. If you require assistance, please contact your email administrator.";
                result.Result = false;
            }
            else if (authUser == EvbeDex.ZallaLio.Remoting.UserData.Empty)
            {
                result.ResultCode = -1;
                result.Message = "Failed to log in.";
                result.Result = false;
            }
            else if (!VerifyUser(authUser, dataUsername, out dataUser))
            {
                result.ResultCode = -21;
                result.Message = "Invalid Permissions.";
                result.Result = false;
            }
            else if (dataUser == null && !authUser.securityFlags.IsSystemAdmin)
            {
                result.ResultCode = -21;
                result.Message = "Unable to get user information at this time.";
                result.Result = false;
            }
            else
            {
                try
                {
                    // Replaced by the list read from RemoteWrapper in whichever branch runs.
                    List<PopupAlertItem> alerts = new List<PopupAlertItem>();

                    if (authUser.securityFlags.IsSystemAdmin)
                    {
                        // Remove the specified system reminder
                        alerts = RemoteWrapper.GetSystemPopupAlerts(authUser);
                        // Loops over a copy so that alerts can be changed inside the loop without
                        // altering the list being enumerated.
                        foreach (PopupAlertItem alert in new List<PopupAlertItem>(alerts))
                        {
                            if (alert.Guid == reminderID)
                            {
                                alerts.Remove(alert);

                                // Save the system reminders
                                RemoteWrapper.SetSystemPopupAlerts(authUser, alerts);

                                break;
                            }
                        }
                    }
                    else
                    {
                        // Only a match in the domain list skips the user list; if neither list
                        // holds reminderID, nothing is written and the result still reports
                        // success.
                        bool bFound = false;
                        if (authUser.securityFlags.IsDomainAdmin)
                        {
                            // Remove the specified domain reminder
                            alerts = RemoteWrapper.GetDomainsPopupAlerts(authUser, dataUser.domain);
                            foreach (PopupAlertItem alert in new List<PopupAlertItem>(alerts))
                            {
                                if (alert.Guid == reminderID)
                                {
                                    alerts.Remove(alert);

                                    // Save the domains reminders
                                    RemoteWrapper.SetDomainsPopupAlerts(authUser, dataUser.domain, alerts);

                                    bFound = true;
                                    break;
                                }
                            }
                        }

                        if (!bFound)
                        {
                            // Remove the specified users reminder
                            alerts = RemoteWrapper.GetUsersPopupAlerts(authUser, dataUser.EmailAddress);
                            foreach (PopupAlertItem alert in new List<PopupAlertItem>(alerts))
                            {
                                if (alert.Guid == reminderID)
                                {
                                    alerts.Remove(alert);

                                    // Save the users reminders
                                    RemoteWrapper.SetUsersPopupAlerts(authUser, dataUser.EmailAddress, alerts);

                                    break;
                                }
                            }
                        }
                    }
                }
                catch (Exception)
                {
                    result.ResultCode = -2;
                    // For a system admin dataUser is null, so the message names the auth account
                    // instead.
                    result.Message = "Failed to dismiss the active reminder for user '" + (dataUser != null ? dataUser.EmailAddress : authUser.EmailAddress) + "'";
                    result.Result = false;
                }
            }

            return result;
        }

        /// <summary>
        /// Sets SnoozeTimeUTC on the first alert whose Guid equals reminderID: a positive
        /// snoozeSeconds gives the current UTC time plus that many seconds (300 at 12:00:00 gives
        /// 12:05:00), and zero or a negative value gives DateTime.MinValue.
        /// </summary>
        [WebMethod(Description = "Snoozes a reminder that exists for the specified data username with the provided ID")]
        public GenericResult SnoozeNotification(string authUsername, string authPassword, string dataUsername, string reminderID, int snoozeSeconds, List<InputValue> customVariables)
        {
            GenericResult result = new GenericResult();
            result.Message = "";
            result.Result = true;
            result.ResultCode = 0;

            EvbeDex.ZallaLio.Remoting.UserData authUser = RemoteWrapper.Login(authUsername, authPassword, Context);
            EvbeDex.ZallaLio.Remoting.UserData dataUser = null;
            if (authUser == null)
            {
                result.ResultCode = -20;
                result.Message = "You have already attempted to log in too many times within a short period. You must wait a set amount of time before trying again. If you require assistance, please contact your email administrator.";
                result.Result = false;
            }
            else if (authUser == EvbeDex.ZallaLio.Remoting.UserData.Empty)
            {
                result.ResultCode = -1;
                result.Message = "Failed to log in.";
                result.Result = false;
            }
            else if (!VerifyUser(authUser, dataUsername, out dataUser))
            {
                result.ResultCode = -21;
                result.Message = "Invalid Permissions.";
                result.Result = false;
            }
            else if (dataUser == null && !authUser.securityFlags.IsSystemAdmin)
            {
                result.ResultCode = -21;
                result.Message = "Unable to get user information at this time.";
                result.Result = false;
            }
            else
            {
                try
                {
                    List<PopupAlertItem> alerts = new List<PopupAlertItem>();

                    if (authUser.securityFlags.IsSystemAdmin)
                    {
                        // Snooze the system reminder
                        alerts = RemoteWrapper.GetSystemPopupAlerts(authUser);
                        // Iterates the list itself because only a property of an alert changes,
                        // not the list; the system list is written back even when no alert
                        // matched.
                        foreach (PopupAlertItem alert in alerts)
                        {
                            if (alert.Guid == reminderID)
                            {
                                if (snoozeSeconds <= 0)
                                    alert.SnoozeTimeUTC = DateTime.MinValue;
                                else
                                    alert.SnoozeTimeUTC = DateTime.UtcNow.AddSeconds(snoozeSeconds);

                                break;
                            }
                        }

                        // Save the reminders back
                        RemoteWrapper.SetSystemPopupAlerts(authUser, alerts);
                    }
                    else
                    {
                        bool bFound = false;
                        // The domain list is written back whether or not it held the match, and
                        // the user list is then read, changed and written back only when bFound is
                        // still false.
                        if (authUser.securityFlags.IsDomainAdmin)
                        {
                            // Snooze the domain reminder
                            alerts = RemoteWrapper.GetDomainsPopupAlerts(authUser, dataUser.domain);
                            // The copy holds the same alert objects, so setting SnoozeTimeUTC here
                            // changes the entries in alerts, which is the list that gets saved.
                            foreach (PopupAlertItem alert in new List<PopupAlertItem>(alerts))
                            {
                                if (alert.Guid == reminderID)
                                {
                                    if (snoozeSeconds <= 0)
                                        alert.SnoozeTimeUTC = DateTime.MinValue;
                                    else
                                        alert.SnoozeTimeUTC = DateTime.UtcNow.AddSeconds(snoozeSeconds);

                                    bFound = true;
                                    break;
                                }
                            }

                            // Save the reminders back
                            RemoteWrapper.SetDomainsPopupAlerts(authUser, dataUser.domain, alerts);
                        }

                        // For a plain user bFound is never set, so this branch always runs and
                        // always writes the user list back.
                        if (!bFound)
                        {
                            // Snooze the user reminder
                            alerts = RemoteWrapper.GetUsersPopupAlerts(authUser, dataUser.EmailAddress);
                            foreach (PopupAlertItem alert in new List<PopupAlertItem>(alerts))
                            {
                                if (alert.Guid == reminderID)
                                {
                                    if (snoozeSeconds <= 0)
                                        alert.SnoozeTimeUTC = DateTime.MinValue;
                                    else
                                        alert.SnoozeTimeUTC = DateTime.UtcNow.AddSeconds(snoozeSeconds);

                                    break;
                                }
                            }

                            // Save the reminders back
                            RemoteWrapper.SetUsersPopupAlerts(authUser, dataUser.EmailAddress, alerts);
                        }
                    }
                }
                catch (Exception)
                {
                    result.ResultCode = -2;
                    result.Message = "Failed to snooze the reminder you specified for user '" + (dataUser != null ? dataUser.EmailAddress : authUser.EmailAddress) + "'";
                    result.Result = false;
                }
            }

            return result;
        }

        /// <summary>
        /// Adds up list sizes without looking at snooze times: a domain admin with 2 domain alerts
        /// and 3 user alerts gets 5, and a system admin gets only the system count.
        /// </summary>
        [WebMethod(Description="Gets the total reminder count for the specified data username")]
        public IntRequestResult GetReminderCount(string authUsername, string authPassword, string dataUsername, List<InputValue> customVariables)
        {
            IntRequestResult result = new IntRequestResult();
            result.Message = "";
            result.Result = true;
            // Starts at 0, so every failure branch reports a count of 0 along with its negative
            // ResultCode.
            result.RequestResult = 0;
            result.ResultCode = 0;

            EvbeDex.ZallaLio.Remoting.UserData authUser = RemoteWrapper.Login(authUsername, authPassword, Context);
            EvbeDex.ZallaLio.Remoting.UserData dataUser = null;
            if (authUser == null)
            {
                result.ResultCode = -20;
                result.Message = "You have already attempted to log in too many times within a short period. You must wait a set amount of time before trying again. If you require assistance, please contact your email administrator.";
                result.Result = false;
            }
            else if (authUser == EvbeDex.ZallaLio.Remoting.UserData.Empty)
            {
                result.ResultCode = -1;
                result.Message = "Failed to log in.";
                result.Result = false;
            }
            else if (!VerifyUser(authUser, dataUsername, out dataUser))
            {
                result.ResultCode = -21;
                result.Message = "Invalid Permissions.";
                result.Result = false;
            }
            else if (dataUser == null && !authUser.securityFlags.IsSystemAdmin)
            {
                result.ResultCode = -21;
                result.Message = "Unable to get user information at this time.";
                result.Result = false;
            }
            else
            {
                try
                {
                    int count = 0;

                    if (authUser.securityFlags.IsSystemAdmin)
                    {
                        count = RemoteWrapper.GetSystemPopupAlerts(authUser).Count;
                    }
                    else
                    {
                        if (authUser.securityFlags.IsDomainAdmin)
                        {
                            count += RemoteWrapper.GetDomainsPopupAlerts(authUser, dataUser.domain).Count;
                        }

                        count += RemoteWrapper.GetUsersPopupAlerts(authUser, dataUser.EmailAddress).Count;
                    }

                    result.RequestResult = count;
                }
                catch (Exception)
                {
                    result.ResultCode = -2;
                    result.Message = "Failed to get the number of active reminders for user '" + (dataUser != null ? dataUser.EmailAddress : authUser.EmailAddress) + "'";
                    result.Result = false;
                }
            }

            return result;
        }

        /// <summary>
        /// Counts alerts whose TimeOccuredUTC is strictly later than lastCheckDateUTC, from the
        /// same lists and with the same admin rules as GetReminderCount.
        /// </summary>
        [WebMethod(Description = "Gets the total number of new reminders for the specified data username")]
        public IntRequestResult GetNewReminderCount(string authUsername, string authPassword, string dataUsername, string lastCheckDateUTC, List<InputValue> customVariables)
        {
            IntRequestResult result = new IntRequestResult();
            result.Message = "";
            result.Result = true;
            result.RequestResult = 0;
            result.ResultCode = 0;

            EvbeDex.ZallaLio.Remoting.UserData authUser = RemoteWrapper.Login(authUsername, authPassword, Context);
            EvbeDex.ZallaLio.Remoting.UserData dataUser = null;
            if (authUser == null)
            {
                result.ResultCode = -20;
                result.Message = "You have already attempted to log in too many times within a short period. You must wait a set amount of time before trying again. If you require assistance, please contact your email administrator.";
                result.Result = false;
            }
            else if (authUser == EvbeDex.ZallaLio.Remoting.UserData.Empty)
            {
                result.ResultCode = -1;
                result.Message = "Failed to log in.";
                result.Result = false;
            }
            else if (!VerifyUser(authUser, dataUsername, out dataUser))
            {
                result.ResultCode = -21;
                result.Message = "Invalid Permissions.";
                result.Result = false;
            }
            else if (dataUser == null && !authUser.securityFlags.IsSystemAdmin)
            {
                result.ResultCode = -21;
                result.Message = "Unable to get user information at this time.";
                result.Result = false;
            }
            else
            {
                try
                {
                    DateTime checkDate = DateTime.UtcNow;
                    // TryParse overwrites checkDate in every case; when lastCheckDateUTC cannot be
                    // parsed it sets DateTime.MinValue, so every alert occurring after that counts
                    // as new.
                    DateTime.TryParse(lastCheckDateUTC, out checkDate);

                    int count = 0;

                    if (authUser.securityFlags.IsSystemAdmin)
                    {
                        foreach (PopupAlertItem alert in RemoteWrapper.GetSystemPopupAlerts(authUser))
                        {
                            // Strictly greater: with a check time of 12:00:00, an alert that
                            // occurred at exactly 12:00:00 is not counted and one at 12:00:01 is.
                            if (alert.TimeOccuredUTC > checkDate)
                                count++;
                        }
                    }
                    else
                    {
                        if (authUser.securityFlags.IsDomainAdmin)
                        {
                            foreach (PopupAlertItem alert in RemoteWrapper.GetDomainsPopupAlerts(authUser, dataUser.domain))
                            {
                                if (alert.TimeOccuredUTC > checkDate)
                                    count++;
                            }
                        }

                        foreach (PopupAlertItem alert in RemoteWrapper.GetUsersPopupAlerts(authUser, dataUser.EmailAddress))
                        {
                            if (alert.TimeOccuredUTC > checkDate)
                                count++;
                        }
                    }

                    result.RequestResult = count;
                }
                catch (Exception)
                {
                    result.ResultCode = -2;
                    result.Message = "Failed to get the number of new reminders for user '" + (dataUser != null ? dataUser.EmailAddress : authUser.EmailAddress) + "'";
                    result.Result = false;
                }
            }

            return result;
        }

        /// <summary>
        /// Turns an alert into seven attribute pairs; Subject fills both Summary and Title, type is
        /// the localized level label passed by the caller, and both times are sent as
        /// DateTime.ToString() text in the current culture's format.
        /// </summary>
        private ReminderValue GetReminderValue(PopupAlertItem alert, string type)
        {
            ReminderValue reminder = new ReminderValue();
            reminder.ReminderAttributes = new List<ReminderValuePair>();
            reminder.ReminderAttributes.Add(new ReminderValuePair(ReminderValuePair.ReminderAttributes.Id, alert.Guid));
            reminder.ReminderAttributes.Add(new ReminderValuePair(ReminderValuePair.ReminderAttributes.Summary, alert.Subject));
            reminder.ReminderAttributes.Add(new ReminderValuePair(ReminderValuePair.ReminderAttributes.Title, alert.Subject));
            reminder.ReminderAttributes.Add(new ReminderValuePair(ReminderValuePair.ReminderAttributes.ReminderType, type));
            reminder.ReminderAttributes.Add(new ReminderValuePair(ReminderValuePair.ReminderAttributes.Text, alert.Text));
            reminder.ReminderAttributes.Add(new ReminderValuePair(ReminderValuePair.ReminderAttributes.SnoozeTimeUTC, alert.SnoozeTimeUTC.ToString()));
            reminder.ReminderAttributes.Add(new ReminderValuePair(ReminderValuePair.ReminderAttributes.TimeOccuredUTC, alert.TimeOccuredUTC.ToString()));
            return reminder;
        }

        /// <summary>
        /// Decides whether authUser may act for emailUsername and, when allowed, loads that user. A
        /// system admin passes for any non-blank name with dataUser left null. Anyone else passes
        /// when EmailAddress equals emailUsername exactly, case-sensitively, and a domain admin
        /// also passes when authUser.domain matches Parser.StripDomain(emailUsername), ignoring
        /// case.
        /// </summary>
        private bool VerifyUser(EvbeDex.ZallaLio.Remoting.UserData authUser, string emailUsername, out EvbeDex.ZallaLio.Remoting.UserData dataUser)
        {
            bool result = false;
            dataUser = null;
            try
            {
                // A blank or whitespace-only emailUsername fails; a null one throws in Trim, and
                // the catch below turns that into false.
                if (authUser != null && authUser != EvbeDex.ZallaLio.Remoting.UserData.Empty && emailUsername.Trim().Length > 0)
                {
                    if (authUser.securityFlags.IsSystemAdmin)
                    {
                        result = true;
                    }
                    else if (authUser.EmailAddress == emailUsername ||
                        (authUser.securityFlags.IsDomainAdmin && (authUser.domain.ToLowerInvariant() == Parser.StripDomain(emailUsername).ToLowerInvariant())))
                    {
                        // If this yields null the method still returns true, and the callers then
                        // reject the request with -21.
                        dataUser = RemoteWrapper.GetUser(authUser, emailUsername);
                        result = true;
                    }
                }
            }
            catch { }
            // result becomes true only after GetUser returns, so any exception, including one
            // thrown by the lookup, gives false, which callers report as Invalid Permissions.
            return result;
        }
    }
}
