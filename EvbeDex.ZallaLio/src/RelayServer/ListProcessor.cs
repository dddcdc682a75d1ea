/*
 * Processes one spooled message sent to a mailing list, and, through the static ProcessCommand,
 * command emails sent to a domain's list-server address. The constructor loads the list and
 * records receive stats. Process then runs a fixed chain of checks: subject unsubscribe, disabled
 * list, password, size and posting permission. Any of these can send a reply to the sender through
 * the spool and stop. When posting is allowed, the list hands subscriber batches to
 * WriteMessageToSpool. For each batch it clones the headers, rewrites them for the list, streams
 * the body through WriteParts (which can add a list header and footer) and writes a .eml/.hdr
 * pair. processedRecipients adds up across batches and drives the sent stats, and the shared
 * static spoolManager and mailman supply spool paths, lists, mailboxes and stats.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Text.RegularExpressions;
using EvbeDex.Common;
using EvbeDex.Common.Text;
using EvbeDex.Events;
using EvbeDex.ZallaLio.Mime;
using EvbeDex.ZallaLio.MailStore;
using Stats = EvbeDex.ZallaLio.MailStore.Stats;


namespace EvbeDex.ZallaLio.RelayServer
{


/// <summary>
/// ListProcessor.
/// </summary>
public class ListProcessor
{

    /// <summary>
    /// ListProcessor Constructor.
    /// </summary>
    /// <param name="spoolMessage"></param>
    public ListProcessor(SpoolMessage spoolMessage, string listAddress)
    {
        // The incoming message and its return path are cached here so that Process,
        // WriteMessageToSpool and WriteParts can all read them without going back to the spool
        // message.
        this.spoolMessage = spoolMessage;
        message = spoolMessage.Message;
        returnPath = spoolMessage.HeaderFile.ReturnPath;
        this.listAddress = listAddress;
        // A list that cannot be found throws here, so no ListProcessor ever exists without a
        // loaded list, and later methods use list without null checks.
        if (!mailman.GetList(listAddress, out list))
            throw new Exception(string.Format("Failed to retrieve the list '{0}'", listAddress));

        // Receive stats are recorded at construction, before any check in Process runs, so posts
        // that are later rejected still count as received.
        ReportMessageDataRecieved();
    }

    /// <summary>
    /// Processes a message to a list.
    /// </summary>
    public void Process()
    {
        RFC2822AddressLine addressLine = new RFC2822AddressLine(message.Header["from"]);
        string senderAddress = "";

        if (addressLine.Addresses.Length > 0)
            senderAddress = string.Format("{0}@{1}", addressLine.Addresses[0].localPart, addressLine.Addresses[0].domain);

        // This check comes before the disabled, password and permission checks, so a subject
        // unsubscribe works on a disabled list and needs no password.
        if (list.settings.allowUnsubscribeViaSubject)
        {
            // Only an exact match after trimming and lowercasing counts: " UnSubscribe " matches,
            // "unsubscribe me" does not. A matching message is never posted to the list.
            if (message.Header["subject"].Trim().ToLowerInvariant() == "unsubscribe")
            {
                // The sender is removed from both the regular and the digest subscriber sets, so
                // neither delivery mode keeps them.
                list.RemoveSubscribers(new string[] { senderAddress });
                list.RemoveDigestSubscribers(new string[] { senderAddress });

                if (list.settings.sendUnsubscribeEmail)
                {
                    SpoolMessage.AddMessageToSpool(spoolManager.NextPath, listAddress, new string[] { senderAddress },
                        string.Format("You have unsubscribed from {0}", listAddress),
                        new string[] { },
                        string.Format("You have unsubscribed from {0}\r\n", listAddress));
                }
                return;
            }
        }

        // A disabled list rejects every post that reached this point with a notice and does
        // nothing else.
        if (list.settings.disabled)
        {
            SpoolMessage.AddMessageToSpool(spoolManager.NextPath, listAddress, new string[] { senderAddress },
                string.Format("Failed to post to the {0} list", listAddress),
                new string[] { },
                string.Format("The list has been disabled.\r\n"));
            return;
        }

        // The password is taken from a "[:...:]" block in the subject and compared exactly, case
        // included. A subject without the block gives "", which fails unless the configured
        // password is also empty.
        if (list.settings.requirePassword)
        {
            string password = ExtractPassword(message.Header["subject"]);
            if (password != list.settings.password)
            {
                SpoolMessage.AddMessageToSpool(spoolManager.NextPath, "", listAddress, new string[] { senderAddress },
                    string.Format("Failed to post to the {0} list", listAddress),
                    new string[] { },
                    string.Format("The password you provided to post to the {0} mailing list was incorrect.\r\n", listAddress));
                return;
            }
        }

        // The size is converted to whole kilobytes by integer division. For example, with a limit
        // of 100, a 102,400-byte message gives 100 ≥ 100 and is rejected, while 102,399 bytes
        // gives 99 and passes. A limit of zero or less turns the check off.
        if ((list.settings.maxMessageSize > 0) && ((message.Size / 1024) >= list.settings.maxMessageSize))
        {
            SpoolMessage.AddMessageToSpool(spoolManager.NextPath, "", listAddress, new string[] { senderAddress },
                string.Format("Failed to post to the {0} list", listAddress),
                new string[] { },
                string.Format("The size of your message exceeded the maximum size allowed of {1} kilobytes.\r\n",
                    listAddress, list.settings.maxMessageSize));
            return;
        }

        // CanPost decides whether the sender may post; anyone refused gets the permission notice
        // in the else branch.
        if (list.CanPost(senderAddress))
        {
            //EVENT 20003
            try
            {
                // Event 20003 is fired only when the list address splits into exactly local part
                // and domain. Any exception while firing it is swallowed, so the post still goes
                // out.
                string[] addressParts = listAddress.Split('@');
                if (addressParts.Length == 2)
                {
                    List<EventArgument> args = new List<EventArgument>();
                    args.Add(new EventArgumentString("domain", addressParts[1]));
                    args.Add(new EventArgumentString("listname", addressParts[0]));
                    args.Add(new EventArgumentString("fromaddress", spoolMessage.HeaderFile.ReturnPath));
                    mailman.eventManager.FireEvent(20003, args);
                }
            }
            catch {}

            //Feed the subscribers in batches to the spool
            list.FeedSubscribers(new ListSubcriberFeederDelegate(WriteMessageToSpool), 
                list.settings.recipientsPerMessage > 500 ? 500 : list.settings.recipientsPerMessage);
            // By now FeedSubscribers has called WriteMessageToSpool once per batch, with batches
            // capped at 500 recipients even when recipientsPerMessage is larger. Digest
            // subscribers are served separately by copying the original message into the list's
            // Digest folder.
            if (list.settings.enableDigest)
                CopyMessageToDigestBox();
            // Sent stats use processedRecipients, which counts only batches whose files were
            // written without an exception.
            ReportMessageDataSent();
        }
        else
        {
            // Senders refused by CanPost get a notice, and nothing is spooled for subscribers.
            SpoolMessage.AddMessageToSpool(spoolManager.NextPath, "", listAddress, new string[] { senderAddress },
                string.Format("You do not have permission to post to the {0} list", listAddress),
                new string[] { },
                string.Format("Sorry, you do not have permission to post to the {0} mailing list.\r\n", listAddress));
        }
    }

    /// <summary>
    /// Writes a message to the spool.
    /// </summary>
    /// <param name="recipients"></param>
    private void WriteMessageToSpool(string[] recipients)
    {
        // One unique name root is shared by the .eml and .hdr files of this batch and is also
        // embedded in the Message-ID and List-Id, which ties the log line, the files and the
        // headers together.
        string uniqueSpoolFilenameRoot = mailman.GetUniqueSpoolFileName();
        string spoolPath = Path.Combine(spoolManager.NextPath, uniqueSpoolFilenameRoot);
        string spoolContentFile = spoolPath + ".eml";
        string spoolHeaderFile = spoolPath + ".hdr";
        StringBuilder recipientsStringBuilder = new StringBuilder();
        // The message-ID log is opened for each batch at the configured log path and level.
        string logFileName = Path.Combine(mailman.settings.logPath, "messageid.log");
        Log messageIDlog = new Log(logFileName, mailman.settings.messageIDLogLevel);
        
        // An empty batch returns before any file or log entry is written, so it adds nothing to
        // processedRecipients.
        if (recipients.Length == 0)
            return;
        // Recipients are joined with commas and no spaces, for example ["a@x", "b@y"] gives
        // "a@x,b@y". The same string goes into the log line and the .hdr file.
        recipientsStringBuilder.Append(recipients[0]);
        for (int rcptIndex=1; rcptIndex < recipients.Length; rcptIndex++)
            recipientsStringBuilder.AppendFormat(",{0}", recipients[rcptIndex]);

        try
        {
            // Header edits are made on the clone, while the body parts are written later from the
            // original message via WriteMessageParts.
            MessageCloner messageClone = new MessageCloner(message.FilePath);
            // The Message-ID combines Environment.TickCount with the unique spool root and the
            // host name, so each batch gets its own ID.
            string messageID = string.Format("<{0}_{1}@{2}>",Environment.TickCount, uniqueSpoolFilenameRoot, mailman.settings.hostName);            
            string listId = string.Format("<listid.{0}.{1}.{2}>", list.name, uniqueSpoolFilenameRoot, mailman.settings.hostName);
            
            //Stripping password from subject will still support [:password:] prepending subject if still needed
            messageClone.header["Message-id"] = messageID;
            // List-Id and X-Mailing-List are built from the list name and the server host name,
            // not from the domain in listAddress.
            messageClone.header["List-Id"] = listId;
            messageClone.header["X-Mailing-List"] = list.name + "@" + mailman.settings.hostName;
            // StripPassword removes the "[:password:]" block so recipients never see the posting
            // password, and re-encodes the subject if it arrived encoded.
            messageClone.header["Subject"] = StripPassword(messageClone.header["subject"]);

            // The list prefix is added only when it is not already in the subject, so replies do
            // not pile up prefixes: "[team] Re: hi" is left as it is.
            if (list.settings.prependSubject && messageClone.header["subject"].IndexOf(list.settings.subject) == -1)
            {             
                messageClone.header["Subject"] = list.settings.subject + " " + messageClone.header["subject"]; 
            }

            // Replies go either to the whole list or, by default, to the original return path of
            // the post.
            if (list.settings.replyToList)
                messageClone.header["Reply-to"] = listAddress;
            else
                //Let's put the return path in the reply-to
                messageClone.header["Reply-to"] = returnPath;
            
            // Every copy is marked as list traffic, with the list moderator as Sender.
            messageClone.header["Precedence"] = "list";
            messageClone.header["Sender"] = list.moderator;       

            // The log entry drops the angle brackets, for example "<123_abc@host>" is logged as
            // "123_abc@host". It is flushed at once so the entry exists before the spool files do.
            if (messageID.Length > 3)
            {
                messageIDlog.Add(
                    string.Format("[{3}] ID: {0} Sender: {1} Recipients: {2}", messageID.Substring(1, messageID.Length - 2), list.moderator,
                                  recipientsStringBuilder.ToString(), uniqueSpoolFilenameRoot), LogLevels.Unspecified);
                messageIDlog.Flush();
            }
        
            // The .eml holds the rewritten header block followed by the body. WriteMessageParts
            // skips the main part's own header because the cloned header already contains it.
            using (StreamWriter sw = new StreamWriter(spoolContentFile, false, Encoding.Default))
            {
                sw.Write(messageClone.header.ToString());
                // write message parts        
                WriteMessageParts(message, sw);                                            
            }

            // The .hdr is written after the .eml. The catch block relies on this order: a .eml
            // with no .hdr is treated as a half-written batch.
            using (StreamWriter sw = new StreamWriter(spoolHeaderFile, false, Encoding.Default))
            {
                // The .hdr is line-oriented: a marker line, then the sender (the moderator), then
                // the comma-joined recipients, then auth, list and messageType lines.
                sw.WriteLine("Written ");
                sw.WriteLine(list.moderator);
                sw.WriteLine(recipientsStringBuilder.ToString());
                // The auth line carries the user who authenticated when submitting the post if
                // there was one, and the moderator otherwise.
                if( spoolMessage.HeaderFile.IsAuthenticated )
                    sw.WriteLine( string.Format( "auth: {0}", spoolMessage.HeaderFile.AuthenticatedUser ) );
                else
                    sw.WriteLine( string.Format( "auth: {0}", list.moderator ) );
                sw.WriteLine( string.Format( "list: {0}", listAddress ) );
                sw.WriteLine(string.Format("messageType: {0}", (int)SpoolMessageType.MailingList));
            }

            // This is only reached when both files were written, so failed batches are not counted
            // in the sent stats.
            processedRecipients += recipients.Length;
        }
        catch
        {
            // On any failure, a .eml without its .hdr is deleted so no incomplete batch stays in
            // the spool. The exception is swallowed, so FeedSubscribers goes on to the remaining
            // batches.
            if (!File.Exists(spoolHeaderFile) && File.Exists(spoolContentFile))
                File.Delete(spoolContentFile);
        }
    }

    // write message parts recursively.
    // first time in, mimePart == message.MainPart
    private void WriteMessageParts(MimeReader message, StreamWriter sw)
    {
        // The walk starts at the main part with notParent false, so the top-level multipart
        // Content-Type is not written a second time after the cloned header.
        WriteParts(message, message.MainPart, sw, false);
    }
    
    private void WriteParts(MimeReader message, MimePart mimePart, StreamWriter sw, bool notParent)
    {
        // The pattern captures the boundary value, quoted or not, up to whitespace, a semicolon or
        // a quote, for example boundary="abc123"; gives abc123.
        Regex regEx = new Regex("boundary=\"?([^$\\s;\"]*)");
        // A multipart is rebuilt from its children rather than copied: a preamble, then each child
        // after a "--boundary" line, then a closing "--boundary--" line.
        if (mimePart.Header.ContentType.ToLowerInvariant() == "multipart")
        {
            // sometimes the boundary is under the mime header field, sometimes it is only in the mime header text.
            string boundary = "";
            // The parsed content-type field is used when present; otherwise the boundary is pulled
            // from the raw header text with the regex.
            MimeHeaderField field = mimePart.Header["content-type"];
            if (field != null)
            {
                boundary = field["boundary"];
            }
            else
            {
                Match m = regEx.Match(mimePart.Header.Text);
                boundary = m.Groups[1].ToString();
            }

            // only reason we need the notParent passed around is because the first header in an attachment
            // doesn't get picked up from the mimePart.Header.Text part, so it must be added here.
            if (notParent)
                sw.WriteLine("Content-Type: multipart/" + mimePart.Header.ContentSubtype + ";\r\n\tboundary=\"" + boundary + "\"\r\n");
            
            // Nested multiparts get their Content-Type line written just above, because their
            // header text does not include it.
            sw.WriteLine("This is a multi-part message in MIME format.\r\n");

            foreach (MimePart child in mimePart.Parts)
            {
                sw.Write(string.Format("\r\n--{0}\r\n", boundary));

                // recursively run itself until whole attachment is written.
                WriteParts(message, child, sw, true);

            }

            sw.Write( string.Format("\r\n--{0}--\r\n", boundary));

            return;
        }
        else if (mimePart.Header.ContentType.ToLowerInvariant() == "text")
        {
            // The main part's header is already in the cloned header, so only nested text parts
            // write their own header text first.
            if (mimePart != message.MainPart)
                sw.Write(mimePart.Header.Text.ToString());

            // Decoding and re-encoding happen only when the list adds a header or footer;
            // otherwise the part is copied byte for byte in the else branch.
            if (list.settings.useHeader || list.settings.useTrailer)
            {
                string textPart = message.ExtractPart(mimePart);
                string encoding = "7bit";
                // If the part has no usable Content-Transfer-Encoding, the lookup failure is
                // swallowed and encoding stays "7bit", so the text is used as it is.
                try
                {
                    encoding = mimePart.Header["Content-Transfer-Encoding"].PrimaryValue;
                }
                catch { }

                textPart = message.ExtractPart(mimePart);
                if (encoding.ToLowerInvariant() == "quoted-printable")
                {
                    // Soft line breaks "=\r\n" are removed and "_" is pre-escaped as "=5F", so the
                    // decoder yields a literal underscore. The result is decoded as UTF-8.
                    textPart = TextEncodingConverter.DecodeString(textPart.Replace("=\r\n", string.Empty)
                        .Replace("_", "=5F"), EncodingSubtype.QuotedPrintable, Charset.UTF8);
                }
                else if (encoding.ToLowerInvariant() == "base64")
                {
                    textPart = TextEncodingConverter.DecodeString(textPart, EncodingSubtype.Base64, Charset.UTF8);
                }

                // The header and footer are inserted only into text/plain and text/html; other
                // text subtypes are re-encoded unchanged.
                if ((mimePart.Header.ContentSubtype.ToLowerInvariant() == "plain") ||
                    (mimePart.Header.ContentSubtype.ToLowerInvariant() == "html"))
                {
                    // The header gets a trailing CRLF and the footer a leading one, so they sit on
                    // their own lines. For HTML these become "<br />", for example a footer "Bye"
                    // turns into "<br />Bye".
                    string header = list.GetFileText(ListFileType.Header) + "\r\n";
                    string trailer = "\r\n" + list.GetFileText(ListFileType.Footer);
                    if (mimePart.Header.ContentSubtype.ToLowerInvariant() == "html")
                    {
                        header = header.Replace("\r\n", "<br />");
                        trailer = trailer.Replace("\r\n", "<br />"); ;
                    }

                    // The header and footer flags are independent, so a list can add only one of
                    // them.
                    if (list.settings.useHeader)
                        textPart = header + textPart;
                    if (list.settings.useTrailer)
                        textPart += trailer;
                }

                // The part is re-encoded in its original transfer encoding so its existing header
                // stays accurate.
                if (encoding.ToLowerInvariant() == "quoted-printable")
                {
                    // The quoted-printable encoder fails when the string starts in \r, ie "\r\nmsgtext\r\n".
                    if (textPart[0] == '\r')
                        textPart = " " + textPart;

                    // The encoder output is read in full into a buffer of its reported Length and
                    // turned back into a string as ASCII, which holds for quoted-printable and
                    // base64 output.
                    Abderaware.Net.Mime.QuotedPrintableEncoder encoder = new Abderaware.Net.Mime.QuotedPrintableEncoder(textPart);

                    byte[] arr = new byte[encoder.Length];
                    encoder.Read(arr, 0, (int)encoder.Length);
                    textPart = Encoding.ASCII.GetString(arr);
                }
                else if (encoding.ToLowerInvariant() == "base64")
                {
                    Abderaware.Net.Mime.Base64Encoder encoder = new Abderaware.Net.Mime.Base64Encoder(textPart);

                    byte[] arr = new byte[encoder.Length];
                    encoder.Read(arr, 0, (int)encoder.Length);
                    textPart = Encoding.ASCII.GetString(arr);
                }

                // The finished text, decoded, extended and re-encoded, replaces the original body
                // of this part.
                sw.Write(textPart);

            }
            else
            {
                // Without a header or footer, the raw encoded body is written unchanged.
                sw.Write(message.ExtractPart(mimePart));
            }
            return;
        }
        else
        {
            // Non-text, non-multipart parts such as attachments are copied unchanged, with their
            // own header unless they are the main part.
            if( mimePart != message.MainPart )
                sw.Write(mimePart.Header.Text.ToString());

            sw.Write(message.ExtractPart(mimePart));
            return;
        }
    }

    /// <summary>
    /// Copies a message to the digest box.
    /// </summary>
    private void CopyMessageToDigestBox()
    {
        MailboxManager mbManager = null;
        // The message file name is used as the access name both when requesting the mailbox and
        // when releasing it in finally.
        string tempboxName = Path.GetFileName(message.FilePath);
        try
        {
            // If access to an existing list mailbox is not granted, a new mailbox with Inbox and
            // Digest folders is built only when no manager exists at all. When a manager exists
            // but access was refused, the digest copy is skipped.
            if (mailman.RequestMailbox(listAddress, tempboxName, false, out mbManager) != MailboxAccessReplyType.ExistingMailbox)
            {
                if (!mailman.GetMailboxManager(listAddress, out mbManager))
                {
                    mbManager = new MailboxManager(listAddress, list.directory);
                    mbManager.Rebuild();
                    mbManager.CreateMailbox("Inbox");
                    mbManager.CreateMailbox("Digest");
                    mbManager.Save();
                }
                else
                    return;
            }

            // The original message file, not a rewritten batch copy, goes into the Digest folder
            // along with its size.
            mbManager.AddMessage(message.FilePath, "Digest", new MessageFlags(false, false, false, false, false, false, true), message.Size, true);
        }
        finally
        {
            // Access is released on every path that obtained a manager, including the early return
            // and exceptions.
            if (mbManager != null)
                mbManager.ReleaseAccess(tempboxName);
        }
    }

    /// <summary>
    /// Adds data to the stats associated with data received.
    /// </summary>
    private void ReportMessageDataRecieved()
    {
        // Overall, domain and per-list (user) stats record one received message and its size. Any
        // failure is swallowed so stats never block processing.
        try
        {
            // Get the domain
            string domain = Parser.StripDomain(listAddress);

            mailman.AddMessageDataReceivedStat(spoolMessage.Size);	// Report our overall stats
            mailman.AddDomainStat(domain, Stats.DomainStatType.Received, (int)spoolMessage.Size);  // Report domain specific stats
            mailman.AddDomainStat(domain, Stats.DomainStatType.SessionReceived, 1);
            mailman.AddUserStat(listAddress, Stats.UserStatType.Received, (int)spoolMessage.Size);  // Report username specific stats
            mailman.AddUserStat(listAddress, Stats.UserStatType.SessionReceived, 1);
        }
        catch
        {}
    }

    /// <summary>
    /// Adds data to the stats associated with data sent.
    /// </summary>
    private void ReportMessageDataSent()
    {
        // When no batch was written, nothing is reported.
        if (processedRecipients == 0)
            return;
        try
        {
            // Get the domain
            string domain = Parser.StripDomain(listAddress);

            // Report our overall stats
            long size = processedRecipients * spoolMessage.Size;
            // The total is recipients times message size, for example 3 × 2,000 bytes = 6,000. The
            // overall stat takes the full long, while the domain and user stats take int values,
            // clamped to int.MaxValue.
            int intSize = size > int.MaxValue ? int.MaxValue : (int)size;
            mailman.AddMessageDataSentStat(size);
            // Report domain specific stats
            mailman.AddDomainStat(domain, Stats.DomainStatType.Sent, intSize);
            // The session counters for sent mail count recipients, not batches.
            mailman.AddDomainStat(domain, Stats.DomainStatType.SessionSent, processedRecipients);
            // Report username specific stats
            mailman.AddUserStat(listAddress, Stats.UserStatType.Sent, intSize);
            mailman.AddUserStat(listAddress, Stats.UserStatType.SessionSent, processedRecipients);
        }
        catch
        {}
    }

    /// <summary>
    /// Extracts the password from the subject line.
    /// </summary>
    /// <param name="subjectLine"></param>
    /// <returns></returns>
    private string ExtractPassword(string subjectLine)
    {
        // Encoded words are decoded first, so a password inside an encoded subject is still found.
        subjectLine = CommonTextConverter.FindAndDecodeWords(subjectLine);
        int pos1 = subjectLine.IndexOf("[:");
        int pos2 = subjectLine.IndexOf(":]");
        
        // The text between the first "[:" and the first ":]" is returned, trimmed. For example,
        // "[: secret :] Hello" gives pos1 0 and pos2 10, so Substring(2, 8) is " secret ", which
        // trims to "secret". An empty block "[::]" gives "".
        if( pos2 > pos1 + 1 )
            return subjectLine.Substring(pos1 + 2, pos2 - pos1 - 2).Trim();
        else
            return "";
    }

    /// <summary>
    /// Strips the password from the subject line.
    /// </summary>
    /// <param name="subjectLine"></param>
    /// <returns></returns>
    private string StripPassword(string subjectLine)
    {
        string retVal = null;
        int fromCharset = 0;
        // The original charset is recorded before decoding so the stripped subject can be
        // re-encoded the same way.
        bool isEncoded = CommonTextConverter.GetEncodingCharset(subjectLine, ref fromCharset);

        subjectLine = CommonTextConverter.FindAndDecodeWords(subjectLine);        
        string strippedSubjectLine = "";
        int pos1 = subjectLine.IndexOf("[:");
        int pos2 = subjectLine.IndexOf(":]");
        
        // The text before and after the block is trimmed and joined, for example "[:pw:] Hello"
        // gives "" + "Hello" = "Hello".
        if( pos1 != -1 && pos2 > pos1 + 1 )
        {			
            strippedSubjectLine = subjectLine.Substring(0, pos1).Trim();
            strippedSubjectLine += subjectLine.Substring(pos2 + 2).Trim();
        }

        // A subject that is only the block, such as "[:pw:]", strips to empty and falls back to
        // the trimmed text after ":]". A subject without both markers is returned decoded but
        // otherwise unchanged.
        if( strippedSubjectLine.Length > 0 )
            retVal = strippedSubjectLine;
        else if( pos1 != -1 && pos2 != -1 )
            retVal = subjectLine.Substring(pos2 + 2).Trim();
        else
            retVal = subjectLine;

        // Re-encoding happens only when the subject arrived encoded with a known charset, so plain
        // subjects stay plain.
        if (isEncoded && fromCharset != 0)
        {
            EncodedResult encodedResult = EvbeDex.Common.Text.Encoder.EncodeHeaderString(retVal, fromCharset, "");
            return encodedResult.text;
        }
        return retVal;
    }

    /// <summary>
    /// Process a command.
    /// </summary>
    /// <param name="message"></param>
    /// <param name="commandAddress"></param>
    public static void ProcessCommand(MimeReader message, string commandAddress)
    {

        // Commands are resolved within the domain of the command address, and an unknown domain
        // ends processing with no reply.
        string domainName = Parser.StripDomain(commandAddress);
        Domain domain = null;
        List list = null;
        string caller = "";
        string listname = "";
        string req = "";		
        
        if (!mailman.GetDomain(domainName, out domain))
            return;

        // The caller comes from the first From address, and a message without one gets no reply.
        RFC2822AddressLine addressLine = new RFC2822AddressLine(message.Header["from"]);
        if( addressLine.Addresses.Length > 0 )
            caller = string.Format("{0}@{1}", addressLine.Addresses[0].localPart, addressLine.Addresses[0].domain);
        
        if( caller.Length == 0 )
            return;
        
        // The command is the first line in the text parts that starts with a command keyword. If
        // there is none, the caller gets the help text.
        req = ExtractCommandLine(message);

        if( req.Length == 0 )
        {
            SpoolMessage.AddMessageToSpool(spoolManager.NextPath, "", "System Administrator", new string[]{caller}, 
                string.Format("Commands for ZallaLio List Server", listname), new string[]{}, commandHelpText);
            return;
        }

        // ExtractCommandLine has already lowercased the line and collapsed runs of spaces, so
        // "Subscribe  Team@x" splits into ["subscribe", "team@x"].
        string[] tokens = req.Split(' ');
        
        switch( tokens[0] )
        {
            case "subscribe":
                // The list token goes through StripUserName before the lookup in this domain, and
                // on success listname is rebuilt as name@domain for replies.
                listname = tokens.Length > 1 ? Parser.StripUserName(tokens[1]) : "";
                if( tokens.Length > 1 && domain.GetList(listname, ref list) )
                {
                    listname = string.Format("{0}@{1}",list.name, domain.name);
                    // Lists with subscriptions disabled refuse the request and tell the caller the
                    // list is private.
                    if( !list.settings.disableSubscriptions )
                    {
                        list.AddSubscribers(new string[] {caller});
                        if (list.settings.sendSubscribeEmail)
                        {
                            SpoolMessage.AddMessageToSpool(spoolManager.NextPath, listname, new string[]{caller},
                                string.Format("You have subscribed to {0}", listname), new string[] { }, list.GetFileText(ListFileType.SubscribeResponse));
                        }
                    }
                    else
                    {
                        SpoolMessage.AddMessageToSpool(spoolManager.NextPath, "", listname, new string[]{caller}, 
                            string.Format("The list {0} is a private list", listname), new string[]{},
                            string.Format("Sorry, the mailing list {0} does not allow subscriptions.", listname));
                    }
                }
                else
                {
                    SpoolMessage.AddMessageToSpool(spoolManager.NextPath, "", commandAddress, new string[]{caller}, 
                        string.Format("Commands for ZallaLio List Server", listname), new string[]{}, commandHelpText);
                }
                break;
            
            case "unsubscribe":
                listname = tokens.Length > 1 ? Parser.StripUserName(tokens[1]) : "";
                if( tokens.Length > 1 && domain.GetList(listname, ref list) )
                {
                    listname = string.Format("{0}@{1}",list.name, domain.name);

                    // A moderator who names a third token removes that address instead of
                    // themselves, and no confirmation is sent on this path. The moderator is
                    // compared with the trimmed, lowercased caller.
                    if( list.moderator == caller.Trim().ToLowerInvariant() && tokens.Length > 2 )
                    {
                        list.RemoveSubscribers(new string[]{tokens[2]});
                        list.RemoveDigestSubscribers(new string[]{tokens[2]});
                    }
                    else
                    {
                        list.RemoveSubscribers(new string[]{caller});
                        list.RemoveDigestSubscribers(new string[]{caller});
                        if( list.settings.sendUnsubscribeEmail )
                        {
                            SpoolMessage.AddMessageToSpool(spoolManager.NextPath, listname, new string[]{caller},
                                string.Format("You have unsubscribed from {0}", listname), new string[] { }, 
                                string.Format("You have unsubscribed from {0}\r\n", listname));
                        }
                    }
                }
                else
                {
                    SpoolMessage.AddMessageToSpool(spoolManager.NextPath, "", commandAddress, new string[]{caller}, 
                        string.Format("Commands for ZallaLio List Server", listname), new string[]{}, commandHelpText);
                }
                break;
            
            case "list":
                // With a known list name this returns the subscribers unless the list disables it.
                // With no name or an unknown one, it lists every mailing list in the domain
                // instead.
                listname = tokens.Length > 1 ? Parser.StripUserName(tokens[1]) : "";
                if( tokens.Length > 1 && domain.GetList(listname, ref list) )
                {
                    listname = string.Format("{0}@{1}",list.name, domain.name);

                    StringBuilder subscribers = new StringBuilder();
                    if( !list.settings.disableListCommand )
                    {
                        string[] subArr = list.GetSubscribers();
                        subscribers.AppendFormat("The following email addresses are subscribed to {0}:\r\n\r\n", listname);
                        foreach( string str in subArr )
                        {
                            subscribers.AppendFormat("{0}\r\n", str);
                        }

                        SpoolMessage.AddMessageToSpool(spoolManager.NextPath, commandAddress, new string[]{caller}, 
                            string.Format("Subscribers to {0}", listname), new string[]{},
                            subscribers.ToString());
                    }
                    else
                    {
                        SpoolMessage.AddMessageToSpool(spoolManager.NextPath, "", listname, new string[]{caller}, 
                            string.Format("The list {0} will not give out subscribers", listname), new string[]{},
                            string.Format("Sorry, the mailing list {0} will not give out it's list of subscribers.", listname));
                    }
                }
                else
                {
                    StringBuilder lists = new StringBuilder();
                    lists.AppendFormat("The following lists are available for {0}:\r\n\r\n", domain.name);

                    foreach( List alist in domain.MailingListArr )
                    {
                        lists.AppendFormat("{0}\r\n",alist.name);
                    }

                    SpoolMessage.AddMessageToSpool(spoolManager.NextPath, "", commandAddress, new string[]{caller}, 
                        string.Format("Mailing lists for {0}", domain.name), new string[]{},
                        lists.ToString());
                }
                break;
            
            case "help":
                // A known list gets its own help response file, and anything else gets the general
                // command help.
                listname = tokens.Length > 1 ? Parser.StripUserName(tokens[1]) : "";
                if( tokens.Length > 1 && domain.GetList(listname, ref list) )
                {
                    listname = string.Format("{0}@{1}",list.name, domain.name);
                    SpoolMessage.AddMessageToSpool(spoolManager.NextPath, listname, new string[]{caller}, 
                        string.Format("Help response for {0}", listname), new string[]{},
                        list.GetFileText(ListFileType.HelpResponse));
                }
                else
                {
                    SpoolMessage.AddMessageToSpool(spoolManager.NextPath, "", commandAddress, new string[]{caller}, 
                        string.Format("Commands for ZallaLio List Server", listname), new string[]{}, commandHelpText);
                }
                break;
            
            case "set":
                // Only an exact four-token "set mode digest <list>" is accepted. Digest must be
                // enabled on the list and the caller must already be a subscriber.
                if( tokens.Length == 4 && tokens[1] == "mode" && tokens[2] == "digest" )
                {
                    listname = Parser.StripUserName(tokens[3]);
                    if( domain.GetList(listname, ref list) )
                    {
                        listname = string.Format("{0}@{1}",list.name, domain.name);
                        if( !list.settings.enableDigest )
                        {                           
                            SpoolMessage.AddMessageToSpool(spoolManager.NextPath, "", commandAddress, 
                                new string[]{caller}, 
                                string.Format("Failed to set digest mode for {0}", listname), new string[]{},
                                string.Format("Digest mode is not enabled for {0}\r\n", listname));
                        }
                        else if( !list.IsSubscriber(caller) )
                        {
                            SpoolMessage.AddMessageToSpool(spoolManager.NextPath, "", commandAddress, 
                                new string[]{caller}, 
                                string.Format("Failed to set digest mode for {0}", listname), new string[]{},
                                "You must first subscribe to the list before you can change your mode\r\n");
                        }
                        else
                        {
                            list.AddDigestSubscribers(new string[]{caller});
                            
                            SpoolMessage.AddMessageToSpool(spoolManager.NextPath, listname, new string[]{caller}, 
                                string.Format("Digest mode has been set for {0}", listname), new string[]{},
                                string.Format("Digest mode has been set for {0}", listname));
                        }
                        
                    }
                }
                else if( tokens.Length == 4 && tokens[1] == "mode" && tokens[2] == "standard" )
                {
                    // Standard mode adds the caller back to the regular subscribers, which also
                    // requires an existing subscription.
                    listname = Parser.StripUserName(tokens[3]);
                    if( domain.GetList(listname, ref list) )
                    {
                        listname = string.Format("{0}@{1}",list.name, domain.name);
                        if( !list.IsSubscriber(caller) )
                        {
                            SpoolMessage.AddMessageToSpool(spoolManager.NextPath, "", commandAddress, 
                                new string[]{caller}, 
                                string.Format("Failed to set standard mode for {0}", listname), new string[]{},
                                "You must first subscribe to the list before you can change your mode\r\n");
                        }
                        else
                        {
                            list.AddSubscribers(new string[]{caller});

                            SpoolMessage.AddMessageToSpool(spoolManager.NextPath, listname, new string[]{caller}, 
                                string.Format("Standard mode has been set for {0}", listname), new string[]{},
                                string.Format("Standard mode has been set for {0}", listname));
                        }
                    }
                }
                else
                {
                    SpoolMessage.AddMessageToSpool(spoolManager.NextPath, "", commandAddress, new string[]{caller}, 
                        string.Format("Commands for ZallaLio List Server", listname), new string[]{}, commandHelpText);
                }
                break;
            
            // Unrecognised first tokens get the general help text.
            default:
                SpoolMessage.AddMessageToSpool(spoolManager.NextPath, "", commandAddress, new string[]{caller}, 
                    string.Format("Commands for ZallaLio List Server", listname), new string[]{}, commandHelpText);
                break;
        }
    }

    // collects the text parts of a message for command reading.
    private static void GetTextParts(ArrayList partList, MimePart mimePart)
    {
        // Only mixed and alternative multiparts are searched, depth first. Other multipart
        // subtypes and non-text leaves add nothing.
        if (mimePart.Header.ContentType.ToLowerInvariant() == "multipart")
        {
            if (mimePart.Header.ContentSubtype.ToLowerInvariant() == "mixed" || mimePart.Header.ContentSubtype.ToLowerInvariant() == "alternative")
            {
                foreach (MimePart child in mimePart.Parts)
                {
                    GetTextParts(partList, child);
                }
            }

            return;
        }
        else if (mimePart.Header.ContentType.ToLowerInvariant() == "text")
        {
            partList.Add(mimePart);
        }
    }

    // converts html to plain text.
    private static string HTMLToPlainText(string html)
    {
        // remove some of the convert to whitespace characters: <br>, <p>, <hr>, <table>, <tr>, <td>
        Regex re = new Regex(@"\<br\s*/?\>", RegexOptions.Compiled | RegexOptions.IgnoreCase);
        // Tags that mark line breaks are turned into CRLFs first, because the generic
        // tag-stripping step below would otherwise erase them with no trace.
        html = re.Replace(html, "\r\n");
        re = new Regex(@"\<p\>", RegexOptions.Compiled | RegexOptions.IgnoreCase);
        html = re.Replace(html, "\r\n\r\n");
        re = new Regex(@"\<hr[^>]*\>", RegexOptions.Compiled | RegexOptions.IgnoreCase);
        html = re.Replace(html, "\r\n----------------------------------------\r\n");

        re = new Regex(@"\<\/?\s*table[^>]*\>", RegexOptions.Compiled | RegexOptions.IgnoreCase);
        html = re.Replace(html, "\r\n");
        re = new Regex(@"\<\/tr[^>]*\>", RegexOptions.Compiled | RegexOptions.IgnoreCase);
        html = re.Replace(html, "\r\n");

        re = new Regex(@"\<\/font[^>]*\>", RegexOptions.Compiled | RegexOptions.IgnoreCase);
        html = re.Replace(html, " ");

        re = new Regex(@"\<\/td[^>]*\>", RegexOptions.Compiled | RegexOptions.IgnoreCase);
        html = re.Replace(html, "\t ");

        // remove the <head>
        re = new Regex(@"\<HEAD[^>]*\>[\s\S]*?\</HEAD[^>]*\>", RegexOptions.Compiled | RegexOptions.IgnoreCase);
        // The head and style blocks are removed with their contents before the generic strip,
        // which only removes the tags and would leave their inner text.
        html = re.Replace(html, "");

        // remove the <style>
        re = new Regex(@"\<STYLE[^>]*\>[\s\S]*?\</STYLE[^>]*\>", RegexOptions.Compiled | RegexOptions.IgnoreCase);
        html = re.Replace(html, "");

        // remove all tags
        re = new Regex(@"\<[^>]*\>", RegexOptions.Compiled | RegexOptions.IgnoreCase);
        // Every remaining tag is removed, so text between tags is kept and markup is dropped.
        html = re.Replace(html, "");

        // remove white-space lines
        re = new Regex(@"\r\n\s+\r\n", RegexOptions.Compiled | RegexOptions.IgnoreCase);
        // Lines holding only whitespace are collapsed into a blank line, and non-breaking spaces
        // become ordinary spaces so keyword matching sees plain text.
        html = re.Replace(html, "\r\n\r\n");

        return html.Replace('\xA0', ' ');
    }

    // reads the first command line from the text parts of a message.
    private static string ExtractCommandLine(MimeReader message)
    {
        string commandLine = "";

        ArrayList partList = new ArrayList();
        // The text parts are gathered in document order, so the first part containing a command
        // wins.
        GetTextParts(partList, message.MainPart);
        MimePart[] parts = (MimePart[])partList.ToArray(typeof(MimePart));

        foreach (MimePart part in parts)
        {
            string encoding = "7bit";
            try
            {
                encoding = part.Header["Content-Transfer-Encoding"].PrimaryValue;
            }
            catch { }

            // Each part is decoded the same way as in WriteParts, except that underscores are left
            // as they are.
            string textPart = message.ExtractPart(part);
            if (encoding.ToLowerInvariant() == "quoted-printable")
            {
                textPart = TextEncodingConverter.DecodeString(textPart.Replace("=\r\n", string.Empty),
                    EncodingSubtype.QuotedPrintable, Charset.UTF8);
            }
            else if (encoding.ToLowerInvariant() == "base64")
            {
                textPart = TextEncodingConverter.DecodeString(textPart,EncodingSubtype.Base64, Charset.UTF8);
            }
            if (part.Header.ContentSubtype.ToLowerInvariant() == "html")
            {
                textPart = HTMLToPlainText(textPart);
            }

            // Runs of spaces become one space and line ends become single LFs, so blank lines
            // disappear before splitting.
            textPart = Regex.Replace(textPart, @"\x20+", " ");
            textPart = Regex.Replace(textPart, @"\r", "\n");
            textPart = Regex.Replace(textPart, @"\n+", "\n");

            // The text is split on CR and LF characters, giving one entry per line.
            string[] textLines = textPart.Trim().Split("\r\n".ToCharArray());
            foreach (string line in textLines)
            {
                // Lines are trimmed and lowercased before matching, so "  Subscribe Team" gives
                // "subscribe team". "set" must be followed by a space, and the other keywords only
                // need to start the line.
                string cleanLine = line.Trim().ToLowerInvariant();
                if (cleanLine.StartsWith("subscribe") || cleanLine.StartsWith("unsubscribe")
                    || cleanLine.StartsWith("set ") || cleanLine.StartsWith("help") || cleanLine.StartsWith("list"))
                {
                    commandLine = cleanLine;
                    return commandLine;
                }
            }
        }

        // An empty result makes ProcessCommand reply with the help text.
        return "";
    }

    // commandHelpText
    private static string commandHelpText = "Commands:\r\n" +
"\r\n" +
"Any references to \"listname\" should be replaced with the list you are trying to use.\r\n" +
"\r\n" +
"Help\r\n" +
"Help listname\r\n" +
"List\r\n" +
"List listname\r\n" +
"Subscribe listname\r\n" +
"Unsubscribe listname\r\n" +
"Set mode digest listname\r\n" +
"Set mode standard listname\r\n" +
"\r\n" +
"Command descriptions:\r\n" +
"\r\n" +
"Using the \"Help\" command without a list name will reply with this email.\r\n" +
"\r\n" +
"Using the \"Help listname\" command will reply with help associated to that list name\r\n" +
"\r\n" +
"Using the \"List\" command without a list name will show all lists available.\r\n" +
"\r\n" +
"Using the \"List listname\" command will return all subscribers for that list. This could be disabled by the moderator.\r\n" +
"\r\n" +
"Using the \"Subscribe listname\" command will subscribe you to the list. This could be disabled if it is a private list.\r\n" +
"\r\n" +
"Using the \"Unsubscribe listname\" command will unsubscribe you from the list you provided.\r\n" +
"\r\n" +
"Using the \"Set mode digest listname\" command will send all messages from lists within one file based on an interval by the moderator.\r\n" +
"\r\n" +
"Using the \"Set mode standard listname\" command will send all messages individually and is the standard option.\r\n";

    /// <summary>
    /// Spool Manager.
    /// </summary>
    private static SpoolManager spoolManager = new SpoolManager();


    /// <summary>
    /// Mailman.
    /// </summary>
    private static Mailman mailman = Mailman.Get();


    /// <summary>
    /// Message.
    /// </summary>
    private MimeReader message = null;

    /// <summary>
    /// A list.
    /// </summary>
    private List list = null;

    /// <summary>
    /// SpoolMessage.
    /// </summary>
    private SpoolMessage spoolMessage = null;

    /// <summary>
    /// ListAddress.
    /// </summary>
    private string listAddress = "";
    
    /// <summary>
    /// ReturnPath.
    /// </summary>
    private string returnPath = "";
    
    /// <summary>
    /// ProcessedRecipients.
    /// </summary>
    private int processedRecipients = 0;

}}
