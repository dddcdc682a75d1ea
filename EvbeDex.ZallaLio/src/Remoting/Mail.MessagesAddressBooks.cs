/*
 * Exposes remote operations over domain custom variables, message parts and flags, folder moves
 * and copies, user and domain address books, the global address list, and server log files. Most
 * public methods first check the session through RemoteSecurity.IsSessionValid, directly or
 * through ValidateSession. They then resolve a domain, user or mailbox manager through the shared
 * mailman field and throw when the target is missing. Message methods walk mailman to
 * MailboxManager to Mailbox to MailMessage and translate MIME parts or flags into data objects for
 * the caller. Address book methods convert between store types and data classes with
 * ObjectTranslator and persist with SaveAddressBook. Log methods build a dated file name under the
 * configured log path, confine it with IsInsideFolder, and return either a zip archive or search
 * text capped at 1,048,576 characters.
 */
using System;
using System.IO;
using System.Collections;
using System.Collections.Generic;
using EvbeDex.Common;
using EvbeDex.Compression.Zip;
using EvbeDex.ZallaLio.MailStore;
using EvbeDex.ZallaLio.GroupFileAccess;
using System.Management;

namespace EvbeDex.ZallaLio.Remoting
{
	public partial class Mail : MarshalByRefObject, IMail
	{
        /// <summary>
        /// Updates a domain custom variable matched by case-insensitive name, or appends it when
        /// absent, then saves the domain settings. Every matching entry receives the value, not
        /// only the first, so duplicates stay equal. Example: with a stored "Foo", a call with
        /// "FOO" sets Foo's value and keeps its spelling, while a call with "Bar" appends a new
        /// entry.
        /// </summary>
        public void SetDomainCustomVariable(string sessionStr, string domainName, string name, string val)
        {
            if (!RemoteSecurity.IsSessionValid(sessionStr))
                throw new SessionTimeOutException();

            Domain dom = null;
            bool found = false;
            if (!mailman.GetDomain(domainName, out dom))
                throw new Exception(string.Format("The domain '{0}' could not be found", domainName));

            // The lower-cased name is what gets stored when a new variable is appended, so
            // appended names never keep the caller's casing.
            name = name.ToLowerInvariant();
            foreach (CustomVariable cVar in dom.settings.customVars)
            {
                if (cVar.name.ToLowerInvariant() == name)
                {
                    cVar.val = val;
                    found = true;
                }
            }

            if (!found)
            {
                // The settings array has a fixed length, so it is copied into an ArrayList,
                // extended, and converted back to a typed CustomVariable array that replaces the
                // old reference.
                ArrayList customVars = new ArrayList(dom.settings.customVars);
                customVars.Add(new CustomVariable(name, val));
                dom.settings.customVars = (CustomVariable[])customVars.ToArray(typeof(CustomVariable));
            }

            // Saving runs in both branches, so an update to an existing entry is persisted as well
            // as an append.
            dom.SaveSettings();
        }

        /// <summary>
        /// Returns name/value pairs in stored order and with stored casing; an empty settings array
        /// gives an empty result.
        /// </summary>
        public CustomVariableData[] GetDomainCustomVariables(string sessionStr, string domainName)
        {
            if (!RemoteSecurity.IsSessionValid(sessionStr))
                throw new SessionTimeOutException();

            Domain dom = null;
            ArrayList customVariables = new ArrayList();
            if (!mailman.GetDomain(domainName, out dom))
                throw new Exception(string.Format("The domain '{0}' could not be found", domainName));

            foreach (CustomVariable cVar in dom.settings.customVars)
            {
                customVariables.Add(new CustomVariableData(cVar.name, cVar.val));
            }

            return (CustomVariableData[])customVariables.ToArray(typeof(CustomVariableData));
        }

        /// <summary>
        /// Only the session is checked here; the domain lookup and the DNS comparison are left to
        /// mailman.TestDomainKeyDns, whose result is passed back unchanged.
        /// </summary>
        public bool TestDomainKeyDns(string sessionStr, string domainName, string selector, string publicPemKey)
        {
            if (!RemoteSecurity.IsSessionValid(sessionStr))
                throw new SessionTimeOutException();

            return mailman.TestDomainKeyDns(domainName, selector, publicPemKey);
        }

        /// <summary>
        /// Returns header details and extracted content for the one MIME part that mm.GetPart
        /// resolves from partID. Checks run in order: session, negative ID, mailbox manager,
        /// folder, message, and each failure throws with its own message.
        /// </summary>
        public MessagePartData GetMessagePart(string sessionStr, string emailAddress, string folderName, uint messageUid, int partID)
        {
            if (!RemoteSecurity.IsSessionValid(sessionStr))
                throw new SessionTimeOutException();

            MessagePartData mpd = new MessagePartData();
            MailboxManager mbm = null;
            Mailbox mb = null;
            MailMessage mm = null;

            if (partID < 0)
                throw new Exception("Part ID cannot be less than zero");

            if (!mailman.GetMailboxManager(emailAddress, out mbm))
                throw new Exception("Mailbox does not exist");
            mb = mbm.GetMailbox(folderName);
            if (mb == null)
                throw new Exception("Folder does not exist");
            // Every message lookup in this file passes uint.MaxValue as the first argument and
            // selects the message by its UID.
            mm = mb.GetMessage(uint.MaxValue, messageUid);
            if (mm == null)
                throw new Exception("Message does not exist");

            //copy over the part of interest only - no reason to pass over email body if all we want is an attachment
            MimePart part = mm.GetPart(partID);

            // Each header lookup can come back null when the header is absent, so each is tested
            // before its parameters are read; fields for missing headers keep their defaults.
            MimeHeaderField hf = part.Header["content-type"];
            MimeHeaderField hf2 = part.Header["content-transfer-encoding"];
            MimeHeaderField hf3 = part.Header["content-disposition"];
            MimeHeaderField hf4 = part.Header["content-id"];

            // Type and subtype come from the parsed header accessors rather than from hf, so they
            // are filled even when the content-type test below fails.
            mpd.type = part.Header.ContentType;
            mpd.subType = part.Header.ContentSubtype;
            if (hf != null)
            {
                mpd.boundary = hf["boundary"];
                mpd.charSet = hf["charset"];
                mpd.name = hf["name"];
            }
            if (hf2 != null)
                mpd.encoding = hf2.PrimaryValue;
            if (hf3 != null)
            {
                mpd.disposition = hf3.PrimaryValue;
                mpd.fileName = hf3["filename"];
            }
            if (hf4 != null)
            {
                // content-id takes the whole Value, while encoding and disposition take
                // PrimaryValue, the value before any parameters.
                mpd.contentId = hf4.Value;
            }

            // The content is taken from this part alone, not from the whole message.
            mpd.text = mm.ExtractPart(part);

            return mpd;
        }

        /// <summary>
        /// Selects the attachment at attachmentIndex in the order GetAttachments collects them from
        /// the main part. An index at or beyond the count throws. Example: a main part with a body
        /// and two attachment subparts yields a list of two, so index 1 selects the second and
        /// index 2 throws.
        /// </summary>
        public MessagePartData GetAttachment(string sessionStr, string emailAddress, string folderName, uint messageUid, int attachmentIndex)
        {
            if (!RemoteSecurity.IsSessionValid(sessionStr))
                throw new SessionTimeOutException();

            MessagePartData mpd = new MessagePartData();
            MailboxManager mbm = null;
            Mailbox mb = null;
            MailMessage mm = null;
            MimePart part;
            MimePart attachment = null;
            ArrayList attachList = new ArrayList();

            if (attachmentIndex < 0)
                throw new Exception("Attachment index cannot be less than zero");

            if (!mailman.GetMailboxManager(emailAddress, out mbm))
                throw new Exception("Mailbox does not exist");
            mb = mbm.GetMailbox(folderName);
            if (mb == null)
                throw new Exception("Folder does not exist");
            mm = mb.GetMessage(uint.MaxValue, messageUid);
            if (mm == null)
                throw new Exception("Message does not exist");

            //get a reference to the mainPart
            part = mm.MainPart;

            //gather a list of attachments
            GetAttachments(part, attachList);

            //if the attachment exists, parse it
            if (attachmentIndex < attachList.Count)
            {
                attachment = (MimePart)attachList[attachmentIndex];

                //do stuff to attachment
                MimeHeaderField hf = attachment.Header["content-type"];
                // Maps headers as GetMessagePart does, except that content-id is not copied.
                MimeHeaderField hf2 = attachment.Header["content-transfer-encoding"];
                MimeHeaderField hf3 = attachment.Header["content-disposition"];

                mpd.type = attachment.Header.ContentType;
                mpd.subType = attachment.Header.ContentSubtype;
                if (hf != null)
                {
                    mpd.boundary = hf["boundary"];
                    mpd.charSet = hf["charset"];
                    mpd.name = hf["name"];
                }
                if (hf2 != null)
                    mpd.encoding = hf2.PrimaryValue;
                if (hf3 != null)
                {
                    mpd.disposition = hf3.PrimaryValue;
                    mpd.fileName = hf3["filename"];
                }

                mpd.text = mm.ExtractPart(attachment);
            }
            else
                throw new Exception("Attachment does not exist");

            return mpd;
        }

        /// <summary>
        /// Pre-order recursion tests each part before its children, so a parent marked as an
        /// attachment is listed ahead of any attachments nested inside it. A part is added only
        /// when its content-disposition primary value equals "attachment" in any letter case. Parts
        /// that don't match, inline ones included, are not added, but their children are still
        /// searched.
        /// </summary>
        private void GetAttachments(MimePart mimePart, ArrayList attachList)
        {
            MimeHeaderField hf = mimePart.Header["content-disposition"];

            //search this part
            if (hf != null && hf.PrimaryValue.ToUpperInvariant() == "ATTACHMENT")
                attachList.Add(mimePart);

            foreach (MimePart thisPart in mimePart.Parts)
            {
                // recursively go through the hierarchy
                GetAttachments(thisPart, attachList);
            }
        }

        /// <summary>
        /// Returns the message's whole text as GetText produces it, after the same session,
        /// mailbox, folder and message checks as the other readers.
        /// </summary>
        public string GetFullMessageText(string sessionStr, string emailAddress, string folderName, uint messageUid)
        {
            if (!RemoteSecurity.IsSessionValid(sessionStr))
                throw new SessionTimeOutException();

            MessageData data = new MessageData();
            MailboxManager mbm = null;
            Mailbox mb = null;
            MailMessage mm = null;

            if (!mailman.GetMailboxManager(emailAddress, out mbm))
                throw new Exception("Mailbox does not exist");
            mb = mbm.GetMailbox(folderName);
            if (mb == null)
                throw new Exception("Folder does not exist");
            mm = mb.GetMessage(uint.MaxValue, messageUid);
            if (mm == null)
                throw new Exception("Message does not exist");

            string fullText = "";

            // GetText writes into fullText by reference, and that string is what the method
            // returns.
            mm.GetText(ref fullText);

            return fullText;
        }
        /// <summary>
        /// Passes true for markUnread, so reading through this overload also sets the seen flag on
        /// an unseen message.
        /// </summary>
        public MessageData GetMessage(string sessionStr, string emailAddress, string folderName, uint messageUid)
        {
            return GetMessage(sessionStr, emailAddress, folderName, messageUid, true);
        }

		/// <summary>
		/// Fills a MessageData with size, header text, flags, selected header fields, neighbouring
		/// UIDs and the MIME structure. Only then does it update the stored flags. Because the
		/// flags are copied first, the returned data shows the state before this read, such as
		/// isSeen false for a message that this call then marks seen.
		/// </summary>
		public MessageData GetMessage(string sessionStr, string emailAddress, string folderName, uint messageUid, bool markUnread)
		{
			if (!RemoteSecurity.IsSessionValid(sessionStr))
				throw new SessionTimeOutException();

			uint lastMessageUid;
			uint nextMessageUid;
			MessageData data = new MessageData();
			MailboxManager mbm = null;
			Mailbox mb = null;
			MailMessage mm = null;

			// uint.MaxValue stays in lastMessageUid when the message is first in the folder, and
			// in nextMessageUid when it is last.
			lastMessageUid = uint.MaxValue;
			nextMessageUid = uint.MaxValue;

			if (!mailman.GetMailboxManager(emailAddress, out mbm))
				throw new Exception("Mailbox does not exist");
			mb = mbm.GetMailbox(folderName);
			if (mb == null)
				throw new Exception("Folder does not exist");
			mm = mb.GetMessage(uint.MaxValue, messageUid);
			if (mm == null)
				throw new Exception("Message does not exist");

			MimePart part = mm.MainPart;

			data.size = mm.Size;
			data.header = mm.Header.ToString();
			data.uid = messageUid;
			data.internalDate = mm.InternalDate;

			data.isDeleted = mm.Flags.isDeleted;
			data.isRecent = mm.Flags.isRecent;
			data.isSeen = mm.Flags.isSeen;
			data.isReceiptChecked = mm.Flags.isReceiptChecked;
			data.isDraft = mm.Flags.isDraft;
			data.isAnswered = mm.Flags.isAnswered;
			data.isFlagged = mm.Flags.isFlagged;

			data.from = mm.Header["from"];
			data.date = mm.Header["date"];
			data.subject = mm.Header["subject"];
			data.to = mm.Header["to"];
			data.cc = mm.Header["cc"];
			data.replyTo = mm.Header["reply-to"];

			MailMessage msg;

            // A copy of the folder's message array is scanned in stored order. lastMessageUid is
            // updated only after the match test, so on a match it holds the UID of the entry
            // before. On a match, i is advanced; if it is still in range, the following entry's
            // UID becomes nextMessageUid. Example: with UIDs 5, 8, 12, asking for 8 gives last 5
            // and next 12, and asking for 12 gives last 8 and next uint.MaxValue.
            List<MailMessage> ml = new List<MailMessage>(mb.MessageArr);
            for (int i = 0; i < ml.Count; i++)
            {
                msg = ml[i];
                if (msg.Uid == mm.Uid)
                {
                    if ((i = i + 1) >= ml.Count)
                        break;
                    nextMessageUid = ml[i].Uid;
                    break;
                }

                lastMessageUid = msg.Uid;
            }
            
			data.nextMessageUid = nextMessageUid;
			data.lastMessageUid = lastMessageUid;
			
			CopyMessagePartStructure(mm, part, data.mainPart);

            // Stored state changes only when the message is recent or unseen, so re-reading a
            // seen, non-recent message writes nothing and raises no event. Otherwise the recent
            // flag is cleared and seen is set when markUnread is true. Listeners on statusEvent
            // get a message set built from this UID, and the folder state is saved.
            if (mm.Flags.isRecent || !mm.Flags.isSeen)
            {
				mm.Flags.isRecent = false;
				if(markUnread)
					mm.Flags.isSeen = true;
				if (mb.statusEvent != null)
					mb.statusEvent(mb.GetMessageSet(messageUid.ToString(), true));

				mb.SaveState(false);
            }

			return data;
		}

        /// <summary>
        /// Copies every message flagged deleted in a folder into "Deleted Items" of the same
        /// mailbox, creating that folder if needed, then expunges the source folder. A copy is
        /// tried for every flagged message even after one fails. When any copy failed, the method
        /// throws after the destination is saved and before the expunge. Once the expunge has run,
        /// an auto-clean setting for "Deleted Items" is registered when one applies.
        /// </summary>
        public void MoveMessagesToDeletedItems(string sessionStr, string email, string folder)
        {
            if (!RemoteSecurity.IsSessionValid(sessionStr))
                throw new SessionTimeOutException();

            MailboxManager sourceMbm = null;
            Mailbox sourceMb = null;
            Mailbox destMb = null;
            MailMessage msg = null;

            // open source mailboxmanager and mailbox
            if (!mailman.GetMailboxManager(email, out sourceMbm))
                throw new Exception("Mailbox does not exist");
            sourceMb = sourceMbm.GetMailbox(folder);
            if (sourceMb == null)
                throw new Exception("Source folder does not exist");

            // open dest mailboxmanager and mailbox
            destMb = sourceMbm.GetMailbox("Deleted Items");
            if (destMb == null)
            {
                // The result of CreateMailbox is not checked directly; a second GetMailbox decides
                // whether creation worked.
                sourceMbm.CreateMailbox("Deleted Items");
                destMb = sourceMbm.GetMailbox("Deleted Items");
                if (destMb == null)
                    throw new Exception("Failed to create 'Deleted Items' folder");
            }

            List<MailMessage> messageList = new List<MailMessage>(sourceMb.MessageArr);

            // copy messages to dest
            bool copyFailed = false;
            int i;
            for (i = 0; i < messageList.Count; i++)
            {
                try
                {
                    msg = messageList[i];
                    // Only messages flagged deleted are copied; the other messages are left where
                    // they are.
                    if (msg.Flags.isDeleted)
                        destMb.AddMessageCopy(msg);
                }
                catch
                { copyFailed = true; }
            }

            // clear deleted flag on dest
            messageList = new List<MailMessage>(destMb.MessageArr);
            int j;
            for (j = 0; j < messageList.Count; j++)
            {
                try
                {
                    msg = messageList[j];
                    if (msg.Flags.isDeleted)
                        msg.Flags.isDeleted = false;
                }
                catch
                { }
            }
            destMb.SaveState(true);

            // Throwing here skips the expunge, so the source folder keeps its messages, while any
            // copies that succeeded stay in Deleted Items.
            if (copyFailed)
                throw new Exception("Failed to copy messages to 'Deleted Items' folder");

            // expunge old folder
            sourceMb.Expunge();

            // get the destination size to check against a folder config
            try
            {
                // The auto-clean lookup needs both the domain and the user; if either lookup
                // fails, the method returns quietly because the move has already finished.
                long destSize = destMb.Size;
                Domain goodDomain = null;
                User goodUser = null;
                if (!mailman.GetDomain(Parser.StripDomain(email), out goodDomain) || !mailman.GetUser(email, ref goodUser))
                {
                    // something bad happened so return without expiring the messages
                    return;
                }

                MailStore.AutoCleanSetting acs = default(MailStore.AutoCleanSetting);
                if (MailboxCleaner.GetAutoCleanSetting(goodDomain, goodUser, "Deleted Items", destSize, ref acs))
                {
                    // there is an autoclean folder configuration so copy autoclean setting to the expiry manager
                    // this applies to the destination folder, since that is what was ultimately modified
                    // this isn't applicable to source folder, unless a special setting was defined for it (no default)
                    mailman.mailboxCleaner.Add(email, "Deleted Items", acs);
                }
            }
            catch
            { 
                // don't fail if this doesn't work... it isn't critical to moving the messages
            }
        }

        /// <summary>
        /// Copies one message by UID between folders that may belong to different owners. The same
        /// owner and the same folder, compared case-insensitively, is a no-op. The destination
        /// owner's user and domain must exist and pass their size limits before any folder is
        /// touched. A missing destination folder is created, while a missing source folder or
        /// message throws.
        /// </summary>
        public void CopyMessage(string sessionStr, string sourceOwnerEmail, string sourceFolder, string destOwnerEmail, string destFolder, uint messageID)
        {
            if (!RemoteSecurity.IsSessionValid(sessionStr))
                throw new SessionTimeOutException();

            if ((string.Equals(sourceOwnerEmail, destOwnerEmail, StringComparison.InvariantCultureIgnoreCase)) &&
                (string.Equals(sourceFolder, destFolder, StringComparison.InvariantCultureIgnoreCase)))
                return;

            MailboxManager sourceMbm = null;
            MailboxManager destMbm = null;
            Mailbox sourceMb = null;
            Mailbox destMb = null;
            MailMessage msg = null;

            Domain dom = null;
            User user = null;
            if (!mailman.GetMailboxManager(sourceOwnerEmail, out sourceMbm))
                throw new Exception("Mailbox does not exist");
            if (!mailman.GetMailboxManager(destOwnerEmail, out destMbm))
                throw new Exception("Mailbox does not exist");
            if (!mailman.GetDomain(Parser.StripDomain(destOwnerEmail), out dom) || !mailman.GetUser(destOwnerEmail, ref user))
                throw new Exception(String.Format("The user '{0}' does not exist", destOwnerEmail));

            // The mailbox size is divided by 1048576 and compared against maxMailboxSize; a limit
            // of 0 or less means no limit. The test is >=, so with a limit of 10 a mailbox of
            // exactly 10,485,760 bytes already refuses the copy. The size checked is the size
            // before this message is added.
            if(user.maxMailboxSize > 0 && ((destMbm.Size / 1048576)) >= user.maxMailboxSize)
                 throw new MailboxSizeLimitExceededException();

            // The domain size divided by 1024 is compared with a strict >, so unlike the user
            // check a domain exactly at its limit still accepts the copy; a limit of 0 or less
            // disables the check.
            if (dom.settings.maxSize > 0 && dom.Size / 1024 > dom.settings.maxSize)
                throw new DomainSizeLimitExceededException();

            sourceMb = sourceMbm.GetMailbox(sourceFolder);
            if (sourceMb == null)
                throw new Exception("Source folder does not exist");
            destMb = destMbm.GetMailbox(destFolder);
            if (destMb == null)
            {
                destMbm.CreateMailbox(destFolder);
                destMb = destMbm.GetMailbox(destFolder);
                if (destMb == null)
                    throw new Exception("Failed to create '" + destFolder + "' folder");
            }
            // The destination folder may already have been created at this point even when this
            // lookup then throws.
            msg = sourceMb.GetMessage(uint.MaxValue, messageID);
            if (msg == null)
                throw new Exception("Message does not exist");

            destMb.AddMessageCopy(msg);

            // get the destination size to check against a folder config
            try
            {
                long destSize = destMb.Size;
                if (dom == null || user == null)
                    return;

                MailStore.AutoCleanSetting acs = default(MailStore.AutoCleanSetting);
                // The auto-clean setting is looked up and registered under the destination owner
                // and folder, using the destination size measured after the copy; failures in this
                // block are swallowed.
                if (MailboxCleaner.GetAutoCleanSetting(dom, user, destFolder, destSize, ref acs))
                {
                    // there is an autoclean folder configuration so copy autoclean setting to the expiry manager
                    // this applies to the destination folder, since that is what was ultimately modified
                    // this isn't applicable to source folder, unless a special setting was defined for it (no default)
                    mailman.mailboxCleaner.Add(destOwnerEmail, destFolder, acs);
                }
            }
            catch
            {
                // don't fail if this doesn't work... it isn't critical to moving the messages
            }
        }

        /// <summary>
        /// Used by the domain-level methods, which need a valid session but no particular user.
        /// </summary>
        private void ValidateSession(string sessionString)
        {
            if (!RemoteSecurity.IsSessionValid(sessionString))
                throw new SessionTimeOutException();
        }

        /// <summary>
        /// Checks the session first and then the user, throwing on either failure, so it returns
        /// only after GetUser has reported success.
        /// </summary>
        private User ValidateSession(string sessionString, string emailAddress)
        {
            // validate session
            if (!RemoteSecurity.IsSessionValid(sessionString))
                throw new SessionTimeOutException();

            User user = null;
            // validate user
            if (!mailman.GetUser(emailAddress, ref user))
                throw new Exception("User does not exist.");

            return user;
        }

        [Obsolete]
        public ContactData[] GetAddressBook(string sessionStr, string emailAddress)
        {
            // Every contact is translated one-to-one in stored order, without sorting, filtering
            // or paging.
            User user = ValidateSession(sessionStr, emailAddress);

            ContactInfo[] contactInfos = user.AddressBook.GetContacts();

            ContactData[] contactDataCollection = new ContactData[contactInfos.Length];

            for (int i = 0; i < contactInfos.Length; i++)
            {
                contactDataCollection[i] = ObjectTranslator.ToContactData(contactInfos[i]);
            }

            return contactDataCollection;
        }

        /// <summary>
        /// Returns a sorted, category-filtered page of contacts, the total match count and all
        /// groups, with favorites set to null. A category of exactly " " selects contacts with no
        /// categories. Any other value is trimmed; an empty result selects every contact, and a
        /// non-empty one selects contacts having a category equal to it after trimming, in any
        /// letter case. count is the match total before paging, and contacts holds the slice from
        /// startIndex up to, not including, endIndex, which is clamped to that total.
        /// </summary>
        public void GetAddressBook(string session, string email, out ContactData[] contacts, out ContactGroupData[] groups, out ContactGroupData favorites, int startIndex, int endIndex, string category, out int count)
        {
            User user = null; // global user
            user = ValidateSession(session, email);

            AddressBook ab = user.AddressBook;

            ContactInfo[] contactInfos = user.AddressBook.GetContacts(); // load the contacts
            ContactGroup[] contactGroups = user.AddressBook.ContactGroups; // load the groups

            // Sorting happens before filtering, so page indexes refer to positions in the ordered,
            // filtered list and match between calls over unchanged data.
            Array.Sort(contactInfos);

            ArrayList tempContactDatas = new ArrayList();

            bool tempContactDatasNoCategories = category == " ";
            // Trimming lets padded input such as " Work " match a stored "work".
            string strCategory = category.ToLowerInvariant().Trim();
            for (int i = 0; i < contactInfos.Length; i++)
            {
                ContactData contactData = ObjectTranslator.ToContactData(contactInfos[i]);
                if (tempContactDatasNoCategories)
                {
                    if (contactData.categories.Length == 0)
                        tempContactDatas.Add(contactData);
                }
                else
                {
                    if (strCategory.Length > 0)
                    {
                        foreach (string c in contactData.categories)
                        {
                            if (String.Compare(strCategory, c.Trim(), true) == 0)
                            {
                                tempContactDatas.Add(contactData);
                                break;
                            }
                        }
                    }
                    else
                    {
                        tempContactDatas.Add(contactData);
                    }
                }
            }

            // Example: 25 matches with startIndex 20 and endIndex 30 give count 25, and endIndex
            // is clamped to 25, so five contacts are returned.
            count = tempContactDatas.Count;
            if (endIndex > tempContactDatas.Count)
                endIndex = tempContactDatas.Count;

            List<ContactData> contactDatas = new List<ContactData>();

            for (int i = startIndex; i < endIndex; i++)
            {
                contactDatas.Add((ContactData)tempContactDatas[i]);
            }
            contacts = contactDatas.ToArray();

            ArrayList contactGroupDataCollection = new ArrayList();

            foreach (ContactGroup contactGroup in contactGroups)
            {
                contactGroupDataCollection.Add(ObjectTranslator.ToContactGroupData(contactGroup));
            }

            groups = contactGroupDataCollection.ToArray(typeof(ContactGroupData)) as ContactGroupData[];
            favorites = null;
        }

        /// <summary>
        /// Returns all contacts in stored order, without sorting, together with all groups;
        /// favorites is always null.
        /// </summary>
        public void GetAddressBook(string session, string email, out ContactData[] contacts, out ContactGroupData[] groups, out ContactGroupData favorites)
        {
            User user = null; // global user
            user = ValidateSession(session, email);

            AddressBook ab = user.AddressBook;

            ContactInfo[] contactInfos = user.AddressBook.GetContacts(); // load the contacts
            ContactGroup[] contactGroups = user.AddressBook.ContactGroups; // load the groups

            // create contact + groups data
            ArrayList contactDataCollection = new ArrayList();
            foreach (ContactInfo contactInfo in contactInfos)
                contactDataCollection.Add(ObjectTranslator.ToContactData(contactInfo));

            contacts = contactDataCollection.ToArray(typeof(ContactData)) as ContactData[];

            ArrayList contactGroupDataCollection = new ArrayList();
            foreach (ContactGroup contactGroup in contactGroups)
                contactGroupDataCollection.Add(ObjectTranslator.ToContactGroupData(contactGroup));

            groups = contactGroupDataCollection.ToArray(typeof(ContactGroupData)) as ContactGroupData[];
            favorites = null;
        }

        public void DeleteContactFromAddressBook(string session, string email, string id)
        {
            User user = null; // global user
            user = ValidateSession(session, email);
            if (user == null)
                return;

            AddressBook ab = user.AddressBook;

            // Removes the contact by id from the live book, then saves the whole book.
            ab.Delete(id);
            user.SaveAddressBook();
        }

        public ContactData GetContactFromAddressBook(string session, string email, string id)
        {
            User user = null; // global user
            user = ValidateSession(session, email);
            if (user == null)
                return null;

            AddressBook ab = user.AddressBook;

            // Translates whatever GetContact returns for the id; nothing is saved.
            return ObjectTranslator.ToContactData(ab.GetContact(id));
        }

        public ContactGroupData[] GetContactGroups(string session, string email)
        {
            // Each group is translated in stored order, and an empty group list gives an empty
            // array.
            User user = ValidateSession(session, email);

            ArrayList contactGroupDataCollection = new ArrayList();

            foreach (ContactGroup contactGroup in user.AddressBook.ContactGroups)
            {
                contactGroupDataCollection.Add(ObjectTranslator.ToContactGroupData(contactGroup));
            }

            return contactGroupDataCollection.ToArray(typeof(ContactGroupData)) as ContactGroupData[];
        }
        
        /// <summary>
        /// Replaces the whole address book with the given contacts, while the existing shares are
        /// always carried over. The new book is assigned to the user before SaveAddressBook so that
        /// the save writes it. A null groups argument keeps the stored groups, but an empty array
        /// clears them.
        /// </summary>
        public void SetAddressBook(string sessionStr, string emailAddress, ContactData[] addressBook, ContactGroupData[] groups, ContactGroupData favorites)
        {
            User user = ValidateSession(sessionStr, emailAddress);
            if (user == null)
                return;

            AddressBook newAddressBook = new AddressBook(emailAddress);

            foreach (ContactData contactData in addressBook)
            {
                newAddressBook.Add(ObjectTranslator.ToContactInfo(contactData));
            }

            // The groups given replace the stored ones; without groups the stored ones are kept.
            if (groups != null)
                foreach (ContactGroupData groupData in groups)
                    newAddressBook.groups.Add(ObjectTranslator.ToContactGroup(groupData));
            else
                newAddressBook.groups.AddRange(user.AddressBook.ContactGroups);

            foreach (EvbeDex.ZallaLio.MailStore.Sharing.Share share in user.AddressBook.Shares)
                newAddressBook.AddShare(share);

            user.AddressBook = newAddressBook;

            user.SaveAddressBook();
        }

        public void AddContactToAddressBook(string session, string email, ContactData contact)
        {
            User user = ValidateSession(session, email);

            // Adds to the user's current book instead of rebuilding it, so existing contacts,
            // groups and shares are kept, then saves.
            user.AddressBook.Add(ObjectTranslator.ToContactInfo(contact));

            user.SaveAddressBook();
        }

		/// <summary>
		/// Copies each global address list entry field by field into remoting data objects, so the
		/// caller receives separate copies rather than the stored entries. Returns null when the
		/// domain lookup yields no domain.
		/// </summary>
		public EvbeDex.ZallaLio.Remoting.DataClasses.GALCache GetGAL(string session, string domainName)
		{
			EvbeDex.ZallaLio.Remoting.DataClasses.GALCache gc;
			EvbeDex.ZallaLio.Remoting.DataClasses.GALUser gu;

			ValidateSession(session);
			Domain dom;
			mailman.GetDomain(domainName, out dom);
			if(dom == null)
				return null;

			GALCache mssGc = dom.GetGAL();
			gc = new EvbeDex.ZallaLio.Remoting.DataClasses.GALCache();
			foreach(GALUser mssGu in mssGc.UserList)
			{
				gu = new EvbeDex.ZallaLio.Remoting.DataClasses.GALUser();
				gu.DisplayAs = mssGu.DisplayAs;
				gu.email = mssGu.email;
				gu.FullName = mssGu.FullName;
				gu.guid = mssGu.guid;
				gu.HideFromLdap = mssGu.HideFromLdap;
				gc.RawUserList.Add(gu);
			}
			return gc;
		}

		/// <summary>
		/// Clears the stored global address list and refills it from the given entries before
		/// saving, so an empty RawUserList leaves the list empty. A missing domain returns without
		/// any change.
		/// </summary>
		public void SetGAL(string session, string domainName, EvbeDex.ZallaLio.Remoting.DataClasses.GALCache dcgc)
		{
			ValidateSession(session);
			Domain dom;
			mailman.GetDomain(domainName, out dom);
			if(dom == null)
				return;

			GALCache gc = dom.GetGAL();
			gc.UserList.Clear();
			foreach(EvbeDex.ZallaLio.Remoting.DataClasses.GALUser dcgu in dcgc.RawUserList)
			{
				GALUser gu = new GALUser();
				gu.DisplayAs = dcgu.DisplayAs;
				gu.email = dcgu.email;
				gu.FullName = dcgu.FullName;
				gu.guid = dcgu.guid;
				gu.HideFromLdap = dcgu.HideFromLdap;
				gc.UserList.Add(gu);
			}
			gc.Save();
        }

		/// <summary>
		/// Returns the day's log file as a single-entry zip built in memory. The file name is the
		/// day in yyyy.MM.dd form, a hyphen, type, and ".log". An empty array comes back when the
		/// path leaves the log folder, when the file is absent, or when any step throws.
		/// </summary>
		public byte[] GetLogFile(string session, DateTime day, string type)
		{
			ValidateSession(session);
			try
			{
				string path = mailman.settings.logPath;
				string file = string.Format("{0:yyyy.MM.dd}-{1}.log", day, type);
				string logFolder = path;
				path = Path.Combine(path, file);
				// type becomes part of the file name, so a value holding separators or ".." could
				// resolve outside the log folder; IsInsideFolder rejects such paths before the
				// file is opened.
				if(!IsInsideFolder(logFolder, path))
					return new byte[0];
				if(!File.Exists(path))
					return new byte[0];

				MemoryStream ms = new MemoryStream();
				using (ZipOutputStream gos = new ZipOutputStream(ms))
				{
					// Zip64 extensions are switched off and level 9 selects the strongest deflate
					// compression.
					gos.UseZip64 = UseZip64.Off;
					gos.SetLevel(9);
					gos.PutNextEntry(new ZipEntry(Path.GetFileName(path)));
					byte[] buf;
					// FileShare.ReadWrite allows the file to be opened while another handle still
					// has it open for writing.
					using (BinaryReader br = new BinaryReader(new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.ReadWrite)))
					{
						// Reads 65,536-byte chunks until one comes back shorter; a file whose size
						// is an exact multiple of 65,536 ends with one extra zero-length read and
						// write.
						do
						{
							buf = br.ReadBytes(65536);
							gos.Write(buf, 0, buf.Length);
						}
						while(buf.Length >= 65536);
					}

					// Finish completes the archive, including its central directory, before the
					// memory stream is rewound to 0 and copied into the output array.
					gos.Finish();
					gos.Flush();

					ms.Seek(0, System.IO.SeekOrigin.Begin);
					byte[] output = new byte[ms.Length];
					ms.Read(output, 0, (int) ms.Length);
					
					return output;
				}
			}
			catch
			{
				return new byte[0];
			}
		}

		/// <summary>
		/// Searches the same dated log file and returns the sentinel string "filenotfound" when the
		/// path leaves the log folder or the file is absent. With related set, the search goes
		/// through GetSearchSessionTraffic; otherwise it goes through Search. Either result is cut
		/// to its last 1,048,576 characters; a result of 1,500,000 characters returns characters
		/// 451,424 through the end.
		/// </summary>
		public string SearchLogFile(string session, DateTime day, string type, string searchstring, bool related)
		{
			ValidateSession(session);
			string path = mailman.settings.logPath;
			string file = string.Format("{0:yyyy.MM.dd}-{1}.log", day, type);
			string logFolder = path;
			path = Path.Combine(path, file);
			if(!IsInsideFolder(logFolder, path))
				return "filenotfound";
			if(!File.Exists(path))
				return "filenotfound";
			EvbeDex.Common.ZallaLioLogAnalyzer.LogAnalyzer log = new EvbeDex.Common.ZallaLioLogAnalyzer.LogAnalyzer(path);

			if (related)
			{
				System.Text.StringBuilder sb = log.GetSearchSessionTraffic(searchstring);
				if (sb.Length > 1048576)
					return sb.ToString(sb.Length - 1048576, 1048576);

				return sb.ToString();
			}
			
			System.Text.StringBuilder toReturn = log.Search(searchstring);
			if(toReturn.Length > 1048576)
				return toReturn.ToString(toReturn.Length - 1048576, 1048576);

			return toReturn.ToString();
		}

		/// <summary>
		/// Resolves both paths to absolute form, with an empty base meaning the current directory.
		/// It adds a trailing separator to the base so that a folder named logs does not match
		/// logs2, then runs an ordinal prefix test that ignores letter case.
		/// </summary>
		private static bool IsInsideFolder(string baseFolder, string path)
		{
			string fullBase = Path.GetFullPath(string.IsNullOrEmpty(baseFolder) ? "." : baseFolder);
			if (!fullBase.EndsWith(Path.DirectorySeparatorChar.ToString()) && !fullBase.EndsWith(Path.AltDirectorySeparatorChar.ToString()))
				fullBase += Path.DirectorySeparatorChar;
			string fullPath = Path.GetFullPath(path);
			return fullPath.StartsWith(fullBase, StringComparison.OrdinalIgnoreCase);
		}

		/// <summary>
		/// Lists every domain user not hidden from LDAP as a contact, and always returns an empty
		/// groups array. A blank email becomes username@domain, a blank display name becomes that
		/// email, and the ID becomes the user's Guid in upper case. These defaults are written onto
		/// each user's ContactInformation object itself before it is translated.
		/// </summary>
		public void GetDomainAddressBook(string session, string domainName, out ContactData[] contacts, out ContactGroupData[] groups)
		{
			ValidateSession(session);
			Domain dom;
			mailman.GetDomain(domainName, out dom);

			ArrayList al = new ArrayList();
			foreach(User user in dom.UsersArr)
			{
				if(!user.ContactInformation.HideFromLdap)
				{
					if ((user.ContactInformation.EmailAddress == null) || (user.ContactInformation.EmailAddress.Trim().Length == 0))
						user.ContactInformation.EmailAddress = user.UserName + "@" + dom.name;
					if((user.ContactInformation.Name.DisplayAs == null) || (user.ContactInformation.Name.DisplayAs.Trim().Length == 0))
						user.ContactInformation.Name.DisplayAs = user.ContactInformation.EmailAddress;
					user.ContactInformation.ID = user.Guid.ToUpperInvariant();
					ContactData cd = ObjectTranslator.ToContactData(user.ContactInformation);
					// Username is set on the translated contact, not on the stored contact
					// information.
					cd.Username = user.UserName;
					al.Add(cd);
				}
			}
			contacts = al.ToArray(typeof(ContactData)) as ContactData[];
			groups = new ContactGroupData[0];
		}

		public ContactGroupData[] GetDomainContactGroups(string session, string domainName)
		{
			ValidateSession(session);
			// Only validates the session and then returns an empty array.
			return new ContactGroupData[0];
		}
		public void SetDomainAddressBook(string session, string domainName, ContactData[] addressBook, ContactGroupData[] groups)
		{}
		
		public void AddContactToDomainAddressBook(string session, string domainName, ContactData contact)
		{
			ValidateSession(session);
			Domain dom;
			mailman.GetDomain(domainName, out dom);
			// Adds the translated contact to the domain's book and then saves the domain address
			// book.
			dom.AddressBook.Add(ObjectTranslator.ToContactInfo(contact));

			dom.SaveAddressBook();
		}
	}
}
