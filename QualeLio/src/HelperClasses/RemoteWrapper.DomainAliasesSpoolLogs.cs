/*
 * Wraps calls to the remote mail, server and spool services so that each one passes the caller's
 * session string and can survive one expired session. Most methods follow the same pattern: call
 * the remote method with usr.sessionStr, and if it throws SessionTimeOutException, call Login with
 * the email address and password stored on usr and repeat the call once with the new session
 * string. A second timeout, or any other exception from the first call, reaches the caller.
 * GetFolder and ReportWebStatistics differ: GetFolder guards its retry, and ReportWebStatistics
 * uses no session and swallows every error. Reassigning usr only changes the method's local
 * parameter, so the caller's variable still refers to the object it passed in. GetDomainAlias
 * relies on GetDomainAliases, so it gets session renewal through that call.
 */
using System;
using EvbeDex.ZallaLio.Remoting;

namespace QualeLio.HelperClasses {
	public partial class RemoteWrapper {

		/// <summary>
		/// Returns the alias array for one named domain exactly as the remote call gives it. The
		/// null initial value is always replaced by one of the two calls, or else an exception
		/// leaves the method.
		/// </summary>
		public static DomainAliasData[] GetDomainAliases(UserData usr, string domainName)
		{
            DomainAliasData[] domainAliases = null;
            try
            {
                domainAliases = RemoteMail.GetDomainAliases(usr.sessionStr, domainName);
            }
            catch (SessionTimeOutException)
            {
                // Only a timeout reaches this branch. The retry uses the fresh session string from
                // Login, and if it times out again, that exception is not caught.
                usr = RemoteWrapper.Login(usr.EmailAddress,usr.password);
                domainAliases = RemoteMail.GetDomainAliases(usr.sessionStr, domainName);
            }
			return domainAliases;
		}

        /// <summary>
        /// Overload without a domain name. It calls the one-argument remote method, so the remote
        /// side decides which aliases are returned.
        /// </summary>
        public static DomainAliasData[] GetDomainAliases(UserData usr)
        {
            DomainAliasData[] domainAliases = null;
            try
            {
                domainAliases = RemoteMail.GetDomainAliases(usr.sessionStr);
            }
            catch (SessionTimeOutException)
            {
                usr = RemoteWrapper.Login(usr.EmailAddress, usr.password);
                domainAliases = RemoteMail.GetDomainAliases(usr.sessionStr);
            }
            return domainAliases;
        }

        /// <summary>
        /// Finds one alias of a domain by name without regard to case, using invariant-culture
        /// lower-casing, so "Mail" and "mail" match. The loop does not stop at a match, so if
        /// several names match, the last one in the array wins. If nothing matches, the result is
        /// null.
        /// </summary>
        public static DomainAliasData GetDomainAlias(UserData usr, string domainName, string aliasName)
        {
            DomainAliasData targetAlias = null;
            // Any timeout is handled inside this call. The array is enumerated directly below, so
            // a null result would throw here.
            DomainAliasData[] aliasList = GetDomainAliases(usr, domainName);
            // The target is lowered once. Each alias name is lowered per comparison, so every
            // alias in the array needs a non-null Name.
            string targetName = aliasName.ToLowerInvariant();
            foreach (DomainAliasData casAlias in aliasList)
            {
                if (casAlias.Name.ToLowerInvariant() == targetName)
                {
                    targetAlias = casAlias;
                }
            }
            return targetAlias;
        }

        /// <summary>
        /// checkMx is forwarded unchanged to the remote add. What the flag checks is decided by the
        /// remote service, not here.
        /// </summary>
        public static void AddDomainAlias(UserData usr, string aliasName, string domainName, bool checkMx)
        {
            try
            {
                RemoteMail.AddDomainAlias(usr.sessionStr, aliasName, domainName, checkMx);
            }
            catch (SessionTimeOutException)
            {
                usr = RemoteWrapper.Login(usr.EmailAddress, usr.password);
                RemoteMail.AddDomainAlias(usr.sessionStr, aliasName, domainName, checkMx);
            }
        }

        /// <summary>
        /// Behaves like the four-argument overload with checkMx fixed to true, on both the first
        /// call and the retry.
        /// </summary>
        public static void AddDomainAlias(UserData usr, string aliasName, string domainName)
        {
            try
            {
                RemoteMail.AddDomainAlias(usr.sessionStr, aliasName, domainName, true);
            }
            catch (SessionTimeOutException)
            {
                usr = RemoteWrapper.Login(usr.EmailAddress, usr.password);
                RemoteMail.AddDomainAlias(usr.sessionStr, aliasName, domainName, true);
            }
        }

        /// <summary>
        /// Deletes by alias name alone. No domain name is passed, so the remote side must resolve
        /// the alias from the name.
        /// </summary>
        public static void DeleteDomainAlias(UserData usr, string aliasName)
        {
            try
            {
                RemoteMail.DeleteDomainAlias(usr.sessionStr, aliasName);
            }
            catch (SessionTimeOutException)
            {
                usr = RemoteWrapper.Login(usr.EmailAddress, usr.password);
                RemoteMail.DeleteDomainAlias(usr.sessionStr, aliasName);
            }
        }

        /// <summary>
        /// The wrapper is spelled GetSmarterhostServers while the remote method is
        /// GetSmarthostServers, so callers must use this wrapper's spelling.
        /// </summary>
        public static string[] GetSmarterhostServers(UserData usr)
        {
            try
            {
                // Because the value is returned from inside try, the timeout branch needs its own
                // return instead of a shared result variable.
                return RemoteMail.GetSmarthostServers(usr.sessionStr);
            }
            catch (SessionTimeOutException)
            {
                usr = Login(usr.EmailAddress, usr.password);
                return RemoteMail.GetSmarthostServers(usr.sessionStr);
            }
        }

        /// <summary>
        /// Sends the whole server array as given. Nothing here merges it with the existing list or
        /// checks it.
        /// </summary>
        public static void SetSmarthostServers(UserData usr, string[] servers)
        {
            try
            {
                RemoteMail.SetSmarthostServers(usr.sessionStr, servers);
            }
            catch (SessionTimeOutException)
            {
                usr = Login(usr.EmailAddress, usr.password);
                RemoteMail.SetSmarthostServers(usr.sessionStr, servers);
            }
        }

        /// <summary>
        /// Reads the greylist bypass entries. The empty array is only a starting value that one of
        /// the two calls overwrites.
        /// </summary>
        public static string[] GetGreyListBypass(UserData usr)
        {
            string[] greyListBypassList = new String[0];
            try
            {
                greyListBypassList = RemoteMail.GetGreyListBypass(usr.sessionStr);
            }
            catch (SessionTimeOutException)
            {
                usr = RemoteWrapper.Login(usr.EmailAddress, usr.password);
                greyListBypassList = RemoteMail.GetGreyListBypass(usr.sessionStr);
            }
            return greyListBypassList;
        }

        /// <summary>
        /// Sends the complete new bypass list unchanged. Whether it replaces or merges with the
        /// stored list is up to the remote method.
        /// </summary>
        public static void SetGreyListBypass(UserData usr, string[] newBypassList)
        {
            try
            {
                RemoteMail.SetGreyListBypass(usr.sessionStr, newBypassList);
            }
            catch (SessionTimeOutException)
            {
                usr = RemoteWrapper.Login(usr.EmailAddress, usr.password);
                RemoteMail.SetGreyListBypass(usr.sessionStr, newBypassList);
            }
        }

        /// <summary>
        /// includeDomains is forwarded unchanged, and the forwarding data object comes back
        /// directly from the remote call.
        /// </summary>
        public static DomainForwardingData GetDomainForwarding(UserData usr, bool includeDomains)
        {
            try
            {
                return RemoteMail.GetDomainForwarding(usr.sessionStr, includeDomains);
            }
            catch (SessionTimeOutException)
            {
                usr = Login(usr.EmailAddress, usr.password);
                return RemoteMail.GetDomainForwarding(usr.sessionStr, includeDomains);
            }
        }

        /// <summary>
        /// Sends the whole forwarding object back in one call, so changes made to a fetched object
        /// are applied together.
        /// </summary>
        public static void SetDomainForwarding(UserData usr, DomainForwardingData domainForwarding)
        {
            try
            {
                RemoteMail.SetDomainForwarding(usr.sessionStr, domainForwarding);
            }
            catch (SessionTimeOutException)
            {
                usr = Login(usr.EmailAddress, usr.password);
                RemoteMail.SetDomainForwarding(usr.sessionStr, domainForwarding);
            }
        }

        /// <summary>
        /// Fetches one forwarding block by its integer id. The id is passed through without range
        /// checks.
        /// </summary>
        public static DomainForwardingBlockData GetDomainForwardingBlock(UserData usr, int blockID)
        {
            try
            {
                return RemoteMail.GetDomainForwardingBlock(usr.sessionStr, blockID);
            }
            catch (SessionTimeOutException)
            {
                usr = Login(usr.EmailAddress, usr.password);
                return RemoteMail.GetDomainForwardingBlock(usr.sessionStr, blockID);
            }
        }

        /// <summary>
        /// Updates the block named by blockID with the target address, domain array and greylist
        /// flag, all forwarded in the same order on the retry.
        /// </summary>
        public static void SetDomainForwardingBlock(UserData usr, int blockID, string targetAddress, string[] domains, bool bypassGreylist)
        {
            try
            {
                RemoteMail.SetDomainForwardingBlock(usr.sessionStr, blockID, targetAddress, domains, bypassGreylist);
            }
            catch (SessionTimeOutException)
            {
                usr = Login(usr.EmailAddress, usr.password);
                RemoteMail.SetDomainForwardingBlock(usr.sessionStr, blockID, targetAddress, domains, bypassGreylist);
            }
        }

        /// <summary>
        /// Deletes the block with this id. A timeout causes one more delete attempt with the
        /// renewed session.
        /// </summary>
        public static void DeleteDomainForwardingBlock(UserData usr, int blockID)
        {
            try
            {
                RemoteMail.DeleteDomainForwardingBlock(usr.sessionStr, blockID);
            }
            catch (SessionTimeOutException)
            {
                usr = Login(usr.EmailAddress, usr.password);
                RemoteMail.DeleteDomainForwardingBlock(usr.sessionStr, blockID);
            }
        }
        
        /// <summary>
        /// Unlike SetDomainForwardingBlock, no id is passed, so the new block's id is assigned on
        /// the remote side.
        /// </summary>
        public static void AddDomainForwardingBlock(UserData usr, string targetAddress, string[] domains, bool bypassGreylist)
        {
            try
            {
                RemoteMail.AddDomainForwardingBlock(usr.sessionStr, targetAddress, domains, bypassGreylist);
            }
            catch (SessionTimeOutException)
            {
                usr = Login(usr.EmailAddress, usr.password);
                RemoteMail.AddDomainForwardingBlock(usr.sessionStr, targetAddress, domains, bypassGreylist);
            }
        }

        /// <summary>
        /// Asks the server service for this installation flag. false is the starting value, and the
        /// result of whichever call succeeds replaces it.
        /// </summary>
        public static bool IsDecludeInstalled(UserData usr)
        {
            bool isInstalled = false;
            try
            {
                isInstalled = RemoteServers.IsDecludeInstalled(usr.sessionStr);
            }
            catch (SessionTimeOutException)
            {
                usr = Login(usr.EmailAddress, usr.password);
                isInstalled = RemoteServers.IsDecludeInstalled(usr.sessionStr);
            }
            return isInstalled;
        }

		/// <summary>
		/// Sends web statistics without any session, so there is no login retry. Every exception is
		/// caught and dropped, so the caller gets no sign that a report failed.
		/// </summary>
		public static void ReportWebStatistics(WebStatistics webStats)
		{
            try 
            {
                RemoteServers.UpdateWebStatistics(webStats);
			}
			catch 
			{
			}
		}

		/// <summary>
		/// Fetches server statistics through RemoteServers rather than RemoteMail. The null
		/// starting value is replaced by the successful call.
		/// </summary>
		public static ServerStatInfoGroup GetStats(UserData usr)
		{
            ServerStatInfoGroup info = null;
			try 
            {
                info = RemoteServers.GetStats(usr.sessionStr);
			}
        	catch (SessionTimeOutException) 
            {
                usr = Login(usr.EmailAddress, usr.password);
                info = RemoteServers.GetStats(usr.sessionStr);
        	}
			return info;
		}

        /// <summary>
        /// Same pattern for message traffic counts: one attempt, and one retry after a timeout.
        /// </summary>
        public static MessageTrafficStatistics GetMessageTrafficStatistics(UserData usr)
        {
            MessageTrafficStatistics stats = null;
            try
            {
                stats = RemoteServers.GetMessageTrafficStatistics(usr.sessionStr);
            }
            catch (SessionTimeOutException)
            {
                usr = Login(usr.EmailAddress, usr.password);
                stats = RemoteServers.GetMessageTrafficStatistics(usr.sessionStr);
            }
            return stats;
        }

        /// <summary>
        /// Fetches current statistics. The result object is returned as the remote call gives it.
        /// </summary>
        public static CurrentStatistics GetCurrentStatistics(UserData usr)
        {
            CurrentStatistics info = null;
            try
            {
                info = RemoteServers.GetCurrentStatistics(usr.sessionStr);
            }
            catch (SessionTimeOutException)
            {
                usr = Login(usr.EmailAddress, usr.password);
                info = RemoteServers.GetCurrentStatistics(usr.sessionStr);
            }
            return info;
        }
        
        /// <summary>
        /// The request is converted once, before the try, using the caller's original usr. After a
        /// timeout, the retry sends that same converted request with the new session, so the
        /// conversion is not repeated.
        /// </summary>
        public static StatisticDataResult GetStats2(UserData usr, StatisticData2Request statRequest) 
        {
            StatisticDataResult results = null;
            StatisticData2Request request = GetTimeZoneFriendlyStatRequest(usr, statRequest);
            try
            {
                results = RemoteServers.GetStats2(usr.sessionStr, request);
            }
            catch (SessionTimeOutException)
            {
                usr = Login(usr.EmailAddress, usr.password);
                results = RemoteServers.GetStats2(usr.sessionStr, request);
            }
			return results;
        }

        /// <summary>
        /// Lists the spam checks the remote side offers. The array is returned unchanged.
        /// </summary>
        public static SpamCheckData[] GetAvailableSpamChecks(UserData usr)
        {
            SpamCheckData[] spamChecks = null;
            try
            {
                spamChecks = RemoteMail.GetAvailableSpamChecks(usr.sessionStr);
            }
            catch (SessionTimeOutException)
            {
                usr = Login(usr.EmailAddress, usr.password);
                spamChecks = RemoteMail.GetAvailableSpamChecks(usr.sessionStr);
            }
            return spamChecks;
        }

        /// <summary>
        /// count, sortString, search and filter are forwarded unchanged. Paging, sorting and
        /// filtering are all done by the remote spool service.
        /// </summary>
        public static SpoolListData GetSpoolMessages(UserData usr, int count, string sortString, string search, string filter)
        {
            SpoolListData data = null;
            try
            {
                data = RemoteSpool.GetSpoolMessages(usr.sessionStr, count, sortString, search, filter);
            }
            catch (SessionTimeOutException)
            {
                usr = Login(usr.EmailAddress, usr.password);
                data = RemoteSpool.GetSpoolMessages(usr.sessionStr, count, sortString, search, filter);
            }
            return data;
        }

        /// <summary>
        /// Overload with only a count. It calls the two-argument remote method, so sorting and
        /// filtering are left to its defaults.
        /// </summary>
        public static SpoolListData GetSpoolMessages(UserData usr, int count)
        {
            SpoolListData data = null;
            try
            {
                data = RemoteSpool.GetSpoolMessages(usr.sessionStr, count);
            }
            catch (SessionTimeOutException)
            {
                usr = Login(usr.EmailAddress, usr.password);
                data = RemoteSpool.GetSpoolMessages(usr.sessionStr, count);
            }
            return data;
        }

        /// <summary>
        /// Resets every spool message in one remote call. After a timeout, the reset is issued once
        /// more with the new session.
        /// </summary>
        public static void ResetAllSpoolMessages(UserData usr)
        {
            try
            {
                RemoteSpool.ResetAllMessages(usr.sessionStr);
            }
            catch (SessionTimeOutException)
            {
                usr = Login(usr.EmailAddress, usr.password);
                RemoteSpool.ResetAllMessages(usr.sessionStr);
            }
        }

        /// <summary>
        /// A message is identified by both its file name and its spool name. Both must be passed,
        /// and they are forwarded unchanged.
        /// </summary>
        public static void RemoveSpoolMessage(UserData usr, string fileName, string spoolName)
        {
            try
            {
                RemoteSpool.RemoveMessage(usr.sessionStr, fileName, spoolName);
            }
            catch (SessionTimeOutException)
            {
                usr = Login(usr.EmailAddress, usr.password);
                RemoteSpool.RemoveMessage(usr.sessionStr, fileName, spoolName);
            }
        }

        /// <summary>
        /// Removes every spool message. As with the other writes, a timeout causes the same bulk
        /// removal to be sent again.
        /// </summary>
        public static void RemoveAllSpoolMessages(UserData usr)
        {
            try
            {
                RemoteSpool.RemoveAllMessages(usr.sessionStr);
            }
            catch (SessionTimeOutException)
            {
                usr = Login(usr.EmailAddress, usr.password);
                RemoteSpool.RemoveAllMessages(usr.sessionStr);
            }
        }

        /// <summary>
        /// Requests immediate delivery of the message named by fileName and spoolName.
        /// </summary>
        public static void PushSpoolMessageDelivery(UserData usr, string fileName, string spoolName)
        {
            try
            {
                RemoteSpool.PushMessageDelivery(usr.sessionStr, fileName, spoolName);
            }
            catch (SessionTimeOutException)
            {
                usr = Login(usr.EmailAddress, usr.password);
                RemoteSpool.PushMessageDelivery(usr.sessionStr, fileName, spoolName);
            }
        }

        /// <summary>
        /// priority is passed through as an int. Any range rules are enforced only by the remote
        /// method.
        /// </summary>
        public static void SetSpoolMessagePriority(UserData usr, string fileName, string spoolName, int priority)
        {
            try
            {
                RemoteSpool.SetMessagePriority(usr.sessionStr, fileName, spoolName, priority);
            }
            catch (SessionTimeOutException)
            {
                usr = Login(usr.EmailAddress, usr.password);
                RemoteSpool.SetMessagePriority(usr.sessionStr, fileName, spoolName, priority);
            }
        }

        /// <summary>
        /// One of two UpdateDomain overloads. The compile-time type of the third argument decides
        /// whether DomainData or UserSettings is sent.
        /// </summary>
        public static void UpdateDomain(UserData usr, string currentDomainName, DomainData data)
        {
            try
            {
                RemoteMail.UpdateDomain(usr.sessionStr, currentDomainName, data);
            }
            catch (SessionTimeOutException)
            {
                usr = Login(usr.EmailAddress, usr.password);
                RemoteMail.UpdateDomain(usr.sessionStr, currentDomainName, data);
            }
        }
        
        /// <summary>
        /// Sends new user defaults for the domain named by currentDomainName through the remote
        /// overload that takes UserSettings.
        /// </summary>
        public static void UpdateDomain(UserData usr, string currentDomainName, UserSettings newUserDefaults)
        {
            try
            {
                RemoteMail.UpdateDomain(usr.sessionStr, currentDomainName, newUserDefaults);
            }
            catch (SessionTimeOutException)
            {
                usr = Login(usr.EmailAddress, usr.password);
                RemoteMail.UpdateDomain(usr.sessionStr, currentDomainName, newUserDefaults);
            }
        }

        /// <summary>
        /// Returns the remote default path for the domain. String.Empty is only the starting value
        /// and is always overwritten or skipped by an exception.
        /// </summary>
        public static string GetDefaultDomainPath(UserData usr, string domainName)
        {
            string path = String.Empty;
            try
            {
                path = RemoteMail.GetDefaultDomainPath(usr.sessionStr, domainName);
            }
            catch (SessionTimeOutException)
            {
                usr = Login(usr.EmailAddress, usr.password);
                path = RemoteMail.GetDefaultDomainPath(usr.sessionStr, domainName);
            }
            return path;
        }

        /// <summary>
        /// Asks the remote side to reload the named domain. Nothing is returned, so the caller
        /// cannot read the outcome here.
        /// </summary>
        public static void ReloadDomain(UserData usr, string domainName)
        {
            try
            {
                RemoteMail.ReloadDomain(usr.sessionStr, domainName);
            }
            catch (SessionTimeOutException)
            {
                usr = Login(usr.EmailAddress, usr.password);
                RemoteMail.ReloadDomain(usr.sessionStr, domainName);
            }
        }

        /// <summary>
        /// Gets the forward list for the mailbox given by email, which may differ from the
        /// logged-in user in usr.
        /// </summary>
        public static MailboxForwardList GetForwardList(UserData usr, string email)
        {
            MailboxForwardList ret = null;
            try
            {
                ret = RemoteMail.GetForwardList(usr.sessionStr, email);
            }
            catch (SessionTimeOutException)
            {
                usr = Login(usr.EmailAddress, usr.password);
                ret = RemoteMail.GetForwardList(usr.sessionStr, email);
            }
            return ret;
        }

        /// <summary>
        /// Writes the auto-response settings for the given mailbox. The session belongs to usr, not
        /// to that mailbox.
        /// </summary>
        public static void SetUsersAutoResponseSettings(UserData usr, string email, UserAutoResponseData responseData)
        {
            try
            {
                RemoteMail.SetUsersAutoResponseSettings(usr.sessionStr, email, responseData);
            }
            catch (SessionTimeOutException)
            {
                usr = Login(usr.EmailAddress, usr.password);
                RemoteMail.SetUsersAutoResponseSettings(usr.sessionStr, email, responseData);
            }
        }

        /// <summary>
        /// Reads the auto-response settings for the given mailbox. The result is whatever the
        /// successful remote call returned.
        /// </summary>
        public static UserAutoResponseData GetUsersAutoResponseSettings(UserData usr, string email)
        {
            UserAutoResponseData autoRespInfo = null;
            try
            {
                autoRespInfo = RemoteMail.GetUsersAutoResponseSettings(usr.sessionStr, email);
            }
            catch (SessionTimeOutException)
            {
                usr = Login(usr.EmailAddress, usr.password);
                autoRespInfo = RemoteMail.GetUsersAutoResponseSettings(usr.sessionStr, email);
            }
            return autoRespInfo;
        }
        
        /// <summary>
        /// Lists the POP accounts attached to a mailbox. The empty starting array is replaced by
        /// the remote result.
        /// </summary>
        public static PopAccount[] GetUsersPopAccounts(UserData usr, string email) 
        {
            PopAccount[] ret = new PopAccount[0];
            try
            {
                ret = RemoteMail.GetUsersPopAccounts(usr.sessionStr, email);
            }
            catch (SessionTimeOutException)
            {
                usr = Login(usr.EmailAddress, usr.password);
                ret = RemoteMail.GetUsersPopAccounts(usr.sessionStr, email);
            }
            return ret;
        }
        
        /// <summary>
        /// A single POP account is looked up by mailbox and by its guid string, both forwarded
        /// unchanged.
        /// </summary>
        public static PopAccount GetUsersPopAccount(UserData usr, string email, string guid)
        {
            PopAccount popAccount = null;
            try
            {
                popAccount = RemoteMail.GetUsersPopAccount(usr.sessionStr, email, guid);
            }
            catch (SessionTimeOutException)
            {
                usr = Login(usr.EmailAddress, usr.password);
                popAccount = RemoteMail.GetUsersPopAccount(usr.sessionStr, email, guid);
            }
            return popAccount;
        }
        
        /// <summary>
        /// Adds the given POP account object to the mailbox in one remote call.
        /// </summary>
        public static void AddUserPopAccount(UserData usr, string email, PopAccount popAccount)
        {
            try
            {
                RemoteMail.AddUserPopAccount(usr.sessionStr, email, popAccount);
            }
            catch (SessionTimeOutException)
            {
                usr = Login(usr.EmailAddress, usr.password);
                RemoteMail.AddUserPopAccount(usr.sessionStr, email, popAccount);
            }
        }

        /// <summary>
        /// Updates a POP account. The remote method receives the whole object, so it presumably
        /// finds the account from data inside it.
        /// </summary>
        public static void UpdateUserPopAccount(UserData usr, string email, PopAccount popAccount)
        {
            try
            {
                RemoteMail.UpdateUserPopAccount(usr.sessionStr, email, popAccount);
            }
            catch (SessionTimeOutException)
            {
                usr = Login(usr.EmailAddress, usr.password);
                RemoteMail.UpdateUserPopAccount(usr.sessionStr, email, popAccount);
            }
        }
        
        /// <summary>
        /// Removes a POP account by mailbox and guid. Note that the remote method name uses "Users"
        /// while AddUserPopAccount uses "User".
        /// </summary>
        public static void RemoveUsersPopAccount(UserData usr, string email, string popAccountGuid)
        {
            try
            {
                RemoteMail.RemoveUsersPopAccount(usr.sessionStr, email, popAccountGuid);
            }
            catch (SessionTimeOutException)
            {
                usr = Login(usr.EmailAddress, usr.password);
                RemoteMail.RemoveUsersPopAccount(usr.sessionStr, email, popAccountGuid);
            }
        }

        /// <summary>
        /// Returns the remote POP retrieval count for one domain. Zero is only the starting value.
        /// </summary>
        public static int GetPopRetrievalCountForDomain(UserData usr, string domainName)
        {
            int ret = 0;
            try
            {
                ret = RemoteMail.GetPopRetrievalCountForDomain(usr.sessionStr, domainName);
            }
            catch (SessionTimeOutException)
            {
                usr = Login(usr.EmailAddress, usr.password);
                ret = RemoteMail.GetPopRetrievalCountForDomain(usr.sessionStr, domainName);
            }
            return ret;
        }

        /// <summary>
        /// Returns the raw bytes of the log for the given day and log type. The caller has to
        /// decode the contents.
        /// </summary>
        public static byte[] GetLogFile(UserData usr, DateTime day, string type)
        {
            try
            {
                return RemoteMail.GetLogFile(usr.sessionStr, day, type);
            }
            catch (SessionTimeOutException)
            {
                usr = Login(usr.EmailAddress, usr.password);
                return RemoteMail.GetLogFile(usr.sessionStr, day, type);
            }
        }

        /// <summary>
        /// Runs the search on the remote side. searchstring and the related flag are forwarded
        /// unchanged, and the result comes back as one string.
        /// </summary>
        public static string SearchLogFile(UserData usr, DateTime day, string type, string searchstring, bool related)
        {
            try
            {
                return RemoteMail.SearchLogFile(usr.sessionStr, day, type, searchstring, related);
            }
            catch (SessionTimeOutException)
            {
                usr = Login(usr.EmailAddress, usr.password);
                return RemoteMail.SearchLogFile(usr.sessionStr, day, type, searchstring, related);
            }
        }

        /// <summary>
        /// Gets summary data for a folder owned by ownerEmail. The caller's session in usr is used
        /// for access.
        /// </summary>
        public static FolderInfo GetFolderInfo(UserData usr, string ownerEmail, string folder)
        {
            FolderInfo ret = null;
            try
            {
                ret = RemoteMail.GetFolderInfo(usr.sessionStr, ownerEmail, folder);
            }
            catch (SessionTimeOutException)
            {
                usr = Login(usr.EmailAddress, usr.password);
                ret = RemoteMail.GetFolderInfo(usr.sessionStr, ownerEmail, folder);
            }
            return ret;
        }
        
        /// <summary>
        /// Unlike the other wrappers, the retry after a timeout is itself guarded. Any exception on
        /// the second call produces Folder.Empty. A non-timeout exception from the first call still
        /// reaches the caller.
        /// </summary>
        public static Folder GetFolder(UserData usr, string ownerEmail, string folder)
        {
            Folder ret = null;
            try
            {
                ret = RemoteMail.GetFolder(usr.sessionStr, ownerEmail, folder);
            }
            catch (SessionTimeOutException)
            {
                usr = Login(usr.EmailAddress, usr.password);
                // The inner catch takes every exception type, including a second
                // SessionTimeOutException.
                try
                {
                    ret = RemoteMail.GetFolder(usr.sessionStr, ownerEmail, folder);
                }
                catch
                {
                    // Returning Folder.Empty instead of throwing means callers see an empty
                    // folder, not an error, when the retry fails.
                    ret = Folder.Empty;
                }
            }
            return ret;
        }

        /// <summary>
        /// Reads the SMTP kill item list. The null starting value is always replaced or skipped by
        /// an exception.
        /// </summary>
        public static SmtpKillItem[] GetSmtpKillItems(UserData usr)
        {
            SmtpKillItem[] ret = null;
            try
            {
                ret = RemoteMail.GetSmtpKillItems(usr.sessionStr);
            }
            catch (SessionTimeOutException)
            {
                usr = Login(usr.EmailAddress, usr.password);
                ret = RemoteMail.GetSmtpKillItems(usr.sessionStr);
            }
            return ret;
        }

        /// <summary>
        /// fileExt is forwarded exactly as given. Any handling of case or a leading dot is left to
        /// the remote method.
        /// </summary>
        public static string GetMIMEType(UserData usr, string fileExt)
        {
            try
            {
                return RemoteMail.GetMIMEType(usr.sessionStr, fileExt);
            }
            catch (SessionTimeOutException)
            {
                usr = Login(usr.EmailAddress, usr.password);
                return RemoteMail.GetMIMEType(usr.sessionStr, fileExt);
            }
        }

        /// <summary>
        /// Sends the complete array of kill items in one call, unchanged.
        /// </summary>
        public static void SetSmtpKillItems(UserData usr, SmtpKillItem[] items)
        {
            try
            {
                RemoteMail.SetSmtpKillItems(usr.sessionStr, items);
            }
            catch (SessionTimeOutException)
            {
                usr = Login(usr.EmailAddress, usr.password);
                RemoteMail.SetSmtpKillItems(usr.sessionStr, items);
            }
        }

        /// <summary>
        /// Reads the forward blacklist entries as a string array from the remote call.
        /// </summary>
        public static string[] GetForwardBlackList(UserData usr)
        {
            string[] ret = null;
            try
            {
                ret = RemoteMail.GetForwardBlackList(usr.sessionStr);
            }
            catch (SessionTimeOutException)
            {
                usr = Login(usr.EmailAddress, usr.password);
                ret = RemoteMail.GetForwardBlackList(usr.sessionStr);
            }
            return ret;
        }
        
        /// <summary>
        /// Sends the full blacklist array. A timeout causes the same array to be sent once more
        /// with the renewed session.
        /// </summary>
        public static void SetForwardBlackList(UserData usr, string[] items)
        {
            try
            {
                RemoteMail.SetForwardBlackList(usr.sessionStr, items);
            }
            catch (SessionTimeOutException)
            {
                usr = Login(usr.EmailAddress, usr.password);
                RemoteMail.SetForwardBlackList(usr.sessionStr, items);
            }

        }

	}
}
