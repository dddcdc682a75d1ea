/*
 * Gives the web pages a static front end to the remote mail service's RemoteMail calls, passing
 * each one the caller's session string. Nearly every call retries once on a timed-out session: it
 * catches SessionTimeOutException, logs in again with the credentials stored in UserData, and
 * repeats the call with the new session. Interactive logins first pass through a failure counter
 * kept in the ASP.NET cache per client address. Only then are the credentials encoded with a key
 * derived from the session string the service issues. Message listings, searches and single
 * messages have their header fields decoded in place before they are returned. Folder lists come
 * back ordered by lowercase name, and folder changes refresh UserCache afterwards.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using EvbeDex.ZallaLio.Remoting;
using EvbeDex.Common;
using EvbeDex.Common.Text;
using System.Configuration;
using QualeLio.HelperClasses.Sharing;
using System.Web;
using System.Web.Caching;

namespace QualeLio.HelperClasses
{
    public partial class RemoteWrapper
    {
        #region Methods
        #region Login Methods
        /// <summary>
        /// Wraps the credential login in a per-address throttle. It returns null while the client
        /// address is suspended, UserData.Empty for a blank password or a failed login, and the
        /// service's user on success. The counter is cached under "LoginFor_" plus the request's
        /// host address, so all accounts tried from one address share a single count.
        /// </summary>
        static public UserData Login(string userName, string password, HttpContext context)
        {
            // A missing or non-numeric TriesBeforeBlock setting gives 10 tries. A parsed value
            // below 1, such as 0 or -3, is replaced by the very high limit 9999.
            int totalAllowableFailures = 0;
            if(!Int32.TryParse(ConfigurationManager.AppSettings["Login.BruteForceDetection.TriesBeforeBlock"], out totalAllowableFailures))
                totalAllowableFailures = 10;

            if(totalAllowableFailures < 1)
                totalAllowableFailures = 9999;

            // BlockTime is read in minutes, and a missing or unparsable value gives 5. Unlike the
            // try limit, zero or negative values are used as they are.
            int totalSuspendedMinutes = 0;
            if(!Int32.TryParse(ConfigurationManager.AppSettings["Login.BruteForceDetection.BlockTime"], out totalSuspendedMinutes))
                totalSuspendedMinutes = 5;

            UserData user = UserData.Empty;
            // When nothing is cached for this address, a fresh counter is used. That happens on
            // the first attempt, or once 30 minutes pass without the entry being read. A fresh
            // counter only reaches the cache when a failure is charged.
            Login.loginattempts attempts = context.Cache["LoginFor_" + context.Request.UserHostAddress] as Login.loginattempts;
            if(attempts == null)
            {
                attempts = new Login.loginattempts();
            }

            // First check if the user has exceeded the configured maximum number of tries and is waiting out their timeout period
            if(attempts.Suspended(totalAllowableFailures, new TimeSpan(0, totalSuspendedMinutes, 0)))
            {
                // Returning null rather than UserData.Empty lets callers tell a blocked address
                // from a wrong password. The mail service is not contacted in this case.
                return null;
            }

            // The empty catch turns any exception, from the service or the cache, into returning
            // the current value of user. That value is UserData.Empty unless the login already
            // succeeded. A null password throws at the Length check and so returns UserData.Empty
            // without charging an attempt.
            try
            {
                // if they pass in a blank password, we'll "simulate" a remote login by charging them one more login attempt and returning an empty user.
                // This way the password checking script will "act like" a remote login without the scripter knowing that their login attempt failed,
                // and therefore is still unable to successfully brute force their way into an account
                if (password.Length == 0)
                {
                    // Inserting after Tick puts a newly created counter into the cache and
                    // restarts the 30-minute sliding expiration. If the entry goes unread for 30
                    // minutes it drops out and the count starts over.
                    attempts.Tick();
                    context.Cache.Insert("LoginFor_" + context.Request.UserHostAddress, attempts, null, System.Web.Caching.Cache.NoAbsoluteExpiration, new TimeSpan(0, 30, 0));
                    return UserData.Empty;
                }

                // Attempt the actual login
                user = Login(userName, password);

                // Remote login failed, charge them a login attempt
                if (user == UserData.Empty)
                {
                    // A failed service login is charged exactly like the blank-password case
                    // above, so the two paths look alike from outside.
                    attempts.Tick();
                    context.Cache.Insert("LoginFor_" + context.Request.UserHostAddress, attempts, null, System.Web.Caching.Cache.NoAbsoluteExpiration, new TimeSpan(0, 30, 0));
                }
                else
                {
                    // A success removes the counter for the whole address. Earlier failures from
                    // that address, even against other accounts, no longer count.
                    context.Cache.Remove("LoginFor_" + context.Request.UserHostAddress);
                }
            }
            catch
            {
            }
            return user;        // Successful login will return user data
        }


        /// <summary>
        /// Performs the raw service login with no throttling, and every session-timeout retry in
        /// this class goes through it. The service issues a Base64 session string. Its decoded
        /// bytes, one char per byte, form the key that encodes the user name and password before
        /// they are sent with the original session string. Service exceptions reach the caller.
        /// </summary>
        static public UserData Login(string userName, string password)
        {
            UserData mailUser = UserData.Empty;
            string sessionStr = RemoteMail.InitializeSession();
            // For example, decoded bytes 72 and 105 give the key "Hi". Both Encrypt calls use this
            // same key.
            string key = BytesToString(Convert.FromBase64String(sessionStr));
            byte[] u = Encrypt(key, userName);
            byte[] p = Encrypt(key, password);

            mailUser = RemoteMail.Login(sessionStr, u, p);

            return mailUser;
        }
        #endregion

        /// <summary>
        /// Fetches one domain using the retry pattern shared across this class. The first call is
        /// made with the current session. On SessionTimeOutException, Login runs once and the call
        /// is repeated, and any failure of that retry propagates.
        /// </summary>
        static public DomainData GetDomain(UserData userData, string domainName)
        {
            DomainData domain = DomainData.Empty;
            try
            {
                domain = RemoteMail.GetDomain(userData.sessionStr, domainName);
            }
            catch (SessionTimeOutException)
            {
                // System admins log in with the bare user name, everyone else with
                // userName@domain. For example, user "ann" in domain "corp" logs in as "ann@corp".
                string username = userData.securityFlags.IsSystemAdmin ? userData.userName : (userData.userName + "@" + userData.domain);
                // The reassignment is local to this method: the retry uses the new session, but
                // the caller's variable is not reassigned.
                userData = RemoteWrapper.Login(username, userData.password);
                domain = RemoteMail.GetDomain(userData.sessionStr, domainName);
            }
            return domain;
        }

        /// <summary>
        /// Asks the service directly, with no re-login retry. A timed-out session therefore yields
        /// whatever the service returns or throws.
        /// </summary>
        static public bool IsSessionValid(UserData userData)
        {
            return RemoteMail.IsSessionValid(userData.sessionStr);
        }

        /// <summary>
        /// Triggers the service's Bayesian statistics update under the caller's session. The
        /// timeout retry uses the same admin and non-admin login-name rule as GetDomain.
        /// </summary>
        static public void UpdateBayesianStatistics(UserData userData)
        {
            try
            {
                RemoteMail.UpdateBayesianStatistics(userData.sessionStr);
            }
            catch (SessionTimeOutException)
            {
                string username = userData.securityFlags.IsSystemAdmin ? userData.userName : (userData.userName + "@" + userData.domain);
                userData = RemoteWrapper.Login(username, userData.password);
                RemoteMail.UpdateBayesianStatistics(userData.sessionStr);
            }
        }


        /// <summary>
        /// The service's system notifications raised since the last call, with one re-login on a timed out session.
        /// </summary>
        static public NotificationsData[] GetNotifications(UserData usr)
        {
            ServerNotificationData[] notes;
            try
            {
                notes = RemoteMail.GetNotifications(usr.sessionStr);
            }
            catch (SessionTimeOutException)
            {
                // This retry logs in with EmailAddress, rather than building the name from
                // userName and domain as GetDomain does.
                usr = RemoteWrapper.Login(usr.EmailAddress, usr.password);
                notes = RemoteMail.GetNotifications(usr.sessionStr);
            }

            // Each server record is copied field by field into a NotificationsData. Level is cast
            // by its numeric value, so the two enums must keep matching numbers. An empty server
            // array gives an empty result.
            NotificationsData[] result = new NotificationsData[notes.Length];
            for (int i = 0; i < notes.Length; i++)
            {
                result[i] = new NotificationsData();
                result[i].ID = notes[i].ID;
                result[i].Title = notes[i].Title;
                result[i].Body = notes[i].Body;
                result[i].HelpLink = notes[i].HelpLink;
                result[i].Level = (Notification.WarningLevel)notes[i].Level;
            }
            return result;
        }

        /// <summary>
        /// Unlike most methods here, any exception, not only a session timeout, triggers the
        /// re-login and one retry. An exception from the retry reaches the caller.
        /// </summary>
        static public SystemAdminQuickStats GetSystemAdminQuickStats(UserData usr)
        {
            try
            {
                return RemoteMail.GetSystemAdminQuickStats(usr.sessionStr);
            }
            catch
            {
                usr = RemoteWrapper.Login(usr.EmailAddress, usr.password);

                return RemoteMail.GetSystemAdminQuickStats(usr.sessionStr);
            }
        }

        /// <summary>
        /// Reports one message, identified by mailbox address, folder and uid. On timeout it
        /// re-logs in with the same login-name rule as GetDomain.
        /// </summary>
        static public void ReportSpam(UserData userData, string emailAddress, string folderName, uint uid)
        {
            try
            {
                RemoteMail.ReportSpam(userData.sessionStr, emailAddress, folderName, uid);
            }
            catch (SessionTimeOutException)
            {
                string username = userData.securityFlags.IsSystemAdmin ? userData.userName : (userData.userName + "@" + userData.domain);
                userData = RemoteWrapper.Login(username, userData.password);
                RemoteMail.ReportSpam(userData.sessionStr, emailAddress, folderName, uid);
            }
        }

        /// <summary>
        /// Maps to RemoteMail.ReportAsNotSpam with the same arguments and timeout handling as
        /// ReportSpam.
        /// </summary>
        static public void ReportNotSpam(UserData userData, string emailAddress, string folderName, uint uid)
        {
            try
            {
                RemoteMail.ReportAsNotSpam(userData.sessionStr, emailAddress, folderName, uid);
            }
            catch (SessionTimeOutException)
            {
                string username = userData.securityFlags.IsSystemAdmin ? userData.userName : (userData.userName + "@" + userData.domain);
                userData = RemoteWrapper.Login(username, userData.password);
                RemoteMail.ReportAsNotSpam(userData.sessionStr, emailAddress, folderName, uid);
            }
        }

        /// <summary>
        /// Returns the service's uint result unchanged. After a timeout, the retried call's value
        /// is returned instead.
        /// </summary>
        static public uint SaveDraftMessage(UserData userData, string emailAddress, string messageText)
        {
            try
            {
                return RemoteMail.SaveDraftMessage(userData.sessionStr, emailAddress, messageText);
            }
            catch (SessionTimeOutException)
            {
                string username = userData.securityFlags.IsSystemAdmin ? userData.userName : (userData.userName + "@" + userData.domain);
                userData = RemoteWrapper.Login(username, userData.password);
                return RemoteMail.SaveDraftMessage(userData.sessionStr, emailAddress, messageText);
            }
        }

        /// <summary>
        /// Any exception, not only a timeout, leads to a re-login and one retry. The admin-aware
        /// login-name rule decides which user name is used.
        /// </summary>
        static public DomainData[] ListDomains(UserData userData, string searchStr)
        {
            DomainData[] domains = null;
            try
            {
                domains = RemoteMail.ListDomains(userData.sessionStr, searchStr);
            }
            catch
            {
                string username = userData.securityFlags.IsSystemAdmin ? userData.userName : (userData.userName + "@" + userData.domain);
                userData = RemoteWrapper.Login(username, userData.password);
                domains = RemoteMail.ListDomains(userData.sessionStr, searchStr);
            }
            return domains;
        }

        #region encrypt/decrypt methods
        /// <summary>
        /// Converts the text with StringConverter.StringToBytes, not this class's private
        /// StringToBytes, then encodes the bytes.
        /// </summary>
        static private byte[] Encrypt(string key, string encryptStr)
        {
            return Encrypt(key, StringConverter.StringToBytes(encryptStr));
        }

        /// <summary>
        /// Builds a new helper per call, keyed from a Random seeded with the key string's hash
        /// code. The output therefore depends only on that hash, and the same key gives the same
        /// seed within one process. Decrypt mirrors this with Decode, so the key must be derived
        /// the same way on both sides.
        /// </summary>
        static private byte[] Encrypt(string key, byte[] encryptBytes)
        {
            CryptographyHelper cryptographyHelper = new CryptographyHelper(CryptographyHelper.HelperModes.SymmetricalReEncoding);
            Random keyRand = new Random(key.GetHashCode());
            cryptographyHelper.SetKey(ref keyRand);
            return cryptographyHelper.Encode(encryptBytes);
        }

        /// <summary>
        /// The reverse of the string Encrypt overload: it converts with the same helper, then
        /// decodes with a key derived exactly as in Encrypt.
        /// </summary>
        static private byte[] Decrypt(string key, string decryptStr)
        {
            return Decrypt(key, StringConverter.StringToBytes(decryptStr));
        }

        static private byte[] Decrypt(string key, byte[] decryptBytes)
        {
            CryptographyHelper cryptographyHelper = new CryptographyHelper(CryptographyHelper.HelperModes.SymmetricalReEncoding);
            Random keyRand = new Random(key.GetHashCode());
            cryptographyHelper.SetKey(ref keyRand);
            return cryptographyHelper.Decode(decryptBytes);
        }
        #endregion

        #region string/byte[] conversion helpers
        /// <summary>
        /// Keeps only the low 8 bits of each char, one byte per char. 'A' (65) becomes 65, but '€'
        /// (U+20AC) becomes 0xAC, so text outside codes 0–255 does not survive a round trip.
        /// </summary>
        static private byte[] StringToBytes(string convertStr)
        {
            byte[] convertBytes = new byte[convertStr.Length];
            for (int i = 0; i < convertStr.Length; i++)
            {
                convertBytes[i] = (byte)convertStr[i];
            }
            return convertBytes;
        }
        /// <summary>
        /// Maps each byte to the char with the same code, the inverse of StringToBytes for codes
        /// 0–255. For example, bytes {72, 105} give "Hi". Login relies on this to turn the decoded
        /// session bytes into the key string.
        /// </summary>
        static private string BytesToString(byte[] bytes)
        {
            string internalStr = "";
            foreach (byte b in bytes)
            {
                internalStr += (char)b;
            }
            return internalStr;
        }
        #endregion

        /// <summary>
        /// Takes no UserData, so it sends no user session and has no re-login retry.
        /// </summary>
        static public void AddToActivationLog(string activationOperation)
        {
            RemoteMail.AddToActivationLog("", activationOperation);
        }
        /// <summary>
        /// On a timeout, re-logs in with EmailAddress and sends the same message once more.
        /// </summary>
        static public void SendMessageForSysAdmin(UserData userData, string fromAddress, string[] recipients, string messageText)
        {
            try
            {
                RemoteMail.SendMessageForSysAdmin(userData.sessionStr, fromAddress, recipients, messageText);
            }
            catch (SessionTimeOutException)
            {
                userData = RemoteWrapper.Login(userData.EmailAddress, userData.password);
                RemoteMail.SendMessageForSysAdmin(userData.sessionStr, fromAddress, recipients, messageText);
            }

        }
        /// <summary>
        /// Forwards recipientType, the To header text and the html flag unchanged, leaving their
        /// meaning to the service.
        /// </summary>
        static public void SendEmailToUsers(UserData userData, string recipientType, string from, string recipient, string toHeader, string subject, string messageText, bool html)
        {
            try
            {
                RemoteMail.SendEmailToUsers(userData.sessionStr, recipientType, from, recipient, toHeader, subject, messageText, html);
            }
            catch (SessionTimeOutException)
            {
                userData = RemoteWrapper.Login(userData.EmailAddress, userData.password);
                RemoteMail.SendEmailToUsers(userData.sessionStr, recipientType, from, recipient, toHeader, subject, messageText, html);
            }
        }
        /// <summary>
        /// Same timeout handling as SendEmailToUsers, without a from address or html flag.
        /// </summary>
        static public void SendReminder(UserData userData, string recipientType, string recipient, string subject, string messageText)
        {
            try
            {
                RemoteMail.SendReminder(userData.sessionStr, recipientType, recipient, subject, messageText);
            }
            catch (SessionTimeOutException)
            {
                userData = RemoteWrapper.Login(userData.EmailAddress, userData.password);
                RemoteMail.SendReminder(userData.sessionStr, recipientType, recipient, subject, messageText);
            }
        }
        /// <summary>
        /// Sends already composed message text to the recipient list. On timeout it re-logs in by
        /// EmailAddress and sends again.
        /// </summary>
        static public void SendMessage(UserData userData, string fromAddress, string[] recipients, string messageText)
        {
            try
            {
                RemoteMail.SendMessage(userData.sessionStr, fromAddress, recipients, messageText);
            }
            catch (SessionTimeOutException)
            {
                userData = RemoteWrapper.Login(userData.EmailAddress, userData.password);
                RemoteMail.SendMessage(userData.sessionStr, fromAddress, recipients, messageText);
            }
        }
        /// <summary>
        /// The re-login builds userName@domain for every user, without the system-admin case used
        /// by GetDomain.
        /// </summary>
        static public MessageListing GetMessageList(UserData userData, string emailAddress, string folder)
        {
            MessageListing messages = null;
            try
            {
                messages = RemoteMail.GetMessageList(userData.sessionStr, emailAddress, folder);
            }
            catch (SessionTimeOutException)
            {
                string username = userData.userName + "@" + userData.domain;
                userData = RemoteWrapper.Login(username, userData.password);
                messages = RemoteMail.GetMessageList(userData.sessionStr, emailAddress, folder);
            }
            // decode the "encoded" strings
            foreach (MessageInfo info in messages.MessageInfoList)
            {
                // Rewrites each entry's From and Subject in place before the listing is returned.
                DecodeMessageInfo(info);
            }

            return messages;
        }

        /// <summary>
        /// Requests count messages starting at startIndex, in the given sort order. The caller's
        /// EmailAddress is sent as the requesting account and ownerEmail as the mailbox owner.
        /// </summary>
        static public MessageListing GetMessageList(UserData userData, string ownerEmail, string folder, int startIndex, int count, MessageSortType sortType, bool SortAscending)
        {
            if (sortType == MessageSortType.Date)
                sortType = MessageSortType.Date;
            MessageListing messages = null;
            try
            {
                messages = RemoteMail.GetMessageList(userData.sessionStr, userData.EmailAddress, ownerEmail, folder, startIndex, count, sortType, SortAscending);
            }
            catch (SessionTimeOutException)
            {
                string username = userData.userName + "@" + userData.domain;
                userData = RemoteWrapper.Login(username, userData.password);
                messages = RemoteMail.GetMessageList(userData.sessionStr, userData.EmailAddress, ownerEmail, folder, startIndex, count, sortType, SortAscending);
            }

            // decode the "encoded" strings
            foreach (MessageInfo info in messages.MessageInfoList)
            {
                DecodeMessageInfo(info);
            }

            return messages;
        }

        /// <summary>
        /// Sends the user's own address as both requester and owner. It returns the server listing
        /// as is, without the re-login retry or header decoding used by the other overloads.
        /// </summary>
        static public MessageListing GetMessageList(UserData userData, string folder, int startIndex, int count, MessageSortType sortType, bool SortAscending)
        {
            return RemoteMail.GetMessageList(userData.sessionStr, userData.EmailAddress, userData.EmailAddress, folder, startIndex, count, sortType, SortAscending);
        }


        /// <summary>
        /// Passes start to the service unchanged and returns either call's array directly.
        /// </summary>
        static public LastLoginUser[] GetLastLoginTimes(UserData usr, DateTime start)
        {
            try
            {
                return RemoteMail.GetLastLoginTimes(usr.sessionStr, start);
            }
            catch (SessionTimeOutException)
            {
                usr = RemoteWrapper.Login(usr.EmailAddress, usr.password);

                return RemoteMail.GetLastLoginTimes(usr.sessionStr, start);
            }
        }




        /// <summary>
        /// Passes recursive as false; the retry and ordering are done in ListFolders_Inner.
        /// </summary>
        static public EvbeDex.ZallaLio.Remoting.Folder[] ListFolders(UserData usr, string email)
        {
            return ListFolders_Inner(usr, email, false);
        }


        /// <summary>
        /// Same as ListFolders, but asks the service with recursive set to true.
        /// </summary>
        static public EvbeDex.ZallaLio.Remoting.Folder[] ListFoldersRecursively(UserData usr, string email)
        {
            return ListFolders_Inner(usr, email, true);
        }

        /// <summary>
        /// Fetches folders with the usual timeout retry, then reorders them by lowercase name,
        /// reusing the array the service returned. If any folder cannot be keyed, the array keeps
        /// the server's order.
        /// </summary>
        private static EvbeDex.ZallaLio.Remoting.Folder[] ListFolders_Inner(UserData usr, string email, bool recursive)
        {
            EvbeDex.ZallaLio.Remoting.Folder[] folders = null;
            try
            {
                folders = RemoteMail.ListFolders(usr.sessionStr, email, recursive);
            }
            catch (SessionTimeOutException)
            {
                usr = RemoteWrapper.Login(usr.EmailAddress, usr.password);

                folders = RemoteMail.ListFolders(usr.sessionStr, email, recursive);
            }

            bool badFolderFound = false;
            SortedList sortedList = new SortedList(folders.Length);
            foreach (Folder folder in folders)
            {
                try
                {
                    // The indexer sets rather than adds, so names that are equal after lowercasing
                    // do not throw here. A null folder or null name throws and is caught.
                    sortedList[folder.Name.ToLowerInvariant()] = folder;
                }
                catch
                {
                    badFolderFound = true;
                }
            }
            // Sorted values are written back into the same array from index 0. For example, Sent,
            // Inbox, drafts comes back as drafts, Inbox, Sent.
            if (!badFolderFound)
            {
                int i = 0;
                foreach (Folder folder in sortedList.Values)
                {
                    folders[i++] = folder;
                }
                sortedList.Clear();
                sortedList = null;
            }
            return folders;
        }

        /// <summary>
        /// Uses the same retry and ordering as ListFolders_Inner, except that Add throws on a
        /// repeated lowercased name, so names differing only in case keep the server order. Each
        /// folder is then wrapped as an SFolder built from the folder, null, and its Path.
        /// </summary>
        private static QualeLio.HelperClasses.Sharing.SFolder[] ListFolders_Inner1(UserData usr, string email, bool recursive)
        {
            EvbeDex.ZallaLio.Remoting.Folder[] srvFolders = null;
            try
            {
                srvFolders = RemoteMail.ListFolders(usr.sessionStr, email, recursive);
            }
            catch (SessionTimeOutException)
            {
                usr = RemoteWrapper.Login(usr.EmailAddress, usr.password);

                srvFolders = RemoteMail.ListFolders(usr.sessionStr, email, recursive);
            }

            bool badFolderFound = false;
            SortedList sortedList = new SortedList(srvFolders.Length);
            foreach (Folder folder in srvFolders)
            {
                try
                {
                    sortedList.Add(folder.Name.ToLowerInvariant(), folder);
                }
                catch
                {
                    badFolderFound = true;
                }
            }
            if (!badFolderFound)
            {
                int i = 0;
                foreach (Folder folder in sortedList.Values)
                {
                    srvFolders[i++] = folder;
                }
                sortedList.Clear();
                sortedList = null;
            }

            QualeLio.HelperClasses.Sharing.SFolder[] folders = new HelperClasses.Sharing.SFolder[srvFolders.Length];
            for (int i = 0; i < srvFolders.Length; i++)
            {
                folders[i] = new HelperClasses.Sharing.SFolder(srvFolders[i], null, srvFolders[i].Path);
            }

            return folders;
        }

        static public MessageData GetMessage(UserData usr, string ownerEmail, string folder, uint uid)
        {
            // Defaults markUnread to true.
            return GetMessage(usr, ownerEmail, folder, uid, true);
        }

        static public MessageData GetMessage(UserData usr, string ownerEmail, string folder, uint uid, bool markUnread)
        {
            try
            {
                MessageData message = null;
                try
                {
                    message = RemoteMail.GetMessage(usr.sessionStr, ownerEmail, folder, uid, markUnread);
                }
                catch (SessionTimeOutException)
                {
                    usr = RemoteWrapper.Login(usr.EmailAddress, usr.password);

                    message = RemoteMail.GetMessage(usr.sessionStr, ownerEmail, folder, uid, markUnread);
                }

                // decode the "encoded" strings
                DecodeMessageData(message);

                return message;
            }
            catch
            {
                MessageData message = new MessageData();
                message.mainPart.type = "text";
                message.mainPart.subType = "plain";
                message.mainPart.text = ResourceManager.GetGlobalResourceString("@MessageDoesNotExist");

                return message;
            }
        }

        /// <summary>
        /// Replaces to, from, subject and cc in place with the output of
        /// CommonTextConverter.FindAndDecodeWords. Message parts are left as the service sent them.
        /// </summary>
        static private void DecodeMessageData(MessageData msg)
        {
            msg.to = CommonTextConverter.FindAndDecodeWords(msg.to);
            msg.from = CommonTextConverter.FindAndDecodeWords(msg.from);
            msg.subject = CommonTextConverter.FindAndDecodeWords(msg.subject);
            msg.cc = CommonTextConverter.FindAndDecodeWords(msg.cc);
        }

        /// <summary>
        /// List entries are decoded only in From and Subject, the two header fields rewritten here.
        /// </summary>
        static private void DecodeMessageInfo(MessageInfo msg)
        {
            msg.From = CommonTextConverter.FindAndDecodeWords(msg.From);
            msg.Subject = CommonTextConverter.FindAndDecodeWords(msg.Subject);
        }

        /// <summary>
        /// Adds an alias under domain. On timeout it re-logs in by EmailAddress and adds it once
        /// more.
        /// </summary>
        static public void AddAlias(UserData userData, string domain, AliasData forwardData)
        {
            try
            {
                RemoteMail.AddAlias(userData.sessionStr, domain, forwardData);
            }
            catch (SessionTimeOutException)
            {
                userData = RemoteWrapper.Login(userData.EmailAddress, userData.password);

                RemoteMail.AddAlias(userData.sessionStr, domain, forwardData);
            }
        }

        /// <summary>
        /// Removes the alias named forwardName, with the same timeout retry as AddAlias.
        /// </summary>
        static public void DeleteAlias(UserData userData, string domain, string forwardName)
        {
            try
            {
                RemoteMail.DeleteAlias(userData.sessionStr, domain, forwardName);
            }
            catch (SessionTimeOutException)
            {
                userData = RemoteWrapper.Login(userData.EmailAddress, userData.password);

                RemoteMail.DeleteAlias(userData.sessionStr, domain, forwardName);
            }
        }

        /// <summary>
        /// Unlike AddAlias and DeleteAlias, any exception here triggers the re-login and one retry.
        /// </summary>
        static public void UpdateAlias(UserData userData, string domain, AliasData forwardData)
        {
            try
            {
                RemoteMail.UpdateAlias(userData.sessionStr, domain, forwardData);
            }
            catch
            {
                userData = RemoteWrapper.Login(userData.EmailAddress, userData.password);

                RemoteMail.UpdateAlias(userData.sessionStr, domain, forwardData);
            }
        }

        /// <summary>
        /// Lists a whole folder sorted by the service. Its retry logs in by EmailAddress, unlike
        /// the two overloads above that build userName@domain.
        /// </summary>
        static public MessageListing GetMessageList(UserData usr, string email, string folderName, MessageSortType sortType, bool SortAscending)
        {
            if (sortType == MessageSortType.Date)
                sortType = MessageSortType.Date;

            MessageListing messages = null;
            try
            {
                messages = RemoteMail.GetMessageList(usr.sessionStr, email, folderName, sortType, SortAscending);
            }
            catch (SessionTimeOutException)
            {
                usr = RemoteWrapper.Login(usr.EmailAddress, usr.password);

                messages = RemoteMail.GetMessageList(usr.sessionStr, email, folderName, sortType, SortAscending);
            }

            // decode the "encoded" strings
            foreach (MessageInfo info in messages.MessageInfoList)
            {
                DecodeMessageInfo(info);
            }

            return messages;

        }

        /// <summary>
        /// Sends a flags update for one message. MarkMessageAsDeleted below builds one that sets
        /// both deleted and seen.
        /// </summary>
        static public void StoreMessageFlags(UserData usr, string email, string folder, uint messageID, MessageFlagsUpdateData flags)
        {
            try
            {
                RemoteMail.StoreMessageFlags(usr.sessionStr, email, folder, messageID, flags);
            }
            catch (SessionTimeOutException)
            {
                usr = RemoteWrapper.Login(usr.EmailAddress, usr.password);

                RemoteMail.StoreMessageFlags(usr.sessionStr, email, folder, messageID, flags);
            }
        }

        /// <summary>
        /// Passes the mailbox and folder to RemoteMail.ExpungeMessages with the usual single retry
        /// after a timeout.
        /// </summary>
        static public void ExpungeMessages(UserData usr, string email, string folder)
        {
            try
            {
                RemoteMail.ExpungeMessages(usr.sessionStr, email, folder);
            }
            catch (SessionTimeOutException)
            {
                usr = RemoteWrapper.Login(usr.EmailAddress, usr.password);

                RemoteMail.ExpungeMessages(usr.sessionStr, email, folder);
            }
        }

        /// <summary>
        /// Returns the service's answer for domainName, selector and publicPemKey. The initial
        /// false is always overwritten by whichever call completes.
        /// </summary>
        static public bool TestDomainKeyDns(UserData usr, string domainName, string selector, string publicPemKey)
        {
            bool result = false;
            try
            {
                result = RemoteMail.TestDomainKeyDns(usr.sessionStr, domainName, selector, publicPemKey);
            }
            catch (SessionTimeOutException)
            {
                usr = RemoteWrapper.Login(usr.EmailAddress, usr.password);

                result = RemoteMail.TestDomainKeyDns(usr.sessionStr, domainName, selector, publicPemKey);
            }
            return result;
        }

        /// <summary>
        /// Rejects a name already used by any folder, ignoring case, before asking the service. The
        /// listing itself goes through ListFolders and its own timeout retry.
        /// </summary>
        static public void AddFolder(UserData usr, string email, string folder)
        {
            EvbeDex.ZallaLio.Remoting.Folder[] folders = RemoteWrapper.ListFolders(usr, email);
            string folderName = folder.ToLowerInvariant();
            foreach (EvbeDex.ZallaLio.Remoting.Folder f in folders)
            {
                if (folderName == f.Name.ToLowerInvariant())
                {
                    // This plain Exception, with its fixed English message, is what callers see on
                    // a duplicate name.
                    throw new Exception("A folder by that name already exists");
                }
            }

            try
            {
                RemoteMail.AddFolder(usr.sessionStr, email, folder);
            }
            catch (SessionTimeOutException)
            {
                usr = RemoteWrapper.Login(usr.EmailAddress, usr.password);

                RemoteMail.AddFolder(usr.sessionStr, email, folder);
            }

            // Runs only after the add succeeded, using the refreshed user if a retry happened.
            UserCache.UpdateFolderNames(usr, email);
        }

        /// <summary>
        /// Sends the delete without checking whether the folder exists, then refreshes the cached
        /// folder names.
        /// </summary>
        static public void DeleteFolder(UserData usr, string email, string folder)
        {
            try
            {
                RemoteMail.DeleteFolder(usr.sessionStr, email, folder);
            }
            catch (SessionTimeOutException)
            {
                usr = RemoteWrapper.Login(usr.EmailAddress, usr.password);

                RemoteMail.DeleteFolder(usr.sessionStr, email, folder);
            }

            UserCache.UpdateFolderNames(usr, email);
        }

        /// <summary>
        /// Fetches one part by partID. Unlike GetMessage, it neither decodes fields nor catches
        /// other failures.
        /// </summary>
        static public MessagePartData GetMessagePart(UserData usr, string email, string folder, uint uid, int partID)
        {
            MessagePartData msg = null;
            try
            {
                msg = RemoteMail.GetMessagePart(usr.sessionStr, email, folder, uid, partID);
            }
            catch (SessionTimeOutException)
            {
                usr = RemoteWrapper.Login(usr.EmailAddress, usr.password);

                msg = RemoteMail.GetMessagePart(usr.sessionStr, email, folder, uid, partID);
            }

            return msg;
        }

        /// <summary>
        /// Only IsDeleted and IsSeen are set to True, and every other flag keeps the value a new
        /// MessageFlagsUpdateData has.
        /// </summary>
        static private void MarkMessageAsDeleted(UserData usr, string email, string folder, uint uid)
        {
            MessageFlagsUpdateData flags = new MessageFlagsUpdateData();

            flags.IsDeleted = MessageFlagUpdateType.True;
            flags.IsSeen = MessageFlagUpdateType.True;

            try
            {
                RemoteMail.StoreMessageFlags(usr.sessionStr, email, folder, uid, flags);
            }
            catch (SessionTimeOutException)
            {
                usr = RemoteWrapper.Login(usr.EmailAddress, usr.password);

                RemoteMail.StoreMessageFlags(usr.sessionStr, email, folder, uid, flags);
            }
        }

        /// <summary>
        /// The wrapper takes messageID before the destination, but RemoteMail.CopyMessage takes
        /// destOwnerEmail, destFolder, then messageID. Keep this reordering when editing either
        /// side.
        /// </summary>
        static public void CopyMessage(UserData usr, string sourceOwnerEmail, string sourceFolder, uint messageID, string destFolder, string destOwnerEmail)
        {
            try
            {
                RemoteMail.CopyMessage(usr.sessionStr, sourceOwnerEmail, sourceFolder, destOwnerEmail, destFolder, messageID);
            }
            catch (SessionTimeOutException)
            {
                usr = RemoteWrapper.Login(usr.EmailAddress, usr.password);

                RemoteMail.CopyMessage(usr.sessionStr, sourceOwnerEmail, sourceFolder, destOwnerEmail, destFolder, messageID);
            }
        }

        /// <summary>
        /// Copies first and deletes the source only if the copy did not throw, so a failed copy
        /// never removes the original. The copy already retries once on timeout inside CopyMessage.
        /// </summary>
        static public void MoveMessage(UserData usr, string sourceOwnerEmail, string sourceFolder, string destOwnerEmail, string destFolder, uint messageID)
        {
            bool copiedSuccessfully = false;
            try
            {
                RemoteWrapper.CopyMessage(usr, sourceOwnerEmail, sourceFolder, messageID, destFolder, destOwnerEmail);
                copiedSuccessfully = true;
            }
            catch
            {
                // On any copy failure it logs in again but does not repeat the copy. An exception
                // from this Login reaches the caller.
                usr = RemoteWrapper.Login(usr.EmailAddress, usr.password);
                copiedSuccessfully = false;
            }

            if (copiedSuccessfully)
                DeleteMessage(usr, sourceOwnerEmail, sourceFolder, messageID, true);
        }

        /// <summary>
        /// A clash is reported only against a different folder, so changing just the case of a name
        /// is allowed. For example, "work" to "Work" passes, while "Work" to "sent" throws when
        /// "Sent" exists.
        /// </summary>
        static public void RenameFolder(UserData usr, string email, string folder, string newFolderName)
        {
            EvbeDex.ZallaLio.Remoting.Folder[] folders = RemoteWrapper.ListFolders(usr, email);
            string folderName = newFolderName.ToLowerInvariant();
            foreach (EvbeDex.ZallaLio.Remoting.Folder f in folders)
            {
                if (folderName == f.Name.ToLowerInvariant() && folder.ToLowerInvariant() != f.Name.ToLowerInvariant())
                {
                    throw new Exception("A folder by that name already exists");
                }
            }

            try
            {
                RemoteMail.RenameFolder(usr.sessionStr, email, folder, newFolderName);
            }
            catch (SessionTimeOutException)
            {
                usr = RemoteWrapper.Login(usr.EmailAddress, usr.password);

                RemoteMail.RenameFolder(usr.sessionStr, email, folder, newFolderName);
            }

            UserCache.UpdateFolderNames(usr, email);
        }

        /// <summary>
        /// Runs a paged search between startIndex and endIndex and returns the matches together
        /// with the service's total match count. Each match has From and Subject decoded.
        /// </summary>
        static public MessageInfoContainer SearchMailbox(UserData usr, string email, string folder, MailboxSearchType searchType, string searchString, int days, string flags, int startIndex, int endIndex)
        {
            MessageInfoContainer container = new MessageInfoContainer();

            int totalCount = 0;
            try
            {
                container.contents = RemoteMail.SearchMailbox(usr.sessionStr, email, folder, searchType, searchString, days, flags, startIndex, endIndex, ref totalCount);
            }
            catch (SessionTimeOutException)
            {
                usr = RemoteWrapper.Login(usr.EmailAddress, usr.password);

                container.contents = RemoteMail.SearchMailbox(usr.sessionStr, email, folder, searchType, searchString, days, flags, startIndex, endIndex, ref totalCount);
            }

            // totalCount is filled through the ref parameter by whichever call completed, the
            // first call or the retry.
            container.totalCount = totalCount;

            // decode the "encoded" strings
            foreach (MessageInfo info in container.contents)
            {
                DecodeMessageInfo(info);
            }

            return container;
        }
        #endregion
    }
}
