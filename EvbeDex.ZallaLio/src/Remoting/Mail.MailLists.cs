/*
 * Exposes mailing-list administration and the server-wide forward blacklist to remote clients
 * through the Mail object. Each public instance method first validates the session string. It then
 * resolves the list or domain through the shared mailman object and either copies stored values
 * into a transfer object or copies caller values onto the store and saves. Private helpers
 * translate remoting enums and data types to and from their MailStore, SPF and DK counterparts,
 * falling back to a fixed default for unmatched values. Further helpers build a MIME part tree,
 * trim date strings, encode bytes with a key-seeded helper and total a domain's mailbox sizes.
 */
using System;
using System.Collections;
using EvbeDex.Common;
using EvbeDex.ZallaLio.Dk;
using EvbeDex.ZallaLio.GroupFileAccess;
using EvbeDex.ZallaLio.MailStore;
using EvbeDex.ZallaLio.SPF;

namespace EvbeDex.ZallaLio.Remoting
{
	/// <summary>
    /// Allows management of mailman objects through .NET Remoting by using TCP Channels
    /// </summary>
    public partial class Mail : MarshalByRefObject, IMail
    {
        /// <summary>
        /// Deletes a mailing list
        /// </summary>
        /// <param name="sessionStr">Session string used for authentication</param>
        /// <param name="listAddress">List address to delete</param>
        public void DeleteMailList(string sessionStr, string listAddress)
        {
            // Every public instance method here starts with this check. An expired or unknown
            // session therefore fails with SessionTimeOutException before any list, domain or
            // server setting is read or changed.
            if (!RemoteSecurity.IsSessionValid(sessionStr))
                throw new SessionTimeOutException();

            // Splitting on '@' must give exactly two parts. "a@b" yields local part "a" and domain
            // "b". A string with no '@' (one part) or "a@b@c" (three parts) skips the whole block,
            // so the call returns without deleting anything and without reporting that nothing
            // happened.
            string[] addressParts = listAddress.Split('@');
            EvbeDex.ZallaLio.MailStore.Domain domain = null;
            if (addressParts.Length == 2)
            {
                // Unlike the other list methods in this file, an unknown domain is not treated as
                // an error here; the method simply returns.
                if (!mailman.GetDomain(addressParts[1], out domain))
                    return;

                // The domain object already scopes its lists, so only the local part before '@' is
                // passed to identify the list to remove.
                domain.DeleteList(addressParts[0]);
            }
        }

        /// <summary>
        /// Returns the subscribers of a list
        /// </summary>
        /// <param name="sessionStr">Session string used for authentication</param>
        /// <param name="listAddress">List address of the list in question</param>
        /// <returns>Array of strings containing the subscribers of the list</returns>
        public string[] GetMailListSubscribers(string sessionStr, string listAddress)
		{
            if (!RemoteSecurity.IsSessionValid(sessionStr))
                throw new SessionTimeOutException();

            // GetList resolves the full list address through its out parameter. A false result
            // becomes a plain Exception naming the address, and the list methods below repeat this
            // same lookup-or-throw pattern.
            EvbeDex.ZallaLio.MailStore.List list = null;
			if(!mailman.GetList(listAddress, out list))
				throw new Exception(string.Format("the list '{0}' does not exist.", listAddress));
			// The array comes straight from the list object; this method adds no sorting,
			// filtering or copying of its own.
			return list.GetSubscribers();
		}

        /// <summary>
        /// Sets the subscribers of a list
        /// </summary>
        /// <param name="sessionStr">Session string used for authentication</param>
        /// <param name="listAddress">List address of the list</param>
        /// <param name="subscribers">Array of strings containing the subscribers to be written to the list</param>
        public void SetMailListSubscribers(string sessionStr, string listAddress, string[] subscribers)
		{
            if (!RemoteSecurity.IsSessionValid(sessionStr))
                throw new SessionTimeOutException();

            EvbeDex.ZallaLio.MailStore.List list = null;
			if(!mailman.GetList(listAddress, out list))
				throw new Exception(string.Format("the list '{0}' does not exist.", listAddress));
			// This replaces the whole regular subscriber set with the given array. The Add and
			// Remove methods below change the set only in part.
			list.SetSubscribers(subscribers);
		}

        /// <summary>
        /// Adds subscribers to the given list
        /// </summary>
        /// <param name="sessionStr">Session string used for authentication</param>
        /// <param name="listAddress">List address of the list</param>
        /// <param name="subscribers">Array of subscribers to add to the list</param>
        public void AddMailListSubscribers(string sessionStr, string listAddress, string[] subscribers)
		{
            if (!RemoteSecurity.IsSessionValid(sessionStr))
                throw new SessionTimeOutException();

            EvbeDex.ZallaLio.MailStore.List list = null;
			if(!mailman.GetList(listAddress, out list))
				throw new Exception(string.Format("the list '{0}' does not exist.", listAddress));
			// Only the given addresses are added; subscribers already on the list are left as they
			// are.
			list.AddSubscribers(subscribers);
		}

        /// <summary>
        /// Removes subscribers from the given list
        /// </summary>
        /// <param name="sessionStr">Session string used for authentication</param>
        /// <param name="listAddress">List address of the list</param>
        /// <param name="subscribers">Array of subscribers to remove from the list</param>
        public void RemoveMailListSubscribers(string sessionStr, string listAddress, string[] subscribers)
		{
            if (!RemoteSecurity.IsSessionValid(sessionStr))
                throw new SessionTimeOutException();

            EvbeDex.ZallaLio.MailStore.List list = null;
			if(!mailman.GetList(listAddress, out list))
				throw new Exception(string.Format("the list '{0}' does not exist.", listAddress));
			// Only the given addresses are removed; the rest of the regular subscriber set is
			// kept.
			list.RemoveSubscribers(subscribers);
		}

        /// <summary>
        /// Gets the digest subscribers of a list
        /// </summary>
        /// <param name="sessionStr">Session string used for authentication</param>
        /// <param name="listAddress">List address of the list in question</param>
        /// <returns>Array of strings containing the digest subscribers of the list</returns>
        public string[] GetMailListDigestSubscribers(string sessionStr, string listAddress)
		{
            if (!RemoteSecurity.IsSessionValid(sessionStr))
                throw new SessionTimeOutException();

            EvbeDex.ZallaLio.MailStore.List list = null;
			if(!mailman.GetList(listAddress, out list))
				throw new Exception(string.Format("the list '{0}' does not exist.", listAddress));
			// Digest subscribers are held apart from regular subscribers, and this reads only the
			// digest set.
			return list.GetDigestSubscribers();
		}

        /// <summary>
        /// Sets the digest subscribers of a list
        /// </summary>
        /// <param name="sessionStr">Session string used for authentication</param>
        /// <param name="listAddress">List address of the list</param>
        /// <param name="subscribers">Array of strings containing the subscribers to be written to the list</param>
        public void SetMailListDigestSubscribers(string sessionStr, string listAddress, string[] subscribers)
		{
			if (!RemoteSecurity.IsSessionValid(sessionStr))
				throw new SessionTimeOutException();

            EvbeDex.ZallaLio.MailStore.List list = null;
			if(!mailman.GetList(listAddress, out list))
				throw new Exception(string.Format("the list '{0}' does not exist.", listAddress));
			// This replaces the entire digest subscriber set; the regular subscribers are not
			// touched.
			list.SetDigestSubscribers(subscribers);
		}

        /// <summary>
        /// Adds subscribers to the given list
        /// </summary>
        /// <param name="sessionStr">Session string used for authentication</param>
        /// <param name="listAddress">List address of the list</param>
        /// <param name="subscribers">Array of subscribers to add to the list</param>
        public void AddMailListDigestSubscribers(string sessionStr, string listAddress, string[] subscribers)
		{
            if (!RemoteSecurity.IsSessionValid(sessionStr))
                throw new SessionTimeOutException();

            EvbeDex.ZallaLio.MailStore.List list = null;
			if(!mailman.GetList(listAddress, out list))
				throw new Exception(string.Format("the list '{0}' does not exist.", listAddress));
			// Adds to the digest set only. An address added here is not added to the regular
			// subscriber set.
			list.AddDigestSubscribers(subscribers);
		}

        /// <summary>
        /// Removes subscribers from the given list
        /// </summary>
        /// <param name="sessionStr">Session string used for authentication</param>
        /// <param name="listAddress">List address of the list</param>
        /// <param name="subscribers">Array of subscribers to remove from the list</param>
        public void RemoveMailListDigestSubscribers(string sessionStr, string listAddress, string[] subscribers)
		{
            if (!RemoteSecurity.IsSessionValid(sessionStr))
                throw new SessionTimeOutException();

            EvbeDex.ZallaLio.MailStore.List list = null;
			if(!mailman.GetList(listAddress, out list))
				throw new Exception(string.Format("the list '{0}' does not exist.", listAddress));
			// Removes from the digest set only. The same address may still remain among the
			// regular subscribers.
			list.RemoveDigestSubscribers(subscribers);
		}

        /// <summary>
        /// Gets the main list settings of the given list
        /// </summary>
        /// <param name="sessionStr">Session string used for authentication</param>
        /// <param name="listAddress">List address of the list</param>
        /// <returns>MailListBaseSettings object with the main settings of the list</returns>
        public MailListBaseSettings GetMailListMainSettings(string sessionStr, string listAddress)
        {
            if (!RemoteSecurity.IsSessionValid(sessionStr))
                throw new SessionTimeOutException();

            EvbeDex.ZallaLio.MailStore.List list = null;
            // The transfer object is created before the lookup. If the list is missing, the object
            // is dropped along with the thrown exception.
            MailListBaseSettings settings = new MailListBaseSettings();

            if(!mailman.GetList(listAddress, out list))
                throw new Exception(string.Format("the list '{0}' does not exist.", listAddress));

            // Moderator and description live on the list itself, while every other value below
            // comes from its settings object. The returned object is separate from the list, so
            // changes to it take effect only when it is passed to SetMailListMainSettings.
            settings.moderator = list.moderator;
            settings.description = list.description;
            settings.allowUnsubscribeViaSubject = list.settings.allowUnsubscribeViaSubject;
            settings.disableListCommand = list.settings.disableListCommand;
            settings.disableSubscriptions = list.settings.disableSubscriptions;
            settings.enableDigest = list.settings.enableDigest;
            settings.enablePosterList = list.settings.enablePosterList;
            settings.maxMessageSize = list.settings.maxMessageSize;
            settings.password = list.settings.password;
            // Posting permission goes through the overload that takes the MailStore enum and
            // returns the remoting MailListPostOptions. Any stored value outside the three mapped
            // ones reads back as OnlySubscribersCanSend.
            settings.postingPermissions = GetListPostPermissions(list.settings.postingPermissions);
            settings.prependSubject = list.settings.prependSubject;
            settings.recipientsPerMessage = list.settings.recipientsPerMessage;
            settings.replyToList = list.settings.replyToList;
            settings.requirePassword = list.settings.requirePassword;
            settings.subject = list.settings.subject;
            settings.useHeader = list.settings.useHeader;
            settings.useTrailer = list.settings.useTrailer;
            settings.disabled = list.settings.disabled;
            settings.sendSubscribeEmail = list.settings.sendSubscribeEmail;
            settings.sendUnsubscribeEmail = list.settings.sendUnsubscribeEmail;
            // The hourly message and bandwidth limits travel as pairs: an enabled flag plus a
            // number. Both halves are copied so the client can see a limit value even while its
            // flag is off.
            settings.maxMessagesSentPerHourEnabled = list.settings.maxMessagesSentPerHourEnabled;
            settings.maxMessagesSentPerHour = list.settings.maxMessagesSentPerHour;
            settings.maxSmtpOutBandwidthPerHourEnabled = list.settings.maxSmtpOutBandwidthPerHourEnabled;
            settings.maxSmtpOutBandwidthPerHour = list.settings.maxSmtpOutBandwidthPerHour;

            return settings;
        }

        /// <summary>
        /// Sets the main list settings of the given list
        /// </summary>
        /// <param name="sessionStr">Session string used for authentication</param>
        /// <param name="listAddress">List address of the list</param>
        /// <param name="settings">Settings to write to the list</param>
        public void SetMailListMainSettings(string sessionStr, string listAddress, MailListBaseSettings settings)
        {
            if (!RemoteSecurity.IsSessionValid(sessionStr))
                throw new SessionTimeOutException();

            // List here is the same MailStore list type the other methods spell out in full, since
            // it is passed to the same GetList call.
            List list = null;

            if(!mailman.GetList(listAddress, out list))
                throw new Exception(string.Format("the list '{0}' does not exist.", listAddress));

            // Every field is overwritten, with no null check and no comparison to the old value. A
            // caller changing one setting should fetch the full object with
            // GetMailListMainSettings, edit it and send it back; a newly constructed object would
            // replace the rest with its starting values.
            list.moderator = settings.moderator;
            list.description = settings.description;
            list.settings.allowUnsubscribeViaSubject = settings.allowUnsubscribeViaSubject;
            list.settings.disableListCommand = settings.disableListCommand;
            list.settings.disableSubscriptions = settings.disableSubscriptions;
            list.settings.enableDigest = settings.enableDigest;
            list.settings.enablePosterList = settings.enablePosterList;
            list.settings.maxMessageSize = settings.maxMessageSize;
            list.settings.password = settings.password;
            // The reverse overload maps the remoting option to the MailStore type. An option
            // outside AnyoneCanSend, OnlySubscribersCanSend and OnlyListCanSend is stored as
            // OnlySubscribersCanSend, so a get after the set can return a different value than was
            // sent.
            list.settings.postingPermissions = GetListPostPermissions(settings.postingPermissions);
            list.settings.prependSubject = settings.prependSubject;
            list.settings.recipientsPerMessage = settings.recipientsPerMessage;
            list.settings.replyToList = settings.replyToList;
            list.settings.requirePassword = settings.requirePassword;
            list.settings.subject = settings.subject;
            list.settings.useHeader = settings.useHeader;
            list.settings.useTrailer = settings.useTrailer;
            list.settings.disabled = settings.disabled;
            list.settings.sendSubscribeEmail = settings.sendSubscribeEmail;
            list.settings.sendUnsubscribeEmail = settings.sendUnsubscribeEmail;
            list.settings.maxMessagesSentPerHourEnabled = settings.maxMessagesSentPerHourEnabled;
            list.settings.maxMessagesSentPerHour = settings.maxMessagesSentPerHour;
            list.settings.maxSmtpOutBandwidthPerHourEnabled = settings.maxSmtpOutBandwidthPerHourEnabled;
            list.settings.maxSmtpOutBandwidthPerHour = settings.maxSmtpOutBandwidthPerHour;
            // Save runs once, after all assignments, so the list is written with the complete new
            // settings rather than after each field.
            list.Save();
        }

        /// <summary>
        /// Gets the digest list settings of the given list
        /// </summary>
        /// <param name="sessionStr">Session string used for authentication</param>
        /// <param name="listAddress">List address of the list</param>
        /// <returns>MailListDigestSettings object with the digest settings of the list</returns>
        public MailListDigestSettings GetMailListDigestSettings(string sessionStr, string listAddress)
        {
            if (!RemoteSecurity.IsSessionValid(sessionStr))
                throw new SessionTimeOutException();

            EvbeDex.ZallaLio.MailStore.List list = null;
            MailListDigestSettings settings = new MailListDigestSettings();

            if(!mailman.GetList(listAddress, out list))
                throw new Exception(string.Format("the list '{0}' does not exist.", listAddress));

            // Stored digest values are copied one to one, except the trigger and send types, which
            // pass through the enum translators.
            settings.lastSendDate = list.digestSettings.lastSendDate;
            settings.mailbox = list.digestSettings.mailbox;
            settings.nextSendDate = list.digestSettings.nextSendDate;
            settings.sendTriggerSize = list.digestSettings.sendTriggerSize;
            settings.sendTriggerType = GetListTriggerType(list.digestSettings.sendTriggerType);
            settings.sendType = GetListSendType(list.digestSettings.sendType);
            settings.stripNonTextAttachments = list.digestSettings.stripNonTextAttachments;
            settings.subject = list.digestSettings.subject;
            settings.useHeader = list.digestSettings.useHeader;
            settings.useSeparator = list.digestSettings.useSeparator;
            settings.useTrailer = list.digestSettings.useTrailer;

            // Digest size is not part of the stored digest settings. It is read live from the
            // mailbox named "digest" under the mailbox manager found for the list address.
            EvbeDex.ZallaLio.MailStore.MailboxManager mailboxManager = null;
            EvbeDex.ZallaLio.MailStore.Mailbox mailbox = null;
            // If either the mailbox manager or the "digest" mailbox is missing, digestSize keeps
            // the value the new settings object started with, and no error is raised.
            if (mailman.GetMailboxManager(listAddress, out mailboxManager))
            {
                mailbox = mailboxManager.GetMailbox("digest");
                if (mailbox != null)
                {
                    settings.digestSize = mailbox.Size;
                }
            }

            return settings;
        }

        /// <summary>
        /// Sets the digest list settings of the given list
        /// </summary>
        /// <param name="sessionStr">Session string used for authentication</param>
        /// <param name="listAddress">List address of the list</param>
        /// <param name="settings">Settings to write to the list</param>
        public void SetMailListDigestSettings(string sessionStr, string listAddress, MailListDigestSettings settings)
        {
            if (!RemoteSecurity.IsSessionValid(sessionStr))
                throw new SessionTimeOutException();

            EvbeDex.ZallaLio.MailStore.List list = null;

            if(!mailman.GetList(listAddress, out list))
                throw new Exception(string.Format("the list '{0}' does not exist.", listAddress));

            // lastSendDate and nextSendDate are taken from the caller as given. A client that
            // sends back an edited copy can therefore move the digest schedule, and one that sends
            // stale values can reset it.
            list.digestSettings.lastSendDate = settings.lastSendDate;
            list.digestSettings.mailbox = settings.mailbox;
            list.digestSettings.nextSendDate = settings.nextSendDate;
            list.digestSettings.sendTriggerSize = settings.sendTriggerSize;
            // Unmatched trigger types are stored as SizeOfDigestInMB and unmatched send types as
            // ForwardOnly, following the translators further down.
            list.digestSettings.sendTriggerType = GetListTriggerType(settings.sendTriggerType);
            list.digestSettings.sendType = GetListSendType(settings.sendType);
            list.digestSettings.stripNonTextAttachments = settings.stripNonTextAttachments;
            list.digestSettings.subject = settings.subject;
            list.digestSettings.useHeader = settings.useHeader;
            list.digestSettings.useSeparator = settings.useSeparator;
            list.digestSettings.useTrailer = settings.useTrailer;
            // One Save after all digest fields are assigned writes them together with the list's
            // other data.
            list.Save();
        }

        /// <summary>
        /// Gets all of the lists for a given domain
        /// </summary>
        /// <param name="sessionStr">Session string used for authentication</param>
        /// <param name="domainName">Domain name to get the lists for</param>
        /// <returns>MailListListingItem array of listings</returns>
        public MailListListingItem[] GetMailListNames(string sessionStr, string domainName)
		{
            if (!RemoteSecurity.IsSessionValid(sessionStr))
                throw new SessionTimeOutException();

            EvbeDex.ZallaLio.MailStore.Domain domain = null;
			// Unlike DeleteMailList, a missing domain here raises an exception rather than
			// returning quietly.
			if(!mailman.GetDomain(domainName, out domain))
				throw new Exception(string.Format("The domain '{0}' does not exist.", domainName));

			// Items are gathered in an ArrayList and then converted to a typed array. A domain
			// with no lists yields an empty array, not null.
			ArrayList listInfoArr = new ArrayList();
			foreach(List curList in domain.MailingListArr)
			{
                // Each entry carries only the name, description, moderator and disabled flag.
                // Subscribers and the remaining settings need their own calls.
                listInfoArr.Add(new MailListListingItem(curList.name, curList.description, curList.moderator, curList.settings.disabled));
			}
			return (MailListListingItem[])listInfoArr.ToArray(typeof(MailListListingItem));
		}

        /// <summary>
        /// Sets the text of one of the mailing list support files
        /// </summary>
        /// <param name="sessionStr">Session string used for authentication</param>
        /// <param name="listAddress">List address whose file is to be changed</param>
        /// <param name="fileType">Type of file to change</param>
        /// <param name="text">Text to be changed/set</param>
        public void SetMailListFile(string sessionStr, string listAddress, MailListFileType fileType, string text)
		{
            if (!RemoteSecurity.IsSessionValid(sessionStr))
                throw new SessionTimeOutException();

            EvbeDex.ZallaLio.MailStore.List list = null;
			if(!mailman.GetList(listAddress, out list))
				throw new Exception(string.Format("the list '{0}' does not exist.", listAddress));
			// The remoting file type is translated by ConvertListFileType before the list writes
			// the text for that file.
			list.SetFileText(ConvertListFileType(fileType), text);
		}

        /// <summary>
        /// Gets the text of one of the mailing list support files
        /// </summary>
        /// <param name="sessionStr">Session string used for authentication</param>
        /// <param name="listAddress">List address whose file is to be read from</param>
        /// <param name="fileType">Type of file to read</param>
        /// <returns>String containing the text of the given file</returns>
        public string GetMailListFile(string sessionStr, string listAddress, MailListFileType fileType)
		{
            if (!RemoteSecurity.IsSessionValid(sessionStr))
                throw new SessionTimeOutException();

            EvbeDex.ZallaLio.MailStore.List list = null;
			if(!mailman.GetList(listAddress, out list))
				throw new Exception(string.Format("the list '{0}' does not exist.", listAddress));
			// Reading uses the same ConvertListFileType translation as SetMailListFile, so a type
			// written through one method is read back through the other.
			return list.GetFileText(ConvertListFileType(fileType));
		}

        /// <summary>
        /// Sets the kill list of a given mailing list
        /// </summary>
        /// <param name="sessionStr">Session string used for authentication</param>
        /// <param name="listAddress">List address of the list</param>
        /// <param name="killList">Array of strings to write to the kill list</param>
        public void SetMailListKillList(string sessionStr, string listAddress, string[] killList)
        {
            if (!RemoteSecurity.IsSessionValid(sessionStr))
                throw new SessionTimeOutException();


            EvbeDex.ZallaLio.MailStore.List list = null;
            if (!mailman.GetList(listAddress, out list))
                throw new Exception(string.Format("the list '{0}' does not exist.", listAddress));

            // The array is stored exactly as sent, without the trimming or lower-casing that
            // SetForwardBlackList applies; Save then writes it with the rest of the list.
            list.killList = killList;
            list.Save();
        }

        /// <summary>
        /// Gets the kill list of a given mailing list
        /// </summary>
        /// <param name="sessionStr">Session string used for authentication</param>
        /// <param name="listAddress">List address to read from</param>
        /// <returns>Array of strings containing the kill list</returns>
        public String[] GetMailListKillList(string sessionStr, string listAddress)
        {
            if (!RemoteSecurity.IsSessionValid(sessionStr))
                throw new SessionTimeOutException();

            EvbeDex.ZallaLio.MailStore.List list = null;
            if (!mailman.GetList(listAddress, out list))
                throw new Exception(string.Format("the list '{0}' does not exist.", listAddress));

            // The stored array is returned as it is. Entries keep whatever spacing and case they
            // had when set.
            return list.killList;
        }

        /// <summary>
        /// Sets the forward blacklist for the server
        /// </summary>
        /// <param name="sessionStr">Session string used for authentication</param>
        /// <param name="forwardBlackList">Forward blacklist to set to the server</param>
        public void SetForwardBlackList(string sessionStr, string[] forwardBlackList)
        {
            if (!RemoteSecurity.IsSessionValid(sessionStr))
                throw new SessionTimeOutException();


            // Entries are normalised in place in the array received: " Foo.Example " becomes
            // "foo.example". A null entry throws NullReferenceException partway through the loop,
            // before anything is stored, and a null array fails on Length.
            for (int i = 0; i < forwardBlackList.Length; i++)
                forwardBlackList[i] = forwardBlackList[i].Trim().ToLowerInvariant(); 

            // This blacklist belongs to the server-wide mailman settings rather than to any list.
            // The normalised array is handed to it, and the settings object is then saved.
            mailman.settings.forwardBlackList.Set(forwardBlackList);
            mailman.settings.Save();
        }

        /// <summary>
        /// Gets the forward blacklist for the server
        /// </summary>
        /// <param name="sessionStr">Session string used for authentication</param>
        /// <returns>Array of strings containing the forward blacklist</returns>
        public string[] GetForwardBlackList(string sessionStr)
        {
            if (!RemoteSecurity.IsSessionValid(sessionStr))
                throw new SessionTimeOutException();

            // Returns the Items of the server-wide blacklist. Values set through
            // SetForwardBlackList come back trimmed and lower-cased.
            return mailman.settings.forwardBlackList.Items;
        }

        /// <summary>
        /// Sets the poster list of a given mailing list
        /// </summary>
        /// <param name="sessionStr">Session string used for authentication</param>
        /// <param name="listAddress">List address of the list</param>
        /// <param name="posterList">Array of strings to write to the poster list</param>
        public void SetMailListPosterList(string sessionStr, string listAddress, string[] posterList)
        {
            if (!RemoteSecurity.IsSessionValid(sessionStr))
                throw new SessionTimeOutException();

            EvbeDex.ZallaLio.MailStore.List list = null;
            if (!mailman.GetList(listAddress, out list))
                throw new Exception(string.Format("the list '{0}' does not exist.", listAddress));

            // The poster list is stored exactly as sent, with no normalisation, and is written by
            // Save together with the rest of the list.
            list.posterList = posterList;
            list.Save();
        }

        /// <summary>
        /// Gets the poster list of the given mailing list
        /// </summary>
        /// <param name="sessionStr">Session string used for authentication</param>
        /// <param name="listAddress">List address to read from</param>
        /// <returns>Array of strings containing the poster list</returns>
        public String[] GetMailListPosterList(string sessionStr, string listAddress)
        {
            if (!RemoteSecurity.IsSessionValid(sessionStr))
                throw new SessionTimeOutException();

            EvbeDex.ZallaLio.MailStore.List list = null;
            if (!mailman.GetList(listAddress, out list))
                throw new Exception(string.Format("the list '{0}' does not exist.", listAddress));

            // The stored array is returned as it is; no null check or copy happens here.
            return list.posterList;
        }
        #region Message file manipulation functions
        /// <summary>
        /// Copies the strucutre of the given MIME part
        /// </summary>
        /// <param name="message">MailMessage containing the message part</param>
        /// <param name="messagePart">MIME part whose structural information is to be copied</param>
        /// <param name="messagePartData">Object that receives the structural information</param>
        private void CopyMessagePartStructure(EvbeDex.ZallaLio.MailStore.MailMessage message, EvbeDex.ZallaLio.GroupFileAccess.MimePart messagePart, MessagePartData messagePartData)
        {
            //Get the standard header fields
            EvbeDex.ZallaLio.GroupFileAccess.MimeHeaderField ctHeader = messagePart.Header["content-type"];
            // Fills messagePartData from one MIME part and then recurses. For each entry in
            // messagePart.Parts, a new MessagePartData is appended to MessageParts and that last
            // entry is filled, so the tree keeps MIME order depth first. Each header lookup here
            // may return null when the part lacks that field, so every use below is guarded.
            EvbeDex.ZallaLio.GroupFileAccess.MimeHeaderField cteHeader = messagePart.Header["content-transfer-encoding"];
            EvbeDex.ZallaLio.GroupFileAccess.MimeHeaderField cdHeader = messagePart.Header["content-disposition"];
            EvbeDex.ZallaLio.GroupFileAccess.MimeHeaderField contentIdHeader = messagePart.Header["content-id"];


            //Copy the structure of the class
            messagePartData.partID = messagePart.PartID;
            // Type and subtype are read from the parsed header object itself, independent of the
            // ctHeader null check. The uppercase comparisons below need them non-null.
            messagePartData.type = messagePart.Header.ContentType;
            messagePartData.subType = messagePart.Header.ContentSubtype;
            // The boundary, name and charset parameters are copied only when a content-type field
            // exists. Otherwise these fields keep the values MessagePartData starts with.
            if (ctHeader != null)
            {
                messagePartData.boundary = ctHeader["boundary"];
                messagePartData.name = ctHeader["name"];
                messagePartData.charSet = ctHeader["charset"];
            }
            if (cteHeader != null)
            {
                // PrimaryValue is the field's main value before any parameters, here the transfer
                // encoding name.
                messagePartData.encoding = cteHeader.PrimaryValue;
            }
            // Disposition and fileName are set only when content-disposition exists. The later
            // ToUpperInvariant and Trim calls on them then rely on the values MessagePartData
            // starts with.
            if (cdHeader != null)
            {
                messagePartData.disposition = cdHeader.PrimaryValue;
                messagePartData.fileName = cdHeader["filename"];
            }
            if (contentIdHeader != null)
            {
                // The content-id field is cast to RFC2822HeaderField to read its whole Value. The
                // explicit cast throws InvalidCastException if the lookup returned a header field
                // of another type.
                messagePartData.contentId = ((EvbeDex.ZallaLio.GroupFileAccess.RFC2822HeaderField)contentIdHeader).Value;
            }


            //FIX SOME INFORMATION
            if (messagePartData.type.ToUpperInvariant() == "MESSAGE")
            {
                // A part of type message is marked as an attachment, and the method returns at
                // once. Its sub-parts are not walked, no text is extracted, and the file-name
                // fallback below never runs for it.
                messagePartData.disposition = "attachment";
                return;
            }
            else if ((messagePartData.disposition.ToUpperInvariant() == "INLINE"))
            {
                // An inline part keeps that disposition only if it is text. An inline image/png
                // part, for example, becomes "attachment" here.
                if (messagePartData.type.ToUpperInvariant() != "TEXT")
                {
                 messagePartData.disposition = "attachment";
                }
            }
			
            // The check ignores case, so "attachment" set above and "ATTACHMENT" set in the switch
            // count the same. Any image, audio, video or application part not yet marked as an
            // attachment is forced to one; for example, an application part whose disposition is
            // empty becomes "ATTACHMENT".
            if((messagePartData.disposition.ToUpperInvariant() != "ATTACHMENT"))
				switch(messagePartData.type.ToUpperInvariant())
				{
					case "IMAGE" :
                        messagePartData.disposition = "ATTACHMENT";
						break;
					case "AUDIO" :
                        messagePartData.disposition = "ATTACHMENT";
						break;
					case "VIDEO" :
                        messagePartData.disposition = "ATTACHMENT";
						break;
					case "APPLICATION" :
                        messagePartData.disposition = "ATTACHMENT";
						break;
				}

            //Use the name if the file name is blank
            if (messagePartData.fileName.Trim().Length == 0)
                messagePartData.fileName = messagePartData.name;

            // A text/calendar part has its content extracted whatever its disposition, so it
            // carries its body in text even when marked as an attachment.
            if (messagePartData.type.EqualsInvariant("text") && messagePartData.subType.EqualsInvariant("calendar"))
            {
                // If the calendar part is also not an attachment, the general extraction that
                // follows runs too and assigns text again. Multipart parts never get text and only
                // contribute their children.
                messagePartData.text = message.ExtractPart(messagePart);
            }

            //EXTRACT THE PART IF ITS NOT ATTACHMENT
            if(messagePartData.disposition.ToUpperInvariant() != "ATTACHMENT"
                && messagePartData.type.ToUpperInvariant() != "MULTIPART" && messagePartData.type.ToUpperInvariant() != "MESSAGE")
                messagePartData.text = message.ExtractPart(messagePart);
	
            //COPY TO SUB PART DATA
            foreach(MimePart subPart in messagePart.Parts)
            {
                //Add a new part to the parent
                messagePartData.MessageParts.Add(new MessagePartData());
                //Add the top part
                CopyMessagePartStructure(message, subPart, ((MessagePartData)messagePartData.MessageParts[messagePartData.MessageParts.Count - 1]));
            }
        }
        #endregion

        #region SPF/DK Section

        /// <summary>
        /// Builds a new SPF_Settings from the remoting data by copying the three enable flags and
        /// the eight wt weights field by field. The overload taking SPF_Settings does the reverse,
        /// so a field added to one type has to be copied in both places.
        /// </summary>
        private EvbeDex.ZallaLio.SPF.SPF_Settings GetSPFSettings(SPF_SettingsData spfSettingsData)
        {
            EvbeDex.ZallaLio.SPF.SPF_Settings spfSettings = new EvbeDex.ZallaLio.SPF.SPF_Settings();

            spfSettings.enabled = spfSettingsData.enabled;
            spfSettings.smtpEnabled = spfSettingsData.smtpEnabled;
            spfSettings.smtpOutEnabled = spfSettingsData.smtpOutEnabled;

            spfSettings.wtFail = spfSettingsData.wtFail;
            spfSettings.wtNeutral = spfSettingsData.wtNeutral;
            spfSettings.wtNone = spfSettingsData.wtNone;
            spfSettings.wtNoRecord = spfSettingsData.wtNoRecord;
            spfSettings.wtPass = spfSettingsData.wtPass;
            spfSettings.wtPermError = spfSettingsData.wtPermError;
            spfSettings.wtSoftFail = spfSettingsData.wtSoftFail;
            spfSettings.wtTempError = spfSettingsData.wtTempError;

            return spfSettings;
        }

        /// <summary>
        /// Copies the enabled flag and the fail, pass and none weights into a new DK_Settings. Any
        /// other DK setting keeps the default of a newly constructed object.
        /// </summary>
        private EvbeDex.ZallaLio.Dk.DK_Settings GetDKSettings(DK_SettingsData dkSettingsData)
        {
            EvbeDex.ZallaLio.Dk.DK_Settings dkSettings = new EvbeDex.ZallaLio.Dk.DK_Settings();
            dkSettings.enabled = dkSettingsData.enabled;
            dkSettings.wtFail = dkSettingsData.wtFail;
            dkSettings.wtPass = dkSettingsData.wtPass;
            dkSettings.wtNone = dkSettingsData.wtNone;

            return dkSettings;
        }

        /// <summary>
        /// The parameter is the remoting DK_DomainInfo, and the result is the Dk type with the same
        /// name, which is why the return type is written in full. Key strings, selector and
        /// canonicalization algorithm are copied as they are, with no validation.
        /// </summary>
        private EvbeDex.ZallaLio.Dk.DK_DomainInfo GetDKDomainInfo(DK_DomainInfo dkDomainData)
        {
            EvbeDex.ZallaLio.Dk.DK_DomainInfo dkDomainInfo = new EvbeDex.ZallaLio.Dk.DK_DomainInfo();
            dkDomainInfo.privateKey = dkDomainData.privateKey;
            dkDomainInfo.publicKey = dkDomainData.publicKey;
            dkDomainInfo.selector = dkDomainData.selector;
            dkDomainInfo.canonicalizationAlgorithm = dkDomainData.canonicalizationAlgorithm;

            return dkDomainInfo;
        }

        /// <summary>
        /// Reverse of the SPF conversion above. It produces a fresh SPF_SettingsData so a remote
        /// client never holds the live SPF_Settings object.
        /// </summary>
        private SPF_SettingsData GetSPFSettings(EvbeDex.ZallaLio.SPF.SPF_Settings spfSettings)
        {
            SPF_SettingsData spfSettingsData = new SPF_SettingsData();

            spfSettingsData.enabled = spfSettings.enabled;
            spfSettingsData.smtpEnabled = spfSettings.smtpEnabled;
            spfSettingsData.smtpOutEnabled = spfSettings.smtpOutEnabled;

            spfSettingsData.wtFail = spfSettings.wtFail;
            spfSettingsData.wtNeutral = spfSettings.wtNeutral;
            spfSettingsData.wtNone = spfSettings.wtNone;
            spfSettingsData.wtNoRecord = spfSettings.wtNoRecord;
            spfSettingsData.wtPass = spfSettings.wtPass;
            spfSettingsData.wtPermError = spfSettings.wtPermError;
            spfSettingsData.wtSoftFail = spfSettings.wtSoftFail;
            spfSettingsData.wtTempError = spfSettings.wtTempError;

            return spfSettingsData;
        }

        /// <summary>
        /// Reverse of the DK settings conversion. The same four fields are copied back into a new
        /// data object.
        /// </summary>
        private DK_SettingsData GetDKSettings(EvbeDex.ZallaLio.Dk.DK_Settings dkSettings)
        {
            DK_SettingsData dkSettingsData = new DK_SettingsData();
            dkSettingsData.enabled = dkSettings.enabled;
            dkSettingsData.wtFail = dkSettings.wtFail;
            dkSettingsData.wtPass = dkSettings.wtPass;
            dkSettingsData.wtNone = dkSettings.wtNone;

            return dkSettingsData;
        }

        /// <summary>
        /// Reverse of the domain info conversion. It returns a new remoting DK_DomainInfo with the
        /// same key, selector and algorithm strings.
        /// </summary>
        private DK_DomainInfo GetDKDomainInfo(EvbeDex.ZallaLio.Dk.DK_DomainInfo dkDomainInfo)
        {
            DK_DomainInfo dkDomainData = new DK_DomainInfo();
            dkDomainData.privateKey = dkDomainInfo.privateKey;
            dkDomainData.publicKey = dkDomainInfo.publicKey;
            dkDomainData.selector = dkDomainInfo.selector;
            dkDomainData.canonicalizationAlgorithm = dkDomainInfo.canonicalizationAlgorithm;

            return dkDomainData;
        }

        #endregion

        #region Mail Assistance Functions
        /// <summary>
        /// Maps a MailStore catch-all level to the remoting one. The result starts at
        /// NoRestrictions, so that value and any level not named in the switch both come out as
        /// NoRestrictions.
        /// </summary>
        private CatchAllRestrictionLevel GetCaRemotingLevel(EvbeDex.ZallaLio.MailStore.CatchAllRestrictionLevel caRestrict)
        {
            CatchAllRestrictionLevel remotingLevel = CatchAllRestrictionLevel.NoRestrictions;
            switch (caRestrict)
            {
                case EvbeDex.ZallaLio.MailStore.CatchAllRestrictionLevel.UserListSenders:
                    {
                        remotingLevel = CatchAllRestrictionLevel.UserListSenders;
                        break;
                    }
                case EvbeDex.ZallaLio.MailStore.CatchAllRestrictionLevel.UserListSenderRecipients:
                    {
                        remotingLevel = CatchAllRestrictionLevel.UserListSenderRecipients;
                        break;
                    }
            }

            return remotingLevel;
        }

        /// <summary>
        /// Mirror of GetCaRemotingLevel. Any remoting level other than the two listed is stored as
        /// NoRestrictions.
        /// </summary>
        private EvbeDex.ZallaLio.MailStore.CatchAllRestrictionLevel GetCaMailStoreLevel(CatchAllRestrictionLevel caRestrict)
        {
            EvbeDex.ZallaLio.MailStore.CatchAllRestrictionLevel remotingLevel = EvbeDex.ZallaLio.MailStore.CatchAllRestrictionLevel.NoRestrictions;
            switch (caRestrict)
            {
                case CatchAllRestrictionLevel.UserListSenders:
                    {
                        remotingLevel = EvbeDex.ZallaLio.MailStore.CatchAllRestrictionLevel.UserListSenders;
                        break;
                    }
                case CatchAllRestrictionLevel.UserListSenderRecipients:
                    {
                        remotingLevel = EvbeDex.ZallaLio.MailStore.CatchAllRestrictionLevel.UserListSenderRecipients;
                        break;
                    }
            }

            return remotingLevel;
        }

        /// <summary>
        /// None and Delete map across by name. Any other remoting value falls back to Delete, so an
        /// unknown action results in deletion rather than no action.
        /// </summary>
        private EvbeDex.ZallaLio.MailStore.VirusActionOption GetVirusActionOption(VirusActionOption action)
        {
            #region Command Assert
            switch (action)
            {
                case (VirusActionOption.None):
                    {
                        return EvbeDex.ZallaLio.MailStore.VirusActionOption.None;
                    }
                case (VirusActionOption.Delete):
                    {
                        return EvbeDex.ZallaLio.MailStore.VirusActionOption.Delete;
                    }
                default:
                    {
                        return EvbeDex.ZallaLio.MailStore.VirusActionOption.Delete;
                    }
            }
            #endregion
        }

        /// <summary>
        /// Mirror of the mapping above. An unmatched MailStore value is reported to clients as
        /// Delete.
        /// </summary>
        private VirusActionOption GetVirusActionOption(EvbeDex.ZallaLio.MailStore.VirusActionOption action)
        {
            #region Command Assert
            switch (action)
            {
                case (EvbeDex.ZallaLio.MailStore.VirusActionOption.None):
                    {
                        return VirusActionOption.None;
                    }
                case (EvbeDex.ZallaLio.MailStore.VirusActionOption.Delete):
                    {
                        return VirusActionOption.Delete;
                    }
                default:
                    {
                        return VirusActionOption.Delete;
                    }
            }
            #endregion
        }

        /// <summary>
        /// McAfee and NAV map across by name. Any other scanner value is translated to McAfee.
        /// </summary>
        private EvbeDex.ZallaLio.MailStore.VirusScannerType GetVirusScannerType(VirusScannerType virusScanner)
        {
            #region Command Assert
            switch (virusScanner)
            {
                case (VirusScannerType.McAfee):
                    {
                        return EvbeDex.ZallaLio.MailStore.VirusScannerType.McAfee;
                    }
                case (VirusScannerType.NAV):
                    {
                        return EvbeDex.ZallaLio.MailStore.VirusScannerType.NAV;
                    }
                default:
                    {
                        return EvbeDex.ZallaLio.MailStore.VirusScannerType.McAfee;
                    }
            }
            #endregion
        }

        /// <summary>
        /// Mirror of the scanner mapping above. An unmatched MailStore scanner is reported as
        /// McAfee.
        /// </summary>
        private VirusScannerType GetVirusScannerType(EvbeDex.ZallaLio.MailStore.VirusScannerType virusScanner)
        {
            #region Command Assert
            switch (virusScanner)
            {
                case (EvbeDex.ZallaLio.MailStore.VirusScannerType.McAfee):
                    {
                        return VirusScannerType.McAfee;
                    }
                case (EvbeDex.ZallaLio.MailStore.VirusScannerType.NAV):
                    {
                        return VirusScannerType.NAV;
                    }
                default:
                    {
                        return VirusScannerType.McAfee;
                    }
            }
            #endregion
        }
        private string MassageDate(string dateStr)
        {
            string returnStr = dateStr;

            // Searching from the last colon finds the end of the time part, and the first space
            // after it marks where trailing text begins. For "Tue 10:20:30 +0100", the last colon
            // sits before "30", the next space follows "30", and the result is "Tue 10:20:30".
            int strPos = dateStr.LastIndexOf(":");
            if (strPos != -1)
            {
                strPos = dateStr.IndexOf(" ", strPos);
                // With no colon, or no space after the last colon, the input is returned as given
                // and is not trimmed.
                if (strPos != -1)
                {
                    returnStr = dateStr.Substring(0, strPos).Trim();
                }
            }

            return returnStr;
        }
        /// <summary>
        /// String input is first narrowed to one byte per char by StringToBytes, so only chars
        /// below 256 survive unchanged.
        /// </summary>
        private byte[] Encrypt(string key, string encryptStr)
        {
            return Encrypt(key, StringToBytes(encryptStr));
        }

        private byte[] Encrypt(string key, byte[] encryptBytes)
        {
            // A Random seeded from key.GetHashCode() is handed to the helper as its key. Decrypt
            // builds the helper the same way, so decoding needs the same key string with the same
            // hash code and the same CryptoType.Rand mode.
            CryptographyHelper cryptHelper = new CryptographyHelper(CryptoType.Rand);
            Random encryptKey = new Random(key.GetHashCode());
            cryptHelper.SetKey(ref encryptKey);

            return cryptHelper.Encode(encryptBytes);
        }

        private byte[] Decrypt(string key, string decryptStr)
        {
            return Decrypt(key, StringToBytes(decryptStr));
        }

        /// <summary>
        /// Same setup as Encrypt, so Decode can reverse Encode when the key string matches.
        /// </summary>
        private byte[] Decrypt(string key, byte[] decryptBytes)
        {
            CryptographyHelper cryptHelper = new CryptographyHelper(CryptoType.Rand);
            Random encryptKey = new Random(key.GetHashCode());
            cryptHelper.SetKey(ref encryptKey);

            return cryptHelper.Decode(decryptBytes);
        }

        /// <summary>
        /// Each char is cast to byte, keeping only its low 8 bits: 'A' (65) stays 65, while U+0141
        /// (321) also becomes 65. The output length always equals the string length.
        /// </summary>
        private byte[] StringToBytes(string convertStr)
        {
            byte[] returnBytes = new byte[convertStr.Length];

            for (int i = 0; i < convertStr.Length; i++)
            {
                returnBytes[i] = (byte)convertStr[i];
            }

            return returnBytes;
        }

        /// <summary>
        /// Each byte becomes the char with the same code, so BytesToString(StringToBytes(s))
        /// returns s only when every char of s is below 256. The result is built by repeated
        /// concatenation, creating one new string per byte.
        /// </summary>
        private string BytesToString(byte[] bytes)
        {
            string returnStr = "";

            foreach (byte myByte in bytes)
            {
                returnStr += (char)myByte;
            }

            return returnStr;
        }

        /// <summary>
        /// Sums Size over the mailbox managers of the domain's users, addressing each one as user
        /// name plus '@' plus domainName as passed in. An unknown domain gives 0, a user without a
        /// mailbox manager adds nothing, and mailing lists are not counted.
        /// </summary>
        private long GetDomainSize(string domainName)
        {
            EvbeDex.ZallaLio.MailStore.Domain domain = null;
            long domainSize = 0;

            if (!mailman.GetDomain(domainName, out domain))
                return domainSize;

            string userName = "";
            MailboxManager mailbox = null;
            foreach (User user in domain.UsersArr)
            {
                userName = user.UserName + "@" + domainName;

                if (mailman.GetMailboxManager(userName, out mailbox))
                {
                    domainSize += mailbox.Size;
                }
            }

            return domainSize;
        }

        /// <summary>
        /// Strips an email address of its "local" part, leaving only the domain.
        /// </summary>
        /// <param name="email">Email to strip the domain from</param>
        /// <returns>The domain portion of the email address</returns>
        public static string StripDomain(string email)
        {
            // The last '@' is used, so "a@b@c" gives "c". A string without '@' comes back whole,
            // and "a@" gives an empty string.
            int index = email.LastIndexOf('@');
            return (index != -1) ? email.Substring(index + 1) : email;
        }

        /// <summary>
        /// Three options map across by name. Every other value becomes OnlySubscribersCanSend
        /// instead of being passed through.
        /// </summary>
        private EvbeDex.ZallaLio.MailStore.PostPermissionType GetListPostPermissions(MailListPostOptions postPermission)
        {
            //Don't allow RequireAuthentication
            switch (postPermission)
            {
                case (MailListPostOptions.AnyoneCanSend):
                    {
                        return EvbeDex.ZallaLio.MailStore.PostPermissionType.AnyoneCanSend;
                    }
                case (MailListPostOptions.OnlySubscribersCanSend):
                    {
                        return EvbeDex.ZallaLio.MailStore.PostPermissionType.OnlySubscribersCanSend;
                    }
                case (MailListPostOptions.OnlyListCanSend):
                    {
                        return EvbeDex.ZallaLio.MailStore.PostPermissionType.OnlyListCanSend;
                    }
                default:
                    {
                        return EvbeDex.ZallaLio.MailStore.PostPermissionType.OnlySubscribersCanSend;
                    }
            }
        }

        /// <summary>
        /// Mirror of the mapping above for reading stored lists. Any unmatched MailStore permission
        /// is reported as OnlySubscribersCanSend.
        /// </summary>
        private MailListPostOptions GetListPostPermissions(EvbeDex.ZallaLio.MailStore.PostPermissionType postPermission)
        {
            switch (postPermission)
            {
                case (EvbeDex.ZallaLio.MailStore.PostPermissionType.AnyoneCanSend):
                    {
                        return MailListPostOptions.AnyoneCanSend;
                    }
                case (EvbeDex.ZallaLio.MailStore.PostPermissionType.OnlySubscribersCanSend):
                    {
                        return MailListPostOptions.OnlySubscribersCanSend;
                    }
                case (EvbeDex.ZallaLio.MailStore.PostPermissionType.OnlyListCanSend):
                    {
                        return MailListPostOptions.OnlyListCanSend;
                    }
                default:
                    {
                        return MailListPostOptions.OnlySubscribersCanSend;
                    }
            }
        }

        /// <summary>
        /// Seven trigger types map across by name. Any other value falls back to SizeOfDigestInMB.
        /// </summary>
        private EvbeDex.ZallaLio.MailStore.DigestSendTriggerType GetListTriggerType(MailListDigestSendTriggerType triggerType)
        {
            switch (triggerType)
            {
                case (MailListDigestSendTriggerType.Days):
                    {
                        return EvbeDex.ZallaLio.MailStore.DigestSendTriggerType.Days;
                    }
                case (MailListDigestSendTriggerType.AtEveryWeekday):
                    {
                        return EvbeDex.ZallaLio.MailStore.DigestSendTriggerType.AtEveryWeekday;
                    }
                case (MailListDigestSendTriggerType.EveryDayOnTheHour):
                    {
                        return EvbeDex.ZallaLio.MailStore.DigestSendTriggerType.EveryDayOnTheHour;
                    }
                case (MailListDigestSendTriggerType.EveryFriday):
                    {
                        return EvbeDex.ZallaLio.MailStore.DigestSendTriggerType.EveryFriday;
                    }
                case (MailListDigestSendTriggerType.EveryMonday):
                    {
                        return EvbeDex.ZallaLio.MailStore.DigestSendTriggerType.EveryMonday;
                    }
                case (MailListDigestSendTriggerType.EverySaturday):
                    {
                        return EvbeDex.ZallaLio.MailStore.DigestSendTriggerType.EverySaturday;
                    }
                case (MailListDigestSendTriggerType.SizeOfDigestInMB):
                    {
                        return EvbeDex.ZallaLio.MailStore.DigestSendTriggerType.SizeOfDigestInMB;
                    }
                default:
                    {
                        return EvbeDex.ZallaLio.MailStore.DigestSendTriggerType.SizeOfDigestInMB;
                    }
            }
        }

        /// <summary>
        /// ForwardOnly, Download and DownloadAndForward map across by name. Any other value is
        /// stored as ForwardOnly.
        /// </summary>
        private EvbeDex.ZallaLio.MailStore.DigestSendType GetListSendType(MailListDigestSendType triggerType)
        {
            switch (triggerType)
            {
                case (MailListDigestSendType.ForwardOnly):
                    {
                        return EvbeDex.ZallaLio.MailStore.DigestSendType.ForwardOnly;
                    }
                case (MailListDigestSendType.Download):
                    {
                        return EvbeDex.ZallaLio.MailStore.DigestSendType.Download;
                    }
                case (MailListDigestSendType.DownloadAndForward):
                    {
                        return EvbeDex.ZallaLio.MailStore.DigestSendType.DownloadAndForward;
                    }
                default:
                    {
                        return EvbeDex.ZallaLio.MailStore.DigestSendType.ForwardOnly;
                    }
            }
        }
        #endregion
}
}
