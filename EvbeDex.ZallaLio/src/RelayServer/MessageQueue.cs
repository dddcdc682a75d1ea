/*
 * Keeps spool messages in a priority-ordered, de-duplicated work list and starts at most
 * MaxThreads of them at once through the abstract ProcessWorkItem. AddMessage and AddMessages
 * insert items, sort them by descending priority and then call ProcessWorkItems, which marks
 * pending items as Processing, counts each one against currentThreads and hands it to the
 * subclass. RemoteDeliveryQueue starts one delivery thread per item. When that thread's results
 * event fires, the item is removed from the list and dict and ThreadCompleted frees its slot,
 * which runs another pass. The list, the dict and the thread count are shared between callers and
 * delivery threads, and messageListLockObj guards every change to the list and dict.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Threading;
using EvbeDex.ZallaLio.Dk;
using EvbeDex.ZallaLio.GroupFileAccess;
using EvbeDex.ZallaLio.MailStore;
using EvbeDex.ZallaLio.Mime;
using EvbeDex.ZallaLio.SmtpClient;

namespace EvbeDex.ZallaLio.RelayServer
{
   public abstract class MessageQueue
   {

      /// <summary>
      /// Work items in processing order: highest Priority first after each sort.
      /// </summary>
      private List<MessageQueueWorkItem> messageList = new List<MessageQueueWorkItem>();
      /// <summary>
      /// Index of the same work items by HashKey. It rejects duplicates and lets an item be found
      /// for removal, so every add and remove touches both collections under the lock.
      /// </summary>
      private Dictionary<String, MessageQueueWorkItem> messageDict = new Dictionary<String, MessageQueueWorkItem>();
      /// <summary>
      /// Number of items that have started and not yet reported completion. It is changed with
      /// Interlocked because delivery threads decrement it outside the lock.
      /// </summary>
      public int currentThreads = 0;
      public int maxThreads = 30;
      /// <summary>
      /// Guards messageList and messageDict. Monitor locks are reentrant, so nested calls such as
      /// AddMessages to AddMessage, or ProcessWorkItems to RemoveMessageFromQueue, do not block
      /// themselves.
      /// </summary>
      private object messageListLockObj = new object();

      /// <summary>
      /// The maximum number of threads this queue is allowed to have running.  Defaults to 30.
      /// </summary>
      public int MaxThreads {
         get { return maxThreads; }
         set { maxThreads = value; }
      }

      private Log _log;
      /// <summary>
      /// The log to write to
      /// </summary>
      public Log Log {
         get { return _log; }
         set { _log = value; }
      }

      /// <summary>
      /// When set, queue events are written to the log through AddTrace.
      /// </summary>
      protected bool trace = false;

      private Mailman _mailman;

      /// <summary>
      /// Getter for the mailman instance
      /// </summary>
      protected Mailman mailman {
         // Resolved on first use rather than at construction.
         get {
            if (_mailman == null) {
               _mailman = Mailman.Get();
            }
            return _mailman;
         }
      }

      /// <summary>
      /// Creates a new instance
      /// </summary>
      /// <param name="maxThreads">Max number of threads to process work items simultaneously</param>
      /// <param name="log">Log system to use, if any</param>
      public MessageQueue(int maxThreads, Log log)
      {
         this.maxThreads = maxThreads;
         this._log = log;
      }

      /// <summary>
      /// Adds a message to the queue to be processed
      /// </summary>
      /// <param name="spoolMessage">Message to process</param>
      public void AddMessage(SpoolMessage spoolMessage)
      {
         AddMessage(spoolMessage, true);
      }

      /// <summary>
      /// Adds the whole batch without processing, then sorts once and runs a single processing
      /// pass, instead of one sort and pass per message.
      /// </summary>
      public void AddMessages(List<SpoolMessage> messagesToAddList)
      {
         lock (messageListLockObj)
         {
            foreach (SpoolMessage s in messagesToAddList)
            {
               AddMessage(s, false);
            }
            messageList.Sort(MessageSortComparer);
            ProcessWorkItems();
         }
      }

      /// <summary>
      /// A message whose HashKey is already queued is ignored, so a spool scan can offer the same
      /// message repeatedly without duplicating it. With process false, the caller must sort and
      /// process afterwards.
      /// </summary>
      private void AddMessage(SpoolMessage spoolMessage, bool process)
      {
         lock (messageListLockObj)
         {
            MessageQueueWorkItem workItem = new MessageQueueWorkItem(spoolMessage);
            if (!messageDict.ContainsKey(workItem.HashKey))
            {
               if (trace)
               {
                  AddTrace(spoolMessage, "Added To Queue");
               }
               messageDict.Add(workItem.HashKey, workItem);
               messageList.Add(workItem);
               if (process)
               {
                  messageList.Sort(MessageSortComparer);
                  ProcessWorkItems();
               }
            }
         }
      }


      /// <summary>
      /// Remove the message from the queue
      /// </summary>
      /// <param name="spoolMessage">Message to remove</param>
      protected void RemoveMessageFromQueue(SpoolMessage spoolMessage)
      {
         lock (messageListLockObj)
         {
            try
            {
               // The key is rebuilt from the spool message so that callers holding only the
               // SpoolMessage can remove its work item.
               string hashKey = MessageQueueWorkItem.GetHashKey(spoolMessage);
               MessageQueueWorkItem workItem = null;
               messageDict.TryGetValue(hashKey, out workItem);
               // A message that is not queued, or was already removed, is a no-op.
               if (workItem == null)
                  return;
               messageDict.Remove(hashKey);

               messageList.Remove(workItem);
               if (trace) {
                  AddTrace(spoolMessage, "Removed From Queue");
               }
            } catch {
            }
         }
      }

      /// <summary>
      /// Called by child classes to properly handle thread counting
      /// </summary>
      protected void ThreadStarted()
      {
         Interlocked.Increment(ref currentThreads);
      }

      /// <summary>
      /// Decrements only while the count is positive, then runs a processing pass so the freed slot
      /// can go to the next pending item.
      /// </summary>
      protected void ThreadCompleted()
      {
         if (currentThreads > 0)
            Interlocked.Decrement(ref currentThreads);
         ProcessWorkItems();
      }

      /// <summary>
      /// Abstract method to process the individual work items
      /// </summary>
      public abstract bool ProcessWorkItem(MessageQueueWorkItem workItem);

      /// <summary>
      /// Reversed arguments give a descending sort, so an item of priority 5 is placed before one
      /// of priority 1.
      /// </summary>
      private int MessageSortComparer(MessageQueueWorkItem message1, MessageQueueWorkItem message2)
      {
         return (message2.Priority.CompareTo(message1.Priority));
      }

      protected void AddTrace(SpoolMessage spoolMessage, string text)
      {
         // Trace lines are logged at the CriticalError level and prefixed with the spool message
         // ID.
         if (Log != null)
            Log.Add(string.Format("[{0}] {1}", spoolMessage.ID, text), LogLevels.CriticalError);
      }
      /// <summary>
      /// Starts processes on the work items.  While the queue has available threads and unprocessed messages
      /// it will process them
      /// </summary>
      public void ProcessWorkItems()
      {
         lock (messageListLockObj)
         {
            // Example: with maxThreads 30 and currentThreads 28, at most 2 pending items are
            // started in this pass.
            int availableThreads = maxThreads - currentThreads;
            if (availableThreads <= 0)
               return;

            List<MessageQueueWorkItem> rejectedMessageList = new List<MessageQueueWorkItem>();
            for (int i = 0; i < messageList.Count; i++)
            {
               MessageQueueWorkItem workItem = messageList[i];

               // Items already in the Processing state are skipped, so only items that have not
               // started are handed out.
               if (workItem.ProcessingState == MessageQueueProcessState.Pending)
               {
                  if (trace)
                  {
                     AddTrace(workItem.spoolMessage, "Begin Processing");
                  }
                  // The slot is claimed before ProcessWorkItem runs so that the count already
                  // includes this item when the subclass starts its thread.
                  Interlocked.Increment(ref currentThreads);
                  workItem.ProcessingState = MessageQueueProcessState.Processing;
                  // A rejected item also uses up one of this pass's slots. With 2 available slots,
                  // if the first item is throttled, only one more item is tried.
                  availableThreads--;
                  //If we didn't process it (like throttled) add it to the rejected message queue to remove it at the end
                  //and fix the thread count
                  if (!ProcessWorkItem(workItem))
                  {
                     rejectedMessageList.Add(workItem);
                     Interlocked.Decrement(ref currentThreads);
                  }

                  if (availableThreads <= 0)
                     break;
               }
            }

            //Loop through the messages and see if the stopped processing (likely imposed by a throttle error)
            //because we cannot yet process it, then remove it from the queue so we can at least process the others.
            foreach (MessageQueueWorkItem workItem in rejectedMessageList)
            {
               // Rejected items have their in-progress status set back to the status they had
               // before processing (remote or local delivery) and are dropped from the queue,
               // which leaves them to be queued again later.
               if (workItem.spoolMessage.DeliveryStatus == DeliveryStatus.RemoteDeliveryProcessing)
               {
                  workItem.spoolMessage.DeliveryStatus = DeliveryStatus.RemoteDelivery;
               }

               if (workItem.spoolMessage.DeliveryStatus == DeliveryStatus.SpamCheckProcessing)
               {
                  workItem.spoolMessage.DeliveryStatus = DeliveryStatus.LocalDelivery;
               }

               RemoveMessageFromQueue(workItem.spoolMessage);
            }
         }
      }

      
   }

   /// <summary>
   /// Delivers queued spool messages over SMTP, one RemoteDeliverySession2 on its own thread per
   /// item, and forwards the session's events to its own subscribers.
   /// </summary>
   public class RemoteDeliveryQueue : MessageQueue
   {
      public event RemoteDeliveryResultsDelegate remoteDeliveryResultsEvent;

      public event ForwardProhibitedDelegate forwardProhibitedEvent;

      public event OutgoingSpamCheckDelegate outGoingSpamEvent;

      public event DeliverySessionStatDelegate reportBandwidthEvent;
      public event DeliverySessionStatDelegate reportFailedConnectionsEvent;
      public event DeliverySessionStatDelegate reportNewConnectionsEvent;
      public event DeliverySessionStatDelegate reportTerminatedConnectionEvent;

      /// <summary>
      /// Creates a new instance of remote delivery queue
      /// </summary>
      /// <param name="maxThreads">Max number of threads to process work items simultaneously</param>
      /// <param name="log">Log system to use, if any</param>
      public RemoteDeliveryQueue(int maxThreads, Log log)
         : base(maxThreads, log)
      {
         trace = false;
      }

      /// <summary>
      /// Overrides ProcessWorkItem to send messages through an SMTP connection
      /// </summary>
      public override bool ProcessWorkItem(MessageQueueWorkItem workItem)
      {
         // Returning false makes the base class release the slot, reset the status and remove the
         // item.
         bool success = false;
         try
         {
            if (trace)
            {
               AddTrace(workItem.spoolMessage, "RemoteDelivery Processing Thread Started");
            }
            // A throttled message is not started. It leaves the queue and can be offered again
            // later.
            if (workItem.spoolMessage.IsThrottled)
            {
               if (trace)
               {
                  AddTrace(workItem.spoolMessage, "Can't process message.  Throttle limit exceeded.");
               }
               return false;
            }
            RemoteDeliverySession2 session = new RemoteDeliverySession2(workItem.spoolMessage);
            session.Log = Log;

            // These handlers must be attached before the thread starts so that no session event
            // can fire unobserved.
            session.remoteDeliveryResultsEvent += new RemoteDeliveryResultsDelegate(deliverySession_remoteDeliveryResultsEvent);
            session.forwardProhibitedEvent += new ForwardProhibitedDelegate(deliverySession_forwardProhibitedEvent);
            session.outGoingSpamEvent += new OutgoingSpamCheckDelegate(deliverySession_outGoingSpamEvent);
            session.reportBandwidthEvent += new DeliverySessionStatDelegate(deliverySession_reportBandwidthEvent);
            session.reportFailedConnectionsEvent += new DeliverySessionStatDelegate(deliverySession_reportFailedConnectionsEvent);
            session.reportNewConnectionsEvent += new DeliverySessionStatDelegate(deliverySession_reportNewConnectionsEvent);
            session.reportTerminatedConnectionEvent += new DeliverySessionStatDelegate(deliverySession_reportTerminatedConnectionEvent);

            workItem.runThread = new Thread(session.Send);
            // A new thread's Name is null, so the result is just the prefix.
            workItem.runThread.Name = "deliverySend_" + workItem.runThread.Name;
            workItem.runThread.Priority = System.Threading.ThreadPriority.Normal;
            workItem.runThread.Start();
            // True means the thread is running. Its slot stays counted until the results event
            // reaches deliverySession_remoteDeliveryResultsEvent.
            success = true;
         }
         catch (Exception ex)
         {
            string messageText = string.Format("[{0}] Exception: {1}", workItem.spoolMessage.ID, ex.Message);
            if (Log != null)
               Log.Add(messageText, LogLevels.CriticalError);
         }
         return success;
      }

      #region Event Subscriptions
      /// <summary>
      /// Serves as the completion signal for a delivery thread. Subscriber exceptions are swallowed
      /// so that the cleanup below always runs.
      /// </summary>
      private void deliverySession_remoteDeliveryResultsEvent(RemoteDeliveryResultsEventArgs args)
      {
         try
         {
            if (remoteDeliveryResultsEvent != null)
            {
               remoteDeliveryResultsEvent(args);
            }
         }
         catch { }
         if (trace)
         {
            AddTrace(args.spoolMessage, "RemoteDelivery Processing Thread Completed");
         }
         // Sets the status back to RemoteDelivery, removes the item and calls ThreadCompleted.
         // Together these release the slot taken in ProcessWorkItems and start the next pending
         // item.
         args.spoolMessage.DeliveryStatus = DeliveryStatus.RemoteDelivery;
         RemoveMessageFromQueue(args.spoolMessage);
         ThreadCompleted();
      }

      /// <summary>
      /// This handler and the stat and notice handlers below only pass the session's arguments on
      /// to this queue's subscribers, if there are any.
      /// </summary>
      private void deliverySession_reportTerminatedConnectionEvent(DeliverySessionStatArgs args)
      {
         if (reportTerminatedConnectionEvent != null)
         {
            reportTerminatedConnectionEvent(args);
         }
      }
      private void deliverySession_reportNewConnectionsEvent(DeliverySessionStatArgs args)
      {
         if (reportNewConnectionsEvent != null)
         {
            reportNewConnectionsEvent(args);
         }
      }
      private void deliverySession_reportFailedConnectionsEvent(DeliverySessionStatArgs args)
      {
         if (reportFailedConnectionsEvent != null)
         {
            reportFailedConnectionsEvent(args);
         }
      }
      private void deliverySession_reportBandwidthEvent(DeliverySessionStatArgs args)
      {
         if (reportBandwidthEvent != null)
         {
            reportBandwidthEvent(args);
         }
      }
      private void deliverySession_outGoingSpamEvent(string senderAddress)
      {
         if (outGoingSpamEvent != null)
         {
            outGoingSpamEvent(senderAddress);
         }
      }
      private void deliverySession_forwardProhibitedEvent(string localDomain, string targetAddress)
      {
         if (forwardProhibitedEvent != null)
         {
            forwardProhibitedEvent(localDomain, targetAddress);
         }
      }
      #endregion
   }

   /// <summary>
   /// Carries the per-recipient results of one delivery session together with the spool message
   /// they belong to.
   /// </summary>
   public class RemoteDeliveryResultsEventArgs
   {
      public SpoolMessage spoolMessage;
      /// <summary>
      /// The constructor replaces this initial list with the list it is given.
      /// </summary>
      public ArrayList resultList = new ArrayList();

      public RemoteDeliveryResultsEventArgs(SpoolMessage spoolMessage, ArrayList resultList)
      {
         this.spoolMessage = spoolMessage;
         this.resultList = resultList;
      }
   }

   /// <summary>
   /// Pairs one recipient with the SMTP result returned for it.
   /// </summary>
   public class RemoteDeliveryRecipientResult
   {
      public Recipient recipient;
      public EvbeDex.ZallaLio.SmtpClient.SmtpRecipientResult result;

      public RemoteDeliveryRecipientResult(Recipient recipient, EvbeDex.ZallaLio.SmtpClient.SmtpRecipientResult result)
      {
         this.recipient = recipient;
         this.result = result;
      }
   }
}
