/*
 * Exposes remote administration calls over the mail server's live settings: domain forwarding
 * blocks, temporarily blocked senders and IP addresses, temporary IP blocking rules, per-service
 * IP access lists, skin values and global spam settings. Most public methods first validate the
 * session string with RemoteSecurity and throw SessionTimeOutException before touching any state.
 * Read calls copy values out of mailman.settings into transfer classes. Write calls turn transfer
 * classes back into store types, assign or change the shared settings objects in place, then
 * persist them through SaveDomainForwarding or Save. Nothing is cached here, so a change made by
 * one call is visible to the next.
 */
using System;
using System.Collections;
using EvbeDex.ZallaLio.MailStore;

using EvbeDex.ZallaLio.Remoting.DataClasses;

namespace EvbeDex.ZallaLio.Remoting {
    public partial class Mail : MarshalByRefObject, IMail {
        /// <summary>
        /// Copies remote bypass entries into store-side SMTPAuthBypassMS objects in two passes:
        /// addresses and descriptions are first gathered into parallel lists, then one object is
        /// built per index from those lists. Output length and order match the input, so an input
        /// of entries a and b yields two objects carrying a's address and description at index 0
        /// and b's at index 1. A null items array throws at the foreach.
        /// </summary>
        private SMTPAuthBypassMS[] ConvertFromRemote(SMTPAuthBypass[] items) {
            System.Collections.Generic.List<string> addresses = new System.Collections.Generic.List<string>();
            System.Collections.Generic.List<string> descriptions = new System.Collections.Generic.List<string>();
            foreach (SMTPAuthBypass item in items) {
                addresses.Add(item.address);
                descriptions.Add(item.description);
            }

            System.Collections.Generic.List<SMTPAuthBypassMS> retVal = new System.Collections.Generic.List<SMTPAuthBypassMS>(items.Length);
            for (int i = 0; i < items.Length; i++) {
                SMTPAuthBypassMS obj = new SMTPAuthBypassMS();
                obj.address = addresses[i];
                obj.description = descriptions[i];

                retVal.Add(obj);
            }

            return retVal.ToArray();
        }

        #region GetDomainForwarding/SetDomainForwarding
        /// <summary>
        /// Creates a data structure based on the existing settings
        /// </summary>
        /// <param name="includeDomains">Flag that determines whether to return domain forwarding domains</param>
        /// <returns>
        ///		DomainForwardingData structure based on existing settings
        /// </returns>
        public DomainForwardingData GetDomainForwarding(string sessionStr, bool includeDomains) {
            // The session must be valid before any settings are read; an expired or unknown
            // session string ends the call with SessionTimeOutException.
            if (!RemoteSecurity.IsSessionValid(sessionStr))
                throw new SessionTimeOutException();

            DomainForwardingData domainForwardingData = new DomainForwardingData();
            // This is the live DomainForwarding object held by settings, not a copy, so the loop
            // reflects its blocks as they are at the moment of the call.
            DomainForwarding domainForwarding = mailman.settings.domainForwarding;

            ArrayList blocks = new ArrayList();
            for (int i = 0; i < domainForwarding.blocks.Length; i++) {
                // When includeDomains is false, each block is still returned with its id, target
                // address and greylist flag, but with an empty domains array. For example, two
                // configured blocks give two entries, each with zero domains.
                if (includeDomains)
                    blocks.Add(this.GetDomainForwardingBlockData(domainForwarding.blocks[i]));
                else
                    blocks.Add(new DomainForwardingBlockData(domainForwarding.blocks[i].id, domainForwarding.blocks[i].targetAddress, new string[0], domainForwarding.blocks[i].bypassGreylist));
            }
            // ToArray with an element type builds a typed DomainForwardingBlockData array, so the
            // cast succeeds; with no blocks the result is an empty array, not null.
            domainForwardingData.blocks = (DomainForwardingBlockData[])blocks.ToArray(typeof(DomainForwardingBlockData));

            return domainForwardingData;
        }

        /// <summary>
        /// Sets the domain forwarding settings using the given structure
        /// </summary>
        /// <param name="domainForwarding">
        ///		Data structure containing domain forwarding settings
        /// </param>
        public void SetDomainForwarding(string sessionStr, DomainForwardingData domainForwarding) {
            // The check runs before anything is built, so a timed-out session leaves the stored
            // forwarding settings untouched.
            if (!RemoteSecurity.IsSessionValid(sessionStr))
                throw new SessionTimeOutException();

            // A fresh DomainForwarding is built from the incoming blocks in their given order, so
            // any existing block absent from the data is dropped. The block ids carried in the
            // data are not passed to AddBlock.
            DomainForwarding domainForwardingObj = new DomainForwarding();
            foreach (DomainForwardingBlockData block in domainForwarding.blocks)
                domainForwardingObj.AddBlock(block.targetAddress, block.domains, block.bypassGreylist);

            // The new object replaces the one in settings before saving, so SaveDomainForwarding
            // writes out the replacement.
            mailman.settings.domainForwarding = domainForwardingObj;
            mailman.settings.SaveDomainForwarding();
        }

        /// <summary>
        /// Gets specific domain forwarding block
        /// </summary>
        /// <param name="sessionStr">Session guid</param>
        /// <param name="blockID">Block ID</param>
        /// <returns>Domain forwarding block data</returns>
        public DomainForwardingBlockData GetDomainForwardingBlock(string sessionStr, int blockID) {
            if (!RemoteSecurity.IsSessionValid(sessionStr))
                throw new SessionTimeOutException();

            DomainForwardingBlock foundBlock = null;
            DomainForwarding domainForwarding = mailman.settings.domainForwarding;

            // Linear search for the first block whose id equals blockID; if ids repeat, the
            // earliest block wins.
            for (int i = 0; i < domainForwarding.blocks.Length; i++) {
                if (domainForwarding.blocks[i].id == blockID) {
                    foundBlock = domainForwarding.blocks[i];
                    break;
                }
            }

            // An unknown id raises a plain Exception carrying the id in its message, rather than
            // returning null.
            if (foundBlock == null)
                throw new Exception(String.Format("Could not find the domain forwarding block with id = '{0}'", blockID));


            // Domain names are the keys of the block's domainsHT hashtable, so the returned array
            // follows hashtable enumeration order, not the order in which domains were added.
            ArrayList domainsList = new ArrayList(foundBlock.domainsHT.Keys);
            return new DomainForwardingBlockData(blockID, foundBlock.targetAddress, (string[])domainsList.ToArray(typeof(String)), foundBlock.bypassGreylist);
        }

        /// <summary>
        /// Sets specific domain forwarding block settings
        /// </summary>
		/// <param name="sessionStr">Session guid</param>
		/// <param name="blockID">Block ID</param>
        /// <param name="targetAddress">Target email address</param>
        /// <param name="domains">Source domains</param>
        /// <param name="bypassGreylist">Whether to bypass greylist</param>
        public void SetDomainForwardingBlock(string sessionStr, int blockID, string targetAddress, string[] domains, bool bypassGreylist) {
            if (!RemoteSecurity.IsSessionValid(sessionStr))
                throw new SessionTimeOutException();

            DomainForwardingBlock foundBlock = null;
            DomainForwarding domainForwarding = mailman.settings.domainForwarding;

            // Same first-match search by id as in GetDomainForwardingBlock.
            for (int i = 0; i < domainForwarding.blocks.Length; i++) {
                if (domainForwarding.blocks[i].id == blockID) {
                    foundBlock = domainForwarding.blocks[i];
                    break;
                }
            }

            if (foundBlock == null)
                throw new Exception(String.Format("Could not find the domain forwarding block with id = '{0}'", blockID));

            // The found block is the live object held by settings, so these three steps change the
            // running configuration directly, and SaveDomainForwarding then writes them out.
            // Domains go through SetDomains rather than being assigned to a field.
            foundBlock.targetAddress = targetAddress;
            foundBlock.SetDomains(domains);
            foundBlock.bypassGreylist = bypassGreylist;

            mailman.settings.SaveDomainForwarding();
        }

        /// <summary>
        /// Adds new domain forwarding block
        /// </summary>
		/// <param name="sessionStr">Session guid</param>
        /// <param name="targetAddress">Target email address</param>
        /// <param name="domains">Source domains</param>		
        /// <param name="bypassGreylist">Whether to bypass greylist</param>
        public void AddDomainForwardingBlock(string sessionStr, string targetAddress, string[] domains, bool bypassGreylist) {
            if (!RemoteSecurity.IsSessionValid(sessionStr))
                throw new SessionTimeOutException();

            // The block is added straight to the live settings object and then saved. The caller
            // supplies no id for it.
            mailman.settings.domainForwarding.AddBlock(targetAddress, domains, bypassGreylist);
            mailman.settings.SaveDomainForwarding();
        }

        /// <summary>
        /// Deletes specific domain forwarding block
        /// </summary>
		/// <param name="sessionStr">Session guid</param>
        /// <param name="blockID">Block ID</param>
        public void DeleteDomainForwardingBlock(string sessionStr, int blockID) {
            if (!RemoteSecurity.IsSessionValid(sessionStr))
                throw new SessionTimeOutException();

            // Removal by id is handed to DeleteBlock; the save follows whenever DeleteBlock
            // returns normally.
            mailman.settings.domainForwarding.DeleteBlock(blockID);
            mailman.settings.SaveDomainForwarding();
        }

        /// <summary>
        /// Builds domain forwarding block data structure from given domain forwarding block
        /// </summary>
        /// <param name="block">Domain forwarding block</param>
        /// <returns>Domain forwarding block data</returns>
        private DomainForwardingBlockData GetDomainForwardingBlockData(DomainForwardingBlock block) {
            // Used by GetDomainForwarding when domains are wanted. It flattens the keys of
            // domainsHT into a string array, so domain order follows hashtable enumeration.
            ArrayList domainsList = new ArrayList(block.domainsHT.Keys);
            string[] arrDomains = (string[])domainsList.ToArray(typeof(String));

            return new DomainForwardingBlockData(block.id, block.targetAddress, arrDomains, block.bypassGreylist);
        }
        #endregion

        #region SenderBlocking
        /// <summary>
        /// Get currently blocked sender addresses
        /// </summary>
        /// <returns>
        ///		Array of blocked address info
        /// </returns>
        public SenderBlockInfo[] GetCurrentlyBlockedSenders(string sessionStr) {
            if (!RemoteSecurity.IsSessionValid(sessionStr))
                throw new SessionTimeOutException();

            SenderBlockInfo[] blockInfo;

            // TemporaryBlockList is an ArrayList whose items are cast to String one by one, and an
            // item of another type would throw InvalidCastException. The result holds one
            // SenderBlockInfo per item in list order; an empty list gives an empty array.
            ArrayList tempBlockList = mailman.settings.killListManager.TemporaryBlockList;
            blockInfo = new SenderBlockInfo[tempBlockList.Count];

            for (int i = 0; i < blockInfo.Length; i++)
                blockInfo[i] = new SenderBlockInfo((String)tempBlockList[i]);

            return blockInfo;
        }

        /// <summary>
        /// Removes a given sender from the blocked list to allow mail from that sender to flow as usual
        /// </summary>
        /// <param name="sender">Email address to unblock</param>
        public void UnblockSender(string sessionStr, string sender) {
            if (!RemoteSecurity.IsSessionValid(sessionStr))
                throw new SessionTimeOutException();

            // The sender's temporary block is removed through the kill list manager.
            mailman.settings.killListManager.RemoveTemporarySenderBlock(sender);
            mailman.settings.AccessManagers_EmailHarvesting.RemoveTemporaryIPBlock(sender);
        }
        #endregion

        #region IP Blocking
        /// <summary>
        /// Get currently blocked IPs
        /// </summary>
        /// <param name="sessionStr">Session GUID</param>
        /// <param name="serverType">Server type to retrieve blocked IP information from</param>
        public IpBlockInfo[] GetCurrentlyBlockedIPs(string sessionStr, ServerType serverType) {
            if (!RemoteSecurity.IsSessionValid(sessionStr))
                throw new SessionTimeOutException();

            IpBlockInfo[] blockInfo;
            string[] blockedIPs; int i;
            // Selects the access manager for the requested service. A server type with no case
            // here, such as GreyList, falls to default and yields an empty array instead of an
            // error.
            switch (serverType) {
                case ServerType.EmailHarvest:
                    blockedIPs = mailman.settings.AccessManagers_EmailHarvesting.GetCurrentTemporaryBlockedIpAddresses();
                    break;
                case ServerType.Smtp:
                    blockedIPs = mailman.settings.AccessManagers_Smtp.GetCurrentTemporaryBlockedIpAddresses();
                    break;
                case ServerType.Imap:
                    blockedIPs = mailman.settings.AccessManagers_Imap.GetCurrentTemporaryBlockedIpAddresses();
                    break;
                case ServerType.Pop:
                    blockedIPs = mailman.settings.AccessManagers_Pop.GetCurrentTemporaryBlockedIpAddresses();
                    break;
                case ServerType.Ldap:
                    blockedIPs = mailman.settings.AccessManagers_Ldap.GetCurrentTemporaryBlockedIpAddresses();
                    break;
                default:
                    blockedIPs = new string[0];
                    break;
            }

            // Each blocked address becomes one IpBlockInfo with 0 as its second constructor
            // argument. For example, three blocked addresses give a three-element array in the
            // manager's order.
            blockInfo = new IpBlockInfo[blockedIPs.Length];
            for (i = 0; i < blockInfo.Length; i++)
                blockInfo[i] = new IpBlockInfo(blockedIPs[i], 0);

            return blockInfo;
        }

        /// <summary>
        /// Unblock an IP address
        /// </summary>
        /// <param name="sessionStr">Session GUID</param>
        /// <param name="IP">IP address to unblock</param>
        /// <param name="serverType">Server type to unblock IP from</param>
        public void UnblockIP(string sessionStr, string IP, ServerType serverType) {
            if (!RemoteSecurity.IsSessionValid(sessionStr))
                throw new SessionTimeOutException();

            // Only the five listed service types are handled. Any other value changes no list and
            // returns without error.
            switch (serverType) {
                case ServerType.Smtp:
                    mailman.settings.AccessManagers_Smtp.RemoveTemporaryIPBlock(IP);
                    break;
                case ServerType.Imap:
                    mailman.settings.AccessManagers_Imap.RemoveTemporaryIPBlock(IP);
                    break;
                case ServerType.Pop:
                    mailman.settings.AccessManagers_Pop.RemoveTemporaryIPBlock(IP);
                    break;
                case ServerType.Ldap:
                    mailman.settings.AccessManagers_Ldap.RemoveTemporaryIPBlock(IP);
                    break;
                case ServerType.EmailHarvest:
                    mailman.settings.AccessManagers_EmailHarvesting.RemoveTemporaryIPBlock(IP);
                    break;
            }
        }

        /// <summary>
        /// Gets the temporary IP blocking list
        /// </summary>
        /// <param name="sessionStr">SessionStr</param>
        /// <returns>TemporaryIPBlockingData array</returns>
        public TemporaryIPBlockingData[] GetTemporaryIPBlockingList(string sessionStr) {
            if (!RemoteSecurity.IsSessionValid(sessionStr))
                throw new SessionTimeOutException();

            // Merges the six per-category arrays into one list in a fixed order: IMAP, LDAP, POP
            // and SMTP DoS entries, then email harvest, then internal spam.
            // SetTemporaryIPBlockingList sorts entries back by type and service, so incoming data
            // need not keep this order.
            ArrayList tempArr = new ArrayList();
            tempArr.AddRange(mailman.settings.TempBlocking_DosImap);
            tempArr.AddRange(mailman.settings.TempBlocking_DosLdap);
            tempArr.AddRange(mailman.settings.TempBlocking_DosPop);
            tempArr.AddRange(mailman.settings.TempBlocking_DosSmtp);
            tempArr.AddRange(mailman.settings.TempBlocking_EmailHarvest);
            tempArr.AddRange(mailman.settings.TempBlocking_InternalSpam);

            // ToArray with the element type yields a TemporaryIPBlocking array, so the as-cast
            // does not give null before ObjectTranslator converts the entries to transfer objects.
            return ObjectTranslator.ToTemporaryIPBlockingData(tempArr.ToArray(typeof(TemporaryIPBlocking)) as EvbeDex.ZallaLio.MailStore.TemporaryIPBlocking[]);
        }

        /// <summary>
        /// Sets the temporary IP blocking list
        /// </summary>
        /// <param name="sessionStr">SessionStr</param>
        /// <param name="tbd">new TemporaryIPBlockingData array</param>
        public void SetTemporaryIPBlockingList(string sessionStr, TemporaryIPBlockingData[] tbd) {
            if (!RemoteSecurity.IsSessionValid(sessionStr))
                throw new SessionTimeOutException();

            // Incoming transfer data is translated back into store objects, which are then sorted
            // into six lists, one per settings array.
            TemporaryIPBlocking[] tipb = ObjectTranslator.ToTemporaryIPBlocking(tbd);
            ArrayList imap = new ArrayList();
            ArrayList ldap = new ArrayList();
            ArrayList pop = new ArrayList();
            ArrayList smtp = new ArrayList();
            ArrayList email = new ArrayList();
            ArrayList spam = new ArrayList();
            foreach (TemporaryIPBlocking tip in tipb) {
                // Timeout entries are routed by service into the LDAP, IMAP, POP or SMTP DoS
                // lists, and a Timeout entry for any other service matches no inner case and is
                // not kept. Spam and EmailHarvest entries are routed by type alone, whatever their
                // service. Any other type is not kept either. For example, a Spam entry whose
                // service is Smtp lands in the spam list, not the SMTP list.
                switch (tip.type) {
                    case MailStore.IntrusionDetectionType.Timeout:
                        switch (tip.service) {
                            case EvbeDex.ZallaLio.MailStore.ServerType.Ldap:
                                ldap.Add(tip);
                                break;
                            case EvbeDex.ZallaLio.MailStore.ServerType.Imap:
                                imap.Add(tip);
                                break;
                            case EvbeDex.ZallaLio.MailStore.ServerType.Pop:
                                pop.Add(tip);
                                break;
                            case EvbeDex.ZallaLio.MailStore.ServerType.Smtp:
                                smtp.Add(tip);
                                break;
                        }
                        break;
                    case MailStore.IntrusionDetectionType.Spam:
                        spam.Add(tip);
                        break;
                    case MailStore.IntrusionDetectionType.EmailHarvest:
                        email.Add(tip);
                        break;
                }
            }

            // All six settings arrays are replaced, with an empty array where no entry matched, so
            // a category missing from tbd ends up cleared.
            mailman.settings.TempBlocking_DosImap = imap.ToArray(typeof(TemporaryIPBlocking)) as TemporaryIPBlocking[];
            mailman.settings.TempBlocking_DosLdap = ldap.ToArray(typeof(TemporaryIPBlocking)) as TemporaryIPBlocking[];
            mailman.settings.TempBlocking_DosPop = pop.ToArray(typeof(TemporaryIPBlocking)) as TemporaryIPBlocking[];
            mailman.settings.TempBlocking_DosSmtp = smtp.ToArray(typeof(TemporaryIPBlocking)) as TemporaryIPBlocking[];
            mailman.settings.TempBlocking_InternalSpam = spam.ToArray(typeof(TemporaryIPBlocking)) as TemporaryIPBlocking[];
            mailman.settings.TempBlocking_EmailHarvest = email.ToArray(typeof(TemporaryIPBlocking)) as TemporaryIPBlocking[];

            // Settings are saved and spam monitors set up again only after all six arrays have
            // been reassigned.
            mailman.settings.Save();
            MailServer.deliveryServer.SetupSpamMonitors();
        }
        #endregion
        #region IPAccess

        /// <summary>
        /// Gets the ip access list rules
        /// </summary>
        /// <param name="sessionStr">SessionStr</param>
        /// <param name="serverType">Radio selection</param>
        /// <returns>IPAccessData array</returns>
        public IPAccessData[] GetIpAccess(string sessionStr, ServerType serverType) {
            if (!RemoteSecurity.IsSessionValid(sessionStr))
                throw new SessionTimeOutException();

            ArrayList ret = new ArrayList();
            ArrayList workingList;
            // Each supported service maps to its own ArrayList in settings, and SetIpAccess uses
            // the same mapping, so the two switches must stay in step. Any other type throws with
            // the type's name in the message.
            switch (serverType) {
                case ServerType.Smtp:
                    workingList = mailman.settings.smtpIPAccessList;
                    break;
                case ServerType.Imap:
                    workingList = mailman.settings.imapIPAccessList;
                    break;
                case ServerType.Pop:
                    workingList = mailman.settings.popIPAccessList;
                    break;
                case ServerType.Ldap:
                    workingList = mailman.settings.LDAP_IPAccessList;
                    break;
                case ServerType.GreyList:
                    workingList = mailman.settings.GreyList_IPAccessList;
                    break;
                default:
                    throw new Exception(string.Format("Server type '{0}' does not have ip access support", serverType.ToString()));
            }

            foreach (IPAccess item in workingList) {
                IPAccessData d = new IPAccessData();
                d.address = item.ip;
                d.description = item.description;
                // Store Allow and Deny map to AllowMatch and DenyMatch. Any other store type
                // leaves d.type at its default value.
                switch (item.type) {
                    case IPAccessType.Allow:
                        d.type = IPAccessDataType.AllowMatch;
                        break;
                    case IPAccessType.Deny:
                        d.type = IPAccessDataType.DenyMatch;
                        break;
                }
                ret.Add(d);
            }

            return (IPAccessData[])ret.ToArray(typeof(IPAccessData));
        }

        /// <summary>
        /// Sets the ip access list rules
        /// </summary>
        /// <param name="sessionStr">SessionStr</param>
        /// <param name="ipAccessDataArr">New rules</param>
        /// <param name="serverType">Radio selection</param>
        public void SetIpAccess(string sessionStr, IPAccessData[] ipAccessDataArr, ServerType serverType) {
            if (!RemoteSecurity.IsSessionValid(sessionStr))
                throw new SessionTimeOutException();

            ArrayList workingList;
            switch (serverType) {
                case ServerType.Smtp:
                    workingList = mailman.settings.smtpIPAccessList;
                    break;
                case ServerType.Imap:
                    workingList = mailman.settings.imapIPAccessList;
                    break;
                case ServerType.Pop:
                    workingList = mailman.settings.popIPAccessList;
                    break;
                case ServerType.Ldap:
                    workingList = mailman.settings.LDAP_IPAccessList;
                    break;
                case ServerType.GreyList:
                    workingList = mailman.settings.GreyList_IPAccessList;
                    break;
                default:
                    throw new Exception(string.Format("Server type '{0}' does not have ip access support", serverType.ToString()));
            }

            // The list is the live instance held by settings, and it is cleared and refilled in
            // place rather than replaced, so every holder of that reference sees the new rules.
            // Rules keep the incoming order. An entry whose type is neither AllowMatch nor
            // DenyMatch is dropped, so an input of one AllowMatch and one DenyMatch gives exactly
            // two IPAccess rules.
            workingList.Clear();
            foreach (IPAccessData item in ipAccessDataArr) {
                switch (item.type) {
                    case IPAccessDataType.AllowMatch:
                        workingList.Add(new IPAccess(item.address, item.description, IPAccessType.Allow));
                        break;
                    case IPAccessDataType.DenyMatch:
                        workingList.Add(new IPAccess(item.address, item.description, IPAccessType.Deny));
                        break;
                }
            }
            // Save runs only after the list has been fully rebuilt, and it persists the whole
            // settings object, not just this list.
            mailman.settings.Save();
        }

        /// <summary>
        /// Writes the given operation text to the activation log at Critical level when that log
        /// exists; with no log, the call does nothing.
        /// </summary>
        public void AddToActivationLog(string sessionStr, string activationOperation) {
            if (mailman.activationLog != null) {
                mailman.activationLog.Add(activationOperation, LogLevels.Critical);
            }
        }
        #endregion
        #region Skin settings
        /// <summary>
        /// Returns the server-wide skin values held in settings: whether domains may set their own
        /// skin, and the default skin.
        /// </summary>
        public SkinSettingsData GetSkinSettings(string domainName) {
            SkinSettingsData ret = new SkinSettingsData();
            ret.allowSkinSettingForDomains = mailman.settings.allowSkinSettingForDomains;
            ret.defaultSkin = mailman.settings.defaultSkin;
            return ret;
        }
        #endregion
        #region Spam settings
        /// <summary>
        /// Builds a SpamSettingsData snapshot by copying scalar settings field by field. Nested
        /// structures are converted into transfer types: SPF and DK settings, custom header rules,
        /// SpamAssassin servers, level actions and IP4R lookups. Nothing in settings is changed.
        /// </summary>
        public SpamSettingsData GetGlobalSpamSettings(string sessionStr) {
            if (!RemoteSecurity.IsSessionValid(sessionStr))
                throw new SessionTimeOutException();

            SpamSettingsData t = new SpamSettingsData();
            t.spamOutgoingBlockThreshold = mailman.settings.spamOutgoingBlockThreshold;
            t.spamOutgoingBlockingEnabled = mailman.settings.spamOutgoingSpamBlockingEnabled;
            t.spamSmtpBlockingEnabled = mailman.settings.spamSmtpBlockingEnabled;
            t.spamSmtpBlockThreshold = mailman.settings.spamSmtpBlockThreshold;
            t.spamCheckDecludeEnabled = mailman.settings.spamCheckDecludeEnabled;
            t.spamCheckDecludeEnabledOut = mailman.settings.spamCheckDecludeEnabledOut;
            t.spamCheckSpamAssassinEnabled = mailman.settings.spamCheckSpamAssassinEnabled;
            t.spamCheckSpamAssassinEnabledOut = mailman.settings.spamCheckSpamAssassinEnabledOut;
            t.spamCheckReverseDnsEnabled = mailman.settings.spamCheckReverseDnsEnabled;
            t.spamCheckReverseDnsSmtpEnabled = mailman.settings.spamCheckReverseDnsSmtpEnabled;
            t.spamCheckReverseDnsOutgoingSmtpEnabled = mailman.settings.spamCheckReverseDnsOutgoingSmtpEnabled;
            t.spamCheckReverseDnsWeight = mailman.settings.spamCheckReverseDnsWeight;
            t.spamCheckBayesianFilteringEnabled = mailman.settings.spamCheckBayesianFilteringEnabled;
            t.spamCheckOutBayesianFilteringEnabled = mailman.settings.spamCheckOutBayesianFilteringEnabled;
            t.spamCheckBayesianFilteringWeight = mailman.settings.spamCheckBayesianFilteringWeight;
            // SPF and DK settings are converted by the GetSPFSettings and GetDKSettings helpers,
            // not copied directly.
            t.spfSettings = GetSPFSettings(mailman.settings.spfSettings);
            t.dkSettings = GetDKSettings(mailman.settings.dkSettings);
            t.dkMaxMessageSign = mailman.settings.dkMaxMessageSign;
            t.dkMaxMessageVerify = mailman.settings.dkMaxMessageVerify;
            t.dkMaxKeySize = mailman.settings.dkMaxKeySize;
            t.spamCheckAllowDomainOverride = mailman.settings.spamCheckAllowDomainOverride;
            t.spamCheckAllowUserOverride = mailman.settings.spamCheckAllowUserOverride;
            t.spamLevelLowWeight = mailman.settings.spamLevelLowWeight;
            t.spamLevelMedWeight = mailman.settings.spamLevelMedWeight;
            t.spamLevelHighWeight = mailman.settings.spamLevelHighWeight;
            t.spamMaxMBForBayesianStats = mailman.settings.spamMaxMBForBayesianStats;
            t.spamProcessBayesianStatsThreshold = mailman.settings.spamProcessBayesianStatsThreshold;
            t.skipIntraDomainSpamCheck = mailman.settings.skipIntraDomainSpamFiltering;
            t.useProcFolder = mailman.settings.useProcFolder;
            t.bounceOutgoingBlocks = mailman.settings.bounceOutgoingBlocks;
            t.skipSmtpWhiteListedIPSpamCheck = mailman.settings.skipSmtpWhiteListedIPSpamCheck;
            t.spamCheckCustomHeaders = mailman.settings.spamCheckCustomHeaders;
            t.spamCheckOutCustomHeaders = mailman.settings.spamCheckOutCustomHeaders;
            // The rule list is emptied first so that only rules currently in settings appear. Each
            // store rule becomes a new transfer rule with the same Guid, Header, Value and Weight,
            // in settings order.
            t.customHeadersRules.Clear();
            CustomHeaderRule t_rule;
            foreach (EvbeDex.ZallaLio.MailStore.CustomHeaderRule c in mailman.settings.customHeadersRules) {
                t_rule = new CustomHeaderRule();
                t_rule.Guid = c.Guid;
                t_rule.Header = c.Header;
                t_rule.Value = c.Value;
                t_rule.Weight = c.Weight;
                t.customHeadersRules.Add(t_rule);
            }
            t.spamCheckDecludeRecommendedWeight_Low = mailman.settings.spamCheckDecludeRecommendedWeight_Low;
            t.spamCheckDecludeRecommendedWeight_Medium = mailman.settings.spamCheckDecludeRecommendedWeight_Medium;
            t.spamCheckDecludeRecommendedWeight_High = mailman.settings.spamCheckDecludeRecommendedWeight_High;
            t.spamCheckSpamAssassinTimeout = mailman.settings.spamCheckSpamAssassinTimeout;
            t.spamCheckSpamAssassinMaxSize = mailman.settings.spamCheckSpamAssassinMaxSize;
            t.spamCheckSpamAssassinAttempts = mailman.settings.spamCheckSpamAssassinAttempts;
            t.spamCheckSpamAssassinRecommendedWeight_Low = mailman.settings.spamCheckSpamAssassinRecommendedWeight_Low;
            t.spamCheckSpamAssassinRecommendedWeight_Medium = mailman.settings.spamCheckSpamAssassinRecommendedWeight_Medium;
            t.spamCheckSpamAssassinRecommendedWeight_High = mailman.settings.spamCheckSpamAssassinRecommendedWeight_High;
            t.spamCheckSpamAssassinIP = mailman.settings.spamCheckSpamAssassinIP;
            t.spamCheckSpamAssassinPort = mailman.settings.spamCheckSpamAssassinPort;
            t.spamCheckSpamAssassinMultithread = mailman.settings.spamCheckSpamAssassinMultithread;
            t.spamCheckClamDTimeout = mailman.settings.spamCheckClamDTimeout;
            t.spamCheckClamDFailuresBeforeRestart = mailman.settings.spamCheckClamDFailuresBeforeRestart;
            t.spamCheckSpamAssassinCheckTimeout = mailman.settings.spamCheckSpamAssassinCheckTimeout;
            t.spamCheckSpamAssassinFailuresBeforeRestart = mailman.settings.spamCheckSpamAssassinFailuresBeforeRestart;

            // The server array is sized from the count of spamAssassinServers in settings.
            t.SAServers = new SpamAssassinServer[mailman.settings.spamAssassinServers.Count];
            EvbeDex.ZallaLio.MailStore.Spam1.SpamAssassinVars t_sav;
            for (int i = 0; i < t.SAServers.Length; i++) {
                t_sav = mailman.settings.spamCheckSpamAssassinServerAll;
                t.SAServers[i] = new SpamAssassinServer(
                    t_sav.SpamAssassinServerName,
                    t_sav.SpamAssassinIP,
                    t_sav.SpamAssassinPort,
                    t_sav.SpamAssassinMultithread,
                    t_sav.Enabled,
                    t_sav.downTime);
                t.SAServers[i].count = t_sav.count;
            }

            t.spamCheckClamDEnabled = mailman.settings.spamCheckClamDEnabled;
            t.spamCheckClamDRemote = mailman.settings.spamCheckClamDRemote;
            t.spamCheckClamDIP = mailman.settings.spamCheckClamDIP;
            t.spamCheckClamDPort = mailman.settings.spamCheckClamDPort;
            t.spamCheckClamDVirusDefs = mailman.settings.spamCheckClamDVirusDefs;

            // Each level action is sent as the name text of its type, produced by ToString,
            // together with its argument, so the receiver works with names rather than numeric
            // enum values.
            t.spamLevelLowAction = new ContentFilterAction2(mailman.settings.spamLevelLowAction.type.ToString(), mailman.settings.spamLevelLowAction.argument);
            t.spamLevelMedAction = new ContentFilterAction2(mailman.settings.spamLevelMedAction.type.ToString(), mailman.settings.spamLevelMedAction.argument);
            t.spamLevelHighAction = new ContentFilterAction2(mailman.settings.spamLevelHighAction.type.ToString(), mailman.settings.spamLevelHighAction.argument);
            t.timeOut = mailman.settings.spamCheckTimeout;

            // One SpamIp4rLookupData is built per configured lookup, in the same order. Name,
            // description and lookup domain go through the constructor, while weight and the three
            // enabled flags are set afterwards.
            t.ip4rLookups = new SpamIp4rLookupData[mailman.settings.spamIp4rLookups.Length];
            Ip4rLookup t_lookup;
            for (int i = 0; i < t.ip4rLookups.Length; i++) {
                t_lookup = mailman.settings.spamIp4rLookups[i];
                t.ip4rLookups[i] = new SpamIp4rLookupData(t_lookup.name, t_lookup.description, t_lookup.lookupDomain);
                t.ip4rLookups[i].weight = t_lookup.weight;
                t.ip4rLookups[i].enabled = t_lookup.enabled;
                t.ip4rLookups[i].smtpEnabled = t_lookup.smtpEnabled;
                t.ip4rLookups[i].smtpEnabledOut = t_lookup.smtpEnabledOut;
            }

            return t;
        }
        #endregion
    }
}
