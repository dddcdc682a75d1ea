/*
 * Evaluates an IMAP SEARCH request against one mailbox and returns the matching messages. DoSearch
 * first rewrites single-token negated flag phrases and checks an optional CHARSET prefix. It then
 * walks the tokens once. Each search key and its arguments become a SearchKey in a list, while UID
 * and sequence sets go into one MessageSet. A pending NOT is tracked by the list length at which
 * it began, so whatever the next key adds is folded into a NotKey. Messages are then scanned in
 * mailbox order, filtered by the sets and tested against every key, and matches within the
 * requested window are returned as MessageID entries; a malformed token instead stops parsing with
 * a rejection text and a false result.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Text.RegularExpressions;

namespace EvbeDex.ZallaLio.MailStore
{
    /// <summary>
    /// Has no fields, so each DoSearch call builds its own key list and message set and calls do
    /// not affect one another.
    /// </summary>
    public class MailboxAnalyzer
    {
        /// <summary>
        /// Unquotes a search string argument. When it is longer than one character and starts with
        /// a double quote, the first and last characters are dropped and escaped backslashes and
        /// quotes are unescaped; anything else comes back unchanged. Example: the token "say
        /// \"hi\"" with its outer quotes becomes say "hi". Only the first character is checked; the
        /// last is dropped whatever it is.
        /// </summary>
        private string CleanQuotedString(string quotedString)
        {
            // A lone quote character fails the length test and is returned as is, which keeps the
            // Substring length at zero or more.
            if (quotedString.Length > 1 && quotedString[0] == '"')
            {
                // strip initial & ending quote characters, and convert backslashed quotes/backslashes
                return quotedString.Substring(1, quotedString.Length - 2).Replace("\\\\", "\\").Replace("\\\"", "\"");
            }
            return quotedString;
        }

        /// <summary>
        /// Parses searchArguments into keys and fills matchedMessages with the matches from the
        /// startIndex-th to the endIndex-th, counted from zero with both ends included; a negative
        /// bound means no limit on that side. Returns false with rejectionInfo set on an
        /// unsupported charset or any malformed or unknown token, and true otherwise, even when
        /// nothing matches.
        /// </summary>
        public bool DoSearch(Mailbox mailbox, string[] searchArguments, int startIndex, int endIndex, ref ArrayList matchedMessages, ref string rejectionInfo)
        {
            int i;
            string arg;					// shortcut variable

            string sValue = null;
            string sValue2 = null;

            // Copies the mailbox's message array into a list, so the scan works on the message
            // order and membership as they were when the search began.
            List<MailMessage> Messages = new List<MailMessage>(mailbox.MessageArr);

            ArrayList Criteria = new ArrayList();
            // Both ref outputs are reset before any early return, so a rejected search still hands
            // back an empty result list.
            matchedMessages = new ArrayList();
            rejectionInfo = "";

            SearchKey nextCriteria;
            SearchKey criteria;

            // Turned on once a UID or sequence set is accepted; from then on the scan skips every
            // message outside that kind of set.
            bool uidSearch = false;
            bool sequenceSearch = false;
            int negateFrom = -1;			// count of Criteria at a pending NOT, else -1

            // Collects every sequence-set and UID-set token of the request; the two flags above
            // decide whether the scan consults it.
            MessageSet messageSet = new MessageSet();

            // quick nomalization of flags
            for (i = 0; i < searchArguments.Length; i++)
            {
                // Rewrites tokens that carry a whole negated flag phrase as one token into the
                // matching UN key before the main parse sees them. The match ignores case, and the
                // caller's array is changed in place. When NOT and SEEN arrive as separate tokens
                // they are left alone and handled by the NOT case below.
                switch (searchArguments[i].ToLowerInvariant())
                {
                    case "(not deleted)":
                        searchArguments[i] = "undeleted";
                        break;
                    case "(not answered)":
                        searchArguments[i] = "unanswered";
                        break;
                    case "(not flagged)":
                        searchArguments[i] = "unflagged";
                        break;
                    case "(not draft)":
                        searchArguments[i] = "undraft";
                        break;
                    case "(not seen)":
                        searchArguments[i] = "unseen";
                        break;

                    // Same rewrite for the phrase when it arrives without parentheses.
                    case "not deleted":
                        searchArguments[i] = "undeleted";
                        break;
                    case "not answered":
                        searchArguments[i] = "unanswered";
                        break;
                    case "not flagged":
                        searchArguments[i] = "unflagged";
                        break;
                    case "not draft":
                        searchArguments[i] = "undraft";
                        break;
                    case "not seen":
                        searchArguments[i] = "unseen";
                        break;
                }
            }

            // Starts at -1 because the loop pre-increments; with a CHARSET prefix it is set to 1
            // so parsing begins at the third token.
            i = -1;

            // charset is currently ignored in ZallaLio (we only support literal comparison)
            if (searchArguments.Length > 1 && searchArguments[0].ToUpperInvariant() == "CHARSET")
            {
                // Only US-ASCII is accepted, compared case-insensitively; any other charset
                // rejects the whole search. A lone CHARSET token fails the length test above and
                // reaches the default case like any unknown word.
                if (searchArguments[1].ToUpperInvariant() != "US-ASCII")
                {
                    rejectionInfo = "charset not supported";
                    return false;
                }
                i = 1;
            }

            // Each pass reads one search key. Keys that take arguments advance i past them, so
            // after the switch i points at the last token consumed.
            while (++i < searchArguments.Length)
            {
                // Key names match regardless of case. Every key added to Criteria must hold for a
                // message to match, so the list acts as an AND of all keys.
                switch (searchArguments[i].ToUpperInvariant())
                {
                    case "ALL":		// no arguments
                        criteria = new AllKey();
                        Criteria.Add(criteria);
                        break;

                    case "ANSWERED":		// no arguments
                        criteria = new FlagKey("ANSWERED", false);
                        Criteria.Add(criteria);
                        break;

                    case "BCC":		// string argument required
                        if (searchArguments.Length > i + 1)
                        {
                            i++;
                            // String arguments are unquoted here. A missing argument rejects the
                            // search instead of reading past the end of the array.
                            arg = CleanQuotedString(searchArguments[i]);
                            criteria = new HeaderKey("BCC", arg);
                            Criteria.Add(criteria);
                        }
                        else
                        {
                            rejectionInfo = "invalid arguments";
                            return false;
                        }
                        break;

                    case "BEFORE":		// date required
                        if (searchArguments.Length > i + 1)
                        {
                            i++;
                            arg = CleanQuotedString(searchArguments[i]);
                            try
                            {
                                // DateTime.Parse uses the current culture, so whether a date
                                // string parses depends on that culture's month names and field
                                // order. A parse failure is caught below and rejects the search.
                                DateTime DateToSet = DateTime.Parse(arg);
                                // BEFORE, ON and SINCE all build an InternalDateKey and differ
                                // only in the three flags passed with the date. SENTBEFORE, SENTON
                                // and SENTSINCE use the same three flag patterns on an
                                // RFC822DateKey.
                                criteria = new InternalDateKey(DateToSet, true, false, false);
                                Criteria.Add(criteria);
                            }
                            catch
                            {
                                rejectionInfo = "invalid arguments";
                                return false;
                            }
                        }
                        else
                        {
                            rejectionInfo = "invalid arguments";
                            return false;
                        }
                        break;

                    case "BODY":		// string argument required
                        if (searchArguments.Length > i + 1)
                        {
                            i++;
                            arg = CleanQuotedString(searchArguments[i]);
                            criteria = new BodyKey(arg);
                            Criteria.Add(criteria);
                        }
                        else
                        {
                            rejectionInfo = "invalid arguments";
                            return false;
                        }
                        break;

                    case "CC":		// string argument required
                        if (searchArguments.Length > i + 1)
                        {
                            i++;
                            arg = CleanQuotedString(searchArguments[i]);
                            criteria = new HeaderKey("CC", arg);
                            Criteria.Add(criteria);
                        }
                        else
                        {
                            rejectionInfo = "invalid arguments";
                            return false;
                        }
                        break;

                    case "DELETED":		// no arguments
                        criteria = new FlagKey("DELETED", false);
                        Criteria.Add(criteria);
                        break;

                    case "DRAFT":		// no arguments
                        criteria = new FlagKey("DRAFT", false);
                        Criteria.Add(criteria);
                        break;

                    case "FLAGGED":		// no arguments
                        criteria = new FlagKey("FLAGGED", false);
                        Criteria.Add(criteria);
                        break;

                    case "FORWARDED":		// no arguments
                        criteria = new FlagKey("FORWARDED", false);
                        Criteria.Add(criteria);
                        break;

                    case "FROM":		// string argument required
                        if (searchArguments.Length > i + 1)
                        {
                            i++;
                            arg = CleanQuotedString(searchArguments[i]);
                            criteria = new HeaderKey("FROM", arg);
                            Criteria.Add(criteria);
                        }
                        else
                        {
                            rejectionInfo = "invalid arguments";
                            return false;
                        }
                        break;

                    case "HEADER":		// 2 string arguments required
                        if (searchArguments.Length > i + 2)
                        {
                            i += 2;
                            // The header field name is taken raw, without unquoting; only the
                            // value passes through CleanQuotedString. Example: HEADER X-Tag "a b"
                            // gives field X-Tag and value a b.
                            sValue = searchArguments[i - 1];
                            sValue2 = CleanQuotedString(searchArguments[i]);
                            criteria = new HeaderKey(sValue, sValue2);
                            Criteria.Add(criteria);
                        }
                        else
                        {
                            rejectionInfo = "invalid arguments";
                            return false;
                        }
                        break;

                    case "KEYWORD":		// atom argument required
                        if (searchArguments.Length > i + 1)
                        {
                            i++;
                            arg = searchArguments[i].Replace("\\", "");	// \any-char shall be read as just the character
                            // Keywords go through the same FlagKey as the system flags. The
                            // boolean is false here and true in UNKEYWORD, the same split every UN
                            // form below uses.
                            criteria = new FlagKey(arg, false);
                            Criteria.Add(criteria);
                        }
                        else
                        {
                            rejectionInfo = "invalid arguments";
                            return false;
                        }
                        break;

                    case "LARGER":		// numeric required
                        if (searchArguments.Length > i + 1)
                        {
                            i++;
                            sValue = searchArguments[i];
                            try
                            {
                                // Convert.ToInt32 throws on non-numeric text or on a value beyond
                                // int range, such as 3000000000, and the catch turns that into a
                                // rejection. Negative numbers are passed on as given.
                                int size = Convert.ToInt32(sValue);
                                criteria = new SizeKey(size, false);
                                Criteria.Add(criteria);
                            }
                            catch
                            {
                                rejectionInfo = "invalid arguments";
                                return false;
                            }
                        }
                        else
                        {
                            rejectionInfo = "invalid arguments";
                            return false;
                        }
                        break;

                    case "NEW":		// no arguments
                        // NEW adds two keys, RECENT set and SEEN clear, and both must hold. Under
                        // NOT the two are wrapped together in one NotKey, not negated one by one.
                        criteria = new FlagKey("RECENT", false);
                        Criteria.Add(criteria);
                        criteria = new FlagKey("SEEN", true);
                        Criteria.Add(criteria);
                        break;

                    // NOT produces no key of its own. The keys that the next search key adds are
                    // replaced below by one NotKey, so "NOT FROM x" and "NOT UNSEEN" work as well
                    // as "NOT SEEN", and "NOT NOT" cancels out. When NOT is the last token, it is
                    // ignored.
                    case "NOT":		// search argument required
                        // A first NOT records the current key count, and a second one before any
                        // key clears it, so an even run of NOTs cancels. Example: NOT NOT NOT SEEN
                        // records, clears and records again, leaving SEEN negated. The continue
                        // skips the folding step after the switch, so the NOT itself is never
                        // folded.
                        negateFrom = (negateFrom < 0) ? Criteria.Count : -1;
                        continue;

                    case "OLD":		// no arguments
                        // OLD tests RECENT with the boolean true, the same value the UN forms
                        // pass.
                        criteria = new FlagKey("RECENT", true);
                        Criteria.Add(criteria);
                        break;

                    case "ON":		// date required
                        if (searchArguments.Length > i + 1)
                        {
                            i++;
                            arg = CleanQuotedString(searchArguments[i]);
                            try
                            {
                                DateTime DateToSet = DateTime.Parse(arg);
                                criteria = new InternalDateKey(DateToSet, false, true, false);
                                Criteria.Add(criteria);
                            }
                            catch
                            {
                                rejectionInfo = "invalid arguments";
                                return false;
                            }
                        }
                        else
                        {
                            rejectionInfo = "invalid arguments";
                            return false;
                        }
                        break;

                    case "RECENT":		// no arguments
                        criteria = new FlagKey("RECENT", false);
                        Criteria.Add(criteria);
                        break;

                    case "REPLIED":		// no arguments
                        criteria = new FlagKey("REPLIED", false);
                        Criteria.Add(criteria);
                        break;

                    case "SEEN":		// no arguments
                        criteria = new FlagKey("SEEN", false);
                        Criteria.Add(criteria);
                        break;

                    case "SENTBEFORE":		// date required
                        if (searchArguments.Length > i + 1)
                        {
                            i++;
                            arg = CleanQuotedString(searchArguments[i]);
                            try
                            {
                                DateTime DateToSet = DateTime.Parse(arg);
                                criteria = new RFC822DateKey(DateToSet, true, false, false);
                                Criteria.Add(criteria);
                            }
                            catch
                            {
                                rejectionInfo = "invalid arguments";
                                return false;
                            }
                        }
                        else
                        {
                            rejectionInfo = "invalid arguments";
                            return false;
                        }
                        break;

                    case "SENTON":		// date required
                        if (searchArguments.Length > i + 1)
                        {
                            i++;
                            arg = CleanQuotedString(searchArguments[i]);
                            try
                            {
                                DateTime DateToSet = DateTime.Parse(arg);
                                criteria = new RFC822DateKey(DateToSet, false, true, false);
                                Criteria.Add(criteria);
                            }
                            catch
                            {
                                rejectionInfo = "invalid arguments";
                                return false;
                            }
                        }
                        else
                        {
                            rejectionInfo = "invalid arguments";
                            return false;
                        }
                        break;

                    case "SENTSINCE":		// date required
                        if (searchArguments.Length > i + 1)
                        {
                            i++;
                            arg = CleanQuotedString(searchArguments[i]);
                            try
                            {
                                DateTime DateToSet = DateTime.Parse(arg);
                                // SENTSINCE differs from SENTON only in its last flag, as SINCE
                                // differs from ON.
                                criteria = new RFC822DateKey(DateToSet, false, true, true);
                                Criteria.Add(criteria);
                            }
                            catch
                            {
                                rejectionInfo = "invalid arguments";
                                return false;
                            }
                        }
                        else
                        {
                            rejectionInfo = "invalid arguments";
                            return false;
                        }
                        break;

                    case "SINCE":		// date required
                        if (searchArguments.Length > i + 1)
                        {
                            i++;
                            arg = CleanQuotedString(searchArguments[i]);
                            try
                            {
                                DateTime DateToSet;
                                try
                                {
                                    // SINCE alone tries the invariant culture first and falls back
                                    // to the current culture, so a date string valid in either is
                                    // accepted. The other date keys use only the current culture.
                                    DateToSet = DateTime.Parse(arg, System.Globalization.CultureInfo.InvariantCulture);
                                }
                                catch
                                {
                                    // If this second parse also throws, the outer catch rejects
                                    // the search.
                                    DateToSet = DateTime.Parse(arg);
                                }
                                criteria = new InternalDateKey(DateToSet, false, true, true);
                                Criteria.Add(criteria);
                            }
                            catch
                            {
                                rejectionInfo = "invalid arguments";
                                return false;
                            }
                        }
                        else
                        {
                            rejectionInfo = "invalid arguments";
                            return false;
                        }
                        break;

                    case "SMALLER":		// numeric argument required
                        if (searchArguments.Length > i + 1)
                        {
                            i++;
                            sValue = searchArguments[i];
                            try
                            {
                                int size = Convert.ToInt32(sValue);
                                // SMALLER differs from LARGER only in the boolean passed to
                                // SizeKey.
                                criteria = new SizeKey(size, true);
                                Criteria.Add(criteria);
                            }
                            catch
                            {
                                rejectionInfo = "invalid arguments";
                                return false;
                            }
                        }
                        else
                        {
                            rejectionInfo = "invalid arguments";
                            return false;
                        }
                        break;

                    case "SUBJECT":		// string argument required
                        if (searchArguments.Length > i + 1)
                        {
                            i++;
                            arg = CleanQuotedString(searchArguments[i]);
                            criteria = new HeaderKey("SUBJECT", arg);
                            Criteria.Add(criteria);
                        }
                        else
                        {
                            rejectionInfo = "invalid arguments";
                            return false;
                        }
                        break;

                    case "TEXT":		// string argument required
                        if (searchArguments.Length > i + 1)
                        {
                            i++;
                            arg = CleanQuotedString(searchArguments[i]);
                            criteria = new TextKey(arg);
                            Criteria.Add(criteria);
                        }
                        else
                        {
                            rejectionInfo = "invalid arguments";
                            return false;
                        }
                        break;

                    case "TO":		// string argument required
                        if (searchArguments.Length > i + 1)
                        {
                            i++;
                            arg = CleanQuotedString(searchArguments[i]);
                            criteria = new HeaderKey("TO", arg);
                            Criteria.Add(criteria);
                        }
                        else
                        {
                            rejectionInfo = "invalid arguments";
                            return false;
                        }
                        break;

                    case "UID":		// message set argument required
                        if (searchArguments.Length > i + 1)
                        {
                            i++;
                            // The UID set is taken raw. When AddUIDSet returns false the token is
                            // still consumed, this token enables no UID filtering, and parsing
                            // goes on without a rejection. After a NOT it adds no key, so the
                            // check below rejects it.
                            sValue = searchArguments[i];
                            // returned value of UID search should be used, to limit the scope of the search
                            if (messageSet.AddUIDSet(sValue))
                                uidSearch = true;
                        }
                        else
                        {
                            rejectionInfo = "invalid arguments";
                            return false;
                        }
                        break;

                    case "UNANSWERED":		// no arguments
                        criteria = new FlagKey("ANSWERED", true);
                        Criteria.Add(criteria);
                        break;

                    case "UNDELETED":		// no arguments
                        criteria = new FlagKey("DELETED", true);
                        Criteria.Add(criteria);
                        break;

                    case "UNDRAFT":		// no arguments
                        criteria = new FlagKey("DRAFT", true);
                        Criteria.Add(criteria);
                        break;

                    case "UNFLAGGED":		// no arguments
                        criteria = new FlagKey("FLAGGED", true);
                        Criteria.Add(criteria);
                        break;

                    case "UNKEYWORD":		// atom argument required
                        if (searchArguments.Length > i + 1)
                        {
                            i++;
                            arg = searchArguments[i].Replace("\\", "");	// \any-char shall be read as just the character
                            criteria = new FlagKey(arg, true);
                            Criteria.Add(criteria);
                        }
                        else
                        {
                            rejectionInfo = "invalid arguments";
                            return false;
                        }
                        break;

                    case "UNSEEN":		// no arguments
                        criteria = new FlagKey("SEEN", true);
                        Criteria.Add(criteria);
                        break;
                    default:
                        // Any token that is not a known key name is offered to AddSequenceSet, and
                        // the search is rejected if it is refused. Sets added this way collect in
                        // the same MessageSet as UID sets.
                        if (messageSet.AddSequenceSet(searchArguments[i].Trim()))
                        {
                            sequenceSearch = true;
                        }
                        else
                        {
                            rejectionInfo = "invalid arguments";
                            return false;
                        }
                        break;
                }

                // The key after NOT: a sequence set or UID set adds no key and cannot be negated.
                if (negateFrom >= 0)
                {
                    // Runs after the key that follows a NOT. If that key added nothing, it was a
                    // sequence or UID set, which cannot be negated here, and the search is
                    // rejected.
                    if (Criteria.Count == negateFrom)
                    {
                        rejectionInfo = "invalid arguments";
                        return false;
                    }
                    // Moves every key added since the NOT into one NotKey at the end of the list.
                    // Example: with two keys already present, NOT NEW records 2 and NEW adds keys
                    // at positions 2 and 3. Both are then removed and replaced by one NotKey,
                    // leaving three keys.
                    SearchKey[] negated = (SearchKey[])Criteria.GetRange(negateFrom, Criteria.Count - negateFrom).ToArray(typeof(SearchKey));
                    Criteria.RemoveRange(negateFrom, negated.Length);
                    Criteria.Add(new NotKey(negated));
                    // Clears the pending NOT so the next key is not negated.
                    negateFrom = -1;
                }
            }

            // Negative bounds mean no limit: startIndex becomes the first match and endIndex the
            // last message index, which no match count can exceed. Example: 0 and -1 return every
            // match; 2 and 3 return the third and fourth matches.
            if (startIndex < 0)
                startIndex = 0;
            if (endIndex < 0)
                endIndex = Messages.Count - 1;

            // A request made only of sequence or UID sets has no keys, so AllKey gives the inner
            // loop a key to reach its last index. With no keys and no sets, such as an empty
            // argument list or a lone NOT, the inner loop never runs and the result is empty.
            if (Criteria.Count == 0 && (sequenceSearch || uidSearch))
                Criteria.Add(new AllKey());

            int MatchCount = 0;
            MailMessage msg = null;
            // Messages are visited in mailbox order. The one-based position i + 1 is the sequence
            // number used both for filtering and in the result.
            for (i = 0; i < Messages.Count; i++)
            {
                // The sequence filter comes first because it needs only the position; the UID
                // filter needs the message. When both kinds of set were given, a message must pass
                // both. Any exception while testing a message is swallowed, that message counts as
                // not matching, and the scan moves on.
                try
                {
                    //RFC3501 doesn't say anything about sortings, so we'll use the order of the messages in the mailbox.
                    if (sequenceSearch && !messageSet.IsSequenceNumberInMessageSet((uint)(i + 1)))
                    {
                        continue;
                    }
                    msg = Messages[i];
                    if (uidSearch && !messageSet.IsUIDInMessageSet(msg.Uid))
                    {
                        continue;
                    }

                    // Keys are tested in the order they were parsed and the loop stops at the
                    // first failure, so reaching the last index means every key matched.
                    for (int k = 0; k < Criteria.Count; k++)
                    {
                        nextCriteria = (SearchKey)Criteria[k];
                        if (!nextCriteria.Match(msg))
                            break;

                        // if we get here, then the search passed the last criteria
                        if (k == Criteria.Count - 1)
                        {
                            // MatchCount counts every match, whether inside the window or not, so
                            // the window is measured in matches, not in messages.
                            if (MatchCount >= startIndex && MatchCount <= endIndex)
                            {
                                // Each result holds the message UID and its one-based sequence
                                // number.
                                matchedMessages.Add(new MessageID(msg.Uid, i + 1));
                            }
                            MatchCount++;
                        }
                    }
                }
                catch
                {
                }
            }
            // Reaching here means parsing succeeded; an empty match list still returns true.
            return true;
        }
    }
}
