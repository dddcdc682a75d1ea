/*
 * Exposes the mail server's control, licensing, report and statistics operations to remote
 * callers; because the class derives from MarshalByRefObject, remote calls run against the
 * instance living in the server process. Most public methods first pass the caller's session
 * string to RemoteSecurity.IsSessionValid and throw SessionTimeOutException when it fails, then
 * forward to the static MailServer or to the shared Mail.mailman settings and report stores.
 * Report methods translate between the remoting report types and the MailStore.Stats types through
 * paired private converters, and persist every change with SaveReports. The statistics methods
 * read rolling sample buffers, in which ten samples count as one minute, and reduce them to sums,
 * averages and ten-minute buckets.
 */
namespace EvbeDex.ZallaLio.Remoting
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Diagnostics;
    using System.Net;
    using System.Reflection;
    using EvbeDex.Common.TimeZone;
    using EvbeDex.Licensing;
    using EvbeDex.ZallaLio;
    using EvbeDex.ZallaLio.MailStore;
    using EvbeDex.ZallaLio.MailStore.Stats;
    using EvbeDex.ZallaLio.RelayServer;
    using TcpServerLib;

    /// <summary>
    /// Server manipulation is done in the class
    /// </summary>
    public class Servers : MarshalByRefObject, IServers
    {
        /// <summary>
        /// Starts the tickettedprocess 
        /// </summary>
        /// <param name="processname"></param>
        /// <param name="options"></param>
        /// <returns>A ticket to retrieve results</returns>
        public string StartTickettedProcess(string sessionStr, string processname, string options)
        {
            // The session is checked before anything reaches MailServer, so an expired session
            // cannot start work; the ticket string that comes back is the handle later passed to
            // GetTicketResults and AbortTickettedProcess.
            if (!RemoteSecurity.IsSessionValid(sessionStr))
            {
                throw new SessionTimeOutException();
            }
            return MailServer.StartTickettedProcess(processname, options);
        }

        /// <summary>
        /// Get Results of a Tickettedprocess
        /// </summary>
        /// <param name="ticket">Ticket is received by StartTickettedProcess</param>
        public TicketResult GetTicketResults(string sessionStr, string ticket, bool includeResultBody)
        {
            if (!RemoteSecurity.IsSessionValid(sessionStr))
            {
                throw new SessionTimeOutException();
            }
            // The ticket is resolved by MailServer; what it returns for an unknown or aborted
            // ticket is decided there, and this method passes that result on as it is.
            TicketResult result = MailServer.GetTicketResults(ticket);
            // When the caller asks for status only, the results text is replaced with an empty
            // string before the reply is built, so a large result body does not travel over
            // remoting; every other field of TicketResult is returned unchanged.
            if (!includeResultBody)
            {
                result.results = "";
            }
            return result;
        }

        /// <summary>
        /// Aborts a tickettedprocess, clears results if any
        /// </summary>
        /// <param name="ticket"></param>
        public void AbortTickettedProcess(string sessionStr, string ticket)
        {
            if (!RemoteSecurity.IsSessionValid(sessionStr))
            {
                throw new SessionTimeOutException();
            }
            // Forwards the abort by ticket; clearing any stored results is done inside MailServer.
            MailServer.AbortTickettedProcess(ticket);
        }

        /// <summary>
        /// Checks status of SMTP
        /// </summary>
        /// <returns>True for running, false for stopped</returns>
        public bool IsSMTPRunning()
        {
            // The running-state checks take no session string and forward straight to MailServer,
            // so a client can poll them without a valid session.
            return MailServer.IsSMTPRunning();
        }

        /// <summary>
        /// Checks status of Spool
        /// </summary>
        /// <returns>True for running, false for stopped</returns>
        public bool IsSpoolRunning()
        {
            return MailServer.IsSpoolRunning();
        }

        /// <summary>
        /// Checks status of POP
        /// </summary>
        /// <returns>True for running, false for stopped</returns>
        public bool IsPOPRunning()
        {
            return MailServer.IsPOPRunning();
        }

        /// <summary>
        /// Checks status of IMAP
        /// </summary>
        /// <returns>True for running, false for stopped</returns>
        public bool IsIMAPRunning()
        {
            return MailServer.IsIMAPRunning();
        }

        /// <summary>
        /// Checks status of Pop Retrieval
        /// </summary>
        /// <returns>True for running, false for stopped</returns>
        public bool IsPopRetrievalRunning()
        {
            return MailServer.IsPopRetrievalRunning();
        }

        /// <summary>
        /// Checks status of LDAP
        /// </summary>
        /// <returns>True for running, false for stopped</returns>
        public bool LDAP_IsRunning()
        {
            return MailServer.LDAP_IsRunning();
        }

        /// <summary>
        /// Starts the SMTP server
        /// </summary>
        public void StartSMTPServer(string sessionStr)
        {
            // Every start and stop method below follows the same shape: validate the session, then
            // call the matching MailServer method with true; each of them passes the same flag
            // value, and its meaning lies in MailServer.
            if (!RemoteSecurity.IsSessionValid(sessionStr))
            {
                throw new SessionTimeOutException();
            }
            MailServer.StartSMTPServer(true);
        }

        /// <summary>
        /// Stops the SMTP server
        /// </summary>
        public void StopSMTPServer(string sessionStr)
        {
            if (!RemoteSecurity.IsSessionValid(sessionStr))
            {
                throw new SessionTimeOutException();
            }
            MailServer.StopSMTPServer(true);
        }

        /// <summary>
        /// Starts the spool server
        /// </summary>
        public void StartSpool(string sessionStr)
        {
            if (!RemoteSecurity.IsSessionValid(sessionStr))
            {
                throw new SessionTimeOutException();
            }
            // The spool maps onto MailServer's delivery server, so starting or stopping the spool
            // starts or stops delivery.
            MailServer.StartDeliveryServer(true);
        }

        /// <summary>
        /// Stops the spool server
        /// </summary>
        public void StopSpool(string sessionStr)
        {
            if (!RemoteSecurity.IsSessionValid(sessionStr))
            {
                throw new SessionTimeOutException();
            }
            // Stopping the spool calls StopDeliveryServer, the counterpart of the call StartSpool
            // makes.
            MailServer.StopDeliveryServer(true);
        }

        /// <summary>
        /// Starts the POP server
        /// </summary>
        public void StartPOPServer(string sessionStr)
        {
            if (!RemoteSecurity.IsSessionValid(sessionStr))
            {
                throw new SessionTimeOutException();
            }
            MailServer.StartPOPServer(true);
        }

        /// <summary>
        /// Stops the POP server
        /// </summary>
        public void StopPOPServer(string sessionStr)
        {
            if (!RemoteSecurity.IsSessionValid(sessionStr))
            {
                throw new SessionTimeOutException();
            }
            MailServer.StopPOPServer(true);
        }

        /// <summary>
        /// Starts the IMAP server
        /// </summary>
        public void StartIMAPServer(string sessionStr)
        {
            if (!RemoteSecurity.IsSessionValid(sessionStr))
            {
                throw new SessionTimeOutException();
            }
            MailServer.StartIMAPServer(true);
        }

        /// <summary>
        /// Stops the IMAP server
        /// </summary>
        public void StopIMAPServer(string sessionStr)
        {
            if (!RemoteSecurity.IsSessionValid(sessionStr))
            {
                throw new SessionTimeOutException();
            }
            MailServer.StopIMAPServer(true);
        }

        /// <summary>
        /// Starts the pop retrieval server
        /// </summary>
        public void StartPopRetrievalServer(string sessionStr)
        {
            if (!RemoteSecurity.IsSessionValid(sessionStr))
            {
                throw new SessionTimeOutException();
            }
            MailServer.StartPopRetrievalServer(true);
        }

        /// <summary>
        /// Stops the pop retrieval server
        /// </summary>
        public void StopPopRetrievalServer(string sessionStr)
        {
            if (!RemoteSecurity.IsSessionValid(sessionStr))
            {
                throw new SessionTimeOutException();
            }
            MailServer.StopPopRetrievalServer(true);
        }

        /// <summary>
        /// Starts the LDAP server
        /// </summary>
        public void LDAP_StartServer(string sessionStr)
        {
            if (!RemoteSecurity.IsSessionValid(sessionStr))
            {
                throw new SessionTimeOutException();
            }
            MailServer.LDAP_StartServer(true);
        }

        /// <summary>
        /// Stops the LDAP server
        /// </summary>
        public void LDAP_StopServer(string sessionStr)
        {
            if (!RemoteSecurity.IsSessionValid(sessionStr))
            {
                throw new SessionTimeOutException();
            }
            MailServer.LDAP_StopServer(true);
        }

        /// <summary>
        /// Returns the local ip addresses
        /// </summary>
        /// <returns>array of IP addresses</returns>
        public IPAddress[] GetIpList()
        {
            // Returns the settings array itself rather than building a new list, and takes no
            // session string.
            return Mail.mailman.settings.LocalIpList;
        }

        /// <summary>
        /// Returns the license informations
        /// </summary>
        /// <returns>The license data</returns>
        public LicenseData GetLicenseInfo()
        {
            // Builds a fresh LicenseData snapshot on each call from the current settings and from
            // the activation state Mail.mailman computes, so a client sees changes made by
            // SetLicenseKey or SetActivationKey on its next call.
            LicenseData newData = new LicenseData();

            newData.isLiteVersion = Mail.mailman.IsLiteVersion;
            newData.activationString = Mail.mailman.settings.Activation;
            newData.licenseKey = Mail.mailman.settings.licenseKey;
            newData.oldLicenseKey = Mail.mailman.settings.oldLicenseKey;
            newData.isActivated = Mail.mailman.IsActivated;
            newData.machineName = Environment.MachineName;
            newData.masterProductName = "ZallaLio";
            newData.masterProductVersion = Assembly.GetExecutingAssembly().GetName().Version.ToString(1);
            newData.domainLicenses = Mail.mailman.settings.maxDomains;
            newData.userLicenses = Mail.mailman.settings.maxUsers;
            newData.functionalityType = Mail.mailman.settings.functionality;
            // A build is reported as beta only when both the isBeta setting and the BetaVersion
            // setting are true; if either one is false, isBeta is false.
            newData.isBeta = Mail.mailman.settings.isBeta && Mail.mailman.settings.BetaVersion;
            newData.betaExpiration = Mail.mailman.settings.BetaExpiration;
            
            return newData;
        }

        /// <summary>
        /// Sets the license key
        /// </summary>
        /// <param name="licenseKey">the newly generated license key</param>
        public void SetLicenseKey(string licenseKey)
        {
            // The new key is stored before it is compared, so any key, recognised or not, replaces
            // the old one.
            Mail.mailman.settings.licenseKey = licenseKey;
            // For the two listed keys or a blank key, the limits are forced to one domain and ten
            // users; for any other key, maxDomains and maxUsers keep whatever values they already
            // held.
            if (licenseKey == "<FREE_LICENSE_KEY_1>" ||
                licenseKey == "<FREE_LICENSE_KEY_2>" ||
                licenseKey == "")
            {
                Mail.mailman.settings.maxDomains = 1;
                Mail.mailman.settings.maxUsers = 10;
            }
            // Save runs after both the key and any limit change are applied, so a single write
            // persists them together.
            Mail.mailman.settings.Save();
        }

        /// <summary>
        /// Determines if declude is installed
        /// </summary>
        /// <param name="sessionStr">Remoting session string</param>
        /// <returns>True if declude is installed</returns>
        public bool IsDecludeInstalled(string sessionStr)
        {
            // This check takes a session string, unlike the license methods around it, and throws
            // SessionTimeOutException before the process table is queried.
            if (!RemoteSecurity.IsSessionValid(sessionStr))
            {
                throw new SessionTimeOutException();
            }
            // The answer depends on running processes: the method returns true only while at least
            // one process named decludeproc exists, and false when none is running, whatever is on
            // disk.
            Process[] processes = Process.GetProcessesByName("decludeproc");
            return (processes.Length > 0);
        }

        /// <summary>
        /// Gets the connection info
        /// </summary>
        /// <param name="sessionStr">Remoting session string</param>
        /// <param name="serverType">The type of server to get the connections for</param>
        /// <returns>Array of serverconnection per remote ip and type</returns>
        public ServerConnection[] GetConnectionInfoByIP(string sessionStr, ServerType serverType)
        {
            // The session is validated before the server type is examined, so an invalid session
            // fails with SessionTimeOutException even when the server type is unsupported.
            if (!RemoteSecurity.IsSessionValid(sessionStr))
            {
                throw new SessionTimeOutException();
            }
            MailSessionInfo[] connections;

            // Only IMAP, POP, SMTP and LDAP have connection lists; any other ServerType falls
            // through to the default case and raises a plain Exception naming the type.
            switch (serverType)
            {
                case ServerType.Imap:
                    connections = MailServer.GetImapIpConnections();
                    break;
                case ServerType.Pop:
                    connections = MailServer.GetPopIpConnections();
                    break;
                case ServerType.Smtp:
                    connections = MailServer.GetSmtpIpConnections();
                    break;
                case ServerType.LDAP:
                    connections = MailServer.GetLdapIpConnections();
                    break;
                default:
                    throw new Exception(string.Format("GetConnectionInfoByIP cannot be called for servers of type {0}.", serverType.ToString()));
            }

            // Connections are grouped by remote address and SSL state, so a client connected once
            // over SSL and once without appears as two rows.
            Dictionary<string, ServerConnection> tempList = new Dictionary<string, ServerConnection>();

            foreach (MailSessionInfo mailSessionInfo in connections)
            {
                string compare = mailSessionInfo.connectedIP + mailSessionInfo.isSSL.ToString();
                if (tempList.ContainsKey(compare))
                {
                    // A repeated key only raises the count, so the row keeps the port of the first
                    // session seen for that address and SSL state.
                    tempList[compare].count++;
                }
                else
                {
                    // A new row starts at a count of one, with its name, SSL flag and port copied
                    // from the session that created it.
                    tempList[compare] = new ServerConnection();
                    tempList[compare].connectedName = mailSessionInfo.connectedIP;
                    tempList[compare].count = 1;
                    tempList[compare].isSSL = mailSessionInfo.isSSL;
                    tempList[compare].port = mailSessionInfo.port;
                }
            }
            // The grouped rows are copied out of the dictionary and ordered by ServerConnection's
            // own default comparison, which List.Sort uses with no comparer given.
            List<ServerConnection> sorted = new List<ServerConnection>(tempList.Values);
            sorted.Sort();
            return sorted.ToArray();
        }

        /// <summary>
        /// Sets the activation key
        /// </summary>
        /// <param name="activationKey">Activation key generated by the keycode site</param>
        public void SetActivationKey(string activationKey)
        {
            // An activation key is accepted only after a license key exists; with an empty license
            // key the method throws and neither Activation nor the saved settings change.
            if (Mail.mailman.settings.licenseKey.Length == 0)
            {
                throw new Exception("License key has not been set.");
            }
            // The activation string is stored and saved even when it turns out to be invalid, so
            // Activation always reflects the last key a client sent.
            Mail.mailman.settings.Activation = activationKey;
            Mail.mailman.settings.Save();

            // IsActivated is read after the save, so the new activation key is already in effect;
            // only when it reports true are all servers started through StartAll.
            if(Mail.mailman.IsActivated)
            {
                MailServer.StartAll(true);
            }
        }

        /// <summary>
        /// Kills an IMAP session based on the GUID sessionid
        /// </summary>
        /// <param name="sessionStr"></param>
        /// <param name="sessionId"></param>
        public void KillImapSession(string sessionStr, string sessionId)
        {
            if (!RemoteSecurity.IsSessionValid(sessionStr))
            {
                throw new SessionTimeOutException();
            }
            // Forwards the GUID session id; finding and ending the matching IMAP session is up to
            // MailServer.
            MailServer.KillImapSession(sessionId);
        }

        /// <summary>
        /// Returns an array of logged in users
        /// </summary>
        /// <param name="sessionStr"></param>
        /// <returns></returns>
        public LoggedInUserInfo[] GetImapLoggedInUsers(string sessionStr)
        {
            if (!RemoteSecurity.IsSessionValid(sessionStr))
            {
                throw new SessionTimeOutException();
            }
            // The TcpServerLib records are converted into this namespace's LoggedInUserInfo before
            // they are returned, so remote callers only see the remoting type.
            return ConvertLoggedInUserInfo(MailServer.GetImapLoggedInUsers());
        }

        /// <summary>
        /// Converts element by element in input order; an empty source yields an empty array.
        /// </summary>
        private LoggedInUserInfo[] ConvertLoggedInUserInfo(TcpServerLib.LoggedInUserInfo[] srcArr)
        {
            var result = new List<LoggedInUserInfo>();
            foreach (TcpServerLib.LoggedInUserInfo srcLoginInfo in srcArr)
            {
                result.Add(ConvertLoggedInUserInfo(srcLoginInfo));
            }
            return result.ToArray();
        }

        private LoggedInUserInfo ConvertLoggedInUserInfo(TcpServerLib.LoggedInUserInfo srcLoginInfo)
        {
            // Copies the session id, email address, IP address and session start date through the
            // constructor; no other field is carried over.
            return new LoggedInUserInfo(srcLoginInfo.sessionId, srcLoginInfo.emailAddress, srcLoginInfo.ipAddress, srcLoginInfo.sessionStartDate);
        }

        /// <summary>
        /// Returns all the favorite reports configured
        /// </summary>
        /// <param name="sessionStr"></param>
        /// <returns></returns>
        public FavoriteReport[] GetFavoriteReports(string sessionStr)
        {
            if (!RemoteSecurity.IsSessionValid(sessionStr))
            {
                throw new SessionTimeOutException();
            }
            // Every stored favorite report is converted, so the result always matches the store's
            // current contents in its own order.
            FavoriteReport[] favReports = new FavoriteReport[0];
            favReports = ConvertFavoriteReports(Mail.mailman.FavoriteReports.FavoriteReports);
            
            return favReports;
        }

        /// <summary>
        /// Returns a favorite report
        /// </summary>
        /// <param name="sessionStr"></param>
        /// <param name="idReport"></param>
        /// <returns></returns>
        public FavoriteReport GetFavoriteReport(string sessionStr, string idReport)
        {
            if (!RemoteSecurity.IsSessionValid(sessionStr))
            {
                throw new SessionTimeOutException();
            }
            FavoriteReport result = null;
            // A missing id is not returned as null; the method throws an Exception that quotes the
            // id, so callers must handle that instead of checking for null.
            EvbeDex.ZallaLio.MailStore.Stats.FavoriteReport fReport = Mail.mailman.FavoriteReports.GetReport(idReport);

            if (fReport == null)
            {
                throw new Exception(string.Format("The favorite report with id \"{0}\" does not exist", idReport));
            }

            result = ConvertFavoriteReport(fReport);

            return result;
        }

        /// <summary>
        /// Adds a favorite report
        /// </summary>
        /// <param name="sessionStr"></param>
        /// <param name="favoriteReport"></param>
        public void AddFavoriteReport(string sessionStr, FavoriteReport favoriteReport)
        {
            if (!RemoteSecurity.IsSessionValid(sessionStr))
            {
                throw new SessionTimeOutException();
            }

            // The remoting object is converted to the store type first, and SaveReports then
            // writes the change, so the addition survives a restart; duplicate handling is left to
            // AddReport.
            Mail.mailman.FavoriteReports.AddReport(ConvertFavoriteReport(favoriteReport));
            Mail.mailman.SaveReports();
        }

        /// <summary>
        /// Updates a favorite report
        /// </summary>
        /// <param name="sessionStr"></param>
        /// <param name="favoriteReport"></param>
        public void UpdateFavoriteReport(string sessionStr, FavoriteReport favoriteReport)
        {
            if (!RemoteSecurity.IsSessionValid(sessionStr))
            {
                throw new SessionTimeOutException();
            }

            // Update works on a converted copy; matching it to an existing report, presumably by
            // id, happens inside UpdateFavoriteReport, and SaveReports persists the result.
            EvbeDex.ZallaLio.MailStore.Stats.FavoriteReport customReport = ConvertFavoriteReport(favoriteReport);
            Mail.mailman.FavoriteReports.UpdateFavoriteReport(customReport);
            Mail.mailman.SaveReports();
        }

        /// <summary>
        /// Removes a favorite report
        /// </summary>
        /// <param name="sessionStr"></param>
        /// <param name="idReport"></param>
        public void RemoveFavoriteReport(string sessionStr, string idReport)
        {
            if (!RemoteSecurity.IsSessionValid(sessionStr))
            {
                throw new SessionTimeOutException();
            }

            // Removal is by id and is saved straight away; what happens for an id that does not
            // exist is decided by RemoveReport.
            Mail.mailman.FavoriteReports.RemoveReport(idReport);
            Mail.mailman.SaveReports();
        }

        /// <summary>
        /// Turns the store's favorite reports into the remoting type one at a time, keeping their
        /// order.
        /// </summary>
        private FavoriteReport[] ConvertFavoriteReports(EvbeDex.ZallaLio.MailStore.Stats.FavoriteReport[] favoriteReports)
        {
            List<FavoriteReport> customReports = new List<FavoriteReport>();

            foreach (EvbeDex.ZallaLio.MailStore.Stats.FavoriteReport report in favoriteReports)
            {
                customReports.Add(ConvertFavoriteReport(report));
            }

            return customReports.ToArray();
        }

        private FavoriteReport ConvertFavoriteReport(EvbeDex.ZallaLio.MailStore.Stats.FavoriteReport favoriteReport)
        {
            // Copies each of the eleven report fields from the store type to the remoting type; a
            // field added to both types must also be added here and in the reverse converter, or
            // it will silently stay at its default.
            FavoriteReport report = new FavoriteReport();
            report.id = favoriteReport.id;
            report.chartType = favoriteReport.chartType;
            report.chartValue1 = favoriteReport.chartValue1;
            report.chartValue2 = favoriteReport.chartValue2;
            report.defaultDateRange = favoriteReport.defaultDateRange;
            report.groupBy = favoriteReport.groupBy;
            report.idReport = favoriteReport.idReport;
            report.name = favoriteReport.name;
            report.rowsToShow = favoriteReport.rowsToShow;
            report.sortBy = favoriteReport.sortBy;
            report.sortOrder = favoriteReport.sortOrder;

            return report;
        }

        private EvbeDex.ZallaLio.MailStore.Stats.FavoriteReport ConvertFavoriteReport(FavoriteReport favoriteReport)
        {
            // Mirror of the converter above, copying the same eleven fields from the remoting type
            // back into a new store object, so a round trip returns an equal report.
            EvbeDex.ZallaLio.MailStore.Stats.FavoriteReport report = new EvbeDex.ZallaLio.MailStore.Stats.FavoriteReport();
            report.id = favoriteReport.id;
            report.chartType = favoriteReport.chartType;
            report.chartValue1 = favoriteReport.chartValue1;
            report.chartValue2 = favoriteReport.chartValue2;
            report.defaultDateRange = favoriteReport.defaultDateRange;
            report.groupBy = favoriteReport.groupBy;
            report.idReport = favoriteReport.idReport;
            report.name = favoriteReport.name;
            report.rowsToShow = favoriteReport.rowsToShow;
            report.sortBy = favoriteReport.sortBy;
            report.sortOrder = favoriteReport.sortOrder;

            return report;
        }

        /// <summary>
        /// Returns all the custom reports configured
        /// </summary>
        /// <param name="sessionStr"></param>
        /// <returns></returns>
        public CustomReport[] GetCustomReports(string sessionStr)
        {
            if (!RemoteSecurity.IsSessionValid(sessionStr))
            {
                throw new SessionTimeOutException();
            }
            CustomReport[] customReports = new CustomReport[0];
            // Mirrors GetFavoriteReports for custom reports, converting each stored report
            // together with its items.
            customReports = ConvertCustomReports(Mail.mailman.CustomReports.CustomReports);
            
            return customReports;
        }

        /// <summary>
        /// Returns a custom report
        /// </summary>
        /// <param name="sessionStr"></param>
        /// <param name="idReport"></param>
        /// <returns></returns>
        public CustomReport GetCustomReport(string sessionStr, string idReport)
        {
            if (!RemoteSecurity.IsSessionValid(sessionStr))
            {
                throw new SessionTimeOutException();
            }
            CustomReport result = null;
            // As with favorite reports, an unknown id throws an Exception that names the id rather
            // than returning null.
            EvbeDex.ZallaLio.MailStore.Stats.CustomReport cReport = Mail.mailman.CustomReports.GetReport(idReport);

            if (cReport == null)
            {
                throw new Exception(string.Format("The custom report with id \"{0}\" does not exist", idReport));
            }

            result = ConvertCustomReport(cReport);

            return result;
        }

        /// <summary>
        /// Adds a custom report
        /// </summary>
        /// <param name="sessionStr"></param>
        /// <param name="customReport"></param>
        public void AddCustomReport(string sessionStr, CustomReport customReport)
        {
            if (!RemoteSecurity.IsSessionValid(sessionStr))
            {
                throw new SessionTimeOutException();
            }
            // Same add-then-save order as favorite reports; the nested items are converted along
            // with the report.
            Mail.mailman.CustomReports.AddReport(ConvertCustomReport(customReport));
            Mail.mailman.SaveReports();
        }

        /// <summary>
        /// Updates a custom report
        /// </summary>
        /// <param name="sessionStr"></param>
        /// <param name="customReport"></param>
        public void UpdateCustomReport(string sessionStr, CustomReport customReport)
        {
            if (!RemoteSecurity.IsSessionValid(sessionStr))
            {
                throw new SessionTimeOutException();
            }
            // The incoming report, items included, is converted before UpdateCustomReport runs,
            // and SaveReports then persists the change.
            EvbeDex.ZallaLio.MailStore.Stats.CustomReport menuReport = ConvertCustomReport(customReport);
            Mail.mailman.CustomReports.UpdateCustomReport(menuReport);
            Mail.mailman.SaveReports();
        }

        /// <summary>
        /// Removes a custom report
        /// </summary>
        /// <param name="sessionStr"></param>
        /// <param name="idReport"></param>
        public void RemoveCustomReport(string sessionStr, string idReport)
        {
            if (!RemoteSecurity.IsSessionValid(sessionStr))
            {
                throw new SessionTimeOutException();
            }
            // Removes by id and saves immediately, exactly as RemoveFavoriteReport does.
            Mail.mailman.CustomReports.RemoveReport(idReport);
            Mail.mailman.SaveReports();
        }

        /// <summary>
        /// Converts each stored custom report, with all its items, into the remoting type, keeping
        /// the store's order.
        /// </summary>
        private CustomReport[] ConvertCustomReports(EvbeDex.ZallaLio.MailStore.Stats.CustomReport[] customReports)
        {
            List<CustomReport> menuCustomReports = new List<CustomReport>();

            foreach (EvbeDex.ZallaLio.MailStore.Stats.CustomReport report in customReports)
            {
                menuCustomReports.Add(ConvertCustomReport(report));
            }

            return menuCustomReports.ToArray();
        }

        private CustomReport ConvertCustomReport(EvbeDex.ZallaLio.MailStore.Stats.CustomReport customReport)
        {
            // Only id, defaultDateRange and name are copied at report level; the charting fields
            // belong to the individual items.
            CustomReport report = new CustomReport();
            report.id = customReport.id;
            report.defaultDateRange = customReport.defaultDateRange;
            report.name = customReport.name;
            
            // The store's CustomReportItems collection is copied item by item into an array, so
            // the remoting report holds its own item objects.
            List<CustomReportItem> items = new List<CustomReportItem>();
            foreach (EvbeDex.ZallaLio.MailStore.Stats.CustomReportItem customReportItem in customReport.CustomReportItems)
            {
                items.Add(ConvertCustomReportItem(customReportItem));
            }
            report.reportItems = items.ToArray();
            
            return report;
        }

        private EvbeDex.ZallaLio.MailStore.Stats.CustomReport ConvertCustomReport(CustomReport customReport)
        {
            // In the reverse direction items are attached through AddReport, one per entry of
            // reportItems, so any rules AddReport applies to items also apply here.
            EvbeDex.ZallaLio.MailStore.Stats.CustomReport report = new EvbeDex.ZallaLio.MailStore.Stats.CustomReport();
            report.id = customReport.id;
            report.defaultDateRange = customReport.defaultDateRange;
            report.name = customReport.name;

            foreach (CustomReportItem customReportItem in customReport.reportItems)
            {
                report.AddReport(ConvertCustomReportItem(customReportItem));
            }

            return report;
        }


        private CustomReportItem ConvertCustomReportItem(EvbeDex.ZallaLio.MailStore.Stats.CustomReportItem reportItem)
        {
            // Copies the ten item fields from the store type to the remoting type; keep it in step
            // with the reverse converter below.
            CustomReportItem item = new CustomReportItem();
            item.id = reportItem.id;
            item.chartType = reportItem.chartType;
            item.chartValue1 = reportItem.chartValue1;
            item.chartValue2 = reportItem.chartValue2;
            item.groupBy = reportItem.groupBy;
            item.idReport = reportItem.idReport;
            item.name = reportItem.name;
            item.rowsToShow = reportItem.rowsToShow;
            item.sortBy = reportItem.sortBy;
            item.sortOrder = reportItem.sortOrder;

            return item;
        }

        private EvbeDex.ZallaLio.MailStore.Stats.CustomReportItem ConvertCustomReportItem(CustomReportItem reportItem)
        {
            // Rebuilds a store item from the remoting item, field by field, using the same ten
            // fields as the converter above.
            EvbeDex.ZallaLio.MailStore.Stats.CustomReportItem item = new EvbeDex.ZallaLio.MailStore.Stats.CustomReportItem();
            item.id = reportItem.id;
            item.chartType = reportItem.chartType;
            item.chartValue1 = reportItem.chartValue1;
            item.chartValue2 = reportItem.chartValue2;
            item.groupBy = reportItem.groupBy;
            item.idReport = reportItem.idReport;
            item.name = reportItem.name;
            item.rowsToShow = reportItem.rowsToShow;
            item.sortBy = reportItem.sortBy;
            item.sortOrder = reportItem.sortOrder;

            return item;
        }
        /// <summary>
        /// Updates the current statistics of the webserver
        /// </summary>
        /// <param name="webStats"></param>
        public void UpdateWebStatistics(WebStatistics webStats)
        {
            // Takes no session string and hands the web server's figures straight to
            // MailServer.ReportWebStatistics.
            MailServer.ReportWebStatistics(webStats);
        }

        /// <summary>
        /// Gets bulk stats
        /// </summary>
        /// <param name="sessionStr">session string</param>
        /// <returns> bulk stats</returns>
        public ServerStatInfoGroup GetStats(string sessionStr)
        {
            if (!RemoteSecurity.IsSessionValid(sessionStr))
            {
                throw new SessionTimeOutException();
            }
            // get bulk of stats
            EvbeDex.ZallaLio.ServerStatData[] data = MailServer.sst.Get(60 * 24 * 10);
            // Both buffers are read for 60 * 24 * 10 = 14,400 samples, which at the ten samples
            // per minute that GetAverage assumes is one day, the longest window that
            // CreateServerStatInfoGroup averages over.
            DeliveryStatData[] deliveryData = MailServer.ssd.Get(60 * 24 * 10);
            // The last start time sets the uptime, which decides which averages
            // CreateServerStatInfoGroup fills in.
            DateTime dt = MailServer.lastStartTime;

            // create stats from bulk
            return this.CreateServerStatInfoGroup(data, deliveryData, dt);
        }

        /// <summary>
        /// Gets stats for expanded report charting
        /// </summary>
        /// <param name="sessionStr"></param>
        /// <param name="statRequest"></param>
        /// <returns></returns>
        public StatisticDataResult GetStats2(string sessionStr, StatisticData2Request statRequest)
        {
            // Besides a valid session, a caller presenting exactly
            // EmailReports.RemoteWrapper.passStr is let through; anything else must pass
            // IsSessionValid.
            if (sessionStr != EmailReports.RemoteWrapper.passStr && !RemoteSecurity.IsSessionValid(sessionStr))
            {
                throw new SessionTimeOutException();
            }
            // The server's current time zone index is handed to the grouping step so that buckets
            // follow local time rather than the raw stamps.
            int timeZoneIndex = TimeZoneImporter.GetCurrentTimeZone().Index;

            StatisticDataResult result = new StatisticDataResult();
            List<StatisticData2> statDataList = new List<StatisticData2>();

            //Get the list of ServerStatTypes
            ServerStatType[] serverStatTypes = new ServerStatType[statRequest.types.Length];
            // Each requested type is mapped by numeric enum value, so StatisticData2Type and
            // ServerStatType must keep matching values for the same statistic.
            for (int i = 0; i < statRequest.types.Length; i++)
            {
                serverStatTypes[i] = this.ConvertStatType(statRequest.types[i]);
            }

            //Read the stats from file
            ServerStatManagerFileReadItem[] fileReadItems = MailServer.statManager.ReadStats(serverStatTypes, statRequest.startDate, statRequest.endDate);

            // fileReadItems comes from statManager.ReadStats for the requested types and date
            // range, and each item becomes one StatisticData2 in the same order.
            List<DateTime> resultDates = new List<DateTime>();
            foreach (ServerStatManagerFileReadItem fileReadItem in fileReadItems)
            {
                StatisticData2 resultItem = new StatisticData2();
                resultItem.type = this.ConvertStatType(fileReadItem.type);

                // Gauge values are averaged within a step while counters are not, so the choice is
                // made per type before grouping.
                bool isStatAveraged = this.IsStatTypeAveraged(fileReadItem.type);

                // The date list is cleared before every call because GroupStatResultsByStep fills
                // it, so once the loop ends it holds only the dates from the last type grouped,
                // and it is empty when no items were read.
                resultDates.Clear();
                int[] groupedResults = MailServer.GroupStatResultsByStep(statRequest.startDate, fileReadItem.results, statRequest.step, timeZoneIndex, isStatAveraged, resultDates);
                resultItem.values = groupedResults;

                statDataList.Add(resultItem);
            }

            // The single date array is shared by all returned series, so each series is read
            // against the dates of the last grouping.
            result.resultDates = resultDates.ToArray();
            result.results = statDataList.ToArray();

            return result;
        }

        /// <summary>
        /// Determines if a stat item should be averaged when doing the aggregation from the raw count
        /// </summary>
        /// <param name="type">the server stat type</param>
        /// <returns>true if the values should be averaged (as with snapshots)</returns>
        private bool IsStatTypeAveraged(ServerStatType type)
        {
            // Marks snapshot readings (active connections, CPU, memory, process threads, spool
            // count) as averaged when several samples fall into one step, and marks event counts
            // such as messages, bandwidth, blocks and violations as not averaged.
            switch (type)
            {
                case ServerStatType.ActiveConnections:
                    return true;
                case ServerStatType.BlackListedConnections:
                    return false;
                case ServerStatType.ClamAv_ActiveConnections:
                    return true;
                case ServerStatType.ClamAv_FailedConnections:
                    return false;
                case ServerStatType.ClamAv_NewConnections:
                    return false;
                case ServerStatType.CPU:
                    return true;
                case ServerStatType.DosViolations:
                    return false;
                case ServerStatType.GreyListing_Blocked:
                    return false;
                case ServerStatType.GreyListing_Passed:
                    return false;
                case ServerStatType.GreyListing_Total:
                    return false;
                case ServerStatType.HarvestingViolations:
                    return false;
                case ServerStatType.Imap_ActiveConnections:
                    return true;
                case ServerStatType.Imap_BadCommands:
                    return false;
                case ServerStatType.Imap_Bandwidth:
                    return false;
                case ServerStatType.Imap_BlockedConnections:
                    return false;
                case ServerStatType.Imap_NewConnections:
                    return false;
                case ServerStatType.Imap_Terminations:
                    return false;
                case ServerStatType.InternalSpammerViolations:
                    return false;
                case ServerStatType.Memory:
                    return true;
                case ServerStatType.MessageDataReceived:
                    return false;
                case ServerStatType.MessageDataSent:
                    return false;
                case ServerStatType.MessagesIn:
                    return false;
                case ServerStatType.MessagesOut:
                    return false;
                case ServerStatType.NewConnections:
                    return false;
                case ServerStatType.Pop_ActiveConnections:
                    return true;
                case ServerStatType.Pop_BadCommands:
                    return false;
                case ServerStatType.Pop_Bandwidth:
                    return false;
                case ServerStatType.Pop_BlockedConnections:
                    return false;
                case ServerStatType.Pop_NewConnections:
                    return false;
                case ServerStatType.Pop_Terminations:
                    return false;
                case ServerStatType.Priority1_MessagesSent:
                case ServerStatType.Priority2_MessagesSent:
                case ServerStatType.Priority3_MessagesSent:
                case ServerStatType.Priority4_MessagesSent:
                case ServerStatType.Priority5_MessagesSent:
                case ServerStatType.Priority6_MessagesSent:
                case ServerStatType.Priority7_MessagesSent:
                case ServerStatType.Priority8_MessagesSent:
                case ServerStatType.Priority9_MessagesSent:
                case ServerStatType.Priority10_MessagesSent:
                    return false;
                case ServerStatType.Priority1_SmtpOutBandwidth:
                case ServerStatType.Priority2_SmtpOutBandwidth:
                case ServerStatType.Priority3_SmtpOutBandwidth:
                case ServerStatType.Priority4_SmtpOutBandwidth:
                case ServerStatType.Priority5_SmtpOutBandwidth:
                case ServerStatType.Priority6_SmtpOutBandwidth:
                case ServerStatType.Priority7_SmtpOutBandwidth:
                case ServerStatType.Priority8_SmtpOutBandwidth:
                case ServerStatType.Priority9_SmtpOutBandwidth:
                case ServerStatType.Priority10_SmtpOutBandwidth:
                    return false;
                case ServerStatType.ProcessThreads:
                    return true;
                case ServerStatType.SmtpIn_ActiveConnections:
                    return true;
                case ServerStatType.SmtpIn_BadCommands:
                    return false;
                case ServerStatType.SmtpIn_Bandwidth:
                    return false;
                case ServerStatType.SmtpIn_BlockedConnections:
                    return false;
                case ServerStatType.SmtpIn_NewConnections:
                    return false;
                case ServerStatType.SmtpIn_Terminations:
                    return false;
                case ServerStatType.SmtpOut_ActiveConnections:
                    return true;
                case ServerStatType.SmtpOut_Bandwidth:
                    return false;
                case ServerStatType.SpamIn_Total:
                    return false;
                case ServerStatType.SmtpOut_FailedConnections:
                    return false;
                case ServerStatType.SmtpOut_NewConnections:
                    return false;
                case ServerStatType.SmtpOut_Terminations:
                    return false;
                case ServerStatType.SpamAssassin_ActiveConnections:
                    return true;
                case ServerStatType.SpamAssassin_FailedConnections:
                    return false;
                case ServerStatType.SpamAssassin_NewConnections:
                    return false;
                case ServerStatType.SpamIn_High:
                    return false;
                case ServerStatType.SpamIn_Low:
                    return false;
                case ServerStatType.SpamIn_Medium:
                    return false;
                case ServerStatType.SpamOut_Blocked:
                    return false;
                case ServerStatType.SpoolCount:
                    return true;
                case ServerStatType.ThrottledConnections_BouncesReceived:
                    return false;
                case ServerStatType.ThrottledMessages_MessagesSent:
                    return false;
                case ServerStatType.ThrottledMessages_SmtpOutBandwidth:
                    return false;
                case ServerStatType.ThrottleViolations_BouncesReceived:
                    return false;
                case ServerStatType.ThrottleViolations_MessagesSent:
                    return false;
                case ServerStatType.ThrottleViolations_SmtpOutBandwidth:
                    return false;
                case ServerStatType.VirusCount:
                    return false;
                case ServerStatType.WhiteListedConnections:
                    return false;
                // Any type not listed, including ones added to the enum later, is treated as
                // averaged; add new counter types here explicitly or their per-step values will be
                // averaged.
                default:
                        return true;
            }
        }

        /// <summary>
        /// Gets current statistics from the server to use in System Condition
        /// alert and rule processing
        /// </summary>
        /// <param name="sessionStr"></param>
        /// <returns></returns>
        public CurrentStatistics GetCurrentStatistics(string sessionStr)
        {
            if (!RemoteSecurity.IsSessionValid(sessionStr))
            {
                throw new SessionTimeOutException();
            }
            // The thread, CPU, memory, spool and blocked-IP figures are copied from
            // MailServer.serverStats as they stand at the moment of the call.
            CurrentStatistics stats = new CurrentStatistics();
            stats.cpu = MailServer.serverStats.cpu;
            stats.memory = MailServer.serverStats.memory;
            stats.smtpThreads = MailServer.serverStats.smtpThreads;
            stats.popThreads = MailServer.serverStats.popThreads;
            stats.imapThreads = MailServer.serverStats.imapThreads;
            stats.deliveryThreads = MailServer.serverStats.deliveryThreads;
            stats.popRetrievalThreads = MailServer.serverStats.popRetrievalThreads;
            stats.spoolCount = MailServer.serverStats.spoolCount;
            stats.onlineUsers = MailServer.serverStats.onlineUsers;
            stats.blockedSMTPIP = MailServer.serverStats.blockedSMTPIP;
            stats.blockedPOPIP = MailServer.serverStats.blockedPOPIP;
            stats.blockedIMAPIP = MailServer.serverStats.blockedIMAPIP;
            // Get(1) asks for the single most recent sample, and the DNS cache figures come from
            // its first element, so they describe the latest sample only.
            ServerStatData[] data = MailServer.sst.Get(1);
            stats.dnsCacheHits = data[0].totalDnsCacheHits;
            stats.dnsCacheMisses = data[0].totalDnsCacheMisses;
            stats.dnsCacheTotalItems = data[0].itemsInDnsCache;
            // Total system memory comes from the static ServerStatData2 property rather than from
            // the sample.
            stats.totalSystemMemory = ServerStatData2.TotalSystemMemory;

            return stats;
        }

        /// <summary>
        /// Gets MessageTrafficStatistics from the server to use in MessageTraffic strings.
        /// </summary>
        /// <param name="sessionStr"></param>
        /// <returns></returns>
        public MessageTrafficStatistics GetMessageTrafficStatistics(string sessionStr)
        {
            if (!RemoteSecurity.IsSessionValid(sessionStr))
            {
                throw new SessionTimeOutException();
            }
            MessageTrafficStatistics msgStats = new MessageTrafficStatistics();
            // The service start time is returned so a client can label the since-start counters.
            msgStats.lastServiceStart = MailServer.lastStartTime;

            // get bulk of stats
            ServerStatData[] data5mins = MailServer.sst.Get(50);
            // The sample counts follow the ten-per-minute rule: 50 samples are five minutes, 600
            // are one hour, and 14,400 are 24 hours; the windows overlap, so every later window
            // includes the earlier ones.
            ServerStatData[] data1Hr = MailServer.sst.Get(600);
            ServerStatData[] data24Hr = MailServer.sst.Get(14400);

            // Total everything
            ServerStatData data5Mins = SumServerStats(data5mins);
            // Each window is reduced to one ServerStatData whose fields are the totals over that
            // window, and the window fields below read those totals.
            ServerStatData data1hr = SumServerStats(data1Hr);
            ServerStatData data24hr = SumServerStats(data24Hr);

            // Outgoing Spam blocked
            msgStats.outgoing_Last5Minutes = (uint)data5Mins.outgoingBlocked;
            // Window totals are cast to uint while the since-start figures are cast to ulong; the
            // since-start values come from running counters, not from the sample buffers.
            msgStats.outgoing_LastHour = (uint)data1hr.outgoingBlocked;
            msgStats.outgoing_Last24Hours = (uint)data24hr.outgoingBlocked;
            msgStats.outgoing_SinceLastStart = (ulong)MailServer.OutgoingSpamCountSinceStart;

            // Incoming Spam Blocked (still in SmtpServer...)
            msgStats.incoming_Last5Minutes = (uint)data5Mins.incomingBlocked;
            msgStats.incoming_LastHour = (uint)data1hr.incomingBlocked;
            msgStats.incoming_Last24Hours = (uint)data24hr.incomingBlocked;
            // Incoming spam blocked since start is read from the SMTP server's connection counter
            // rather than from a MailServer total.
            msgStats.incoming_SinceLastStart = (ulong)MailServer.smtpServer.SpamBlockedConnectionCount;


            // GreyListing Blocked
            msgStats.greylistingBlocked_Last5Minutes = (uint)data5Mins.greylistingBlocked;
            msgStats.greylistingBlocked_LastHour = (uint)data1hr.greylistingBlocked;
            msgStats.greylistingBlocked_Last24Hours = (uint)data24hr.greylistingBlocked;
            // The greylisting since-start totals also come from counters on the SMTP server
            // object.
            msgStats.greylistingBlocked_SinceLastStart = (ulong)MailServer.smtpServer.GreyListBlockedConnectionCount;

            // GreyListing Allowed
            msgStats.greylistingAllowed_Last5Minutes = (uint)data5Mins.greylistingAllowed;
            msgStats.greylistingAllowed_LastHour = (uint)data1hr.greylistingAllowed;
            msgStats.greylistingAllowed_Last24Hours = (uint)data24hr.greylistingAllowed;
            msgStats.greylistingAllowed_SinceLastStart = (ulong)MailServer.smtpServer.GreyListAllowedConnectionCount;
            

            // Spam Counts
            msgStats.spamCount_Last5Minutes = (uint)data5Mins.spamTotalCount;
            msgStats.spamCount_LastHour = (uint)data1hr.spamTotalCount;
            msgStats.spamCount_Last24Hours = (uint)data24hr.spamTotalCount;
            // The spam and virus since-start figures are MailServer totals that are kept
            // separately from the sample buffers, so they can exceed the 24-hour figures.
            msgStats.spamCount_SinceLastStart = (ulong)MailServer.SpamCountSinceStart;
            
            // Spam Low Counts
            msgStats.spamLowCount_Last5Minutes = (uint)data5Mins.spamLowCount;
            msgStats.spamLowCount_LastHour = (uint)data1hr.spamLowCount;
            msgStats.spamLowCount_Last24Hours = (uint)data24hr.spamLowCount;
            msgStats.spamLowCount_SinceLastStart = (ulong)MailServer.SpamLowCountSinceStart;

            // Spam Med Counts
            msgStats.spamMedCount_Last5Minutes = (uint)data5Mins.spamMedCount;
            msgStats.spamMedCount_LastHour = (uint)data1hr.spamMedCount;
            msgStats.spamMedCount_Last24Hours = (uint)data24hr.spamMedCount;
            msgStats.spamMedCount_SinceLastStart = (ulong)MailServer.SpamMedCountSinceStart;

            // Spam High Counts
            msgStats.spamHighCount_Last5Minutes = (uint)data5Mins.spamHighCount;
            msgStats.spamHighCount_LastHour = (uint)data1hr.spamHighCount;
            msgStats.spamHighCount_Last24Hours = (uint)data24hr.spamHighCount;
            msgStats.spamHighCount_SinceLastStart = (ulong)MailServer.SpamHighCountSinceStart;

            // Viruses Removed
            msgStats.virusCount_Last5Minutes = (uint)data5Mins.virusCount;
            msgStats.virusCount_LastHour = (uint)data1hr.virusCount;
            msgStats.virusCount_Last24Hours = (uint)data24hr.virusCount;
            msgStats.virusCount_SinceLastStart = (ulong)MailServer.VirusCountSinceStart;

            // Delivered Messages
            msgStats.deliveryCount_Last5Minutes = (uint)data5Mins.deliveryCount;
            msgStats.deliveryCount_LastHour = (uint)data1hr.deliveryCount;
            msgStats.deliveryCount_Last24Hours = (uint)data24hr.deliveryCount;
            msgStats.deliveryCount_SinceLastStart = (ulong)MailServer.DeliveryCountSinceStart;

            // Delivered Remotely
            msgStats.remoteDeliveryCount_Last5Minutes = (uint)data5Mins.remoteDeliveryCount;
            msgStats.remoteDeliveryCount_LastHour = (uint)data1hr.remoteDeliveryCount;
            msgStats.remoteDeliveryCount_Last24Hours = (uint)data24hr.remoteDeliveryCount;
            // Remote and local delivery since-start totals are read from the delivery server's own
            // counters.
            msgStats.remoteDeliveryCount_SinceLastStart = (ulong)MailServer.deliveryServer.RemoteDeliveryCount;
            
            // Delivered Locally
            msgStats.localDeliveryCount_Last5Minutes = (uint)data5Mins.localDeliveryCount;
            msgStats.localDeliveryCount_LastHour = (uint)data1hr.localDeliveryCount;
            msgStats.localDeliveryCount_Last24Hours = (uint)data24hr.localDeliveryCount;
            msgStats.localDeliveryCount_SinceLastStart = (ulong)MailServer.deliveryServer.LocalDeliveryCount;

            return msgStats;
        }

        private ServerStatData SumServerStats(ServerStatData[] statsToSum)
        {
            // Starts from a new ServerStatData and adds the twelve counters listed; any other
            // field of the sum stays at its default, and an empty input yields all-zero totals.
            ServerStatData sum = new ServerStatData();
            foreach (ServerStatData tmpStat in statsToSum)
            {
                sum.deliveryCount += tmpStat.deliveryCount;
                sum.spamLowCount += tmpStat.spamLowCount;
                sum.spamMedCount += tmpStat.spamMedCount;
                sum.spamHighCount += tmpStat.spamHighCount;
                sum.spamTotalCount += tmpStat.spamTotalCount;
                sum.virusCount += tmpStat.virusCount;
                sum.outgoingBlocked += tmpStat.outgoingBlocked;
                sum.incomingBlocked += tmpStat.incomingBlocked;
                sum.greylistingAllowed += tmpStat.greylistingAllowed;
                sum.greylistingBlocked += tmpStat.greylistingBlocked;
                sum.localDeliveryCount += tmpStat.localDeliveryCount;
                sum.remoteDeliveryCount += tmpStat.remoteDeliveryCount;
            }
            return sum;
        }

        private StatisticData2Type ConvertStatType(ServerStatType srcType)
        {
            // The conversion is a plain cast on the underlying enum value, with no range check, so
            // a value one enum has and the other lacks passes through unnamed.
            return (StatisticData2Type)srcType;
        }

        private ServerStatType ConvertStatType(StatisticData2Type srcType)
        {
            return (ServerStatType)srcType;
        }

        /// <summary>
        /// Create object for API to use
        /// </summary>
        private ServerStatInfoGroup CreateServerStatInfoGroup(ServerStatData[] data, DeliveryStatData[] virusData, DateTime LastServerStart)
        {
            // Builds the dashboard view from the two bulk buffers; both arrays are indexed from
            // their ends, so each must hold at least one sample or indexing at Length - 1 fails.
            ServerStatInfoGroup statInfo = new ServerStatInfoGroup();

            statInfo.LastServiceStart = LastServerStart;

            // Uptime is measured against DateTime.Now, so lastStartTime is expected to be recorded
            // in local time.
            TimeSpan uptime = DateTime.Now - LastServerStart;


            // The newest sample is the last element, and it becomes the current snapshot.
            statInfo.CurrentStats = GetInfoFromData(data[data.Length - 1]);
            // A window's average is filled only once the server has been up for that whole window;
            // otherwise the field keeps its default.
            if (uptime.TotalMinutes >= 5)
            {
                statInfo.StatAvgLast5Min = GetAverage(data, 5);
            }
            if (uptime.TotalHours >= 1)
            {
                statInfo.StatAvgLastHour = GetAverage(data, 60);
            }
            if (uptime.TotalHours >= 24)
            {
                statInfo.StatAvgLastDay = GetAverage(data, 24 * 60);
            }
            // The since-start average covers the whole uptime in minutes: at 3 hours it uses 180
            // minutes, or 1,800 samples; at 3 days, 4,320 minutes asks for 43,200 samples, which
            // GetAverage clamps to the 14,400 available, so it then equals the one-day figure.
            // Under one minute of uptime the cast gives 0 and GetAverage returns null.
            statInfo.StatAvgSinceUp = GetAverage(data, (int)uptime.TotalMinutes);

            // The delivery buffer goes through the same current-snapshot and windowing steps,
            // though its GetAverage overload returns totals rather than means.
            statInfo.DeliveryCurrentStats = GetInfoFromData(virusData[virusData.Length - 1]);
            if (uptime.TotalMinutes >= 5)
            {
                statInfo.DeliveryStatAvgLast5Min = GetAverage(virusData, 5);
            }
            if (uptime.TotalHours >= 1)
            {
                statInfo.DeliveryStatAvgLastHour = GetAverage(virusData, 60);
            }
            if (uptime.TotalHours >= 24)
            {
                statInfo.DeliveryStatAvgLastDay = GetAverage(virusData, 24 * 60);
            }
            statInfo.DeliveryStatAvgSinceUp = GetAverage(virusData, (int)uptime.TotalMinutes);

            // The virus count comes straight from MailServer's stored value, not from the sample
            // buffers.
            statInfo.virusesRemoved = (ulong)MailServer.lastVirusCount;

            // Capacity 6 * 24 = 144 is the bucket limit: 144 ten-minute buckets cover 24 hours.
            ArrayList statsLast10Minutes = new ArrayList(6 * 24);

            ServerStatInfo infoAvg = new ServerStatInfo();
            int cnt = 0;
            // Walks from the newest sample backwards and stops after 144 buckets, so at most
            // 14,400 samples are read.
            for (int i = data.Length - 1; i >= 0 && statsLast10Minutes.Count < 6 * 24; i--)
            {
                cnt++;
                infoAvg.DeliveryCount += data[i].deliveryCount;
                infoAvg.ImapThreadCount += data[i].imapThreadCount;
                infoAvg.LDAP_ThreadCount += data[i].ldapThreadCount;
                infoAvg.PopThreadCount += data[i].popThreadCount;
                infoAvg.PopRetThreadCount += data[i].popRetThreadCount;
                infoAvg.RelayThreadCount += data[i].relayThreadCount;
                infoAvg.SmtpThreadCount += data[i].smtpThreadCount;
                infoAvg.SpoolMessageCount += data[i].spoolMessageCount;
                infoAvg.SpamLowCount += data[i].spamLowCount;
                infoAvg.SpamMediumCount += data[i].spamMedCount;
                infoAvg.SpamHighCount += data[i].spamHighCount;
                infoAvg.SpamCount += data[i].spamTotalCount;

                // 10 * 10 = 100 samples, which is ten minutes at ten samples per minute, close one
                // bucket; each field is divided by the count using integer division.
                if (cnt == 10 * 10)
                {
                    infoAvg.DeliveryCount = infoAvg.DeliveryCount / cnt;
                    infoAvg.ImapThreadCount = infoAvg.ImapThreadCount / cnt;
                    infoAvg.LDAP_ThreadCount = infoAvg.LDAP_ThreadCount / cnt;
                    infoAvg.PopThreadCount = infoAvg.PopThreadCount / cnt;
                    infoAvg.PopRetThreadCount = infoAvg.PopRetThreadCount / cnt;
                    infoAvg.RelayThreadCount = infoAvg.RelayThreadCount / cnt;
                    infoAvg.SmtpThreadCount = infoAvg.SmtpThreadCount / cnt;
                    infoAvg.SpoolMessageCount = infoAvg.SpoolMessageCount / cnt;

                    infoAvg.SpamLowCount = infoAvg.SpamLowCount / cnt;
                    infoAvg.SpamMediumCount = infoAvg.SpamMediumCount / cnt;
                    infoAvg.SpamHighCount = infoAvg.SpamHighCount / cnt;
                    infoAvg.SpamCount = infoAvg.SpamCount / cnt;

                    // The counter is reset and a fresh ServerStatInfo is started, so the bucket
                    // just added is never modified again.
                    cnt = 0;
                    statsLast10Minutes.Add(infoAvg);
                    infoAvg = new ServerStatInfo();
                }
            }
            // Leftover samples at the oldest end form a partial bucket averaged over their own
            // count; with 250 samples there are two full buckets and a third built from 50
            // samples.
            if (cnt > 0)
            {
                infoAvg.DeliveryCount = infoAvg.DeliveryCount / cnt;
                infoAvg.ImapThreadCount = infoAvg.ImapThreadCount / cnt;
                infoAvg.LDAP_ThreadCount = infoAvg.LDAP_ThreadCount / cnt;
                infoAvg.PopThreadCount = infoAvg.PopThreadCount / cnt;
                infoAvg.PopRetThreadCount = infoAvg.PopRetThreadCount / cnt;
                infoAvg.RelayThreadCount = infoAvg.RelayThreadCount / cnt;
                infoAvg.SmtpThreadCount = infoAvg.SmtpThreadCount / cnt;
                infoAvg.SpoolMessageCount = infoAvg.SpoolMessageCount / cnt;

                infoAvg.SpamLowCount = infoAvg.SpamLowCount / cnt;
                infoAvg.SpamMediumCount = infoAvg.SpamMediumCount / cnt;
                infoAvg.SpamHighCount = infoAvg.SpamHighCount / cnt;
                infoAvg.SpamCount = infoAvg.SpamCount / cnt;

                statsLast10Minutes.Add(infoAvg);
            }
            // The buckets were collected newest first, so reversing puts them in oldest-to-newest
            // order, with the partial bucket first.
            statsLast10Minutes.Reverse();
            statInfo.DataEvery10Minutes = (ServerStatInfo[])statsLast10Minutes.ToArray(typeof(ServerStatInfo));

            return statInfo;
        }

        /// <summary>
        /// Gets stat info from data
        /// </summary>
        /// <param name="data">data to gather info from</param>
        /// <returns>a stat info object</returns>
        private ServerStatInfo GetInfoFromData(ServerStatData data)
        {
            // Copies only the thread counts, spool count and delivery count; the spam fields of
            // ServerStatInfo are left at their defaults in the current snapshot.
            ServerStatInfo info = new ServerStatInfo();
            info.ImapThreadCount = data.imapThreadCount;
            info.PopThreadCount = data.popThreadCount;
            info.PopRetThreadCount = data.popRetThreadCount;
            info.RelayThreadCount = data.relayThreadCount;
            info.SmtpThreadCount = data.smtpThreadCount;
            info.LDAP_ThreadCount = data.ldapThreadCount;
            info.SpoolMessageCount = data.spoolMessageCount;
            info.DeliveryCount = data.deliveryCount;

            return info;
        }

        /// <summary>
        /// gets the average stats for given minutes
        /// </summary>
        /// <param name="data"></param>
        /// <returns></returns>
        private ServerStatInfo GetAverage(ServerStatData[] data, int minutes)
        {
            // Ten samples make one minute, so 5 minutes asks for 50 samples; the count is clamped
            // to what the buffer holds, so a short buffer yields the average of everything it
            // contains.
            int sampleCnt = minutes * 10;
            if (sampleCnt > data.Length)
            {
                sampleCnt = data.Length;
            }

            // A window of zero or fewer minutes returns null, which callers keep as a missing
            // average.
            if (data.Length < sampleCnt || minutes <= 0)
            {
                return null;
            }

            ServerStatInfo info = new ServerStatInfo();
            // Sums the newest sampleCnt samples, counting down from the last index.
            for (int i = data.Length - 1; i >= data.Length - sampleCnt; i--)
            {
                info.ImapThreadCount += data[i].imapThreadCount;
                info.PopThreadCount += data[i].popThreadCount;
                info.PopRetThreadCount += data[i].popRetThreadCount;
                info.RelayThreadCount += data[i].relayThreadCount;
                info.SmtpThreadCount += data[i].smtpThreadCount;
                info.LDAP_ThreadCount += data[i].ldapThreadCount;
                info.SpoolMessageCount += data[i].spoolMessageCount;
                info.DeliveryCount += data[i].deliveryCount;
            }

            // Integer division truncates, so a sum of 25 threads over 10 samples gives 2; the spam
            // fields are neither summed nor averaged here.
            info.ImapThreadCount /= sampleCnt;
            info.PopThreadCount /= sampleCnt;
            info.PopRetThreadCount /= sampleCnt;
            info.RelayThreadCount /= sampleCnt;
            info.SmtpThreadCount /= sampleCnt;
            info.SpoolMessageCount /= sampleCnt;
            info.LDAP_ThreadCount /= sampleCnt;
            info.DeliveryCount /= sampleCnt;

            return info;
        }

        /// <summary>
        /// Gets stat info from data
        /// </summary>
        /// <param name="data">data to gather info from</param>
        /// <returns>a stat info object</returns>
        private DeliveryStatInfo GetInfoFromData(DeliveryStatData data)
        {
            // Only the delivery and virus counts are carried into the delivery snapshot.
            DeliveryStatInfo info = new DeliveryStatInfo();
            info.DeliveryCount = data.deliveryCount;
            info.VirusCount = data.virusCount;

            return info;
        }

        /// <summary>
        /// gets the summed stats for given minutes
        /// </summary>
        /// <param name="data"></param>
        /// <returns></returns>
        private DeliveryStatInfo GetAverage(DeliveryStatData[] data, int minutes)
        {
            // Uses the same ten-samples-per-minute window and clamping as the server overload,
            // with null for a window of zero or fewer minutes.
            int sampleCnt = minutes * 10;
            if (sampleCnt > data.Length)
            {
                sampleCnt = data.Length;
            }

            if (data.Length < sampleCnt || minutes <= 0)
            {
                return null;
            }

            DeliveryStatInfo info = new DeliveryStatInfo();
            // The delivery and virus counts of the window are added up and never divided, so this
            // overload returns totals for the window rather than means.
            for (int i = data.Length - 1; i >= data.Length - sampleCnt; i--)
            {
                info.DeliveryCount += data[i].deliveryCount;
                info.VirusCount += data[i].virusCount;
            }

            return info;
        }

    }
}
