/*
 * Forwards IP and sender blocking, connection listing, archive rules, path checks, email, favorite
 * and custom reports, and statistics calls to the RemoteMail and RemoteServers services. Each
 * public method passes the user's session string to one remote call. If that call throws
 * SessionTimeOutException, the method logs in again with the stored email address and password and
 * repeats the call once; a second failure reaches the caller. Favorite and custom report overloads
 * that take an email address call RemoteMail, while those without one call RemoteServers, as does
 * GetConnections. Statistics methods first rebuild the request with a private
 * GetTimeZoneFriendlyStatRequest overload so the start and end dates reach the server in UTC.
 */
using EvbeDex.ZallaLio.Remoting;
using EvbeDex.Common.TimeZone;

namespace QualeLio.HelperClasses
{
    public partial class RemoteWrapper
    {
        /// <summary>
        /// Returns the blocked IP entries for one server type. The first call uses the current
        /// session. A SessionTimeOutException leads to one Login and one retry. Any other exception
        /// from the first call, or any exception from the retry, goes straight to the caller.
        /// </summary>
        public static IpBlockInfo[] GetCurrentlyBlockedIPs(UserData usr, ServerType serverType)
        {
            IpBlockInfo[] ret = null;
            try
            {
                // usr.sessionStr is read at call time, so an expired session shows up only as the
                // SessionTimeOutException caught below.
                ret = RemoteMail.GetCurrentlyBlockedIPs(usr.sessionStr, serverType);
            }
            catch (SessionTimeOutException)
            {
                // Login's result is assigned to the parameter, so only this method uses the new
                // UserData; the caller's variable still points to the object it passed in, and
                // later calls with it may time out and log in again.
                usr = Login(usr.EmailAddress, usr.password);
                // The retry passes the same serverType with the refreshed session. It has no catch
                // of its own, so a second timeout propagates.
                ret = RemoteMail.GetCurrentlyBlockedIPs(usr.sessionStr, serverType);
            }

            return ret;
        }

        /// <summary>
        /// Uses the same single-retry pattern as GetCurrentlyBlockedIPs, but the remote call gets
        /// only the session string and no server type.
        /// </summary>
        public static SenderBlockInfo[] GetCurrentlyBlockedSenders(UserData usr)
        {
            SenderBlockInfo[] ret = null;
            try
            {
                // The array is returned as RemoteMail produces it; this method does not filter or
                // copy it.
                ret = RemoteMail.GetCurrentlyBlockedSenders(usr.sessionStr);
            }
            catch (SessionTimeOutException)
            {
                usr = Login(usr.EmailAddress, usr.password);
                ret = RemoteMail.GetCurrentlyBlockedSenders(usr.sessionStr);
            }

            return ret;
        }

        /// <summary>
        /// Connection data comes from RemoteServers.GetConnectionInfoByIP rather than RemoteMail,
        /// and the wrapper's name differs from the remote method's. Search for both names when
        /// tracing callers.
        /// </summary>
        public static ServerConnection[] GetConnections(UserData usr, ServerType serverType)
        {
            ServerConnection[] ret = null;
            try
            {
                // serverType is forwarded unchanged, and the retry below sends the identical
                // value.
                ret = RemoteServers.GetConnectionInfoByIP(usr.sessionStr, serverType);
            }
            catch (SessionTimeOutException)
            {
                usr = Login(usr.EmailAddress, usr.password);
                ret = RemoteServers.GetConnectionInfoByIP(usr.sessionStr, serverType);
            }

            return ret;
        }

        /// <summary>
        /// Nothing is returned, so the outcome depends on RemoteMail.UnblockIP and any exception it
        /// throws. The ip string is forwarded as given.
        /// </summary>
        public static void UnblockIP(UserData usr, string ip, ServerType serverType)
        {
            try
            {
                RemoteMail.UnblockIP(usr.sessionStr, ip, serverType);
            }
            catch (SessionTimeOutException)
            {
                // After a timeout the unblock request is sent a second time with the new session.
                usr = Login(usr.EmailAddress, usr.password);
                RemoteMail.UnblockIP(usr.sessionStr, ip, serverType);
            }
        }

        /// <summary>
        /// Same shape as UnblockIP, keyed by a sender string instead of an IP and with no server
        /// type.
        /// </summary>
        public static void UnblockSender(UserData usr, string sender)
        {
            try
            {
                RemoteMail.UnblockSender(usr.sessionStr, sender);
            }
            catch (SessionTimeOutException)
            {
                usr = Login(usr.EmailAddress, usr.password);
                RemoteMail.UnblockSender(usr.sessionStr, sender);
            }
        }

        #region Archiving
        /// <summary>
        /// Reads the domain archive rules for the session's user. The result is whatever the
        /// completed remote call returns.
        /// </summary>
        public static MessageArchiveRule[] GetDomainArchiveRules(UserData usr)
        {
            MessageArchiveRule[] ret = new MessageArchiveRule[0];
            try
            {
                ret = RemoteMail.GetDomainArchiveRules(usr.sessionStr);
            }
            catch (SessionTimeOutException)
            {
                usr = Login(usr.EmailAddress, usr.password);
                ret = RemoteMail.GetDomainArchiveRules(usr.sessionStr);
            }

            return ret;
        }

        /// <summary>
        /// Sends the whole archiveRules array in one call. After a timeout the same array reference
        /// is sent again with the new session.
        /// </summary>
        public static void SetDomainArchiveRules(UserData usr, MessageArchiveRule[] archiveRules)
        {
            try
            {
                RemoteMail.SetDomainArchiveRules(usr.sessionStr, archiveRules);
            }
            catch (SessionTimeOutException)
            {
                usr = Login(usr.EmailAddress, usr.password);
                RemoteMail.SetDomainArchiveRules(usr.sessionStr, archiveRules);
            }
        }
        #endregion

        /// <summary>
        /// Returns the remote bool directly from inside try or catch. After a timeout, the caller
        /// gets the retry's answer and there is no default result.
        /// </summary>
        public static bool VerifyPath(UserData usr, string path)
        {
            try
            {
                // The path string is passed to the server unchanged. Whatever checking it means
                // happens on the remote side.
                return RemoteMail.VerifyPath(usr.sessionStr, path);
            }
            catch (SessionTimeOutException)
            {
                usr = Login(usr.EmailAddress, usr.password);
                return RemoteMail.VerifyPath(usr.sessionStr, path);
            }
        }


        #region EmailReport Stuff
        /// <summary>
        /// Sends a report identified only by its id. The overload below adds an email address; each
        /// forwards its arguments to the matching RemoteMail overload.
        /// </summary>
        public static void SendEmailReport(UserData usr, string idEmailReport)
        {
            try
            {
                RemoteMail.SendEmailReport(usr.sessionStr, idEmailReport);
            }
            catch (SessionTimeOutException)
            {
                usr = Login(usr.EmailAddress, usr.password);
                RemoteMail.SendEmailReport(usr.sessionStr, idEmailReport);
            }
        }

        /// <summary>
        /// The email address comes before the report id, both here and in the remote call. Swapping
        /// the two strings compiles without error because both are strings.
        /// </summary>
        public static void SendEmailReport(UserData usr, string email, string idEmailReport)
        {
            try
            {
                RemoteMail.SendEmailReport(usr.sessionStr, email, idEmailReport);
            }
            catch (SessionTimeOutException)
            {
                usr = Login(usr.EmailAddress, usr.password);
                RemoteMail.SendEmailReport(usr.sessionStr, email, idEmailReport);
            }
        }

        /// <summary>
        /// Lists email reports for the session's user. The overload with an email parameter further
        /// down asks for another address's reports.
        /// </summary>
        public static EmailReport[] GetEmailReports(UserData usr)
        {
            EmailReport[] ret = new EmailReport[0];
            try
            {
                ret = RemoteMail.GetEmailReports(usr.sessionStr);
            }
            catch (SessionTimeOutException)
            {
                usr = Login(usr.EmailAddress, usr.password);
                ret = RemoteMail.GetEmailReports(usr.sessionStr);
            }

            return ret;

        }

        /// <summary>
        /// Looks up one report by guid. The returned object, or whatever the remote call returns,
        /// is passed back as is.
        /// </summary>
        public static EmailReport GetEmailReport(UserData usr, string guid)
        {
            EmailReport ret = null;
            try
            {
                ret = RemoteMail.GetEmailReport(usr.sessionStr, guid);
            }
            catch (SessionTimeOutException)
            {
                usr = Login(usr.EmailAddress, usr.password);
                ret = RemoteMail.GetEmailReport(usr.sessionStr, guid);
            }

            return ret;

        }

        /// <summary>
        /// Adds the given EmailReport as built by the caller. If the first call timed out, the same
        /// object is sent again after login.
        /// </summary>
        public static void AddEmailReport(UserData usr, EmailReport report)
        {
            try
            {
                RemoteMail.AddEmailReport(usr.sessionStr, report);
            }
            catch (SessionTimeOutException)
            {
                usr = Login(usr.EmailAddress, usr.password);
                RemoteMail.AddEmailReport(usr.sessionStr, report);
            }
        }

        /// <summary>
        /// Update counterpart of AddEmailReport, with the same single-retry behaviour.
        /// </summary>
        public static void UpdateEmailReport(UserData usr, EmailReport report)
        {
            try
            {
                RemoteMail.UpdateEmailReport(usr.sessionStr, report);
            }
            catch (SessionTimeOutException)
            {
                usr = Login(usr.EmailAddress, usr.password);
                RemoteMail.UpdateEmailReport(usr.sessionStr, report);
            }
        }

        /// <summary>
        /// Removes by guid. On a timeout the remove request is sent a second time with the new
        /// session.
        /// </summary>
        public static void RemoveEmailReport(UserData usr, string guid)
        {
            try
            {
                RemoteMail.RemoveEmailReport(usr.sessionStr, guid);
            }
            catch (SessionTimeOutException)
            {
                usr = Login(usr.EmailAddress, usr.password);
                RemoteMail.RemoveEmailReport(usr.sessionStr, guid);
            }
        }

        /// <summary>
        /// Overload keyed by an email address. The session still comes from usr, so the address
        /// only tells the server whose reports to return.
        /// </summary>
        public static EmailReport[] GetEmailReports(UserData usr, string email)
        {
            EmailReport[] ret = new EmailReport[0];
            try
            {
                ret = RemoteMail.GetEmailReports(usr.sessionStr, email);
            }
            catch (SessionTimeOutException)
            {
                usr = Login(usr.EmailAddress, usr.password);
                ret = RemoteMail.GetEmailReports(usr.sessionStr, email);
            }

            return ret;

        }

        /// <summary>
        /// Pairs an email address with a report id. Note the parameter here is named idReport,
        /// while the single-argument overload names it guid.
        /// </summary>
        public static EmailReport GetEmailReport(UserData usr, string email, string idReport)
        {
            EmailReport ret = null;
            try
            {
                ret = RemoteMail.GetEmailReport(usr.sessionStr, email, idReport);
            }
            catch (SessionTimeOutException)
            {
                usr = Login(usr.EmailAddress, usr.password);
                ret = RemoteMail.GetEmailReport(usr.sessionStr, email, idReport);
            }

            return ret;

        }

        /// <summary>
        /// Adds a report under the given email address. The retry after a timeout resends the same
        /// emailReport instance.
        /// </summary>
        public static void AddEmailReport(UserData usr, string email, EmailReport emailReport)
        {
            try
            {
                RemoteMail.AddEmailReport(usr.sessionStr, email, emailReport);
            }
            catch (SessionTimeOutException)
            {
                usr = Login(usr.EmailAddress, usr.password);
                RemoteMail.AddEmailReport(usr.sessionStr, email, emailReport);
            }
        }

        /// <summary>
        /// Mirrors AddEmailReport(usr, email, emailReport) but calls the update method.
        /// </summary>
        public static void UpdateEmailReport(UserData usr, string email, EmailReport emailReport)
        {
            try
            {
                RemoteMail.UpdateEmailReport(usr.sessionStr, email, emailReport);
            }
            catch (SessionTimeOutException)
            {
                usr = Login(usr.EmailAddress, usr.password);
                RemoteMail.UpdateEmailReport(usr.sessionStr, email, emailReport);
            }
        }

        /// <summary>
        /// Removes a report identified by both address and id. The retry sends the same pair.
        /// </summary>
        public static void RemoveEmailReport(UserData usr, string email, string idReport)
        {
            try
            {
                RemoteMail.RemoveEmailReport(usr.sessionStr, email, idReport);
            }
            catch (SessionTimeOutException)
            {
                usr = Login(usr.EmailAddress, usr.password);
                RemoteMail.RemoveEmailReport(usr.sessionStr, email, idReport);
            }
        }
        #endregion

        #region FavoriteReports
        /// <summary>
        /// Favorite report overloads that take an email address call RemoteMail. The ones without
        /// an address, starting at GetFavoriteReports(usr), call RemoteServers.
        /// </summary>
        public static FavoriteReport[] GetFavoriteReports(UserData usr, string email)
        {
            FavoriteReport[] ret = new FavoriteReport[0];
            try
            {
                ret = RemoteMail.GetFavoriteReports(usr.sessionStr, email);
            }
            catch (SessionTimeOutException)
            {
                usr = Login(usr.EmailAddress, usr.password);
                ret = RemoteMail.GetFavoriteReports(usr.sessionStr, email);
            }

            return ret;

        }

        /// <summary>
        /// Fetches one favorite report by address and id with the usual single retry.
        /// </summary>
        public static FavoriteReport GetFavoriteReport(UserData usr, string email, string idReport)
        {
            FavoriteReport ret = null;
            try
            {
                ret = RemoteMail.GetFavoriteReport(usr.sessionStr, email, idReport);
            }
            catch (SessionTimeOutException)
            {
                usr = Login(usr.EmailAddress, usr.password);
                ret = RemoteMail.GetFavoriteReport(usr.sessionStr, email, idReport);
            }

            return ret;

        }

        /// <summary>
        /// Adds a favorite report under an email address. A timeout causes the add to be sent once
        /// more.
        /// </summary>
        public static void AddFavoriteReport(UserData usr, string email, FavoriteReport favoriteReport)
        {
            try
            {
                RemoteMail.AddFavoriteReport(usr.sessionStr, email, favoriteReport);
            }
            catch (SessionTimeOutException)
            {
                usr = Login(usr.EmailAddress, usr.password);
                RemoteMail.AddFavoriteReport(usr.sessionStr, email, favoriteReport);
            }
        }

        /// <summary>
        /// Updates a favorite report for an email address with the same retry pattern.
        /// </summary>
        public static void UpdateFavoriteReport(UserData usr, string email, FavoriteReport favoriteReport)
        {
            try
            {
                RemoteMail.UpdateFavoriteReport(usr.sessionStr, email, favoriteReport);
            }
            catch (SessionTimeOutException)
            {
                usr = Login(usr.EmailAddress, usr.password);
                RemoteMail.UpdateFavoriteReport(usr.sessionStr, email, favoriteReport);
            }
        }

        /// <summary>
        /// Removes a favorite report by address and id. The retry uses the refreshed session.
        /// </summary>
        public static void RemoveFavoriteReport(UserData usr, string email, string idReport)
        {
            try
            {
                RemoteMail.RemoveFavoriteReport(usr.sessionStr, email, idReport);
            }
            catch (SessionTimeOutException)
            {
                usr = Login(usr.EmailAddress, usr.password);
                RemoteMail.RemoveFavoriteReport(usr.sessionStr, email, idReport);
            }
        }

        /// <summary>
        /// Calls RemoteServers instead of RemoteMail, so its data source differs from the email
        /// overload above even though the names match.
        /// </summary>
        public static FavoriteReport[] GetFavoriteReports(UserData usr)
        {
            FavoriteReport[] ret = new FavoriteReport[0];
            try
            {
                // Only the session string is sent. Scope is determined by the remote side from the
                // session.
                ret = RemoteServers.GetFavoriteReports(usr.sessionStr);
            }
            catch (SessionTimeOutException)
            {
                usr = Login(usr.EmailAddress, usr.password);
                ret = RemoteServers.GetFavoriteReports(usr.sessionStr);
            }

            return ret;
        }

        /// <summary>
        /// RemoteServers lookup by id alone. A change here does not affect the email-keyed
        /// RemoteMail overload.
        /// </summary>
        public static FavoriteReport GetFavoriteReport(UserData usr, string idReport)
        {
            FavoriteReport ret = null;
            try
            {
                ret = RemoteServers.GetFavoriteReport(usr.sessionStr, idReport);
            }
            catch (SessionTimeOutException)
            {
                usr = Login(usr.EmailAddress, usr.password);
                ret = RemoteServers.GetFavoriteReport(usr.sessionStr, idReport);
            }

            return ret;

        }

        /// <summary>
        /// Adds a favorite report through RemoteServers with the usual retry.
        /// </summary>
        public static void AddFavoriteReport(UserData usr, FavoriteReport favoriteReport)
        {
            try
            {
                RemoteServers.AddFavoriteReport(usr.sessionStr, favoriteReport);
            }
            catch (SessionTimeOutException)
            {
                usr = Login(usr.EmailAddress, usr.password);
                RemoteServers.AddFavoriteReport(usr.sessionStr, favoriteReport);
            }
        }

        /// <summary>
        /// Updates a favorite report through RemoteServers.
        /// </summary>
        public static void UpdateFavoriteReport(UserData usr, FavoriteReport favoriteReport)
        {
            try
            {
                RemoteServers.UpdateFavoriteReport(usr.sessionStr, favoriteReport);
            }
            catch (SessionTimeOutException)
            {
                usr = Login(usr.EmailAddress, usr.password);
                RemoteServers.UpdateFavoriteReport(usr.sessionStr, favoriteReport);
            }
        }

        /// <summary>
        /// Removes a favorite report through RemoteServers by id.
        /// </summary>
        public static void RemoveFavoriteReport(UserData usr, string idReport)
        {
            try
            {
                RemoteServers.RemoveFavoriteReport(usr.sessionStr, idReport);
            }
            catch (SessionTimeOutException)
            {
                usr = Login(usr.EmailAddress, usr.password);
                RemoteServers.RemoveFavoriteReport(usr.sessionStr, idReport);
            }
        }

        #endregion

        #region CustomReports
        /// <summary>
        /// Custom report overloads follow the same split as favorites. These email-keyed ones call
        /// RemoteMail.
        /// </summary>
        public static CustomReport[] GetCustomReports(UserData usr, string email)
        {
            CustomReport[] ret = new CustomReport[0];
            try
            {
                ret = RemoteMail.GetCustomReports(usr.sessionStr, email);
            }
            catch (SessionTimeOutException)
            {
                usr = Login(usr.EmailAddress, usr.password);
                ret = RemoteMail.GetCustomReports(usr.sessionStr, email);
            }

            return ret;

        }

        /// <summary>
        /// Fetches one custom report by address and id.
        /// </summary>
        public static CustomReport GetCustomReport(UserData usr, string email, string idReport)
        {
            CustomReport ret = null;
            try
            {
                ret = RemoteMail.GetCustomReport(usr.sessionStr, email, idReport);
            }
            catch (SessionTimeOutException)
            {
                usr = Login(usr.EmailAddress, usr.password);
                ret = RemoteMail.GetCustomReport(usr.sessionStr, email, idReport);
            }

            return ret;

        }

        /// <summary>
        /// Adds a custom report under an email address. The retry resends the same object.
        /// </summary>
        public static void AddCustomReport(UserData usr, string email, CustomReport customReport)
        {
            try
            {
                RemoteMail.AddCustomReport(usr.sessionStr, email, customReport);
            }
            catch (SessionTimeOutException)
            {
                usr = Login(usr.EmailAddress, usr.password);
                RemoteMail.AddCustomReport(usr.sessionStr, email, customReport);
            }
        }

        /// <summary>
        /// Updates a custom report for an email address.
        /// </summary>
        public static void UpdateCustomReport(UserData usr, string email, CustomReport customReport)
        {
            try
            {
                RemoteMail.UpdateCustomReport(usr.sessionStr, email, customReport);
            }
            catch (SessionTimeOutException)
            {
                usr = Login(usr.EmailAddress, usr.password);
                RemoteMail.UpdateCustomReport(usr.sessionStr, email, customReport);
            }
        }

        /// <summary>
        /// Removes a custom report by address and id.
        /// </summary>
        public static void RemoveCustomReport(UserData usr, string email, string idReport)
        {
            try
            {
                RemoteMail.RemoveCustomReport(usr.sessionStr, email, idReport);
            }
            catch (SessionTimeOutException)
            {
                usr = Login(usr.EmailAddress, usr.password);
                RemoteMail.RemoveCustomReport(usr.sessionStr, email, idReport);
            }
        }

        /// <summary>
        /// Lists custom reports through RemoteServers using only the session.
        /// </summary>
        public static CustomReport[] GetCustomReports(UserData usr)
        {
            CustomReport[] ret = new CustomReport[0];
            try
            {
                ret = RemoteServers.GetCustomReports(usr.sessionStr);
            }
            catch (SessionTimeOutException)
            {
                usr = Login(usr.EmailAddress, usr.password);
                ret = RemoteServers.GetCustomReports(usr.sessionStr);
            }

            return ret;
        }

        /// <summary>
        /// Fetches one custom report by id through RemoteServers.
        /// </summary>
        public static CustomReport GetCustomReport(UserData usr, string idReport)
        {
            CustomReport ret = null;
            try
            {
                ret = RemoteServers.GetCustomReport(usr.sessionStr, idReport);
            }
            catch (SessionTimeOutException)
            {
                usr = Login(usr.EmailAddress, usr.password);
                ret = RemoteServers.GetCustomReport(usr.sessionStr, idReport);
            }

            return ret;

        }

        /// <summary>
        /// Adds a custom report through RemoteServers.
        /// </summary>
        public static void AddCustomReport(UserData usr, CustomReport customReport)
        {
            try
            {
                RemoteServers.AddCustomReport(usr.sessionStr, customReport);
            }
            catch (SessionTimeOutException)
            {
                usr = Login(usr.EmailAddress, usr.password);
                RemoteServers.AddCustomReport(usr.sessionStr, customReport);
            }
        }

        /// <summary>
        /// Updates a custom report through RemoteServers.
        /// </summary>
        public static void UpdateCustomReport(UserData usr, CustomReport customReport)
        {
            try
            {
                RemoteServers.UpdateCustomReport(usr.sessionStr, customReport);
            }
            catch (SessionTimeOutException)
            {
                usr = Login(usr.EmailAddress, usr.password);
                RemoteServers.UpdateCustomReport(usr.sessionStr, customReport);
            }
        }

        /// <summary>
        /// Removes a custom report through RemoteServers by id.
        /// </summary>
        public static void RemoveCustomReport(UserData usr, string idReport)
        {
            try
            {
                RemoteServers.RemoveCustomReport(usr.sessionStr, idReport);
            }
            catch (SessionTimeOutException)
            {
                usr = Login(usr.EmailAddress, usr.password);
                RemoteServers.RemoveCustomReport(usr.sessionStr, idReport);
            }
        }
        #endregion

        #region Stat Requests

        /// <summary>
        /// Gets a new DomainStatRequest with StartDate and EndDate adjusted by the local timezone of the specified User
        /// </summary>
        /// <param name="usr">The user to determine the local time zone from</param>
        /// <param name="srcRequest">The source StatRequest to determine the Start and End date from</param>
        /// <returns>New DomainStatRequest with StartDate and EndDate adjusted</returns>
        private static DomainStatRequest GetTimeZoneFriendlyStatRequest(UserData usr, DomainStatRequest srcRequest)
        {
            // A new request is built instead of editing srcRequest, so the caller's object keeps
            // its local-time dates and can be reused.
            DomainStatRequest request = new DomainStatRequest();
            // step and types are copied as they are. Only timeZoneIndex, startDate and endDate
            // differ from the source.
            request.step = srcRequest.step;
            request.types = srcRequest.types;

            // The branch picks which zone the dates are read in. System admins get -1; every other
            // user gets the index stored in their own mail settings.
            if (usr.securityFlags.IsSystemAdmin)
            {
                // THE SYSTEM ADMIN IS IN THE SERVER'S TIME ZONE - NOT THE COMPUTER'S TIME_ZONE
                // PASS IN -1 TO USE THAT SERVER TIME_ZONE
                request.timeZoneIndex = -1;

            }
            else
            {
                // Settings are read for usr.EmailAddress, which is the logged-in user. This method
                // takes no other address, so the zone never depends on the domain whose stats are
                // requested.
                int timeZoneIndex = UserCache.GetUsersMailSettings(usr, usr.EmailAddress).timeZoneIndex;
                request.timeZoneIndex = timeZoneIndex;
            }

            // Figure out how to convert to the local users timezone
            TimeZoneInfo timeZone = TimeZoneImporter.GetValidTimeZone(request.timeZoneIndex, true);

            // Convert the local users dates to UTC
            request.startDate = timeZone.ConvertToUtc(srcRequest.startDate);
            request.endDate = timeZone.ConvertToUtc(srcRequest.endDate);
            // Example, per the comment above: with a user zone two hours ahead of UTC, a local
            // start of 00:00 would become 22:00 UTC on the previous day.
            return request;
        }

        /// <summary>
        /// Gets a new UserStatRequest with StartDate and EndDate adjusted by the local timezone of the specified User
        /// </summary>
        /// <param name="usr">The user to determine the local time zone from</param>
        /// <param name="srcRequest">The source StatRequest to determine the Start and End date from</param>
        /// <returns>New UserStatRequest with StartDate and EndDate adjusted</returns>
        private static UserStatRequest GetTimeZoneFriendlyStatRequest(UserData usr, UserStatRequest srcRequest)
        {
            // Same steps as the DomainStatRequest overload, repeated for UserStatRequest. A change
            // to the zone rule has to be made in both.
            UserStatRequest request = new UserStatRequest();
            request.step = srcRequest.step;
            request.types = srcRequest.types;

            // Admins again get -1, and other users get their stored index, exactly as in the
            // domain version.
            if (usr.securityFlags.IsSystemAdmin)
            {
                // THE SYSTEM ADMIN IS IN THE SERVER'S TIME ZONE - NOT THE COMPUTER'S TIME_ZONE
                // PASS IN -1 TO USE THAT SERVER TIME_ZONE
                request.timeZoneIndex = -1;

            }
            else
            {
                // The zone is that of the logged-in user, not of the emailAddress passed to
                // GetStatsForUser.
                int timeZoneIndex = UserCache.GetUsersMailSettings(usr, usr.EmailAddress).timeZoneIndex;
                request.timeZoneIndex = timeZoneIndex;
            }

            // Figure out how to convert to the local users timezone
            TimeZoneInfo timeZone = TimeZoneImporter.GetValidTimeZone(request.timeZoneIndex, true);

            // Convert the local users dates to UTC
            request.startDate = timeZone.ConvertToUtc(srcRequest.startDate);
            request.endDate = timeZone.ConvertToUtc(srcRequest.endDate);
            return request;
        }

        /// <summary>
        /// Get a stat request that has the dates adjust for the current local time zone.
        /// </summary>
        /// <param name="usr">The current user</param>
        /// <param name="srcRequest">The source stat request</param>
        /// <returns>The resulting stat request</returns>
        private static StatisticData2Request GetTimeZoneFriendlyStatRequest(UserData usr, StatisticData2Request srcRequest)
        {
            // Unlike the other two overloads, this one never reads usr and sets no timeZoneIndex.
            // The zone comes from TimeZoneImporter.GetCurrentTimeZone.
            StatisticData2Request request = new StatisticData2Request();
            request.step = srcRequest.step;
            request.types = srcRequest.types;

            // Figure out how to convert from the current local timezone
            TimeZoneInfo timeZone = TimeZoneImporter.GetCurrentTimeZone();

            // Convert the local dates to UTC
            request.startDate = timeZone.ConvertToUtc(srcRequest.startDate);
            request.endDate = timeZone.ConvertToUtc(srcRequest.endDate);
            // Only step, types and the two dates are filled in. Any other fields of
            // StatisticData2Request keep the values a new instance starts with.
            return request;
        }

        #endregion

        #region New Stat Methods

        /// <summary>
        /// Get domain stat data from the remote server for a specific domain.
        /// </summary>
        /// <param name="usr">The current user</param>
        /// <param name="domainName">The domain to get stats for</param>
        /// <param name="statRequest">The stat request</param>
        /// <returns>The resulting stats as "rows"</returns>
        public static DomainStatDataResult GetStatsForDomain(UserData usr, string domainName, DomainStatRequest statRequest)
        {
            // The conversion below runs before the try block. An exception while reading the
            // user's mail settings is therefore not covered by the re-login retry.
            DomainStatDataResult ret = new DomainStatDataResult();
            // The request is converted once, so the retry sends the same UTC dates and does not
            // convert them a second time.
            DomainStatRequest request = GetTimeZoneFriendlyStatRequest(usr, statRequest);
            try
            {
                // domainName selects the domain. The zone used for the dates comes from usr, not
                // from this domain.
                ret = RemoteMail.GetStatsForDomain(usr.sessionStr, domainName, request);
            }
            catch (SessionTimeOutException)
            {
                usr = Login(usr.EmailAddress, usr.password);
                ret = RemoteMail.GetStatsForDomain(usr.sessionStr, domainName, request);
            }
            return ret;
        }

        /// <summary>
        /// Get user stat data from the remote server for a specific user.
        /// </summary>
        /// <param name="usr">The current user</param>
        /// <param name="emailAddress">The user to get stats for</param>
        /// <param name="statRequest">The stat request</param>
        /// <returns>The resulting stats as "rows"</returns>
        public static UserStatDataResult GetStatsForUser(UserData usr, string emailAddress, UserStatRequest statRequest)
        {
            // Same conversion-then-call order as GetStatsForDomain, using the UserStatRequest
            // overload.
            UserStatDataResult ret = new UserStatDataResult();
            // If the first remote call times out, this converted request is reused as is.
            UserStatRequest request = GetTimeZoneFriendlyStatRequest(usr, statRequest);
            try
            {
                ret = RemoteMail.GetStatsForUser(usr.sessionStr, emailAddress, request);
            }
            catch (SessionTimeOutException)
            {
                usr = Login(usr.EmailAddress, usr.password);
                ret = RemoteMail.GetStatsForUser(usr.sessionStr, emailAddress, request);
            }
            return ret;
        }

        /// <summary>
        /// Get stat data from the remote server
        /// </summary>
        /// <param name="usr">The current user</param>
        /// <param name="statRequest">The stat request</param>
        /// <returns>The resulting stats as "rows"</returns>
        public static DomainStatResult[] GetStatsByDomain(UserData usr, DomainStatRequest statRequest)
        {
            // Returns one result per entry the server sends. The request is converted with the
            // DomainStatRequest overload before the call.
            DomainStatResult[] ret = new DomainStatResult[0];
            // The conversion sits outside the try, as in the other stat methods.
            DomainStatRequest request = GetTimeZoneFriendlyStatRequest(usr, statRequest);
            try
            {
                ret = RemoteMail.GetStatsByDomain(usr.sessionStr, request);
            }
            catch (SessionTimeOutException)
            {
                usr = Login(usr.EmailAddress, usr.password);
                ret = RemoteMail.GetStatsByDomain(usr.sessionStr, request);
            }
            return ret;
        }

        /// <summary>
        /// Get total domain stats for the specified domain
        /// </summary>
        /// <param name="usr">The current user</param>
        /// <param name="domainName">The domain to get the stats for</param>
        /// <param name="statRequest">The stat request</param>
        /// <returns>The resulting stats as "rows"</returns>
        public static DomainStatResult GetTotalStatsForDomain(UserData usr, string domainName, DomainStatRequest statRequest)
        {
            // Starts as null, unlike the array-returning methods. The value returned is whatever
            // the completed remote call produces.
            DomainStatResult ret = null;
            // The converted request is shared by the first call and the retry.
            DomainStatRequest request = GetTimeZoneFriendlyStatRequest(usr, statRequest);
            try
            {
                ret = RemoteMail.GetTotalStatsForDomain(usr.sessionStr, domainName, request);
            }
            catch (SessionTimeOutException)
            {
                usr = Login(usr.EmailAddress, usr.password);
                ret = RemoteMail.GetTotalStatsForDomain(usr.sessionStr, domainName, request);
            }
            // If both the first call and the retry fail, nothing is returned and the exception
            // from the retry reaches the caller.
            return ret;
        }

        #endregion
    }
}
