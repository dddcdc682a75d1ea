/*
 * Runs the relay server's delivery loop. A background thread repeatedly reloads settings, loads
 * spool header files into an in-memory set and pushes each tracked SpoolMessage one step through
 * its states: size and spam-monitor checks, a short virus-scan delay, the spam check queue, local
 * delivery with filters, forwards and auto-replies, and then hand-off to the remote delivery
 * queue. The remote queue reports each attempt back through RemoteDeliveryFinished, which writes
 * retry state from retryOffsets, completes recipients and turns permanent failures into bounces.
 * deliveryDict and deliveryList, guarded by deliveryLocker, are the shared set of messages in
 * flight, and counters are fed both by the loop and by the queues' event handlers. Side work keeps
 * local clamd, freshclam and spamd running, cleans stale spool files, archives copies, samples ham
 * for Bayesian training and sends rate-limited administrator notices.
 */
using EvbeDex.ZallaLio.MailStore;
using Stats = EvbeDex.ZallaLio.MailStore.Stats;
using EvbeDex.ZallaLio.Mime;
using EvbeDex.ZallaLio.SmtpClient;
using System;
using TcpServerLib;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Runtime.InteropServices;
using System.Security.AccessControl;
using System.Security.Principal;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;

namespace EvbeDex.ZallaLio.RelayServer
{
    /// <summary>
    /// Singleton delivery engine. It loads spool header files into an in-memory set, moves each
    /// message through size, spam and virus checks, local delivery and remote delivery, and removes
    /// it once every recipient is finished. Get() is the only way to obtain it.
    /// </summary>
    public class DeliveryManager2
    {
        /// <summary>
        /// Windows API that writes the short 8.3 form of a path into the buffer. It is only called
        /// by the clamd and freshclam config writers, each with a 255-character StringBuilder whose
        /// capacity is passed as the buffer length.
        /// </summary>
        [DllImport("kernel32.dll", CharSet = CharSet.Auto)]
        public static extern int GetShortPathName([MarshalAs(UnmanagedType.LPTStr)] string path, [MarshalAs(UnmanagedType.LPTStr)] StringBuilder shortPath, int shortPathLength);

        /// <summary>
        /// Captured once when the class is first touched. Every later settings read goes through
        /// this same object.
        /// </summary>
        private static Mailman mailman = Mailman.Get();

        /// <summary>
        /// The single instance handed out by Get(); it stays null until the first call.
        /// </summary>
        private static DeliveryManager2 deliveryManager = null;
        /// <summary>
        /// Guards both deliveryDict and deliveryList. The two must always hold the same set of
        /// messages, so they are only changed together under this lock.
        /// </summary>
        private object deliveryLocker = new object();
        /// <summary>
        /// Keyed by SpoolMessage.GetHashKey of the spool path. A header file already in here is
        /// skipped on the next spool scan, so each message is loaded only once.
        /// </summary>
        private Dictionary<string, SpoolMessage> deliveryDict = new Dictionary<string, SpoolMessage>();
        /// <summary>
        /// Keeps load order for DeliverMessages. That method walks a snapshot of this list from the
        /// end, so the newest loaded messages are tried first in each pass.
        /// </summary>
        private List<SpoolMessage> deliveryList = new List<SpoolMessage>();
        /// <summary>
        /// Supplies spool locations: Path for scans and counts, NextPath for every new spool file
        /// this class writes (bounces, notices, auto-replies, alerts), and the lists of header and
        /// email files used by the loop and the daily cleanup.
        /// </summary>
        public SpoolManager spoolManager = new SpoolManager();
        /// <summary>
        /// Stop flag. Start and Stop write it, the loop tests it before each pass and sleep,
        /// DeliverMessages tests it between messages, and the loop's finally block clears it on any
        /// exit.
        /// </summary>
        private bool isRunning;
        /// <summary>
        /// Copied from settings in the constructor. The limits the queues actually use are pushed
        /// straight to spamCheckQueue and remoteDeliveryQueue on every pass in
        /// LoadOperationalSettings.
        /// </summary>
        private int maxThreads = 30;
        private int maxSpamThreads = 30;
        /// <summary>
        /// Delivery log in the configured log folder. Almost every method checks it for null before
        /// writing, so logging calls never throw for a missing log.
        /// </summary>
        private Log log;
        /// <summary>
        /// The thread running ProcessSpoolMessages. Start keeps the reference so it can abort a
        /// previous loop that is still alive before starting a new one.
        /// </summary>
        private Thread deliveryThread;

        /// <summary>
        /// Delay before each relay retry, indexed by RelayAttempts. The array length is the number
        /// of attempts allowed before a message is given up. LoadOperationalSettings replaces it
        /// whenever relayRetryTimes changes.
        /// </summary>
        private static TimeSpan[] retryOffsets = new TimeSpan[] { new TimeSpan(0, 10, 0), new TimeSpan(0, 10, 0), new TimeSpan(0, 20, 0), new TimeSpan(0, 60, 0) };
        /// <summary>
        /// Used as milliseconds against Environment.TickCount in ProcessMessage. It is reloaded
        /// from relayInterval on every pass and falls back to 5000 if loading settings fails.
        /// </summary>
        private int virusCheckDelay = 10;
        /// <summary>
        /// Ticks when the list digest processor next runs: first about one minute after start, then
        /// every ten minutes.
        /// </summary>
        private long nextListDigestProcessTime = Environment.TickCount + 60000;
        /// <summary>
        /// Messages still being written that were created before this moment are treated as
        /// abandoned and dropped. It is reset to "now minus two hours" on each pass.
        /// </summary>
        private DateTime writeTimeOut = DateTime.Now.Subtract(new TimeSpan(24, 0, 0));
        /// <summary>
        /// Digest processor shared by the automatic ten-minute cycle in the loop and by
        /// SendMailListDigest, which calls it directly for one list.
        /// </summary>
        private ListDigestProcessor listDigestProcessor;
        /// <summary>
        /// One detector for every message, so repeated auto-replies between the same sender and
        /// recipient are limited across messages, not just within one.
        /// </summary>
        private AutoResponseLoopDetector autoResponseLoopDetector;
        /// <summary>
        /// Starts at now, so the first StartClamD call runs freshclam straight away. After that,
        /// runs are spaced six hours apart.
        /// </summary>
        private DateTime nextFreshClam = DateTime.Now;
        private EvbeDex.Common.ThreadPool smallMessageThreadPool = new EvbeDex.Common.ThreadPool(10);
        /// <summary>
        /// Milliseconds. Recomputed every pass as deliveryCommandTimeout in seconds times 1000, for
        /// example 60 seconds becomes 60000, and copied to SmtpClientSession.timeout only when it
        /// differs.
        /// </summary>
        private int remoteDeliveryCommandTimeout = 60000;
        /// <summary>
        /// Last outbound binding accepted by LoadOperationalSettings; empty means no fixed local
        /// IP. Because it is compared with the setting each pass, the interface check only reruns
        /// when the setting changes.
        /// </summary>
        private string remoteDeliveryLocalBindingIP = "";
        /// <summary>
        /// Releases recorded by ThreadReleased and not yet subtracted; the ThreadCount getter folds
        /// them into threadCount on read.
        /// </summary>
        private int freedThreadCount;
        /// <summary>
        /// Same deferred-release count for spam-check threads, consumed by the ThreadSpamCount
        /// getter.
        /// </summary>
        private int freedSpamThreadCount;
        private int threadCount;
        private int threadSpamCount;
        /// <summary>
        /// clamd's MaxThreads value. It starts at 100, the same value StartClamD writes into a
        /// fresh clamd.conf, and LoadClamMaxThreadCount overwrites it from the config file.
        /// </summary>
        private int clamMaxThreadCount = 100;

        //Performance Counters
        private long deliveryCount;
        /// <summary>
        /// deliveryCount and localDeliveryCount are raised with plain increments in
        /// RecipientCompleted and LocalRecipientCompleted; deliveryCount counts both local and
        /// remote completions.
        /// </summary>
        private long localDeliveryCount;
        private long remoteDeliveryCount;
        private long spamLowMessageCount;
        private long spamMedMessageCount;
        private long spamHighMessageCount;
        private long outgoingSpamCount;
        /// <summary>
        /// The smtpOut counters change only through Interlocked.Add in the stat handlers wired to
        /// the remote delivery queue's events in the constructor.
        /// </summary>
        private long smtpOutBandwidth;
        private long smtpOutFailedConnections;
        private long smtpOutNewConnections;
        private long smtpOutTerminatedConnections;
        /// <summary>
        /// Per-priority counters hold priorities 1 to 10 in slots 0 to 9. Any other priority is
        /// simply not counted per priority.
        /// </summary>
        private long[] smtpOutBandwidthByPriority = new long[10];
        /// <summary>
        /// Raised under deliveryCountLockObj in IncrementRemoteDeliveryCounters, using the same
        /// priority 1 to 10 slot mapping as the bandwidth array.
        /// </summary>
        private long[] remoteDeliveryCountsByPriority = new long[10];
        private int clamActiveConnections;
        private long clamNewConnections;
        private long clamFailedConnections;

        /// <summary>
        /// Handles to the helper processes. StartSpamAssassin and StartClamD either start or adopt
        /// an existing process, UpdateClamD records the freshclam run, and RestartClamD kills clamd
        /// and freshclam through these handles.
        /// </summary>
        public Process spamAssassinProcess;
        public Process clamDProcess;
        public Process freshClamProcess;
        /// <summary>
        /// Set once LoadClamMaxThreadCount has read the config, even when its MaxThreads value did
        /// not parse. While the config file is missing it stays false, so the load is tried again
        /// on each pass and clamd's thread count is never rewritten.
        /// </summary>
        private bool clamMaxThreadCountLoaded = false;
        /// <summary>
        /// Static lock around the body of UpdateClamD, so two update runs never write
        /// freshclam.conf or read the definition files at the same time.
        /// </summary>
        private static object freshClamLockObj = new object();
        /// <summary>
        /// Static, so at most one freshclam update thread exists in the process, even if more than
        /// one manager were created.
        /// </summary>
        private static Thread ClamDUpdater = null;

        /// <summary>
        /// Selects the wording of the notice ForwardProhibited sends when a forward target is
        /// blacklisted.
        /// </summary>
        public enum ForwardType
        {
            Alias,
            DomainContentFilter,
            UserContentFilter,
            UserSetting
        }

        /// <summary>
        /// Archive subfolder state for one archive path. After 10000 copies a new random folder
        /// name is used, which keeps any single directory from growing without limit.
        /// </summary>
        private class ArchiveDir
        {
            /// <summary>
            /// Copies written into tempdir so far; Archive resets it to 0 when it passes 10000.
            /// </summary>
            public int count;
            /// <summary>
            /// The "n" format gives 32 hex digits with no hyphens, so each archive subfolder name
            /// is random and path-safe.
            /// </summary>
            public string tempdir = Guid.NewGuid().ToString("n");
        }

        private SpamCheckQueue spamCheckQueue;
        /// <summary>
        /// Remote attempts come back through RemoteDeliveryFinished; the other handlers wired to
        /// this queue feed bandwidth and connection counters, outgoing-spam stats and
        /// blocked-forward notices.
        /// </summary>
        private RemoteDeliveryQueue remoteDeliveryQueue;
        /// <summary>
        /// Keyed by archive root path, so every root, including per-domain rule paths, has its own
        /// rolling subfolder and copy count.
        /// </summary>
        private Dictionary<string, ArchiveDir> archiveDirDict = new Dictionary<string, ArchiveDir>();
        /// <summary>
        /// Raised with Interlocked each time a spam-monitor alert notice is written.
        /// </summary>
        private int internalSpamViolationCount;

        /// <summary>
        /// Priority is 1-based. Values outside 1 to 10 return 0 rather than throwing.
        /// </summary>
        public long GetSmtpOutBandwidthByPriority(int priority)
        {
            // Maps priority 1..10 onto slots 0..9. For example, priority 10 reads slot 9, while
            // priority 0 gives index -1 and priority 11 gives index 10, both returning 0.
            int index = priority - 1;
            if (index < 0 || index >= smtpOutBandwidthByPriority.Length)
                return 0;
            else
                return smtpOutBandwidthByPriority[index];
        }

        /// <summary>
        /// Same 1-based mapping and out-of-range rule as GetSmtpOutBandwidthByPriority, over the
        /// remote delivery counts.
        /// </summary>
        public long GetRemoteDeliveryCountByPriority(int priority)
        {
            int index = priority - 1;
            if (index < 0 || index >= remoteDeliveryCountsByPriority.Length)
                return 0;
            else
                return remoteDeliveryCountsByPriority[index];
        }

        public Log Log
        {
            get { return log; }
        }

        /// <summary>
        /// DeliverMessages and KillSessions both go through this copy, so they walk a fixed array
        /// while other code adds or removes tracked messages.
        /// </summary>
        public SpoolMessage[] SpoolMessages
        {
            get
            {
                SpoolMessage[] spoolMessages;
                lock (deliveryLocker)
                {
                    // Copy taken under the lock, so callers can iterate while other threads add or
                    // remove messages.
                    spoolMessages = this.deliveryList.ToArray();
                }
                return spoolMessages;
            }
        }

        public long DeliveryCount
        {
            get { return deliveryCount; }
        }

        public long LocalDeliveryCount
        {
            get { return localDeliveryCount; }
        }

        public long RemoteDeliveryCount
        {
            get { return remoteDeliveryCount; }
        }

        /// <summary>
        /// Read from a static counter on the spam-check session type rather than from a field of
        /// this instance.
        /// </summary>
        public long VirusCount
        {
            get { return SpamCheckQueueWorkSession.VirusCount; }
        }

        public long SpamLowMessageCount
        {
            get { return spamLowMessageCount; }
        }

        public long SpamMedMessageCount
        {
            get { return spamMedMessageCount; }
        }

        public long SpamHighMessageCount
        {
            get { return spamHighMessageCount; }
        }

        public long OutgoingSpamCount
        {
            get { return outgoingSpamCount; }
        }

        public int InternalSpamViolationCount
        {
            get { return internalSpamViolationCount; }
        }

        public long SmtpOutBandwidth
        {
            get { return smtpOutBandwidth; }
        }

        public long SmtpOutFailedConnections
        {
            get { return smtpOutFailedConnections; }
        }

        public long SmtpOutNewConnections
        {
            get { return smtpOutNewConnections; }
        }

        public long SmtpOutTerminatedConnections
        {
            get { return smtpOutTerminatedConnections; }
        }

        public int ClamActiveConnections
        {
            get { return clamActiveConnections; }
        }

        public long ClamNewConnections
        {
            get { return clamNewConnections; }
        }

        public long ClamFailedConnections
        {
            get { return clamFailedConnections; }
        }

        /// <summary>
        /// Public lock for threadCount and freedThreadCount; ThreadReleased takes it to record a
        /// release and the ThreadCount getter takes it to apply pending ones.
        /// </summary>
        public object threadCountLockObj = new object();
        /// <summary>
        /// Released threads are only counted in freedThreadCount; they are subtracted here when the
        /// count is read. The result is floored at 0 so an excess of releases cannot make it
        /// negative.
        /// </summary>
        public int ThreadCount
        {
            get
            {
                // The first check is made outside the lock. A release that lands after it is
                // picked up on the next read.
                if (this.freedThreadCount > 0)
                {
                    lock (threadCountLockObj)
                    {
                        this.threadCount -= this.freedThreadCount;
                        if (this.threadCount < 0)
                            this.threadCount = 0;
                        this.freedThreadCount = 0;
                    }
                }
                return this.threadCount;
            }
        }

        public object threadSpamCountLockObj = new object();
        /// <summary>
        /// Same deferred-release scheme as ThreadCount, for spam-check threads. For example,
        /// threadSpamCount 3 with 5 pending releases reads as 0, and the pending count is cleared.
        /// </summary>
        public int ThreadSpamCount
        {
            get
            {
                if (this.freedSpamThreadCount > 0)
                {
                    lock (threadSpamCountLockObj)
                    {
                        this.threadSpamCount -= this.freedSpamThreadCount;
                        if (this.threadSpamCount < 0)
                            this.threadSpamCount = 0;
                        this.freedSpamThreadCount = 0;
                    }
                }
                return this.threadSpamCount;
            }
        }

        public bool IsRunning
        {
            get { return isRunning; }
        }

        /// <summary>
        /// Private constructor; use Get(). It subscribes to new-message events and wires up the
        /// queue events. A failure while building the queues is swallowed, which leaves
        /// spamCheckQueue or remoteDeliveryQueue null.
        /// </summary>
        private DeliveryManager2()
        {
            // Created first because the queues built below receive this log.
            log = new Log(System.IO.Path.Combine(mailman.settings.logPath, "delivery.log"), mailman.settings.deliveryLogLevel);
            // These copies are not read again in the code shown; the queues get their limits
            // directly from settings below and on every pass.
            this.maxThreads = mailman.settings.maxRelayThreads;
            this.maxSpamThreads = mailman.settings.maxSpamThreads;
            listDigestProcessor = new ListDigestProcessor(log);
            autoResponseLoopDetector = new AutoResponseLoopDetector();
            // Every message raised by mailman is written straight into the spool by
            // mailman_newMessageEvent and then picked up by a later spool scan like any other
            // file.
            mailman.newMessageEvent += new NewMessageDelegate(mailman_newMessageEvent);

            // Maps the settings enum onto the DNS library's enum. An unknown value falls back to
            // bypassing the hosts file.
            switch (mailman.settings.dnsLookupType)
            {
                case DnsLookupOption.byPassHostFile:
                    EvbeDex.DNS.MXLookup.dnsLookupType = EvbeDex.DNS.DnsLookupOption.byPassHostFile;
                    break;
                case DnsLookupOption.mxOnly:
                    EvbeDex.DNS.MXLookup.dnsLookupType = EvbeDex.DNS.DnsLookupOption.mxOnly;
                    break;
                case DnsLookupOption.normal:
                    EvbeDex.DNS.MXLookup.dnsLookupType = EvbeDex.DNS.DnsLookupOption.normal;
                    break;
                case DnsLookupOption.preferIPv4:
                    EvbeDex.DNS.MXLookup.dnsLookupType = EvbeDex.DNS.DnsLookupOption.preferIPv4;
                    break;
                default:
                    EvbeDex.DNS.MXLookup.dnsLookupType = EvbeDex.DNS.DnsLookupOption.byPassHostFile;
                    break;
            }

            // All handlers are attached only after both queues are built. A throw from either
            // constructor skips the whole wiring, so no remote results or stats would arrive.
            try
            {
                // Both queues start with the configured thread limits; LoadOperationalSettings
                // refreshes the limits on each pass afterwards.
                spamCheckQueue = new SpamCheckQueue(mailman.settings.maxSpamThreads, this.log);
                remoteDeliveryQueue = new RemoteDeliveryQueue(mailman.settings.maxRelayThreads, this.log);
                // RemoteDeliveryFinished receives the per-recipient results of every remote
                // attempt and drives retries, completions and bounces.
                remoteDeliveryQueue.remoteDeliveryResultsEvent += new RemoteDeliveryResultsDelegate(RemoteDeliveryFinished);
                // Forwards blocked inside the remote queue come back here as alias forward notices
                // through deliverySession_forwardProhibitedEvent.
                remoteDeliveryQueue.forwardProhibitedEvent += new ForwardProhibitedDelegate(deliverySession_forwardProhibitedEvent);
                // Each outgoing message the queue blocks as spam raises this once, feeding
                // outgoingSpamCount and the sender's domain and user stats.
                remoteDeliveryQueue.outGoingSpamEvent += new OutgoingSpamCheckDelegate(ReportOutgoingSpam);
                remoteDeliveryQueue.reportBandwidthEvent += new DeliverySessionStatDelegate(deliverySession_reportBandwidthEvent);
                remoteDeliveryQueue.reportFailedConnectionsEvent += new DeliverySessionStatDelegate(deliverySession_reportFailedConnectionsEvent);
                remoteDeliveryQueue.reportNewConnectionsEvent += new DeliverySessionStatDelegate(deliverySession_reportNewConnectionsEvent);
                remoteDeliveryQueue.reportTerminatedConnectionEvent += new DeliverySessionStatDelegate(deliverySession_reportTerminatedConnectionEvent);
            }
            catch { }

            SetupSpamMonitors();
            // Lets the ClamD client ask this manager to restart clamd.
            EvbeDex.ZallaLio.MailStore.Spam1.ClamDClient.restartDelegate = RestartClamD;
        }

        /// <summary>
        /// Builds one monitor per internal-spam temp-block rule. ProcessMessage reads
        /// spamMonitors.Length, so this must run before any message is processed.
        /// </summary>
        public void SetupSpamMonitors()
        {
            // A configuration with no rules yields a zero-length array rather than null, which is
            // what ProcessMessage's Length check relies on. Each call replaces the previous
            // monitors, so earlier counts are dropped.
            spamMonitors = new SpamMonitor[mailman.settings.TempBlocking_InternalSpam.Length];
            for (int i = 0; i < mailman.settings.TempBlocking_InternalSpam.Length; i++)
            {
                // Threshold and watch period come from the rule. ProcessMessage feeds each monitor
                // the sender, size and remote recipient count of every new message.
                spamMonitors[i] = new SpamMonitor(mailman.settings.TempBlocking_InternalSpam[i].tempBlockConnectionThreshold,
                                                  mailman.settings.TempBlocking_InternalSpam[i].tempBlockWatchPeriod);
                spamMonitors[i].NotifyEmailAddress = mailman.settings.TempBlocking_InternalSpam[i].notifyEmail;
                // Every monitor reports to the same handler, which reads the notify address back
                // from the monitor passed as sender.
                spamMonitors[i].spamAlertEvent += new SpamAlertDelegate(spamMonitor_spamAlertEvent);
            }
        }

        /// <summary>
        /// isRunning is set before the thread starts, because the loop exits as soon as it sees
        /// false. The gateway watcher is started even when delivery was already running.
        /// </summary>
        public void Start()
        {
            if (!this.isRunning)
            {
                // Set before the thread is created, because ProcessSpoolMessages leaves its loop
                // as soon as it reads false.
                this.isRunning = true;

                // A thread left from an earlier Start/Stop cycle may still be sleeping. It is
                // aborted so two loops never run at once.
                if (deliveryThread != null && deliveryThread.IsAlive)
                    deliveryThread.Abort();
                // The thread runs ProcessSpoolMessages until the flag drops or an exception
                // escapes its per-pass handling.
                deliveryThread = new Thread(new ThreadStart(this.ProcessSpoolMessages));
                deliveryThread.Priority = ThreadPriority.Normal;
                deliveryThread.Name = "deliveryThread";
                deliveryThread.Start();
            }
            GatewayManager.gatewayWatcher.Start();
        }

        public void Stop()
        {
            // Only raises the stop flag. The loop ends after its current pass or sleep, up to
            // about 3 seconds later, and in-flight sessions keep running.
            this.isRunning = false;
            // Only the gateway watcher is stopped here directly; the delivery thread stops on its
            // own once it reads the cleared flag.
            GatewayManager.gatewayWatcher.Stop();
        }

        public void KillSessions()
        {
            // Works on the locked snapshot. Messages whose threads are aborted stay tracked and
            // are handled again by the loop.
            foreach (SpoolMessage spoolMessage in SpoolMessages)
            {
                if (spoolMessage.ProcessingThread != null && spoolMessage.ProcessingThread.IsAlive)
                    spoolMessage.ProcessingThread.Abort();
            }
        }

        public bool GetSpoolMessage(string fileName, string spoolName, out SpoolMessage spoolMessage)
        {
            // Must build the same key as LoadNewSpoolMessages does from the header path, or the
            // lookup misses.
            string id = SpoolMessage.GetHashKey(System.IO.Path.Combine(spoolName, fileName));
            // Assigned before the lock because an out parameter must be set on every return path,
            // including a miss.
            spoolMessage = null;

            lock (deliveryLocker)
            {
                // TryGetValue leaves null on a miss, so the null test below is the hit test.
                deliveryDict.TryGetValue(id, out spoolMessage);
                if (spoolMessage != null)
                    return true;
            }

            return false;
        }

        public void Kill(string fileName, string spoolName)
        {
            SpoolMessage spoolMessage = null;
            // Unknown names are ignored; no error is raised for a message that is not tracked.
            if (GetSpoolMessage(fileName, spoolName, out spoolMessage))
            {
                // Only flags the message. The loop removes it the next time ProcessMessage sees
                // it.
                spoolMessage.Kill = true;
            }
        }

        public void PushDelivery(string fileName, string spoolName)
        {
            SpoolMessage spoolMessage = null;
            if (GetSpoolMessage(fileName, spoolName, out spoolMessage))
            {
                // What ForceDelivery changes is kept inside SpoolMessage; this method only finds
                // the tracked message.
                spoolMessage.ForceDelivery();
            }
        }

        public void SetMessagePriority(string fileName, string spoolName, int priority)
        {
            SpoolMessage spoolMessage = null;
            if (GetSpoolMessage(fileName, spoolName, out spoolMessage))
            {
                // Changes the header-file priority of a tracked message; the in-memory Priority
                // chosen by SetPriority is a separate property.
                spoolMessage.HeaderFile.Priority = priority;
            }
        }

        /// <summary>
        /// Clears both the in-memory and the header-file retry state, so every queued message is
        /// eligible for relay on the next pass.
        /// </summary>
        public void ResetRetries()
        {
            // Held for the whole walk, so no message can be added or removed while its retry state
            // is being reset.
            lock(deliveryLocker)
            {
                foreach (SpoolMessage spoolMessage in this.deliveryList)
                {
                    // With RelayAttempts back at 0 each message gets the full retryOffsets
                    // schedule again, and DoRemoteDelivery treats its next attempt as a first
                    // attempt, rerunning the ham sampling and outgoing archive steps.
                    spoolMessage.RelayAttempts = 0;
                    spoolMessage.NextRelayAttempt = DateTime.Now;
                    // The header-file copy is reset too, so SetPriority no longer sees retries and
                    // the retry-based priority rules stop applying.
                    spoolMessage.HeaderFile.NextRetry = DateTime.Now;
                    spoolMessage.HeaderFile.Retrys = 0;
                }
            }
        }

        /// <summary>
        /// Sends a digest on demand. The label passed to RequestMailbox must match the one given to
        /// ReleaseAccess in finally, or the mailbox lock is never released.
        /// </summary>
        public void SendMailListDigest(string listAddress)
        {
            List list = null;
            MailboxManager listMailboxManager = null;
            // This label is the lock owner id for the mailbox request and its release in finally.
            string samurized_filepath = "Manual Digest Send";

            // An unknown list throws before any mailbox is requested, so the finally block has
            // nothing to release.
            if (!mailman.GetList(listAddress, out list))
                throw new Exception(String.Format("The mailing list {0} could not be found.", listAddress));

            try
            {
                // Asks for read-write access under the label above; the reply decides whether the
                // existing manager can be used as is.
                MailboxAccessReplyType mailboxAccessReplyType = mailman.RequestMailbox(listAddress, samurized_filepath, false, out listMailboxManager);
                // If write access is refused and no existing manager is found, a fresh manager is
                // built on the list directory and a digest folder is created.
                if (mailboxAccessReplyType != MailboxAccessReplyType.GrantedReadWrite && !mailman.GetMailboxManager(listAddress, out listMailboxManager))
                {
                    // The fallback manager is built on the list's own directory, and it is
                    // released in finally under the same label.
                    listMailboxManager = new MailboxManager(listAddress, list.directory);
                    listMailboxManager.CreateMailbox("digest");
                }

                // A null manager at this point means neither the request nor the fallback produced
                // one.
                if (listMailboxManager == null)
                    throw new Exception(String.Format("Failed to access the mailbox for {0}.", listAddress));

                if (listDigestProcessor != null)
                {
                    if (log != null)
                        log.Add(String.Format("Processing digest for the '{0}' mailing list", listAddress), LogLevels.Verbose);

                    // Processes the digest for just this list, outside the ten-minute automatic
                    // cycle.
                    listDigestProcessor.ProcessDigest(listAddress, list, listMailboxManager);
                }

            }
            finally
            {
                if (listMailboxManager != null)
                    listMailboxManager.ReleaseAccess(samurized_filepath);
            }
        }

        #region Delivery Stuff
        /// <summary>
        /// Duplicate keys are ignored, so loading the same header file twice is harmless.
        /// </summary>
        private void AddSpoolMessage(SpoolMessage spoolMessage)
        {
            string id;
            lock (deliveryLocker)
            {
                // Must give the same key as SpoolMessage.GetHashKey(path) used by
                // LoadNewSpoolMessages and GetSpoolMessage, or one file could be tracked under two
                // keys.
                id = spoolMessage.GetHashKey();
                if (deliveryDict.ContainsKey(id))
                {
                    return;
                }

                // Dictionary and list change together inside the same lock, so their contents
                // never differ.
                deliveryDict.Add(id, spoolMessage);
                deliveryList.Add(spoolMessage);
            }
        }

        /// <summary>
        /// Bounces a quarantined virus to the sender, if settings allow it, and then deletes the
        /// quarantined copy. The copy is matched by the spool message file name.
        /// </summary>
        private void HandleVirus(SpoolMessage spoolMessage)
        {
            // With no virus scanner configured there is no quarantine to look in.
            if (mailman.settings.virusScanner == VirusScannerType.none)
                return;

            // A missing quarantine folder means nothing was quarantined; the method returns
            // without touching the spool message.
            if (!Directory.Exists(mailman.settings.virusQuarentineDirectory))
                return;

            string fileName = Path.GetFileName(spoolMessage.MessageFilePath);
            string filePath = Path.Combine(mailman.settings.virusQuarentineDirectory, fileName);
            if (!File.Exists(filePath))
                return;

            // The bounceSender action and IsBounceAllowed must both agree before a virus bounce is
            // written to the next spool path.
            if (mailman.settings.virusAction == VirusActionOption.bounceSender && IsBounceAllowed(spoolMessage))
            {
                Bouncer.BounceVirus(spoolManager.NextPath, spoolMessage, filePath);
            }

            // Runs whether or not a bounce was sent, so the quarantined copy never outlives its
            // spool message through this path.
            File.Delete(filePath);
        }

        /// <summary>
        /// Order matters. The log and virus handling come first, then the files are deleted, and
        /// only then is the entry dropped from memory. If deletion fails and the header still
        /// exists, the method returns early and the entry stays, so the next pass retries the
        /// removal.
        /// </summary>
        private void RemoveSpoolMessage(SpoolMessage spoolMessage)
        {
            // Errors in logging or virus handling are swallowed, so they never stop the file
            // deletion that follows.
            try
            {
                if (log != null)
                    log.Add(string.Format("[{3}] Delivery finished for {0} at {1}\t[id:{2}]", spoolMessage.HeaderFile.ReturnPath,
                                                                  System.DateTime.Now.ToLongTimeString(),
                                                                  spoolMessage.FileName,
                                                                  spoolMessage.ID), LogLevels.Optional);

                HandleVirus(spoolMessage);
            }
            catch { }

            try
            {
                // The header goes first. Once it is gone the spool scan can no longer load the
                // message, and if deleting the .eml then fails the catch sees no header, skips the
                // early return and still drops the entry from memory.
                if (File.Exists(spoolMessage.HeaderFilePath))
                    File.Delete(spoolMessage.HeaderFilePath);
                if (File.Exists(spoolMessage.MessageFilePath))
                    File.Delete(spoolMessage.MessageFilePath);
            }
            catch (Exception ex)
            {
                // if the HDR file is gone we don't want to keep trying to delete twice.  
                // errors can occur if another thread is already deleting or if a virus was quarenteened.

                if (File.Exists(spoolMessage.HeaderFilePath))
                    return;

                // Reached only when deletion failed and the header is already gone; the entry is
                // still removed below.
                if (log != null)
                    log.Add(string.Format("[{2}] {0}\r\n{1}", ex.Message, ex.StackTrace, spoolMessage.ID), LogLevels.Basic);
            }

            try
            {
                lock (deliveryLocker)
                {
                    // Removing an absent key or item is a no-op for both collections, so calling
                    // this twice for the same message does not throw.
                    deliveryDict.Remove(spoolMessage.GetHashKey());
                    deliveryList.Remove(spoolMessage);
                }
            }
            catch (Exception ex)
            {

                if (log != null)
                    log.Add(string.Format("[{2}] {0}\r\n{1}", ex.Message, ex.StackTrace, spoolMessage.ID), LogLevels.Basic);
            }
        }

        /// <summary>
        /// Main loop, run on deliveryThread. Each pass reloads settings, cleans the spool once a
        /// day, loads new header files and pushes every message one step further. An exception in a
        /// pass is logged and the loop carries on after the 3-second sleep.
        /// </summary>
        public void ProcessSpoolMessages()
        {
            // Logged once per thread start, before the first pass.
            if (log != null)
                log.Add(String.Format("Delivery server started at {0}",
                                                DateTime.Now), LogLevels.Optional);
            try
            {
                // The flag is checked once per pass; DeliverMessages also checks it between
                // messages, so a stop takes effect mid-pass.
                while (isRunning)
                {
                    try
                    {
                        // Settings come first so the retry schedule, virus delay, write timeout
                        // and thread limits used later in this pass are current.
                        LoadOperationalSettings();

                        // Returns at once except on the first pass of a new day of the month.
                        CleanSpoolDirectory();

                        // Loading happens before the delivery walk, so a message found in this
                        // scan is processed in the same pass. A throw while loading skips
                        // DeliverMessages for this pass.
                        LoadNewSpoolMessages();
                        DeliverMessages();

                        // TickCount wraps after about 24.9 days and then goes negative. Around
                        // that wrap this comparison can stay false until the count catches up
                        // again.
                        if (Environment.TickCount > nextListDigestProcessTime)
                        {
                            // A digest run still in progress is not started twice; the next check
                            // is scheduled either way.
                            if (!listDigestProcessor.IsRunning)
                                listDigestProcessor.Run();

                            // Check again in ten minutes
                            nextListDigestProcessTime = Environment.TickCount + 600000;
                        }
                    }
                    catch (Exception ex)
                    {
                        if (log != null)
                            log.Add(String.Format("Exception: {0}\r\n{1}", ex.Message, ex.StackTrace), LogLevels.Basic);
                    }

                    // The sleep is skipped after a stop, so the thread ends without waiting
                    // another 3 seconds.
                    if (isRunning)
                        Thread.Sleep(3000);
                }
            }
            catch (Exception ex)
            {
                // Reached only when something escapes the per-pass catch, such as a thread abort,
                // which .NET re-raises at the end of every catch block.
                if (log != null)
                    log.Add(string.Format("Forced Exit Exception: {0}\r\n{1}", ex.Message, ex.StackTrace), LogLevels.Basic);
            }
            finally
            {
                // Keeps IsRunning accurate after any kind of exit, so a later Start creates a new
                // thread.
                isRunning = false;

                if (log != null)
                    log.Add(String.Format("Relay server stopped at {0}",
                                                    System.DateTime.Now), LogLevels.Optional);
            }
        }

        /// <summary>
        /// Cached header-file count, refreshed by GetMessageCount(true) and overwritten on every
        /// LoadNewSpoolMessages scan.
        /// </summary>
        private int messageCount;
        /// <summary>
        /// With reload false this returns the value cached by the last reload or by
        /// LoadNewSpoolMessages. Only the spool root and its SubSpool* folders are counted.
        /// </summary>
        public int GetMessageCount(bool reload)
        {
            // A reload counts the spool root's .hdr files plus those in each SubSpool* folder;
            // without it the cached value is returned unchanged.
            if (reload)
            {
                messageCount = 0;
                string[] mailFiles = Directory.GetFiles(spoolManager.Path, "*.hdr");
                messageCount += mailFiles.Length;
                // Only one level of SubSpool* folders is searched; the search is not recursive.
                string[] spoolPaths = Directory.GetDirectories(spoolManager.Path, "SubSpool*");
                foreach (string spoolPath in spoolPaths)
                {
                    mailFiles = Directory.GetFiles(spoolPath, "*.hdr");
                    messageCount += mailFiles.Length;
                }
            }

            return messageCount;
        }

        /// <summary>
        /// Cached count of .hdr files in the spool's proc folder, refreshed here and on every spool
        /// scan when the proc folder is in use.
        /// </summary>
        private int decludeMessageCount;
        public int GetDecludeMessageCount(bool reload)
        {
            // The proc folder is only used when declude checking or the proc folder option is on;
            // otherwise the count is always 0.
            if (!mailman.settings.spamCheckDecludeEnabled && !mailman.settings.useProcFolder)
                return 0;

            if (reload)
            {
                try
                {
                    // A missing proc folder makes GetFiles throw; the catch keeps the previous
                    // cached value instead of resetting it.
                    string procPath = System.IO.Path.Combine(spoolManager.Path, "proc");
                    string[] mailFiles = Directory.GetFiles(procPath, "*.hdr");
                    decludeMessageCount = mailFiles.Length;
                }
                catch { }
            }

            return decludeMessageCount;
        }

        private long lastLoadTime = Environment.TickCount;
        /// <summary>
        /// Adds every header file not already tracked. Loading stops once more than 50000 messages
        /// are in memory, and the rest are picked up on later passes as earlier ones finish.
        /// </summary>
        private void LoadNewSpoolMessages()
        {
            // Records the tick count at the start of every scan.
            lastLoadTime = Environment.TickCount;

            SpoolMessage spoolMessage;
            // Full header paths. Each is keyed with the same static GetHashKey that
            // AddSpoolMessage's instance key must agree with.
            string[] files = spoolManager.HeaderFiles();
            // Counts every header found, including ones already tracked and ones beyond the load
            // cap, so it can exceed the tracked count.
            this.messageCount = files.Length;
            foreach (string file in files)
            {
                string id = SpoolMessage.GetHashKey(file);

                // The lock is taken per file rather than around the whole scan, so readers such as
                // SpoolMessages are not blocked for a full directory walk.
                lock (deliveryLocker)
                {
                    // AddSpoolMessage takes deliveryLocker again on this same thread. C# locks are
                    // reentrant for the owning thread, so the nested take does not block.
                    if (!deliveryDict.ContainsKey(id))
                    {
                        // Constructing reads the header file. A throw here ends the scan for this
                        // pass, is logged by the loop's per-pass catch, and the file is tried
                        // again on the next scan.
                        spoolMessage = new SpoolMessage(file);
                        if (spoolMessage != null)
                        {
                            if (log != null)
                                log.Add(string.Format("[{2}] Delivery started for {0} at {1}", spoolMessage.HeaderFile.ReturnPath,
                                                                              System.DateTime.Now.ToLongTimeString(),
                                                                              spoolMessage.ID), LogLevels.Optional);
                            AddSpoolMessage(spoolMessage);
                        }

                        // The cap is tested only after a new message is added, so while the set is
                        // over 50000 each pass still loads one untracked file before stopping.
                        if (deliveryList.Count > 50000)
                            break;
                    }
                }
            }

            // Same proc-folder count as GetDecludeMessageCount, refreshed here on each scan when
            // the proc folder is in use.
            if (mailman.settings.spamCheckDecludeEnabled || mailman.settings.useProcFolder)
            {
                try
                {
                    string procPath = System.IO.Path.Combine(spoolManager.Path, "proc");
                    if (Directory.Exists(procPath))
                    {
                        string[] mailFiles = Directory.GetFiles(procPath, "*.hdr");
                        decludeMessageCount = mailFiles.Length;
                    }
                }
                catch { }
            }
        }

        /// <summary>
        /// Any exception while processing counts as a failed relay attempt. For example, with four
        /// offsets the fourth failure removes the message. A message whose files have vanished is
        /// removed right away.
        /// </summary>
        private void DeliverMessages()
        {
            // Iterating a copy lets ProcessMessage remove messages from the live collections
            // during the walk without breaking the loop.
            SpoolMessage[] spoolMessages = SpoolMessages;
            SpoolMessage spoolMessage = null;
            string t_spoolMessageID = "";

            for (int i = spoolMessages.Length - 1; i >= 0; i--)
            {
                // Stop takes effect between messages, not only between passes.
                if (!isRunning)
                    return;

                spoolMessage = spoolMessages[i];
                try
                {
                    t_spoolMessageID = spoolMessage.ID;
                    ProcessMessage(spoolMessage);
                }
                catch (Exception ex)
                {
                    if (log != null)
                        log.Add(string.Format("[{2}] Exception: {0}\r\n{1}", ex.Message, ex.StackTrace, t_spoolMessageID), LogLevels.Basic);

                    // The pre-increment means the first failure schedules retryOffsets[1], not
                    // [0].
                    if (++spoolMessage.RelayAttempts < retryOffsets.Length)
                        spoolMessage.NextRelayAttempt = DateTime.Now + retryOffsets[spoolMessage.RelayAttempts];
                    else
                        RemoveSpoolMessage(spoolMessage);

                    // A message whose .eml or .hdr has vanished is dropped at once, whatever its
                    // retry count.
                    if (!File.Exists(spoolMessage.MessageFilePath) || !File.Exists(spoolMessage.HeaderFilePath))
                        RemoveSpoolMessage(spoolMessage);
                }
            }
        }
        #endregion Delivery Stuff

        #region Process Message
        /// <summary>
        /// State machine for one message. It is called on every pass and returns early whenever the
        /// message is busy in a queue, writing, throttled or waiting out its delay. The order is:
        /// Initial, then Delay, then SpamCheck, then LocalDelivery, then RemoteDelivery.
        /// </summary>
        private void ProcessMessage(SpoolMessage spoolMessage)
        {
            // Killed, failed and finished messages are removed before any other check, so a kill
            // request wins even over a busy queue state.
            if (spoolMessage.Kill || spoolMessage.Failed || spoolMessage.IsFinished)
            {
                RemoveSpoolMessage(spoolMessage);
                return;
            }

            // A message still being written but created before writeTimeOut (about two hours ago)
            // is taken as abandoned and dropped.
            if (spoolMessage.IsWriting && writeTimeOut > spoolMessage.CreationDate)
            {
                RemoveSpoolMessage(spoolMessage);
                return;
            }

            // Messages still being written, waiting in either queue, or throttled are left alone
            // this pass and looked at again on the next one.
            if (spoolMessage.IsWriting ||
                spoolMessage.DeliveryStatus == DeliveryStatus.SpamCheckProcessing ||
                spoolMessage.DeliveryStatus == DeliveryStatus.RemoteDeliveryProcessing ||
                spoolMessage.IsThrottled)
            {
                return;
            }

            // Runs once per message. A size violation bounces every recipient, but the message
            // still goes on through the pipeline. Spam monitors count each sender's volume.
            if (spoolMessage.DeliveryStatus == DeliveryStatus.Writing)
            {
                // Check for size limitations exceeded
                if (ViolatesSizeLimit(spoolMessage))
                {
                    // Local and remote recipients are gathered into one list so a single
                    // size-limit bounce covers all of them.
                    List<Recipient> recipients = new List<Recipient>();
                    foreach (LocalRecipient localRecipient in spoolMessage.LocalRecipients)
                    {
                        recipients.Add(localRecipient);
                    }
                    foreach (RemoteRecipient remoteRecipient in spoolMessage.RemoteRecipients)
                    {
                        recipients.Add(remoteRecipient);
                    }
                    // The list overload completes every recipient through RecipientCompleted with
                    // RecipientType.Remote, whether the recipient is local or remote.
                    Bounce(spoolMessage, recipients, BounceReason.SizeLimitExceeded);
                }

                // Track for DOS attack - Internal Spam blocking system
                if (spamMonitors.Length > 0)
                {
                    foreach (SpamMonitor spamMonitor in spamMonitors)
                        spamMonitor.Add(spoolMessage.HeaderFile.ReturnPath, (int)spoolMessage.Size, spoolMessage.RemoteRecipients.Count);
                }

                // Do not do anything with message for some time to let virus scanner finish
                spoolMessage.DeliveryStatus = DeliveryStatus.Delay;
                // Delay is an absolute TickCount value. For example, with an interval of 5000 ms
                // the message waits about 4.9 seconds before its spam check.
                spoolMessage.Delay = Environment.TickCount + virusCheckDelay - 100;
            }

            if (spoolMessage.DeliveryStatus == DeliveryStatus.Delay)
            {
                // Delay is an absolute TickCount value, so the wait is measured against the
                // current tick count in milliseconds.
                if (spoolMessage.Delay > Environment.TickCount)
                    return;

                // Priority is set before queueing, so the spam and remote queues see the right
                // value.
                spoolMessage.DeliveryStatus = DeliveryStatus.SpamCheck;
            }

            // SetPriority runs on each pass that reaches this point until SpoolMessage reports the
            // priority as determined.
            if (!spoolMessage.PriorityDetermined)
            {
                SetPriority(spoolMessage);
            }

            if (spoolMessage.DeliveryStatus == DeliveryStatus.SpamCheck)
            {
                spoolMessage.DeliveryStatus = DeliveryStatus.SpamCheckProcessing;
                // The spam queue moves the status on from SpamCheckProcessing when it finishes.
                // Until then, the guard above makes this message a no-op on every pass.
                spamCheckQueue.AddMessage(spoolMessage);
                return;
            }

            if (spoolMessage.DeliveryStatus == DeliveryStatus.LocalDelivery)
            {
                // A message is still in LocalDelivery here only when DoLocalDelivery threw before
                // the status moved on. If the .eml is gone by now there is nothing to deliver, so
                // it is dropped.
                if (!File.Exists(spoolMessage.MessageFilePath))
                {
                    RemoveSpoolMessage(spoolMessage);
                    return;
                }
            }

            if (spoolMessage.DeliverToPostmaster)
            {
                // DeliverToPostmaster marks the postmaster copy as done in its finally block, even
                // when delivery failed.
                DeliverToPostmaster(spoolMessage);
            }

            // Local delivery finishes before the remote check below, so forward recipients added
            // during it can be relayed in the same pass.
            if (spoolMessage.LocalRecipients.Count > 0)
            {
                // The status is set before archiving and delivery, so if DoLocalDelivery throws
                // the next pass takes the LocalDelivery file check above.
                spoolMessage.DeliveryStatus = DeliveryStatus.LocalDelivery;

                // The "all" archive tag stops the outgoing branch below from copying the same
                // message a second time.
                if (mailman.settings.archiveAllIncomingMessages && !spoolMessage.IsArchived("all"))
                {
                    Archive(spoolMessage, mailman.settings.archivePath, "all");
                }

                // Recipients left uncompleted after a mailbox lock keep LocalRecipients non-empty,
                // so the next pass comes back through this branch for them.
                DoLocalDelivery(spoolMessage);
                // Moved on even when some local recipients are still pending; the branch above is
                // chosen by recipient count, not by status.
                spoolMessage.DeliveryStatus = DeliveryStatus.RemoteDelivery;
            }

            // OK, if we have some recipients and it is after a delay take them
            if (spoolMessage.RemoteRecipients.Count > 0 && DateTime.Now > spoolMessage.NextRelayAttempt)
            {
                // Entered only after NextRelayAttempt has passed, so retries wait out the offset
                // set by RemoteDeliveryFinished or by DeliverMessages on an exception.
                spoolMessage.DeliveryStatus = DeliveryStatus.RemoteDelivery;

                // Outgoing archiving shares the "all" tag with incoming archiving, so a message
                // with both local and remote recipients is copied once.
                if (mailman.settings.archiveAllOutgoingMessages && !spoolMessage.IsArchived("all"))
                {
                    Archive(spoolMessage, mailman.settings.archivePath, "all");
                }

                // A message that became throttled during local delivery stops here with
                // RemoteDelivery status and waits for a later pass.
                if (spoolMessage.IsThrottled)
                {
                    return;
                }

                if (spoolMessage.RemoteRecipients.Count > 0)
                {
                    // Set before queueing so the guard near the top skips the message on every
                    // pass while the remote queue holds it.
                    spoolMessage.DeliveryStatus = DeliveryStatus.RemoteDeliveryProcessing;
                    DoRemoteDelivery(spoolMessage);
                    return;
                }
            }

            // Reached when local delivery completed every recipient and nothing remote is due;
            // finished messages are removed in the same pass.
            if (spoolMessage.IsFinished)
            {
                RemoveSpoolMessage(spoolMessage);
            }
        }

        #region Priority
        /// <summary>
        /// Priority falls back to 5 in every path that sets nothing else, including exceptions.
        /// Overrides are checked in this order: user override, retry count, message type, size,
        /// then the domain default. Only authenticated mail on an enterprise install gets anything
        /// but 5.
        /// </summary>
        private void SetPriority(SpoolMessage spoolMessage)
        {
            // Any exception inside the rules is logged and falls through to the default of 5 at
            // the end.
            try
            {
                if (!mailman.IsEnterprise || !spoolMessage.HeaderFile.IsAuthenticated)
                {
                    spoolMessage.Priority = 5;
                    return;
                }

                string authenticatedUserAddress = "";
                // The address comes back even when it is not local; the override lookup below uses
                // it either way.
                bool userIsLocal = GetLocalAuthenticatedSenderAddress(spoolMessage, out authenticatedUserAddress);

                // Overrides apply to any authenticated sender, local or not, because this check
                // comes before the locality test.
                if (TrySetPriorityByUserOverride(spoolMessage, authenticatedUserAddress))
                {
                    return;
                }

                if (!userIsLocal)
                {
                    spoolMessage.Priority = 5;
                    return;
                }

                Domain domain = null;
                string domainName = EvbeDex.Common.Parser.StripDomain(authenticatedUserAddress);
                // An empty domain part or an unknown domain gives the default of 5.
                if (domainName.Length == 0 || !mailman.GetDomain(domainName, out domain))
                {
                    spoolMessage.Priority = 5;
                    return;
                }

                if (TrySetPriorityByRetryAttempt(spoolMessage, domain))
                {
                    return;
                }

                if (TrySetPriorityByMessageType(spoolMessage, domain))
                {
                    return;
                }

                if (TrySetPriorityByMessageSize(spoolMessage, domain))
                {
                    return;
                }

                // Used only when no retry, type or size rule matched and the domain has its own
                // default enabled.
                if (domain.settings.messagePriorityEnabled)
                {
                    spoolMessage.Priority = domain.settings.messagePriority;
                    return;
                }
            }
            catch (Exception ex)
            {
                if (log != null)
                    log.Add(string.Format("[{0}] Exception: {1}", spoolMessage.ID, ex.Message), LogLevels.Basic);
            }
            // Reached when no rule set a value, including after a caught exception.
            spoolMessage.Priority = 5;
        }

        private bool GetLocalAuthenticatedSenderAddress(SpoolMessage spoolMessage, out string authenticatedSenderAddress)
        {
            authenticatedSenderAddress = "";

            if (spoolMessage.HeaderFile.IsAuthenticated)
            {
                // Trimmed so surrounding spaces do not break the bypass match or the local-address
                // lookup.
                authenticatedSenderAddress = spoolMessage.HeaderFile.AuthenticatedUser.Trim();

                // The "bypass" user marks mail that was injected by the system. The return path
                // stands in as the sender.
                if (authenticatedSenderAddress.ToLowerInvariant() == "bypass")
                    authenticatedSenderAddress = spoolMessage.HeaderFile.ReturnPath;

                // True only when the chosen address is local.
                return mailman.IsLocalAddress(authenticatedSenderAddress);
            }

            return false;
        }

        private bool TrySetPriorityByUserOverride(SpoolMessage spoolMessage, string authenticatedUserAddress)
        {
            if (spoolMessage.HeaderFile.IsAuthenticated)
            {
                // A null result means no override exists for this address and the other rules are
                // tried.
                PriorityOverride priorityOverride = mailman.PriorityOverrides.GetPriorityOverride(authenticatedUserAddress);
                if (priorityOverride != null)
                {
                    spoolMessage.Priority = priorityOverride.priority;
                    return true;
                }
            }

            return false;
        }

        private bool TrySetPriorityByRetryAttempt(SpoolMessage spoolMessage, Domain domain)
        {
            // A first retry gets FirstRetryPriority. Two or more retries get SecondRetryPriority
            // if it is enabled, and otherwise fall back to the first-retry value.
            if (spoolMessage.HeaderFile.Retrys > 0)
            {
                // For example, with Retrys 3 and the second-retry rule disabled, the first-retry
                // priority is used if enabled; with neither enabled the message falls through to
                // the type rule.
                if (spoolMessage.HeaderFile.Retrys > 1 && domain.settings.messagePriority_SecondRetryPriorityEnabled)
                {
                    spoolMessage.Priority = domain.settings.messagePriority_SecondRetryPriority;
                    return true;
                }
                else if (domain.settings.messagePriority_FirstRetryPriorityEnabled)
                {
                    spoolMessage.Priority = domain.settings.messagePriority_FirstRetryPriority;
                    return true;
                }
            }

            return false;
        }

        private bool TrySetPriorityByMessageType(SpoolMessage spoolMessage, Domain domain)
        {
            // Only these four types have their own priority settings; every other type falls
            // through to the size rule.
            switch (spoolMessage.HeaderFile.MessageType)
            {
                case SpoolMessageType.AutoResponse:
                    if (domain.settings.messagePriority_AutoResponderPriorityEnabled)
                    {
                        spoolMessage.Priority = domain.settings.messagePriority_AutoResponderPriority;
                        return true;
                    }
                    break;
                case SpoolMessageType.EmailReport:
                    if (domain.settings.messagePriority_EmailReportPriorityEnabled)
                    {
                        spoolMessage.Priority = domain.settings.messagePriority_EmailReportPriority;
                        return true;
                    }
                    break;
                case SpoolMessageType.EventEmail:
                    if (domain.settings.messagePriority_EventEmailPriorityEnabled)
                    {
                        spoolMessage.Priority = domain.settings.messagePriority_EventEmailPriority;
                        return true;
                    }
                    break;
                case SpoolMessageType.MailingList:
                    if (domain.settings.messagePriority_MailingListPriorityEnabled)
                    {
                        spoolMessage.Priority = domain.settings.messagePriority_MailingListPriority;
                        return true;
                    }
                    break;
                default:
                    break;
            }

            return false;
        }

        private bool TrySetPriorityByMessageSize(SpoolMessage spoolMessage, Domain domain)
        {
            // A disabled size rule falls through to the domain default.
            if (domain.settings.messagePriority_SizeThresholdEnabled)
            {
                // Integer division in MiB. For example, 3,500,000 bytes gives 3, so a threshold of
                // 3 matches and a 2.9 MB message does not.
                int messageSizeInMBs = (int)(spoolMessage.Size / 1048576);
                if (messageSizeInMBs >= domain.settings.messagePriority_SizeThreshold)
                {
                    spoolMessage.Priority = domain.settings.messagePriority_SizeThresholdPriority;
                    return true;
                }
            }

            return false;
        }
        #endregion Priority

        /// <summary>
        /// Copies the message into archivePath\yyyy-MM-dd\&lt;tempdir&gt;\&lt;guid&gt;.eml and tags
        /// it with archiveName, so later IsArchived checks skip it. Failures are only logged. The
        /// dictionary is not locked, so calls are expected from one thread at a time.
        /// </summary>
        private void Archive(SpoolMessage spoolMessage, string archivePath, string archiveName)
        {
            try
            {
                ArchiveDir archiveDir = null;

                // A missing entry leaves archiveDir null, which is the cue to create one for this
                // root.
                archiveDirDict.TryGetValue(archivePath, out archiveDir);
                if (archiveDir == null)
                {
                    archiveDir = new ArchiveDir();
                }
                // The count is raised before the rollover check, so copies 1 to 10000 share the
                // first folder and the 10001st copy is the first one placed in a new folder.
                archiveDir.count++;
                if (archiveDir.count > 10000)
                {
                    archiveDir.count = 0;
                    archiveDir.tempdir = Guid.NewGuid().ToString("n");
                }
                // Stores a new entry; for an existing entry it reassigns the same object.
                archiveDirDict[archivePath] = archiveDir;


                // The date folder sits above the rolling subfolder, so a new day starts a new tree
                // while the copy count carries over from the previous day.
                string dateDir = DateTime.Now.ToString("yyyy-MM-dd");

                string directory = System.IO.Path.Combine(System.IO.Path.Combine(archivePath, dateDir),
                                                          archiveDir.tempdir);

                // The name is a GUID without hyphens, so copies of the same message never collide
                // by name.
                string filename = Guid.NewGuid().ToString().Replace("-", "") + ".eml";

                if (!Directory.Exists(directory))
                    Directory.CreateDirectory(directory);

                string newPath = System.IO.Path.Combine(directory, filename);

                // Overwrite is off. Any failure goes to the catch before AddArchive, so the tag is
                // not set and the copy is tried again the next time the same archive step runs.
                File.Copy(spoolMessage.MessageFilePath, newPath, false);
                spoolMessage.AddArchive(archiveName);
            }
            catch (Exception e)
            {
                if (log != null)
                    log.Add(e.Message + "\r\n" + e.StackTrace, LogLevels.Basic);
            }
        }

        #endregion

        #region Local Delivery
        /// <summary>
        /// Delivers to each local recipient in turn. A failure for one recipient is logged and does
        /// not stop the others. Filter bounces are gathered and sent as a single bounce at the end.
        /// </summary>
        private void DoLocalDelivery(SpoolMessage spoolMessage)
        {
            // Recipients rejected by a Bounce filter action are gathered here and bounced together
            // after the loop.
            List<Recipient> bounceList = new List<Recipient>();
            LocalRecipient localRecipient;

            if (spoolMessage.LocalRecipients.Count == 0)
                return;

            // IsBounceAllowed is evaluated at most once per message and the answer is reused for
            // every recipient.
            bool isBounceChecked = false;
            bool isBounceAllowed = true;
            // Copy references of the collection so a deletion won't interrupt the iteration.
            LocalRecipient[] localRecipients = new LocalRecipient[spoolMessage.LocalRecipients.Count];
            for (int i = 0; i < spoolMessage.LocalRecipients.Count; i++)
            {
                localRecipients[i] = (LocalRecipient)spoolMessage.LocalRecipients[i];
            }

            for (int j = 0; j < localRecipients.Length; j++)
            {
                try
                {
                    // Each recipient is handled inside its own try, so a failure stops only that
                    // recipient.
                    localRecipient = localRecipients[j];
                    if (log != null)
                        log.Add(String.Format("[{0}] Starting local delivery to {1}", spoolMessage.ID, localRecipient.RecipientAddress), LogLevels.Verbose);


                    // Size-limit checks are skipped for messages carrying
                    // X-SmarterMail-SizeLimitExceeded. Those are the over-limit notices
                    // themselves, which must still reach a full mailbox.
                    if (localRecipient.User != null &&
                        localRecipient.Domain != null &&
                        localRecipient.MailboxManager != null &&
                        spoolMessage.Message.Header["X-SmarterMail-SizeLimitExceeded"].Trim().Length == 0)
                    {
                        // Archive rules are checked per recipient, but IsArchived is keyed by the
                        // rule's domain, so each domain's rule copies the message at most once.
                        MessageArchiveRule rule;

                        // Check for a message archive rule
                        rule = GetMessageArchiveRule(localRecipient.DomainName);
                        // The incoming rule is looked up by the recipient's domain, or by the
                        // domain behind it if that name is an alias.
                        if (rule != null && rule.incoming && !spoolMessage.IsArchived(rule.domain))
                        {
                            Archive(spoolMessage, rule.archivePath, rule.domain);
                        }

                        // The outgoing rule is looked up by the authenticated sender's domain, so
                        // mail that stays local is archived for the sending domain too.
                        rule = GetMessageArchiveRule(spoolMessage.HeaderFile.AuthenticatedUserDomain);
                        if (rule != null && rule.outgoing && !spoolMessage.IsArchived(rule.domain))
                        {
                            Archive(spoolMessage, rule.archivePath, rule.domain);
                        }

                        // The mailbox limit is in MB and the domain limit is compared in KB. For
                        // example, a 2,097,152-byte mailbox with a 2 MB limit is already full.
                        if (localRecipient.User.maxMailboxSize > 0 && localRecipient.MailboxManager.Size / 1048576 >= localRecipient.User.maxMailboxSize)
                        {
                            // Catch-all descendants get no bounce unless system responses to
                            // catch-all mail are allowed; the notice and the completion happen
                            // either way.
                            if (!localRecipient.irs.catchAllDescendant || mailman.settings.allowSystemResponsesToCatchallMessages)
                                Bounce(spoolMessage, localRecipient, BounceReason.MailboxSizeLimitExceeded);

                            // Sends a notice to the user and domain admin, limited to once a week
                            // per mailbox inside UserSizeLimitExceeded.
                            UserSizeLimitExceeded(localRecipient.RecipientAddress);
                            // Completed directly on the spool message, without the counters,
                            // events and log line of LocalRecipientCompleted.
                            spoolMessage.RecipientCompleted(localRecipient);
                            continue;
                        }

                        // Domain.Size is divided by 1024 before the compare, so maxSize is taken
                        // as KB here. For example, maxSize 1048576 and a 1073741824-byte domain
                        // give 1048576, which counts as full.
                        if (localRecipient.Domain.settings.maxSize > 0 && localRecipient.Domain.Size / 1024 >= localRecipient.Domain.settings.maxSize)
                        {
                            if (!localRecipient.irs.catchAllDescendant || mailman.settings.allowSystemResponsesToCatchallMessages)
                                Bounce(spoolMessage, localRecipient, BounceReason.DomainSizeLimitExceeded);
                            // The domain name is taken from the text after the last '@' of the
                            // recipient address.
                            DomainSizeLimitExceeded(StripDomain(localRecipient.RecipientAddress));
                            spoolMessage.RecipientCompleted(localRecipient);
                            continue;
                        }
                    }

                    // A recipient with no user can be a list command address, a mailing list, a
                    // catch-all target, postmaster or an unknown address, checked in that order.
                    if (localRecipient.User == null)
                    {
                        // List command addresses are checked first, before list addresses and
                        // catch-all handling.
                        if (mailman.IsCommandAddress(localRecipient.RecipientAddress))
                        {
                            try
                            {
                                if (log != null)
                                    log.Add(String.Format("[{0}] Processing list command for the {1} mailing list", spoolMessage.ID, localRecipient.RecipientAddress), LogLevels.Verbose);
                                // The finally completes the recipient even if the command throws;
                                // the exception still reaches the per-recipient catch below and is
                                // logged there.
                                ListProcessor.ProcessCommand(spoolMessage.Message, localRecipient.RecipientAddress);
                            }
                            finally
                            {
                                RecipientCompleted(spoolMessage, localRecipient, CompletionResult.Delivered, RecipientType.Local);
                            }
                            continue;
                        }
                        else if (mailman.IsList(localRecipient.RecipientAddress))
                        {
                            // The finally below completes the list recipient whether the list
                            // processing or the moderator lookup succeeds or not.
                            try
                            {
                                // List mail with an empty return path goes to the list moderator
                                // instead of the list, so the list is not sent bounce traffic.
                                if (spoolMessage.HeaderFile.ReturnPath.Trim().Length == 0)
                                {
                                    List list = null;
                                    if (mailman.GetList(localRecipient.RecipientAddress, out list))
                                    {
                                        // The moderator is added as a new recipient of this same
                                        // message rather than the list being expanded.
                                        spoolMessage.AddRecipient("", list.moderator, list.moderator);
                                    }
                                }
                                else
                                {
                                    if (log != null)
                                        log.Add(String.Format("[{0}] Processing Mailing List: {1}", spoolMessage.ID, localRecipient.RecipientAddress), LogLevels.Verbose);

                                    // A list processor is built for this message and list address,
                                    // and its Process call runs before the recipient is completed.
                                    ListProcessor listProcessor = new ListProcessor(spoolMessage,
                                        localRecipient.RecipientAddress);
                                    listProcessor.Process();
                                }
                            }
                            finally
                            {
                                RecipientCompleted(spoolMessage, localRecipient, CompletionResult.Delivered, RecipientType.Local);
                            }
                            continue;
                        }
                        else
                        {
                            // Returns the catch-all alias targets, or an empty array when
                            // catch-all is off or its alias is missing.
                            string[] targetAddresses = CatchAll(localRecipient.Domain);
                            if (targetAddresses.Length > 0)
                            {
                                // Marks every added target as a forward from this domain and as a
                                // catch-all descendant. That flag later holds back bounces and
                                // auto-replies to them unless system responses to catch-all mail
                                // are allowed.
                                InheritedRecipientSettings irs = new InheritedRecipientSettings();
                                irs.isForward = true;
                                irs.fwdDomain = localRecipient.Domain.name;
                                irs.catchAllDescendant = true;
                                foreach (string address in targetAddresses)
                                {
                                    try
                                    {
                                        // A failure for one target is logged and the rest are
                                        // still added.
                                        spoolMessage.AddRecipient(localRecipient.Domain.CatchAllAddress, address, localRecipient.RecipientAddress, irs);
                                    }
                                    catch (Exception recipientEx)
                                    {
                                        if (log != null)
                                            log.Add(String.Format("[{0}] Exception adding catch all recipients: {1}", spoolMessage.ID, recipientEx.ToString()), LogLevels.Verbose);
                                    }
                                }

                                // The original catch-all recipient is marked for deletion. Only
                                // the alias targets added above receive the message.
                                localRecipient.LoadActions(new ContentFilterAction2[] { new ContentFilterAction2(true, ContentFilterActionType2.Delete, "") });

                                if (log != null)
                                    log.Add(String.Format("[{0}] recipient {1} does not exist.  Message directed to the domains catchall.", spoolMessage.ID, localRecipient.RecipientAddress), LogLevels.Verbose);
                            }
                            else
                            {
                                // postmaster should always get messages
                                if (localRecipient.RecipientAddress.ToLowerInvariant().StartsWith("postmaster@"))
                                {
                                    // The postmaster address with no user gets a Delete action, so
                                    // it completes below without a bounce.
                                    localRecipient.LoadActions(new ContentFilterAction2[] { new ContentFilterAction2(true, ContentFilterActionType2.Delete, "") });
                                }
                                else
                                {
                                    try
                                    {
                                        // The finally completes the recipient as Bounced even if
                                        // building the bounce throws.
                                        Bounce(spoolMessage, localRecipient, BounceReason.RecipientDoesNotExist);
                                    }
                                    finally
                                    {
                                        RecipientCompleted(spoolMessage, localRecipient, CompletionResult.Bounced, RecipientType.Local);
                                    }
                                    continue;
                                }
                            }
                        }
                    }

                    // Runs on every pass that reaches this recipient, before the action null check
                    // below.
                    if (mailman.settings.globalFilter_EnableSubjectFilter)
                    {
                        LoadGlobalFilterActions(spoolMessage, localRecipient);
                    }

                    // Set when an action has already stored, deleted, bounced or forwarded the
                    // message, which suppresses the default inbox delivery further down.
                    bool filterDidCompleteEarly = false;
                    // Actions are loaded only once per recipient. A recipient retried after a
                    // mailbox lock keeps its earlier actions, including the ones already
                    // completed.
                    if (localRecipient.deliveryActions == null)
                    {
                        // adds DeliveryActions to the queue
                        LoadFilterActions(spoolMessage, localRecipient);
                    }


                    // Do Header Changes early in case the user makes changes to the message
                    foreach (DeliveryAction deliveryAction in localRecipient.deliveryActions)
                    {
                        // Completed actions are skipped, so a recipient retried after a mailbox
                        // lock does not repeat its header changes.
                        if (deliveryAction.isCompleted)
                            continue;

                        // This first walk handles only deletes and header edits; delivery-type
                        // actions are left for the second walk below.
                        switch (deliveryAction.action.type)
                        {
                            case ContentFilterActionType2.Delete:
                                // Chained assignment: the action, the early-completion flag and
                                // the recipient's deleted flag all become true.
                                filterDidCompleteEarly = deliveryAction.isCompleted = localRecipient.deleted = true;
                                break;
                            case ContentFilterActionType2.PreFixSubject:
                                // The header is copied from the message once per recipient, so
                                // edits never touch the shared message header or other recipients.
                                if (localRecipient.customHeader == null)
                                    localRecipient.customHeader = new RFC2822Header(spoolMessage.Message.Header.ToString());

                                // The prefix is skipped if the subject already contains it
                                // anywhere. For example, prefix "[SPAM]" with subject "Re: [SPAM]
                                // offer" leaves the subject unchanged.
                                if (deliveryAction.action.argument.Length > 0 && localRecipient.customHeader["subject"].IndexOf(deliveryAction.action.argument) == -1)
                                    localRecipient.customHeader["subject"] = String.Format("{0} {1}", deliveryAction.action.argument, localRecipient.customHeader["subject"]);

                                deliveryAction.isCompleted = true;
                                break;
                            case ContentFilterActionType2.HeaderAdd:
                                if (localRecipient.customHeader == null)
                                    localRecipient.customHeader = new RFC2822Header(spoolMessage.Message.Header.ToString());

                                {
                                    // The argument is split at its first colon. For example,
                                    // "X-Tag: yes" gives the name "X-Tag" and the value " yes"
                                    // with its leading space; with no colon, or a colon at
                                    // position 0, nothing is added but the action is still marked
                                    // done.
                                    int indexOfColon = deliveryAction.action.argument.IndexOf(":");

                                    if (indexOfColon > 0)
                                    {
                                        string name = deliveryAction.action.argument.Substring(0, indexOfColon);
                                        string value = deliveryAction.action.argument.Substring(indexOfColon + 1);
                                        localRecipient.customHeader[name] = value;
                                    }
                                    deliveryAction.isCompleted = true;
                                }
                                break;
                        }
                    }

                    // Set when a folder delivery fails to get the mailbox lock; the recipient is
                    // then skipped for this pass.
                    bool didMailboxLockout = false;
                    // A locked mailbox sets didMailboxLockout. The recipient is then left
                    // uncompleted, so the next pass retries it.
                    foreach (DeliveryAction deliveryAction in localRecipient.deliveryActions)
                    {
                        if (deliveryAction.isCompleted)
                            continue;

                        switch (deliveryAction.action.type)
                        {
                            case ContentFilterActionType2.Bounce:
                                // This continue moves to the next action without marking this one
                                // completed, so a recipient bounces at most once.
                                if (localRecipient.bounced)
                                    continue;

                                // see if we need to get the permissions of this message
                                if (!isBounceChecked)
                                {
                                    // Evaluated lazily, the first time any recipient of this
                                    // message needs it.
                                    isBounceAllowed = IsBounceAllowed(spoolMessage);
                                    isBounceChecked = true;
                                }

                                if (isBounceAllowed)
                                {
                                    // Catch-all descendants are not added to the bounce list
                                    // unless system responses to catch-all mail are allowed.
                                    if (!localRecipient.irs.catchAllDescendant || mailman.settings.allowSystemResponsesToCatchallMessages)
                                    {
                                        localRecipient.bounced = true;
                                        bounceList.Add(localRecipient);
                                    }

                                }

                                // Marked completed even when no bounce was queued, so the
                                // recipient is not delivered to its inbox either.
                                filterDidCompleteEarly = deliveryAction.isCompleted = true;
                                break;
                            case ContentFilterActionType2.ForwardOriginal:
                                // Adds the target with the original return path as sender. The
                                // action is not marked completed and does not set the
                                // early-completion flag, so the normal inbox copy is still
                                // delivered.
                                spoolMessage.AddRecipient(spoolMessage.HeaderFile.ReturnPath, deliveryAction.action.argument, "");
                                // Counts one copy of the message against the sender's bandwidth
                                // stats.
                                ReportDataSent(spoolMessage, 1);
                                break;
                            case ContentFilterActionType2.Forward:
                                string targetAddress = deliveryAction.action.argument;
                                // Only the domain part of the target is checked against the
                                // forward blacklist.
                                string targetDomain = StripDomain(targetAddress);
                                bool targetOK = true;
                                // A domain with bypassForwardBlackList set may forward anywhere.
                                if (!localRecipient.Domain.settings.bypassForwardBlackList &&
                                    mailman.settings.forwardBlackList.IsBlackListed(targetDomain))
                                {
                                    targetOK = false;
                                    // The local address is empty here, so only the domain admin
                                    // can be notified.
                                    ForwardProhibited("", localRecipient.DomainName, targetAddress, ForwardType.DomainContentFilter);
                                }

                                if (targetOK)
                                {
                                    {
                                        // Marks the new recipient as a forward from this domain;
                                        // unlike catch-all targets it is not a catch-all
                                        // descendant.
                                        InheritedRecipientSettings t_irs = new InheritedRecipientSettings();
                                        t_irs.isForward = true;
                                        t_irs.fwdDomain = localRecipient.DomainName;

                                        try
                                        {
                                            // A failure to add the forward target is logged and
                                            // handling of this action continues.
                                            spoolMessage.AddRecipient(localRecipient.RecipientAddress, deliveryAction.action.argument, "", t_irs);
                                        }
                                        catch (Exception recipientEx)
                                        {
                                            if (log != null)
                                                log.Add(String.Format("[{0}] Exception adding forward recipient: {1}", spoolMessage.ID, recipientEx.ToString()), LogLevels.Verbose);
                                        }

                                        ReportDataSent(spoolMessage, 1);
                                    }

                                    // Finds the recipient just added so it inherits this
                                    // recipient's filter flags and custom header. If the address
                                    // was expanded through an alias, each alias target is looked
                                    // up and updated instead.
                                    Recipient child = spoolMessage.GetRecipient(deliveryAction.action.argument);
                                    if (child != null)
                                    {
                                        CopyRecipientSettings(localRecipient, child);
                                    }
                                    else
                                    {
                                        Alias alias = null;

                                        if (mailman.GetAlias(deliveryAction.action.argument, out alias))
                                        {
                                            string[] targetAddresses = alias.AliasTargetList;
                                            foreach (string targetAddress2 in targetAddresses)
                                            {
                                                child = spoolMessage.GetRecipient(targetAddress2);
                                                if (child != null)
                                                {
                                                    CopyRecipientSettings(localRecipient, child);
                                                }
                                            }
                                        }
                                    }

                                    // The forwarded flag also stops DeliverToFolder from applying
                                    // the user's own forward list again for this recipient.
                                    localRecipient.forwarded = true;
                                }
                                else
                                {
                                    if (log != null)
                                        log.Add(string.Format("[{0}] Forwarding to '{1}' is not allowed", spoolMessage.ID, targetDomain), LogLevels.Verbose);
                                }

                                // A forward completes the filter early, so no inbox copy is stored
                                // unless another action stores one.
                                filterDidCompleteEarly = deliveryAction.isCompleted = true;
                                break;
                            case ContentFilterActionType2.MoveToFolder:
                                // A Delete loaded earlier wins over any folder move; this continue
                                // leaves the move action uncompleted.
                                if (localRecipient.deleted)
                                    continue;

                                // Without a user there is no mailbox, so the move is treated as a
                                // delete in the else branch.
                                if (localRecipient.User != null)
                                {

                                    // Starts with the filter's folder; plus addressing below may
                                    // replace it.
                                    string mailboxName = deliveryAction.action.argument;

                                    // Applies only when plus addressing is on and the recipient
                                    // carries a mailboxName.
                                    if (localRecipient.User.Settings.plusAddressingEnabled && localRecipient.mailboxName != "")
                                    {
                                        // An empty plusAddressingFolder means the plus folder is
                                        // used only if it already exists; otherwise the filter's
                                        // folder is kept.
                                        if (localRecipient.User.Settings.plusAddressingFolder == "")
                                        {
                                            {
                                                MailboxManager mbm;
                                                // Looks up the recipient's mailbox manager to see
                                                // whether the plus folder already exists.
                                                mailman.GetMailboxManager(localRecipient.RecipientAddress, out mbm);
                                                if (mbm.GetMailbox(localRecipient.mailboxName) != null)
                                                    mailboxName = localRecipient.mailboxName;
                                            }
                                        }
                                        else if (localRecipient.User.Settings.plusAddressingFolder == "autocreate")
                                        {
                                            // True when the plus folder does not exist yet.
                                            bool MaxMailbox = false;
                                            {
                                                MailboxManager mbm;
                                                mailman.GetMailboxManager(localRecipient.RecipientAddress, out mbm);
                                                if (mbm.GetMailbox(localRecipient.mailboxName) == null)
                                                    MaxMailbox = true;

                                                if (MaxMailbox) //if no mailbox, check if they've added 10 in 6 hours
                                                {
                                                    // plusCreationTimes holds the last ten auto-created
                                                    // folder times, oldest at index 0. If the oldest
                                                    // falls within the last six hours, ten folders have
                                                    // been made in that window and mail goes to inbox
                                                    // instead.
                                                    if (localRecipient.User.Settings.plusCreationTimes[0] > DateTime.Now.AddHours(-6))
                                                        mailboxName = "inbox";
                                                    else
                                                        mailboxName = localRecipient.mailboxName;
                                                }
                                                else
                                                {
                                                    mailboxName = localRecipient.mailboxName;
                                                }
                                                if (MaxMailbox) //shift this message over
                                                {
                                                    // Shifts entries one step toward index 0 and stores
                                                    // now in slot 9, keeping the array ordered oldest
                                                    // first. The shift also runs when the message was
                                                    // sent to inbox instead.
                                                    for (int timeshift = 0; timeshift < 9; timeshift++) //we have 10 folders to work with, this removes the oldest and adds current time
                                                        localRecipient.User.Settings.plusCreationTimes[timeshift] = localRecipient.User.Settings.plusCreationTimes[timeshift + 1];

                                                    localRecipient.User.Settings.plusCreationTimes[9] = DateTime.Now;
                                                }
                                            }
                                        }
                                        else if (deliveryAction.action.argument.ToLowerInvariant() == "inbox")
                                        {
                                            // With a named plusAddressingFolder, mail a filter
                                            // would put in the inbox goes to that folder instead.
                                            mailboxName = localRecipient.User.Settings.plusAddressingFolder;
                                        }
                                    }

                                    // Path and wildcard characters and ".." are stripped from the
                                    // folder name. A name that ends up empty falls back to Inbox.
                                    string newMailboxName = mailboxName.Replace("\"", "").Replace("?", "").Replace(":", "").Replace("/", "").Replace("*", "").Replace("|", "").Replace("<", "").Replace(">", "").Replace("..", "").TrimStart(new char[] { '.' }).Trim();
                                    mailboxName = newMailboxName == "" ? "Inbox" : newMailboxName;

                                    // False means the mailbox could not be locked for writing; the
                                    // action stays uncompleted so it is tried again.
                                    if (DeliverToFolder(spoolMessage, localRecipient, mailboxName))
                                    {
                                        filterDidCompleteEarly = deliveryAction.isCompleted = localRecipient.delivered = true;
                                    }
                                    else
                                    {
                                        didMailboxLockout = true;
                                        if (log != null)
                                            log.Add(String.Format("[{0}] Delivery attempt to {1} to folder '{2}' failed.  Mailbox is locked.", spoolMessage.ID, localRecipient.RecipientAddress, mailboxName), LogLevels.Verbose);
                                    }
                                }
                                else
                                {
                                    // The recipient has no user account, so the action and the
                                    // recipient are both marked deleted.
                                    filterDidCompleteEarly = deliveryAction.isCompleted = localRecipient.deleted = true;
                                    if (log != null)
                                        log.Add(String.Format("[{0}] Delivery attempt to {1} to folder '{2}' failed.  User does not exist.  Message deleted.", spoolMessage.ID, localRecipient.RecipientAddress, deliveryAction.action.argument), LogLevels.Verbose);
                                }


                                break;
                        }
                    }

                    // if the mailbox is locked, there's really no point in continuing
                    if (didMailboxLockout)
                        continue;

                    // Recipients without a user, such as catch-all originals and postmaster, skip
                    // inbox delivery and auto-replies and go straight to completion.
                    if (localRecipient.User != null)
                    {
                        // If no filter delivered or deleted the message, it goes to the inbox. A
                        // lock failure skips completion so the recipient is retried.
                        if (!filterDidCompleteEarly && !DeliverToFolder(spoolMessage, localRecipient, "inbox"))
                            continue;

                        // Auto-replies run for delivered mail and for mail deleted only because of
                        // forward-and-delete; a filter delete suppresses them.
                        if (localRecipient.deletedOnForward || !localRecipient.deleted)
                        {
                            if (localRecipient.User.Settings.useAutoResponse)
                                HandleAutoResponse(spoolMessage, localRecipient);
                        }
                    }

                    // Fires the local delivery events and counters and logs the outcome built from
                    // the recipient's flags.
                    LocalRecipientCompleted(spoolMessage, localRecipient);
                    if (log != null)
                        log.Add(String.Format("[{0}] End delivery to {1}",
                            spoolMessage.ID, localRecipient.RecipientAddress), LogLevels.Verbose);
                }
                catch (GroupFileAccess.GroupFileCorruptException ex) // thrown when the mailbox file is corrupt.
                {
                    // A corrupt mailbox file moves the whole message out of the spool, not just
                    // this recipient.
                    if (log != null)
                        log.Add(String.Format("[{0}] Exception: {1}\r\n{2}", spoolMessage.ID, ex.Message, ex.StackTrace), LogLevels.Basic);

                    //move this message to a failed directory.
                    string path = System.IO.Path.Combine(Path.GetDirectoryName(spoolMessage.MessageFilePath), "Failed");
                    string messageFile = System.IO.Path.Combine(path, spoolMessage.FileName + ".eml");
                    string headerFile = System.IO.Path.Combine(path, spoolMessage.FileName + ".hdr");
                    try
                    {
                        // CreateDirectory is a no-op when the folder already exists.
                        Directory.CreateDirectory(path);
                    }
                    catch (Exception) { }

                    //Copy the message files, then remove from the spool directory
                    try
                    {
                        // Overwrites earlier copies with the same name. The message leaves the
                        // spool only if both copies succeed; otherwise it stays and is retried.
                        File.Copy(spoolMessage.MessageFilePath, messageFile, true);
                        File.Copy(spoolMessage.HeaderFilePath, headerFile, true);
                        this.RemoveSpoolMessage(spoolMessage); // removed message and header from spool dir
                    }
                    catch (Exception) { }
                }
                catch (Exception ex)
                {
                    // If the spool files are gone, the exception is rethrown so DeliverMessages
                    // can remove the message. Otherwise it is only logged.
                    if (!File.Exists(spoolMessage.MessageFilePath) || !File.Exists(spoolMessage.HeaderFilePath))
                        throw ex;
                    if (log != null)
                        log.Add(String.Format("[{2}] Exception: {0}\r\n{1}", ex.Message, ex.StackTrace, spoolMessage.ID), LogLevels.Basic);
                }
            }

            // One bounce covers every recipient rejected by a filter in this call.
            if (bounceList.Count > 0)
            {
                Bounce(spoolMessage, bounceList, BounceReason.RejectedByRecipient);
            }

            // Called after every recipient has been handled, whether delivered, bounced or left
            // for retry.
            spoolMessage.ReportDeliveries();
        }

        private void ReportDataSent(SpoolMessage spoolMessage, int recipientCount)
        {
            try
            {
                // The int cast limits this to about 2 GB times the recipient count before the
                // value overflows.
                int dataSent = (int)spoolMessage.Size * recipientCount;
                string authenticatedSender = "";

                // An authenticated local user is preferred, then a local return path; mail from
                // remote senders records nothing.
                if (spoolMessage.HeaderFile.IsAuthenticated && mailman.IsLocalAddress(spoolMessage.HeaderFile.AuthenticatedUser))
                    authenticatedSender = spoolMessage.HeaderFile.AuthenticatedUser;
                else if (mailman.IsLocalAddress(spoolMessage.HeaderFile.ReturnPath))
                    authenticatedSender = spoolMessage.HeaderFile.ReturnPath;

                if (authenticatedSender.Length > 0)
                {
                    // For example, a 20000-byte message forwarded to one target adds 20000 to the
                    // global counter and to the sender's domain and user stats.
                    mailman.AddMessageDataSentStat(dataSent);

                    string domainName = EvbeDex.Common.Parser.StripDomain(authenticatedSender);
                    mailman.AddDomainStat(domainName, Stats.DomainStatType.TotalRemoteBandwidthUsageKB, dataSent);
                    mailman.AddUserStat(authenticatedSender, Stats.UserStatType.TotalRemoteBandwidthUsageKB, dataSent);
                }
            }
            catch { }
        }

        private void CopyRecipientSettings(Recipient srcRecipient, Recipient destRecipient)
        {
            // The domain-filter flag is copied only within the same domain. A target in another
            // domain must still run its own domain filters.
            destRecipient.ranGlobalFilter = srcRecipient.ranGlobalFilter;
            if (srcRecipient.DomainName.Trim().ToLowerInvariant() == destRecipient.DomainName.Trim().ToLowerInvariant())
                destRecipient.ranDomainFilter = srcRecipient.ranDomainFilter;
            // Reference copy: the header object is shared, so later edits through either recipient
            // show in both.
            if (srcRecipient.customHeader != null)
                destRecipient.customHeader = srcRecipient.customHeader;
        }

        /// <summary>
        /// Loads the spam filter action and, unless the spam action ends filtering, the content filter actions for the recipient.
        /// </summary>
        /// <param name="spoolMessage">object that holds original email message (from, to, headers, etc)</param>
        /// <param name="localRecipient">object that holds settings about who the message is being delivered to.</param>
        private void LoadFilterActions(SpoolMessage spoolMessage, LocalRecipient localRecipient)
        {
            // The spam action comes first, and skipFiltering reports whether it replaces content
            // filtering.
            bool skipFiltering = false;
            ContentFilterAction2[] actions1 = GetSpamFilterAction(spoolMessage, localRecipient, out skipFiltering);
            ContentFilterAction2[] actions2 = new ContentFilterAction2[0];

            // Spam actions are loaded before content filter actions, so DoHeaderChanges can apply
            // their header edits right away.
            localRecipient.LoadActions(actions1);
            // Content filters still run when the spam action was only a header change or subject
            // prefix, or when there was no spam action.
            if (!skipFiltering || actions1.Length == 0)
            {
                // Applies the spam action's header add or subject prefix at once and marks it
                // completed, before the content filter actions are added.
                DoHeaderChanges(spoolMessage, localRecipient, actions1);
                // Never empty: it falls back to an Inbox move when no filter matched.
                actions2 = GetContentFilterAction2(spoolMessage, localRecipient);

                if (actions2.Length > 0)
                    localRecipient.LoadActions(actions2);
            }
        }

        private void LoadGlobalFilterActions(SpoolMessage spoolMessage, LocalRecipient localRecipient)
        {
            try
            {
                // Case-insensitive substring match on the subject; an empty search text turns the
                // rule off.
                string subjectText = mailman.settings.globalFilter_SubjectSearchText.Trim().ToLowerInvariant();
                string subject = spoolMessage.Message.Header["subject"];

                if (subject == null || subjectText.Length == 0)
                    return;

                subject = subject.Trim().ToLowerInvariant();
                if (subject.IndexOf(subjectText) >= 0)
                {
                    // The matched message is moved to the Junk E-mail folder for this recipient.
                    ContentFilterAction2[] actions = new ContentFilterAction2[] { new ContentFilterAction2(true, ContentFilterActionType2.MoveToFolder, "Junk E-mail") };
                    localRecipient.LoadActions(actions);
                }
            }
            catch (Exception ex)
            {
                if (log != null)
                    log.Add(String.Format("[{2}] {0}\r\n{1}", ex.Message, ex.StackTrace, spoolMessage.ID), LogLevels.Basic);
            }
        }

        /// <summary>
        /// Works on the recipient's loaded deliveryActions; only PreFixSubject and HeaderAdd are
        /// handled and other types are left for DoLocalDelivery.
        /// </summary>
        private void DoHeaderChanges(SpoolMessage spoolMessage, LocalRecipient localRecipient, ContentFilterAction2[] actions)
        {
            // Do Header Changes early in case the user makes changes to the message
            foreach (DeliveryAction deliveryAction in localRecipient.deliveryActions)
            {
                if (deliveryAction.isCompleted)
                    continue;

                switch (deliveryAction.action.type)
                {
                    case ContentFilterActionType2.PreFixSubject:
                        if (localRecipient.customHeader == null)
                            localRecipient.customHeader = new RFC2822Header(spoolMessage.Message.Header.ToString());

                        // only prepend the subject field if we haven't already prepended it.

                        if (deliveryAction.action.argument.Length > 0 && localRecipient.customHeader["subject"].IndexOf(deliveryAction.action.argument) == -1)
                            localRecipient.customHeader["subject"] = String.Format("{0} {1}", deliveryAction.action.argument, localRecipient.customHeader["subject"]);

                        deliveryAction.isCompleted = true;
                        break;
                    case ContentFilterActionType2.HeaderAdd:
                        if (localRecipient.customHeader == null)
                            localRecipient.customHeader = new RFC2822Header(spoolMessage.Message.Header.ToString());

                        {
                            int indexOfColon = deliveryAction.action.argument.IndexOf(":");

                            if (indexOfColon > 0)
                            {
                                string name = deliveryAction.action.argument.Substring(0, indexOfColon);
                                string value = deliveryAction.action.argument.Substring(indexOfColon + 1);
                                localRecipient.customHeader[name] = value;
                            }
                            deliveryAction.isCompleted = true;
                        }
                        break;
                }
            }
        }

        /// <summary>
        /// Returns actions1 followed by actions2, keeping the order of each.
        /// </summary>
        private ContentFilterAction2[] CombineFilterActions(ContentFilterAction2[] actions1, ContentFilterAction2[] actions2)
        {
            // For example, 2 and 3 actions give a 5-slot array with actions2 starting at index 2.
            ContentFilterAction2[] combinedActions = new ContentFilterAction2[actions1.Length + actions2.Length];
            for (int i = 0; i < actions1.Length; i++)
            {
                combinedActions[i] = actions1[i];
            }

            for (int i = 0; i < actions2.Length; i++)
            {
                combinedActions[i + actions1.Length] = actions2[i];
            }

            return combinedActions;
        }

        /// <summary>
        /// Applies user forwarding first. If deleteMailOnForward is set, the inbox copy is skipped
        /// and this returns true. Otherwise the X-Rcpt-To and spam headers are added and the
        /// message is stored in the folder. Returns false when the mailbox cannot be locked for
        /// writing.
        /// </summary>
        private bool DeliverToFolder(SpoolMessage spoolMessage, LocalRecipient localRecipient, string folder)
        {
            if (localRecipient.User != null)
            {
                // The forward list is applied once per recipient, only when the user has targets
                // and the spam forward policy allows it.
                if (!localRecipient.forwarded && localRecipient.User.ForwardList.Length > 0 && AllowForward(localRecipient))
                {
                    InheritedRecipientSettings irs = new InheritedRecipientSettings();
                    irs.isForward = true;
                    irs.fwdDomain = localRecipient.DomainName;

                    // Forwards to the sender's own domain are not marked as forwards.
                    if (spoolMessage.HeaderFile.ReturnPathDomain == irs.fwdDomain)
                    {
                        irs.fwdDomain = "";
                        irs.isForward = false;
                    }

                    foreach (string targetAddress in localRecipient.User.ForwardList)
                    {
                        // Blank entries in the forward list are skipped.
                        if (targetAddress.Trim().Length > 0)
                        {
                            // This overload checks the target's domain against the forward
                            // blacklist.
                            if (AllowForward(localRecipient, targetAddress))
                            {
                                spoolMessage.AddRecipient(localRecipient.RecipientAddress,
                                                          targetAddress.Trim(),
                                                          "", irs);
                                localRecipient.forwarded = true;
                                ReportDataSent(spoolMessage, 1);
                                // The forward target gets the same header object, so it carries
                                // this recipient's header edits.
                                if (localRecipient.customHeader != null)
                                {
                                    Recipient uniqueRecipient = spoolMessage.GetRecipient(targetAddress.Trim());
                                    if (uniqueRecipient != null)
                                        uniqueRecipient.customHeader = localRecipient.customHeader;
                                }
                            }
                            else
                            {
                                if (log != null)
                                    log.Add(string.Format("[{0}] Forwarding to '{1}' is not allowed", spoolMessage.ID, StripDomain(targetAddress)), LogLevels.Verbose);
                                // Blocked user forwards notify both the user and the domain admin,
                                // limited to once a week each.
                                ForwardProhibited(localRecipient.RecipientAddress, localRecipient.DomainName, targetAddress, ForwardType.UserSetting);
                            }
                        }
                    }

                    if (localRecipient.User.Settings.deleteMailOnForward && localRecipient.forwarded)
                    {
                        localRecipient.deletedOnForward = true;
                        localRecipient.deleted = true;

                        return true;
                    }
                }
            }

            // X-Rcpt-To is added only when the original recipient is not already visible in To or
            // Cc and no X-Rcpt-To header exists yet.
            if (localRecipient.RootRecipientAddress.Length > 0 && !RecipientInHeader(spoolMessage, localRecipient) && spoolMessage.Message.Header["x-rcpt-to"].Trim().Length == 0)
            {
                if (localRecipient.customHeader == null)
                    localRecipient.customHeader = new RFC2822Header(spoolMessage.Message.Header.ToString());
                // For example, a root address of "name@host" gives the header value "<name@host>".
                localRecipient.customHeader["X-Rcpt-To"] = String.Format("<{0}>", localRecipient.RootRecipientAddress);
            }
            // The spam check's header value is copied into the recipient's header when it is not
            // blank.
            if (spoolMessage.SpamHeaderValue.Trim().Length > 0)
            {
                if (localRecipient.customHeader == null)
                    localRecipient.customHeader = new RFC2822Header(spoolMessage.Message.Header.ToString());
                localRecipient.customHeader["X-SmarterMail-Spam"] = spoolMessage.SpamHeaderValue;
            }

            //Add the 'X-SmarterMail-TotalSpamWeight' header
            {
                bool isWhiteListed = false;
                string hitString;
                // For example, weight 12 with hits "A,B" gives "12 (A,B)"; with no hits the header
                // is just "12".
                int spamWeight = SpamAnalyzer.GetSpamWeight(spoolMessage, localRecipient, out isWhiteListed, out hitString);

                if (localRecipient.customHeader == null)
                    localRecipient.customHeader = new RFC2822Header(spoolMessage.Message.Header.ToString());
                localRecipient.customHeader["X-SmarterMail-TotalSpamWeight"] =
                    spamWeight.ToString() +
                    (String.IsNullOrEmpty(hitString) ? "" : " (" + hitString + ")");

            }

            {
                bool isLocalMessageDelivered = false;

                if (localRecipient.customHeader == null)
                {
                    isLocalMessageDelivered = DeliverLocalMessage(localRecipient, spoolMessage.Message, folder, spoolMessage.ID);
                }
                else
                {
                    // The edited header text is stored with the message, so the mailbox copy
                    // carries this recipient's headers.
                    isLocalMessageDelivered = DeliverLocalMessage(localRecipient, spoolMessage.Message, localRecipient.customHeader.ToString(), folder, spoolMessage.ID);
                }

                // The delivered flag mirrors the store result; LocalRecipientCompleted uses it in
                // the log summary.
                localRecipient.delivered = isLocalMessageDelivered;

                return isLocalMessageDelivered;
            }
        }

        private bool AllowForward(LocalRecipient localRecipient, string targetAddress)
        {
            string targetAddressDomain = StripDomain(targetAddress);

            // A domain with bypassForwardBlackList set may forward anywhere.
            if (!localRecipient.Domain.settings.bypassForwardBlackList && mailman.settings.forwardBlackList.IsBlackListed(targetAddressDomain))
                return false;

            return true;
        }

        /// <summary>
        /// The domain's spam relay option is a threshold. For example, "medium" blocks auto-replies
        /// to medium and high spam but allows low. Any error allows the reply.
        /// </summary>
        private bool AllowAutoResponse(LocalRecipient localRecipient)
        {
            try
            {
                // Mail that is not spam may always get an auto-reply.
                if (localRecipient.spamLevel == "none")
                    return true;

                // Compares the enum name in lower case; an option name other than these three
                // allows the reply.
                switch (localRecipient.Domain.settings.spamRelayOption.ToString().ToLowerInvariant())
                {
                    case "high":
                        if (localRecipient.spamLevel == "high")
                            return false;
                        break;
                    case "medium":
                        if (localRecipient.spamLevel == "high" ||
                            localRecipient.spamLevel == "medium")
                            return false;
                        break;
                    case "low":
                        if (localRecipient.spamLevel == "high" ||
                            localRecipient.spamLevel == "medium" ||
                            localRecipient.spamLevel == "low")
                            return false;
                        break;
                }

            }
            catch { }

            return true;
        }

        /// <summary>
        /// Same threshold rule as AllowAutoResponse, applied with spamForwardOption.
        /// </summary>
        private bool AllowForward(LocalRecipient localRecipient)
        {
            try
            {
                if (localRecipient.spamLevel == "none")
                    return true;

                // Same name match as AllowAutoResponse, over the forward option.
                switch (localRecipient.Domain.settings.spamForwardOption.ToString().ToLowerInvariant())
                {
                    case "high":
                        if (localRecipient.spamLevel == "high")
                            return false;
                        break;
                    case "medium":
                        if (localRecipient.spamLevel == "high" ||
                            localRecipient.spamLevel == "medium")
                            return false;
                        break;
                    case "low":
                        if (localRecipient.spamLevel == "high" ||
                            localRecipient.spamLevel == "medium" ||
                            localRecipient.spamLevel == "low")
                            return false;
                        break;
                }

            }
            catch {}

            return true;
        }

        private bool RecipientInHeader(SpoolMessage spoolMessage, LocalRecipient localRecipient)
        {
            // Only the recipient side is lowercased; header addresses are compared as
            // GetRecipients returns them.
            string actualRecipient = localRecipient.RootRecipientAddress.ToLowerInvariant();
            string[] recipients = MailMessage.GetRecipients(spoolMessage.Message.Header["to"]);

            for (int i = 0; i < recipients.Length; i++)
            {
                if (actualRecipient == recipients[i])
                    return true;
            }

            recipients = MailMessage.GetRecipients(spoolMessage.Message.Header["cc"]);

            for (int i = 0; i < recipients.Length; i++)
            {
                if (actualRecipient == recipients[i])
                    return true;
            }

            return false;
        }

        /// <summary>
        /// Sends the user's auto-reply. Unless the domain allows unlimited responders, the loop
        /// detector limits repeats per sender. No reply is sent to the recipient itself or when the
        /// sender policy forbids it. Errors while building the reply are swallowed.
        /// </summary>
        private void HandleAutoResponse(SpoolMessage spoolMessage, LocalRecipient recipient)
        {
            // Spam level is checked first; mail above the domain's spam relay threshold gets no
            // reply at all.
            if (AllowAutoResponse(recipient))
            {
                bool respondAutomatically = false;
                string replyTo = "";


                // this is an optimization since the AutoResponder sets the header for recipients.
                // The header value will be set for recipients only
                if (spoolMessage.Message.Header["X-SmarterMail-Autoresponse"].Trim().ToLowerInvariant() == "true")
                {
                    // Mail that is itself an auto-reply never triggers another one.
                    return;
                }


                // Without allowUnlimitedAutoResponders every user is held to the limited mode,
                // whatever the user's own setting.
                AutoResponseRestrictionOptions restriction = AutoResponseRestrictionOptions.allowLimited;
                if (recipient.Domain.settings.allowUnlimitedAutoResponders)
                {
                    restriction = recipient.User.Settings.autoResponder.restriction;
                }


                switch (restriction)
                {
                    case AutoResponseRestrictionOptions.allowLimited:
                        // The detector is asked per sender and recipient pair, and its answer
                        // alone sets the limited result.
                        if (autoResponseLoopDetector.AllowResponse(spoolMessage.HeaderFile.ReturnPath, recipient.RecipientAddress))
                        {
                            respondAutomatically = true;
                        }
                        else
                        {
                            respondAutomatically = false;
                        }

                        // Reply-To overrides the return path only in the limited mode; unlimited
                        // replies always go to the return path.
                        string autoReplyTo = EvbeDex.Common.Text.EmailParser.GetEmailAddressNoEx(spoolMessage.Message.Header["reply-to"]);

                        if (autoReplyTo.Length > 0)
                            replyTo = autoReplyTo;

                        break;
                    case AutoResponseRestrictionOptions.allowUnlimited:
                        respondAutomatically = true;
                        break;
                }

                // Direct-mail-only mode turns off replies unless the user name appears in To or
                // Cc.
                if (recipient.User.Settings.autoRespondOnDirectMailOnly)
                {
                    string toHeader = spoolMessage.Message.Header["to"].ToLowerInvariant();
                    string ccHeader = spoolMessage.Message.Header["cc"].ToLowerInvariant();
                    // Matches on "username@" as a substring, so any domain with that user name
                    // counts as direct mail.
                    string recipientAddress = recipient.User.UserName.ToLowerInvariant() + "@";


                    if (toHeader.IndexOf(recipientAddress) == -1 && ccHeader.IndexOf(recipientAddress) == -1)
                    {
                        respondAutomatically = false;
                    }
                }

                // With no Reply-To found, the reply goes to the envelope return path.
                if (replyTo.Length == 0)
                    replyTo = spoolMessage.HeaderFile.ReturnPath;

                string replyToLowered = replyTo.Trim().ToLowerInvariant();
                string recipientAddressLowered = recipient.RecipientAddress.Trim().ToLowerInvariant();
                // A reply addressed to the recipient itself is suppressed.
                if (replyToLowered == recipientAddressLowered)
                {
                    respondAutomatically = false;
                }

                // The sender policy check runs last, after every cheaper test.
                if (respondAutomatically && IsAutoResponseAllowed(spoolMessage))
                {
                    if (!recipient.irs.catchAllDescendant || mailman.settings.allowSystemResponsesToCatchallMessages)
                    {
                        try
                        {
                            string plainTextMessageBody = "";
                            string htmlMessageBody = "";
                            bool hasHtmlPart = false;
                            Abderaware.Net.Mime.Message mimeMessage;

                            // A plain-text responder body fills both variables, but with
                            // hasHtmlPart false only the plain body is sent.
                            if (!recipient.User.Settings.autoResponder.ishtml)
                            {
                                htmlMessageBody = recipient.User.Settings.autoResponder.body;
                                plainTextMessageBody = recipient.User.Settings.autoResponder.body;
                                hasHtmlPart = false;
                            }
                            else
                            {
                                // These patterns turn the HTML body into a plain-text alternative:
                                // breaks, paragraphs, rules and table rows become line breaks,
                                // cells become tabs, and head, style and every remaining tag are
                                // removed.
                                Regex newlineRegex = new Regex(@"\<br\s*/?\>", RegexOptions.IgnoreCase);
                                Regex oldNewlineRegex = new Regex(@"\<p\>", RegexOptions.IgnoreCase);
                                Regex hrRegex = new Regex(@"\<hr[^>]*\>", RegexOptions.IgnoreCase);
                                Regex tableRegex = new Regex(@"\<\/?\s*table[^>]*\>", RegexOptions.IgnoreCase);
                                Regex trRegex = new Regex(@"\<\/tr[^>]*\>", RegexOptions.IgnoreCase);
                                Regex tdTabRegex = new Regex(@"\<\/td[^>]*\>[\s]*\<td[^>]*\>", RegexOptions.IgnoreCase);
                                Regex trTabRegex = new Regex(@"\<\/tr[^>]*\>[\s]*\<tr[^>]*\>", RegexOptions.IgnoreCase);
                                Regex tdBlankRegex = new Regex(@"\<\/td[^>]*\>", RegexOptions.IgnoreCase);
                                Regex fontRegex = new Regex(@"\<\/font[^>]*\>", RegexOptions.IgnoreCase);
                                Regex headRegex = new Regex(@"\<HEAD[^>]*\>[\s\S]*?\</HEAD[^>]*\>", RegexOptions.IgnoreCase);
                                Regex styleRegex = new Regex(@"\<STYLE[^>]*\>[\s\S]*?\</STYLE[^>]*\>", RegexOptions.IgnoreCase);
                                Regex htmlRegex = new Regex(@"\<[^>]*\>", RegexOptions.IgnoreCase);
                                Regex extraNewlinesRegex = new Regex(@"\r\n\s+\r\n", RegexOptions.IgnoreCase);

                                htmlMessageBody = recipient.User.Settings.autoResponder.body;

                                // For example, "a<br/>b" becomes "a", a line break, then "b".
                                string plainTextDoc = newlineRegex.Replace(htmlMessageBody, "\r\n");

                                plainTextDoc = oldNewlineRegex.Replace(plainTextDoc, "\r\n\r\n");
                                plainTextDoc = hrRegex.Replace(plainTextDoc, "\r\n----------------------------------------\r\n");
                                plainTextDoc = tableRegex.Replace(plainTextDoc, "\r\n");
                                // The row-pair replacement has to run before the bare </tr>
                                // replacement, or that one would consume the rows first. Likewise
                                // td pairs come before single </td>.
                                plainTextDoc = trTabRegex.Replace(plainTextDoc, " \r\n ");
                                plainTextDoc = trRegex.Replace(plainTextDoc, "\r\n");
                                plainTextDoc = fontRegex.Replace(plainTextDoc, " ");
                                plainTextDoc = tdTabRegex.Replace(plainTextDoc, "\t ");
                                plainTextDoc = tdBlankRegex.Replace(plainTextDoc, "\t ");
                                // Head and style blocks are removed before the catch-all tag
                                // strip; otherwise only their tags would go and their text would
                                // remain.
                                plainTextDoc = headRegex.Replace(plainTextDoc, "");
                                plainTextDoc = styleRegex.Replace(plainTextDoc, "");
                                plainTextDoc = htmlRegex.Replace(plainTextDoc, "");
                                // Lines holding only whitespace collapse to a single blank line.
                                plainTextDoc = extraNewlinesRegex.Replace(plainTextDoc, "\r\n\r\n");

                                plainTextMessageBody = plainTextDoc;
                                hasHtmlPart = true;
                            }

                            // Encodes the plain body in the user's text encoding and reports the
                            // charset and transfer encoding used.
                            EvbeDex.Common.Text.EncodedResult plainTextEncodedResult = EvbeDex.Common.Text.Encoder.EncodeBodyString(plainTextMessageBody, recipient.User.Settings.textEncoding);
                            plainTextMessageBody = plainTextEncodedResult.text;

                            if (hasHtmlPart)
                            {
                                EvbeDex.Common.Text.EncodedResult htmlEncodedResult = EvbeDex.Common.Text.Encoder.EncodeBodyString(htmlMessageBody, recipient.User.Settings.textEncoding);
                                htmlMessageBody = htmlEncodedResult.text;

                                // The plain part is added before the HTML part; in
                                // multipart/alternative the last part is the preferred one.
                                mimeMessage = new Abderaware.Net.Mime.Message("multipart", "alternative");
                                Abderaware.Net.Mime.Part plainTextPart = new Abderaware.Net.Mime.Part("text",
                                                                                                      "plain");

                                plainTextPart.Body = plainTextMessageBody;
                                // Any default charset parameter is removed before the encoder's
                                // charset is added, so the part declares the charset actually
                                // used.
                                plainTextPart.ContentSubtypeParameters.Remove("charset");
                                plainTextPart.ContentSubtypeParameters.Add("charset", plainTextEncodedResult.encoding.BodyName);

                                // QuotedPrintable maps to "quoted-printable"; any other result is
                                // declared "7bit".
                                plainTextPart.Headers["Content-Transfer-Encoding"] = new Abderaware.Net.Mime.Header("Content-Transfer-Encoding",
                                                                                                                    plainTextEncodedResult.transferEncoding == EvbeDex.Common.Text.EncodedResult.TransferEncodings.QuotedPrintable ?
                                                                                                                    "quoted-printable" :
                                                                                                                    "7bit");

                                mimeMessage.Parts.Add(plainTextPart);

                                Abderaware.Net.Mime.Part htmlPart = new Abderaware.Net.Mime.Part("text", "html");

                                htmlPart.Body = htmlMessageBody;
                                htmlPart.ContentSubtypeParameters.Remove("charset");
                                htmlPart.ContentSubtypeParameters.Add("charset", htmlEncodedResult.encoding.BodyName);

                                htmlPart.Headers["Content-Transfer-Encoding"] = new Abderaware.Net.Mime.Header("Content-Transfer-Encoding",
                                                                                                                htmlEncodedResult.transferEncoding == EvbeDex.Common.Text.EncodedResult.TransferEncodings.QuotedPrintable ?
                                                                                                                "quoted-printable" :
                                                                                                                "7bit");

                                mimeMessage.Parts.Add(htmlPart);
                            }
                            else
                            {
                                mimeMessage = new Abderaware.Net.Mime.Message("text", "plain");
                                mimeMessage.Body = plainTextMessageBody;
                                mimeMessage.ContentSubtypeParameters.Remove("charset");
                                mimeMessage.ContentSubtypeParameters.Add("charset", plainTextEncodedResult.encoding.BodyName);

                                mimeMessage.Headers["Content-Transfer-Encoding"] = new Abderaware.Net.Mime.Header("Content-Transfer-Encoding",
                                                                                                                  plainTextEncodedResult.transferEncoding == EvbeDex.Common.Text.EncodedResult.TransferEncodings.QuotedPrintable ?
                                                                                                                  "quoted-printable" :
                                                                                                                  "7bit");
                            }

                            // The subject is encoded for a header line, with the "Subject: "
                            // prefix passed to the encoder.
                            EvbeDex.Common.Text.EncodedResult autoResponseSubjectEncodedResult = EvbeDex.Common.Text.Encoder.EncodeHeaderString(recipient.User.Settings.autoResponder.subject, recipient.User.Settings.textEncoding, "Subject: ");

                            mimeMessage.Subject = autoResponseSubjectEncodedResult.text;
                            // The reply comes from the recipient whose responder fired and asks
                            // for answers to go back to it.
                            mimeMessage.From = recipient.RecipientAddress;
                            mimeMessage.ReplyTo = recipient.RecipientAddress;
                            mimeMessage.To = replyTo;
                            mimeMessage.Date = Abderaware.Net.Mime.Rfc822DateTime.ToString(System.DateTime.Now);


                            // The Message-ID is built from two GUIDs without hyphens, so every
                            // reply gets a unique id.
                            Abderaware.Net.Mime.Header header = new Abderaware.Net.Mime.Header();
                            header.Name = "Message-ID";
                            header.Value = string.Format("<{0}@{1}>", System.Guid.NewGuid().ToString().Replace("-", ""), System.Guid.NewGuid().ToString().Replace("-", ""));
                            mimeMessage.Headers.Add(header);
                            string mimeText = mimeMessage.GetMimeText();

                            mimeMessage.MessageID = string.Format("<{0}@{1}>", System.Guid.NewGuid().ToString().Replace("-", ""), System.Guid.NewGuid().ToString().Replace("-", ""));
                            // Queued with type AutoResponse, so SetPriority can apply the domain's
                            // auto-responder priority when it is relayed.
                            SpoolMessage.AddMessageToSpool(spoolManager.NextPath,
                                                           recipient.RecipientAddress,
                                                           new string[] { replyTo },
                                                           mimeText,
                                                           SpoolMessageType.AutoResponse);

                            mimeMessage.Dispose();
                            mimeMessage = null;
                        }
                        catch { }

                        if (log != null)
                            log.Add(String.Format("[{0}] Autoresponse for {1} to {2} queued", spoolMessage.ID, recipient.RecipientAddress, replyTo), LogLevels.Verbose);
                    }
                }
            }
        }

        /// <summary>
        /// The ref header text is handed to AddMessage. Mailbox access is always released by the
        /// file path, even when AddMessage fails.
        /// </summary>
        private bool DeliverLocalMessage(LocalRecipient localRecipient, Mime.MimeReader message, string headerText, string folder, string id)
        {
            MailboxManager manager = null;
            long folderSize = -1;
            Mailbox mailbox = null;

            try
            {
                // The message file path is the lock owner id; the finally releases access under
                // the same value.
                if (mailman.RequestMailbox(localRecipient.RecipientAddress, message.FilePath, false, out manager) != MailboxAccessReplyType.GrantedReadWrite)
                    return false;

                // Returns false when the store fails; the recipient is then left uncompleted and
                // retried.
                if (!manager.AddMessage(message.FilePath, folder, message.Size, true, ref headerText))
                    return false;

                // The folder size is read back while the lock is still held and stays -1 if the
                // folder cannot be found.
                mailbox = manager.GetMailbox(folder);
                if (mailbox != null)
                    folderSize = mailbox.Size;
            }
            finally
            {
                if (manager != null)
                    manager.ReleaseAccess(message.FilePath);
            }

            // Auto-clean is scheduled after the lock is released; a failure here does not change
            // the delivery result.
            AutoCleanSetting autoCleanSetting = new AutoCleanSetting();
            try
            {
                if (MailboxCleaner.GetAutoCleanSetting(localRecipient.Domain, localRecipient.User, folder, folderSize, ref autoCleanSetting))
                    mailman.mailboxCleaner.Add(localRecipient.RecipientAddress, folder, autoCleanSetting);
            }
            catch { }

            return true;
        }

        /// <summary>
        /// Same flow as the header overload, storing the message with its spooled header.
        /// </summary>
        private bool DeliverLocalMessage(LocalRecipient localRecipient, Mime.MimeReader message, string folder, string id)
        {
            MailboxManager manager = null;
            long folderSize = -1;
            Mailbox mailbox = null;

            try
            {
                if (mailman.RequestMailbox(localRecipient.RecipientAddress, message.FilePath, false, out manager) != MailboxAccessReplyType.GrantedReadWrite)
                    return false;

                if (!manager.AddMessage(message.FilePath, folder, message.Size, true))
                    return false;

                mailbox = manager.GetMailbox(folder);
                if (mailbox != null)
                    folderSize = mailbox.Size;
            }
            finally
            {
                if (manager != null)
                    manager.ReleaseAccess(message.FilePath);
            }

            AutoCleanSetting autoCleanSetting = new AutoCleanSetting();
            try
            {
                if (MailboxCleaner.GetAutoCleanSetting(localRecipient.Domain, localRecipient.User, folder, folderSize, ref autoCleanSetting))
                    mailman.mailboxCleaner.Add(localRecipient.RecipientAddress, folder, autoCleanSetting);
            }
            catch { }


            return true;
        }

        /// <summary>
        /// Notification delivery keyed by "&lt;address&gt;_Notification", so it cannot share a lock
        /// with a spool message.
        /// </summary>
        private void DeliverLocalMessage(string localRecipientAddress, string messageText, string folder)
        {
            MailboxManager mm = null;
            // The notification id differs from any spool file path, so this lock owner never
            // matches a spool message's.
            string id = localRecipientAddress + "_Notification";

            try
            {
                if (mailman.RequestMailbox(localRecipientAddress, id, false, out mm) != MailboxAccessReplyType.GrantedReadWrite)
                    return;

                // The notice is stored directly in the folder without going through the spool.
                mm.AddMessage(ref messageText, folder, true);
            }
            finally
            {
                if (mm != null)
                    mm.ReleaseAccess(id);
            }
        }

        private void DeliverToPostmaster(SpoolMessage spoolMessage)
        {
            try
            {
                try
                {
                    // Nothing is delivered when the configured mailbox is a local postmaster
                    // address. A local mailbox gets a filtered copy; any other address is added as
                    // a recipient with the return path as sender.
                    if (!mailman.IsLocalPostmasterAddress(mailman.settings.postMasterMailbox))
                    {
                        if (mailman.IsLocalAddress(mailman.settings.postMasterMailbox))
                        {
                            LocalRecipient recipient = new LocalRecipient(mailman.settings.postMasterMailbox);
                            // The first MoveToFolder action decides the folder; if the filters
                            // choose no folder move, no copy is stored.
                            ContentFilterAction2[] actions = GetContentFilterAction2(spoolMessage, recipient);

                            foreach (ContentFilterAction2 action in actions)
                            {
                                if (action.type == ContentFilterActionType2.MoveToFolder)
                                {
                                    // Stores through the recipient's own manager, without a
                                    // RequestMailbox call.
                                    recipient.MailboxManager.AddMessage(spoolMessage.Message.FilePath, action.argument, spoolMessage.Message.Size);
                                    break;
                                }
                            }
                        }
                        else
                        {
                            spoolMessage.AddRecipient(spoolMessage.HeaderFile.ReturnPath, mailman.settings.postMasterMailbox, "postmaster");
                        }
                    }
                }
                catch { }
            }
            finally
            {
                // Runs even on failure, so the postmaster copy is never tried twice.
                spoolMessage.PostmasterDeliveryCompleted();
            }
        }

        private void ReportSenderIsWhiteListed(LocalRecipient localRecipient)
        {
            // Counted once for the recipient's domain and once for the user.
            mailman.AddDomainStat(localRecipient.DomainName, Stats.DomainStatType.WhiteListedConnections, 1);
            mailman.AddUserStat(localRecipient.RecipientAddress, Stats.UserStatType.WhiteListedConnections, 1);
        }

        /// <summary>
        /// Picks the spam action from the weight. skipFiltering becomes true for any spam action
        /// other than a header add or subject prefix, so content filters do not override spam
        /// handling.
        /// </summary>
        private ContentFilterAction2[] GetSpamFilterAction(SpoolMessage spoolMessage, LocalRecipient localRecipient, out bool skipFiltering)
        {
            ContentFilterAction2[] actions = new ContentFilterAction2[0];
            skipFiltering = false;
            bool isWhiteListed = false;
            string hitString;
            // The weight and whitelist result come from the spam analyzer for this recipient.
            int spamWeight = SpamAnalyzer.GetSpamWeight(spoolMessage, localRecipient, out isWhiteListed, out hitString);
            if (isWhiteListed)
                ReportSenderIsWhiteListed(localRecipient);

            // Can set ranDomainFilter, ranGlobalFilter and spamLevel on the recipient; the
            // counters below read spamLevel.
            ContentFilterAction2 spamAction = Spam.GetSpamAction(localRecipient.User, localRecipient.Domain, spamWeight, ref localRecipient.ranDomainFilter, ref localRecipient.ranGlobalFilter, ref localRecipient.spamLevel);
            // Each level raises its own stat and the total, for both domain and user; "none" or
            // any other value counts nothing.
            switch (localRecipient.spamLevel)
            {
                case "low":
                    mailman.AddDomainStat(localRecipient.DomainName, Stats.DomainStatType.SpamLowMessagesReceived, 1);
                    mailman.AddUserStat(localRecipient.RecipientAddress, Stats.UserStatType.SpamLowMessagesReceived, 1);
                    mailman.AddDomainStat(localRecipient.DomainName, Stats.DomainStatType.TotalSpamReceived, 1);
                    mailman.AddUserStat(localRecipient.RecipientAddress, Stats.UserStatType.TotalSpamReceived, 1);
                    spamLowMessageCount++;
                    if (mailman.IsEnterprise)
                    {
                        Utilities.PerfCounterHelper.IncrementCounter("Spam Low Messages");
                        Utilities.PerfCounterHelper.IncrementCounter("Total Spam Messages");
                    }
                    break;
                case "medium":
                    mailman.AddDomainStat(localRecipient.DomainName, Stats.DomainStatType.SpamMedMessagesReceived, 1);
                    mailman.AddUserStat(localRecipient.RecipientAddress, Stats.UserStatType.SpamMedMessagesReceived, 1);
                    mailman.AddDomainStat(localRecipient.DomainName, Stats.DomainStatType.TotalSpamReceived, 1);
                    mailman.AddUserStat(localRecipient.RecipientAddress, Stats.UserStatType.TotalSpamReceived, 1);
                    spamMedMessageCount++;
                    if (mailman.IsEnterprise)
                    {
                        Utilities.PerfCounterHelper.IncrementCounter("Spam Medium Messages");
                        Utilities.PerfCounterHelper.IncrementCounter("Total Spam Messages");
                    }
                    break;
                case "high":
                    mailman.AddDomainStat(localRecipient.DomainName, Stats.DomainStatType.SpamHighMessagesReceived, 1);
                    mailman.AddUserStat(localRecipient.RecipientAddress, Stats.UserStatType.SpamHighMessagesReceived, 1);
                    mailman.AddDomainStat(localRecipient.DomainName, Stats.DomainStatType.TotalSpamReceived, 1);
                    mailman.AddUserStat(localRecipient.RecipientAddress, Stats.UserStatType.TotalSpamReceived, 1);
                    spamHighMessageCount++;
                    if (mailman.IsEnterprise)
                    {
                        Utilities.PerfCounterHelper.IncrementCounter("Spam High Messages");
                        Utilities.PerfCounterHelper.IncrementCounter("Total Spam Messages");
                    }
                    break;
            }

            if (spamAction != null && spamAction.type != ContentFilterActionType2.None)
            {
                actions = new ContentFilterAction2[] { spamAction };

                if (spamAction.type != ContentFilterActionType2.HeaderAdd && spamAction.type != ContentFilterActionType2.PreFixSubject)
                    skipFiltering = true;

                // The filter name shown in the delivery log records the spam weight.
                localRecipient.filterName = "Spam (Weight: " + spamWeight.ToString() + ")";
            }

            return actions;
        }

        /// <summary>
        /// Takes the first matching domain filter group. If none matches, it takes the first
        /// matching user group. Lists fall back to Inbox and unknown non-list recipients to bounce.
        /// When nothing is chosen, the result is Inbox.
        /// </summary>
        private ContentFilterAction2[] GetContentFilterAction2(SpoolMessage spoolMessage, LocalRecipient localRecipient)
        {
            ContentFilterAction2[] actions = new ContentFilterAction2[0];

            // Domain filters are skipped when the spam step or a forwarding parent already ran
            // them.
            if (!localRecipient.ranDomainFilter)
            {
                ContentFilterGroup[] domainFilters = localRecipient.Domain.settings.contentFilterGroups;
                for (int i = 0; i < domainFilters.Length; i++)
                {
                    // The first matching domain group wins and its actions replace the empty
                    // default.
                    bool contentFilterValue = DeliveryFiltering.CheckGroup(domainFilters[i], spoolMessage, localRecipient);
                    if (contentFilterValue)
                    {
                        localRecipient.filterName = domainFilters[i].title;
                        actions = domainFilters[i].actions;
                        localRecipient.ranDomainFilter = true;
                        break;
                    }
                }
            }

            // User filters are checked only when no domain group matched.
            if (actions.Length == 0)
            {
                if (localRecipient.User != null)
                {
                    ContentFilterGroup[] userFilters = localRecipient.User.Settings.contentFilterGroups;
                    for (int i = 0; i < userFilters.Length; i++)
                    {
                        if (DeliveryFiltering.CheckGroup(userFilters[i], spoolMessage, localRecipient))
                        {
                            localRecipient.filterName = userFilters[i].title;
                            actions = userFilters[i].actions;
                            break;
                        }

                    }
                }
                else if (mailman.IsList(localRecipient.RecipientAddress))
                {
                    // Lists without a matching filter go to the Inbox.
                    actions = new ContentFilterAction2[] { new ContentFilterAction2(false, ContentFilterActionType2.MoveToFolder, "Inbox") };
                }
                else
                {
                    // An address that is neither a user nor a list gets a Bounce action.
                    actions = new ContentFilterAction2[] { new ContentFilterAction2(true, ContentFilterActionType2.Bounce, "") };
                }
            }

            // Reached when the user has filters but none matched.
            if (actions.Length == 0)
            {
                actions = new ContentFilterAction2[] { new ContentFilterAction2(false, ContentFilterActionType2.MoveToFolder, "Inbox") };
            }

            return actions;
        }

        /// <summary>
        /// Checks groups in order. A SpamScore filter matches when the weight is at or above its
        /// first argument. Body-text filters match on containment, or on its absence for
        /// DoesNotContain.
        /// </summary>
        public ContentFilterAction2[] GetContentFilterAction2(Mime.MimeReader message, ContentFilterGroup[] filterGroups, int spamWeight)
        {
            bool containsText = false;
            int t_spamCheckValue = 0;
            // Any single matching filter returns its group's actions, so filters within a group
            // act as alternatives.
            foreach (ContentFilterGroup filterGroup in filterGroups)
            {
                foreach (ContentFilter2 filter in filterGroup.filters)
                {
                    if (filter.field == ContentFilterFieldType2.SpamScore)
                    {
                        try
                        {
                            // For example, argument "8" with weight 9 returns the group's actions;
                            // an argument that does not parse is skipped.
                            t_spamCheckValue = Convert.ToInt32(filter.searchArguments[0]);
                            if (spamWeight >= t_spamCheckValue)
                                return filterGroup.actions;
                        }
                        catch { }
                    }
                    else if (filter.field == ContentFilterFieldType2.MessageBodyOrAttachmentText)
                    {
                        // A DoesNotContain filter with no search argument returns the group's
                        // actions.
                        if (filter.type == ContentFilterType2.DoesNotContain)
                        {
                            if (filter.searchArguments.Length > 0 && message.Contains(filter.searchArguments[0]))
                                continue;
                            else
                                return filterGroup.actions;
                        }
                        else
                        {
                            if (filter.searchArguments.Length > 0 && message.Contains(filter.searchArguments[0]))
                                return filterGroup.actions;
                            else
                                continue;
                        }
                    }
                    else
                    {
                        string[] searchArgs = filter.searchArguments;
                        string sourceText = GetFilterText2(filter.field, message);

                        containsText = false;

                        if (containsText)
                            return filterGroup.actions;
                    }
                }
            }

            return new ContentFilterAction2[] { };
        }

        private string GetFilterText2(ContentFilterFieldType2 field, Mime.MimeReader message)
        {
            switch (field)
            {
                case ContentFilterFieldType2.AttachmentSize:
                    return "";
                case ContentFilterFieldType2.AttachmentType:
                    return "";
                case ContentFilterFieldType2.AttachmentCount:
                    return "";
                case ContentFilterFieldType2.AttachmentName:
                    return "";
                case ContentFilterFieldType2.AttachmentText:
                    return "";
                case ContentFilterFieldType2.AttachmentFileExtension:
                    return "";
                case ContentFilterFieldType2.Bcc:
                    return "";
                case ContentFilterFieldType2.Cc:
                    return "";
                case ContentFilterFieldType2.Sender:
                    return "";
                case ContentFilterFieldType2.From:
                    return "";
                case ContentFilterFieldType2.InternetHeaders:
                    return "";
                case ContentFilterFieldType2.MessageBodySize:
                    return "";
                case ContentFilterFieldType2.MessageCombinedSize:
                    return "";
                case ContentFilterFieldType2.MessageBodyOrAttachmentText:
                    return "";
                case ContentFilterFieldType2.MessageBodyText:
                    return "";
                case ContentFilterFieldType2.FromOrEnvelopeSender:
                    return "";
                case ContentFilterFieldType2.Recipient:
                    return "";
                case ContentFilterFieldType2.Sender_IP:
                    return "";
                case ContentFilterFieldType2.DestinationIP:
                    return "";
                case ContentFilterFieldType2.SpamScore:
                    return "";
                case ContentFilterFieldType2.Subject:
                    return "";
                case ContentFilterFieldType2.To:
                    return "";
                default:
                    return "";
            }
        }

        private void HandleRemoteArchiving(SpoolMessage spoolMessage)
        {
            try
            {
                // Outgoing archiving applies only to senders with a local return path.
                if (!mailman.IsLocalAddress(spoolMessage.HeaderFile.ReturnPath))
                    return;

                // The rule is found by the return path's domain, or by the domain behind it if
                // that name is an alias.
                MessageArchiveRule rule = GetMessageArchiveRule(spoolMessage.HeaderFile.ReturnPathDomain);
                if (rule != null && rule.outgoing && !spoolMessage.IsArchived(rule.domain))
                {
                    Archive(spoolMessage, rule.archivePath, rule.domain);
                }
            }
            catch { }
        }

        private void ReportOutgoingSpam(string sender)
        {
            // Raised with Interlocked because the remote queue raises this event.
            Interlocked.Increment(ref outgoingSpamCount);
            if (mailman.IsEnterprise)
                Utilities.PerfCounterHelper.IncrementCounter("Outgoing Spam Messages Blocked");
            string domain = StripDomain(sender);
            mailman.AddDomainStat(domain, Stats.DomainStatType.OutgoingSpamConnectionsBlocked, 1);
            mailman.AddUserStat(sender, Stats.UserStatType.OutgoingSpamConnectionsBlocked, 1);
        }
        #endregion

        #region Remote Delivery
        /// <summary>
        /// On the first attempt, type-3 ham is sampled and outgoing archiving runs, so retries do
        /// not repeat them.
        /// </summary>
        private void DoRemoteDelivery(SpoolMessage spoolMessage)
        {
            // RelayAttempts is 0 only on the first remote attempt, or after ResetRetries.
            if (spoolMessage.RelayAttempts == 0)
            {

                ReportType3Ham(spoolMessage);
                HandleRemoteArchiving(spoolMessage);
            }

            // The queue reports back through RemoteDeliveryFinished when the attempt ends.
            remoteDeliveryQueue.AddMessage(spoolMessage);
        }

        private void deliverySession_reportTerminatedConnectionEvent(DeliverySessionStatArgs args)
        {
            // Interlocked, as are the other connection stats, because these come from the remote
            // queue's events.
            Interlocked.Add(ref this.smtpOutTerminatedConnections, args.value);
        }

        private void deliverySession_reportNewConnectionsEvent(DeliverySessionStatArgs args)
        {
            Interlocked.Add(ref this.smtpOutNewConnections, args.value);
        }

        private void deliverySession_reportFailedConnectionsEvent(DeliverySessionStatArgs args)
        {
            Interlocked.Add(ref this.smtpOutFailedConnections, args.value);
        }

        private void deliverySession_reportBandwidthEvent(DeliverySessionStatArgs args)
        {
            Interlocked.Add(ref this.smtpOutBandwidth, args.value);
            // Priority 1..10 maps to slots 0..9; other priorities add only to the total.
            int index = args.messagePriority - 1;
            if (index >= 0 && index < this.smtpOutBandwidthByPriority.Length)
                Interlocked.Add(ref this.smtpOutBandwidthByPriority[index], args.value);
        }

        /// <summary>
        /// Runs when a remote attempt ends. It counts the attempt, writes the retry state to the
        /// header file, completes successes and gathers bounces. A 5xx reply bounces at once. Code
        /// 600 bounces after bounceDNSErrorsAfterXAttempts. Any other failure bounces only once all
        /// retryOffsets are used up.
        /// </summary>
        private void RemoteDeliveryFinished(RemoteDeliveryResultsEventArgs args)
        {
            List<RemoteDeliveryRecipientResult> bounceList = new List<RemoteDeliveryRecipientResult>();
            // True on the attempt that follows the last scheduled retry; then every failure that
            // is still open bounces.
            bool isComplete = false;
            bool isCatchAllBounce = false;

            // increment spoolMessage.RelayAttempts
            if (args.spoolMessage.RelayAttempts >= retryOffsets.Length)
                isComplete = true;
            else
                args.spoolMessage.NextRelayAttempt = DateTime.Now + retryOffsets[args.spoolMessage.RelayAttempts];
            // With the default offsets of 10, 10, 20 and 60 minutes, results 1 to 4 schedule those
            // waits. On the fifth result RelayAttempts is already 4, so isComplete is true.
            args.spoolMessage.RelayAttempts++;
            // On the final attempt NextRelayAttempt is not changed, so the header keeps the
            // previous retry time.
            args.spoolMessage.HeaderFile.NextRetry = args.spoolMessage.NextRelayAttempt;
            args.spoolMessage.HeaderFile.Retrys++;
            // Retry state is written to the header file before the results are handled.
            args.spoolMessage.HeaderFile.Write();

            // Failed recipients that are not bounced stay uncompleted and are sent again after
            // NextRelayAttempt.
            foreach (RemoteDeliveryRecipientResult result in args.resultList)
            {
                if (result.result.succeeded)
                {
                    RecipientCompleted(args.spoolMessage, result.recipient, CompletionResult.Delivered, RecipientType.Remote);
                }
                else
                {
                    // Keeps the last error code and text on the recipient.
                    result.recipient.lastError = result.result.errorCode + " " + result.result.errorText;

                    // For example, with bounceDNSErrorsAfterXAttempts 3, a 600 on the first or
                    // second result is kept for retry and on the third it bounces.
                    if (result.result.errorCode == 600 && args.spoolMessage.RelayAttempts >= mailman.settings.bounceDNSErrorsAfterXAttempts)
                    {
                        if (result.recipient.irs.catchAllDescendant)
                            isCatchAllBounce = true;

                        bounceList.Add(result);
                    }
                    else if (result.result.errorCode >= 500 && result.result.errorCode < 600)
                    {
                        // A 5xx reply is permanent and bounces on any attempt.
                        if (result.recipient.irs.catchAllDescendant)
                            isCatchAllBounce = true;

                        bounceList.Add(result);
                    }
                    else if (isComplete)
                    {
                        if (result.recipient.irs.catchAllDescendant)
                            isCatchAllBounce = true;

                        // A zero error code gets a generic connection-failure text for the bounce.
                        if (result.result.errorCode == 0)
                            result.result.errorText = "Failed all attempts to connect to recipients mail server";

                        bounceList.Add(result);
                    }
                }
            }

            if (bounceList.Count > 0)
            {
                // If any bounced recipient is a catch-all descendant, the whole batch is treated
                // as catch-all.
                Bounce(args.spoolMessage, bounceList, isCatchAllBounce);
            }

            // Runs after every result, whether or not anything bounced.
            args.spoolMessage.ReportDeliveries();
        }

        private void RecipientCompleted(SpoolMessage spoolMessage, Recipient recipient, CompletionResult completionResult, RecipientType recipientType)
        {
            spoolMessage.RecipientCompleted(recipient);
            // Counts both local and remote completions.
            this.deliveryCount++; // local and remote

            switch (recipientType)
            {
                case RecipientType.Local:
                    try
                    {
                        if (spoolMessage.Message.Header["X-SmarterMail-Event"].Trim().Length == 0)
                        {
                            // The sender counts as local when its return path is a local address;
                            // that decides whether event 30001 also fires.
                            bool isIntraDomain = mailman.IsLocalAddress(spoolMessage.HeaderFile.ReturnPath);
                            List<EvbeDex.Events.EventArgument> eventArgs = new List<EvbeDex.Events.EventArgument>();
                            eventArgs.Add(new EvbeDex.Events.EventArgumentString("toaddress", recipient.RecipientAddress));
                            eventArgs.Add(new EvbeDex.Events.EventArgumentString("emailaddress", recipient.RecipientAddress));
                            eventArgs.Add(new EvbeDex.Events.EventArgumentString("todomain", recipient.DomainName));
                            eventArgs.Add(new EvbeDex.Events.EventArgumentString("fromaddress", spoolMessage.HeaderFile.ReturnPath));
                            eventArgs.Add(new EvbeDex.Events.EventArgumentString("fromdomain", spoolMessage.HeaderFile.ReturnPathDomain));
                            eventArgs.Add(new EvbeDex.Events.EventArgumentString("subject", spoolMessage.Message.Header["subject"]));
                            eventArgs.Add(new EvbeDex.Events.EventArgumentString("spamlevel", recipient.spamLevel));
                            eventArgs.Add(new EvbeDex.Events.EventArgumentInt("sizekb", (int)(spoolMessage.Size / 1024)));
                            eventArgs.Add(new EvbeDex.Events.EventArgumentBool("intradomain", isIntraDomain));

                            // Events are not fired for messages that carry X-SmarterMail-Event,
                            // which stops event mail from triggering more events.
                            mailman.eventManager.FireEvent(30000, eventArgs);
                            if (isIntraDomain)
                                mailman.eventManager.FireEvent(30001, eventArgs);
                        }
                    }
                    catch { }

                    localDeliveryCount++;
                    break;
                case RecipientType.Remote:
                    try
                    {
                        if (spoolMessage.Message.Header["X-SmarterMail-Event"].Trim().Length == 0)
                        {
                            List<EvbeDex.Events.EventArgument> eventArgs = new List<EvbeDex.Events.EventArgument>();
                            eventArgs.Add(new EvbeDex.Events.EventArgumentString("toaddress", recipient.RecipientAddress));
                            eventArgs.Add(new EvbeDex.Events.EventArgumentString("todomain", recipient.DomainName));
                            eventArgs.Add(new EvbeDex.Events.EventArgumentString("fromaddress", spoolMessage.HeaderFile.ReturnPath));
                            eventArgs.Add(new EvbeDex.Events.EventArgumentString("emailaddress", spoolMessage.HeaderFile.ReturnPath));
                            eventArgs.Add(new EvbeDex.Events.EventArgumentString("fromdomain", spoolMessage.HeaderFile.ReturnPathDomain));
                            eventArgs.Add(new EvbeDex.Events.EventArgumentString("spamlevel", recipient.spamLevel));
                            eventArgs.Add(new EvbeDex.Events.EventArgumentString("subject", spoolMessage.Message.Header["subject"]));
                            eventArgs.Add(new EvbeDex.Events.EventArgumentInt("sizekb", (int)(spoolMessage.Size / 1024)));
                            eventArgs.Add(new EvbeDex.Events.EventArgumentBool("intradomain", false));

                            // Remote completions fire only event 30001, with emailaddress set to
                            // the sender rather than the recipient.
                            mailman.eventManager.FireEvent(30001, eventArgs);
                        }
                    }
                    catch { }

                    try
                    {
                        // Each remote completion counts one message against the sender's throttle.
                        ThrottleHelper.ReportThrottleValue(spoolMessage, ThrottleType.Messages, 1);
                    }
                    catch { }

                    // Uses the priority SetPriority chose for this message.
                    this.IncrementRemoteDeliveryCounters(spoolMessage.Priority);
                    break;
            }

            if (this.log != null)
                this.log.Add(String.Format("[{3}] Delivery for {0} to {1} has completed ({2})", spoolMessage.HeaderFile.ReturnPath,
                                                                                recipient.RecipientAddress,
                                                                                completionResult.ToString(),
                                                                                spoolMessage.ID), LogLevels.Sensitive);
        }

        /// <summary>
        /// Locked because remote results arrive on queue threads.
        /// </summary>
        private void IncrementRemoteDeliveryCounters(int priority)
        {
            // The same lock covers the total and the per-priority array, so they are raised
            // together.
            lock (deliveryCountLockObj)
            {
                remoteDeliveryCount++;
                int index = priority - 1;
                if (index >= 0 && index < this.remoteDeliveryCountsByPriority.Length)
                    this.remoteDeliveryCountsByPriority[index]++;
                if (mailman.IsEnterprise)
                    Utilities.PerfCounterHelper.IncrementCounter("Outgoing Messages");
            }
        }

        /// <summary>
        /// Local counterpart of RecipientCompleted, ending with a log summary built from the
        /// recipient's flags.
        /// </summary>
        private void LocalRecipientCompleted(SpoolMessage spoolMessage, LocalRecipient recipient)
        {
            spoolMessage.RecipientCompleted(recipient);

            if (spoolMessage.Message.Header["X-SmarterMail-Event"].Trim().Length == 0)
            {
                try
                {
                    bool isIntraDomain = mailman.IsLocalAddress(spoolMessage.HeaderFile.ReturnPath);
                    List<EvbeDex.Events.EventArgument> eventArgs = new List<EvbeDex.Events.EventArgument>();
                    eventArgs.Add(new EvbeDex.Events.EventArgumentString("toaddress", recipient.RecipientAddress));
                    eventArgs.Add(new EvbeDex.Events.EventArgumentString("emailaddress", recipient.RecipientAddress));
                    eventArgs.Add(new EvbeDex.Events.EventArgumentString("todomain", recipient.DomainName));
                    eventArgs.Add(new EvbeDex.Events.EventArgumentString("fromaddress", spoolMessage.HeaderFile.ReturnPath));
                    eventArgs.Add(new EvbeDex.Events.EventArgumentString("fromdomain", spoolMessage.HeaderFile.ReturnPathDomain));
                    eventArgs.Add(new EvbeDex.Events.EventArgumentString("subject", spoolMessage.Message.Header["subject"]));
                    eventArgs.Add(new EvbeDex.Events.EventArgumentString("spamlevel", recipient.spamLevel));
                    eventArgs.Add(new EvbeDex.Events.EventArgumentInt("sizekb", (int)(spoolMessage.Size / 1024)));
                    eventArgs.Add(new EvbeDex.Events.EventArgumentBool("intradomain", isIntraDomain));

                    mailman.eventManager.FireEvent(30000, eventArgs);
                    if (isIntraDomain)
                        mailman.eventManager.FireEvent(30001, eventArgs);
                }
                catch { }
            }
            // Plain increments, like those in RecipientCompleted.
            deliveryCount++; // local and remote
            localDeliveryCount++; // local only


            string logString2 = "";

            // For example, a recipient forwarded with delete-on-forward logs "Forwarded Deleted",
            // one delivered normally logs "Delivered".
            if (recipient.bounced)
                logString2 = "Bounced ";
            if (recipient.forwarded)
                logString2 += "Forwarded ";
            if (recipient.deleted)
                logString2 += "Deleted ";
            else if (recipient.delivered)
                logString2 += "Delivered";

            if (logString2.Length == 0)
                logString2 = "No action taken";

            if (log != null)
                log.Add(String.Format("[{3}] Delivery for {0} to {1} has completed ({2}) Filter: {4}", spoolMessage.HeaderFile.ReturnPath,
                                                                                recipient.RecipientAddress,
                                                                                logString2.Trim(),
                                                                                spoolMessage.ID,
                                                                                recipient.filterName), LogLevels.Sensitive);
        }

        private bool IsAutoResponseAllowed(SpoolMessage spoolMessage)
        {
            string messageSPF = "";

            try
            {
                // The sender IP is read from the message header.
                string ip = spoolMessage.Message.Header.SendersIP;
                // A blacklisted sender IP blocks the reply even for local senders, because this
                // check comes first.
                if (mailman.settings.AccessManagers_Smtp.IsBlackListed(ip))
                    return false;

                // Local senders skip the SPF restriction levels.
                if (mailman.IsLocalAddress(spoolMessage.HeaderFile.ReturnPath))
                    return true;

                // spfPass needs "spf_pass" in the spam header; spfNotFail refuses on "spf_fail" or
                // "spf_softfail"; other levels allow.
                switch (mailman.settings.arRestrictionLevel)
                {
                    case AutoResponseRestrictionLevel.disableAllAutoResponses:
                        return false;
                    case AutoResponseRestrictionLevel.spfPass:
                        messageSPF = spoolMessage.SpamHeaderValue.ToLowerInvariant();
                        if (messageSPF.IndexOf("spf_pass") == -1)
                            return false;
                        break;
                    case AutoResponseRestrictionLevel.spfNotFail:
                        messageSPF = spoolMessage.SpamHeaderValue.ToLowerInvariant();
                        if (messageSPF.IndexOf("spf_fail") != -1 || messageSPF.IndexOf("spf_softfail") != -1)
                            return false;
                        break;
                }
            }
            catch { }

            return true;
        }

        /// <summary>
        /// Bounce rules are checked only for non-local senders whose IP is on the SMTP blacklist.
        /// Everything else, including errors, allows the bounce.
        /// </summary>
        private bool IsBounceAllowed(SpoolMessage spoolMessage)
        {
            string messageSPF = "";

            try
            {
                if (mailman.IsLocalAddress(spoolMessage.HeaderFile.ReturnPath))
                {
                    return true;
                }

                string ip = spoolMessage.Message.Header.SendersIP;
                if (!mailman.settings.AccessManagers_Smtp.IsBlackListed(ip))
                {
                    return true;
                }

                // For example, with spfPass a header containing "spf_pass" allows the bounce and
                // anything else refuses it.
                switch (mailman.settings.cfBounceRestrictionLevel)
                {
                    case ContentFilterBounceRestrictionLevel.unlimitedBounces:
                        return true;
                    case ContentFilterBounceRestrictionLevel.disabledByAdmin:
                        return false;
                    case ContentFilterBounceRestrictionLevel.spfPass:
                        messageSPF = spoolMessage.SpamHeaderValue.ToLowerInvariant();
                        if (messageSPF.IndexOf("spf_pass") != -1)
                        {
                            return true;
                        }
                        else
                        {
                            return false;
                        }
                    case ContentFilterBounceRestrictionLevel.spfNotFail:
                        messageSPF = spoolMessage.SpamHeaderValue.ToLowerInvariant();
                        if (messageSPF.IndexOf("spf_fail") != -1 || messageSPF.IndexOf("spf_softfail") != -1)
                        {
                            return false;
                        }
                        else
                        {
                            return true;
                        }
                }
            }
            catch { }
            return true;
        }

        /// <summary>
        /// Suppresses bounces only when every result was an outgoing block and bounceOutgoingBlocks
        /// is off. With an empty return path there is no bounce. A catch-all descendant or a
        /// refused bounce is marked Deleted. All recipients are completed either way.
        /// </summary>
        private void Bounce(SpoolMessage spoolMessage, List<RemoteDeliveryRecipientResult> resultList, bool isCatchAllBounce)
        {
            CompletionResult completionResult = CompletionResult.Bounced;
            // True only when the list is non-empty and every result is an outgoing block.
            bool outboundBlocked = resultList.Count > 0;
            foreach (RemoteDeliveryRecipientResult result in resultList)
                outboundBlocked = outboundBlocked && result.result.isOutgoingBlock;

            if (!outboundBlocked || (mailman.settings.bounceOutgoingBlocks && outboundBlocked != false))
            {
                if (spoolMessage.HeaderFile.ReturnPath.Trim() == "")
                {
                    // An empty return path cannot be bounced to. The message may go to the
                    // postmaster instead, and the recipients are still completed as Bounced.
                    if (mailman.settings.doubleBounceOption == DoubleBounceOption.deliverToPostmaster)
                        DeliverToPostmaster(spoolMessage);
                }
                else
                {
                    if (resultList.Count > 0)
                    {
                        // see if we can accept bounces for the message
                        if (IsBounceAllowed(spoolMessage))
                        {
                            if (!isCatchAllBounce || mailman.settings.allowSystemResponsesToCatchallMessages)
                            {
                                // One bounce is written to the next spool path for all results in
                                // the list.
                                Bouncer.Bounce(spoolManager.NextPath, spoolMessage, resultList, log);
                            }
                            else
                            {
                                completionResult = CompletionResult.Deleted;
                            }
                        }
                        else
                        {
                            completionResult = CompletionResult.Deleted;
                        }
                    }
                }
            }

            // Every recipient in the list is completed, whatever happened above.
            foreach (RemoteDeliveryRecipientResult result in resultList)
            {
                RecipientCompleted(spoolMessage, result.recipient, completionResult, RecipientType.Remote);
            }
        }

        private void Bounce(SpoolMessage spoolMessage, Recipient recipient, BounceReason bounceReason)
        {
            // Wraps one recipient so the list overload handles it.
            List<Recipient> recipientList = new List<Recipient>();
            recipientList.Add(recipient);
            Bounce(spoolMessage, recipientList, bounceReason);
        }

        /// <summary>
        /// Local bounce reasons are turned into SMTP-style results so the same Bouncer path can be
        /// used. Only RecipientRefusedBySmtpServer sets an error code.
        /// </summary>
        private void Bounce(SpoolMessage spoolMessage, List<Recipient> recipientList, BounceReason bounceReason)
        {
            CompletionResult completionResult = CompletionResult.Bounced;

            if (spoolMessage.HeaderFile.ReturnPath.Trim() == "")
            {
                if (mailman.settings.doubleBounceOption == DoubleBounceOption.deliverToPostmaster)
                    DeliverToPostmaster(spoolMessage);
            }
            else
            {
                // see if we can accept bounces for the message
                if (IsBounceAllowed(spoolMessage))
                {
                    // One result object is shared by every recipient in the list.
                    SmtpRecipientResult result = new SmtpRecipientResult();
                    result.succeeded = false;

                    switch (bounceReason)
                    {
                        case BounceReason.FailedAllAttempts:
                            result.errorText = "Failed multiple send attempts";
                            break;
                        case BounceReason.RecipientRefusedBySmtpServer:
                            result.errorCode = 550;
                            result.errorText = "Invalid address";
                            break;
                        case BounceReason.RejectedByRecipient:
                            result.errorText = "Recipient spam or content filter rejected the message";
                            break;
                        case BounceReason.SizeLimitExceeded:
                            result.errorText = "Message exceeded the domain's maximum message size limit";
                            break;
                        case BounceReason.MailboxSizeLimitExceeded:
                            result.errorText = "The mailbox is full";
                            break;
                        case BounceReason.DomainSizeLimitExceeded:
                            result.errorText = "The domain size limit has been exceeded";
                            break;
                        case BounceReason.RecipientDoesNotExist:
                            result.errorText = "The recipient does not exist";
                            break;
                    }

                    List<RemoteDeliveryRecipientResult> remoteDeliveryRecipientResultList = new List<RemoteDeliveryRecipientResult>();
                    for (int i = 0; i < recipientList.Count; i++)
                    {
                        RemoteDeliveryRecipientResult recipientResult = new RemoteDeliveryRecipientResult(recipientList[i], result);
                        remoteDeliveryRecipientResultList.Add(recipientResult);
                    }

                    Bouncer.Bounce(spoolManager.NextPath, spoolMessage, remoteDeliveryRecipientResultList, log);
                }
                else
                {
                    completionResult = CompletionResult.Deleted;
                }
            }

            for (int i = 0; i < recipientList.Count; i++)
            {
                // Every recipient here is completed as Remote, so remote counters and throttle
                // values move for local recipients as well.
                RecipientCompleted(spoolMessage, recipientList[i], completionResult, RecipientType.Remote);
            }
        }

        private MessageArchiveRule GetMessageArchiveRule(string domain)
        {
            // A direct domain rule is looked up by its hash key first.
            string ruleName = MessageArchiveRule.GetHashKey(domain);
            // A direct domain rule is tried first, then the rule for the domain this alias maps
            // to.
            MessageArchiveRule rule = (MessageArchiveRule)mailman.settings.DomainArchiveRuleHT[ruleName];

            if (rule == null)
            {
                // The alias is resolved to its real domain and the rule is looked up again.
                ruleName = MessageArchiveRule.GetHashKey(mailman.GetDomainNameFromAlias(domain));
                rule = (MessageArchiveRule)mailman.settings.DomainArchiveRuleHT[ruleName];
            }

            return rule;
        }
        #endregion

        #region Misc
        private string[] CatchAll(Domain domain)
        {
            Alias alias = null;
            // Used only when catch-all is enabled and its alias exists; an empty result leads
            // DoLocalDelivery to the bounce path.
            if (domain.settings.caRestrictionLevel == CatchAllRestrictionLevel.enabled && domain.GetAlias(domain.settings.catchAll, out alias))
                return alias.AliasTargetList;
            return new string[0];
        }

        private bool ViolatesSizeLimit(SpoolMessage spoolMessage)
        {
            // For example, a limit of 10240 KB and a 10486784-byte message give 10241, which
            // violates; exactly 10485760 bytes does not. A sender without a domain has no limit.
            int messageSizeLimit = 0;
            if (spoolMessage.SendersDomain != null)
                messageSizeLimit = spoolMessage.SendersDomain.settings.maxMessageSize;

            //messageSizeLimit is in KB.  spooMessage.Message.Size returns the message size in bytes
            if (messageSizeLimit != 0 && spoolMessage.Message.Size / 1024 > messageSizeLimit)
                return true;

            return false;
        }
        #endregion

        #region ThreadCount Methods
        /// <summary>
        /// Only records the release; ThreadCount applies it on the next read.
        /// </summary>
        private void ThreadReleased()
        {
            lock (threadCountLockObj)
            {
                ++freedThreadCount;
            }
        }

        private void ThreadSpamReleased()
        {
            lock (threadSpamCountLockObj)
            {
                ++freedSpamThreadCount;
            }
        }
        #endregion

        #region Spam
        private void RestartClamD()
        {
            // Each step's errors are ignored so one failure does not stop the next.
            try { if (this.clamDProcess != null) this.clamDProcess.Kill(); }
            catch (Exception) { }
            try { if (this.freshClamProcess != null) this.freshClamProcess.Kill(); }
            catch (Exception) { }

            try { this.StartClamD(); }
            catch (Exception) { }
        }

        /// <summary>
        /// Local clamd only. It starts freshclam on a background thread at most every six hours,
        /// writes a default clamd.conf if none exists, and reuses a running clamd process before
        /// starting a new one.
        /// </summary>
        private void StartClamD()
        {
            // Remote clamd and a disabled clamd both skip all local process handling.
            if (!mailman.settings.spamCheckClamDEnabled) return;
            if (mailman.settings.spamCheckClamDRemote) return;

            string clamRoot = Path.Combine(EvbeDex.ZallaLio.MailStore.DataManager.mailRootPath, "Clam");
            // The current Windows identity, compared with the log files' owners below.
            WindowsPrincipal user = new WindowsPrincipal(WindowsIdentity.GetCurrent());

            // Throws if the Clam folder cannot be created; LoadOperationalSettings catches and
            // logs it.
            this.VerifyClamPath(clamRoot);

            #region freshclam
            FileSecurity fs;

            // Also runs when no definition date has been recorded yet.
            if (DateTime.Now > nextFreshClam || mailman.settings.spamCheckClamDVirusDefs == DateTime.MinValue)
            {
                // create file if it doesn't exist
                if (!File.Exists(Path.Combine(clamRoot, @"log\freshclam.log")))
                {
                    // Close releases the handle Create opens, so the log is not held open.
                    File.Create(Path.Combine(clamRoot, @"log\freshclam.log")).Close();
                }
                else // locked file - take ownership and recreate the file - thus making user have full control
                {
                    fs = new FileSecurity(Path.Combine(clamRoot, @"log\freshclam.log"), AccessControlSections.All);
                    // Only a log owned by this account is recreated.
                    if (user.Identity.Name.ToLowerInvariant() == fs.GetOwner(typeof(NTAccount)).Value.ToLowerInvariant())
                    {
                        // A log owned by this account but with no explicit access rules is
                        // recreated, so it gets default permissions.
                        if (fs.GetAccessRules(false, true, typeof(NTAccount)).Count == 0)
                        {
                            File.Delete(Path.Combine(clamRoot, @"log\freshclam.log"));
                            File.Create(Path.Combine(clamRoot, @"log\freshclam.log")).Close();
                        }
                    }
                }

                // Scheduled six hours ahead even when the existing update thread is still alive
                // and no new one starts. In that case the return that follows also skips the clamd
                // section for this call.
                nextFreshClam = DateTime.Now.AddHours(6);
                // only have one freshclam process going at a time.
                if (ClamDUpdater != null && ClamDUpdater.IsAlive)
                    return;

                System.Threading.ThreadStart tfUpdateClamD = new System.Threading.ThreadStart(UpdateClamD);
                ClamDUpdater = new Thread(tfUpdateClamD);
                ClamDUpdater.Start();
            }
            #endregion freshclam

            #region clamd
            // clamd is started or adopted only when there is no live process handle.
            if (this.clamDProcess == null || this.clamDProcess.HasExited)
            {
                // Without the clamd binary nothing is started.
                if (File.Exists(Path.Combine(clamRoot, @"bin\clamd.exe")))
                {
                    // create file if it doesn't exist
                    if (!File.Exists(Path.Combine(clamRoot, @"log\clamd.log")))
                    {
                        File.Create(Path.Combine(clamRoot, @"log\clamd.log")).Close();
                    }
                    else // locked file - take ownership and recreate the file, thus making users have full control
                    {
                        fs = new FileSecurity(Path.Combine(clamRoot, @"log\clamd.log"), AccessControlSections.All);
                        if (user.Identity.Name.ToLowerInvariant() == fs.GetOwner(typeof(NTAccount)).Value.ToLowerInvariant())
                        {
                            if (fs.GetAccessRules(false, true, typeof(NTAccount)).Count == 0)
                            {
                                File.Delete(Path.Combine(clamRoot, @"log\clamd.log"));
                                File.Create(Path.Combine(clamRoot, @"log\clamd.log")).Close();
                            }
                        }
                    }

                    // Written only when missing, so an existing clamd.conf is kept as is.
                    if (!File.Exists(Path.Combine(clamRoot, @"etc\clamd.conf")))
                    {
                        StreamWriter sw = new StreamWriter(Path.Combine(clamRoot, @"etc\clamd.conf"));
                        try
                        {
                            // The buffer's capacity is passed as its length to GetShortPathName.
                            StringBuilder shortPath = new StringBuilder(255);
                            // Short 8.3 paths keep spaces out of the clamd config values.
                            GetShortPathName(clamRoot, shortPath, shortPath.Capacity);
                            sw.WriteLine(String.Format(@"LogFile {0}
LogFileMaxSize 1M
LogTime yes
LogFileUnlock yes
TemporaryDirectory {2}
DatabaseDirectory {3}
FixStaleSocket yes
TCPSocket 3310
TCPAddr 127.0.0.1
MaxConnectionQueueLength 30
StreamMaxLength 5M
MaxThreads 100
ReadTimeout 60
IdleTimeout 60
MaxDirectoryRecursion 15
FollowDirectorySymlinks yes
FollowFileSymlinks yes
SelfCheck 1800
AllowSupplementaryGroups yes
ExitOnOOM yes
ScanPE yes
ScanOLE2 yes
ScanMail yes
MailFollowURLs no
ScanHTML yes
ScanArchive yes", new object[] { Path.Combine(shortPath.ToString(), @"log\clamd.log"), Path.Combine(shortPath.ToString(), "clamd.pid"), Path.Combine(shortPath.ToString(), "tmp"), Path.Combine(shortPath.ToString(), @"share\clamav"), Path.Combine(shortPath.ToString(), "clamd.sock") }));
                            sw.Close();
                        }
                        finally
                        {
                            if (sw != null)
                                ((IDisposable)sw).Dispose();
                        }
                    }

                    // Any running clamd process is adopted, even one started outside this manager.
                    Process[] processesByName = Process.GetProcessesByName("clamd");
                    if (processesByName.Length > 0)
                    {
                        clamDProcess = processesByName[0];
                        return;
                    }
                    #region clear sock and pid

                    // A stale socket or pid file left from a crash is removed before clamd starts.
                    if (File.Exists(Path.Combine(clamRoot, "clamd.sock")))
                        File.Delete(Path.Combine(clamRoot, "clamd.sock"));
                    if (File.Exists(Path.Combine(clamRoot, "clamd.pid")))
                        File.Delete(Path.Combine(clamRoot, "clamd.pid"));
                    #endregion clear sock and pid

                    // Both paths are relative to the working directory set below.
                    ProcessStartInfo startInfo = new ProcessStartInfo(@"bin\clamd.exe", "-c etc\\clamd.conf");
                    startInfo.WindowStyle = ProcessWindowStyle.Hidden;
                    startInfo.WorkingDirectory = clamRoot;

                    // The handle is kept so RestartClamD can kill this process later.
                    this.clamDProcess = Process.Start(startInfo);
                }
            }
            #endregion clamd
        }

        /// <summary>
        /// Runs freshclam and waits for it. The newest write time of the daily database files or
        /// folder is then recorded as the virus definition date. All errors are swallowed.
        /// </summary>
        private void UpdateClamD()
        {
            try
            {
                lock (freshClamLockObj)
                {
                    // The lock spans the whole update, including waiting for freshclam.
                    string clamRoot = Path.Combine(EvbeDex.ZallaLio.MailStore.DataManager.mailRootPath, "Clam");

                    // Without the freshclam binary nothing is done.
                    if (File.Exists(Path.Combine(clamRoot, @"bin\freshclam.exe")))
                    {
                        // Makes sure the etc folder exists before the config is written.
                        VerifyClamPath(Path.Combine(clamRoot, @"etc\"));

                        // Written only when missing, so an existing freshclam.conf is kept.
                        if (!File.Exists(Path.Combine(clamRoot, @"etc\freshclam.conf")))
                        {
                            StreamWriter sw = new StreamWriter(Path.Combine(clamRoot, @"etc\freshclam.conf"));
                            try
                            {
                                StringBuilder shortPath = new StringBuilder(255);
                                GetShortPathName(clamRoot, shortPath, shortPath.Capacity);
                                sw.Write(String.Format(@"DatabaseDirectory {0}
UpdateLogFile {1}
PidFile {2}
AllowSupplementaryGroups yes
DNSDatabaseInfo current.cvd.clamav.net
DatabaseMirror database.clamav.net
MaxAttempts 3
Checks 24
NotifyClamd {3}", new object[] { Path.Combine(shortPath.ToString(), @"share\clamav"), Path.Combine(shortPath.ToString(), @"log\freshclam.log"), Path.Combine(shortPath.ToString(), @"freshclam.pid"), Path.Combine(shortPath.ToString(), @"etc\clamd.conf") }));
                                sw.Close();
                            }
                            finally
                            {
                                if (sw != null)
                                    ((IDisposable)sw).Dispose();
                            }
                        }

                        if (File.Exists(Path.Combine(clamRoot, @"bin\freshclam.exe")))
                        {
                            // Runs from the Clam root with the relative config path.
                            ProcessStartInfo startinfo = new ProcessStartInfo(@"bin\freshclam.exe", "--config-file=etc\\freshclam.conf");
                            startinfo.WindowStyle = ProcessWindowStyle.Hidden;
                            startinfo.WorkingDirectory = clamRoot;

                            Process updater = Process.Start(startinfo);
                            this.freshClamProcess = updater;
                            // Blocks this background thread, not the delivery loop, until
                            // freshclam exits.
                            updater.WaitForExit();

                            // FileInfo on a missing file reports a very early default time, so a
                            // missing daily file simply loses the comparison.
                            FileInfo fi = new FileInfo(Path.Combine(clamRoot, @"share\clamav\daily.cvd"));
                            DateTime virusDefinitionUpdated = fi.LastWriteTime;

                            FileInfo fi2 = new FileInfo(Path.Combine(clamRoot, @"share\clamav\daily.cld"));
                            if (fi2.LastWriteTime > virusDefinitionUpdated)
                                virusDefinitionUpdated = fi2.LastWriteTime;

                            // The daily.inc folder's write time is compared as well.
                            DirectoryInfo di = new DirectoryInfo(Path.Combine(clamRoot, @"share\clamav\daily.inc"));
                            if (di.LastWriteTime > virusDefinitionUpdated)
                                virusDefinitionUpdated = di.LastWriteTime;

                            // The newest of the three times becomes the recorded definition date.
                            mailman.settings.spamCheckClamDVirusDefs = virusDefinitionUpdated;
                        }
                    }
                }
            }
            catch { }
        }

        /// <summary>
        /// Starts spamd only if some configured SpamAssassin server is not multithreaded. An
        /// existing spamd process is reused.
        /// </summary>
        private void StartSpamAssassin()
        {
            // The root is computed before the enabled check; nothing else happens when
            // SpamAssassin is off.
            string spamAssassinRoot = Path.Combine(EvbeDex.ZallaLio.MailStore.DataManager.mailRootPath, "SpamAssassin");
            if (!mailman.settings.spamCheckSpamAssassinEnabled)
                return;

            // An empty server list counts as all multithreaded, so no spamd is started.
            bool allMultithread = true;
            foreach (EvbeDex.ZallaLio.MailStore.Spam1.SpamAssassinVars server in mailman.settings.spamAssassinServers)
                if (!server.SpamAssassinMultithread)
                    allMultithread = false;

            if (allMultithread)
                return;

            // Creates the SpamAssassin root if needed, and throws if it still does not exist.
            VerifyClamPath(spamAssassinRoot);

            if (this.spamAssassinProcess == null || this.spamAssassinProcess.HasExited)
            {
                if (File.Exists(Path.Combine(spamAssassinRoot, @"spamd.exe")))
                {
                    // Written only when missing, so an existing local.cf is kept.
                    if (!File.Exists(Path.Combine(spamAssassinRoot, @"etc\spamassassin\local.cf")))
                    {
                        StreamWriter sw = new StreamWriter(Path.Combine(spamAssassinRoot, @"etc\spamassassin\local.cf"));
                        try
                        {
                            sw.WriteLine(@"# This is the right place to customize your installation of SpamAssassin.
###########################################################################

required_score      4
bayes_auto_learn 1
use_bayes 1
ok_locales all
report_safe 1
rewrite_header Subject *****SPAM*****

dns_available yes

bayes_auto_learn_threshold_nonspam 0.05

bayes_auto_learn_threshold_spam 11.0

rbl_timeout  20
dcc_timeout  10

score DCC_CHECK  0 3.6 0 4.0
score NO_DNS_FOR_FROM  0
score UNPARSEABLE_RELAY 0
score RCVD_IN_NJABL_PROXY 0 (1.0) 0 (1.0)
score RCVD_IN_NJABL_RELAY 0 2.0 0 2.0
score RCVD_IN_NJABL_SPAM 0 (1.0) 0 (1.0)
score RCVD_IN_SORBS_MISC 0 1.0 0 1.0
score RCVD_IN_SORBS_HTTP 0 1.0 0 1.0
score RCVD_IN_SORBS_SMTP 0 (1.0) 0 (1.0)

clear_report_template
clear_unsafe_report_template
");
                            sw.Close();
                        }
                        finally
                        {
                            if (sw != null)
                                ((IDisposable)sw).Dispose();
                        }
                    }

                    // A running spamd is adopted and its handle kept.
                    Process[] processesByName = Process.GetProcessesByName("spamd");
                    if (processesByName.Length > 0)
                    {
                        this.spamAssassinProcess = processesByName[0];
                        return;
                    }

                    // Command-line arguments come from settings; the working directory is the
                    // SpamAssassin root.
                    ProcessStartInfo startInfo = new ProcessStartInfo("spamd.exe", mailman.settings.spamAssassinCommandLineArgs);
                    startInfo.WorkingDirectory = spamAssassinRoot;
                    this.spamAssassinProcess = Process.Start(startInfo);
                }
            }
        }

        /// <summary>
        /// Throws if the directory still does not exist after trying to create it.
        /// </summary>
        private void VerifyClamPath(string Path)
        {
            try
            {
                // Creates the folder if it does not exist.
                if (!Directory.Exists(Path))
                    Directory.CreateDirectory(Path);
            }
            catch
            {
                // If creation threw but the folder now exists, the error is ignored.
                if (!Directory.Exists(Path))
                    throw new Exception("Unable to create path: " + Path);
            }

            if (!Directory.Exists(Path))
                throw new Exception("Unable to create path: " + Path);
        }
        #endregion Spam

        #region Spool Directory Cleanup
        /// <summary>
        /// Called once per loop pass. It starts or restarts spam engines, rebuilds retryOffsets
        /// only when the setting string changes, and pushes timeouts, DNS servers and the outbound
        /// binding to the static client settings. Any failure falls back to four 30-minute retries
        /// and a 5-second check delay.
        /// </summary>
        private void LoadOperationalSettings()
        {
            // Load all the settings
            try
            {
                // Failures here are only logged, so the rest of the settings still load.
                try
                {
                    StartSpamAssassin();
                    StartClamD();
                }
                catch (Exception ex)
                {
                    if (this.log != null)
                    {
                        this.log.Add(String.Format("Exception {0}", ex.ToString()), LogLevels.Verbose);
                    }
                }

                // Parsed only when the setting string changes; the first pass always parses unless
                // the setting is empty.
                if (lastRetryTimes != mailman.settings.relayRetryTimes)
                {
                    lastRetryTimes = mailman.settings.relayRetryTimes;
                    try
                    {
                        // Comma separated minutes, one entry per attempt.
                        string[] retryMinutes = mailman.settings.relayRetryTimes.Split(new Char[] { ',' });
                        // For example, "5, 15, 60" gives three offsets of 5, 15 and 60 minutes;
                        // Trim handles the spaces.
                        retryOffsets = new TimeSpan[retryMinutes.Length];

                        for (int i = 0; i < retryMinutes.Length; i++)
                        {
                            try
                            {
                                retryOffsets[i] = new TimeSpan(0, int.Parse(retryMinutes[i].Trim()), 0);
                            }
                            catch
                            {
                                // A single bad entry becomes one minute. For example, "10,x,60"
                                // gives 10, 1 and 60 minutes.
                                retryOffsets[i] = new TimeSpan(0, 1, 0);
                            }
                        }
                    }
                    catch
                    {
                        retryOffsets = new TimeSpan[] { new TimeSpan(0, 30, 0), new TimeSpan(0, 30, 0), new TimeSpan(0, 30, 0), new TimeSpan(0, 30, 0) };
                    }
                }

                // Delivery Settings
                virusCheckDelay = mailman.settings.relayInterval;
                // Recomputed each pass, so "two hours ago" moves with the clock.
                writeTimeOut = DateTime.Now.Subtract(new TimeSpan(2, 0, 0));
                // Seconds in settings become milliseconds here.
                remoteDeliveryCommandTimeout = mailman.settings.deliveryCommandTimeout * 1000;

                // Seconds in settings become milliseconds, and the static value is set only when
                // it changed.
                int spoolExecTimeout = mailman.settings.spoolExecutableTimeOut * 1000;
                if (SpoolExecutable.spoolExecutableTimeOut != spoolExecTimeout)
                {
                    SpoolExecutable.spoolExecutableTimeOut = spoolExecTimeout;
                }
                // The SMTP client host name is pushed only when it changed.
                if (SmtpClientSession.hostName != mailman.settings.hostName)
                {
                    SmtpClientSession.hostName = mailman.settings.hostName;
                }
                if (SmtpClientSession.timeout != remoteDeliveryCommandTimeout)
                {
                    SmtpClientSession.timeout = remoteDeliveryCommandTimeout;
                }

                // Assigned on every pass, whether changed or not.
                SpoolExecutable.visible = mailman.settings.spoolExecutableVisible;

                // Either server may be blank; the pair is joined into one string so a change in
                // either one reapplies the list.
                string d1 = mailman.settings.ResolvedDns1.Trim();
                string d2 = mailman.settings.ResolvedDns2.Trim();
                // With both blank the previous DNS list stays in effect.
                if (d1.Length > 0 || d2.Length > 0)
                {
                    string dns = d1 + "," + d2;
                    // Applied only on a change; the DNS cache is cleared afterwards so old answers
                    // are dropped.
                    if (dns != lastSetDns)
                    {
                        if (d1.Length > 0 && d2.Length > 0)
                        {
                            EvbeDex.DNS.DnsManager.DnsServers = new string[] { d1, d2 };
                        }
                        else if (d1.Length > 0)
                        {
                            EvbeDex.DNS.DnsManager.DnsServers = new string[] { d1 };
                        }
                        else
                        {
                            EvbeDex.DNS.DnsManager.DnsServers = new string[] { d2 };
                        }
                        lastSetDns = dns;
                        EvbeDex.DNS.DnsManager.ClearCache();
                    }
                }

                // Compared with the last accepted binding, so validation reruns only when the
                // setting changes.
                if (remoteDeliveryLocalBindingIP != mailman.settings.DefaultOutboundDeliveryBinding)
                {
                    bool foundIP = false;
                    string lcbIP = mailman.settings.DefaultOutboundDeliveryBinding.Trim();
                    // An empty binding clears the SMTP client's binding as well.
                    if (lcbIP.Length == 0)
                    {
                        remoteDeliveryLocalBindingIP = "";
                        SmtpClientSession.localIPBindingOld = "";
                    }
                    else
                    {
                        // The binding must match a local IP's string form exactly.
                        foreach (IPAddress ip in mailman.settings.LocalIpList)
                        {
                            if (lcbIP == ip.ToString())
                            {
                                foundIP = true;
                                break;
                            }
                        }

                        // A binding IP that no local interface has is cleared from settings as
                        // well, so it is not tried again.
                        if (foundIP)
                        {
                            remoteDeliveryLocalBindingIP = lcbIP;
                            SmtpClientSession.localIPBindingOld = lcbIP;
                        }
                        else
                        {
                            remoteDeliveryLocalBindingIP = "";
                            mailman.settings.DefaultOutboundDeliveryBinding = "";
                            SmtpClientSession.localIPBindingOld = "";
                        }
                    }
                }
            }
            catch
            {
                // Any failure falls back to four 30-minute retries, a 5-second delay and the
                // two-hour write timeout.
                retryOffsets = new TimeSpan[] { new TimeSpan(0, 30, 0), new TimeSpan(0, 30, 0), new TimeSpan(0, 30, 0), new TimeSpan(0, 30, 0) };
                virusCheckDelay = 5000;
                writeTimeOut = DateTime.Now.Subtract(new TimeSpan(2, 0, 0));
            }

            try
            {
                // Pushed every pass, so thread-limit changes take effect without a restart.
                spamCheckQueue.maxThreads = mailman.settings.maxSpamThreads;
                remoteDeliveryQueue.maxThreads = mailman.settings.maxRelayThreads;
                if (mailman.settings.spamCheckClamDEnabled)
                {
                    if (!clamMaxThreadCountLoaded)
                    {
                        LoadClamMaxThreadCount();
                    }
                    // clamd's MaxThreads is only ever raised to match the spam thread count, never
                    // lowered.
                    if (clamMaxThreadCountLoaded && mailman.settings.maxSpamThreads > clamMaxThreadCount)
                    {
                        ResetClamMaxThreads(mailman.settings.maxSpamThreads);
                    }
                }
            }
            catch { }
        }

        private void ResetClamMaxThreads(int newThreadCount)
        {
            // clamd is restarted only when the config was rewritten, and the cached count is
            // updated first so the next pass does not rewrite it again.
            if (this.RewriteClamConfigFile(newThreadCount))
            {
                clamMaxThreadCount = newThreadCount;
                RestartClamD();
            }
        }

        /// <summary>
        /// Writes a .temp copy with the MaxThreads line replaced, then swaps it in. Returns false
        /// on any error, which leaves clamd alone.
        /// </summary>
        private bool RewriteClamConfigFile(int newThreadCount)
        {
            try
            {
                // The new config is written next to the old one as a .temp file.
                string newFile = String.Concat(DataManager.ClamConfigFilePath, ".temp");

                using (StreamWriter writer = new StreamWriter(newFile))
                {
                    using (StreamReader reader = new StreamReader(DataManager.ClamConfigFilePath))
                    {
                        string line = reader.ReadLine();
                        while (line != null)
                        {
                            // Only a line whose first space-separated word is MaxThreads, in any
                            // case, is replaced; for example "MaxThreads 30" becomes "MaxThreads
                            // 50". A file without such a line is copied unchanged and the method
                            // still returns true.
                            string[] args = line.Split(new char[] { ' ' });
                            if (args.Length >= 2 && args[0].Trim().ToLowerInvariant() == "maxthreads")
                            {
                                writer.WriteLine(String.Format("MaxThreads {0}", newThreadCount));
                            }
                            else
                            {
                                writer.WriteLine(line);
                            }

                            line = reader.ReadLine();
                        }
                    }
                }

                // File.Move does not overwrite, so the old file is deleted first.
                File.Delete(DataManager.ClamConfigFilePath);
                File.Move(newFile, DataManager.ClamConfigFilePath);

                return true;

            }
            catch { }

            return false;
        }

        private void LoadClamMaxThreadCount()
        {
            try
            {
                // A missing file leaves the loaded flag false, so the load is tried again on the
                // next pass.
                if (!File.Exists(DataManager.ClamConfigFilePath))
                    return;

                using (StreamReader reader = new StreamReader(DataManager.ClamConfigFilePath))
                {
                    string line = reader.ReadLine();
                    while (line != null)
                    {
                        string[] args = line.Split(new char[] { ' ' });
                        if (args.Length >= 2 && args[0].Trim().ToLowerInvariant() == "maxthreads")
                        {
                            // TryParse sets 0 on failure, but the break skips the assignment, so
                            // clamMaxThreadCount keeps its previous value.
                            int newMaxThreadCount = 100;

                            if (!Int32.TryParse(args[1].Trim(), out newMaxThreadCount))
                                break;

                            clamMaxThreadCount = newMaxThreadCount;

                            break;
                        }

                        line = reader.ReadLine();
                    }

                    // Set whether or not a MaxThreads line was found.
                    clamMaxThreadCountLoaded = true;
                }

            }
            catch { }
        }

        /// <summary>
        /// Day of month, not a full date; cleanup runs on the first pass after it changes.
        /// </summary>
        private int lastSpoolCleaningDay = -1;
        /// <summary>
        /// Runs once per calendar day. It deletes .eml files more than a day old whose .hdr file is
        /// missing from NextPath.
        /// </summary>
        private void CleanSpoolDirectory()
        {
            if (lastSpoolCleaningDay == System.DateTime.Now.Day)
                return;

            lastSpoolCleaningDay = System.DateTime.Now.Day;

            // Delete any old messages
            System.IO.FileInfo fi;
            TimeSpan ts;
            string ts_NextFileName;

            // Every .eml file the spool manager lists is checked.
            string[] files = spoolManager.EmailFiles();
            for (int i = 0; i < files.Length; i++)
            {
                fi = new System.IO.FileInfo(files[i]);
                ts = System.DateTime.Now.Subtract(fi.CreationTime);
                // Days counts whole days, so a file must be at least 24 hours old.
                if (ts.Days > 0)
                {
                    // The matching .hdr is looked for only in NextPath.
                    ts_NextFileName = System.IO.Path.Combine(spoolManager.NextPath,
                                                       System.IO.Path.GetFileNameWithoutExtension(files[i]) + ".hdr");

                    if (!System.IO.File.Exists(ts_NextFileName))
                    {
                        try
                        {
                            System.IO.File.Delete(files[i]);
                        }
                        catch { }
                    }
                }
            }
        }
        #endregion Spool Directory Cleanup

        #region Domain Size Limits Exceeded
        /// <summary>
        /// Tells the main domain admin at most once a week per domain. The
        /// X-SmarterMail-SizeLimitExceeded header lets this notice bypass size checks.
        /// </summary>
        public void DomainSizeLimitExceeded(string domainName)
        {
            // Lowercased so the weekly notice limit keys one domain under one name.
            domainName = domainName.Trim().ToLowerInvariant();

            DateTime lastNotified;
            Domain domain = null;
            if (!mailman.GetDomain(domainName, out domain))
                return;

            string recipient = domain.MainDomainAdminEmail;
            // No notice is sent if the domain admin mailbox does not exist.
            if (!mailman.Exists(recipient))
                return;

            // Have we notified the domain lately?
            lock (domainSizeLimitLockObj)
            {
                if (domainSizeLimitDict.ContainsKey(domainName))
                {
                    try
                    {
                        lastNotified = (DateTime)domainSizeLimitDict[domainName];
                        // For example, a notice sent three days ago is newer than "now minus one
                        // week", so the method returns without sending.
                        if (System.DateTime.Now.Subtract(ts_OneWeek) < lastNotified)
                            return;

                        domainSizeLimitDict[domainName] = System.DateTime.Now;
                    }
                    catch { }
                }
                else
                {
                    domainSizeLimitDict.Add(domainName, System.DateTime.Now);
                }
            }

            // maxSize is compared in KB elsewhere. Integer division makes, for example, 1536 show
            // as 1.
            string domainSize = String.Format("{0:0.##}", domain.settings.maxSize / 1024);
            // Sent through the spool with the size-limit header, so the notice can reach a full
            // mailbox.
            SpoolMessage.AddMessageToSpool(spoolManager.NextPath,
                                           "",
                                           "System Administrator",
                                           new string[] { recipient },
                                           "Domain size limit exceeded",
                                           new string[] { "X-SmarterMail-SizeLimitExceeded: true" },
                                           "The domain size limit of " + domainSize + " MB for '" + domain.name + "' has been exceeded.  Incoming mail is currently being rejected.\r\n");
        }

        public void UserSizeLimitExceeded(string userName)
        {
            userName = userName.Trim().ToLowerInvariant();

            DateTime lastNotified;

            Domain domain = null;
            User user = null;

            // A mailbox whose domain or user cannot be found gets no notice.
            if (!mailman.GetDomain(StripDomain(userName), out domain) || !mailman.GetUser(userName, ref user))
                return;

            // Have we notified the user lately?
            lock (userSizeLimitLockObj)
            {
                if (userSizeLimitDict.ContainsKey(userName))
                {
                    try
                    {
                        lastNotified = (DateTime)userSizeLimitDict[userName];
                        if (System.DateTime.Now.Subtract(ts_OneWeek) < lastNotified)
                            return;

                        userSizeLimitDict[userName] = System.DateTime.Now;
                    }
                    catch { }
                }
                else
                {
                    userSizeLimitDict.Add(userName, System.DateTime.Now);
                }
            }

            // The user is told first; the domain admin gets a separate copy below.
            SpoolMessage.AddMessageToSpool(spoolManager.NextPath,
                                        "",
                                        "System Administrator",
                                        new string[] { userName },
                                        "Mailbox size limit exceeded",
                                        new string[] { "X-SmarterMail-SizeLimitExceeded: true" },
                                        "The size limit of " + user.maxMailboxSize + " MB for mailbox '" + userName + "' has been exceeded.  Incoming mail is currently being rejected.\r\n");

            // The admin copy goes only to an existing, non-blank admin mailbox.
            string maBox = domain.MainDomainAdminEmail;
            if (maBox.Length > 0 && mailman.Exists(maBox))
                SpoolMessage.AddMessageToSpool(spoolManager.NextPath,
                                               "",
                                               "System Administrator",
                                               new string[] { maBox },
                                               "Mailbox size limit exceeded",
                                               new string[] { "X-SmarterMail-SizeLimitExceeded: true" },
                                               "The size limit of " + user.maxMailboxSize + " MB for mailbox '" + userName + "' has been exceeded.  Incoming mail to that mailbox is currently being rejected.\r\n");

        }
        #endregion Domain Size Limits Exceeded

        #region Prohibited Forward

        /// <summary>
        /// Last notice time per lowercased address, shared by the user and admin notices.
        /// </summary>
        System.Collections.Hashtable forwardProhibitedHT = new System.Collections.Hashtable();

        /// <summary>
        /// Tells the user and the domain admin that a forward was blocked, at most once a week for
        /// each address.
        /// </summary>
        public void ForwardProhibited(string localAddress, string localDomain, string targetAddress, ForwardType forwardType)
        {
            try
            {
                // Lowercased so it matches the keys in forwardProhibitedHT.
                localAddress = localAddress.Trim().ToLowerInvariant();

                DateTime lastNotified;

                Domain domain = null;
                User user = null;

                string ot_Body = "";
                string ot_Message = "";

                string ot_ForwardToDomain = StripDomain(targetAddress);

                bool notifyUser = false;
                bool notifyDomain = false;
                string domainMailBox = "";

                // A blank local address, as for domain filters and aliases, skips the user notice.
                if (localAddress.Length > 0 && mailman.GetUser(localAddress, ref user))
                {
                    if (!forwardProhibitedHT.Contains(localAddress))
                    {
                        notifyUser = true;
                    }
                    else
                    {
                        lastNotified = (DateTime)forwardProhibitedHT[localAddress];
                        DateTime t_now = System.DateTime.Now;
                        // Exactly one week after the last notice counts as due.
                        if (t_now.Subtract(ts_OneWeek) >= lastNotified)
                        {
                            notifyUser = true;
                        }
                    }
                }

                if (mailman.GetDomain(localDomain, out domain))
                {
                    domainMailBox = domain.MainDomainAdminEmail.Trim().ToLowerInvariant();
                    // The admin address must belong to an existing user; the user variable is
                    // reused for this lookup.
                    if (domainMailBox.Length > 0 && mailman.GetUser(domainMailBox, ref user))
                    {
                        if (!forwardProhibitedHT.Contains(domainMailBox))
                        {
                            notifyDomain = true;
                        }
                        else
                        {
                            lastNotified = (DateTime)forwardProhibitedHT[domainMailBox];
                            if (System.DateTime.Now.Subtract(ts_OneWeek) >= lastNotified)
                            {
                                notifyDomain = true;
                            }
                        }
                    }
                }

                // Nothing is built when neither party is due a notice.
                if (!notifyUser && !notifyDomain)
                    return;

                switch (forwardType)
                {
                    case ForwardType.Alias:
                        ot_Body = String.Format("An alias under the {0} domain contains a forward to {1}.  Forwards to {2} are not allowed.\r\n", localDomain, targetAddress, ot_ForwardToDomain);
                        break;
                    case ForwardType.DomainContentFilter:
                        ot_Body = String.Format("A content filter contains a forward to {0}.  Forwards to {1} are not allowed.\r\n", targetAddress, ot_ForwardToDomain);
                        break;
                    case ForwardType.UserContentFilter:
                        ot_Body = String.Format("A content filter contains a forward to {1}.  Forwards to {2} are not allowed.\r\n", localAddress, targetAddress, ot_ForwardToDomain);
                        break;
                    case ForwardType.UserSetting:
                        ot_Body = String.Format("The user account {0} is set to forward messages to {1}.  Forwards to {2} are not allowed.\r\n", localAddress, targetAddress, ot_ForwardToDomain);
                        break;
                }

                // An unknown forward type leaves the body empty and sends nothing.
                if (ot_Body.Length == 0)
                    return;

                if (notifyUser)
                {
                    ot_Message = GetMessageText("System Administrator",
                                                new string[] { localAddress },
                                                String.Format("Forwarding to {0} is not allowed", ot_ForwardToDomain),
                                                ot_Body);

                    // Delivered straight to the inbox without going through the spool.
                    DeliverLocalMessage(localAddress, ot_Message, "inbox");
                    forwardProhibitedHT[localAddress] = System.DateTime.Now;
                }

                if (notifyDomain)
                {
                    ot_Message = GetMessageText("System Administrator",
                                                new string[] { domainMailBox },
                                                String.Format("Forwarding to {0} is not allowed", ot_ForwardToDomain),
                                                ot_Body);

                    DeliverLocalMessage(domainMailBox, ot_Message, "inbox");
                    forwardProhibitedHT[domainMailBox] = System.DateTime.Now;
                }
            }
            catch { }

        }
        #endregion Prohibited Forward

        #region Message Stuff

        /// <summary>
        /// One week, the minimum gap between repeated size and forward notices.
        /// </summary>
        private TimeSpan ts_OneWeek = new TimeSpan(7, 0, 0, 0);
        /// <summary>
        /// Last notice time per lowercased domain, read and written only under
        /// domainSizeLimitLockObj.
        /// </summary>
        private Dictionary<string, DateTime> domainSizeLimitDict = new Dictionary<string, DateTime>();
        private object domainSizeLimitLockObj = new object();

        private Dictionary<string, DateTime> userSizeLimitDict = new Dictionary<string, DateTime>();
        private object userSizeLimitLockObj = new object();

        #region Message building
        /// <summary>
        /// Fixed header template: {0} From, {1} To, {2} Date, {3} Subject and {4} message-id;
        /// GetMessageText appends the body after a blank line.
        /// </summary>
        private string messageHeaderFormatStr = "From: {0}\r\nTo: {1}\r\nDate: {2}\r\nSubject: {3}\r\nmessage-id: {4}\r\nMime-Version: 1.0\r\nContent-Type: text/plain; charset=\"iso-8859-1\"\r\nContent-Transfer-Encoding: 7bit\r\n";

        /// <summary>
        /// Builds a plain-text message whose Message-ID is made from the tick count, a GUID and the
        /// host name.
        /// </summary>
        private string GetMessageText(string sender, string[] recipients, string subject, string body)
        {
            string date = Mime.RFC2822Formatter.FormatDate(System.DateTime.Now);
            string guid;
            string id;
            string toField;

            StringBuilder messageStringBuilder;

            guid = System.Guid.NewGuid().ToString().Replace("-", "");
            // The tick count, a GUID and the host name make the Message-ID.
            id = String.Format("<{0}_{1}@{2}>", System.Environment.TickCount, guid, mailman.settings.hostName);
            toField = "";
            messageStringBuilder = new StringBuilder();

            // For example, two recipients give "<first>, <second>"; an empty array leaves To
            // blank.
            if (recipients.Length > 0)
            {
                toField += String.Format("<{0}>", recipients[0]);
                for (int i = 1; i < recipients.Length; i++)
                    toField += String.Format(", <{0}>", recipients[i]);
            }

            // The body always ends with a line break.
            if (!body.EndsWith("\r\n"))
                body += "\r\n";

            messageStringBuilder.AppendFormat(messageHeaderFormatStr, sender, toField, date, subject, id);
            messageStringBuilder.AppendFormat("\r\n{0}", body);

            return messageStringBuilder.ToString();
        }
        #endregion Message Building

        /// <summary>
        /// Returns the text after the last '@'; for example "name@host" gives "host". A string
        /// without '@' comes back unchanged.
        /// </summary>
        public static string StripDomain(string email)
        {
            int index = email.LastIndexOf('@');
            if (index != -1)
                return email.Substring(index + 1);
            return email;
        }

        /// <summary>
        /// Lazy creation without a lock. Two threads calling this at the same time on first use
        /// could each build an instance.
        /// </summary>
        public static DeliveryManager2 Get()
        {
            if (deliveryManager == null)
                deliveryManager = new DeliveryManager2();
            return deliveryManager;
        }
        #endregion Message Stuff

        #region Spam Monitoring
        /// <summary>
        /// One monitor per internal-spam rule; built by SetupSpamMonitors.
        /// </summary>
        private SpamMonitor[] spamMonitors;
        /// <summary>
        /// Writes a notice to the spool. A local recipient gets it directly. For a remote recipient
        /// a header file marked Written, priority 10 and bypass authentication is added, so the
        /// loop relays it.
        /// </summary>
        private void spamMonitor_spamAlertEvent(object sender, SpamAlertEventArgs args)
        {
            // The monitor raising the alert supplies the notify address.
            SpamMonitor spamMonitor = (SpamMonitor)sender;
            string messageFile = "";

            try
            {
                // The tick count and host name form the notice's Message-Id.
                string id = String.Format("<{0}@{1}>", System.Environment.TickCount, mailman.settings.hostName);
                string filePath = spoolManager.NextPath;
                string messageId = "AutoSpamNotification_" + System.Guid.NewGuid().ToString();

                messageFile = Path.Combine(filePath, messageId + ".eml");
                // The notice is written with the system default encoding.
                StreamWriter writer = new StreamWriter(messageFile, false, Encoding.Default);
                try
                {
                    writer.WriteLine(String.Format("Date: {0}", Mime.RFC2822Formatter.FormatDate(System.DateTime.Now)));
                    writer.WriteLine("Mime-Version: 1.0");
                    writer.WriteLine("Content-Type: text/plain; charset=us-ascii");
                    writer.WriteLine(String.Format("Message-Id: {0}", id));
                    writer.WriteLine("From: \"System Administrator\"");
                    writer.WriteLine(String.Format("To: <{0}>", spamMonitor.NotifyEmailAddress));
                    writer.WriteLine("Subject: Auto spam notification");
                    writer.WriteLine("");
                    writer.WriteLine(String.Format("This is an automatic spam notification message generated by {0}", mailman.settings.hostName));
                    writer.WriteLine("");
                    writer.WriteLine(String.Format("The sender {0} has exceeded the auto spam notification threshold of {1} message in {2} minutes", args.offendingAddress, args.repeatThreshold, args.monitorTimeSpan.TotalMinutes));
                }
                finally
                {
                    if (writer != null)
                        ((IDisposable)writer).Dispose();
                }

                // The written file is read back as a message for local delivery.
                Mime.MimeReader message = new Mime.MimeReader(messageFile);

                if (mailman.IsLocalAddress(spamMonitor.NotifyEmailAddress))
                {
                    // A local notify address gets the notice straight into its inbox.
                    DeliverLocalMessage(new LocalRecipient(spamMonitor.NotifyEmailAddress), message, "Inbox", "");

                }
                else
                {
                    // A remote notify address gets a header file beside the .eml, so the next
                    // spool scan loads the pair and relays it.
                    messageFile = Path.Combine(filePath, messageId + ".hdr");
                    writer = new StreamWriter(messageFile, false, Encoding.Default);
                    try
                    {
                        writer.WriteLine("Written");
                        writer.WriteLine("");
                        writer.WriteLine(spamMonitor.NotifyEmailAddress);
                        writer.WriteLine("priority: 10");
                        writer.WriteLine("auth: bypass");
                    }
                    finally
                    {
                        if (writer != null)
                            ((IDisposable)writer).Dispose();
                    }
                }

                // Counted for local and remote notices alike, once the files are written.
                Interlocked.Increment(ref internalSpamViolationCount);
            }
            catch { }
        }
        #endregion Spam Monitoring

        #region Type 3 HAM Logic
        /// <summary>
        /// Subjects sampled this hour; cleared whenever the hour changes.
        /// </summary>
        private Hashtable type3HamHT = new Hashtable();
        /// <summary>
        /// Samples up to 50 small messages with distinct subjects per hour into Ham\Type3. Sampling
        /// stops for good once the folder reaches the Bayesian stats threshold.
        /// </summary>
        public void ReportType3Ham(SpoolMessage spoolMessage)
        {
            Mime.MimeReader message = null;

            try
            {
                // see if we need to reset the hour
                if (mailman.bayesianUpdate_HamType3Hour != System.DateTime.Now.Hour)
                {
                    // Only the hour of day is compared, so the quota restarts at each clock hour.
                    mailman.bayesianUpdate_HamType3Hour = System.DateTime.Now.Hour;
                    type3HamHT.Clear();
                }

                // make sure we haven't "filled" the Type 3 ham folder or this hour's quota
                if (mailman.bayesianUpdate_HamType3Full || type3HamHT.Count >= 50)
                    return;

                // Skip subjects already collected this hour
                message = spoolMessage.Message;
                // Messages are told apart by subject only.
                string subj = message.Header["subject"];
                if (type3HamHT.Contains(subj))
                    return;
                // The subject is recorded before the size check, so a large message still uses up
                // one of the 50 slots.
                type3HamHT[subj] = 0;

                // Samples go to the Ham\Type3 folder under the mail root.
                string type3HamPath = Path.Combine(EvbeDex.ZallaLio.MailStore.DataManager.mailRootPath, @"Ham\Type3");

                // See if this email is less than 30KB - can't create TYPE III HAM with a large file!
                if (spoolMessage.Size > 30720)
                    return;

                // Create directory if it doesn't exist
                if (!Directory.Exists(type3HamPath))
                {
                    // A new folder starts the count at zero.
                    Directory.CreateDirectory(type3HamPath);
                    // The sample count is reset along with the new folder.
                    mailman.bayesianUpdate_HamType3Count = 0;
                }
                else // See if we need to "lock" the directory since it is now full
                {
                    // -1 marks the count as unknown, and it is filled from the folder once.
                    if (mailman.bayesianUpdate_HamType3Count == -1)
                    {
                        string[] files = Directory.GetFiles(type3HamPath, "*.eml");
                        mailman.bayesianUpdate_HamType3Count = files.Length;
                    }

                    // Once the count reaches the Bayesian stats threshold, sampling stops for
                    // good.
                    if (mailman.bayesianUpdate_HamType3Count >= mailman.settings.spamProcessBayesianStatsThreshold)
                    {
                        mailman.bayesianUpdate_HamType3Full = true;
                        return;
                    }
                }

                // Copy file to directory
                string fileName = System.Guid.NewGuid().ToString().Replace("-", "") + ".eml";
                string newPath = Path.Combine(type3HamPath, fileName);
                // Overwrite is off; the random name keeps copies apart.
                File.Copy(spoolMessage.MessageFilePath, newPath, false);
                mailman.bayesianUpdate_HamType3Count++;
            }
            catch { }
            finally
            {
                // The message's memory is freed even when sampling stopped early.
                if (message != null)
                    message.FreeMemory();
            }
        }

        /// <summary>
        /// Alias forwards blocked in the remote queue notify only the domain admin.
        /// </summary>
        private void deliverySession_forwardProhibitedEvent(string localDomain, string targetAddress)
        {
            ForwardProhibited("", localDomain, targetAddress, ForwardType.Alias);
        }
        #endregion Type 3 HAM Logic

        #region Recipient Related Events

        public void mailman_newMessageEvent(NewMessageEventArg message)
        {
            // HTML and plain messages use different spool writers; the sender fills both sender
            // fields and the header list holds one empty entry.
            if (message.isHtml)
            {
                SpoolMessage.AddHtmlMessageToSpool(
                    spoolManager.NextPath,
                    message.from,
                    message.from,
                    new string[] { message.to },
                    message.subject,
                    new string[] { "" },
                    message.body);
            }
            else
            {
                SpoolMessage.AddMessageToSpool(spoolManager.NextPath,
                    message.from,
                    message.from,
                    new string[] { message.to },
                    message.subject,
                    new string[] { "" },
                    message.body);
            }
        }
        #endregion

        #region Misc
        /// <summary>
        /// Guards the remote delivery counters in IncrementRemoteDeliveryCounters.
        /// </summary>
        private object deliveryCountLockObj = new object();
        /// <summary>
        /// Last DNS pair applied, in "d1,d2" form.
        /// </summary>
        private string lastSetDns = "";
        /// <summary>
        /// Empty at start, so the first pass parses relayRetryTimes unless that setting is itself
        /// empty.
        /// </summary>
        private string lastRetryTimes = "";

        #endregion
    }
}
