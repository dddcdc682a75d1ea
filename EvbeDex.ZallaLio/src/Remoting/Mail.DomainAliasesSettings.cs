/*
 * Exposes LDAP group, Active Directory user, domain alias and per-domain settings operations to
 * remote callers. Every public method first validates the caller's session string with
 * RemoteSecurity and throws SessionTimeOutException before doing any work. The LDAP methods reach
 * the mail store through Mailman.Get(), while the alias and settings methods use the mailman
 * field. GetDomainSettings copies a stored domain's settings into a DomainSettingsData snapshot,
 * converting nested MailStore types to their remoting counterparts. SetDomainSettings does the
 * reverse: it overwrites the stored settings, rebuilds the spam filter list, saves the domain,
 * then registers new listening endpoints and refreshes the list command hash when the network
 * values changed.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using EvbeDex.Common;
using EvbeDex.Events;
using EvbeDex.Licensing;
using EvbeDex.ZallaLio.MailStore;
using EvbeDex.Standards;


namespace EvbeDex.ZallaLio.Remoting
{
    public partial class Mail : MarshalByRefObject, IMail
    {
        #region LDAP Groups
        /// <summary>
        /// Removes an LDAP group by its ID through the configuration returned from Mailman.Get();
        /// the ID is passed on without any check here.
        /// </summary>
        public void LDAP_DeleteGroup(string sessionStr, string groupID)
        {
            // The session check comes first so an expired or unknown session never reaches the
            // LDAP configuration.
            if (RemoteSecurity.IsSessionValid(sessionStr) == false)
                throw new SessionTimeOutException();
            Mailman.Get().LDAP_Config.RemoveGroup(groupID);
        }

        /// <summary>
        /// Looks a group up by name, whereas LDAP_DeleteGroup works by ID, so a caller cannot
        /// assume the two identifiers are interchangeable.
        /// </summary>
        public bool LDAP_DoesGroupExist(string sessionStr, string name)
        {
            if (RemoteSecurity.IsSessionValid(sessionStr) == false)
                throw new SessionTimeOutException();
            return Mailman.Get().LDAP_Config.Exists(name);
        }
        #endregion

        /// <summary>
        /// Reads users for the given fully qualified domain from a new UserDirectory and converts
        /// each ContactInfo into the remoting ContactData type; handleErrors is forwarded unchanged
        /// to GetUsers.
        /// </summary>
        public ContactData[] GetActiveDirectoryUsers(string sessionStr, string fqdn, bool handleErrors)
        {
            if (RemoteSecurity.IsSessionValid(sessionStr) == false)
                throw new SessionTimeOutException();
            UserDirectory dir = new UserDirectory();
            ContactInfo[] conts = dir.GetUsers(fqdn, handleErrors);
            // Converted contacts are gathered in input order; when GetUsers returns an empty array
            // the result is an empty ContactData array.
            ArrayList arrRet = new ArrayList();
            foreach (ContactInfo cont in conts)
                arrRet.Add(ObjectTranslator.ToContactData(cont));
            // ToArray with typeof(ContactData) builds an array whose element type is ContactData,
            // so the as-cast yields that array rather than null.
            return (arrRet.ToArray(typeof(ContactData))) as ContactData[];
        }

        /// <summary>
        /// Returns the aliases of one domain, converting each stored DomainAlias into a
        /// DomainAliasData built from its alias name and owning domain name, in the order the mail
        /// store returns them.
        /// </summary>
        public DomainAliasData[] GetDomainAliases(string sessionStr, string domainName)
        {
            if (RemoteSecurity.IsSessionValid(sessionStr) == false)
                throw new SessionTimeOutException();
            DomainAlias[] aliases = mailman.GetDomainAliases(domainName);
            // The result is sized from the lookup, so a domain without aliases gives an empty
            // array.
            DomainAliasData[] retVal = new DomainAliasData[aliases.Length];

            for (int i = 0; i < aliases.Length; i++)
            {
                retVal[i] = new DomainAliasData(aliases[i].name, aliases[i].domainName);
            }

            return retVal;
        }

        /// <summary>
        /// Same conversion as the overload above, but the aliases come from the mail store's
        /// parameterless GetDomainAliases call instead of a per-domain lookup.
        /// </summary>
        public DomainAliasData[] GetDomainAliases(string sessionStr)
        {
            if (RemoteSecurity.IsSessionValid(sessionStr) == false)
                throw new SessionTimeOutException();
            DomainAlias[] aliases = mailman.GetDomainAliases();
            DomainAliasData[] retVal = new DomainAliasData[aliases.Length];

            for (int i = 0; i < aliases.Length; i++)
            {
                retVal[i] = new DomainAliasData(aliases[i].name, aliases[i].domainName);
            }

            return retVal;
        }

        /// <summary>
        /// Add a domain alias for an existing domain.
        /// </summary>
        /// <param name="sessionStr">Session id.</param>
        /// <param name="aliasName">The alias name to use.
        /// This will have the domain name appended to it.</param>
        /// <param name="domainName">Name of the domain to add the
        /// alias to.</param>
        /// <param name="checkMX">False to not check the MX records of the domain, true to check.</param>
        public void AddDomainAlias(string sessionStr, string aliasName, string domainName, bool checkMX)
        {
            // Filled by the out parameter of GetDomain and needed for the alias limit below.
            EvbeDex.ZallaLio.MailStore.Domain domain;

            if (RemoteSecurity.IsSessionValid(sessionStr) == false)
                throw new SessionTimeOutException();

            // The domain must exist before its limit can be read; an unknown domain name stops
            // here with a plain Exception.
            if (mailman.GetDomain(domainName, out domain) == false)
                throw new Exception("Domain does not exist");

            // Counts the domain's current aliases so the limit check can compare against them.
            DomainAlias[] aliases = mailman.GetDomainAliases(domainName);
            // A maxDomainAliases of 0 means no limit; otherwise the current count must be below
            // the limit. For example, with a limit of 3 and 3 existing aliases the call throws,
            // while with 2 existing aliases it goes on.
            if (domain.settings.maxDomainAliases != 0 && aliases.Length >= domain.settings.maxDomainAliases)
            {
                throw new DomainLimitExceededException();
            }
            // The MX lookup runs only when checkMX is true, because the && short-circuits; it
            // checks the alias name, not the target domain.
            if (checkMX && ConfirmMXRecordsForDomainAlias(aliasName) == false)
            {
                throw new Exception("The mx record for this domain does not match the ip addresses available on the host machine.");
            }

            // AddDomainAlias returning false is reported as the alias name already being taken;
            // the limit and MX checks above have already passed by then.
            if (mailman.AddDomainAlias(aliasName, domainName) == false)
                throw new Exception(String.Format("The domain name '{0}' is already taken.", aliasName));
        }

        /// <summary>
        /// Deletion is keyed only by alias name; no domain name is needed or checked here.
        /// </summary>
        public void DeleteDomainAlias(string sessionStr, string aliasName)
        {
            if (RemoteSecurity.IsSessionValid(sessionStr) == false)
                throw new SessionTimeOutException();

            mailman.DeleteDomainAlias(aliasName);
        }

        /// <summary>
        /// Builds a detached snapshot of one domain's settings in remoting types, field by field,
        /// so the caller never receives the stored settings object itself.
        /// </summary>
        public DomainSettingsData GetDomainSettings(string sessionStr, string domainName)
        {
            if (RemoteSecurity.IsSessionValid(sessionStr) == false)
                throw new SessionTimeOutException();

            // Collects the spam checks further down; created up front but first used after the
            // spam level actions are copied.
            ArrayList arrayList = new ArrayList();
            DomainSettingsData retVal = new DomainSettingsData();
            EvbeDex.ZallaLio.MailStore.Domain dom = null;

            // An unknown domain raises a plain Exception before anything is copied.
            if (mailman.GetDomain(domainName, out dom) == false)
                throw new Exception("Domain does not exist.");

            // Most values are copied one to one; a few carry different names on each side, such as
            // requireSmtpAuthentication from isSmtpAuthRequired and LDAP_Port from ldapPort.
            retVal.autoCleanOverrideActive = dom.settings.autoCleanOverrideActive;
            retVal.allowSkinSettingForUsers = dom.settings.allowSkinSettingForUsers;
            retVal.defaultSkin = dom.settings.defaultSkin;
            retVal.isEnabled = dom.settings.isEnabled;
            retVal.maxMailboxSize = dom.settings.maxMailboxSize;
            retVal.maxMessages = dom.settings.maxMessages;
            retVal.maxMessageSize = dom.settings.maxMessageSize;
            retVal.maxRecipients = dom.settings.maxRecipients;
            retVal.maxSize = dom.settings.maxSize;
            retVal.maxUsers = dom.settings.maxUsers;
            retVal.maxAliases = dom.settings.maxAliases;
            retVal.maxLists = dom.settings.maxLists;
            retVal.maxDomainAliases = dom.settings.maxDomainAliases;
            retVal.maxPopRetrievalAccounts = dom.settings.maxPopRetrievalAccounts;
            retVal.maxMessagesPerHourEnabled = dom.settings.maxMessagesPerHourEnabled;
            retVal.maxMessagesPerHour = dom.settings.maxMessagesPerHour;
            retVal.maxSmtpOutBandwidthPerHourEnabled = dom.settings.maxSmtpOutBandwidthPerHourEnabled;
            retVal.maxSmtpOutBandwidthPerHour = dom.settings.maxSmtpOutBandwidthPerHour;
            retVal.maxBouncesReceivedPerHourEnabled = dom.settings.maxBouncesReceivedPerHourEnabled;
            retVal.maxBouncesReceivedPerHour = dom.settings.maxBouncesReceivedPerHour;
            retVal.messagePriority = dom.settings.messagePriority;
            retVal.messagePriorityEnabled = dom.settings.messagePriorityEnabled;
            retVal.messagePriority_AutoResponderPriority = dom.settings.messagePriority_AutoResponderPriority;
            retVal.messagePriority_AutoResponderPriorityEnabled = dom.settings.messagePriority_AutoResponderPriorityEnabled;
            retVal.messagePriority_BouncePriority = dom.settings.messagePriority_BouncePriority;
            retVal.messagePriority_BouncePriorityEnabled = dom.settings.messagePriority_BouncePriorityEnabled;
            retVal.messagePriority_EmailReportPriority = dom.settings.messagePriority_EmailReportPriority;
            retVal.messagePriority_EmailReportPriorityEnabled = dom.settings.messagePriority_EmailReportPriorityEnabled;
            retVal.messagePriority_EventEmailPriority = dom.settings.messagePriority_EventEmailPriority;
            retVal.messagePriority_EventEmailPriorityEnabled = dom.settings.messagePriority_EventEmailPriorityEnabled;
            retVal.messagePriority_FirstRetryPriority = dom.settings.messagePriority_FirstRetryPriority;
            retVal.messagePriority_FirstRetryPriorityEnabled = dom.settings.messagePriority_FirstRetryPriorityEnabled;
            retVal.messagePriority_MailingListPriority = dom.settings.messagePriority_MailingListPriority;
            retVal.messagePriority_MailingListPriorityEnabled = dom.settings.messagePriority_MailingListPriorityEnabled;
            retVal.messagePriority_SecondRetryPriority = dom.settings.messagePriority_SecondRetryPriority;
            retVal.messagePriority_SecondRetryPriorityEnabled = dom.settings.messagePriority_SecondRetryPriorityEnabled;
            retVal.messagePriority_SizeThreshold = dom.settings.messagePriority_SizeThreshold;
            retVal.messagePriority_SizeThresholdEnabled = dom.settings.messagePriority_SizeThresholdEnabled;
            retVal.messagePriority_SizeThresholdPriority = dom.settings.messagePriority_SizeThresholdPriority;
            retVal.showDomainAliasMenu = dom.settings.showDomainAliasMenu;
            retVal.showContentFilteringMenu = dom.settings.showContentFilteringMenu;
            retVal.showSpamMenu = dom.settings.showSpamMenu;
            retVal.showUserReports = dom.settings.showUserReports;
            retVal.showDomainReports = dom.settings.showDomainReports;
            retVal.enableEmailReports = dom.settings.enableEmailReports;
            retVal.enableDomainKeySigning = dom.settings.enableDomainKeySigning;
            retVal.enableDomainKeySigning_DA = dom.settings.enableDomainKeySigning_DA;
            // Domain key settings go through GetDKDomainInfo, the same helper name
            // SetDomainSettings uses for the reverse direction.
            retVal.domainKeysSettings = GetDKDomainInfo(dom.settings.domainKeysSettings);
            retVal.showListMenu = dom.settings.showListMenu;
            retVal.showCalendar = dom.settings.showCalendar;
            retVal.showContacts = dom.settings.showContacts;
            retVal.showNotes = dom.settings.showNotes;
            retVal.syncML = dom.settings.syncML;
            retVal.showTasks = dom.settings.showTasks;
            // The restriction level is converted with GetCaRemotingLevel; SetDomainSettings uses
            // GetCaMailStoreLevel to go back.
            retVal.caRestrictionLevel = GetCaRemotingLevel(dom.settings.caRestrictionLevel);
            retVal.enablePopRetrieval = dom.settings.enablePopRetrieval;
            retVal.serverIP = dom.settings.serverIP;
            retVal.smtpPort = dom.settings.smtpPort;
            retVal.altSmtpPort = dom.settings.altSmtpPort;
            retVal.popPort = dom.settings.popPort;
            retVal.imapPort = dom.settings.imapPort;
            retVal.catchAll = dom.settings.catchAll;
            retVal.listCommandAddress = dom.settings.listCommandAddress;
            // Renamed field: the remoting side calls it requireSmtpAuthentication, the store calls
            // it isSmtpAuthRequired.
            retVal.requireSmtpAuthentication = dom.settings.isSmtpAuthRequired;
            retVal.altSmtpPortEnabled = dom.settings.altSmtpPortEnabled;
            retVal.bypassForwardBlackList = dom.settings.bypassForwardBlackList;
            retVal.allowUnlimitedAutoResponders = dom.settings.allowUnlimitedAutoResponders;
            retVal.bypassGreyListing = dom.settings.bypassGreyListing;
            retVal.domainUrl = dom.settings.domainUrl;
            retVal.redirectOnLogout = dom.settings.redirectOnLogout;
            retVal.overrideRedirect = dom.settings.overrideRedirect;
            retVal.publicAvailability = dom.settings.publicAvailability;
            // The license array is sized to the stored count and each license is copied field by
            // field into a new remoting SyncToolLicense; i advances once per copied element, so
            // positions match the stored order.
            retVal.syncLicense = new SyncToolLicense[dom.settings.syncLicense.Length];
            int i = 0;
            SyncToolLicense synctool;
            foreach (EvbeDex.ZallaLio.MailStore.SyncToolLicense str in dom.settings.syncLicense)
            {
                synctool = new SyncToolLicense();
                synctool.Expiration = str.Expiration;
                synctool.License = str.License;
                synctool.Trial = str.Trial;
                synctool.Validation = str.Validation;
                synctool.Domain = str.Domain;
                synctool.ActivationKey = str.ActivationKey;
                retVal.syncLicense[i++] = synctool;
            }
            // These shared-resource and LDAP fields are assigned as they are, without type
            // conversion.
            retVal.restrictedEvents = dom.settings.restrictedEvents;
            retVal.sharedCalendars = dom.settings.sharedCalendars;
            retVal.sharedContacts = dom.settings.sharedContacts;
            retVal.sharedFolders = dom.settings.sharedFolders;
            retVal.sharedNotes = dom.settings.sharedNotes;
            retVal.sharedTasks = dom.settings.sharedTasks;
            retVal.sharedGlobalAddressList = dom.settings.sharedGlobalAddressList;
            retVal.LDAP_Port = dom.settings.ldapPort;
            retVal.LDAP_DisallowOptOut = dom.settings.ldapDisallowOptOut;
            retVal.ActiveDirectoryIntegration = dom.settings.activeDirectoryIntegration;

            //spam checks
            retVal.spamForwardOverrideActive = dom.settings.spamForwardOverrideActive;
            retVal.spamRelayOverrideActive = dom.settings.spamRelayOverrideActive;
            retVal.spamForwardOption = GetSpamForwardOption(dom.settings.spamForwardOption);
            retVal.spamRelayOption = GetSpamForwardOption(dom.settings.spamRelayOption);
            retVal.spamCheckOverrideActive = dom.settings.spamCheckOverrideActive;
            retVal.spamCheckBayesianFilteringWeight = dom.settings.spamCheckBayesianFilteringWeight;
            // SPF and DK settings are converted by their own helpers; SetDomainSettings later
            // derives the "_SPF" and "_DK" filter weights from these same structures.
            retVal.spfSettings = GetSPFSettings(dom.settings.spfSettings);
            retVal.dkSettings = GetDKSettings(dom.settings.dkSettings);
            retVal.spamCheckReverseDNSWeight = dom.settings.spamCheckReverseDNSWeight;

            retVal.spamLevelLowWeight = dom.settings.spamLevelLowWeight;
            retVal.spamLevelMedWeight = dom.settings.spamLevelMedWeight;
            retVal.spamLevelHighWeight = dom.settings.spamLevelHighWeight;
            // Each spam level action is rebuilt from its type's ToString name and its argument,
            // because the remoting ContentFilterAction2 takes the type as a string.
            retVal.spamLevelLowAction = new ContentFilterAction2(dom.settings.spamLevelLowAction.type.ToString(), dom.settings.spamLevelLowAction.argument);
            retVal.spamLevelMedAction = new ContentFilterAction2(dom.settings.spamLevelMedAction.type.ToString(), dom.settings.spamLevelMedAction.argument);
            retVal.spamLevelHighAction = new ContentFilterAction2(dom.settings.spamLevelHighAction.type.ToString(), dom.settings.spamLevelHighAction.argument);

            // Every stored spam filter becomes a SpamCheckData of name and weight, including the
            // entries "Bayesian Filtering", "Reverse Dns Lookup", "_SPF" and "_DK" that
            // SetDomainSettings synthesises; that is why SetDomainSettings filters those names out
            // when the list comes back.
            foreach (EvbeDex.ZallaLio.MailStore.SpamFilter spamCheck in dom.settings.spamFilters)
                arrayList.Add(new SpamCheckData(spamCheck.check.name, spamCheck.Weight));

            retVal.spamChecks = (SpamCheckData[])arrayList.ToArray(typeof(SpamCheckData));

            //Autoclean Settings
            retVal.autoCleanAllowUserOverride = dom.settings.autoCleanAllowUserOverride;
            ArrayList autoCleanDomainSettings = new ArrayList();
            // Size-based rules carry a threshold and a goal in megabytes; every other type is
            // converted with the day-threshold constructor, so only ThresholdDays survives for
            // those.
            foreach (EvbeDex.ZallaLio.MailStore.AutoCleanSetting persitentSetting in dom.settings.autoCleanDomainSettings)
            {
                if (persitentSetting.Type == EvbeDex.ZallaLio.MailStore.AutoCleanType.Size)
                    autoCleanDomainSettings.Add(new EvbeDex.ZallaLio.Remoting.AutoCleanSetting(persitentSetting.Guid, persitentSetting.FolderName, persitentSetting.Enabled, persitentSetting.ProcessThresholdMB, persitentSetting.ProcessGoalMB));
                else
                    autoCleanDomainSettings.Add(new EvbeDex.ZallaLio.Remoting.AutoCleanSetting(persitentSetting.Guid, persitentSetting.FolderName, persitentSetting.Enabled, persitentSetting.ThresholdDays));
            }
            // Inside this namespace the unqualified AutoCleanSetting resolves to the remoting type
            // ahead of the MailStore one, matching the elements added above.
            retVal.autoCleanDomainSettings = (EvbeDex.ZallaLio.Remoting.AutoCleanSetting[])autoCleanDomainSettings.ToArray(typeof(AutoCleanSetting));


            //email whitelist
            retVal.whitelistAddresses = dom.settings.emailWhitelist.EmailAddresses;
            retVal.whitelistDomains = dom.settings.emailWhitelist.Domains;

            // Custom variables are copied as name and value pairs in stored order.
            ArrayList customVars = new ArrayList();
            foreach (EvbeDex.ZallaLio.MailStore.CustomVariable customVar in dom.settings.customVars)
            {
                customVars.Add(new CustomVariableData(customVar.name, customVar.val));
            }
            retVal.customVars = (CustomVariableData[])customVars.ToArray(typeof(CustomVariableData));

            // Event groups and alert profiles are handed back as they are, without conversion.
            retVal.eventGroups = dom.settings.eventGroups;
            retVal.alertProfiles = dom.settings.alertProfiles;
            return retVal;
        }

        /// <summary>
        /// Maps the mail store enum to the remoting enum by matching case; any value not among the
        /// three listed cases, None included, maps to None.
        /// </summary>
        private RelayForwardSpamType GetSpamForwardOption(EvbeDex.ZallaLio.MailStore.RelayForwardSpamType relayForwardSpamType)
        {
            RelayForwardSpamType retVal = RelayForwardSpamType.None;
            switch (relayForwardSpamType)
            {
                case EvbeDex.ZallaLio.MailStore.RelayForwardSpamType.LowAndNone:
                    retVal = RelayForwardSpamType.LowAndNone;
                    break;
                case EvbeDex.ZallaLio.MailStore.RelayForwardSpamType.LowMedNone:
                    retVal = RelayForwardSpamType.LowMedNone;
                    break;
                case EvbeDex.ZallaLio.MailStore.RelayForwardSpamType.LowMedHighNone:
                    retVal = RelayForwardSpamType.LowMedHighNone;
                    break;
            }
            return retVal;
        }

        /// <summary>
        /// Inverse of GetSpamForwardOption with the same fallback: anything other than the three
        /// listed cases is stored as None.
        /// </summary>
        private EvbeDex.ZallaLio.MailStore.RelayForwardSpamType CopySpamForwardOption(RelayForwardSpamType relayForwardSpamType)
        {
            EvbeDex.ZallaLio.MailStore.RelayForwardSpamType retVal = EvbeDex.ZallaLio.MailStore.RelayForwardSpamType.None;
            switch (relayForwardSpamType)
            {
                case RelayForwardSpamType.LowAndNone:
                    retVal = EvbeDex.ZallaLio.MailStore.RelayForwardSpamType.LowAndNone;
                    break;
                case RelayForwardSpamType.LowMedNone:
                    retVal = EvbeDex.ZallaLio.MailStore.RelayForwardSpamType.LowMedNone;
                    break;
                case RelayForwardSpamType.LowMedHighNone:
                    retVal = EvbeDex.ZallaLio.MailStore.RelayForwardSpamType.LowMedHighNone;
                    break;
            }
            return retVal;
        }

        /// <summary>
        /// Overwrites every setting of an existing domain from the remoting data, saves it, and
        /// then opens listening endpoints for any network value that changed; the original network
        /// values are captured before the overwrite so the comparison afterwards is possible.
        /// </summary>
        public void SetDomainSettings(string sessionStr, string domainName, DomainSettingsData settings)
        {
            if (RemoteSecurity.IsSessionValid(sessionStr) == false)
                throw new SessionTimeOutException();

            EvbeDex.ZallaLio.MailStore.Domain dom = null;
            // These hold the pre-update IP, ports and list command address for the comparisons
            // after SaveSettings.
            string origIP, origPortListCommandAddress;
            int origSmtpPort, origAltPort, origPopPort, origImapPort, origLdapPort;
            bool usingAltPort = false;

            // An unknown domain raises a plain Exception before any setting is changed.
            if (mailman.GetDomain(domainName, out dom) == false)
                throw new Exception("Domain does not exist.");

            dom.settings.autoCleanOverrideActive = settings.autoCleanOverrideActive;

            // Captured before the assignments below replace them; reading them later would return
            // the new values.
            origIP = dom.settings.serverIP;
            // Records whether the alternate SMTP port was enabled before this call, so that newly
            // enabling it can be detected later.
            usingAltPort = dom.settings.altSmtpPortEnabled;
            origSmtpPort = dom.settings.smtpPort;
            origAltPort = dom.settings.altSmtpPort;
            origPopPort = dom.settings.popPort;
            origImapPort = dom.settings.imapPort;
            origPortListCommandAddress = dom.settings.listCommandAddress;
            origLdapPort = dom.settings.ldapPort;


            dom.settings.allowSkinSettingForUsers = settings.allowSkinSettingForUsers;
            dom.settings.defaultSkin = settings.defaultSkin;
            dom.settings.isEnabled = settings.isEnabled;
            dom.settings.maxMailboxSize = settings.maxMailboxSize;
            dom.settings.maxMessages = settings.maxMessages;
            dom.settings.maxMessageSize = settings.maxMessageSize;
            dom.settings.maxRecipients = settings.maxRecipients;
            dom.settings.maxSize = settings.maxSize;
            dom.settings.maxUsers = settings.maxUsers;
            dom.settings.maxAliases = settings.maxAliases;
            dom.settings.maxLists = settings.maxLists;
            dom.settings.maxDomainAliases = settings.maxDomainAliases;
            dom.settings.maxPopRetrievalAccounts = settings.maxPopRetrievalAccounts;
            dom.settings.maxMessagesPerHourEnabled = settings.maxMessagesPerHourEnabled;
            dom.settings.maxMessagesPerHour = settings.maxMessagesPerHour;
            dom.settings.maxSmtpOutBandwidthPerHourEnabled = settings.maxSmtpOutBandwidthPerHourEnabled;
            dom.settings.maxSmtpOutBandwidthPerHour = settings.maxSmtpOutBandwidthPerHour;
            dom.settings.maxBouncesReceivedPerHourEnabled = settings.maxBouncesReceivedPerHourEnabled;
            dom.settings.maxBouncesReceivedPerHour = settings.maxBouncesReceivedPerHour;
            dom.settings.messagePriority = settings.messagePriority;
            dom.settings.messagePriorityEnabled = settings.messagePriorityEnabled;
            dom.settings.messagePriority_AutoResponderPriority = settings.messagePriority_AutoResponderPriority;
            dom.settings.messagePriority_AutoResponderPriorityEnabled = settings.messagePriority_AutoResponderPriorityEnabled;
            dom.settings.messagePriority_BouncePriority = settings.messagePriority_BouncePriority;
            dom.settings.messagePriority_BouncePriorityEnabled = settings.messagePriority_BouncePriorityEnabled;
            dom.settings.messagePriority_EmailReportPriority = settings.messagePriority_EmailReportPriority;
            dom.settings.messagePriority_EmailReportPriorityEnabled = settings.messagePriority_EmailReportPriorityEnabled;
            dom.settings.messagePriority_EventEmailPriority = settings.messagePriority_EventEmailPriority;
            dom.settings.messagePriority_EventEmailPriorityEnabled = settings.messagePriority_EventEmailPriorityEnabled;
            dom.settings.messagePriority_FirstRetryPriority = settings.messagePriority_FirstRetryPriority;
            dom.settings.messagePriority_FirstRetryPriorityEnabled = settings.messagePriority_FirstRetryPriorityEnabled;
            dom.settings.messagePriority_MailingListPriority = settings.messagePriority_MailingListPriority;
            dom.settings.messagePriority_MailingListPriorityEnabled = settings.messagePriority_MailingListPriorityEnabled;
            dom.settings.messagePriority_SecondRetryPriority = settings.messagePriority_SecondRetryPriority;
            dom.settings.messagePriority_SecondRetryPriorityEnabled = settings.messagePriority_SecondRetryPriorityEnabled;
            dom.settings.messagePriority_SizeThreshold = settings.messagePriority_SizeThreshold;
            dom.settings.messagePriority_SizeThresholdEnabled = settings.messagePriority_SizeThresholdEnabled;
            dom.settings.messagePriority_SizeThresholdPriority = settings.messagePriority_SizeThresholdPriority;
            dom.settings.showDomainAliasMenu = settings.showDomainAliasMenu;
            dom.settings.showContentFilteringMenu = settings.showContentFilteringMenu;
            dom.settings.showSpamMenu = settings.showSpamMenu;
            dom.settings.showUserReports = settings.showUserReports;
            dom.settings.showDomainReports = settings.showDomainReports;
            dom.settings.showListMenu = settings.showListMenu;
            dom.settings.syncML = settings.syncML;
            // The remoting restriction level is converted back with GetCaMailStoreLevel.
            dom.settings.caRestrictionLevel = GetCaMailStoreLevel(settings.caRestrictionLevel);
            dom.settings.showNotes = settings.showNotes;
            dom.settings.showNotes = settings.showNotes;
            dom.settings.showContacts = settings.showContacts;
            dom.settings.showTasks = settings.showTasks;
            dom.settings.showCalendar = settings.showCalendar;
            dom.settings.enablePopRetrieval = settings.enablePopRetrieval;
            // The IP and ports are overwritten here, but the endpoints they describe are only
            // opened after SaveSettings below.
            dom.settings.serverIP = settings.serverIP;
            dom.settings.smtpPort = settings.smtpPort;
            dom.settings.altSmtpPort = settings.altSmtpPort;
            dom.settings.popPort = settings.popPort;
            dom.settings.imapPort = settings.imapPort;
            dom.settings.catchAll = settings.catchAll;
            dom.settings.listCommandAddress = settings.listCommandAddress;
            dom.settings.isSmtpAuthRequired = settings.requireSmtpAuthentication;
            dom.settings.altSmtpPortEnabled = settings.altSmtpPortEnabled;
            dom.settings.bypassForwardBlackList = settings.bypassForwardBlackList;
            dom.settings.allowUnlimitedAutoResponders = settings.allowUnlimitedAutoResponders;
            dom.settings.bypassGreyListing = settings.bypassGreyListing;
            dom.settings.domainUrl = settings.domainUrl;
            dom.settings.redirectOnLogout = settings.redirectOnLogout;
            dom.settings.overrideRedirect = settings.overrideRedirect;
            dom.settings.publicAvailability = settings.publicAvailability;
            dom.settings.enableEmailReports = settings.enableEmailReports;
            dom.settings.enableDomainKeySigning = settings.enableDomainKeySigning;
            dom.settings.enableDomainKeySigning_DA = settings.enableDomainKeySigning_DA;
            // Domain key settings are converted back through GetDKDomainInfo, the helper
            // GetDomainSettings also uses.
            dom.settings.domainKeysSettings = GetDKDomainInfo(settings.domainKeysSettings);
            // The stored license array is replaced entirely by a new one of the client's length;
            // each license is copied into a new MailStore object, so licenses missing from the
            // input are dropped.
            dom.settings.syncLicense = new EvbeDex.ZallaLio.MailStore.SyncToolLicense[settings.syncLicense.Length];
            int i = 0;
            EvbeDex.ZallaLio.MailStore.SyncToolLicense synctool;
            foreach (SyncToolLicense str in settings.syncLicense)
            {
                synctool = new EvbeDex.ZallaLio.MailStore.SyncToolLicense();
                synctool.Expiration = str.Expiration;
                synctool.License = str.License;
                synctool.Trial = str.Trial;
                synctool.Validation = str.Validation;
                synctool.Domain = str.Domain;
                synctool.ActivationKey = str.ActivationKey;
                dom.settings.syncLicense[i++] = synctool;
            }
            dom.settings.restrictedEvents = settings.restrictedEvents;
            dom.settings.sharedCalendars = settings.sharedCalendars;
            dom.settings.sharedContacts = settings.sharedContacts;
            dom.settings.sharedFolders = settings.sharedFolders;
            dom.settings.sharedNotes = settings.sharedNotes;
            dom.settings.sharedTasks = settings.sharedTasks;
            dom.settings.sharedGlobalAddressList = settings.sharedGlobalAddressList;
            dom.settings.ldapPort = settings.LDAP_Port;
            dom.settings.ldapDisallowOptOut = settings.LDAP_DisallowOptOut;
            dom.settings.activeDirectoryIntegration = settings.ActiveDirectoryIntegration;

            //spam
            dom.settings.spamForwardOverrideActive = settings.spamForwardOverrideActive;
            dom.settings.spamRelayOverrideActive = settings.spamRelayOverrideActive;
            // Both options are mapped back with CopySpamForwardOption, so an unrecognised value is
            // stored as None.
            dom.settings.spamForwardOption = CopySpamForwardOption(settings.spamForwardOption);
            dom.settings.spamRelayOption = CopySpamForwardOption(settings.spamRelayOption);
            dom.settings.spamCheckOverrideActive = settings.spamCheckOverrideActive;
            dom.settings.spamCheckBayesianFilteringWeight = settings.spamCheckBayesianFilteringWeight;
            dom.settings.spfSettings = GetSPFSettings(settings.spfSettings);
            dom.settings.dkSettings = GetDKSettings(settings.dkSettings);
            dom.settings.spamCheckReverseDNSWeight = settings.spamCheckReverseDNSWeight;

            dom.settings.spamLevelLowWeight = settings.spamLevelLowWeight;
            dom.settings.spamLevelMedWeight = settings.spamLevelMedWeight;
            dom.settings.spamLevelHighWeight = settings.spamLevelHighWeight;
            // Each level action is rebuilt from the type's string name and its argument, with
            // false passed as the first constructor argument for all three.
            dom.settings.spamLevelLowAction = new EvbeDex.ZallaLio.MailStore.ContentFilterAction2(false, settings.spamLevelLowAction.type.ToString(), settings.spamLevelLowAction.argument);
            dom.settings.spamLevelMedAction = new EvbeDex.ZallaLio.MailStore.ContentFilterAction2(false, settings.spamLevelMedAction.type.ToString(), settings.spamLevelMedAction.argument);
            dom.settings.spamLevelHighAction = new EvbeDex.ZallaLio.MailStore.ContentFilterAction2(false, settings.spamLevelHighAction.type.ToString(), settings.spamLevelHighAction.argument);

            // The spam filter list is rebuilt from scratch in this order: the client's checks,
            // then Bayesian filtering, reverse DNS, "_SPF" and "_DK".
            ArrayList arrayList = new ArrayList();
            // The four derived names are skipped because they are re-added below from their
            // dedicated settings; without this filter, a list sent back unchanged from
            // GetDomainSettings would store each of them twice.
            foreach (SpamCheckData spamCheck in settings.spamChecks)
                if (Array.IndexOf(new string[] { "Bayesian Filtering", "Reverse Dns Lookup", "_SPF", "_DK" }, spamCheck.Name) < 0) // these come from their own settings below
                    arrayList.Add(new EvbeDex.ZallaLio.MailStore.SpamFilter(new EvbeDex.ZallaLio.MailStore.SpamCheck(spamCheck.Name, ""), spamCheck.Weight));
            // Bayesian and reverse DNS filters take their weights from the dedicated weight fields
            // already assigned above, not from the client's spam check list.
            arrayList.Add(new EvbeDex.ZallaLio.MailStore.SpamFilter(new EvbeDex.ZallaLio.MailStore.SpamCheck("Bayesian Filtering", ""), dom.settings.spamCheckBayesianFilteringWeight));
            arrayList.Add(new EvbeDex.ZallaLio.MailStore.SpamFilter(new EvbeDex.ZallaLio.MailStore.SpamCheck("Reverse Dns Lookup", ""), dom.settings.spamCheckReverseDNSWeight));


            GetGlobalSpamSettings(sessionStr);

            // The SPF filter weight is the sum of all non-pass weights minus the pass weight; for
            // example wtFail 10, wtSoftFail 5, wtPass 2 and the rest 0 give 10 + 5 − 2 = 13, and
            // the result is negative when the pass weight exceeds the sum.
            int fail = (dom.settings.spfSettings.wtFail + dom.settings.spfSettings.wtSoftFail + dom.settings.spfSettings.wtNeutral + dom.settings.spfSettings.wtNone + dom.settings.spfSettings.wtNoRecord + dom.settings.spfSettings.wtTempError + dom.settings.spfSettings.wtPermError) - dom.settings.spfSettings.wtPass;
            arrayList.Add(new EvbeDex.ZallaLio.MailStore.SpamFilter(new EvbeDex.ZallaLio.MailStore.SpamCheck("_SPF", ""), fail));
            // The DK filter weight is fail plus none minus pass; for example 8 + 2 − 3 = 7.
            int dkFail = (dom.settings.dkSettings.wtFail + dom.settings.dkSettings.wtNone) - dom.settings.dkSettings.wtPass;
            arrayList.Add(new EvbeDex.ZallaLio.MailStore.SpamFilter(new EvbeDex.ZallaLio.MailStore.SpamCheck("_DK", ""), dkFail));

            // Replaces the stored filter array as a whole with the list built above.
            dom.settings.spamFilters = (EvbeDex.ZallaLio.MailStore.SpamFilter[])arrayList.ToArray(typeof(EvbeDex.ZallaLio.MailStore.SpamFilter));

            //Autoclean Settings
            dom.settings.autoCleanAllowUserOverride = settings.autoCleanAllowUserOverride;
            ArrayList autoCleanDomainSettings = new ArrayList();
            // Size-type rules keep their megabyte threshold and goal, while any other type is
            // stored with its day threshold only.
            foreach (AutoCleanSetting remoteSetting in settings.autoCleanDomainSettings)
            {
                if (remoteSetting.Type == Remoting.AutoCleanType.Size)
                    autoCleanDomainSettings.Add(new EvbeDex.ZallaLio.MailStore.AutoCleanSetting(remoteSetting.Guid, remoteSetting.FolderName, remoteSetting.Enabled, remoteSetting.ProcessThresholdMB, remoteSetting.ProcessGoalMB));
                else
                    autoCleanDomainSettings.Add(new EvbeDex.ZallaLio.MailStore.AutoCleanSetting(remoteSetting.Guid, remoteSetting.FolderName, remoteSetting.Enabled, remoteSetting.ThresholdDays));
            }
            dom.settings.autoCleanDomainSettings = (EvbeDex.ZallaLio.MailStore.AutoCleanSetting[])autoCleanDomainSettings.ToArray(typeof(EvbeDex.ZallaLio.MailStore.AutoCleanSetting));


            //custom variables
            ArrayList customVars = new ArrayList();
            // Custom variables replace the stored set entirely, in the client's order.
            foreach (CustomVariableData customVar in settings.customVars)
            {
                customVars.Add(new EvbeDex.ZallaLio.MailStore.CustomVariable(customVar.name, customVar.val));
            }

            dom.settings.customVars = (EvbeDex.ZallaLio.MailStore.CustomVariable[])customVars.ToArray(typeof(EvbeDex.ZallaLio.MailStore.CustomVariable));


            //email whitelist
            List<string> emailWhitelist = new List<string>();
            for (int i2 = 0; i2 < settings.whitelistAddresses.Length; i2++)
            {
                emailWhitelist.Add(settings.whitelistAddresses[i2]);
            }

            for (int i2 = 0; i2 < settings.whitelistDomains.Length; i2++)
            {
                emailWhitelist.Add(settings.whitelistDomains[i2]);
            }

            dom.settings.emailWhitelist.SetList(emailWhitelist.ToArray());
            // Event groups and alert profiles are stored as received.
            dom.settings.eventGroups = settings.eventGroups;
            dom.settings.alertProfiles = settings.alertProfiles;
            // Settings are saved before any endpoint is added, so an exception in the endpoint
            // code below leaves the new settings already persisted.
            dom.SaveSettings();

            // Each flag decides whether a listening endpoint is added for that service once the
            // comparison below is done.
            bool addSmtp = false;
            bool addAltSmtp = false;
            bool addImap = false;
            bool addPop = false;
            bool addLdap = false;
            // A changed IP requires endpoints on the new address for every service, so all five
            // are added, the alternate SMTP port even when it is disabled.
            if (dom.settings.serverIP != origIP)
            {
                addSmtp = addAltSmtp = addImap = addPop = addLdap = true;
            }
            else
            {
                // With the IP unchanged, each service gets a new endpoint only when its own port
                // changed.
                addSmtp = (dom.settings.smtpPort != origSmtpPort);
                // The alternate SMTP endpoint is considered only while the alternate port is
                // enabled; it is added when its port changed or when it was disabled before this
                // call. For example, switching it on with an unchanged port 587 still adds it
                // because usingAltPort was false.
                if (dom.settings.altSmtpPortEnabled == true)
                {
                    addAltSmtp = (dom.settings.altSmtpPort != origAltPort);
                    if (addAltSmtp == false)
                        addAltSmtp = (usingAltPort != true);
                }
                addImap = (dom.settings.imapPort != origImapPort);
                addPop = (dom.settings.popPort != origPopPort);
                addLdap = (dom.settings.ldapPort != origLdapPort);
            }
            // Endpoints are only added here; each IPEndPoint is built by parsing serverIP, so a
            // value that is not a valid IP address throws FormatException after the settings were
            // saved.
            if (addSmtp == true)
                MailServer.AddSmtpEndPoint(new System.Net.IPEndPoint(System.Net.IPAddress.Parse(dom.settings.serverIP), dom.settings.smtpPort));
            if (addAltSmtp == true)
                MailServer.AddSmtpEndPoint(new System.Net.IPEndPoint(System.Net.IPAddress.Parse(dom.settings.serverIP), dom.settings.altSmtpPort));
            if (addImap == true)
                MailServer.AddImapEndPoint(new System.Net.IPEndPoint(System.Net.IPAddress.Parse(dom.settings.serverIP), dom.settings.imapPort));
            if (addPop == true)
                MailServer.AddPopEndPoint(new System.Net.IPEndPoint(System.Net.IPAddress.Parse(dom.settings.serverIP), dom.settings.popPort));
            if (addLdap == true)
                MailServer.LDAP_AddEndPoint(new System.Net.IPEndPoint(System.Net.IPAddress.Parse(dom.settings.serverIP), dom.settings.ldapPort));

            // Update the listcommand
            if (origPortListCommandAddress.ToLowerInvariant() != dom.settings.listCommandAddress.ToLowerInvariant())
                mailman.UpdateListCommandAddressHash(dom.name, dom.settings.listCommandAddress, origPortListCommandAddress);
        }
    }
}
