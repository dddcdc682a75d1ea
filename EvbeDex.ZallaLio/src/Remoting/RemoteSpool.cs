/*
 * Exposes the delivery spool to remote callers. Each public method except Reload first checks the
 * session string with RemoteSecurity.IsSessionValid and throws SessionTimeOutException when it
 * fails. All spool data and actions go through the DeliveryManager2 instance taken in the
 * constructor. The list overloads chain down to the five-argument GetSpoolMessages, which filters
 * a snapshot of the spool, maps each entry to SpoolMessageData, sorts and truncates.
 * GetSpoolMessage builds a MessageData whose part tree is filled recursively by
 * CopyMessagePartStructure.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.Remoting.Messaging;
using System.IO;

using EvbeDex.Common;
using EvbeDex.ZallaLio.Mime;
using EvbeDex.ZallaLio.MailStore;
using EvbeDex.ZallaLio.RelayServer;

namespace EvbeDex.ZallaLio.Remoting
{
    //Server side of a MarshalByRef object created by RemoteSpool for passing ISpool to outside applications
    //This class is added to the SAO by RemoteManager

    /// <summary>
    /// Implementation of the ISpool Interface
    /// </summary>
    public class RemoteSpool : MarshalByRefObject, ISpool
    {
        /// <summary>
        /// Obtained once per instance from DeliveryManager2.Get and used by every method that reads
        /// or changes the spool.
        /// </summary>
        DeliveryManager2 deliveryManager;

        public RemoteSpool()
        {
            deliveryManager = DeliveryManager2.Get();
        }

        public MessageData GetSpoolMessage(string sessionStr, string fileName, string spoolName)
        {
            if (!RemoteSecurity.IsSessionValid(sessionStr))
                throw new SessionTimeOutException();

            MessageData messageData = new MessageData();
            new ArrayList();

            SpoolMessage messageSpool = null;
            // A false return means the file and spool pair was not found.
            if (!deliveryManager.GetSpoolMessage(fileName, spoolName, out messageSpool))
                throw new Exception("Spool message no longer exists.");

            // Any failure while reading the headers or the parts is reported with the same message
            // as a missing entry, so callers cannot tell the two apart.
            try
            {
                // This is the time of the call, not a value read from the stored message.
                messageData.internalDate = DateTime.Now;
                
                messageData.date = messageSpool.Message.Header["date"];
                messageData.from = messageSpool.Message.Header["from"];
                
                messageData.subject = messageSpool.Message.Header["subject"];
                messageData.to = messageSpool.Message.Header["to"];
                
                messageData.header = messageSpool.Message.Header.ToString();
                messageData.priority = messageSpool.HeaderFile.Priority;

                // Fills messageData.mainPart in place, starting from the MIME root part, so
                // mainPart must already be a non-null object.
                CopyMessagePartStructure(messageSpool.Message, messageSpool.Message.MainPart, messageData.mainPart);
            }
            catch
            {
                throw new Exception("Spool message no longer exists.");
            }

            return messageData;
        }

        public SpoolListData GetSpoolMessages(string sessionStr)
        {
            // A count of -1 means no limit, because truncation only happens for a count of zero or
            // more.
            return GetSpoolMessages(sessionStr, -1);
        }

        public int GetSpoolMessageCount(string sessionStr, bool reload)
        {
            if (!RemoteSecurity.IsSessionValid(sessionStr))
                throw new SessionTimeOutException();

            // The reload flag is passed straight to the delivery manager.
            return deliveryManager.GetMessageCount(reload);
        }

        public int GetDecludeMessageCount(string sessionStr, bool reload)
        {
            if (!RemoteSecurity.IsSessionValid(sessionStr))
                throw new SessionTimeOutException();

            return deliveryManager.GetDecludeMessageCount(reload);
        }

        public GatewayStats[] GetGatewaySpoolCounts(string sessionStr)
        {
            if (!RemoteSecurity.IsSessionValid(sessionStr))
                throw new SessionTimeOutException();

            List<GatewayStats> gatewayStats = new List<GatewayStats>();
            // Reads the gateway watcher directly rather than through the delivery manager,
            // producing one entry per watch item in enumeration order.
            foreach (GatewayWatchItem item in GatewayManager.gatewayWatcher.GatewayWatchItems)
            {
                GatewayStats newStat = new GatewayStats();
                newStat.guid = item.gateway.guid;
                newStat.successfullyRetrievedStats = item.successfullyRetrievedSpoolCount;
                newStat.spoolCount = item.spoolCount;
                gatewayStats.Add(newStat);
            }
            return gatewayStats.ToArray();
        }

        public SpoolListData GetSpoolMessages(string sessionStr, int count)
        {
            return GetSpoolMessages(sessionStr, count, "none", "", "");
        }

        public SpoolListData GetSpoolMessages(string sessionStr, int count, string sortStr, string search, string filter)
        {
            if (!RemoteSecurity.IsSessionValid(sessionStr))
                throw new SessionTimeOutException();

            SpoolListData spoolListData = new SpoolListData();
            List<SpoolMessageData> smdList = new List<SpoolMessageData>();

            // The array is read once, and the loop works on this snapshot.
            SpoolMessage[] spoolMessages = deliveryManager.SpoolMessages;
            SpoolMessageData newSpoolMessageData = null;
            
            // The total is taken with reload set to true and ignores killed entries, the search,
            // the filter and the count, so it can exceed the number of messages returned.
            spoolListData.messageCount = deliveryManager.GetMessageCount(true);
            
            // A null search throws here, before the loop starts; an all-whitespace search becomes
            // empty and turns searching off.
            string searchLower = search.ToLowerInvariant().Trim();

            foreach (SpoolMessage message in spoolMessages)
            {
                // Any exception while reading one entry skips only that entry rather than failing
                // the whole list.
                try
                {
                    // Entries flagged by RemoveMessage are left out of the list.
                    if (message.Kill)
                        continue;

                    // The search is a case-insensitive substring match on the return path only.
                    if (!String.IsNullOrEmpty(searchLower))
                        if (!message.HeaderFile.ReturnPath.ToLowerInvariant().Contains(searchLower))
                            continue;

                    // Only the exact, case-sensitive value "waiting" narrows the list; any other
                    // filter value includes every entry.
                    switch (filter)
                    {
                        case "waiting" :
                            // Keeps entries in RemoteDelivery status that are not being processed
                            // and still have at least one remote recipient.
                            if (message.DeliveryStatus != DeliveryStatus.RemoteDelivery || message.IsProcessing || message.RemoteRecipients.Count == 0)
                                continue;
                            break;
                    }
                    
                    newSpoolMessageData = new SpoolMessageData();

                    newSpoolMessageData.status = GetSpoolMessageStatus(message.DeliveryStatus);
                    newSpoolMessageData.isThrottled = message.IsThrottled;
                    newSpoolMessageData.from = message.HeaderFile.ReturnPath;
                    newSpoolMessageData.fileName = message.FileName;
                    newSpoolMessageData.deliveryAttempts = message.RelayAttempts;
                    newSpoolMessageData.isProcessing = message.IsProcessing;
                    newSpoolMessageData.nextDeliveryAttempt = message.NextRelayAttempt;
                    newSpoolMessageData.size = (int)message.Size;
                    newSpoolMessageData.creationDate = message.CreationDate;
                    newSpoolMessageData.spoolName = message.SpoolName;
                    newSpoolMessageData.priority = message.HeaderFile.Priority;
                    newSpoolMessageData.completed = message.CompletedRecipients.Count;
                    // The pending count adds local and remote recipients, while the completed
                    // count comes from CompletedRecipients.
                    newSpoolMessageData.pending = message.LocalRecipients.Count + message.RemoteRecipients.Count;

                    smdList.Add(newSpoolMessageData);
                }
                catch { }
            }

            // How the sort key is read is left to SpoolMessageDataSorter; "none" keeps spool
            // order.
            if (sortStr != "none")
                smdList.Sort(new SpoolMessageDataSorter(sortStr));

            // Truncation runs after sorting, so the first count entries of the sorted order are
            // kept; a count of 0 returns an empty array.
            if (count >= 0 && smdList.Count > count)
                smdList = smdList.GetRange(0, count);

            spoolListData.messages = smdList.ToArray();
            return spoolListData;
        }

        public void Reload(string sessionStr, int count)
        {
        }

        // Simply assigning the delivery status to the spool message status would
        // potentially lead to problems, so each status is mapped explicitly.
        private SpoolMessageStatus GetSpoolMessageStatus(DeliveryStatus deliveryStatus)
        {
            // Several delivery statuses collapse onto one value: Preprocess, ClamD, AVExecutable,
            // SpamCheck and SpamCheckProcessing all become SpamCheck, Retry and RemoteDelivery
            // both become Waiting, and any status not listed becomes Normal.
            switch (deliveryStatus)
            {
                case DeliveryStatus.None:
                    return SpoolMessageStatus.Normal;
                case DeliveryStatus.SendReceipt:
                    return SpoolMessageStatus.Normal;
                case DeliveryStatus.Processing:
                    return SpoolMessageStatus.Busy;
                case DeliveryStatus.Relaying:
                    return SpoolMessageStatus.Busy;
                case DeliveryStatus.ProcessingSuccessful:
                    return SpoolMessageStatus.Processing;
                case DeliveryStatus.ProcessingFailed:
                    return SpoolMessageStatus.Failed;
                case DeliveryStatus.RelayFailed:
                    return SpoolMessageStatus.Failed;
                case DeliveryStatus.Undelivered:
                    return SpoolMessageStatus.UnDeliv;
                case DeliveryStatus.Retry:
                    return SpoolMessageStatus.Waiting;
                case DeliveryStatus.Complete:
                    return SpoolMessageStatus.Complete;
                // The delivery stages the spool passes through
                case DeliveryStatus.Writing:
                    return SpoolMessageStatus.Writing;
                case DeliveryStatus.Delay:
                    return SpoolMessageStatus.Delay;
                case DeliveryStatus.SpoolExecutable:
                    return SpoolMessageStatus.SpoolExecutable;
                case DeliveryStatus.Preprocess:
                case DeliveryStatus.ClamD:
                case DeliveryStatus.AVExecutable:
                case DeliveryStatus.SpamCheck:
                case DeliveryStatus.SpamCheckProcessing:
                    return SpoolMessageStatus.SpamCheck;
                case DeliveryStatus.LocalDelivery:
                    return SpoolMessageStatus.LocalDelivery;
                case DeliveryStatus.RemoteDelivery:
                    // RemoteDelivery reports as Waiting, while RemoteDeliveryProcessing reports as
                    // RemoteDelivery; this matches the "waiting" filter in GetSpoolMessages.
                    return SpoolMessageStatus.Waiting;
                case DeliveryStatus.RemoteDeliveryProcessing:
                    return SpoolMessageStatus.RemoteDelivery;
                case DeliveryStatus.Failed:
                    return SpoolMessageStatus.Failed;
                default:
                    return SpoolMessageStatus.Normal;
            }
        }

        public SpoolMessageRecipient[] ListRecipients(string sessionStr, string fileName, string spoolName)
        {
            if (!RemoteSecurity.IsSessionValid(sessionStr))
                throw new SessionTimeOutException();

            ArrayList list = new ArrayList();

            SpoolMessage messageSpool = null;

            // Both a false return and an exception from the lookup end in the same "no longer
            // exists" exception.
            try
            {
                if (!deliveryManager.GetSpoolMessage(fileName, spoolName, out messageSpool))
                    throw new Exception("Spool message no longer exists.");

            }
            catch
            {
                throw new Exception("Spool message no longer exists.");
            }

            try
            {
                // Completed recipients are added first as Successful and pending ones after them
                // as Pending, each carrying its lastError.
                ArrayList recipientList = messageSpool.GetCompletedRecipientsCopy();

                foreach (Recipient recipient in recipientList)
                    list.Add(new SpoolMessageRecipient(recipient.RecipientAddress, SpoolMessageRecipientStatus.Successful, recipient.lastError));


                recipientList = messageSpool.GetPendingRecipientsCopy();

                foreach (Recipient recipient in recipientList)
                    list.Add(new SpoolMessageRecipient(recipient.RecipientAddress, SpoolMessageRecipientStatus.Pending, recipient.lastError));

            }
            catch
            {
                // Any failure while gathering either group discards the partial list.
                throw new Exception("Failed to get recipients.");
            }

            return (SpoolMessageRecipient[])list.ToArray(typeof(SpoolMessageRecipient));
        }

        public void RemoveMessage(string sessionStr, string fileName, string spoolName)
        {
            if (!RemoteSecurity.IsSessionValid(sessionStr))
                throw new SessionTimeOutException();

            // Sets Kill on every entry whose FileName exactly equals the argument instead of
            // calling deliveryManager.Kill; flagged entries then drop out of GetSpoolMessages
            // listings.
            foreach (SpoolMessage message in deliveryManager.SpoolMessages)
                if (message.FileName == fileName)
                    message.Kill = true;
        }

        public void RemoveAllMessages(string sessionStr)
        {
            if (!RemoteSecurity.IsSessionValid(sessionStr))
                throw new SessionTimeOutException();

            foreach (SpoolMessage message in deliveryManager.SpoolMessages)
                deliveryManager.Kill(Path.GetFileName(message.FileName), message.SpoolName);
        }

        public void ResetAllMessages(string sessionStr)
        {
            if (!RemoteSecurity.IsSessionValid(sessionStr))
                throw new SessionTimeOutException();

            // The remaining methods only validate the session and then delegate to the delivery
            // manager.
            deliveryManager.ResetRetries();
        }

        public void PushMessageDelivery(string sessionStr, string fileName, string spoolName)
        {
            if (!RemoteSecurity.IsSessionValid(sessionStr))
                throw new SessionTimeOutException();

            deliveryManager.PushDelivery(fileName, spoolName);
        }

        public void SetMessagePriority(string sessionStr, string fileName, string spoolName, int priority)
        {
            if (!RemoteSecurity.IsSessionValid(sessionStr))
                throw new SessionTimeOutException();

            deliveryManager.SetMessagePriority(fileName, spoolName, priority);
        }

        public void SendMailListDigest(string sessionStr, string listAddress)
        {
            if (!RemoteSecurity.IsSessionValid(sessionStr))
                throw new SessionTimeOutException();

            deliveryManager.SendMailListDigest(listAddress);
        }

        public bool IsRunning(string sessionStr)
        {
            if (!RemoteSecurity.IsSessionValid(sessionStr))
                throw new SessionTimeOutException();

            return deliveryManager.IsRunning;
        }



        #region Private Helper Procs
        /// <summary>
        /// Copies one MIME part's identity and header parameters into messagePartData, extracts its
        /// text unless it counts as an attachment, then recurses into its subparts. Parameters of
        /// the content-type and content-disposition headers are read only when those headers are
        /// present.
        /// </summary>
        private void CopyMessagePartStructure(MimeReader message, MimePart messagePart, MessagePartData messagePartData)
        {
            MimeHeaderField contentType = messagePart.Header["content-type"];
            MimeHeaderField transferEncoding = messagePart.Header["content-transfer-encoding"];
            MimeHeaderField contentDisposition = messagePart.Header["content-disposition"];
            
            messagePartData.partID = messagePart.PartID;
            
            messagePartData.type = messagePart.Header.ContentType;
            messagePartData.subType = messagePart.Header.ContentSubtype;
            
            if (contentType != null)
            {
                messagePartData.boundary = contentType["boundary"];
                messagePartData.name = contentType["name"];

                messagePartData.charSet = contentType["charset"];
            }

            if (transferEncoding != null)
                messagePartData.encoding = transferEncoding.PrimaryValue;

            if (contentDisposition != null)
            {
                messagePartData.disposition = contentDisposition.PrimaryValue;
                messagePartData.fileName = contentDisposition["filename"];
            }

            // Image, audio and video parts that are not already marked as attachments are treated
            // as attachments, so their body is not extracted below.
            if (messagePartData.disposition.ToUpperInvariant() != "ATTACHMENT")
            {
                switch (messagePartData.type.ToUpperInvariant())
                {
                    case "IMAGE":
                        messagePartData.disposition = "ATTACHMENT";
                        break;
                    case "AUDIO":
                        messagePartData.disposition = "ATTACHMENT";
                        break;
                    case "VIDEO":
                        messagePartData.disposition = "ATTACHMENT";
                        break;
                }
            }

            // don't display attachments
            if (messagePartData.disposition.ToUpperInvariant() != "ATTACHMENT")
                messagePartData.text = message.ExtractPart(messagePart);
               

            // For each subpart, a new MessagePartData is appended and the entry just added, at
            // Count - 1, is filled recursively, so the tree follows the MIME structure in the same
            // order.
            foreach (MimePart subpart in messagePart.Parts)
            {
                messagePartData.MessageParts.Add(new MessagePartData());
                CopyMessagePartStructure(message, subpart, (MessagePartData)messagePartData.MessageParts[messagePartData.MessageParts.Count - 1]);
            }
        }
        #endregion
    }//Class
}//Namespace
