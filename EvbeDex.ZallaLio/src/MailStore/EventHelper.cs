/*
 * Builds outgoing event and alert messages and places each one directly in the mail spool as a
 * pair of files. SendEmailBCC assembles a MIME message, adding a plain-text alternative derived
 * from the HTML when asked. It delivers to the addresses in toAddresses while showing toHeader as
 * the To header. SentAlertEmail writes a plain-text message by hand. Both pass the finished text
 * to AddMessageToSpool, which names both files from one unique spool base name and writes the .eml
 * body and then the .hdr envelope through WriteToSpool. SendEmailBCC swallows every exception,
 * while the other methods let exceptions propagate.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.IO;
using System.Text.RegularExpressions;

using EvbeDex.Common;
using EvbeDex.Common.Text;
using Encoder = EvbeDex.Common.Text.Encoder;

using Abderaware.Net.Mime;

namespace EvbeDex.ZallaLio.MailStore
{
    /// <summary>
    /// Use this class to send an email as an event
    /// </summary>
    public class EventHelper
    {
        /// <summary>
        /// Shared by both send methods, and read through NextPath to choose the spool directory for
        /// each message.
        /// </summary>
        private static SpoolManager spoolMan = new SpoolManager();

        /// <summary>
        /// Only used internally.
        /// </summary>
        private static Regex rxBR = new Regex(@"\<br\s*/?\>", RegexOptions.IgnoreCase);
        /// <summary>
        /// These patterns turn HTML layout into plain-text spacing in SendEmailBCC. rxP matches
        /// only a bare &lt;p&gt; with no attributes.
        /// </summary>
        private static Regex rxP = new Regex(@"\<p\>", RegexOptions.IgnoreCase);
        private static Regex rxHR = new Regex(@"\<hr[^>]*\>", RegexOptions.IgnoreCase);
        private static Regex rxTable = new Regex(@"\<\/?\s*table[^>]*\>", RegexOptions.IgnoreCase);
        private static Regex rxTableRow = new Regex(@"\<\/tr[^>]*\>", RegexOptions.IgnoreCase);
        private static Regex rxTableCellCollapse = new Regex(@"\<\/td[^>]*\>[\s]*\<td[^>]*\>", RegexOptions.IgnoreCase);
        private static Regex rxTableRowCollapse = new Regex(@"\<\/tr[^>]*\>[\s]*\<tr[^>]*\>", RegexOptions.IgnoreCase);
        private static Regex rxTableCell = new Regex(@"\<\/td[^>]*\>", RegexOptions.IgnoreCase);
        /// <summary>
        /// Only used internally.
        /// </summary>
        private static Regex rxEndFont = new Regex(@"\<\/font[^>]*\>", RegexOptions.IgnoreCase);
        /// <summary>
        /// Only used internally.
        /// </summary>
        private static Regex rxHeadBlock = new Regex(@"\<HEAD[^>]*\>[\s\S]*?\</HEAD[^>]*\>", RegexOptions.IgnoreCase);
        /// <summary>
        /// Only used internally.
        /// </summary>
        private static Regex rxStyleBlock = new Regex(@"\<STYLE[^>]*\>[\s\S]*?\</STYLE[^>]*\>", RegexOptions.IgnoreCase);
        /// <summary>
        /// Only used internally.
        /// </summary>
        private static Regex rxTags = new Regex(@"\<[^>]*\>", RegexOptions.IgnoreCase);
        /// <summary>
        /// Matches a line break, any run of whitespace (further line breaks included), then a line
        /// break, so "a\r\n \t\r\nb" becomes "a\r\n\r\nb".
        /// </summary>
        private static Regex rxMultipleLines = new Regex(@"\r\n\s+\r\n", RegexOptions.IgnoreCase);

        /////////////////////////////////////////////////////////////////////////////////////////////////////////////////////

        /// <summary>
        /// Sends a NEW email to the specified addresses, showing toHeader as the To header.  If html is set, will make a plain text alternative for you
        /// </summary>
        public static void SendEmailBCC(bool html, string from, string toAddresses, string toHeader, string subject, string bodyText)
        {
            // Any failure while building or spooling is swallowed, so the caller gets no sign that
            // the message was not queued.
            try
            {
                Message msg;
                string strBodyHtml = "";
                string strBodyText = "";
                // For plain text the same string fills both variables. Only strBodyText is used
                // later in this case.
                if (!html)
                {
                    strBodyHtml = bodyText;
                    strBodyText = bodyText;
                }
                else
                {
                    strBodyHtml = bodyText;

                    // Order matters here: each replacement works on the previous result, and
                    // rxTags must run last among the tag patterns or it would remove the tags the
                    // others look for.
                    string tag = rxBR.Replace(strBodyHtml, "\r\n");
                    tag = rxP.Replace(tag, "\r\n\r\n");
                    tag = rxHR.Replace(tag, "\r\n----------------------------------------\r\n");
                    tag = rxTable.Replace(tag, "\r\n");
                    // This runs before rxTableRow, which would otherwise consume the </tr> so that
                    // adjacent row pairs could no longer match.
                    tag = rxTableRowCollapse.Replace(tag, " \r\n ");
                    tag = rxTableRow.Replace(tag, "\r\n");
                    tag = rxEndFont.Replace(tag, " ");
                    // As with rows, the collapsed </td><td> pair must be matched before the plain
                    // </td> pattern runs.
                    tag = rxTableCellCollapse.Replace(tag, "\t ");
                    tag = rxTableCell.Replace(tag, "\t ");
                    // Head and style blocks are removed together with their contents. If rxTags
                    // ran first, it would strip only their tags and leave the inner text and CSS
                    // in the body.
                    tag = rxHeadBlock.Replace(tag, "");
                    tag = rxStyleBlock.Replace(tag, "");
                    tag = rxTags.Replace(tag, "");
                    tag = rxMultipleLines.Replace(tag, "\r\n\r\n");

                    strBodyText = tag;
                }


                // The result carries the encoded text, the charset actually used and whether
                // quoted-printable was chosen. These feed the charset parameter and the
                // Content-Transfer-Encoding header below.
                EncodedResult encodedBodyTextResult = Encoder.EncodeBodyString(strBodyText, Encoding.UTF8.CodePage);
                strBodyText = encodedBodyTextResult.text;

                EncodedResult encodedBodyHtmlResult;
                Part textPart, htmlPart;
                if (html)
                {
                    encodedBodyHtmlResult = Encoder.EncodeBodyString(strBodyHtml, Encoding.UTF8.CodePage);
                    strBodyHtml = encodedBodyHtmlResult.text;

                    // With HTML the message becomes multipart/alternative: plain text first, then
                    // HTML, each encoded separately.
                    msg = new Message("multipart", "alternative");

                    textPart = new Part("text", "plain");
                    textPart.Body = strBodyText;
                    // Any existing charset entry is removed first, so the Add sets the one value
                    // the encoder reported.
                    textPart.ContentSubtypeParameters.Remove("charset");
                    textPart.ContentSubtypeParameters.Add("charset", encodedBodyTextResult.encoding.BodyName);
                    // The header states quoted-printable when the encoder chose it and 7bit
                    // otherwise.
                    textPart.Headers["Content-Transfer-Encoding"] = new Header("Content-Transfer-Encoding", 
                        encodedBodyTextResult.transferEncoding == EncodedResult.TransferEncodings.QuotedPrintable ? 
                        "quoted-printable" : 
                        "7bit");
                    msg.Parts.Add(textPart);

                    htmlPart = new Part("text", "html");
                    htmlPart.Body = strBodyHtml;
                    htmlPart.ContentSubtypeParameters.Remove("charset");
                    htmlPart.ContentSubtypeParameters.Add("charset", encodedBodyHtmlResult.encoding.BodyName);
                    htmlPart.Headers["Content-Transfer-Encoding"] = new Header("Content-Transfer-Encoding", 
                        encodedBodyHtmlResult.transferEncoding == EncodedResult.TransferEncodings.QuotedPrintable ? 
                        "quoted-printable" : 
                        "7bit");
                    msg.Parts.Add(htmlPart);
                }
                else
                {
                    msg = new Message("text", "plain");
                    msg.Body = strBodyText;
                    msg.ContentSubtypeParameters.Remove("charset");
                    msg.ContentSubtypeParameters.Add("charset", encodedBodyTextResult.encoding.BodyName);
                    msg.Headers["Content-Transfer-Encoding"] = new Header("Content-Transfer-Encoding", 
                        encodedBodyTextResult.transferEncoding == EncodedResult.TransferEncodings.QuotedPrintable ? 
                        "quoted-printable" : 
                        "7bit");
                }

                // The subject is encoded as a header value, and the header name is passed to the
                // encoder along with it.
                EncodedResult subjectResult = Encoder.EncodeHeaderString(subject, Encoding.UTF8.CodePage, "Subject: ");
                msg.Subject = subjectResult.text;

                msg.From = from;
                msg.ReplyTo = from;
                msg.To = toHeader;               
                msg.Date = Rfc822DateTime.ToString(DateTime.Now);
                Header msgid = new Header();
                msgid.Name = "Message-ID";
                // Each GUID loses its hyphens, giving a Message-ID of the form <32 hex digits@32
                // hex digits>.
                msgid.Value = string.Format("<{0}@{1}>", Guid.NewGuid().ToString().Replace("-", ""), Guid.NewGuid().ToString().Replace("-", ""));
                msg.Headers.Add(msgid);
                        

                string msgtoptostring = msg.GetMimeText();
                msg.MessageID = string.Format("<{0}@{1}>", Guid.NewGuid().ToString().Replace("-", ""), Guid.NewGuid().ToString().Replace("-", ""));

                // The spool recipients come from toAddresses, not from toHeader, so addresses
                // missing from the To header still receive the message. AddMessageToSpool turns
                // "bypass" into _event@bypass because it has no '@'.
                AddMessageToSpool(spoolMan.NextPath, from, EmailParser.GetEmailAddresses(toAddresses), msgtoptostring, "bypass");

                msg.Dispose();
                msg = null;
            }
            catch { }
        }

        /// <summary>
        /// Will send a mime text plain message as a server event.  If owner is null will be sent with no authenticated user
        /// </summary>
        /// <param name="from">string - From</param>
        /// <param name="toAddresses">string - To Address(es)</param>
        /// <param name="subject">string - Subject</param>
        /// <param name="body">string - Body</param>
        /// <param name="owner">string - Senders Address (authenticated)</param>
        public static void SentAlertEmail(string from, string toAddresses, string subject, string body, string owner)
        {
            // The headers are built by hand here instead of through the MIME Message class, and
            // the message is always plain text.
            StringBuilder sb = new StringBuilder();
            sb.AppendFormat("From: {0}\r\n", from);

            EmailAddress[] addresses = EmailParser.GetEmailAddressesFromString(toAddresses);
            for (int i = 0; i < addresses.Length; i++)
            {
                // The first address is written with brackets after "To:". Each later address goes
                // on a tab-indented continuation line, with ",\r\n" between entries, so two
                // addresses give "To: <a>,\r\n\tb".
                if (i == 0) sb.AppendFormat("To: {0}", addresses[i].FormatWithBrackets);
                else sb.AppendFormat("\t{0}", addresses[i]);
                if (i < addresses.Length - 1) sb.Append(",\r\n");
            }
            // From here on, lines end with AppendLine, which uses Environment.NewLine, while the
            // lines above use an explicit "\r\n".
            sb.AppendLine();

            sb.AppendFormat("Subject: {0}\r\n", subject);
            sb.AppendFormat("Date: {0}\r\n", TextHelper.GetRFC822Date());
            sb.AppendLine("Mime-Version: 1.0");
            sb.AppendLine("Message-ID: <" + Guid.NewGuid().ToString("n") + "@eventSystem>");
            sb.AppendLine("Content-Type: text/plain;");
            sb.AppendLine("Content-Transfer-Encoding: 7bit;");
            sb.AppendLine("X-SmarterMail-Event: true");
            sb.AppendLine();
            sb.AppendLine(body);

            // owner becomes the authenticated user. When it is null or empty, AddMessageToSpool
            // records "bypass".
            AddMessageToSpool(spoolMan.NextPath, from, EmailParser.GetEmailAddresses(toAddresses), sb.ToString(), owner);
        }

        /// <summary>
        /// Allows you to add a message to the spool that bypasses all filtering
        /// </summary>
        public static void AddMessageToSpool(string spoolPath, string returnPath, string[] recipients, string messageText, string authenticatedUser)
        {                       
			// One unique base name is shared by the .hdr and .eml files, which pairs them in the
			// spool directory.
			string baseFilename = Mailman.Get().GetUniqueSpoolFileName();

            string headerFilePath = Path.Combine(spoolPath, string.Format("{0}.hdr", baseFilename));
            string messageFilePath = Path.Combine(spoolPath, string.Format("{0}.eml", baseFilename));          
            string header = "";
            int i;
            // The header line lists all recipients comma-separated. With no recipients the method
            // returns before any file is written.
            if (recipients.Length > 0)
            {
                header += recipients[0];
                for (i = 1; i < recipients.Length; i++)
                {
                    header = header + "," + recipients[i];
                }
            }
            else return;


            if (string.IsNullOrEmpty(authenticatedUser))
            {
                authenticatedUser = "bypass";
            }
            else if (!authenticatedUser.Contains("@"))
            {
                authenticatedUser = string.Format("_event@{0}", authenticatedUser);
            }

            string body = messageText;
            // The header file holds the line "Written", then the return path, the recipient list,
            // the auth line and a fixed messageType of 4, each ending in CRLF.
            string hdrstring = "Written\r\n{0}\r\n{1}\r\nauth: {2}\r\nmessageType: 4\r\n";
            string hdr = string.Format(hdrstring, returnPath, header, authenticatedUser);
            // The message body is written before the header file, so the .hdr is created only once
            // its .eml exists.
            WriteToSpool(messageFilePath, ref body);
            WriteToSpool(headerFilePath, ref hdr);  
        }

        /// <summary>
        /// Writes the text to a file in the spool
        /// </summary>
        public static void WriteToSpool(string filePath, ref string text)
        {
            StreamWriter fw = null;
            try
            {
                // FileMode.Create overwrites any existing file at this path. Closing the
                // StreamWriter in the finally also closes the buffered and file streams beneath
                // it.
                Stream writeStream = new BufferedStream(
                new FileStream(filePath, FileMode.Create, FileAccess.Write));
                // The text is written in Encoding.Default, the platform's default encoding, not in
                // a fixed UTF-8.
                fw = new StreamWriter(writeStream, Encoding.Default);
                fw.Write(text);
            }
            finally { if (fw != null) fw.Close(); }
        }

    }
}
