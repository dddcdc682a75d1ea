/*
 * Passes statistics, disk-usage, gateway, user-group, spool and mailing-list requests from a
 * UserData session to the RemoteMail and RemoteSpool services, and returns their results.
 * GetSpoolMessage and DomainStatSearch reshape what comes back; the other methods return it as
 * received. Each method that calls a service sends usr.sessionStr first. If the service throws
 * SessionTimeOutException, the method calls Login with the stored address and password and repeats
 * the same call once with the new session string, so a second timeout or any other exception
 * reaches the caller. The renewed UserData is held only in the method's parameter, so the caller's
 * reference is not replaced and a later call may log in again. DomainStatSearch merges per-account
 * traffic totals from GetStatsByUser with per-account disk space from GetDiskSpaceByUser into
 * UserStatistics entries, filtered by account type.
 */
using System;
using System.Collections;
using EvbeDex.ZallaLio.Remoting;
using EvbeDex.Compression;

namespace QualeLio.HelperClasses
{
	public partial class RemoteWrapper
	{
		/// <summary>
		/// Returns the server's totals for one address, using a request derived from statRequest by
		/// GetTimeZoneFriendlyStatRequest.
		/// </summary>
		public static UserStatResult GetTotalStatsForUser(UserData usr, string emailAddress, UserStatRequest statRequest)
		{
            UserStatResult result = null;

            // The request is built before the try block, so it is computed once and the same
            // adjusted request is sent again if the call is retried after a new login.
            UserStatRequest request = GetTimeZoneFriendlyStatRequest(usr, statRequest);

            try
           	{
				result = RemoteMail.GetTotalStatsForUser(usr.sessionStr, emailAddress, request);
			}
			catch (SessionTimeOutException)
			{
				// A timed-out session is renewed with the stored credentials and the call is made
				// once more. This retry sits outside any try, so a second SessionTimeOutException
				// propagates to the caller; every method below follows the same pattern.
				usr = Login(usr.EmailAddress, usr.password);
				result = RemoteMail.GetTotalStatsForUser(usr.sessionStr, emailAddress, request);
			}
			
			return result;
		}
		
		/// <summary>
		/// Returns the server's per-account results for the domain; DomainStatSearch reads
		/// userName, accountType and results from each entry.
		/// </summary>
		public static UserStatResult[] GetStatsByUser(UserData usr, string domainName, UserStatRequest statRequest)
		{
		    UserStatResult[] result = new UserStatResult[0];
            
            // Adjusted once, before the try, so both attempts send the identical request.
            UserStatRequest request = GetTimeZoneFriendlyStatRequest(usr, statRequest);

            try
			{
				result = RemoteMail.GetStatsByUser(usr.sessionStr, domainName, request);
			}
			catch (SessionTimeOutException)
			{
				usr = Login(usr.EmailAddress, usr.password);
				result = RemoteMail.GetStatsByUser(usr.sessionStr, domainName, request);
			}
			
			return result;
		}
		
		/// <summary>
		/// Disk usage grouped by domain for the whole session, with the same single retry after a
		/// renewed login.
		/// </summary>
		public static DiskSpaceUsage[] GetDiskSpaceByDomain(UserData usr)
		{
			DiskSpaceUsage[] result = new DiskSpaceUsage[0];

            try
           	{
				result = RemoteMail.DiskUsageByDomain(usr.sessionStr);
			}
			catch (SessionTimeOutException)
			{
				usr = Login(usr.EmailAddress, usr.password);
				result = RemoteMail.DiskUsageByDomain(usr.sessionStr);
			}
			
			return result;
		}
		
		/// <summary>
		/// The domain's users over the range: a UserStatistics (address, traffic, messages and disk use) for
		/// each user account.
		/// </summary>
		public static ArrayList DomainStatSearchByUser(UserData usr, string domainName, DateTime startDate, DateTime endDate)
		{
			// User and LegacyUser accounts are both counted as users.
			return DomainStatSearch(usr, domainName, startDate, endDate, StatAccountType.User, StatAccountType.LegacyUser);
		}

		/// <summary>
		/// As DomainStatSearchByUser, for the domain's aliases.
		/// </summary>
		public static ArrayList DomainStatSearchByAlias(UserData usr, string domainName, DateTime startDate, DateTime endDate)
		{
			// Only Alias accounts are kept.
			return DomainStatSearch(usr, domainName, startDate, endDate, StatAccountType.Alias);
		}

		/// <summary>
		/// As DomainStatSearchByUser, for the domain's other addresses (lists and the rest).
		/// </summary>
		public static ArrayList DomainStatSearchByOther(UserData usr, string domainName, DateTime startDate, DateTime endDate)
		{
			// List, Unknown and UnknownType accounts form the "other" group; an account of any
			// type outside the three calls' sets would appear in none of them.
			return DomainStatSearch(usr, domainName, startDate, endDate, StatAccountType.List, StatAccountType.Unknown, StatAccountType.UnknownType);
		}

		/// <summary>
		/// Shared by the three DomainStatSearchBy methods. It fetches traffic totals and disk use
		/// for the domain in two separate service calls, keeps only accounts whose accountType is
		/// in accountTypes, and returns an ArrayList of UserStatistics. With an empty accountTypes
		/// array nothing passes the filter and the list comes back empty.
		/// </summary>
		private static ArrayList DomainStatSearch(UserData usr, string domainName, DateTime startDate, DateTime endDate, params StatAccountType[] accountTypes)
		{
			UserStatRequest request = new UserStatRequest();
			request.startDate = startDate;
			request.endDate = endDate;
			// Only these four totals are requested, and they are exactly the four the switch below
			// copies into StatisticData.
			request.types = new UserStatType[] { UserStatType.MessageDataReceived, UserStatType.MessageDataSent, UserStatType.MessagesIn, UserStatType.MessagesOut };
			// Goes through GetStatsByUser, so the time-zone adjustment and session retry apply
			// here too. This call and the disk call below may each log in again on their own.
			UserStatResult[] results = GetStatsByUser(usr, domainName, request);

			// Keyed by account name without regard to case, so a disk entry named "Sales" still
			// matches a stat result for "sales". If two entries share a name, the later one
			// overwrites the earlier.
			Hashtable sizes = new Hashtable(StringComparer.OrdinalIgnoreCase);
			foreach (DiskSpaceUsage usage in GetDiskSpaceByUser(usr, domainName))
				sizes[usage.name] = usage.diskSpace;

			ArrayList list = new ArrayList();
			foreach (UserStatResult result in results)
			{
				// Array.IndexOf returns -1 when the account's type is not among the requested
				// ones, and such accounts are skipped.
				if (Array.IndexOf(accountTypes, result.accountType) < 0)
					continue;
				StatisticData data = new StatisticData();
				foreach (UserStatResultItem item in result.results)
				{
					// Each item carries one statistic type and its total. A type outside these
					// four is ignored, and if the same type appears twice the later total wins.
					switch (item.type)
					{
						case UserStatType.MessageDataReceived: data.BytesReceived = item.total; break;
						case UserStatType.MessageDataSent: data.BytesSent = item.total; break;
						case UserStatType.MessagesIn: data.MessagesReceived = item.total; break;
						case UserStatType.MessagesOut: data.MessagesSent = item.total; break;
					}
				}
				// Size is set only when the disk query returned an entry for this name; otherwise
				// it keeps whatever StatisticData starts with.
				if (sizes.ContainsKey(result.userName))
					data.Size = (long)sizes[result.userName];
				list.Add(new UserStatistics(result.userName + "@" + domainName, data));
			}
			return list;
		}

		/// <summary>
		/// Per-account disk usage within one domain; DomainStatSearch reads name and diskSpace from
		/// each entry to fill in sizes.
		/// </summary>
		public static DiskSpaceUsage[] GetDiskSpaceByUser(UserData usr, string domainName)
		{
			DiskSpaceUsage[] result = new DiskSpaceUsage[0];
			try
			{
				result = RemoteMail.DiskUsageByUser(usr.sessionStr, domainName);
			}
			catch (SessionTimeOutException)
			{
				usr = Login(usr.EmailAddress, usr.password);
				result = RemoteMail.DiskUsageByUser(usr.sessionStr, domainName);
			}
			
			return result;
		}
		
        /// <summary>
        /// Disk usage for one named domain, returned as a single DiskSpaceUsage.
        /// </summary>
        public static DiskSpaceUsage GetDiskSpaceForDomain(UserData usr, string domainName)
        {
            DiskSpaceUsage result = new DiskSpaceUsage();

            try
           	{
				result = RemoteMail.DiskUsageForDomain(usr.sessionStr, domainName);
			}
			catch (SessionTimeOutException)
			{
				usr = Login(usr.EmailAddress, usr.password);
				result = RemoteMail.DiskUsageForDomain(usr.sessionStr, domainName);
			}
			
			return result;
        }

        /// <summary>
        /// Disk usage for a single address.
        /// </summary>
        public static DiskSpaceUsage GetDiskSpaceForUser(UserData usr, string email)
        {
            DiskSpaceUsage result = new DiskSpaceUsage();

            try
            {
                result = RemoteMail.DiskUsageForUser(usr.sessionStr, email);
            }
            catch (SessionTimeOutException)
            {
                usr = Login(usr.EmailAddress, usr.password);
                result = RemoteMail.DiskUsageForUser(usr.sessionStr, email);
            }

            return result;
        }

        /// <summary>
        /// Lists the gateways the service returns for this session.
        /// </summary>
        public static Gateway[] GetGatewayList(UserData usr)
        {
            Gateway[] result = new Gateway[0];

            try
            {
                result = RemoteMail.GetGatewayList(usr.sessionStr);
            }
            catch (SessionTimeOutException)
            {
                usr = Login(usr.EmailAddress, usr.password);
                result = RemoteMail.GetGatewayList(usr.sessionStr);
            }

            return result;
        }

        /// <summary>
        /// Fetches one gateway by its guid string, which is passed to the service unchanged.
        /// </summary>
        public static Gateway GetGateway(UserData usr, string guid)
        {
            Gateway result = null;

            try
            {
                result = RemoteMail.GetGateway(usr.sessionStr, guid);
            }
            catch (SessionTimeOutException)
            {
                usr = Login(usr.EmailAddress, usr.password);
                result = RemoteMail.GetGateway(usr.sessionStr, guid);
            }

            return result;
        }

        /// <summary>
        /// Write calls return nothing. After a renewed login, the same Gateway object is sent
        /// again.
        /// </summary>
        public static void AddGateway(UserData usr, Gateway gateway)
        {
            try
            {
                RemoteMail.AddGateway(usr.sessionStr, gateway);
            }
            catch (SessionTimeOutException)
            {
                usr = Login(usr.EmailAddress, usr.password);
                RemoteMail.AddGateway(usr.sessionStr, gateway);
            }
        }

        /// <summary>
        /// Sends the changed gateway; the retry resends the same object.
        /// </summary>
        public static void UpdateGateway(UserData usr, Gateway gateway)
        {
            try
            {
                RemoteMail.UpdateGateway(usr.sessionStr, gateway);
            }
            catch (SessionTimeOutException)
            {
                usr = Login(usr.EmailAddress, usr.password);
                RemoteMail.UpdateGateway(usr.sessionStr, gateway);
            }
        }

        /// <summary>
        /// Removes the gateway with this guid; on timeout the removal is requested again with the
        /// new session.
        /// </summary>
        public static void RemoveGateway(UserData usr, string guid)
        {
            try
            {
                RemoteMail.RemoveGateway(usr.sessionStr, guid);
            }
            catch (SessionTimeOutException)
            {
                usr = Login(usr.EmailAddress, usr.password);
                RemoteMail.RemoveGateway(usr.sessionStr, guid);
            }
        }

        /// <summary>
        /// Groups in the domain that concern userName. includeUserNames is passed through unchanged
        /// on both attempts.
        /// </summary>
        public static UserGroup[] GetUserGroupsByUser(UserData usr, string domainName, string userName, bool includeUserNames)
        {
            UserGroup[] result = new UserGroup[0];


            try
            {
                result = RemoteMail.GetUserGroupsByUser(usr.sessionStr, domainName, userName, includeUserNames);
            }
            catch (SessionTimeOutException)
            {
                usr = Login(usr.EmailAddress, usr.password);
                result = RemoteMail.GetUserGroupsByUser(usr.sessionStr, domainName, userName, includeUserNames);
            }

            return result;
        }

        /// <summary>
        /// The domain's user groups as a single UserGroupCollection.
        /// </summary>
        public static UserGroupCollection GetUserGroupCollection(UserData usr, string domainName)
        {
            UserGroupCollection result = new UserGroupCollection();


            try
            {
                result = RemoteMail.GetUserGroupCollection(usr.sessionStr, domainName);
            }
            catch (SessionTimeOutException)
            {
                usr = Login(usr.EmailAddress, usr.password);
                result = RemoteMail.GetUserGroupCollection(usr.sessionStr, domainName);
            }

            return result;
        }

        /// <summary>
        /// One group in the domain, looked up by guid.
        /// </summary>
        public static UserGroup GetUserGroup(UserData usr, string domainName, string guid)
        {
            UserGroup result = null;


            try
            {
                result = RemoteMail.GetUserGroup(usr.sessionStr, domainName, guid);
            }
            catch (SessionTimeOutException)
            {
                usr = Login(usr.EmailAddress, usr.password);
                result = RemoteMail.GetUserGroup(usr.sessionStr, domainName, guid);
            }

            return result;
        }

        /// <summary>
        /// The parameter here is named domain rather than domainName, but it is passed through the
        /// same way.
        /// </summary>
        public static void RemoveUserGroup(UserData usr, string domain, string guid)
        {
            try
            {
                RemoteMail.RemoveUserGroup(usr.sessionStr, domain, guid);
            }
            catch (SessionTimeOutException)
            {
                usr = Login(usr.EmailAddress, usr.password);
                RemoteMail.RemoveUserGroup(usr.sessionStr, domain, guid);
            }
        }

        /// <summary>
        /// Adds the group to the domain; the retry sends the same UserGroup object.
        /// </summary>
        public static void AddUserGroup(UserData usr, string domain, UserGroup userGroup)
        {
            try
            {
                RemoteMail.AddUserGroup(usr.sessionStr, domain, userGroup);
            }
            catch (SessionTimeOutException)
            {
                usr = Login(usr.EmailAddress, usr.password);
                RemoteMail.AddUserGroup(usr.sessionStr, domain, userGroup);
            }
        }

        /// <summary>
        /// Sends the changed group for the domain, retried once after a renewed login.
        /// </summary>
        public static void UpdateUserGroup(UserData usr, string domain, UserGroup userGroup)
        {
            try
            {
                RemoteMail.UpdateUserGroup(usr.sessionStr, domain, userGroup);
            }
            catch (SessionTimeOutException)
            {
                usr = Login(usr.EmailAddress, usr.password);
                RemoteMail.UpdateUserGroup(usr.sessionStr, domain, userGroup);
            }
        }

        /// <summary>
        /// Recipients of one spooled message, named by its file and spool. This and the other spool
        /// calls go to RemoteSpool rather than RemoteMail, but they share the session and retry
        /// pattern.
        /// </summary>
        public static SpoolMessageRecipient[] ListSpoolMessageRecipients(UserData usr, string filename, string spoolName)
        {
            SpoolMessageRecipient[] result = null;

			try
			{
				result = RemoteSpool.ListRecipients(usr.sessionStr, filename, spoolName);
			}
			catch (SessionTimeOutException)
			{
				usr = Login(usr.EmailAddress, usr.password);
                result = RemoteSpool.ListRecipients(usr.sessionStr, filename, spoolName);
            }

            return result;
        }

        /// <summary>
        /// Names of the mailing lists in the domain.
        /// </summary>
        public static MailListListingItem[] GetMailListNames(UserData usr, string domainName)
        {
            MailListListingItem[] result = null;

			try
			{
				result = RemoteMail.GetMailListNames(usr.sessionStr, domainName);
			}
			catch (SessionTimeOutException)
			{
				usr = Login(usr.EmailAddress, usr.password);
                result = RemoteMail.GetMailListNames(usr.sessionStr, domainName);
            }

            return result;
        }

		/// <summary>
		/// Fetches a spooled message and passes it through DecodeMessageData before returning it.
		/// </summary>
		public static MessageData GetSpoolMessage(UserData usr, string filename, string spoolName)
		{
		    MessageData md = null;

            try
           	{
				md = RemoteSpool.GetSpoolMessage(usr.sessionStr, filename, spoolName);
			}
			catch (SessionTimeOutException)
			{
				usr = Login(usr.EmailAddress, usr.password);
			    md = RemoteSpool.GetSpoolMessage(usr.sessionStr, filename, spoolName);
			}

			// Runs after whichever attempt succeeded, so the message is decoded once. If both
			// attempts fail, the exception has already left the method and this line is not
			// reached.
			DecodeMessageData(md);

			return md;
		}

        /// <summary>
        /// The reload flag goes to the service on both attempts, and the count is whatever the
        /// service returns.
        /// </summary>
        public static int GetSpoolMessageCount(UserData usr, bool reload)
        {
            int count = 0;

            try
           	{
                count = RemoteSpool.GetSpoolMessageCount(usr.sessionStr, reload);
			}
			catch (SessionTimeOutException)
			{
				usr = Login(usr.EmailAddress, usr.password);
                count = RemoteSpool.GetSpoolMessageCount(usr.sessionStr, reload);
            }

            return count;
        }

        /// <summary>
        /// Same shape as GetSpoolMessageCount, using the service's declude count.
        /// </summary>
        public static int GetDecludeMessageCount(UserData usr, bool reload)
        {
            int count = 0;

            try
           	{
                count = RemoteSpool.GetDecludeMessageCount(usr.sessionStr, reload);
			}
			catch (SessionTimeOutException)
			{
				usr = Login(usr.EmailAddress, usr.password);
                count = RemoteSpool.GetDecludeMessageCount(usr.sessionStr, reload);
            }

            return count;
        }

        /// <summary>
        /// Per-gateway spool counts from the spool service.
        /// </summary>
        public static GatewayStats[] GetGatewaySpoolCounts(UserData usr)
        {
            GatewayStats[] counts = new GatewayStats[0];

            try
           	{
                counts = RemoteSpool.GetGatewaySpoolCounts(usr.sessionStr);
			}
			catch (SessionTimeOutException)
			{
				usr = Login(usr.EmailAddress, usr.password);
                counts = RemoteSpool.GetGatewaySpoolCounts(usr.sessionStr);
            }

            return counts;
        }

        /// <summary>
        /// Mailbox details for one address.
        /// </summary>
        public static MailboxInformation GetMailboxInformation(UserData usr, string email)
        {
            MailboxInformation result = null;

            try
           	{
                result = RemoteMail.GetMailboxInformation(usr.sessionStr, email);
			}
			catch (SessionTimeOutException)
			{
				usr = Login(usr.EmailAddress, usr.password);
                result = RemoteMail.GetMailboxInformation(usr.sessionStr, email);
            }

            return result;
        }

        /// <summary>
        /// Clears the named folder of the given mailbox; on timeout the clear is requested again.
        /// </summary>
        public static void ClearFolder(UserData usr, string email, string folderName)
        {
            try
            {
                RemoteMail.ClearFolder(usr.sessionStr, email, folderName);
            }
            catch (SessionTimeOutException)
            {
                usr = Login(usr.EmailAddress, usr.password);
                RemoteMail.ClearFolder(usr.sessionStr, email, folderName);
            }
        }

        /// <summary>
        /// Main settings of a list, addressed by its full list address.
        /// </summary>
        public static MailListBaseSettings GetMailListMainSettings(UserData usr, string listAddress)
        {
            MailListBaseSettings settings = null;

            try
            {
                settings = RemoteMail.GetMailListMainSettings(usr.sessionStr, listAddress);
            }
            catch (SessionTimeOutException)
            {
                usr = Login(usr.EmailAddress, usr.password);
                settings = RemoteMail.GetMailListMainSettings(usr.sessionStr, listAddress);
            }

            return settings;
        }

        /// <summary>
        /// Creates a list from its domain and bare name, unlike the other list methods, which take
        /// the full list address.
        /// </summary>
        public static void AddMailList(UserData usr, string domain, string listName, string moderatorEmail, string description)
        {
            try
            {
                RemoteMail.AddMailList(usr.sessionStr, domain, listName, moderatorEmail, description);
            }
            catch (SessionTimeOutException)
            {
                usr = Login(usr.EmailAddress, usr.password);
                RemoteMail.AddMailList(usr.sessionStr, domain, listName, moderatorEmail, description);
            }
        }

        /// <summary>
        /// Writes the main settings; the retry sends the same settings object.
        /// </summary>
        public static void SetMailListMainSettings(UserData usr, string listAddress, MailListBaseSettings settings)
        {
            try
            {
                RemoteMail.SetMailListMainSettings(usr.sessionStr, listAddress, settings);
            }
            catch (SessionTimeOutException)
            {
                usr = Login(usr.EmailAddress, usr.password);
                RemoteMail.SetMailListMainSettings(usr.sessionStr, listAddress, settings);
            }
        }

        /// <summary>
        /// Writes the digest settings, retried once after a renewed login.
        /// </summary>
        public static void SetMailListDigestSettings(UserData usr, string listAddress, MailListDigestSettings settings)
        {
            try
            {
                RemoteMail.SetMailListDigestSettings(usr.sessionStr, listAddress, settings);
            }
            catch (SessionTimeOutException)
            {
                usr = Login(usr.EmailAddress, usr.password);
                RemoteMail.SetMailListDigestSettings(usr.sessionStr, listAddress, settings);
            }
        }

        /// <summary>
        /// Reads the list's digest settings.
        /// </summary>
        public static MailListDigestSettings GetMailListDigestSettings(UserData usr, string listAddress)
        {
            MailListDigestSettings settings = null;

            try
            {
                settings = RemoteMail.GetMailListDigestSettings(usr.sessionStr, listAddress);
            }
            catch (SessionTimeOutException)
            {
                usr = Login(usr.EmailAddress, usr.password);
                settings = RemoteMail.GetMailListDigestSettings(usr.sessionStr, listAddress);
            }

            return settings;
        }

        /// <summary>
        /// Deletes the list at this address; on timeout the delete is requested again.
        /// </summary>
        public static void DeleteMailList(UserData usr, string listAddress)
        {
            try
            {
                RemoteMail.DeleteMailList(usr.sessionStr, listAddress);
            }
            catch (SessionTimeOutException)
            {
                usr = Login(usr.EmailAddress, usr.password);
                RemoteMail.DeleteMailList(usr.sessionStr, listAddress);
            }
        }

        /// <summary>
        /// Stores text as the list file of the given MailListFileType.
        /// </summary>
        public static void SetMailListFile(UserData usr, string listAddress, MailListFileType fileType, string text)
        {
            try
            {
                RemoteMail.SetMailListFile(usr.sessionStr, listAddress, fileType, text);
            }
            catch (SessionTimeOutException)
            {
                usr = Login(usr.EmailAddress, usr.password);
                RemoteMail.SetMailListFile(usr.sessionStr, listAddress, fileType, text);
            }
        }

        /// <summary>
        /// Reads back the text stored for that MailListFileType.
        /// </summary>
        public static string GetMailListFile(UserData usr, string listAddress, MailListFileType fileType)
        {
            string result = null;

            try
            {
                result = RemoteMail.GetMailListFile(usr.sessionStr, listAddress, fileType);
            }
            catch (SessionTimeOutException)
            {
                usr = Login(usr.EmailAddress, usr.password);
                result = RemoteMail.GetMailListFile(usr.sessionStr, listAddress, fileType);
            }

            return result;
        }

        /// <summary>
        /// Asks the spool service to send the list's digest. The UserData parameter is named USER
        /// here but is used exactly like usr elsewhere.
        /// </summary>
        public static void SendDigestList(UserData USER, string listAddress)
        {
            try
            {
                RemoteSpool.SendMailListDigest(USER.sessionStr, listAddress);
            }
            catch (SessionTimeOutException)
            {
                USER = Login(USER.EmailAddress, USER.password);
                RemoteSpool.SendMailListDigest(USER.sessionStr, listAddress);
            }
        }

        /// <summary>
        /// Reads one of four address lists of a mailing list, chosen by listType, each through its
        /// own service call. Only these four ListTypes values are handled.
        /// </summary>
        public static string[] GetMailListSubscribers(UserData usr, string listAddress, ListTypes listType)
        {
            string[] result = null;

            try
            {
                // The same selection is repeated in full in the catch block, so a change to one
                // switch must be made in the other too.
                switch (listType)
                {
                    case ListTypes.ListSubscribers:
                        result = RemoteMail.GetMailListSubscribers(usr.sessionStr, listAddress);
                        break;
                    case ListTypes.DigestSubscribers:
                        result = RemoteMail.GetMailListDigestSubscribers(usr.sessionStr, listAddress);
                        break;
                    case ListTypes.PosterList:
                        result = RemoteMail.GetMailListPosterList(usr.sessionStr, listAddress);
                        break;
                    case ListTypes.KillList:
                        result = RemoteMail.GetMailListKillList(usr.sessionStr, listAddress);
                        break;
                    default:
                        // This plain Exception is not a SessionTimeOutException, so the catch
                        // below does not take it and it goes straight to the caller without a
                        // login.
                        throw new Exception("Unknown ListType: " + listType.ToString());
                }
            }
            catch (SessionTimeOutException)
            {
                // After the login, the same listType selects the same service call again.
                usr = Login(usr.EmailAddress, usr.password);

                switch (listType)
                {
                    case ListTypes.ListSubscribers:
                        result = RemoteMail.GetMailListSubscribers(usr.sessionStr, listAddress);
                        break;
                    case ListTypes.DigestSubscribers:
                        result = RemoteMail.GetMailListDigestSubscribers(usr.sessionStr, listAddress);
                        break;
                    case ListTypes.PosterList:
                        result = RemoteMail.GetMailListPosterList(usr.sessionStr, listAddress);
                        break;
                    case ListTypes.KillList:
                        result = RemoteMail.GetMailListKillList(usr.sessionStr, listAddress);
                        break;
                    default:
                        throw new Exception("Unknown ListType: " + listType.ToString());
                }
            }

            return result;
        }

        /// <summary>
        /// Replaces the chosen list as a whole with subscribers, unlike AddMailListSubscribers,
        /// which appends.
        /// </summary>
        public static void SetMailListSubscribers(UserData usr, string listAddress, string[] subscribers, ListTypes listType)
        {
            try
            {
                switch (listType)
                {
                    case ListTypes.ListSubscribers:
                        RemoteMail.SetMailListSubscribers(usr.sessionStr, listAddress, subscribers);
                        break;
                    case ListTypes.DigestSubscribers:
                        RemoteMail.SetMailListDigestSubscribers(usr.sessionStr, listAddress, subscribers);
                        break;
                    case ListTypes.PosterList:
                        RemoteMail.SetMailListPosterList(usr.sessionStr, listAddress, subscribers);
                        break;
                    case ListTypes.KillList:
                        RemoteMail.SetMailListKillList(usr.sessionStr, listAddress, subscribers);
                        break;
                    default:
                        throw new Exception("Unknown ListType: " + listType.ToString());
                }

            }
            catch (SessionTimeOutException)
            {
                usr = Login(usr.EmailAddress, usr.password);

                switch (listType)
                {
                    case ListTypes.ListSubscribers:
                        RemoteMail.SetMailListSubscribers(usr.sessionStr, listAddress, subscribers);
                        break;
                    case ListTypes.DigestSubscribers:
                        RemoteMail.SetMailListDigestSubscribers(usr.sessionStr, listAddress, subscribers);
                        break;
                    case ListTypes.PosterList:
                        RemoteMail.SetMailListPosterList(usr.sessionStr, listAddress, subscribers);
                        break;
                    case ListTypes.KillList:
                        RemoteMail.SetMailListKillList(usr.sessionStr, listAddress, subscribers);
                        break;
                    default:
                        throw new Exception("Unknown ListType: " + listType.ToString());
                }
            }
        }

        /// <summary>
        /// Appends addresses to one of the four lists. Subscriber and digest lists have service
        /// calls that add directly; poster and kill lists are read, extended and written back
        /// whole.
        /// </summary>
        public static void AddMailListSubscribers(UserData usr, string listAddress, string[] subscribers, ListTypes listType)
        {
            try
            {
                switch (listType)
                {
                    case ListTypes.ListSubscribers:
                        RemoteMail.AddMailListSubscribers(usr.sessionStr, listAddress, subscribers);
                        break;
                    case ListTypes.DigestSubscribers:
                        RemoteMail.AddMailListDigestSubscribers(usr.sessionStr, listAddress, subscribers);
                        break;
                    case ListTypes.PosterList:
                    {
                        // Read-modify-write: the current poster list comes first, then subscribers
                        // in order, with no check for repeats, so an existing ["a"] plus ["a","b"]
                        // is written as ["a","a","b"]. ArrayList.AddRange throws
                        // ArgumentNullException for a null collection, so subscribers must not be
                        // null here.
                        ArrayList list = new ArrayList();
                        list.AddRange(RemoteMail.GetMailListPosterList(usr.sessionStr, listAddress));
                        list.AddRange(subscribers);
    
                        // ToArray(typeof(string)) yields a real string[], which the cast needs; a
                        // plain ToArray() would give object[] and the cast would throw.
                        RemoteMail.SetMailListPosterList(usr.sessionStr, listAddress, (string[])list.ToArray(typeof(string)));
                        break;
                    }
                    case ListTypes.KillList:
                    {
                        // The kill list is read, extended and written back the same way as the
                        // poster list.
                        ArrayList list = new ArrayList();
                        list.AddRange(RemoteMail.GetMailListKillList(usr.sessionStr, listAddress));
                        list.AddRange(subscribers);

                        RemoteMail.SetMailListKillList(usr.sessionStr, listAddress, (string[])list.ToArray(typeof(string)));
                        break;
                    }
                    default:
                        throw new Exception("Unknown ListType: " + listType.ToString());
                }
            }
            catch (SessionTimeOutException)
            {
                // On retry the whole read-modify-write is redone with the new session, so the list
                // is read afresh rather than reusing anything from the failed attempt.
                usr = Login(usr.EmailAddress, usr.password);

                switch (listType)
                {
                    case ListTypes.ListSubscribers:
                        RemoteMail.AddMailListSubscribers(usr.sessionStr, listAddress, subscribers);
                        break;
                    case ListTypes.DigestSubscribers:
                        RemoteMail.AddMailListDigestSubscribers(usr.sessionStr, listAddress, subscribers);
                        break;
                    case ListTypes.PosterList:
                    {
                        ArrayList list = new ArrayList();
                        list.AddRange(RemoteMail.GetMailListPosterList(usr.sessionStr, listAddress));
                        list.AddRange(subscribers);
    
                        RemoteMail.SetMailListPosterList(usr.sessionStr, listAddress, (string[])list.ToArray(typeof(string)));
                        break;
                    }
                    case ListTypes.KillList:
                    {
                        ArrayList list = new ArrayList();
                        list.AddRange(RemoteMail.GetMailListKillList(usr.sessionStr, listAddress));
                        list.AddRange(subscribers);

                        RemoteMail.SetMailListKillList(usr.sessionStr, listAddress, (string[])list.ToArray(typeof(string)));
                        break;
                    }
                    default:
                        throw new Exception("Unknown ListType: " + listType.ToString());
                }
            }
        }
	}
}
