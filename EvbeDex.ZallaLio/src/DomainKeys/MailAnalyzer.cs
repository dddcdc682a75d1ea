/*
 * Checks a message's DomainKeys signature and decides whether to deliver it. SignatureVerify wraps
 * the raw text in a Canonicalization and calls checkSignature. That method parses the signature
 * header with HeaderEntry, matches the signing domain against the sender, fetches the key through
 * DNSEntry, canonicalizes the text and hands it to Signing. If this fails, the sender's published
 * signing policy decides the outcome. The outcome is kept in p_checkStatus and read through
 * checkStatus and checkStatusStr. The bool return only means deliver or reject and is separate
 * from the status.
 */
using System;
using System.Collections.Generic;

namespace EvbeDex.ZallaLio.DomainKeys
{
    /// <summary>
    /// checkStatusStr maps each value to a readable word. error has no case there and therefore
    /// reads as "unknown".
    /// </summary>
    public enum DomainKey_Status
    {
        good = 0,
        bad = 1,
        nokey = 2,
        revoked = 3,
        nosignature = 4,
        badformat = 5,
        nonparticipant = 6,
        error = 7
    }

    public class MailAnalyzer
    {
        /// <summary>
        /// Reads as good (0) until a check sets it. The value is never reset, so a reused instance
        /// reports the last outcome.
        /// </summary>
        private DomainKey_Status p_checkStatus;
        /// <summary>
        /// Set only when an exception is caught and never cleared afterwards.
        /// </summary>
        public string errorText = "";

        public MailAnalyzer()
        {

        }

        public DomainKey_Status checkStatus
        {
            get
            {
                return p_checkStatus;
            }
        }

        public string checkStatusStr
        {
            get
            {
                string status = "";
                switch (checkStatus)
                {
                    case DomainKey_Status.good:
                        status += "good";
                        break;
                    case DomainKey_Status.bad:
                        status += "bad";
                        break;
                    case DomainKey_Status.nokey:
                        status += "no key";
                        break;
                    case DomainKey_Status.revoked:
                        status += "revoked";
                        break;
                    case DomainKey_Status.nosignature:
                        status += "no signature";
                        break;
                    case DomainKey_Status.badformat:
                        status += "bad format";
                        break;
                    case DomainKey_Status.nonparticipant:
                        status += "non participant";
                        break;
                    default:
                        status += "unknown";
                        break;
                }
                return status;
            }
        }


        /// <summary>
        /// Returns false only when verification fails and the sender's policy is '-'. Every other
        /// path, exceptions included, ends in the final return true. messageText is passed by ref
        /// on to the canonicalizers.
        /// </summary>
        public bool SignatureVerify(ref string messageText)
        {
            try
            {
                Canonicalization ca = new Canonicalization(messageText);
                bool result;
                try
                {
                    result = checkSignature(ca, ref messageText);
                }
                catch (Exception ex)
                {
                    // An exception inside checkSignature is recorded but does not stop the policy
                    // lookup below.
                    p_checkStatus = DomainKey_Status.error;
                    errorText = ex.Message;
                    result = false;
                }
                if (result)
                    return true; //good signature, deliver the mail

                //unable to verify signature, lets check the sender's signing policy
                DNSEntry e = new DNSEntry();
                if (e.buildFromDns(ca.domainkeyBaseDomain, false))
                {
                    // In testing mode the message is accepted whatever the result, and a report
                    // address triggers sendmailReport.
                    if (e.testing_mode)
                    {
                        if (e.reporting_email_address != "")
                            sendmailReport(e.reporting_email_address, messageText);
                        return true;
                    }

                    // '~' accepts and '-' rejects. Any other policy character falls through to the
                    // final return true.
                    if (e.outbound_signing_policy == '~') // they are signing all messages, but we couldn't verify 
                        return true;

                    if (e.outbound_signing_policy == '-') // they are signing all messages, and we couldn't verify
                        return false;
                }
                else
                {
                    // When no policy record is found, a message with no signature is marked
                    // nonparticipant. Any other status is left unchanged.
                    if (checkStatus == DomainKey_Status.nosignature)
                    {
                        p_checkStatus = DomainKey_Status.nonparticipant;
                    }
                }

            }
            catch (Exception e)
            {
                // The failure is recorded, yet the message is still accepted by the return below.
                p_checkStatus = DomainKey_Status.error;
                errorText = e.Message;
            }



            return true;
        }

        /// <summary>
        /// Possible outcomes: nosignature when the header is absent, badformat on a parse failure
        /// or domain mismatch, nokey when no DNS record is found, and good or bad from
        /// verification. Returns true only on good.
        /// </summary>
        private bool checkSignature(Canonicalization ca, ref string messageText)
        {
            if (ca.domainkeySignature != null)
            {
                HeaderEntry he = new HeaderEntry();

                if (he.build(ca.domainkeySignature))
                {
                    // The match ignores case. Example: sender "mail.example.com" matches d=
                    // "example.com" through the ".example.com" suffix, but "badexample.com" does
                    // not because of the leading dot.
                    if (ca.sendingDomain.ToLowerInvariant() != he.domain_name.ToLowerInvariant() && !ca.sendingDomain.ToLowerInvariant().EndsWith("." + he.domain_name.ToLowerInvariant()))
                    {
                        Logger.LogEvent(Logger.DomainKeysLogFile, "Error: Sender domain does not match domain found in domainKeys header: " + ca.sendingDomain + " <> " + he.domain_name);
                        p_checkStatus = DomainKey_Status.badformat;
                        return false;
                    }

                    DNSEntry e = new DNSEntry();
                    if (e.buildFromDns(he.domainKey_Domain))
                    {
                        String canonical = "";
                        // "simple", in any case and with spaces trimmed, uses
                        // VerificationCanonicalizer over the signed header names copied into a
                        // List<string>. Any other name goes to ca.canonicalize.
                        if (he.canonicalization_algorithm.Trim().ToLowerInvariant() == "simple")
                        {
                            List<string> headerList = new List<string>();

                            foreach (string header in he.list_of_header_fields)
                            {
                                headerList.Add(header);
                            }

                            VerificationCanonicalizer c = new VerificationCanonicalizer(headerList);
                            canonical = c.GetSimpleCanonicalization(ref messageText);
                        }
                        else
                            canonical = ca.canonicalize(he.canonicalization_algorithm, he.list_of_header_fields, ref messageText);

                        Signing sigs = new Signing();

                        // Checks the canonical text against the b= value using the key data taken
                        // from the DNS record.
                        bool authenticated = sigs.verifySignature(canonical, he.signature_data, e.public_key_data);

                        if (authenticated)
                            p_checkStatus = DomainKey_Status.good;
                        else
                        {
                            p_checkStatus = DomainKey_Status.bad;
                        }

                        return authenticated;
                    }
                    else
                    {
                        p_checkStatus = DomainKey_Status.nokey;
                    }
                }
                else
                {
                    p_checkStatus = DomainKey_Status.badformat;
                }
            }
            else
            {
                p_checkStatus = DomainKey_Status.nosignature;
                Logger.LogEvent(Logger.DomainKeysLogFile, "No header DomainKey-Signature found.");
            }
            return false;
        }


        private void sendmailReport(string dest, string mail)
        {
        }
    } // class
} // namespace
