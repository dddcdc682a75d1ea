/*
 * Splits IMAP command arguments into elements and turns FETCH item lists and body section
 * specifiers into structured values. ParseFetchItems either expands the ALL, FAST and FULL macros
 * or peels recognised items off the front of the uppercased list one at a time, with GrabRFC822
 * and GrabBody deciding how far each RFC822 or BODY item extends. ParseBodySection turns one BODY
 * item string, such as those ParseFetchItems yields, into a BodySection with its section name,
 * arguments and byte range. ParseArgumentLine is the general tokenizer for quoted strings,
 * parenthesized lists and bare tokens, and ParseBodySection reuses it for header field lists.
 * ImapHelper supplies the bracket matching and literal wrapping, and none of these classes keep
 * state between calls.
 */
using System;
using System.Collections;

namespace EvbeDex.ZallaLio.MailStore
{
    /// <summary>
    /// Class describing a body section query in an imap fetch command
    /// </summary>
    public class BodySection
    {
        /// <summary>
        /// After ParseBodySection this holds one of HEADER.FIELDS.NOT, HEADER.FIELDS, HEADER, MIME,
        /// TEXT or SUBSECTION.
        /// </summary>
        public string sectionName = "";
        /// <summary>
        /// Holds the item text up to its closing bracket, plus "&lt;start&gt;" when a range was
        /// given, so BODY[TEXT]&lt;10.20&gt; gives BODY[TEXT]&lt;10&gt;.
        /// </summary>
        public string responseItem = "";
        /// <summary>
        /// Holds the header field names for the HEADER.FIELDS forms and the dot-separated parts for
        /// SUBSECTION, and is empty otherwise.
        /// </summary>
        public string[] sectionArgs = new string[0];
        /// <summary>
        /// The value -1 marks "no range" only while parsing, because ParseBodySection replaces it
        /// with 0 before returning when no range was found.
        /// </summary>
        public int startOffset = -1;
        /// <summary>
        /// Stays int.MaxValue unless the range supplies a length.
        /// </summary>
        public int maxBytes = int.MaxValue;
    }

    /// <summary>
    /// Parser class for Imap argument lines read from a TcpStream
    /// </summary>
    public class ImapParser
    {
        /// <summary>
        /// Returns the text between the first '[' and the first ']', or "" when either is missing
        /// or they are out of order, so "BODY.PEEK[HEADER]" gives "HEADER".
        /// </summary>
        private static string StripBodySection(string fetchItem)
        {
            int lsbIndex = fetchItem.IndexOf('[');
            int rsbIndex = fetchItem.IndexOf(']');

            if (lsbIndex != -1 && rsbIndex != -1 && rsbIndex > lsbIndex)
                return fetchItem.Substring(lsbIndex + 1, rsbIndex - lsbIndex - 1);

            return "";
        }

        public static BodySection ParseBodySection(string partItem)
        {
            // Only the bracket contents are uppercased, while partItem is used exactly as given
            // for the range and for responseItem.
            string bodyString = StripBodySection(partItem).ToUpperInvariant();
            BodySection section = new BodySection();
            section.responseItem = partItem;

            // The longest prefix is tested first because HEADER.FIELDS.NOT starts with
            // HEADER.FIELDS and both start with HEADER, so any other order would misclassify them.
            if (bodyString.StartsWith("HEADER.FIELDS.NOT"))
            {
                section.sectionName = "HEADER.FIELDS.NOT";
                // Removing the keyword leaves the field list, so "HEADER.FIELDS.NOT (DATE FROM)"
                // becomes " (DATE FROM)" and then the arguments DATE and FROM.
                bodyString = bodyString.Replace("HEADER.FIELDS.NOT", "");
                section.sectionArgs = ParseArgumentLine(StripParenthesis(bodyString));
            }
            else if (bodyString.StartsWith("HEADER.FIELDS"))
            {
                section.sectionName = "HEADER.FIELDS";
                bodyString = bodyString.Replace("HEADER.FIELDS", "");
                section.sectionArgs = ParseArgumentLine(StripParenthesis(bodyString));
            }
            else if (bodyString.StartsWith("HEADER"))
            {
                section.sectionName = "HEADER";
                section.sectionArgs = new string[0];
            }
            else if (bodyString.StartsWith("MIME"))
            {
                section.sectionName = "MIME";
                section.sectionArgs = new string[0];
            }
            else if (bodyString.StartsWith("TEXT"))
            {
                section.sectionName = "TEXT";
                section.sectionArgs = new string[0];
            }
            else
            {
                // Everything else, including a numeric part path or the empty section of BODY[],
                // is a SUBSECTION: "1.2" gives {"1","2"} and "" gives no arguments.
                section.sectionName = "SUBSECTION";
                section.sectionArgs = bodyString.Length == 0 ? new string[0] : bodyString.Split('.');
            }

            // Check for start / size
            int lastAngleBracket = partItem.IndexOf("<");

            // The first '<' in the item is used, and a range only counts when the item also ends
            // with '>'.
            if (lastAngleBracket != -1 && partItem.EndsWith(">"))
            {
                // Takes the text between that '<' and the final '>', so BODY[]<0.2048> gives
                // "0.2048", which becomes start 0 and length 2048.
                string fields = partItem.Substring(lastAngleBracket + 1, partItem.Length - lastAngleBracket - 2);
                string[] fieldsSplit = fields.Split('.');
                // Anything other than exactly two dot-separated parts leaves the defaults, so
                // <100> alone sets no range.
                if (fieldsSplit.Length == 2)
                {
                    // A non-numeric or overflowing number is ignored; if only the second one
                    // fails, startOffset is already set while maxBytes stays int.MaxValue.
                    try
                    {
                        section.startOffset = Convert.ToInt32(fieldsSplit[0]);
                        section.maxBytes = Convert.ToInt32(fieldsSplit[1]);
                    }
                    catch
                    {

                    }
                }
            }

            // Set response item to convert "<" "," to "<.."
            section.responseItem = partItem.Substring(0, partItem.IndexOf("]") + 1);
            // The preceding IndexOf(']') + 1 keeps the bracket, and it is 0 when there is no ']',
            // which leaves an empty base. The echoed item carries only the start offset, and
            // without a range startOffset becomes 0 so callers can use it directly as an offset.
            if (section.startOffset != -1)
                section.responseItem += string.Format("<{0}>", section.startOffset);
            else
                section.startOffset = 0;


            return section;
        }


        /// <summary>
        /// Strip the parenthesis off of an Imap list
        /// </summary>
        /// <param name="parenthesizedList"></param>
        public static string StripParenthesis(string parenthesizedList)
        {
            // Trimming first stops surrounding spaces from hiding the parentheses.
            parenthesizedList = parenthesizedList.Trim();

            // Only one outer pair is removed, and only when both ends match, so "(A" comes back
            // unchanged.
            if (parenthesizedList.StartsWith("(") && parenthesizedList.EndsWith(")"))
            {
                parenthesizedList = parenthesizedList.Substring(1, parenthesizedList.Length - 2);
            }

            return parenthesizedList;
        }

        /// <summary>
        /// Parse an Imap argument line to remove quoting and where it's 
        /// possible unique the elements for regular processing
        /// </summary>
        /// <param name="argumentLine">Imap argument line</param>
        /// <returns>An array of parsed arguments</returns>
        public static string[] ParseArgumentLine(string argumentLine)
        {
            // In this copy each escaped backslash and each escaped quote becomes two asterisks, so
            // lengths and indices match argumentLine. The closing-quote search reads trial while
            // substrings come from argumentLine. Escaped backslashes are replaced first, so in \\"
            // the quote still ends the string.
            string trial = argumentLine.Replace("\\\\", "**").Replace(@"\""", "**");

            ArrayList parsedList = new ArrayList();

            int elementStart = 0;
            int strIndex = 0;
            int stop = 0;

            // Determine parenthesis match
            strIndex = -1;
            // strIndex starts at -1 because the loop pre-increments. Each case leaves strIndex on
            // the last character it consumed, and the next pass steps past it.
            while (++strIndex < argumentLine.Length)
            {
                switch (argumentLine[strIndex])
                {
                    // String literal
                    case '"':
                            // Quoted strings are kept with their quotes and escapes, and an
                            // opening quote at the end of the line is malformed.
                            elementStart = strIndex;
                            if (++strIndex >= argumentLine.Length)
                                throw new System.Exception("Malformed Imap argument line");

                            // An empty string is added as two quote characters.
                            if (argumentLine[strIndex] == '"')
                            {
                                parsedList.Add("\"\"");
                                strIndex++;
                            }
                            else
                            {
                                // Scans trial for the next unescaped quote, and reaching the end
                                // of the line means the string is unterminated, which throws.
                                do
                                {
                                    stop = strIndex + 1;
                                    strIndex = stop;
                                }
                                while (stop < argumentLine.Length && trial[strIndex] != '\"');

                                if (strIndex >= argumentLine.Length)
                                    throw new System.Exception("Malformed Imap argument line");

                                // The closing quote must be followed by a space or end the line,
                                // so "a"b is rejected.
                                if (strIndex + 1 < argumentLine.Length && argumentLine[strIndex + 1] != ' ')
                                    throw new System.Exception("Malformed Imap argument line");

                                // For example, "a b" X yields "a b" with its quotes, then X.
                                parsedList.Add(argumentLine.Substring(elementStart, strIndex + 1 - elementStart));
                            }
                            break;

                    // Parenthesized list
                    case '(':
                            // A parenthesized list is kept whole with its parentheses, to be split
                            // later with StripParenthesis and another call.
                            elementStart = strIndex;
                            if (++strIndex >= argumentLine.Length)
                                throw new System.Exception("Malformed Imap argument line");

                            if (argumentLine[strIndex] == ')')
                            {
                                parsedList.Add("()");
                                strIndex++;
                                continue;
                            }

                            // stop counts open parentheses. The scan ends on the ')' that brings
                            // it to 0, or throws if the line ends first, and parentheses inside
                            // quoted strings are counted too.
                            stop = 1;
                            while (stop > 0 && ++strIndex < argumentLine.Length)
                            {
                                switch (argumentLine[strIndex])
                                {
                                    case ')':
                                        stop--;
                                        break;
                                    case '(':
                                        stop++;
                                        break;
                                    default:
                                        break;
                                }
                            }
                            
                            if (strIndex >= argumentLine.Length)
                                throw new System.Exception("Malformed Imap argument line");

                            // As with strings, the closing parenthesis must be followed by a space
                            // or end the line.
                            if (strIndex + 1 < argumentLine.Length && argumentLine[strIndex + 1] != ' ')
                                throw new System.Exception("Malformed Imap argument line");

                            parsedList.Add(argumentLine.Substring(elementStart, strIndex + 1 - elementStart));
                            break;

                    // Skip whitespace
                    case ' ':
                            // Spaces between elements are skipped, so runs of spaces produce no
                            // empty elements.
                            continue;

                    // Grab the token and skip to the next whitespace
                    default:
                            // This is a token
                            elementStart = strIndex;
                            // A bare token runs to the next space, but a '[' jumps to the first
                            // ']' after it. This keeps spaces inside a section, as in
                            // BODY[HEADER.FIELDS (DATE FROM)], within one token.
                            while (++strIndex < argumentLine.Length)
                            {
                                if (argumentLine[strIndex] == ' ')
                                    break;

                                if (argumentLine[strIndex] == '[')
                                {
                                    strIndex = ImapHelper.GetSquareBracketEndIndex(argumentLine, strIndex);
                                    // A '[' with no later ']' makes the line malformed.
                                    if (strIndex == -1)
                                        throw new System.Exception("Mailformed Imap argument line");
                                }
                            }

                            // strIndex is on the terminating space or at the end, so the space is
                            // not part of the token.
                            parsedList.Add(argumentLine.Substring(elementStart, strIndex - elementStart));
                            break;
                }
            }

            // Elements come back in input order.
            return (string[])parsedList.ToArray(typeof(string));
        }

        /// <summary>
        /// Parses an Imap fetch arguments into single argument lines
        /// </summary>
        /// <param name="fetchItemArg">The fetch arg textual parameter</param>
        /// <returns>An array of fetch items formatted as if they were sent as individual lines by the client</returns>
        public static string[] ParseFetchItems(string fetchItemArg)
        {
            ArrayList fetchItems = new ArrayList();

            // A leading '(' and a trailing ')' are removed independently, so a list with only one
            // of them is still accepted.
            fetchItemArg = fetchItemArg.Trim();

            if (fetchItemArg.StartsWith("("))
                fetchItemArg = fetchItemArg.Substring(1);

            if (fetchItemArg.EndsWith(")"))
                fetchItemArg = fetchItemArg.Substring(0, fetchItemArg.Length - 1);

            // Uppercasing makes the keywords case-insensitive, and the returned items, section
            // text included, are uppercase too.
            fetchItemArg = fetchItemArg.ToUpperInvariant().Trim();

            // The macros are expanded only when they are the whole argument, so "(ALL)" gives four
            // items.
            if (fetchItemArg == "ALL")
                return new string[] { "FLAGS", "INTERNALDATE", "RFC822.SIZE", "ENVELOPE" };

            if (fetchItemArg == "FAST")
                return new string[] { "FLAGS", "INTERNALDATE", "RFC822.SIZE" };

            if (fetchItemArg == "FULL")
                return new string[] { "FLAGS", "INTERNALDATE", "RFC822.SIZE", "ENVELOPE", "BODY" };

            try
            {
                // Each branch removes what it matched and trims, so the loop ends when nothing is
                // left, and an empty argument gives an empty array. For example, "FLAGS
                // BODY.PEEK[HEADER]<0.100> UID" gives FLAGS, BODY.PEEK[HEADER]<0.100> and UID.
                while (fetchItemArg.Length > 0)
                {
                    if (fetchItemArg.StartsWith("ENVELOPE"))
                    {
                        fetchItems.Add("ENVELOPE");
                        fetchItemArg = fetchItemArg.Substring(8).Trim();
                    }
                    else if (fetchItemArg.StartsWith("FLAGS"))
                    {
                        fetchItems.Add("FLAGS");
                        fetchItemArg = fetchItemArg.Substring(5).Trim();
                    }
                    else if (fetchItemArg.StartsWith("INTERNALDATE"))
                    {
                        fetchItems.Add("INTERNALDATE");
                        fetchItemArg = fetchItemArg.Substring(12).Trim();
                    }
                    else if (fetchItemArg.StartsWith("RFC822"))
                    {
                        fetchItems.Add(GrabRFC822(ref fetchItemArg));
                    }
                    else if (fetchItemArg.StartsWith("BODYSTRUCTURE"))
                    {
                        fetchItems.Add("BODYSTRUCTURE");
                        fetchItemArg = fetchItemArg.Substring(13).Trim();
                    }
                    else if (fetchItemArg.StartsWith("BODY"))
                    {
                        fetchItems.Add(GrabBody(ref fetchItemArg));
                    }
                    else if (fetchItemArg.StartsWith("UID"))
                    {
                        fetchItems.Add("UID");
                        fetchItemArg = fetchItemArg.Substring(3).Trim();
                    }
                    else
                        throw new System.Exception("Invalid fetch argument");
                }
            }
            catch
            {
                // Any unknown or malformed item makes the whole list invalid, and null is returned
                // instead of a partial list.
                return null;
            }

            return (string[])fetchItems.ToArray(typeof(string));
        }

        /// <summary>
        /// Cuts the RFC822 item off the front of fetchItemArg and leaves the trimmed rest in it.
        /// Each endIndex is the length of the matched keyword, from 6 for plain RFC822 to 13 for
        /// RFC822.HEADER.
        /// </summary>
        private static string GrabRFC822(ref string fetchItemArg)
        {
            // Inside ParseFetchItems this exception turns into a null result.
            if (!fetchItemArg.StartsWith("RFC822"))
                throw new System.Exception("I wrote bad code");

            string item;
            int endIndex = 6;

            if (fetchItemArg.StartsWith("RFC822.PEEK"))
                endIndex = 11;
            else if (fetchItemArg.StartsWith("RFC822.HEADER"))
                endIndex = 13;
            else if (fetchItemArg.StartsWith("RFC822.SIZE"))
                endIndex = 11;
            else if (fetchItemArg.StartsWith("RFC822.TEXT"))
                endIndex = 11;

            item = fetchItemArg.Substring(0, endIndex);
            fetchItemArg = fetchItemArg.Substring(endIndex).Trim();

            return item;
        }

        /// <summary>
        /// Cuts one BODY or BODY.PEEK item, with an optional [section] and &lt;range&gt;, off the
        /// front of fetchItemArg. For "BODY[1.2]&lt;0.50&gt; FLAGS", endIndex goes from 4 to the
        /// ']' at 8 and then 9, then to the '&gt;' at 14 and then 15, returning
        /// BODY[1.2]&lt;0.50&gt; and leaving FLAGS.
        /// </summary>
        private static string GrabBody(ref string fetchItemArg)
        {
            if (!fetchItemArg.StartsWith("BODY"))
                throw new System.Exception("Invalid fetch argument");

            string item;
            int endIndex = 4;

            // An endIndex of 9 marks BODY.PEEK, which is only accepted with a section, while plain
            // BODY without one is returned as is.
            if (fetchItemArg.StartsWith("BODY.PEEK"))
                endIndex = 9;

            // The section runs to the first ']' and includes it, and an unclosed '[' throws.
            if (fetchItemArg.Length > endIndex && fetchItemArg[endIndex] == '[')
            {
                do
                {
                    if (++endIndex >= fetchItemArg.Length)
                        throw new System.Exception("Invalid fetch argument");
                }
                while (fetchItemArg[endIndex] != ']');

                endIndex++;
            }
            else if (endIndex == 9)
                throw new System.Exception("Invalid fetch argument");

            // A range is recognised only directly after the keyword or section, and it runs to the
            // first '>'.
            if (fetchItemArg.Length > endIndex && fetchItemArg[endIndex] == '<')
            {
                do
                {
                    if (++endIndex >= fetchItemArg.Length)
                        throw new System.Exception("Invalid fetch argument");
                }
                while (fetchItemArg[endIndex] != '>');

                endIndex++;
            }

            item = fetchItemArg.Substring(0, endIndex);
            fetchItemArg = fetchItemArg.Substring(endIndex).Trim();

            return item;
        }
    }

    /// <summary>
    /// Utility class holding Helper static methods used by the Imap class
    /// </summary>
    public class ImapHelper
    {
        /// <summary>
        /// Returns the index of the ')' that matches the '(' at startIndex by counting depth, so
        /// "(a(b))" from 0 gives 5. It returns -1 if the text ends while a parenthesis is still
        /// open and throws if startIndex is not on '('.
        /// </summary>
        public static int GetQuotedStringEndIndex(string text, int startIndex)
        {
            if (text[startIndex] != '(')
                throw new System.Exception("startIndex does not reference the start of a parenthesized list in the text string.");

            int parenDepth = 0;
            for (int i = startIndex; i < text.Length; i++)
            {
                if (text[i] == '(')
                    parenDepth++;
                else if (text[i] == ')')
                {
                    parenDepth--;
                    if (parenDepth == 0)
                        return i;
                }
            }

            return -1;
        }

        /// <summary>
        /// Returns the first ']' at or after startIndex without considering nesting, or -1 when
        /// there is none, which ParseArgumentLine treats as malformed.
        /// </summary>
        public static int GetSquareBracketEndIndex(string text, int startIndex)
        {
            if (text[startIndex] != '[')
                throw new System.Exception("startIndex does not reference a left square bracket.");

            return text.IndexOf(']', startIndex);
        }

        /// <summary>
        /// Builds an IMAP literal: the length in braces, CRLF, then the text. The doubled braces in
        /// the format are literal braces, so "abc" gives {3}\r\nabc, and the count is text.Length
        /// in characters.
        /// </summary>
        public static string WrapInLiteral(string text)
        {
            return string.Format("{{{0}}}\r\n{1}", text.Length, text);
        }
    }
}
