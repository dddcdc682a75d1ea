/*
 * Scores and checks incoming mail for spam. An instance reads the sender's IP and return path from
 * one parsed message and runs SPF, DNS blocklist and reverse-DNS checks on them. The static
 * GetSpamWeight sums a message's spam score from the comma-separated spam header value on its
 * spool entry. It returns 0 first for intra-domain, authenticated, whitelisted-sender or
 * whitelisted-IP mail, and otherwise adds configured weights for SpamAssassin scores, custom
 * headers, SPF and DK results and named checks.
 */
using System;
using System.Collections;
using System.Security.Cryptography;
using EvbeDex.Common;
using EvbeDex.DNS;
using EvbeDex.ZallaLio.Dk;
using EvbeDex.ZallaLio.MailStore;
using EvbeDex.ZallaLio.Mime;
using EvbeDex.ZallaLio.SmtpClient;
using EvbeDex.ZallaLio.SPF;

namespace EvbeDex.ZallaLio.RelayServer {
   public class SpamAnalyzer {
      private MimeReader message;
      public static Mailman mailman = Mailman.Get();
      /// <summary>
      /// Sender values taken from the message header at construction and reused by every check on
      /// this instance.
      /// </summary>
      private String sendersIp = "";
      /// <summary>
      /// Reversed-octet form of the IP. It is computed on the first IsInIp4rList call and reused by
      /// later calls on the same instance.
      /// </summary>
      private String swappedIp = "";
      private String sendersAddress = "";
      private String sendersDomain = "";

      public SpamAnalyzer(MimeReader message) {
         this.message = message;

         sendersIp = message.Header.SendersIP;
         sendersAddress = message.Header.ReturnPath;
         sendersDomain = Parser.StripDomain(sendersAddress);
      }

      public SPFCheckResultType DoSPFCheck() {
         // Without an IP or a domain to test, the result is Unknown and no SPF lookup is made.
         if (sendersIp.Length == 0 || sendersDomain.Length == 0) return SPFCheckResultType.Unknown; // Cannot perform check without sender's ip address or sender's domain

         SPFChecker checker = new SPFChecker(sendersIp, sendersAddress, sendersDomain);
         checker.DoCheck();

         return checker.result;
      }

      public bool IsInIp4rList(String listUrl, String sendersIp) {
         try {
            if (swappedIp.Length == 0) swappedIp = SwapIP(sendersIp);

            String hostToLookup = String.Format("{0}.{1}", swappedIp, listUrl);

            String lookupIp;
            lookupIp = ALookup.LookupSingle(hostToLookup);

            if (lookupIp.StartsWith("127")) return true; // Found in list
         }
         catch {
         }

         return false;
      }

      /// <summary>
      /// An IP that does not split into four dot-separated parts cannot be reverse-looked-up, so it
      /// is passed as valid.
      /// </summary>
      public bool HasValidReverseDns(String sendersIp) {
         // If the sender is local or an internal mailing list (not from the internet) we won't do the reverse dns check since there
         // are no public rdns records for those addresses.  Simply check to make sure that we have 4 octets to make the check work and return
         // always true (valid).
         if (sendersIp.Split('.').Length != 4) return true; // Don't have valid ip to check

         try {
            // A reverse lookup that returns the IP itself is taken as having no PTR name. A lookup
            // exception leaves the result as valid.
            if (PTRLookup.ReverseLookup(sendersIp) == sendersIp) return false; // It has no valid rdns. 
         } catch {
         }

         return true;

      }

      private String SwapIP(String ip) {
         String[] splitIP;
         splitIP = ip.Split('.');

         // Only four-part addresses can be reversed. The exception is caught in IsInIp4rList,
         // which then returns false.
         if (splitIP.Length != 4) throw new Exception("Bad ip");

         return String.Format("{0}.{1}.{2}.{3}", splitIP[3], splitIP[2], splitIP[1], splitIP[0]);
      }

      /// <summary>
      /// Returns the summed weight of the message's spam headers for one local recipient.
      /// isSenderWhiteListed is true only for a sender-whitelist match, and reasonForZero names why
      /// a zero score was returned early; otherwise it stays empty.
      /// </summary>
      public static int GetSpamWeight(SpoolMessage spoolMessage, LocalRecipient localRecipient, out bool isSenderWhiteListed, out string reasonForZero) {
         string good;
         string sendersEmail = Parser.StripDomain(spoolMessage.HeaderFile.ReturnPath).Trim().ToUpperInvariant();
         string recipientEmail = Parser.StripDomain(localRecipient.RecipientAddress).Trim().ToUpperInvariant();
         Domain domain = localRecipient.Domain;
         User user = localRecipient.User;
         SPF_Settings spfSettings = mailman.settings.spfSettings;
         DK_Settings dkSettings = mailman.settings.dkSettings;

         reasonForZero = "";
         isSenderWhiteListed = false;

         // Intra-domain skipping applies only when the setting is on and the return path is a
         // local address.
         bool isIntraDomain = mailman.settings.skipIntraDomainSpamFiltering && mailman.IsLocalAddress(spoolMessage.HeaderFile.ReturnPath);

         if (isIntraDomain || spoolMessage.HeaderFile.IsAuthenticated) {
            if (isIntraDomain) {
               reasonForZero = "Intra-Domain";
            }
            else {
               reasonForZero = "Authenticated";
            }
            return 0;
         }

         // Return path, From and Reply-To are each checked against the domain and user whitelists,
         // and empty addresses are skipped.
         string[] sendersList = new string[]{
               spoolMessage.HeaderFile.ReturnPath.Trim(),
               Parser.StripAddress(spoolMessage.Message.Header["from"]),
               Parser.StripAddress(spoolMessage.Message.Header["reply-to"])};

         foreach (string addr in sendersList) {
            if (addr.Length > 0) {
               if ((domain != null && domain.settings.emailWhitelist.IsWhitelisted(addr)) ||
                   (user != null && user.Settings.emailWhitelist.IsWhitelisted(addr))) {
                  isSenderWhiteListed = true;
                  reasonForZero = "Trusted Sender";
                  return 0;
               }
            }
         }

         if (mailman.settings.skipSmtpWhiteListedIPSpamCheck && mailman.settings.AccessManagers_Smtp.IsPermanentlyWhiteListed(spoolMessage.Message.Header.SendersIP)) {
            reasonForZero = "IP Whitelisted";
            return 0;
         }

         string[] spamHeaders = spoolMessage.SpamHeaderValue.Split(',');
         int weight = 0;

         SpamCheck[] checksToRun = mailman.settings.SpamChecks;

         // A domain's own checks, SPF weights and DK weights replace the server's only when the
         // server allows overrides and the domain has turned its override on.
         if (domain != null)
            if (mailman.settings.spamCheckAllowDomainOverride == true && domain.settings.spamCheckOverrideActive == true) {
               checksToRun = GetDomainSpamChecks(domain); // Settings at domain level for these checks
               spfSettings = domain.settings.spfSettings;
               dkSettings = domain.settings.dkSettings;
            }

         #region Check decluse and add weight header
         // Add weight on the fly for these headers
         int decludeHeader = spoolMessage.HeaderFile.DecludeWeight;
         // A value of -1 means the header is absent. Any other value is added before the spam
         // header tokens are scored.
         if (decludeHeader != -1)
            weight += decludeHeader;

         int addHeader = spoolMessage.HeaderFile.AddSpamWeight;
         if (addHeader != -1)
            weight += addHeader;
         #endregion

         good = "";

         // Each comma-separated token is matched case-insensitively and adds at most one weight,
         // except custom header tokens, which can add several.
         for (int i = 0; i < spamHeaders.Length; i++) {
            good = spamHeaders[i].Trim().ToUpperInvariant();

            if (good.StartsWith("SPAMASSASSIN")) {
               string[] headerArray = spamHeaders[i].Trim().Split(' ');
               int newWeight = 0;
               try {
                  // Example: the token "SpamAssassin 5.7" parses to 5.7 and truncates to 5. A
                  // missing or unparsable score adds 0.
                  newWeight = (int)float.Parse(headerArray[1]);
               }
               catch {
                  newWeight = 0;
               }

               weight += newWeight;
            }
            else {
               // Example: "Custom Header [X-A:3;X-B:2.5]" adds 3 + 2 = 5. Pairs without exactly
               // one colon are skipped, and a malformed token adds nothing. The token then falls
               // through to the checks below.
               if (good.StartsWith("CUSTOM HEADER")) {
                  try {
                     string[] headerArray = spamHeaders[i].Trim().Split('[');
                     string headerCollection = headerArray[1].Split(']')[0].Trim();
                     headerArray = headerCollection.Split(';');

                     foreach (string tempHeader in headerArray) {
                        string[] headerSets = tempHeader.Split(':');
                        if (headerSets.Length == 2) {
                           int newWeight = 0;

                           try {
                              newWeight = (int)float.Parse(headerSets[1]);
                           }
                           catch {
                              newWeight = 0;
                           }
                           weight += newWeight;
                        }
                     }
                  }
                  catch {
                  }
               }

               if (good.StartsWith("SPF_")) {
                  // Result tokens not listed here add nothing.
                  switch (good) {
                     case "SPF_PASS":
                        weight += spfSettings.wtPass;
                        break;
                     case "SPF_FAIL":
                        weight += spfSettings.wtFail;
                        break;
                     case "SPF_SOFTFAIL":
                        weight += spfSettings.wtSoftFail;
                        break;
                     case "SPF_NONE":
                        weight += spfSettings.wtNone;
                        break;
                     case "SPF_NEUTRAL":
                        weight += spfSettings.wtNeutral;
                        break;
                     case "SPF_NORECORD":
                        weight += spfSettings.wtNoRecord;
                        break;
                     case "SPF_TEMPERROR":
                        weight += spfSettings.wtTempError;
                        break;
                     case "SPF_PERMERROR":
                        weight += spfSettings.wtPermError;
                        break;
                  }
               }
               else if (good.StartsWith("DK_")) {
                  switch (good) {
                     case "DK_PASS":
                        weight += dkSettings.wtPass;
                        break;
                     case "DK_FAIL":
                        weight += dkSettings.wtFail;
                        break;
                     case "DK_NONE":
                        weight += dkSettings.wtNone;
                        break;
                  }
               }
               else {
                  // Any other token adds the weight of the first check whose trimmed, upper-cased
                  // name equals it. Tokens that match no check add 0.
                  for (int j = 0; j < checksToRun.Length; j++) {
                     if (checksToRun[j].name.Trim().ToUpperInvariant() == good) {
                        weight += checksToRun[j].weight;
                        break;
                     }
                  }
               }
            }
         }

         return weight;
      }

      /// <summary>
      /// Collects the check from each of the domain's spam filters, in filter order.
      /// </summary>
      private static SpamCheck[] GetDomainSpamChecks(Domain domain) {
         ArrayList checksList = new ArrayList();

         for (int i = 0; i < domain.settings.spamFilters.Length; i++) {
            checksList.Add(domain.settings.spamFilters[i].check);
         }

         return (SpamCheck[])checksList.ToArray(typeof(SpamCheck));
      }

   }
}
