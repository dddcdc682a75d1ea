/*
 * Answers the web panel's remote calls for domain and user statistics, disk usage, bulk setting
 * updates, mailbox searches and mailing-list creation, all against the shared mailman store. Every
 * public method with a body first checks the session string, and most report and disk methods also
 * accept the wrapper's pass string in its place. Statistics requests convert the requested types
 * to the store's enums and read raw samples from a domain's or user's StatManager between the
 * request dates. Those samples are then either reduced to one number per type, summed or averaged
 * as IsStatTypeAveraged decides, or split into time buckets by MailServer.GroupStatResultsByStep.
 * The two public search methods each resolve a Mailbox and then share the private SearchMailbox,
 * which turns the analyzer's hits into date-sorted MessageInfo records.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using EvbeDex.ZallaLio.MailStore;
using EvbeDex.ZallaLio.MailStore.Stats;
using System.Threading;
using System.Globalization;
using EvbeDex.ZallaLio.GroupFileAccess;
using EvbeDex.Common;

namespace EvbeDex.ZallaLio.Remoting
{
    /// <summary>
    /// Class encompasses the implementation of mail-related parts of the Remoting framework.
    /// </summary>
	public partial class Mail : MarshalByRefObject, IMail
    {
        #region Web Reports (Server->WebPanel)

        /// <summary>
        /// Builds one DomainStatResult per domain in mailman.DomainsArr, in list order, each
        /// holding one reduced total per requested stat type.
        /// </summary>
        public DomainStatResult[] GetStatsByDomain(string sessionStr, DomainStatRequest statRequest)
        {
            // A session string equal to EmailReports.RemoteWrapper.passStr passes without a
            // session lookup; any other string must be a valid session or the call throws
            // SessionTimeOutException.
            if (sessionStr != EmailReports.RemoteWrapper.passStr && !RemoteSecurity.IsSessionValid(sessionStr))
                throw new SessionTimeOutException();

            List<Domain> results1 = mailman.DomainsArr;
            List<DomainStatResult> results = new List<DomainStatResult>();
            foreach (Domain d in results1)
            {
                DomainStatResult r = new DomainStatResult();
                r.domainName = d.name;
                // Each domain gets its own ReadStats call over the same types and date range, so
                // the cost grows with the number of domains.
                r.results = GetStatResultsForDomain(d, statRequest);
                results.Add(r);
            }

            return results.ToArray();
        }

        /// <summary>
        /// Same per-domain totals as GetStatsByDomain, but for one named domain, and it throws if
        /// that domain is unknown.
        /// </summary>
        public DomainStatResult GetTotalStatsForDomain(string sessionStr, string domainName, DomainStatRequest statRequest)
        {
            if (sessionStr != EmailReports.RemoteWrapper.passStr && !RemoteSecurity.IsSessionValid(sessionStr))
                throw new SessionTimeOutException();

            Domain dom = null;
            // GetDomain returns false for an unknown name, and the call then fails with a plain
            // Exception naming the domain.
            if (!mailman.GetDomain(domainName, out dom))
                throw new Exception(String.Format("The domain '{0}' does not exist", domainName));

            DomainStatResult results = new DomainStatResult();
            results.domainName = domainName;
            results.results = GetStatResultsForDomain(dom, statRequest);
            return results;
        }

        /// <summary>
        /// Returns totals for every stat item the domain keeps (GetUserStatItems), each tagged with
        /// its name and an account type converted to the remoting enum.
        /// </summary>
        public UserStatResult[] GetStatsByUser(string sessionStr, string domainName, UserStatRequest statRequest)
        {
            if (sessionStr != EmailReports.RemoteWrapper.passStr && !RemoteSecurity.IsSessionValid(sessionStr))
                throw new SessionTimeOutException();

            Domain dom = null;
            if (!mailman.GetDomain(domainName, out dom))
                throw new Exception(String.Format("The domain '{0}' does not exist", domainName));

            UserStatItem[] userStatItems = dom.GetUserStatItems();
            List<UserStatResult> results = new List<UserStatResult>();
            foreach (UserStatItem u in userStatItems)
            {
                UserStatResult r = new UserStatResult();
                r.userName = u.Name;
                r.results = GetStatResultsForUser(u.StatManager, dom, statRequest);
                // Stat items can be legacy users, users or lists, so the account type tells the
                // caller which kind each row is.
                r.accountType = ConvertStatAccountType(u.Type);
                results.Add(r);
            }

            return results.ToArray();
        }

        /// <summary>
        /// Splits the address into domain and user parts, resolves the domain first, then reads
        /// that user's stat item and reduces its samples the same way as GetStatsByUser.
        /// </summary>
        public UserStatResult GetTotalStatsForUser(string sessionStr, string emailAddress, UserStatRequest statRequest)
        {
            if (sessionStr != EmailReports.RemoteWrapper.passStr && !RemoteSecurity.IsSessionValid(sessionStr))
                throw new SessionTimeOutException();

            Domain dom = null;
            // Only the domain part picks the Domain object; the user part is looked up inside it
            // afterwards.
            string domain = Parser.StripDomain(emailAddress);
            if (!mailman.GetDomain(domain, out dom))
                throw new Exception(String.Format("The domain '{0}' does not exist", domain));

            UserStatResult results = new UserStatResult();
            string userOnly = Parser.StripUserName(emailAddress);
            UserStatItem userStatItem = dom.GetUserStatItem(userOnly);
            results.userName = userStatItem.Name;
            results.results = GetStatResultsForUser(userStatItem.StatManager, dom, statRequest);
            results.accountType = ConvertStatAccountType(userStatItem.Type);
            return results;
        }

        /// <summary>
        /// Maps the store's account type to the remoting enum of the same member names; values that
        /// match none of the three listed cases become UnknownType rather than throwing.
        /// </summary>
        private StatAccountType ConvertStatAccountType(EvbeDex.ZallaLio.MailStore.Stats.StatAccountType srcType)
        {
            switch (srcType)
            {
                case EvbeDex.ZallaLio.MailStore.Stats.StatAccountType.LegacyUser:
                    return StatAccountType.LegacyUser;
                case EvbeDex.ZallaLio.MailStore.Stats.StatAccountType.User:
                    return StatAccountType.User;
                case EvbeDex.ZallaLio.MailStore.Stats.StatAccountType.List:
                    return StatAccountType.List;
                default:
                    return StatAccountType.UnknownType;
            }
        }

        /// <summary>
        /// Converts each requested remoting type to the store enum, reads the samples for the date
        /// range, and reduces each returned sample array to one total, averaged or summed according
        /// to IsStatTypeAveraged.
        /// </summary>
        private DomainStatResultItem[] GetStatResultsForDomain(Domain domain, DomainStatRequest statRequest)
        {
            // The array keeps the request's order and length, so an empty types array leads to an
            // empty ReadStats request.
            EvbeDex.ZallaLio.MailStore.Stats.DomainStatType[] statTypes = new EvbeDex.ZallaLio.MailStore.Stats.DomainStatType[statRequest.types.Length];
            for (int i = 0; i < statRequest.types.Length; i++)
            {
                statTypes[i] = ConvertStatType(statRequest.types[i]);
            }

            // The result is built from what ReadStats returns, so the output order and count
            // follow the returned items, not the request array.
            DomainStatManagerFileReadItem[] stats = domain.StatManager.ReadStats(statTypes, statRequest.startDate, statRequest.endDate);
            List<DomainStatResultItem> results = new List<DomainStatResultItem>();
            foreach (DomainStatManagerFileReadItem stat in stats)
            {
                DomainStatResultItem r = new DomainStatResultItem();
                r.type = ConvertStatType(stat.type);
                // The store type is converted back to the remoting enum because IsStatTypeAveraged
                // is written against the remoting enum.
                bool isAveraged = IsStatTypeAveraged(ConvertStatType(stat.type));
                if (isAveraged)
                {
                    r.total = GetAverage(stat.results);
                }
                else
                {
                    r.total = GetTotal(stat.results);
                }
                results.Add(r);
            }
            return results.ToArray();
        }

        /// <summary>
        /// User counterpart of GetStatResultsForDomain: the same convert, read and reduce steps,
        /// but against the given user's StatManager. The domain argument is not used in the body.
        /// </summary>
        private UserStatResultItem[] GetStatResultsForUser(UserStatManager userStatManager, Domain domain, UserStatRequest statRequest)
        {
            EvbeDex.ZallaLio.MailStore.Stats.UserStatType[] statTypes = new EvbeDex.ZallaLio.MailStore.Stats.UserStatType[statRequest.types.Length];
            for (int i = 0; i < statRequest.types.Length; i++)
            {
                statTypes[i] = ConvertStatType(statRequest.types[i]);
            }

            UserStatManagerFileReadItem[] stats = userStatManager.ReadStats(statTypes, statRequest.startDate, statRequest.endDate);
            List<UserStatResultItem> results = new List<UserStatResultItem>();
            foreach (UserStatManagerFileReadItem stat in stats)
            {
                UserStatResultItem r = new UserStatResultItem();
                r.type = ConvertStatType(stat.type);
                bool isAveraged = IsStatTypeAveraged(ConvertStatType(stat.type));
                if (isAveraged)
                {
                    r.total = GetAverage(stat.results);
                }
                else
                {
                    r.total = GetTotal(stat.results);
                }
                results.Add(r);
            }
            return results.ToArray();
        }

        /// <summary>
        /// Sums into a long so that many int samples cannot overflow; two samples of int.MaxValue
        /// give 4294967294.
        /// </summary>
        private long GetTotal(int[] valuesToTotal)
        {
            long total = 0;
            foreach (int i in valuesToTotal)
            {
                total += i;
            }
            return total;
        }

        /// <summary>
        /// Sums into a long, then divides by the sample count with integer division, which
        /// truncates toward zero; samples 3, 4 and 4 give 11 / 3 = 3.
        /// </summary>
        private int GetAverage(int[] valuesToAverage)
        {
            long total = 0;
            foreach (int i in valuesToAverage)
            {
                total += i;
            }
            // The cast back to int is exact, because an average of int values always lies within
            // the int range.
            return (int)(total / valuesToAverage.Length);
        }

        /// <summary>
        /// Returns a time series rather than a single total: for each requested type the raw
        /// samples are grouped into buckets by the request's step and time-zone index, with each
        /// bucket averaged or summed.
        /// </summary>
        public DomainStatDataResult GetStatsForDomain(string sessionStr, string domainName, DomainStatRequest statRequest)
        {
            if (sessionStr != EmailReports.RemoteWrapper.passStr && !RemoteSecurity.IsSessionValid(sessionStr))
                throw new SessionTimeOutException();

            Domain dom = null;
            if (!mailman.GetDomain(domainName, out dom))
                throw new Exception(String.Format("The domain '{0}' does not exist", domainName));

            DomainStatDataResult results = new DomainStatDataResult();
            List<DomainStatData> stats = new List<DomainStatData>();
            EvbeDex.ZallaLio.MailStore.Stats.DomainStatType[] types = new EvbeDex.ZallaLio.MailStore.Stats.DomainStatType[statRequest.types.Length];
            for (int i = 0; i < statRequest.types.Length; i++)
            {
                types[i] = ConvertStatType(statRequest.types[i]);
            }
            DomainStatManagerFileReadItem[] fileStats = dom.StatManager.ReadStats(types, statRequest.startDate, statRequest.endDate);
            List<DateTime> datesUsed = new List<DateTime>();
            foreach (DomainStatManagerFileReadItem fileStat in fileStats)
            {
                DomainStatData stat = new DomainStatData();
                stat.type = ConvertStatType(fileStat.type);
                // The list is cleared before each type is grouped, so after the loop it holds only
                // the dates produced while grouping the last returned type, and it stays empty if
                // ReadStats returns nothing.
                datesUsed.Clear();
                bool avg = IsStatTypeAveraged(ConvertStatType(fileStat.type));
                // GroupStatResultsByStep fills datesUsed as it buckets the samples; the avg flag
                // chooses between averaging and summing inside each bucket, in the same way as the
                // single totals.
                int[] valuesTotaled = MailServer.GroupStatResultsByStep(statRequest.startDate, fileStat.results, statRequest.step, statRequest.timeZoneIndex, avg, datesUsed);
                stat.values = valuesTotaled;
                stats.Add(stat);
            }

            // One date array is shared by all result series, so callers line up the values of
            // every type against these same dates.
            results.resultDates = datesUsed.ToArray();
            results.results = stats.ToArray();
            return results;
        }

        /// <summary>
        /// User version of GetStatsForDomain: it resolves the domain from the address, fetches the
        /// user's stat item, and groups its samples into time buckets in the same way.
        /// </summary>
        public UserStatDataResult GetStatsForUser(string sessionStr, string emailAddress, UserStatRequest statRequest)
        {
            if (sessionStr != EmailReports.RemoteWrapper.passStr && !RemoteSecurity.IsSessionValid(sessionStr))
                throw new SessionTimeOutException();

            string domain = Parser.StripDomain(emailAddress);
            Domain dom = null;
            if (!mailman.GetDomain(domain, out dom))
                throw new Exception(String.Format("The domain '{0}' does not exist", domain));

            string userOnly = Parser.StripUserName(emailAddress);
            // The stat item is looked up by the user part only, within the domain resolved above.
            UserStatItem userStatItem = dom.GetUserStatItem(userOnly);
            UserStatDataResult results = new UserStatDataResult();
            List<UserStatData> stats = new List<UserStatData>();
            EvbeDex.ZallaLio.MailStore.Stats.UserStatType[] types = new EvbeDex.ZallaLio.MailStore.Stats.UserStatType[statRequest.types.Length];
            for (int i = 0; i < statRequest.types.Length; i++)
            {
                types[i] = ConvertStatType(statRequest.types[i]);
            }

            UserStatManagerFileReadItem[] fileStats = userStatItem.StatManager.ReadStats(types, statRequest.startDate, statRequest.endDate);
            List<DateTime> datesUsed = new List<DateTime>();
            foreach (UserStatManagerFileReadItem fileStat in fileStats)
            {
                UserStatData stat = new UserStatData();
                stat.type = ConvertStatType(fileStat.type);
                // As in the domain version, clearing here leaves resultDates with the dates from
                // the last type processed.
                datesUsed.Clear();
                bool isAveraged = IsStatTypeAveraged(ConvertStatType(fileStat.type));
                int[] valuesTotaled = MailServer.GroupStatResultsByStep(statRequest.startDate, fileStat.results, statRequest.step, statRequest.timeZoneIndex, isAveraged, datesUsed);
                stat.values = valuesTotaled;
                stats.Add(stat);
            }

            results.resultDates = datesUsed.ToArray();
            results.results = stats.ToArray();
            return results;
        }

        /// <summary>
        /// Names the domain stat types whose samples are averaged when reduced or bucketed; any
        /// other type, including a value not listed here, falls to default and is summed. For
        /// example, StorageUsage samples of 100, 200 and 300 report 200, while an unlisted type
        /// with the same samples reports 600.
        /// </summary>
        private static bool IsStatTypeAveraged(DomainStatType type)
        {
            switch (type)
            {
                case DomainStatType.NumberOfAliases:
                case DomainStatType.NumberOfForwards:
                case DomainStatType.NumberOfUsers:
                case DomainStatType.OtherUsage1:
                case DomainStatType.OtherUsage2:
                case DomainStatType.OtherUsage3:
                case DomainStatType.OtherUsage4:
                case DomainStatType.OtherUsage5:
                case DomainStatType.StorageUsage:
                case DomainStatType.StorageUsage2:
                case DomainStatType.TotalActiveConnections:
                case DomainStatType.TotalDomainsSharingLicense:
                case DomainStatType.TotalEmailsInQueueLocalUsers:
                case DomainStatType.TotalEmailsInQueueNewRemote:
                case DomainStatType.TotalEmailsInQueueNewUsers:
                case DomainStatType.TotalEmailsInQueueRemote:
                case DomainStatType.TotalEmailsInQueueRetryRemote:
                case DomainStatType.TotalEmailsInQueueRetryUsers:
                case DomainStatType.TotalMailingListGroupEmailsInQueueLocalUsers:
                case DomainStatType.TotalMailingListGroupEmailsInQueueNewRemote:
                case DomainStatType.TotalMailingListGroupEmailsInQueueNewUsers:
                case DomainStatType.TotalMailingListGroupEmailsInQueueRemote:
                case DomainStatType.TotalMailingListGroupEmailsInQueueRetryRemote:
                case DomainStatType.TotalMailingListGroupEmailsInQueueRetryUsers:
                case DomainStatType.TotalMailingLists:
                case DomainStatType.TotalUsersSharingLicense:
                case DomainStatType.Other1:
                case DomainStatType.Other2:
                case DomainStatType.Other3:
                case DomainStatType.Other4:
                case DomainStatType.Other5:
                case DomainStatType.CalendarUsage:
                case DomainStatType.TotalEmailsInStagingQueue:
                case DomainStatType.TotalExternalConnectors:
                case DomainStatType.TotalIMAPConnections:
                case DomainStatType.TotalIMAPTLSConnections:
                case DomainStatType.TotalPOPConnections:
                case DomainStatType.TotalPOPTLSConnections:
                case DomainStatType.TotalSMTPConnections:
                case DomainStatType.TotalSMTPTLSConnections:
                    {
                        return true;
                    }
                // Summing is the fallback, so a new stat type is totalled unless it is added to
                // the list above.
                default:
                    {
                        return false;
                    }
            }
        }

        /// <summary>
        /// Mirrors the domain list case by case for user stat types; the two lists must change
        /// together to keep domain and user reports consistent.
        /// </summary>
        private static bool IsStatTypeAveraged(UserStatType type)
        {
            switch (type)
            {
                case UserStatType.NumberOfAliases:
                case UserStatType.NumberOfForwards:
                case UserStatType.NumberOfUsers:
                case UserStatType.OtherUsage1:
                case UserStatType.OtherUsage2:
                case UserStatType.OtherUsage3:
                case UserStatType.OtherUsage4:
                case UserStatType.OtherUsage5:
                case UserStatType.StorageUsage:
                case UserStatType.StorageUsage2:
                case UserStatType.TotalActiveConnections:
                case UserStatType.TotalDomainsSharingLicense:
                case UserStatType.TotalEmailsInQueueLocalUsers:
                case UserStatType.TotalEmailsInQueueNewRemote:
                case UserStatType.TotalEmailsInQueueNewUsers:
                case UserStatType.TotalEmailsInQueueRemote:
                case UserStatType.TotalEmailsInQueueRetryRemote:
                case UserStatType.TotalEmailsInQueueRetryUsers:
                case UserStatType.TotalMailingListGroupEmailsInQueueLocalUsers:
                case UserStatType.TotalMailingListGroupEmailsInQueueNewRemote:
                case UserStatType.TotalMailingListGroupEmailsInQueueNewUsers:
                case UserStatType.TotalMailingListGroupEmailsInQueueRemote:
                case UserStatType.TotalMailingListGroupEmailsInQueueRetryRemote:
                case UserStatType.TotalMailingListGroupEmailsInQueueRetryUsers:
                case UserStatType.TotalMailingLists:
                case UserStatType.TotalUsersSharingLicense:
                case UserStatType.Other1:
                case UserStatType.Other2:
                case UserStatType.Other3:
                case UserStatType.Other4:
                case UserStatType.Other5:
                case UserStatType.CalendarUsage:
                case UserStatType.TotalEmailsInStagingQueue:
                case UserStatType.TotalExternalConnectors:
                case UserStatType.TotalIMAPConnections:
                case UserStatType.TotalIMAPTLSConnections:
                case UserStatType.TotalPOPConnections:
                case UserStatType.TotalPOPTLSConnections:
                case UserStatType.TotalSMTPConnections:
                case UserStatType.TotalSMTPTLSConnections:
                    {
                        return true;
                    }
                default:
                    {
                        return false;
                    }
            }
        }

        /// <summary>
        /// Four overloads translate between the remoting stat enums and the MailStore.Stats enums
        /// through StatTypeNames.Convert. The compiler picks the direction from the argument's
        /// type.
        /// </summary>
        private DomainStatType ConvertStatType(EvbeDex.ZallaLio.MailStore.Stats.DomainStatType srcType)
        {
            return StatTypeNames.Convert<DomainStatType>(srcType);
        }

        private EvbeDex.ZallaLio.MailStore.Stats.DomainStatType ConvertStatType(DomainStatType srcType)
        {
            return StatTypeNames.Convert<EvbeDex.ZallaLio.MailStore.Stats.DomainStatType>(srcType);
        }

        private UserStatType ConvertStatType(EvbeDex.ZallaLio.MailStore.Stats.UserStatType srcType)
        {
            return StatTypeNames.Convert<UserStatType>(srcType);
        }

        private EvbeDex.ZallaLio.MailStore.Stats.UserStatType ConvertStatType(UserStatType srcType)
        {
            return StatTypeNames.Convert<EvbeDex.ZallaLio.MailStore.Stats.UserStatType>(srcType);
        }
        #endregion

        /// <summary>
        /// Reports the size of every domain. A domain whose Size is -1 first has each of its users'
        /// mailbox sizes measured and pushed back into it before Size is read again.
        /// </summary>
        public DiskSpaceUsage[] DiskUsageByDomain(string sessionStr)
        {
            if (sessionStr != EmailReports.RemoteWrapper.passStr && !RemoteSecurity.IsSessionValid(sessionStr))
                throw new SessionTimeOutException();

            List<DiskSpaceUsage> stats = new List<DiskSpaceUsage>();
            List<Domain> domains = mailman.DomainsArr;
            int loopCount = 0;

            foreach (Domain d in domains)
            {
                long size = d.Size;
                // Only domains reporting -1 take the slow path; any other value is reported as it
                // stands.
                if (size == -1)
                {
                    foreach (User u in d.UsersArr)
                    {
                        try
                        {
                            // The mailbox key is built as user@domain from the user record and the
                            // domain name, and is passed to both the new MailboxManager and the
                            // size update.
                            string mailbox = String.Format("{0}@{1}", u.UserName, d.name);
                            MailboxManager test = new MailboxManager(mailbox, u.MailboxPath);
                            // A fresh MailboxManager built on the user's MailboxPath measures the
                            // size, and UpdateMailboxManagerSize stores it on the domain; a
                            // failure for one user is swallowed so the other users are still
                            // measured.
                            d.UpdateMailboxManagerSize(mailbox, test.Size);
                        }
                        catch { }
                    }
                    // Only domains that were recomputed count toward the pause below.
                    loopCount++;
                }

                // d.Size is read again here instead of the local size, so a recomputed domain
                // reports its updated value.
                stats.Add(new DiskSpaceUsage(d.name, d.Size));

                // take a break after ever 5th calculation...
                if (loopCount >= 5)
                {
                    loopCount = 0;
                    // After five recomputed domains the thread sleeps 50 ms and the count
                    // restarts; with twelve domains that all need recomputing, it pauses after the
                    // fifth and the tenth.
                    Thread.Sleep(50);
                }
            }

            return stats.ToArray();
        }

        /// <summary>
        /// Single-domain form of DiskUsageByDomain with the same -1 recompute, and no pause.
        /// </summary>
        public DiskSpaceUsage DiskUsageForDomain(string sessionStr, string domainName)
        {
            // This check accepts only a valid session; it has no pass-string alternative.
            if (!RemoteSecurity.IsSessionValid(sessionStr))
                throw new SessionTimeOutException();

            Domain dom = null;
            if (!mailman.GetDomain(domainName, out dom))
                throw new Exception("Domain does not exist");

            long size = dom.Size;
            // Per-user failures are swallowed here as well, and dom.Size is then read again for
            // the result.
            if (size == -1)
            {
                foreach (User u in dom.UsersArr)
                {
                    try
                    {
                        string mailbox = String.Format("{0}@{1}", u.UserName, dom.name);
                        MailboxManager test = new MailboxManager(mailbox, u.MailboxPath);
                        dom.UpdateMailboxManagerSize(mailbox, test.Size);
                    }
                    catch { }
                }
            }

            return new DiskSpaceUsage(dom.name, dom.Size);
        }

        public DiskSpaceUsage[] DiskUsageByUser(string sessionStr, string domainName)
        {
            if (sessionStr != EmailReports.RemoteWrapper.passStr && !RemoteSecurity.IsSessionValid(sessionStr))
                throw new SessionTimeOutException();

            Domain dom = null;
            if (!mailman.GetDomain(domainName, out dom))
                throw new Exception(String.Format("The domain '{0}' does not exist", domainName));

            List<DiskSpaceUsage> res = new List<DiskSpaceUsage>();
            User[] users = dom.UsersArr;
            foreach (User u in users)
            {
                MailboxManager mgr = null;
                // Users without a mailbox manager are left out of the result silently; the rows
                // that are returned also carry each user's maxMailboxSize.
                if (mailman.GetMailboxManager(domainName, u.UserName, out mgr))
                    res.Add(new DiskSpaceUsage(u.UserName, mgr.Size, u.maxMailboxSize));
            }

            return res.ToArray();
        }

        public DiskSpaceUsage DiskUsageForUser(string sessionStr, string email)
        {
            if (sessionStr != EmailReports.RemoteWrapper.passStr && !RemoteSecurity.IsSessionValid(sessionStr))
                throw new SessionTimeOutException();

            MailboxManager mgr = null;
            // The whole address is resolved to a mailbox manager, and its Size is reported under
            // that address.
            if (!mailman.GetMailboxManager(email, out mgr))
                throw new Exception(String.Format("The user '{0}' does not exist", email));

            return new DiskSpaceUsage(email, mgr.Size);
        }

        public void SetUserHasAlerts(UserData usr, string domain, string name, bool hasAlerts)
        {
        }
       
        /// <summary>
        /// GetGlobalUpdateStatus and the update and field-list methods below only check the session
        /// and then pass the request to GlobalUpdater; none of them accepts the pass string.
        /// </summary>
        public GlobalUpdateStatus GetGlobalUpdateStatus(string sessionStr)
        {
            if (!RemoteSecurity.IsSessionValid(sessionStr))
                throw new SessionTimeOutException();

            return GlobalUpdater.GetGlobalUpdateStatus();
        }

        public void UpdateAllDomainSettings(string sessionStr, GlobalUpdate[] updateItems)
        {
            if (!RemoteSecurity.IsSessionValid(sessionStr))
                throw new SessionTimeOutException();

            GlobalUpdater.UpdateAllDomainSettings(updateItems);

        }

        /// <summary>
        /// The domain and updateType are passed through unchanged to choose which users
        /// GlobalUpdater changes.
        /// </summary>
        public void UpdateAllUserSettings(string sessionStr, string domain, GlobalUserUpdateType updateType, GlobalUpdate[] updateItems)
        {
            if (!RemoteSecurity.IsSessionValid(sessionStr))
                throw new SessionTimeOutException();

            GlobalUpdater.UpdateAllUserSettings(updateItems, domain, updateType);
        }

        /// <summary>
        /// Applies the update items to the single account named by the address.
        /// </summary>
        public void UpdateUserSettings(string sessionStr, string email, GlobalUpdate[] updateItems)
        {
            if (!RemoteSecurity.IsSessionValid(sessionStr))
                throw new SessionTimeOutException();

            GlobalUpdater.UpdateUserSettings(updateItems, email);
        }

        public GlobalUpdateField[] ListGlobalUpdateFields(string sessionStr)
        {
            if (!RemoteSecurity.IsSessionValid(sessionStr))
                throw new SessionTimeOutException();

            return GlobalUpdater.ListGlobalUpdateFields();
        }

        /// <summary>
        /// Searches a folder that another user has shared with the requesting user. The domain, the
        /// requester, the owner and the owner's mailbox manager must all resolve, and a matching
        /// Webmail share connector and Admin or Read permission must exist.
        /// </summary>
        public MessageInfo[] SearchMappedMailbox(string sessionStr, string requestingUserEmailAddress, string folderOwnerEmailAddress, string folderName, string[]searchArguments)
        {
            if (!RemoteSecurity.IsSessionValid(sessionStr))
                throw new SessionTimeOutException();

            string domain = Parser.StripDomain(requestingUserEmailAddress);
            Domain dom = null;
            if (!mailman.GetDomain(domain, out dom))
                throw new Exception(String.Format("The domain '{0}' does not exist", domain));

            User requestingUser = null;
            if (!mailman.GetUser(requestingUserEmailAddress, ref requestingUser))
                throw new Exception(String.Format("Requesting user '{0}' does not exist", requestingUserEmailAddress));

            // Both lookup keys are trimmed and lowercased, so the connector comparison below
            // ignores case and surrounding spaces.
            string shareNameToLookFor = folderName.Trim().ToLowerInvariant();
            // Only the user part of the owner's address is compared with the connector's
            // OwnerUsername.
            string ownerUserNameToLookFor = Parser.StripUserName(folderOwnerEmailAddress).Trim().ToLowerInvariant();
            User folderOwner = null;
            if (!mailman.GetUser(folderOwnerEmailAddress, ref folderOwner))
                throw new Exception(String.Format("Folder owner '{0}' does not exist", folderOwnerEmailAddress));

            MailboxManager folderOwnerMgr = null;
            if (!mailman.GetMailboxManager(folderOwnerEmailAddress, out folderOwnerMgr))
                throw new Exception(String.Format("Folder owner '{0}' does not exist", folderOwnerEmailAddress));

            Mailbox box = null;
            MailStore.Sharing.ShareConnector sc = null;
            foreach (MailStore.Sharing.ShareConnector curConnector in requestingUser.ShareConnectors)
            {
                // The first Webmail connector whose owner and original item name match is used;
                // connectors of any other share type are ignored.
                if (curConnector.Type == MailStore.Sharing.ShareType.Webmail && curConnector.OwnerUsername.Trim().ToLowerInvariant() == ownerUserNameToLookFor && curConnector.ItemOriginalName.Trim().ToLowerInvariant() == shareNameToLookFor)
                {
                    sc = curConnector;
                    // The owner's mailbox is opened by the normalized folder name rather than the
                    // name as given, and the loop stops at this connector even if GetMailbox finds
                    // nothing.
                    box = folderOwnerMgr.GetMailbox(shareNameToLookFor);
                    break;
                }
            }

            // The loop leaves box null both when no connector matches and when the owner has no
            // such folder, so either case ends in this error.
            if (box == null)
                throw new Exception(String.Format("Folder '{0}' could not be found for user '{1}'", folderName, folderOwnerEmailAddress));

            MailStore.Sharing.SharingPermission permInfo = mailman.GetMailboxSharePermission(requestingUserEmailAddress, sc, box);
            // Only Admin or Read permission on the shared mailbox allows the search; any other
            // permission value throws.
            if (permInfo != MailStore.Sharing.SharingPermission.Admin && permInfo != MailStore.Sharing.SharingPermission.Read)
                throw new Exception(String.Format("User '{0}' does not have access to '{1}' folder on '{2}'", requestingUserEmailAddress, folderName, folderOwnerEmailAddress));

            int totalCount = 0;

            // Passing -1 for both indexes sends the search without a page range, and the count it
            // returns is dropped.
            return SearchMailbox(box, searchArguments, requestingUser.Settings, -1, -1, ref totalCount);
        }

        /// <summary>
        /// Searches one of the caller's own folders with the given index range, and reports the
        /// number of result messages through totalCount.
        /// </summary>
        public MessageInfo[] SearchMailbox(string sessionStr, string emailAddress, string folderName, string[] searchArguments,
            int startIndex, int endIndex, ref int totalCount)
        {
            if (!RemoteSecurity.IsSessionValid(sessionStr))
                throw new SessionTimeOutException();

            MailboxManager userMgr = null;
            Mailbox box = null;
            User user = null;
            // Both the user record and the mailbox manager must resolve; the user record supplies
            // the settings passed to the search.
            if (!mailman.GetUser(emailAddress, ref user) || !mailman.GetMailboxManager(emailAddress, out userMgr))
                throw new Exception("User does not exist");
            else
                box = userMgr.GetMailbox(folderName);

            if (box == null)
                throw new Exception("Folder does not exist");

            return SearchMailbox(box, searchArguments, user.Settings, startIndex, endIndex, ref totalCount);
        }

        /// <summary>
        /// Runs MailboxAnalyzer over the mailbox, keeps the mailbox messages whose Uid the analyzer
        /// returned, sorts them with MailMessageDateComparer, and copies header, flag and size data
        /// into one MessageInfo per message.
        /// </summary>
        private MessageInfo[] SearchMailbox(Mailbox mailbox, string[] searchArguments, MailStore.UserSettings userSettings, int startIndex, int endIndex, ref int totalCount )
        {
            MessageInfo[] mi = null;
            MailboxAnalyzer mAnalyzer = new MailboxAnalyzer();

            MailMessage mail;
            ArrayList messageIDs = new ArrayList();
            ArrayList rMessages = new ArrayList();
            List<MailMessage> mailboxMessages = null;
            string resultErrorMessages = "";
            // When DoSearch fails, its accumulated error text becomes the exception message.
            if (!mAnalyzer.DoSearch(mailbox, searchArguments, startIndex, endIndex, ref messageIDs, ref resultErrorMessages))
                throw new Exception(resultErrorMessages);

            Hashtable idsFound = new Hashtable();
            foreach (MessageID msgID in messageIDs)
            {
                // Matched Uids go into a hashtable so that each mailbox message can be checked in
                // constant time; a repeated ID simply overwrites the same key.
                idsFound[msgID.Uid] = 0;
            }

            // The result is driven by the mailbox's current message list, so a returned Uid that
            // is no longer in MessageArr yields no entry.
            mailboxMessages = new List<MailMessage>(mailbox.MessageArr);
            foreach (MailMessage msg in mailboxMessages)
            {
                if (idsFound.Contains(msg.Uid))
                    rMessages.Add(msg);
            }

            IComparer comparer = new MailMessageDateComparer();
            rMessages.Sort(comparer);

            mi = new MessageInfo[rMessages.Count];

            uint uidValid = mailbox.UidValidityValue;
            // totalCount is the number of matched messages found in the mailbox, which equals the
            // length of the returned array.
            totalCount = rMessages.Count;

            for (int i = 0; i < rMessages.Count; i++)
            {
                mail = (MailMessage)(rMessages[i]);
                mi[i] = new MessageInfo(mail.Uid, uidValid);
                mi[i].ExtraInfo = "";
                string importance = mail.Header["importance"];
                string priority = mail.Header["x-priority"];

                // An Importance header wins over X-Priority; its value is compared without regard
                // to case, so "Normal" or any other value leaves both flags false.
                if (!String.IsNullOrEmpty(importance))
                {
                    mi[i].importanceLow = (String.Compare(importance, "low", true, CultureInfo.InvariantCulture) == 0);
                    mi[i].importanceHigh = (String.Compare(importance, "high", true, CultureInfo.InvariantCulture) == 0);
                }
                else if (!String.IsNullOrEmpty(priority))
                {
                    // X-Priority is tested for digits anywhere in the text; "1 (Highest)" marks
                    // high, "5 (Lowest)" marks low, and "3" sets neither flag.
                    if (priority.Contains("1") || priority.Contains("2"))
                    {
                        mi[i].importanceLow = false;
                        mi[i].importanceHigh = true;
                    }
                    else if (priority.Contains("4") || priority.Contains("5"))
                    {
                        mi[i].importanceLow = true;
                        mi[i].importanceHigh = false;
                    }
                }

                mi[i].Subject = mail.Header["Subject"];
                mi[i].From = mail.Header["From"];
                // Recipients are split on commas without trimming, so "a@x, b@y" becomes "a@x" and
                // " b@y" with the leading space kept.
                mi[i].Recipients = mail.Header["To"].Split(',');
                mi[i].InternalDate = mail.InternalDate;
                mi[i].MessageFlags.IsAnswered = mail.Flags.isAnswered;
                mi[i].MessageFlags.IsDeleted = mail.Flags.isDeleted;
                mi[i].MessageFlags.IsDraft = mail.Flags.isDraft;
                mi[i].MessageFlags.IsFlagged = mail.Flags.isFlagged;
                mi[i].MessageFlags.IsSeen = mail.Flags.isSeen;
                mi[i].MessageFlags.IsForwarded = mail.Flags.isForwarded;
                mi[i].MessageFlags.IsReplied = mail.Flags.isReplied;
                mi[i].MessageFlags.IsReceiptChecked = mail.Flags.isReceiptChecked;
                mi[i].Size = mail.Size;

                // A content type that contains text/calendar anywhere, in any case, marks the
                // message as a calendar item.
                if (mail.Header["content-type"].ToLowerInvariant().IndexOf("text/calendar") != -1)
                {
                    mi[i].IsCalendar = true;
                }

                // A multipart/mixed content type, or a content disposition that mentions
                // attachment, marks the message as having attachments.
                if (mail.Header["content-type"].ToLowerInvariant().IndexOf("multipart/mixed") != -1
                    || mail.Header["content-disposition"].ToLowerInvariant().IndexOf("attachment") != -1)
                {
                    mi[i].HasAttachments = true;
                }

                try
                {
                    // The Date header passes through MassageDate before DateTime.Parse; if either
                    // throws, DateSent keeps its default value and the message is still returned.
                    mi[i].DateSent = DateTime.Parse(this.MassageDate(mail.Header["Date"]));

                }
                catch { }
            }

            return mi;
        }

        public MailboxInformation GetMailboxInformation(string sessionStr, string email)
        {
            if (!RemoteSecurity.IsSessionValid(sessionStr))
                throw new SessionTimeOutException();

            MailboxInformation mi = new MailboxInformation();
            MailboxManager mgr = null;
            if (!mailman.GetMailboxManager(email, out mgr))
                throw new Exception(String.Format("Mailbox '{0}' does not exist.", email));

            // Only the size is filled in; the mailbox manager's Size for the address becomes
            // SizeInBytes.
            mi.SizeInBytes = mgr.Size;

            return mi;
        }

        /// <summary>
        /// Creates a mailing list after checking the domain's list limit. The store's name-in-use
        /// and reserved-name exceptions are rethrown as the same-named exception types resolved in
        /// this namespace.
        /// </summary>
        public void AddMailList(string sessionStr, string domainName, string listName, string moderator, string description)
        {
            if (!RemoteSecurity.IsSessionValid(sessionStr))
                throw new SessionTimeOutException();

            Domain dom = null;
            if (!mailman.GetDomain(domainName, out dom))
                throw new Exception(String.Format("The domain '{0}' does not exist.", domainName));

            // A maxLists of 0 means no limit; with maxLists 10 and 10 existing lists, the call
            // throws DomainLimitExceededException before any list is created.
            if (dom.settings.maxLists != 0 && dom.MailingListCount >= dom.settings.maxLists)
                throw new DomainLimitExceededException();

            try
            {
                // A false return from AddList is treated as the name already being taken and is
                // reported with a plain Exception.
                if (!mailman.AddList(domainName, listName, moderator, description))
                    throw new Exception(String.Format("The name '{0}' is already in use.", listName));
            }
            catch (MailStore.NameInUseException)
            {
                // A new exception is thrown in place of the store's exception, so the original
                // exception object does not travel back to the caller.
                throw new NameInUseException();
            }
            catch (MailStore.NameReservedException)
            {
                throw new NameReservedException();
            }
        }
    }
}
