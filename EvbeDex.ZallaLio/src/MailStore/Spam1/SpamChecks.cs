/*
 * Runs a configurable list of spam checks on one message and turns their outcomes into named
 * results and a numeric spam weight. RunChecks takes the check names and a SpamCheckArgs bundle.
 * It sends each name to SpamAssassin, reverse DNS, custom header, Bayesian, SPF, DomainKeys or a
 * configured DNS block-list lookup, and collects SpamCheckResult name/result pairs.
 * DidSpamCheckFail and GetGlobalSpamWeight later parse those result strings, so the formats
 * RunChecks writes and the parsing done afterwards must stay in step. Limits and weights come from
 * the settings of the shared Mailman instance.
 */
using System;
using System.Collections;
using EvbeDex.Common;
using System.IO;
using EvbeDex.ZallaLio.DomainKeys;

namespace EvbeDex.ZallaLio.MailStore.Spam1
{
	/// <summary>
	/// The SpamCheckArgs class is used for passing arguments into the Spam Checks
	/// </summary>
    public class SpamCheckArgs
    {
        /// <summary>
        /// The connecting IP address
        /// </summary>
        public string sendersIp = "";

        /// <summary>
        /// Value is a string "from" value from your SMTP command (so it's the message sender's email)
        /// </summary>
        public string sender = "";

        /// <summary>
        /// message path being processed
        /// </summary>
        public string messagePath = "";

        /// <summary>
        /// Message id (use SMIL for email/error logging - encapsulated in [] brackets)
        /// </summary>
        public string messageID = "";

        /// <summary>
        /// Cache for SendersDomain; an empty value means it has not yet been derived from sender.
        /// </summary>
        private string sendersDomain = "";

        public SpamCheckArgs()
        { }
        public string SendersDomain
        {
            get
            {
                // Derived once from sender and reused; if StripDomain yields an empty string, the
                // next read tries again.
                if (sendersDomain.Length == 0)
                {
                    sendersDomain = Parser.StripDomain(sender);
                }

                return sendersDomain;
            }
        }
        /// <summary>
        /// Message size in bytes, compared against the SpamAssassin limit, which is configured in
        /// megabytes.
        /// </summary>
        public long fileSize;

        /// <summary>
        /// Optional; every logging call in SpamChecks checks it for null first.
        /// </summary>
        public Log logFile;
    }
    /// <summary>
    /// This is the class which is a container for checking email (where spam check classes are ran.)
    /// name for check, and result
    /// </summary>
    public class SpamChecks
    {
        /// <summary>
        /// Returns one result for each check that produced an outcome, in checkList order. A check
        /// adds nothing when it is skipped or throws. Skips come from size limits, whitelisting, a
        /// missing Bayesian filter or no custom header matches. So the array can be shorter than
        /// checkList.
        /// </summary>
        public static SpamCheckResult[] RunChecks(string[] checkList, SpamCheckArgs args)
        {
            ArrayList results = new ArrayList();

            // Fetched lazily by the first check that needs settings, then shared by the remaining
            // checks in this call.
            Mailman mailman = null;

            foreach (string neachCheck in checkList)
            {
                try
                {
                    // Names are matched after trimming and upper-casing, so " _spf " selects the
                    // _SPF case.
                    string eachCheck = neachCheck.Trim().ToUpperInvariant();

                    switch (eachCheck)
                    {
                        case "SPAMASSASSIN":
                            try
                            {
                                if (mailman == null)
                                    mailman = Mailman.Get();

                                // A limit of 0 or less disables this check. Example: a limit of 5
                                // means 5 * 1024 * 1024 = 5,242,880 bytes, so a 6,000,000-byte
                                // message is skipped.
                                if (mailman.settings.spamCheckSpamAssassinMaxSize > 0 &&
                                    args.fileSize > (mailman.settings.spamCheckSpamAssassinMaxSize * 1024 * 1024))
                                {
                                    if (args.logFile != null)
                                        args.logFile.Add(string.Format("[{0}] Message exceeds maximum scanning size, skipping SpamAssassin checks.", args.messageID), LogLevels.Exception);

                                    // Leaves the switch without adding a result, so the message
                                    // gets no SpamAssassin weight.
                                    break;
                                }

                                // Always makes at least one attempt and never more than 10: an
                                // attempts setting of 0 gives 1 try, 3 gives up to 3, and 25 gives
                                // 10.
                                for (int j = 0; (j == 0 || j < mailman.settings.spamCheckSpamAssassinAttempts) && j < 10; j++)
                                {
                                    SpamAssassinClient sac = new SpamAssassinClient(args.messagePath);
                                    sac.msgId = args.messageID;
                                    sac.Check();

                                    if (!sac.result.checkSucceeded || sac.result.errored)
                                    {
                                        if (args.logFile != null)
                                            args.logFile.Add(string.Format("[{0}] Unable to run SpamAssassin spam checks on server {2}: {1}", args.messageID, sac.result.errorText, sac.result.server), LogLevels.Exception);
                                    }
                                    else if (sac.result.checkSucceeded)
                                    {
                                        // Scales the score by the server's threshold and the
                                        // configured weight. Example: score 7.5, threshold 5 and
                                        // weight 10 give 15, stored as "7.5:15". DidSpamCheckFail
                                        // and GetGlobalSpamWeight read only the part after the
                                        // colon.
                                        float poachresults = sac.result.score / sac.result.threshold * mailman.settings.spamCheckSpamAssassinRecommendedWeight_Low;
                                        string reString = string.Format("{0}:{1}", sac.result.score, poachresults);
                                        results.Add(new SpamCheckResult("_SPAMASSASSIN", reString));

                                        // Stops retrying after the first successful scan; failed
                                        // attempts only write to the log.
                                        break;
                                    }
                                }
                            }
                            catch (Exception excep)
                            {
                                if (args.logFile != null)
                                    args.logFile.Add(string.Format("[{0}] Unable to run SpamAssassin spam checks: {1}", args.messageID, excep.ToString()), LogLevels.Exception);
                            }
                            break;
                        case "REVERSE DNS LOOKUP":
                            // A "failed" result here later adds spamCheckReverseDnsWeight in
                            // GetGlobalSpamWeight.
                            if (!HasValidReverseDns(args.sendersIp))
                                results.Add(new SpamCheckResult("_REVERSEDNSLOOKUP", "failed"));
                            else
                                results.Add(new SpamCheckResult("_REVERSEDNSLOOKUP", "passed"));
                            break;
                        case "VERIFY SENDER":
                            // Records a pass unconditionally; no sender verification happens here.
                            results.Add(new SpamCheckResult("_VERIFYSENDER", "passed"));
                            break;
                        case "CUSTOM HEADER":
                        {
                            if (mailman == null)
                                mailman = Mailman.Get();

                            CustomHeaderSearcher searcher = new CustomHeaderSearcher(args.messagePath, mailman.settings.customHeadersRules);
                            int count = searcher.Process();
                            // When no header rules match, no result is recorded at all.
                            if (count == 0)
                                break;

                            // GetGlobalSpamWeight later splits this string into name:weight
                            // entries separated by semicolons.
                            string sp = searcher.GetSpamString();
                            results.Add(new SpamCheckResult("_CUSTOMHEADER", sp));
                            break;
                        }
                        case "BAYESIAN FILTERING":
                        {
                            if (mailman == null)
                                mailman = Mailman.Get();

                            // Without a loaded filter the check is skipped and adds no result.
                            if (mailman.BayesianFilter != null)
                            {
                                Bayesian_Filtering.SpamChecker checker = new Bayesian_Filtering.SpamChecker(args.messagePath, mailman.BayesianFilter);
                                float result = checker.GetSpamProbability();

                                // Only a probability above 0.9 counts as failed; exactly 0.9
                                // passes.
                                if (result > 0.9f)
                                    results.Add(new SpamCheckResult("_BAYESIANFILTERING", "failed"));
                                else
                                    results.Add(new SpamCheckResult("_BAYESIANFILTERING", "passed"));
                            }
                            break;
                        }
                        case "_SPF":
                        {
                            if (mailman == null)
                                mailman = Mailman.Get();

                            // Skip if whitelisted and setting is enabled
                            if (mailman.settings.AccessManagers_Smtp.IsPermanentlyWhiteListed(args.sendersIp) && mailman.settings.skipSmtpWhiteListedIPSpamCheck)
                                break;

                            try
                            {
                                // The enum name becomes the result string, which
                                // GetGlobalSpfWeight later maps to a weight by name. An empty
                                // sender IP or domain makes DoSPFCheck throw; the error is logged
                                // and no result is added.
                                SPF.SPFCheckResultType result = DoSPFCheck(args.sendersIp, args.sender, args.SendersDomain);
                                results.Add(new SpamCheckResult("_SPF", result.ToString()));
                            }
                            catch (Exception ex)
                            {
                                if (args.logFile != null)
                                    args.logFile.Add(string.Format("[{0}] Error checking SPF Record: {1}", args.messageID, ex.Message), LogLevels.DetailedDebug);
                            }

                            break;
                        }
                        case "_DK":
                        {
                            if (mailman == null)
                                mailman = Mailman.Get();

                            // Skip if disabled or whitelisted (and setting is enabled)
                            if (!mailman.settings.dkSettings.enabled || mailman.settings.AccessManagers_Smtp.IsPermanentlyWhiteListed(args.sendersIp) && mailman.settings.skipSmtpWhiteListedIPSpamCheck)
                                break;

                            // Skip if the message is larger than the max message size to verify (in MB)
                            int dkMax = mailman.settings.dkMaxMessageVerify;

                            // dkMax is in megabytes, and 0 or less disables the limit. The size is
                            // the whole-megabyte count plus one. Example: a 2,621,440-byte file
                            // gives 2 + 1 = 3, so it is verified when dkMax is 3 and skipped when
                            // dkMax is 2.
                            if (dkMax > 0)
                            {
                                System.IO.FileInfo messInfo = new System.IO.FileInfo(args.messagePath);
                                int messSize = (int)(messInfo.Length/1048576) + 1;

                                if (messSize > dkMax)
                                    break;
                            }

                            // An empty string doubles as the read-failure signal, so an empty
                            // message file is also reported as TempFail.
                            string messageData = "";

                            // Open the message and perform a DK check
                            try
                            {
                                StreamReader SR = new StreamReader(args.messagePath);
                                try
                                {
                                    messageData = SR.ReadToEnd();
                                }
                                finally
                                {
                                    SR.Close();
                                }
                            }
                            catch { } // Errors are caught by output value

                            // Messagedata could not be read, temp error.
                            if (messageData == "")
                            {
                                results.Add(new SpamCheckResult("_DK", "TempFail"));
                                break;
                            }

                            MailAnalyzer MA = new MailAnalyzer();
                            // A false return is recorded as Fail without looking at checkStatus;
                            // otherwise the status below decides the result.
                            bool checkResult = MA.SignatureVerify(ref messageData);

                            if (!checkResult)
                            {
                                results.Add(new SpamCheckResult("_DK", "Fail")); // Signature verification failed
                                break;
                            }

                            // Only good maps to Pass and only bad to Fail. error maps to TempFail,
                            // and every other status, including unlisted ones, maps to None.
                            switch (MA.checkStatus)
                            {
                                case DomainKey_Status.bad:
                                    results.Add(new SpamCheckResult("_DK", "Fail"));
                                    break;
                                case DomainKey_Status.badformat:
                                    results.Add(new SpamCheckResult("_DK", "None"));
                                    break;
                                case DomainKey_Status.error:
                                    results.Add(new SpamCheckResult("_DK", "TempFail"));
                                    break;
                                case DomainKey_Status.good:
                                    results.Add(new SpamCheckResult("_DK", "Pass"));
                                    break;
                                case DomainKey_Status.nosignature:
                                    results.Add(new SpamCheckResult("_DK", "None"));
                                    break;
                                case DomainKey_Status.nokey:
                                case DomainKey_Status.revoked:
                                case DomainKey_Status.nonparticipant:
                                    results.Add(new SpamCheckResult("_DK", "None"));
                                    break;
                                default:
                                    results.Add(new SpamCheckResult("_DK", "None"));
                                    break;
                            }
                            break;
                        }
                        default:
                        {
                            if (mailman == null)
                                mailman = Mailman.Get();

                            // Any other name is treated as a configured DNS block list and matched
                            // against spamIp4rLookups by case-insensitive name.
                            Ip4rLookup ip4rChecker = null;

                            foreach (Ip4rLookup checker in mailman.settings.spamIp4rLookups)
                            {
                                if (checker.name.ToUpperInvariant() == eachCheck)
                                {
                                    ip4rChecker = checker;
                                    break;
                                }
                            }

                            // The result is stored under the check name as given, untrimmed. A
                            // name with no configured list, or an IP that is not listed, is
                            // recorded as passed. When a list matches, a sender IP without four
                            // dot-separated parts makes IsInIp4rList throw, and the outer catch
                            // then leaves this check with no result.
                            if (ip4rChecker != null && IsInIp4rList(ip4rChecker.lookupDomain, args.sendersIp))
                                results.Add(new SpamCheckResult(neachCheck, "failed"));
                            else
                                results.Add(new SpamCheckResult(neachCheck, "passed"));

                            break;
                        }
                    }
                }
                catch { }
            }

            return (SpamCheckResult[]) results.ToArray(typeof(SpamCheckResult));
        }

        /// <summary>
        /// Decides pass or fail for one result from its string alone, using the formats RunChecks
        /// writes. SpamAssassin fails when the integer part after the colon is positive, so
        /// "7.5:15" fails and "2:0.8" passes. A missing or unparsable part counts as 0. A custom
        /// header result fails whenever it is non-empty. SPF fails when its configured weight is
        /// positive. All other checks fail on "failed" in any letter case.
        /// </summary>
        public static bool DidSpamCheckFail(SpamCheckResult resultItem)
        {
            Mailman mailman = Mailman.Get();

            switch (resultItem.name)
            {
                case "_SPAMASSASSIN":
                    string[] saarray = resultItem.result.Trim().Split(':');
                    int sascore = 0;

                    try { sascore = (int)float.Parse(saarray[1]); }
                    catch { sascore = 0; }

                    if (sascore > 0)
                        return true;

                    break;
                case "_CUSTOMHEADER":
                    if (resultItem.result != "") return true;
                    break;
                case "_REVERSEDNSLOOKUP":
                    if (resultItem.result.ToLowerInvariant() == "failed") return true;
                    break;
                case "_BAYESIANFILTERING":
                    if (resultItem.result.ToLowerInvariant() == "failed") return true;
                    break;
                case "_SPF":
                    if (GetGlobalSpfWeight(mailman, resultItem.result) > 0)
                        return true;
                    break;
                default:
                    if (resultItem.result.ToLowerInvariant() == "failed") return true;
                    break;
            }
            return false;
        }

        /// <summary>
        /// Sums the weights of all results. SpamAssassin adds its truncated scaled score, and
        /// custom headers add each name:weight entry. Reverse DNS, Bayesian and block-list checks
        /// add their configured weight only when failed. SPF adds its configured weight for every
        /// outcome, including a pass.
        /// </summary>
        public static int GetGlobalSpamWeight(SpamCheckResult[] results)
        {
            Mailman mailman = Mailman.Get();

            // do count
            int total = 0;

            foreach (SpamCheckResult item in results)
            {
                switch (item.name)
                {
                    case "_SPAMASSASSIN":
                        string[] saarray = item.result.Trim().Split(':');
                        int sascore = 0;

                        try { sascore = (int)float.Parse(saarray[1]); }
                        catch { sascore = 0; }

                        total += sascore;
                        break;
                    case "_CUSTOMHEADER":
                        try
                        {
                            // Example: "X-A:5;X-B:2.7;junk" adds 5 + 2 = 7. Entries without
                            // exactly one colon are ignored, and unparsable weights count as 0.
                            string[] headerEntries = item.result.Trim().Split(';');
                            foreach (string headerEntry in headerEntries)
                            {
                                string[] headerData = headerEntry.Split(':');
                                if (headerData.Length == 2)
                                {
                                    int headerWeight = 0;

                                    try { headerWeight = (int)float.Parse(headerData[1]); }
                                    catch { headerWeight = 0; }

                                    total += headerWeight;
                                }
                            }
                        }
                        catch { }
                        break;
                    case "_REVERSEDNSLOOKUP":
                        if (item.result.ToLowerInvariant() == "failed")
                            total += mailman.settings.spamCheckReverseDnsWeight;
                        break;
                    case "_BAYESIANFILTERING":
                        if (item.result.ToLowerInvariant() == "failed")
                            total += mailman.settings.spamCheckBayesianFilteringWeight;
                        break;
                    case "_SPF":
                        total += GetGlobalSpfWeight(mailman, item.result);
                        break;
                    default:
                        if (item.result.ToLowerInvariant() == "failed")
                        {
                            string key = item.name.ToLowerInvariant();
                            // Only the first block list whose name matches case-insensitively
                            // contributes; a failed result with no matching list adds nothing.
                            foreach (Ip4rLookup ip4r in mailman.settings.spamIp4rLookups)
                            {
                                if (ip4r.name.ToLowerInvariant() == key)
                                {
                                    total += ip4r.weight;
                                    break;
                                }
                            }
                        }
                        break;
                }
            }

            return total;
        }

        /// <summary>
        /// Maps an SPF outcome name, compared case-insensitively, to its configured weight;
        /// unrecognised names weigh 0. The weight for PASS is whatever the setting holds, so a pass
        /// can also add to the total.
        /// </summary>
        public static int GetGlobalSpfWeight(Mailman mailman, string spfResult)
        {
            switch (spfResult.ToUpperInvariant())
            {
                case "PASS":
                    return mailman.settings.spfSettings.wtPass;
                case "FAIL":
                    return mailman.settings.spfSettings.wtFail;
                case "SOFTFAIL":
                    return mailman.settings.spfSettings.wtSoftFail;
                case "NONE":
                    return mailman.settings.spfSettings.wtNone;
                case "NEUTRAL":
                    return mailman.settings.spfSettings.wtNeutral;
                case "NORECORD":
                    return mailman.settings.spfSettings.wtNoRecord;
                case "TEMPERROR":
                    return mailman.settings.spfSettings.wtTempError;
                case "PERMERROR":
                    return mailman.settings.spfSettings.wtPermError;
                default:
                    return 0;
            }
        }
        /// <summary>
        /// Requires a non-empty sender IP and sender domain and throws otherwise; RunChecks catches
        /// this and records no SPF result. sendersAddress is passed through unchecked.
        /// </summary>
        public static SPF.SPFCheckResultType DoSPFCheck(string sendersIp, string sendersAddress, string sendersDomain)
        {
            if (sendersIp.Length == 0)
                throw new Exception("Spf check failed due to null sender's ip");
            if (sendersDomain.Length == 0)
                throw new Exception("Spf check failed due to null sender's domain");

            SPF.SPFChecker checker = new SPF.SPFChecker(sendersIp, sendersAddress, sendersDomain);
            checker.DoCheck();
            return checker.result;
        }

        public static bool IsInIp4rList(string listUrl, string sendersIp)
        {
            string swappedIp = SwapIP(sendersIp);

            try
            {
                if (swappedIp.Length == 0)
                    swappedIp = SwapIP(sendersIp);

                string dnsQuery = string.Format("{0}.{1}", swappedIp, listUrl);

                string response = DNS.ALookup.LookupSingle(dnsQuery);

                if (response.StartsWith("127"))
                    return true;
            }
            catch { }

            return false;
        }
        /// <summary>
        /// Returns false only when the PTR lookup returns the IP itself. Addresses without four
        /// dot-separated parts, and lookup errors, count as valid.
        /// </summary>
        public static bool HasValidReverseDns(string sendersIp)
        {
            // Don't try to run reverse dns lookup if the IP is IPv6 (which it never should be unless we're entertaining the idea of aliasing IP4 to IPv6 addresses like Sendmail supports)
            if (sendersIp.Split('.').Length != 4)
                return true;

            try
            {
                if (DNS.PTRLookup.ReverseLookup(sendersIp) == sendersIp)
                    return false;
            }
            catch { } // No response from the dns lookup server
            return true;
        }

        /// <summary>
        /// Reverses the four dot-separated parts and throws for any other count; the parts are not
        /// checked to be numbers.
        /// </summary>
        private static string SwapIP(string ip)
        {
            string[] iparr = ip.Split('.');
            if (iparr.Length != 4)
                throw new Exception("Bad ip");

            return string.Format("{0}.{1}.{2}.{3}", iparr[3], iparr[2], iparr[1], iparr[0]);
        }

    }
}
