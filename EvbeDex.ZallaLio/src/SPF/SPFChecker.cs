/*
 * Evaluates a domain's SPF record for a client IP and sender. DoCheck gets the record from
 * SPFLookup.Lookup and reads its space-separated terms from left to right. It stores redirect and
 * exp modifiers, and it tests mechanisms with Mechanism.Match or, for include, with a nested
 * checker. The first matching mechanism's qualifier sets the result. If nothing matches and the
 * record had a redirect, a child checker evaluates the redirect domain and its result replaces
 * this one. Each nested checker inherits both counters, and the parent copies callCount back
 * afterwards, so maxCalls and maxRecursiveCalls limit the whole tree of lookups. Callers read
 * result, failReason and failExplanation after DoCheck returns.
 */
using EvbeDex.DNS;
using System;

namespace EvbeDex.ZallaLio.SPF
{
    public class SPFChecker
    {
        /// <summary>
        /// Running total of checks across the whole include and redirect tree. It goes up once per
        /// DoCheck and once before each nested checker is started.
        /// </summary>
        private int callCount;

        /// <summary>
        /// Nesting depth, which is 0 for a checker made by either constructor. Nested checkers get
        /// the parent's depth plus one.
        /// </summary>
        private int recursiveCount;

        /// <summary>
        /// These are static, so a change to either limit affects every checker in the process.
        /// </summary>
        public static int maxCalls;

        public static int maxRecursiveCalls;

        public string ip = "";

        public string sender = "";

        public string domain = "";

        /// <summary>
        /// Stays Neutral when no mechanism matches and no redirect is followed.
        /// </summary>
        public SPFCheckResultType result = SPFCheckResultType.Neutral;

        public string failReason = "";

        public string failExplanation = "";

        /// <summary>
        /// Belongs to one record only. A second redirect or exp in the same record ends the check
        /// with PermError.
        /// </summary>
        private Modifier modifier = new Modifier();

        static SPFChecker()
        {
            SPFChecker.maxCalls = 100;
            SPFChecker.maxRecursiveCalls = 10;
        }

        /// <summary>
        /// Stores the values exactly as given and starts both counters at 0. Nested checkers are
        /// built through this constructor and then get their counters from an object initializer.
        /// </summary>
        public SPFChecker(string ip, string sender, string domain)
        {
            this.ip = ip;
            this.sender = sender;
            this.domain = domain;
        }

        public SPFChecker(string ip, string sender, string domain, int callCount, int recursiveCount)
        {
            this.ip = ip;
            this.sender = sender.Trim().ToLowerInvariant();
            this.domain = domain.Trim().ToLowerInvariant();
            this.callCount = callCount;
            this.recursiveCount = recursiveCount;
            this.sender = this.sender.Replace("/", "@").Replace("%", "@").Trim().ToLowerInvariant();
            if (!sender.StartsWith("@"))
            {
                sender = string.Concat("postmaster@", sender);
            }
            else
            {
                sender = string.Concat("postmaster", sender);
            }
        }

        public void DoCheck()
        {
            // Counts this check itself before any lookup is made.
            this.callCount++;
            // A single-label domain such as "localhost" fails at once without a DNS lookup.
            if (!this.IsFQDN(this.domain))
            {
                this.result = SPFCheckResultType.Fail;
                this.failReason = "Malformed Domain";
                return;
            }
            string spfRecord = SPFLookup.Lookup(this.domain);
            // An empty lookup result is treated as "no SPF record" and gives None, not Fail.
            if (spfRecord.Length == 0)
            {
                this.result = SPFCheckResultType.None;
                return;
            }
            // The split is on single spaces, so runs of spaces give empty items, and the length
            // test below skips them.
            string[] spfItems = spfRecord.Split(new char[] { ' ' });
            Mechanism mechanism = new Mechanism();
            for (int i = 0; i < spfItems.Length; i++)
            {
                string spfItem = spfItems[i].ToLowerInvariant().Trim();
                // The version tag is skipped wherever it appears, and an item without it is still
                // processed.
                if (!(spfItem == "v=spf1") && spfItem.Length != 0)
                {
                    try
                    {
                        if (!this.IsMechanism(spfItem))
                        {
                            // Items that are not mechanisms are read as name=value. Items without
                            // exactly one '=' and unknown modifier names are ignored.
                            string[] parts = spfItem.Split(new char[] { '=' });
                            if (parts.Length == 2)
                            {
                                string modifierName = parts[0];
                                if (modifierName != null)
                                {
                                    if (modifierName != "redirect")
                                    {
                                        if (modifierName == "exp")
                                        {
                                            if (this.modifier.exp.Length <= 0)
                                            {
                                                this.modifier.exp = parts[1];
                                            }
                                            else
                                            {
                                                this.result = SPFCheckResultType.PermError;
                                                return;
                                            }
                                        }
                                    }
                                    else if (this.modifier.redirect.Length <= 0)
                                    {
                                        this.modifier.redirect = parts[1];
                                    }
                                    else
                                    {
                                        this.result = SPFCheckResultType.PermError;
                                        return;
                                    }
                                }
                            }
                        }
                        else
                        {
                            if (!this.IsIncludeMechanism(spfItem))
                            {
                                // One Mechanism object is reused for each term, and Match stores
                                // its outcome in that object's result field, which is read just
                                // below.
                                mechanism.Match(this.ip, this.sender, this.domain, spfItem);
                            }
                            else
                            {
                                // An include replaces the shared object with the one built by
                                // HandleIncludeMechanism, and later terms call Match on that
                                // object.
                                mechanism = this.HandleIncludeMechanism(this.ip, this.sender, this.domain, spfItem);
                            }
                            // The first match ends evaluation, so later terms and any redirect are
                            // never looked at. For example, "-all" gives Fail with the reason "Not
                            // Permitted".
                            if (mechanism.result == MechanismResult.Match)
                            {
                                MechanismPrefix mechanismPrefix = mechanism.prefix;
                                if (mechanismPrefix == MechanismPrefix.Pass)
                                {
                                    this.result = SPFCheckResultType.Pass;
                                    return;
                                }
                                if (mechanismPrefix == MechanismPrefix.Fail)
                                {
                                    this.result = SPFCheckResultType.Fail;
                                    this.failReason = "Not Permitted";
                                    this.failExplanation = "";
                                    return;
                                }
                                if (mechanismPrefix == MechanismPrefix.SoftFail)
                                {
                                    this.result = SPFCheckResultType.SoftFail;
                                    return;
                                }
                                if (mechanismPrefix == MechanismPrefix.Neutral)
                                {
                                    this.result = SPFCheckResultType.Neutral;
                                    return;
                                }
                                // A matched prefix outside the four qualifiers returns with result
                                // left at Neutral.
                                return;
                            }
                            // Exception results, including every non-match failure from an
                            // include, end the whole check with PermError.
                            if (mechanism.result == MechanismResult.Exception)
                            {
                                this.result = SPFCheckResultType.PermError;
                                return;
                            }
                        }
                    }
                    catch
                    {
                    }
                }
            }
            // The redirect is followed only after every term has been read with no match, and only
            // while the depth is below maxRecursiveCalls.
            if (this.modifier.redirect.Length > 0 && this.recursiveCount < SPFChecker.maxRecursiveCalls)
            {
                // The redirect is counted before the test, so a count of 99 becomes 100, fails the
                // test, and the redirect is skipped, leaving result at Neutral.
                this.callCount++;
                if (this.callCount < SPFChecker.maxCalls)
                {
                    // Uses the three-argument constructor, so the redirect domain is passed on as
                    // written in the record.
                    SPFChecker redirectChecker = new SPFChecker(this.ip, this.sender, this.modifier.redirect)
                    {
                        recursiveCount = this.recursiveCount + 1,
                        callCount = this.callCount
                    };
                    redirectChecker.DoCheck();
                    // Copying the count back makes calls made inside the redirect count against
                    // this checker's later limit.
                    this.callCount = redirectChecker.callCount;
                    this.result = redirectChecker.result;
                    // The reason and explanation are copied only for None. For any other child
                    // result, this checker's own failReason and failExplanation stay as they were.
                    if (this.result == SPFCheckResultType.None)
                    {
                        this.failReason = redirectChecker.failReason;
                        this.failExplanation = redirectChecker.failExplanation;
                    }
                }
            }
        }

        /// <summary>
        /// Drops one leading qualifier before the test, so "-include:example.com" counts as an
        /// include.
        /// </summary>
        private bool IsIncludeMechanism(string spfItem)
        {
            if (spfItem.Length == 0)
            {
                return false;
            }
            char prefix = spfItem[0];
            if (prefix == '+' || prefix == '-' || prefix == '~' || prefix == '?')
            {
                spfItem = spfItem.Substring(1);
            }
            return spfItem.StartsWith("include");
        }

        /// <summary>
        /// Runs the included domain's record in a nested checker and returns a Mechanism whose
        /// result fields say how DoCheck should treat it.
        /// </summary>
        private Mechanism HandleIncludeMechanism(string ip, string sender, string domain, string spfItem)
        {
            MechanismPrefix mechanismPrefix = default(MechanismPrefix);
            string mechanismName = "";
            string includeDomain = "";
            SPFCheckResultType type = SPFCheckResultType.Neutral;
            Mechanism includeMechanism = new Mechanism();
            // If Parse fails, an Exception result is returned, and DoCheck turns it into
            // PermError.
            if (!includeMechanism.Parse(spfItem, ref mechanismName, ref includeDomain, ref mechanismPrefix))
            {
                includeMechanism.result = MechanismResult.Exception;
                includeMechanism.exceptionText = string.Format("Parse of '{0}' failed", spfItem);
                return includeMechanism;
            }
            // The increment happens only if the depth test passes, because of short-circuit
            // evaluation. At depth 9 with a count of 98, the count becomes 99 and the include
            // runs.
            if (this.recursiveCount < SPFChecker.maxRecursiveCalls && ++this.callCount < SPFChecker.maxCalls)
            {
                SPFChecker includeChecker = new SPFChecker(ip, sender, includeDomain)
                {
                    recursiveCount = this.recursiveCount + 1,
                    callCount = this.callCount
                };
                includeChecker.DoCheck();
                this.callCount = includeChecker.callCount;
                type = includeChecker.result;
                switch (type)
                {
                    // Only a Pass inside the include counts as a match for this term.
                    case SPFCheckResultType.Pass:
                        includeMechanism.result = MechanismResult.Match;
                        break;
                    // Fail, SoftFail and Neutral become NotMatch, so evaluation moves on to the
                    // next term.
                    case SPFCheckResultType.Fail:
                        includeMechanism.result = MechanismResult.NotMatch;
                        break;
                    case SPFCheckResultType.SoftFail:
                        includeMechanism.result = MechanismResult.NotMatch;
                        break;
                    case SPFCheckResultType.Neutral:
                        includeMechanism.result = MechanismResult.NotMatch;
                        break;
                    // TempError, PermError and None become Exception, which DoCheck reports as
                    // PermError.
                    case SPFCheckResultType.TempError:
                        includeMechanism.result = MechanismResult.Exception;
                        includeMechanism.exceptionText = "TempError";
                        break;
                    case SPFCheckResultType.PermError:
                        includeMechanism.result = MechanismResult.Exception;
                        includeMechanism.exceptionText = "PermError";
                        break;
                    case SPFCheckResultType.None:
                        includeMechanism.result = MechanismResult.Exception;
                        includeMechanism.exceptionText = "None";
                        break;
                }
            }
            else
            {
                // If the depth or call limit is reached, an Exception result is returned, with
                // both counters named in its text.
                includeMechanism.result = MechanismResult.Exception;
                includeMechanism.exceptionText = string.Format("Too many check_host calls.  Recursive calls = {0}, total calls = {1}", this.recursiveCount, this.callCount);
            }
            return includeMechanism;
        }

        /// <summary>
        /// Any item that starts with a qualifier counts as a mechanism. Other items are matched by
        /// name prefix, except that "a" must be exact or be followed by ':' or '/', so "a" cannot
        /// match modifiers such as "abc=x".
        /// </summary>
        private bool IsMechanism(string spfItem)
        {
            if (spfItem.Length == 0)
            {
                return false;
            }
            char prefix = spfItem[0];
            if (prefix == '+' || prefix == '-' || prefix == '~' || prefix == '?')
            {
                return true;
            }
            if (spfItem.StartsWith("all") || spfItem.StartsWith("include") || spfItem == "a" || spfItem.StartsWith("a:") || spfItem.StartsWith("a/") || spfItem.StartsWith("mx") || spfItem.StartsWith("ptr") || spfItem.StartsWith("ip4") || spfItem.StartsWith("ip6") || spfItem.StartsWith("exists"))
            {
                return true;
            }
            return false;
        }

        private MechanismResult ProcessMechanism(string spfItem)
        {
            return MechanismResult.NotMatch;
        }

        /// <summary>
        /// Only the first two labels are checked. "example.com" and "example.com." pass, while
        /// "com", ".com" and "a..b" fail.
        /// </summary>
        private bool IsFQDN(string domain)
        {
            string[] labels = domain.Split(new char[] { '.' });
            if (labels.Length < 2)
            {
                return false;
            }
            if (labels[0].Length == 0 || labels[1].Length == 0)
            {
                return false;
            }
            return true;
        }
    }
}
