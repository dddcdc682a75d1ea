/*
 * Remote mail-service operations that list, clear, rename, delete and expunge mailbox folders for
 * a client session, plus a spam-reporting path that saves training samples to disk. Every public
 * entry point first checks the session string through RemoteSecurity, then resolves a
 * MailboxManager and, where needed, a User from the shared mailman object, and then looks up the
 * folder by name. The listing methods work in two passes: they build lightweight MessageInfo
 * entries that carry only the sort key, sort and page them, and then fill in full header and flag
 * data for just the returned slice. The user's deleteOption setting drives both ClearFolder and
 * the hiding of deleted messages in listings. ReportSpam shares its counters and the "store full"
 * flag with mailman, so its state persists across calls.
 */
namespace EvbeDex.ZallaLio.Remoting
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.IO;
    using EvbeDex.ZallaLio.GroupFileAccess;
    using EvbeDex.ZallaLio.MailStore;

	public partial class Mail : MarshalByRefObject, IMail
	{
        #region Public Methods
			
        /// <summary>
        /// Throws SessionTimeOutException when the session is invalid and a plain Exception when
        /// the mailbox cannot be resolved or DeleteMailbox reports failure; the err text
        /// DeleteMailbox fills in is not passed to the caller here.
        /// </summary>
        public void DeleteFolder(string sessionStr, string emailAddress, string folderName)
        {
            if (!RemoteSecurity.IsSessionValid(sessionStr))
                throw new SessionTimeOutException();

            string err = null;
            MailboxManager mm = null;

            if (!mailman.GetMailboxManager(emailAddress, out mm))
                throw new Exception("Failed to delete the folder from the mailbox. Mailbox not found.");

            if (!mm.DeleteMailbox(folderName, ref err))
                throw new Exception("Failed to delete the folder from the mailbox.");
        }

        public void RenameFolder(string sessionStr, string emailAddress, string folderName, string newFolderName)
        {
            if (!RemoteSecurity.IsSessionValid(sessionStr))
                throw new SessionTimeOutException();

            string err = null;
            MailboxManager mm = null;
            
            if (!mailman.GetMailboxManager(emailAddress, out mm))
                throw new Exception("Failed to delete the folder from the mailbox. Mailbox not found.");

            // Unlike DeleteFolder, a failure here surfaces the err text that RenameMailbox filled
            // in as the exception message.
            if (!mm.RenameMailbox(folderName, newFolderName, ref err))
                throw new Exception(err);
        }

        /// <summary>
        /// Empties a folder according to the owner's delete preference. The user record is required
        /// even though only its Settings are read, and a missing mailbox, user or folder each
        /// throws its own exception.
        /// </summary>
        public void ClearFolder(string sessionStr, string email, string folderName)
        {
            if (!RemoteSecurity.IsSessionValid(sessionStr))
                throw new SessionTimeOutException();

            List<MailMessage> messageList;
            MailboxManager mb = null;
            Mailbox folder = null;
            User user = null;

            if(!mailman.GetMailboxManager(email, out mb))
                throw new Exception("Mailbox not found.");

            if(!mailman.GetUser(email, ref user))
                throw new Exception("User not found.");

            folder = mb.GetMailbox(folderName);

            if(folder == null)
                throw new Exception("Folder not found.");

            // The junk folder is matched case-insensitively and is always cleared outright,
            // whatever the user's deleteOption.
            if(folderName.ToLowerInvariant() == "junk e-mail")
            {
                folder.ClearMessages();
                return;
            }
            // Delete options not listed in this switch fall through without changing the folder.
            switch(user.Settings.deleteOption)
            {
                case DeleteOptions.Immediate:
                    folder.ClearMessages();
                    break;
                case DeleteOptions.UnmarkAfterSelect:
                case DeleteOptions.UnmarkViaSwift:
                    // Iterates over a copy of MessageArr so the flag loop does not depend on the
                    // live array while flags change.
                    messageList = new List<MailMessage>(folder.MessageArr);
                    foreach (MailMessage m in messageList)
                    {
                        m.Flags.isDeleted = true;
                    }
                    // Both unmark modes only set the deleted flag and persist it; the messages
                    // stay in the folder.
                    folder.SaveState(true);
                    break;
                case DeleteOptions.MoveToTrash:
                    messageList = new List<MailMessage>(folder.MessageArr);
                    foreach (MailMessage m in messageList)
                    {
                        m.Flags.isDeleted = true;
                    }
                    folder.SaveState(true);

                    // In Deleted Items the already-flagged messages are expunged. In any other
                    // folder they are handed to MoveMessagesToDeletedItems. Both calls repeat the
                    // session check and the mailbox lookup.
                    if(folderName.ToLowerInvariant() == "deleted items")
                    {
                        this.ExpungeMessages(sessionStr, email, folderName);
                    }
                    else
                    {
                        this.MoveMessagesToDeletedItems(sessionStr, email, folderName);
                    }
                    break;
            }
        } // ClearFolder - END

        /// <summary>
        /// Runs the same session, mailbox, user and folder checks as the public methods, using
        /// folder.Name as the key. It throws on the first failure and otherwise returns the
        /// resolved Mailbox; the User it loads is only checked for existence.
        /// </summary>
        private Mailbox VerifyThenGetMailbox(string sessionStr, string email, Folder folder)
        {
            if (!RemoteSecurity.IsSessionValid(sessionStr))
                throw new SessionTimeOutException();

            MailboxManager mb = null;
            Mailbox folderMbox = null;
            User user = null;

            if(!mailman.GetMailboxManager(email, out mb))
                throw new Exception("Mailbox not found.");

            if(!mailman.GetUser(email, ref user))
                throw new Exception("User not found.");

            folderMbox = mb.GetMailbox(folder.Name);

            if(folderMbox == null)
                throw new Exception("Folder not found.");

            return folderMbox;
        }

        /// <summary>
        /// Returns only messages whose isRecent flag is set, in folder order, with full header and
        /// flag data. No user lookup or deleted-message filtering is done here.
        /// </summary>
        public MessageInfo[] GetRecentMessageListing(string sessionStr, string emailAddress, string folderName)
        {
            if (!RemoteSecurity.IsSessionValid(sessionStr))
                throw new SessionTimeOutException();

            MessageInfo[] miList = null;
            MailboxManager mb = null;
            Mailbox folder = null;
            MailMessage mailMessage = null;
            
            if (!mailman.GetMailboxManager(emailAddress, out mb))
                throw new Exception("Failed to get message list. Mailbox not found.");

            folder = mb.GetMailbox(folderName);

            if(folder == null)
                throw new Exception("Failed to get message list. Folder not found.");

            List<MailMessage> msgList = new List<MailMessage>(folder.MessageArr);

            // The result array is sized from GetRecentCount, and the loop stops once x reaches
            // that length. If fewer messages carry isRecent than the count says, the trailing
            // slots stay null.
            miList = new MessageInfo[folder.GetRecentCount()];

            for (int i = 0, x = 0; i < msgList.Count && x < miList.Length; ++i)
            {
                mailMessage = msgList[i] as MailMessage;
                if (mailMessage.Flags.isRecent)
                {
                    miList[x] = new MessageInfo(mailMessage.Uid, folder.UidValidityValue);

                    miList[x].Subject = mailMessage.Header["Subject"];
                    miList[x].From = mailMessage.Header["From"];
                    // Recipients are split on commas only, so a To value of "a@x, b@y" gives two
                    // entries, the second with its leading space.
                    miList[x].Recipients = mailMessage.Header["To"].Split(',');
                    miList[x].InternalDate = mailMessage.InternalDate;
                    miList[x].MessageFlags.IsAnswered = mailMessage.Flags.isAnswered;
                    miList[x].MessageFlags.IsDeleted = mailMessage.Flags.isDeleted;
                    miList[x].MessageFlags.IsDraft = mailMessage.Flags.isDraft;
                    miList[x].MessageFlags.IsFlagged = mailMessage.Flags.isFlagged;
                    miList[x].MessageFlags.IsSeen = mailMessage.Flags.isSeen;
                    miList[x].MessageFlags.IsReceiptChecked = mailMessage.Flags.isReceiptChecked;

                    try
                    {
                        // A Date header that MassageDate plus DateTime.Parse cannot handle leaves
                        // DateSent at its default instead of failing the whole listing.
                        miList[x].DateSent = DateTime.Parse(MassageDate(mailMessage.Header["Date"]));
                    }
                    catch
                    {
                    }

                    ++x;
                }
            }

            return miList;
        } // GetRecentMessageListing - END

        /// <summary>
        /// Whole-folder listing sorted by InternalDate with sortAscending false; the -1 start and
        /// count mean "from the beginning, everything".
        /// </summary>
        public MessageListing GetMessageListing(string sessionStr, string emailAddress, string folderName)
        {
            return GetMessageListing(sessionStr, emailAddress, folderName, -1, -1, MessageSortType.InternalDate, false);
        }

        public MessageListing GetMessageListing(string sessionStr, string emailAddress, string folderName, MessageSortType sortBy, bool sortAscending)
        {
            return GetMessageListing(sessionStr, emailAddress, folderName, -1, -1, sortBy, sortAscending);
        }

        public MessageListing GetMessageListing(string sessionStr, string emailAddress, string folderName, int startIndex, int count, MessageSortType sortBy, bool sortAscending)
        {
            // Treats the caller's own address as the mailbox owner.
            return GetMessageListing(sessionStr, emailAddress, emailAddress, folderName, startIndex, count, sortBy, sortAscending);
        }
		
        /// <summary>
        /// Main paged listing. The user whose settings apply comes from emailAddress, while the
        /// mailbox that is read comes from ownerUsername, so the reader's delete preference decides
        /// which messages of the owner's mailbox are hidden. The result carries the requested slice
        /// plus the total count after filtering.
        /// </summary>
        public MessageListing GetMessageListing(string sessionStr, string emailAddress, string ownerUsername, string folderName, int startIndex, int count, MessageSortType sortBy, bool sortAscending)
        {
            if (!RemoteSecurity.IsSessionValid(sessionStr))
                throw new SessionTimeOutException();

            MessageListing ml = new MessageListing();
            List<MessageInfo> miList = new List<MessageInfo>();
            MailboxManager mb = null;
            Mailbox folder = null;
            User user = null;
            uint uidValidity;
            MessageInfo[] rList;
            bool useDeletedFilter = false;

            if(!mailman.GetUser(emailAddress, ref user))
                throw new Exception("Failed to get message list. User not found.");

            if (!mailman.GetMailboxManager(ownerUsername, out mb))
                throw new Exception("Failed to get message list. Mailbox not found.");

            folder = mb.GetMailbox(folderName);

            if(folder == null)
                throw new Exception("Failed to get message list. Folder not found.");

            uidValidity = folder.UidValidityValue;
            // In UnmarkViaSwift mode, messages flagged deleted are left out of both the listing
            // and the total.
            useDeletedFilter = user.Settings.deleteOption == DeleteOptions.UnmarkViaSwift;

            List<MailMessage> messages = new List<MailMessage>(folder.MessageArr);

            // This early check runs against the unfiltered count, before any message is examined,
            // so the returned total is 0 here.
            if (startIndex >= messages.Count)
                return new MessageListing(new MessageInfo[0], miList.Count);        

            foreach (MailMessage msg in messages)
            {
                if (useDeletedFilter && msg.Flags.isDeleted)
                    continue;

                // First pass: each entry carries the uid, the folder's UidValidity, InternalDate
                // and only the field the chosen sort needs. Any header or parse error is swallowed
                // and the entry is still added with that field unset.
                MessageInfo tempMI = new MessageInfo(msg.Uid, uidValidity);
                try
                {
                    tempMI.InternalDate = msg.InternalDate;
                    
                    switch (sortBy)
                    {
                        case MessageSortType.Date:
                            tempMI.DateSent = DateTime.Parse(MassageDate(msg.Header["Date"]));
                            break;

                        case MessageSortType.From:
                            tempMI.From = msg.Header["from"];
                            break;

                        case MessageSortType.Size:
                            tempMI.Size = msg.Size;
                            break;

                        case MessageSortType.Subject:
                            tempMI.Subject = msg.Header["subject"];
                            break;

                        case MessageSortType.To:
                            // To sorting uses only the first ';'-separated part of the To header,
                            // reduced by GetFriendlyEmail.
                            string strTo = msg.Header["to"].Split(';')[0];
                            tempMI.To = Common.Parser.GetFriendlyEmail(strTo);
                            break;
                    }
                }
                catch
                {
                }
                miList.Add(tempMI);
            } // foreach

            // Sorts the list either by date, sender, or subject
            IComparer<MessageInfo> miSorter = null;

            // An unknown sort type falls back to the InternalDate comparer instead of failing.
            switch (sortBy)
            {
                case MessageSortType.Date:
                    miSorter = new MessageInfoSorterDate();
                    break;
                case MessageSortType.InternalDate:
                    miSorter = new MessageInfoSorterInternalDate();
                    break;
                case MessageSortType.From:
                    miSorter = new MessageInfoSorterFrom();
                    break;
                case MessageSortType.Size:
                    miSorter = new MessageInfoSorterSize();
                    break;
                case MessageSortType.Subject:
                    miSorter = new MessageInfoSorterSubject();
                    break;
                case MessageSortType.To:
                    miSorter = new MessageInfoSorterTo();
                    break;
                default:
                    miSorter = new MessageInfoSorterInternalDate();
                    break;
            }
            try
            {
                // A comparer exception is swallowed, and paging carries on with the list in
                // whatever order Sort left it.
                miList.Sort(miSorter);
            }
            catch
            {
            }
            // Negative startIndex is clamped to 0. A start past the filtered list returns an empty
            // slice that still reports the filtered total.
            if (startIndex < 0)
                startIndex = 0;
            else if (startIndex >= miList.Count)
                return new MessageListing(new MessageInfo[0], miList.Count);
            // A negative count, or a window that runs to or past the end, is trimmed to the rest
            // of the list. Example: 10 entries, startIndex 8, count 5 gives count 2.
            if (count < 0 || startIndex + count >= miList.Count)
                count = miList.Count - startIndex;

            rList = new MessageInfo[count];

            MailMessage tempMsg = null;

            for (int i = 0; i < count; ++i)
            {
                // Descending order reads from the back of the ascending list. With 10 entries and
                // startIndex 0, rList gets miList[9], miList[8], and so on, so startIndex counts
                // from the newest end.
                if (sortAscending)
                    rList[i] = miList[startIndex + i];
                else
                    rList[i] = miList[miList.Count - 1 - startIndex - i];

                // Second pass: the full message is fetched by uid. If it is gone, the entry keeps
                // only its first-pass data and is still returned.
                tempMsg = folder.GetMessage(uint.MaxValue, rList[i].Uid);
                if (tempMsg == null)
                    continue;

                try
                {
                    rList[i].Subject = tempMsg.Header["Subject"];
                }
                catch
                {
                    // Bad Subject header - fixing and skipping
                    tempMsg.Flags.isDeleted = true;
                    tempMsg.Flags.isRecent = false;
                    tempMsg.Flags.isSeen = true;
                    tempMsg.Flags.isReceiptChecked = false;
                    continue;
                }
                string impFlag = tempMsg.Header["importance"];
                string xpriorityFlag = tempMsg.Header["x-priority"];
                // An Importance header takes precedence: it sets exactly one of low or high, or
                // neither for other values. X-Priority is consulted only when Importance is empty;
                // a value containing 1 or 2 marks it high, one containing 4 or 5 marks it low, and
                // any other value leaves both flags as they were.
                if (!string.IsNullOrEmpty(impFlag))
                {
                    rList[i].importanceLow = string.Compare(impFlag, "low", true, System.Globalization.CultureInfo.InvariantCulture) == 0;
                    rList[i].importanceHigh = string.Compare(impFlag, "high", true, System.Globalization.CultureInfo.InvariantCulture) == 0;
                }
                else if (!string.IsNullOrEmpty(xpriorityFlag))
                {
                    if (xpriorityFlag.Contains("1") || xpriorityFlag.Contains("2"))
                    {
                        rList[i].importanceLow = false;
                        rList[i].importanceHigh = true;
                    }
                    else if (xpriorityFlag.Contains("4") || xpriorityFlag.Contains("5"))
                    {
                        rList[i].importanceLow = true;
                        rList[i].importanceHigh = false;
                    }
                }
                
                rList[i].ExtraInfo = "";
                rList[i].From = tempMsg.Header["From"];
                rList[i].Recipients = tempMsg.Header["To"].Split(',');
                rList[i].Size = tempMsg.Size;
                rList[i].InternalDate = tempMsg.InternalDate;
                rList[i].MessageFlags.IsAnswered = tempMsg.Flags.isAnswered;
                rList[i].MessageFlags.IsDeleted = tempMsg.Flags.isDeleted;
                rList[i].MessageFlags.IsDraft = tempMsg.Flags.isDraft;
                rList[i].MessageFlags.IsFlagged = tempMsg.Flags.isFlagged;
                rList[i].MessageFlags.IsSeen = tempMsg.Flags.isSeen;
                rList[i].MessageFlags.IsReceiptChecked = tempMsg.Flags.isReceiptChecked;
                rList[i].MessageFlags.IsReplied = tempMsg.Flags.isReplied;
                rList[i].MessageFlags.IsForwarded = tempMsg.Flags.isForwarded;
                // An attachment is inferred from a multipart/mixed Content-Type or an "attachment"
                // Content-Disposition, both matched case-insensitively anywhere in the header
                // value.
                if (tempMsg.Header["content-type"].ToLowerInvariant().IndexOf("multipart/mixed") != -1 || tempMsg.Header["content-disposition"].ToLowerInvariant().IndexOf("attachment") != -1)
                {
                    rList[i].HasAttachments = true;
                }
                if (tempMsg.Header["content-type"].ToLowerInvariant().IndexOf("text/calendar") != -1)
                {
                    rList[i].IsCalendar = true;
                }
                try
                {
                    rList[i].DateSent = DateTime.Parse(MassageDate(tempMsg.Header["Date"]));
                }
                catch (Exception ex) { ex.Message.ToString(); }
            } // for

            // The total is the filtered, sorted list size, not the slice length, so callers can
            // page through it.
            return new MessageListing(rList, miList.Count);
        } // GetMessageListing - END

        /// <summary>
        /// Depth-first search for the first text/plain part. It descends only into
        /// multipart/related, mixed and alternative containers, in part order, and returns null
        /// when none matches. The type is compared case-insensitively, but the subtype must be
        /// exactly "plain".
        /// </summary>
        private MimePart GetTextPart(MimePart mimePart)
        {
            MimePart part;
            if (mimePart.Header.ContentType.ToLowerInvariant() == "multipart")
            {
                if (mimePart.Header.ContentSubtype.ToLowerInvariant() == "related" || mimePart.Header.ContentSubtype.ToLowerInvariant() == "mixed" || mimePart.Header.ContentSubtype.ToLowerInvariant() == "alternative")
                {
                    foreach (MimePart subPart in mimePart.Parts)
                    {
                        part = GetTextPart(subPart);
                        if (part != null)
                        {
                            return part;
                        }
                    }
                }
            }
            else
            {
                if (mimePart.Header.ContentType.ToLowerInvariant() == "text" && mimePart.Header.ContentSubtype == "plain")
                {
                    return mimePart;
                }
            }
            return null;
        }

        /// <summary>
        /// Returns a window of messages around the one with startingUID, using the user's sort
        /// order: up to back entries before it and up to forward entries after it. The result
        /// includes the index of the centre entry within the window.
        /// </summary>
        public CenteredMessageListing GetMessageListing(string sessionStr, string emailAddress, string folderName, uint startingUID, int back, int forward, MessageSortType sortBy, bool sortAscending)
        {
            if (!RemoteSecurity.IsSessionValid(sessionStr))
                throw new SessionTimeOutException();

            // Negative window sizes count as zero. If both are zero, an empty
            // CenteredMessageListing is returned before any lookup.
            if (back < 0) back = 0;
            if (forward < 0) forward = 0;

            if (back + forward == 0)
                return new CenteredMessageListing();

            MessageListing ml = new MessageListing();
            List<MessageInfo> miList = new List<MessageInfo>();
            MailboxManager mb = null;
            Mailbox folder = null;
            User user = null;
            MessageInfo miTemp;
            MessageInfo[] miSortedList, rList;
            
            bool useDeletedFilter = false;

            if(!mailman.GetUser(emailAddress, ref user))
                throw new Exception("Failed to get message list. User not found.");

            if (!mailman.GetMailboxManager(emailAddress, out mb))
                throw new Exception("Failed to get message list. Mailbox not found.");

            folder = mb.GetMailbox(folderName);

            if(folder == null)
                throw new Exception("Failed to get message list. Folder not found.");

            List<MailMessage> messages = new List<MailMessage>(folder.MessageArr);
            useDeletedFilter = user.Settings.deleteOption == DeleteOptions.UnmarkViaSwift;

            uint uidValidity = folder.UidValidityValue;

            foreach (MailMessage msg in messages)
            {
                if (useDeletedFilter && msg.Flags.isDeleted)
                    continue;

                // Each entry is built as a MessageInfoSort* subtype matching the sort type, with
                // only that key filled in. An unsupported sort type throws here, unlike the paged
                // overload, which falls back to InternalDate.
                switch (sortBy)
                {
                    case MessageSortType.Date:
                        miTemp = new MessageInfoSortDate(msg.Uid, uidValidity);
                        try
                        {
                            miTemp.DateSent = DateTime.Parse(MassageDate(msg.Header["Date"]));
                        }
                        catch
                        {
                        }								

                        break;

                    case MessageSortType.InternalDate:
                        miTemp = new MessageInfoSortInternalDate(msg.Uid, uidValidity);
                        miTemp.InternalDate = msg.InternalDate;
                        break;

                    case MessageSortType.From:
                        miTemp = new MessageInfoSortFrom(msg.Uid, uidValidity);
                        miTemp.From = msg.Header["from"];
                        break;

                    case MessageSortType.Size:
                        miTemp = new MessageInfoSortSize(msg.Uid, uidValidity);
                        miTemp.Size = msg.Size;
                        break;

                    case MessageSortType.Subject:
                        miTemp = new MessageInfoSortSubject(msg.Uid, uidValidity);
                        miTemp.Subject = msg.Header["subject"];
                        break;

                    case MessageSortType.To:
                        miTemp = new MessageInfoSortTo(msg.Uid, uidValidity);
                        miTemp.Recipients = msg.Header["To"].Split(',');
                        break;

                    default:
                        throw new Exception("Invalid sort type specified: " + sortBy);
                }
                miList.Add(miTemp);
            }

            // Sort() is called with no comparer, so it uses Comparer<MessageInfo>.Default and
            // takes the order from the comparison the MessageInfoSort* entries provide.
            miList.Sort();

            int startIndex = -1;
            miSortedList = new MessageInfo[miList.Count];

            // Builds the list in display order, reversed when descending. startIndex records the
            // uid's position in that display order, not in miList.
            for (int i = 0; i < miList.Count; ++i)
            {
                if (sortAscending)
                {
                    miSortedList[i] = miList[i];
                    if (miList[i].Uid == startingUID)
                    {
                        startIndex = i;
                    }
                }
                else
                {
                    int index = miList.Count - 1 - i;
                    miSortedList[i] = miList[index];
                    if (miList[index].Uid == startingUID)
                    {
                        startIndex = i;
                    }
                }
            } // for

            // A uid that is missing, or was filtered out as deleted, gives an empty result.
            if (startIndex == -1)
                return new CenteredMessageListing();

            // The window is clipped at both ends. With 10 entries, the uid at index 3, back 5 and
            // forward 2: start becomes -2, so centerAdjust becomes 3, start becomes 0 and count is
            // 6, which returns entries 0 to 5 with the centre at 3. With the uid at index 8, back
            // 1 and forward 4: start is 7, count 6 is cut to 3, and entries 7 to 9 are returned.
            int start = startIndex - back;
            int centerAdjust = back;

            if (start < 0)
            {
                centerAdjust = startIndex;
                start = 0;
            }

            int count = forward + centerAdjust + 1;
            if (start + count > miSortedList.Length)
            {
                count = miSortedList.Length - start;
            }

            rList = new MessageInfo[count];
            MailMessage tempMsg = null;

            for (int i = 0; i < count; ++i)
            {
                rList[i] = miSortedList[i + start];

                // Same enrichment as the paged listing, except that ExtraInfo, HasAttachments and
                // IsCalendar are not set. A message that has vanished keeps its first-pass data.
                tempMsg = folder.GetMessage(uint.MaxValue, rList[i].Uid);
                if (tempMsg == null)
                    continue;

                try
                {
                    rList[i].Subject = tempMsg.Header["Subject"];
                }
                catch
                {
                    // Bad Subject header - fixing and skipping
                    tempMsg.Flags.isDeleted = true;
                    tempMsg.Flags.isRecent = false;
                    tempMsg.Flags.isSeen = true;
                    tempMsg.Flags.isReceiptChecked = false;
                    continue;
                }
                string impFlag = tempMsg.Header["importance"];
                string xpriorityFlag = tempMsg.Header["x-priority"];
                if (!string.IsNullOrEmpty(impFlag))
                {
                    rList[i].importanceLow = string.Compare(impFlag, "low", true, System.Globalization.CultureInfo.InvariantCulture) == 0;
                    rList[i].importanceHigh = string.Compare(impFlag, "high", true, System.Globalization.CultureInfo.InvariantCulture) == 0;
                }
                else if (!string.IsNullOrEmpty(xpriorityFlag))
                {
                    if (xpriorityFlag.Contains("1") || xpriorityFlag.Contains("2"))
                    {
                        rList[i].importanceLow = false;
                        rList[i].importanceHigh = true;
                    }
                    else if (xpriorityFlag.Contains("4") || xpriorityFlag.Contains("5"))
                    {
                        rList[i].importanceLow = true;
                        rList[i].importanceHigh = false;
                    }
                }
                
                rList[i].From = tempMsg.Header["From"];
                rList[i].Recipients = tempMsg.Header["To"].Split(',');
                rList[i].Size = tempMsg.Size;
                rList[i].InternalDate = tempMsg.InternalDate;
                rList[i].MessageFlags.IsAnswered = tempMsg.Flags.isAnswered;
                rList[i].MessageFlags.IsDeleted = tempMsg.Flags.isDeleted;
                rList[i].MessageFlags.IsDraft = tempMsg.Flags.isDraft;
                rList[i].MessageFlags.IsFlagged = tempMsg.Flags.isFlagged;
                rList[i].MessageFlags.IsSeen = tempMsg.Flags.isSeen;
                rList[i].MessageFlags.IsReceiptChecked = tempMsg.Flags.isReceiptChecked;
                rList[i].MessageFlags.IsReplied = tempMsg.Flags.isReplied;
                rList[i].MessageFlags.IsForwarded = tempMsg.Flags.isForwarded;
                try
                {
                    rList[i].DateSent = DateTime.Parse(MassageDate(tempMsg.Header["Date"]));
                }
                catch
                {
                }
            } // for

            // centerAdjust is the position of the startingUID entry inside rList.
            return new CenteredMessageListing(rList, centerAdjust);
        }

        /// <summary>
        /// Builds one MessageInfo by scanning the whole folder for the uid. The result always
        /// carries UInt32.MaxValue as its UidValidity value, not the folder's. If no message
        /// matches, only the uid is set. Errors while reading headers are swallowed, leaving the
        /// fields filled so far.
        /// </summary>
        public MessageInfo GetMessageInfo(string sessionStr, string emailAddress, string folderName, UInt32 uid)
        {
            if (!RemoteSecurity.IsSessionValid(sessionStr))
            {
                throw new SessionTimeOutException();
            }
            ArrayList miList = new ArrayList();
            MailboxManager mb = null;
            Mailbox folder = null;
            MessageInfo returnMessageInfo = new MessageInfo(uid, UInt32.MaxValue);

            if (!mailman.GetMailboxManager(emailAddress, out mb))
            {
                throw new Exception("Failed to get message list. Mailbox not found.");
            }

            folder = mb.GetMailbox(folderName);

            if (folder == null)
            {
                throw new Exception("Failed to get message list. Folder not found.");
            }
            List<MailMessage> messages = new List<MailMessage>(folder.MessageArr);
            foreach (MailMessage msg in messages)
            {
                // The scan does not stop at the first match, so with duplicate uids the last
                // match's data ends up in the result.
                if (msg.Uid == uid)
                {
                    try
                    {
                        returnMessageInfo.From = msg.Header["From"];
                        returnMessageInfo.Recipients = msg.Header["To"].Split(',');
                        returnMessageInfo.Size = msg.Size;
                        returnMessageInfo.InternalDate = msg.InternalDate;
                        returnMessageInfo.MessageFlags.IsAnswered = msg.Flags.isAnswered;
                        returnMessageInfo.MessageFlags.IsDeleted = msg.Flags.isDeleted;
                        returnMessageInfo.MessageFlags.IsDraft = msg.Flags.isDraft;
                        returnMessageInfo.MessageFlags.IsFlagged = msg.Flags.isFlagged;
                        returnMessageInfo.MessageFlags.IsSeen = msg.Flags.isSeen;
                        returnMessageInfo.MessageFlags.IsReceiptChecked = msg.Flags.isReceiptChecked;

                        try
                        {
                            returnMessageInfo.DateSent = DateTime.Parse(MassageDate(msg.Header["Date"]));
                        }
                        catch
                        {
                        }
                    }
                    catch (Exception ex)
                    {
                        ex.ToString();
                    }
                }
            }
            return returnMessageInfo;
        }

        /// <summary>
        /// Resolves the folder as the other methods do and calls Expunge with a new, empty
        /// ArrayList. ClearFolder relies on this for Deleted Items once it has flagged every
        /// message.
        /// </summary>
        public void ExpungeMessages(string sessionStr, string emailAddress, string folderName)
        {
            if (!RemoteSecurity.IsSessionValid(sessionStr))
            {
                throw new SessionTimeOutException();
            }

            MailboxManager mb = null;
            Mailbox folder = null;

            if (!mailman.GetMailboxManager(emailAddress, out mb))
            {
                throw new Exception("Failed to expunge messages. Mailbox not found.");
            }

            folder = mb.GetMailbox(folderName);

            if (folder == null)
            {
                throw new Exception("Failed to expunge messages. Folder not found.");
            }

            folder.Expunge(new ArrayList());
        }

        public void UpdateBayesianStatistics(string sessionStr)
        {
            if (!RemoteSecurity.IsSessionValid(sessionStr))
                throw new SessionTimeOutException();

            // Only the session is checked; the statistics work happens entirely in
            // mailman.UpdateStats.
            mailman.UpdateStats();
        }


        /// <summary>
        /// Saves the reported message's text as a training sample in the Spam\Type1 directory under
        /// the mail root. The sample count and the full flag live on mailman, so once the store is
        /// full every later call returns right after the session check.
        /// </summary>
        public void ReportSpam(string sessionStr, string emailAddress, string folderName, UInt32 uid)
        {
            if (!RemoteSecurity.IsSessionValid(sessionStr))
                throw new SessionTimeOutException();

            // no need if we're full already
            if (mailman.bayesianUpdate_SpamType1Full)
                return;

            MailboxManager mb = null;
            Mailbox folder = null;
            MailMessage msg = null;

            if (!mailman.GetMailboxManager(emailAddress, out mb))
                throw new Exception("Failed to store flags. Mailbox not found.");

            folder = mb.GetMailbox(folderName);
            
            if(folder == null)
                throw new Exception("Failed to store flags. Folder not found.");

            msg = folder.GetMessage(UInt32.MaxValue, uid);
            if (msg == null)
                throw new Exception("Failed to store flags. Message not found.");

            // we'll keep the training data (spam messages) in the spam store
            string msgContents = "";
            // Only messages under 30 * 1024 = 30720 bytes are read. Larger ones return without
            // error and without saving anything.
            if (msg.Size < 30 * 1024) // don't get crazy on big files
                msg.GetText(ref msgContents);

            else // things are taking too long just to read a file
                return;
            
            // create our training file store if it doesn't exist
            string spamStorePath = Path.Combine(DataManager.mailRootPath, @"Spam\Type1");
            // A freshly created directory resets the count to 0. A count of -1 means not yet
            // known, so it is taken once from the number of .eml files already on disk.
            if (!Directory.Exists(spamStorePath))
            {
                Directory.CreateDirectory(spamStorePath);
                mailman.bayesianUpdate_SpamType1Count = 0;
            }
            else
            {
                if (mailman.bayesianUpdate_SpamType1Count == -1) // we don't know yet - could be more on disk?
                {
                    string[] spamStoreFiles = Directory.GetFiles(spamStorePath, "*.eml");
                    mailman.bayesianUpdate_SpamType1Count = spamStoreFiles.Length;
                }

                // The store is full at half the configured threshold plus 1000, using integer
                // division. For example, a threshold of 10000 gives 5000 + 1000 = 6000 files.
                // Reaching it sets the shared full flag and skips the write.
                if (mailman.bayesianUpdate_SpamType1Count >= mailman.settings.spamProcessBayesianStatsThreshold / 2 + 1000)
                {
                    // we're full - we'll stop adding new spam training files
                    mailman.bayesianUpdate_SpamType1Full = true;
                    return;
                }
            }

            // write the message as a GUID file at the spam store directory
            string newStoreFile = System.Guid.NewGuid().ToString().Replace("-", "") + ".eml";
            // The file name is a new GUID without hyphens plus ".eml", so each report gets its own
            // file, and an existing file would be overwritten rather than appended because append
            // is false.
            string newStoreFilePath = Path.Combine(spamStorePath, newStoreFile);
            StreamWriter sw = new StreamWriter(newStoreFilePath, false);
            try
            {
                sw.Write(msgContents);
            }
            finally
            {
                if (sw != null)
                    sw.Dispose();
            }

            // The shared count is raised only after the write succeeds. A write exception leaves
            // it unchanged and propagates to the caller.
            mailman.bayesianUpdate_SpamType1Count++;
        }

		#endregion
    }
}
