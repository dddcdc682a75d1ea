/*
 * Runs the mail service as one static controller. The static constructor loads settings, collects
 * listening endpoints from domain and SSL settings, and starts each service whose saved run flag
 * is set. It then starts timers and two threads: one flushes logs, the other samples statistics.
 * The stats thread compares each running total with a stored last value, which turns totals into
 * per-interval deltas. Those deltas feed a six-second tracker and a per-slot frame that is written
 * to disk each minute. A fifteen-minute timer triggers the hourly and daily jobs: report delivery,
 * version alerts, log cleaning, archive zipping and license checks.
 */
using System;
using System.IO;
using System.Net;
using System.Diagnostics;
using System.Collections;
using System.Collections.Generic;
using System.Threading;
using System.Management;
using System.Timers;
using System.Reflection;
using System.Security.Cryptography;
using System.Runtime.Remoting.Channels;
using System.Runtime.Remoting.Channels.Tcp;
using System.Runtime.Remoting;
using System.Security.Principal;
using System.Diagnostics.CodeAnalysis;
using EvbeDex.ZallaLio.MailStore;

using EvbeDex.ReportEngine;


using EvbeDex.Licensing;

using TcpServerLib;
using TcpServerLib.Pooled;
using TcpServerLib.LDAP;
using LoggedInUserInfo = TcpServerLib.LoggedInUserInfo;
using IntrusionDetectionType = EvbeDex.ZallaLio.MailStore.IntrusionDetectionType;


using EvbeDex.ZallaLio.RelayServer;
using EvbeDex.ZallaLio.RelayServer.PopRetrieval;

using EvbeDex.DNS;
using EvbeDex.Common;
using EvbeDex.Common.TimeZone;
using EvbeDex.Events;

using EvbeDex.ZallaLio.SmtpClient;
using EvbeDex.ZallaLio.Remoting;
using EvbeDex.ZallaLio.Remoting.EmailReports;
using EvbeDex.ZallaLio.Utilities;
using EvbeDex.Common.RSS;

namespace EvbeDex.ZallaLio
{
    /// <summary>
    /// All members are static, so the class acts as one controller for the whole process. The stats
    /// thread, the log-writer thread, the timer callbacks and outside callers all read and write
    /// the same static fields, so a change to one field's meaning affects all of these paths.
    /// </summary>
    public class MailServer
    {
		/// <summary>
		/// Used only by VersionRSSFeed, and only the first time it builds its RSS reader. The
		/// reader is given this feed address together with the local cache path from
		/// DataManager.SMVersionsPath.
		/// </summary>
		public const string VersionUpdateURL = "http://updates.vendor.example/mail/SMVersions.xml";
		// Machine
		public static DateTime lastStartTime = DateTime.Now;

		/// <summary>
		/// Runs WriteLogs. It is created without IsBackground, so as a foreground thread it keeps
		/// the process alive until KillThreads clears isRunning and the loop exits.
		/// </summary>
		public static Thread logWriterThread = null;

		// Stats
		public static ServerStatTracker sst = new ServerStatTracker();

		/// <summary>
		/// Receives one DeliveryStatData on every WriteDeliveryStats tick, holding the delivery and
		/// virus counts added since the previous tick.
		/// </summary>
		public static DeliveryStatistics ssd = new DeliveryStatistics();
		public static System.Timers.Timer statWriteTimer = new System.Timers.Timer(6000);            // 6 second interval
		/// <summary>
		/// Drives WriteDeliveryStats. System.Timers.Timer raises Elapsed on thread-pool threads, so
		/// that handler runs alongside the stats thread and must only touch its own ulong
		/// baselines.
		/// </summary>
		public static System.Timers.Timer deliveryStatWriteTimer = new System.Timers.Timer(6000);    // 6 second interval
		public static System.Timers.Timer logCleanerTimer = new System.Timers.Timer(1000 * 60 * 60 * 24);		// 24 hour interval
		/// <summary>
		/// The interval is 15 × 60 × 1000 = 900,000 ms. The handler checks for hour and day
		/// rollovers on each tick, so the hourly and daily jobs can start up to fifteen minutes
		/// after the actual rollover.
		/// </summary>
		public static System.Timers.Timer fifteenMinuteTimer = new System.Timers.Timer(1000 * 60 * 15);

		public static ServerStatManager statManager = null;
		/// <summary>
		/// Both are created at the end of the static constructor's main block.
		/// UpdateMinuteCounterStats writes currentStatsFrame through statManager every minute and
		/// resets the frame in place when the time slot changes, so the same object is reused for
		/// every slot.
		/// </summary>
		public static ServerStatsFrame currentStatsFrame = null;

		public static List<ServerStatsFrame> pastStatsFrameList = new List<ServerStatsFrame>();
		public static object statsLockObj = new object();

		/// <summary>
		/// CPU counter for this process's instance in the Process category. If the static
		/// constructor fails to create it, the field stays null and UpdateRealTimeStats leaves
		/// serverStats.cpu at its previous value.
		/// </summary>
		private static PerformanceCounter PerfCounter = null;
		private static Thread statCollectionThread = null;
		/// <summary>
		/// CollectStats loops while this is true. Shutdown clears it first, and the loop's 50 ms
		/// sleeps check it, so the stats thread stops within about one pass.
		/// </summary>
		private static bool runStatCollection = true;

		// Reports
		public static ScheduledReportManager reportManager = null;
		/// <summary>
		/// Stays null if the report setup block in the static constructor throws. HourChanged and
		/// WriteLogs both check for null before using it.
		/// </summary>
		private static ReportSender reportSender = null;

		// Servers
		public static Mailman mailman = null;
		/// <summary>
		/// Each server field stays null until its Start method first runs. The Is...Running checks
		/// treat null as stopped. A Start method builds its server once and reuses the same
		/// instance after a later Stop.
		/// </summary>
		private static PooledPOPServer popServer = null;
		public static PooledSMTPServer smtpServer = null;
		private static PooledIMAPServer imapServer = null;
		private static SpoolManager spoolManager = new SpoolManager();
		private static LDAPServer LDAP_Server = null;
		public static DeliveryManager2 deliveryServer = null;
		private static PopRetrievalManager popRetrievalServer = null;


		// End points
		private static ArrayList smtpEndPoints = new ArrayList();
		/// <summary>
		/// Each endpoint list holds address-and-port pairs with no repeats, because its Add method
		/// compares against every existing entry under the list's SyncRoot lock. The Start methods
		/// copy a list into a newly built server.
		/// </summary>
		private static ArrayList imapEndPoints = new ArrayList();
		private static ArrayList popEndPoints = new ArrayList();
		/// <summary>
		/// Maps an endpoint to its SSL setting. The two-argument Add methods write here even when
		/// the endpoint is already listed, so the last setting given for an address and port
		/// replaces earlier ones. IPEndPoint equality compares address and port, so separately
		/// parsed endpoints find the same entry.
		/// </summary>
		private static Dictionary<System.Net.IPEndPoint, MailStore.SSLSetting> sslSettingsHash = new Dictionary<System.Net.IPEndPoint,MailStore.SSLSetting>();
		private static ArrayList LDAP_EndPoints = new ArrayList();


		// Local
		private static int deliveryServerRestartCounter = 0;
		/// <summary>
		/// Latest real-time snapshot. UpdateRealTimeStats fills it on every stats pass, and the
		/// six-second and minute updates read their gauges from it.
		/// </summary>
		public static ServerStatData2 serverStats = new ServerStatData2();
		/// <summary>
		/// Maps a ticket ID to its TickettedProcess. StartTickettedProcess adds entries; no method
		/// in this class removes them, so finished processes stay queryable by ticket.
		/// </summary>
		private static Hashtable htProcesses = new Hashtable();
        /// <summary>
        /// Only KillThreads sets this to false. Doing so ends the WriteLogs loop after one last
        /// flush pass.
        /// </summary>
        private static bool isRunning = true;
        /// <summary>
        /// Running total of webmail submissions. ReportNewWebmailMessage changes it atomically, and
        /// GetNewMessageCounts turns it into a per-minute delta.
        /// </summary>
        private static long webMailMessageSubmissions = 0;

        private static DateTime lastLogCleaning = DateTime.MinValue;

        /// <summary>
        /// Stays -1 until ReportWebStatistics is first called. UpdateRealTimeStats copies it into
        /// serverStats.onlineUsers on every pass.
        /// </summary>
        public static int webUserCount = -1;
        /// <summary>
        /// Tick stamps of the last six-second and one-minute updates. Starting them at int.MinValue
        /// makes the first CollectStats pass run both updates at once.
        /// </summary>
        private static int lastSixSecondUpdateTicks = int.MinValue;
        private static int lastMinuteUpdateTicks = int.MinValue;
        private static int currentTickCount = 0;

        private static long lastDeliveryCount_SixSeconds = 0;
        /// <summary>
        /// Baselines for UpdateMinuteCounterStats. Each minute it adds the current value minus the
        /// baseline to the frame, then stores the current value here.
        /// </summary>
        public static long lastSpamLowCount = 0;
        public static long lastSpamMediumCount = 0;
        public static long lastSpamHighCount = 0;
        public static long lastSpamOutBlockCount = 0;
        public static long lastVirusCount = 0;
        public static int lastInternalSpammerViolationCount = 0;
        public static long lastRemoteDeliveriesCount = 0;

        /// <summary>
        /// Baselines for UpdateSixSecondStats. They are kept apart from the minute baselines so
        /// that each interval sees the full change instead of one update taking the other's delta.
        /// </summary>
        public static long lastSpamLowCount_SixSeconds = 0;
        public static long lastSpamMedCount_SixSeconds = 0;
        public static long lastSpamHighCount_SixSeconds = 0;
        public static long lastSpamTotalCount_SixSeconds = 0;
        public static long lastVirusCount_SixSeconds = 0;
        public static long lastOutgoingCount_SixSeconds = 0;
        /// <summary>
        /// These three are ulong because UpdateSixSecondStats compares them with SMTP counts
        /// narrowed to uint.
        /// </summary>
        public static ulong lastSpamIncomingGreyListAllowCount_SixSeconds = 0;
        public static ulong lastSpamIncomingGreyListBlockCount_SixSeconds = 0;
        public static ulong lastIncomingCount_SixSeconds = 0;
        public static long lastRemoteDeliveryCount_SixSeconds = 0;
        public static long lastLocalDeliveryCount_SixSeconds = 0;

        /// <summary>
        /// Identify the frame currently being filled. They start at -1, and the static constructor
        /// sets them from the current UTC time. UpdateMinuteCounterStats writes the frame under
        /// these keys before moving to a new slot.
        /// </summary>
        private static int statMonth = -1;
        private static int statYear = -1;
        private static int statSlot = -1;

        /// <summary>
        /// Connection baselines for GetNewConnectionCounts. Each one only rises, because it is
        /// updated only when the server's total exceeds it.
        /// </summary>
        private static long lastSmtpInNewConnectionCount = 0;
        private static long lastImapNewConnectionCount = 0;
        private static long lastPopNewConnectionCount = 0;

        private static int lastGreyListingBlockCount = 0;
        private static int lastGreyListingPassCount = 0;

        private static long lastSpamAssassinNewConnections = 0;
        private static long lastSpamAssassinFailedConnections = 0;

        private static long lastClamNewConnections = 0;
        private static long lastClamFailedConnections = 0;

        private static long lastSmtpOutBandwidth = 0;
        private static long lastSmtpOutNewConnections = 0;
        private static long lastSmtpOutFailedConnections = 0;
        private static long lastSmtpOutTerminatedConnections = 0;

        /// <summary>
        /// The static constructor resizes this to one entry per IntrusionDetectionType name. It is
        /// indexed by the enum's integer value, and GetIntrusionDetectionCount checks that index
        /// against the length.
        /// </summary>
        private static long[] lastIntrusionDetectionBlockCounts = new long[0];

        private static long lastSmtpInMessageCount = 0;
        private static long lastWebMailMessageCount = 0;

        private static long lastSmtpBandwidth = 0;
        private static long lastSmtpBadCommandCount = 0;
        private static long lastSmtpTerminationCount = 0;

        private static long lastImapBandwidth = 0;
        private static long lastImapBadCommandCount = 0;
        private static long lastImapTerminationCount = 0;

        private static long lastPopBandwidth = 0;
        private static long lastPopBadCommandCount = 0;
        private static long lastPopTerminationCount = 0;

        private static long lastBlackListCount = 0;
        private static long lastWhiteListCount = 0;

        private static long lastSmtpInBlockedConnectionCount = 0;
        private static long lastImapBlockedConnectionCount = 0;
        private static long lastPopBlockedConnectionCount = 0;

        private static long lastMessageDataReceived = 0;
        private static long lastMessageDataSent = 0;

        /// <summary>
        /// Ten entries each, one per delivery priority from 1 to 10; the index is the priority
        /// minus one.
        /// </summary>
        private static long[] lastRemoteDeliveryCountsByPriority = new long[10];
        private static long[] lastSmtpOutBandwidthByPriority = new long[10];

        private static long lastThrottledMessages = 0;
        private static long lastThrottledMessages_MessagesSent = 0;
        private static long lastThrottledMessages_Bandwidth = 0;
        private static long lastThrottledConnections_Bounces = 0;
        private static long lastThrottleViolations = 0;
        private static long lastThrottleViolations_MessagesSent = 0;
        private static long lastThrottleViolations_Bandwidth = 0;
        private static long lastThrottleViolations_Bounces = 0;

        /// <summary>
        /// ulong baselines used only by WriteDeliveryStats on the timer thread. They are separate
        /// from the stats-thread baselines, so the two threads never share a baseline field.
        /// </summary>
        public static ulong lastVirusCount2 = 0;
        public static ulong lastNonVirusCount = 0;

		/// <summary>
		/// Local plus remote deliveries counted by the delivery manager, or 0 while deliveryServer
		/// has not been created yet.
		/// </summary>
		public static long DeliveryCountSinceStart
		{
			get
			{
                long deliveryCount = 0;
                if ( deliveryServer != null )
				{
					deliveryCount = deliveryServer.LocalDeliveryCount + deliveryServer.RemoteDeliveryCount;
				}
                return deliveryCount;
			}
		}
		/// <summary>
		/// Sum of the low, medium and high spam levels. Outgoing spam is not included;
		/// OutgoingSpamCountSinceStart reports it separately.
		/// </summary>
		public static long SpamCountSinceStart
		{ 
			get
			{
                long spamCount = 0;
                if( deliveryServer != null )
				{
					spamCount = deliveryServer.SpamLowMessageCount + deliveryServer.SpamMedMessageCount + deliveryServer.SpamHighMessageCount;
				}
                return spamCount;
			}
		}
		public static long OutgoingSpamCountSinceStart
		{
			get
			{
                long outgoingSpamCount = 0;
                if( deliveryServer != null )
				{
					outgoingSpamCount = deliveryServer.OutgoingSpamCount;
				}
                return outgoingSpamCount;
			}
		}
		/// <summary>
		/// This property and the two after it each read a single spam-level counter from the
		/// delivery manager, and return 0 before that manager exists.
		/// </summary>
		public static long SpamLowCountSinceStart
		{
			get
			{
                long spamLowCount = 0;
                if( deliveryServer != null )
				{
					spamLowCount = deliveryServer.SpamLowMessageCount;
				}
                return spamLowCount;
			}
		}
		public static long SpamMedCountSinceStart
		{
			get
			{
                long spamMedCount = 0;
                if( deliveryServer != null )
				{
					spamMedCount = deliveryServer.SpamMedMessageCount;
				}
                return spamMedCount;
			}
		}
		public static long SpamHighCountSinceStart
		{
			get
			{
                long spamHighCount = 0;
                if( deliveryServer != null )
				{
					spamHighCount = deliveryServer.SpamHighMessageCount;
				}
                return spamHighCount;
			}
		}
		/// <summary>
		/// Running virus total from the delivery manager. UpdateSixSecondStats,
		/// UpdateMinuteCounterStats and WriteDeliveryStats each difference this same counter
		/// against their own baselines.
		/// </summary>
		public static long VirusCountSinceStart
		{
			get
			{
                long virusCount = 0;
                if (deliveryServer != null)
                {
					virusCount = deliveryServer.VirusCount;
				}
                return virusCount;
            }
		}

		/// <summary>
		/// Both start at -1, so the first fifteen-minute tick sees a change and runs HourChanged
		/// and DayChanged again, even though the static constructor already ran each once.
		/// </summary>
		private static int day = -1;
		private static int hour = -1;
		/// <summary>
		/// True only until the end of the first fifteen-minute tick; it suppresses the grey-list
		/// write on that tick.
		/// </summary>
		private static bool fifteenMinuteTimerFirstPass = true;
		/// <summary>
		/// Built lazily by VersionRSSFeed. If construction throws, it stays null and the next read
		/// tries again.
		/// </summary>
		private static EvbeDex.Common.RSS.RSS versionRSSFeed = null;
		/// <summary>
		/// DayChanged creates this on its first successful run and reuses it on later days.
		/// WriteLogs flushes its debug log once it exists.
		/// </summary>
		private static ArchiveZipper archiveZipper = null;
		private static object timeZoneLockObj = new object();

		/// <summary>
		/// Runs once, on first access to any MailServer member, so that first access starts the
		/// whole service. Each stage has its own try block so that a failure such as a missing CPU
		/// counter doesn't stop later stages. Exceptions from the main block are written to the
		/// event log under the MailService source.
		/// </summary>
		static MailServer()
		{
			try
			{
				ResourceManager.SetRelativeLanguageFolder("Translations");
			}
			catch (Exception e)
			{
				EventLog.WriteEntry("MailService", e.ToString());
			}

			try
			{
				// Routes activation messages from License into the activation log through
				// ActivationLogger; a failure to attach the handler is ignored.
				License.logDelegate += new ActivationLogDelegate( ActivationLogger );
			}
			catch
			{

			}

			try
			{
                // Process counters name their instances by process name, so the current process
                // name selects this process's instance. The first NextValue on such a rate counter
                // returns 0, so the first CPU sample reads 0.
                string processName = Process.GetCurrentProcess().ProcessName;
                PerfCounter = new System.Diagnostics.PerformanceCounter("Process", "% Processor Time", processName);
            }
			catch (Exception ex)
			{
				EventLog.WriteEntry("MailService", ex.ToString());
			}

            try
            {
                string hostName = System.Net.Dns.GetHostName();
                System.Net.IPHostEntry localhost = System.Net.Dns.GetHostEntry(hostName);
                IPAddress[] addr = localhost.AddressList;
            }
            catch ( Exception ex )
            {
                EventLog.WriteEntry( "MailService", ex.ToString() );
            }

			try
			{
				// Every later step reads mailman.settings, so this must succeed first. If it
				// throws, the rest of this block is skipped and only logged, and later blocks that
				// use mailman fail inside their own catch.
				mailman = Mailman.Get();
				RemoteManager.Start();

				// Endpoints must be loaded before any server starts, because each Start method
				// seeds its newly built server from the endpoint lists.
				LoadEndPoints();
				License license = new License( mailman.settings.Activation );

				// Each service starts only if its saved run flag is set. Passing false means
				// startup doesn't write the settings back.
				if( mailman.settings.runSmtp )
				{
					StartSMTPServer( false );
				}

				if( mailman.settings.runImap )
				{
					StartIMAPServer( false );
				}

				if( mailman.settings.runPop )
				{
					StartPOPServer( false );
				}

				if( mailman.settings.runSpool )
				{
					StartDeliveryServer( false );
				}

				if( mailman.settings.runPopRetrieval )
				{
					StartPopRetrievalServer( false );
				}

				// LDAP is skipped when the license functionality key equals PRO, even if
				// LDAP_RunService is set.
				if( mailman.settings.LDAP_RunService && license.FunctionalityKey != "PRO" )
				{
					LDAP_StartServer( false );
				}

                // WriteDeliveryStats is attached before the timer starts, so the first tick six
                // seconds later already has a handler.
                deliveryStatWriteTimer.Elapsed += new ElapsedEventHandler(WriteDeliveryStats);
                deliveryStatWriteTimer.Start();

				fifteenMinuteTimer.Elapsed += new ElapsedEventHandler( fifteenMinuteTimer_Elapsed );
				fifteenMinuteTimer.Start();

				// Day-change work runs once at startup instead of waiting up to fifteen minutes
				// for the first timer tick. CleanLogFiles is then called again directly, so log
				// cleaning runs twice during startup.
				DayChanged();

				CleanLogFiles();

                // Started after the servers, so their logs already exist when the first flush pass
                // runs about fifteen seconds later.
                logWriterThread = new Thread(WriteLogs);
                logWriterThread.Name = "logWriterThread";
                logWriterThread.Start();

                // Seeds the stats keys from UTC. The slot offset comes from day, hour and minute,
                // so UpdateMinuteCounterStats can compare later offsets against this one to detect
                // a slot change.
                DateTime now = DateTime.UtcNow;
                statYear = now.Year;
                statMonth = now.Month;
                statSlot = ServerStatManager.CalculateSlotOffset(now.Day, now.Hour, now.Minute);
                currentStatsFrame = new ServerStatsFrame(now.Year, now.Month, statSlot);
                statManager = new ServerStatManager(DataManager.GlobalStatisticsDirectory);
                // This thread is also foreground by default. It stops only after Shutdown clears
                // runStatCollection.
                statCollectionThread = new Thread(CollectStats);
                statCollectionThread.Start();
			}
			catch ( Exception ex )
			{
				EventLog.WriteEntry( "MailService", ex.ToString() );
			}

			try
			{
                // The array is sized from the number of enum names. A type whose integer value is
                // at or above that count falls outside the array, and GetIntrusionDetectionCount
                // returns 0 for it.
                int intrusionDetectionTypeCount = Enum.GetNames(typeof(IntrusionDetectionType)).Length;
                lastIntrusionDetectionBlockCounts = new long[intrusionDetectionTypeCount];
				for( int i = 0; i < lastIntrusionDetectionBlockCounts.Length; i++ )
				{
					lastIntrusionDetectionBlockCounts[i] = 0;
				}
			}
			catch
			{
			}

			try
			{
				// This block needs mailman. If the main block left mailman null, this block
				// throws, the failure is ignored, and reportSender stays null, which turns
				// HourChanged into a no-op.
				string reportLogFileName = System.IO.Path.Combine( mailman.settings.logPath, "reports.log" );
				reportSender = new ReportSender( reportLogFileName );
				reportManager = new ScheduledReportManager( DataManager.ScheduledReportsFilePath );

				string tempPath = System.IO.Path.Combine( mailman.settings.spoolPath, "temp" );
				// Temporary report files go under the spool's temp folder. The definitions folder
				// becomes the base for the config files loaded below.
				ReportingEngine.TemporaryDirectory = tempPath;
				ReportingEngine.ConfigDirectory = DataManager.ReportDefinitionsFolderPath;
				// Data requests from the reporting engine are answered by ReportQuery's handler,
				// so reports can't get data until this subscription is in place.
				ReportingEngine.OnQueryData += new EventHandler<ReportQueryEventArgs>(ReportQuery.ReportEngine_OnQueryData);

				// Config files load in this order: colors, data items, global defaults, then the
				// report list in XmlFilesToLoad.txt.
				ReportingEngine.AddColorWheel( System.IO.Path.Combine( ReportingEngine.ConfigDirectory, "Config\\Colors.xml" ) );
				ReportingEngine.AddDataItems( System.IO.Path.Combine( ReportingEngine.ConfigDirectory, "Config\\DataItems.xml" ) );
				ReportingEngine.AddGlobalDefaults( System.IO.Path.Combine( ReportingEngine.ConfigDirectory, "Config\\DataDefaults.xml" ) );
				ReportingEngine.AddReportFromConfig( System.IO.Path.Combine( ReportingEngine.ConfigDirectory, "XmlFilesToLoad.txt" ) );

                ReportingEngine.ProductName = "@ProductName_Short";
				ReportingEngine.ProductVersion = System.Reflection.Assembly.GetExecutingAssembly().GetName( false ).Version;

				// Runs scheduled report delivery once immediately after startup, instead of
				// waiting for the first hour change.
				HourChanged();
			}
			catch
			{

			}
		}

		/// <summary>
		/// Only "cleaner", matched in any case, is recognised. Any other name starts nothing and
		/// returns an empty ticket. A null name throws from ToLowerInvariant.
		/// </summary>
		public static string StartTickettedProcess( string processname, string options )
		{
			string ticketNumber = "";
			TickettedProcess process = null;
			switch( processname.ToLowerInvariant() )
			{
				case "cleaner":
					process = new CleanerProcess();
					process.Start( options );
					ticketNumber = process.TicketID;
					// The process is stored under the TicketID it reports after Start. The
					// Hashtable indexer replaces any entry that already has the same key.
					htProcesses[ticketNumber] = process;
					break;
			}
			return ticketNumber;
		}

		/// <summary>
		/// Hashtable returns null for an unknown key, so an unknown ticket yields a new default
		/// TicketResult. A known ticket calls UpdateStatus first, so the returned result shows
		/// current progress.
		/// </summary>
		public static TicketResult GetTicketResults( string ticket )
		{
			TicketResult tr = new TicketResult();
			TickettedProcess tp = (TickettedProcess)htProcesses[ticket];
			if( tp != null )
			{
				tp.UpdateStatus();
				tr = tp.result;
			}

			return tr;
		}

		/// <summary>
		/// Unknown tickets are ignored. The process stays in htProcesses after Abort, so its result
		/// can still be read.
		/// </summary>
		public static void AbortTickettedProcess( string ticket )
		{
			TickettedProcess tp = (TickettedProcess)htProcesses[ticket];
			if( tp != null )
			{
				tp.Abort();
			}
		}

		/// <summary>
		/// Loads the smtp endpoints from what is in the source file and the domain entries in the machine
		/// </summary>
		private static void LoadEndPoints()
		{
			// IMAP End points
			foreach( MailStore.Domain postOffice in mailman.DomainsArr )
			{
				// Each domain gets its own try block, because IPAddress.Parse throws on a
				// malformed serverIP; one bad domain skips only its own endpoint. Domains that
				// share an IP and port add it once.
				try
				{
                    AddImapEndPoint( new IPEndPoint( IPAddress.Parse( postOffice.settings.serverIP ), postOffice.settings.imapPort ) );
                }
				catch
				{
				}
			}

			// SMTP End points
			foreach( MailStore.Domain postOffice in mailman.DomainsArr )
			{
				try
				{
					AddSmtpEndPoint( new IPEndPoint( IPAddress.Parse( postOffice.settings.serverIP ), postOffice.settings.smtpPort ) );
					// The alternate SMTP port is added only when it is enabled, positive and
					// different from the main port. For example, main 25 and alternate 587 gives
					// two listeners; an alternate of 25 adds nothing.
					if ( postOffice.settings.altSmtpPortEnabled && postOffice.settings.altSmtpPort > 0 && postOffice.settings.altSmtpPort != postOffice.settings.smtpPort )
					{
						AddSmtpEndPoint( new IPEndPoint( IPAddress.Parse( postOffice.settings.serverIP ), postOffice.settings.altSmtpPort ) );
					}
				}
				catch
				{
				}
			}

			try
			{
				// The submission endpoint needs SubEnabled, a non-empty IP, and an IP that is not
				// "unassigned" in any letter case. An IP that doesn't parse is dropped by the
				// catch.
				if( mailman.settings.SubEnabled && mailman.settings.SubPortIP != "" && mailman.settings.SubPortIP.ToLowerInvariant() != "unassigned" )
				{
					AddSmtpEndPoint( new IPEndPoint( IPAddress.Parse( mailman.settings.SubPortIP ), mailman.settings.SubPort ) );
				}
			}
			catch
			{
			}

			// POP End points
			foreach( MailStore.Domain postOffice in mailman.DomainsArr )
			{
				try
				{
					AddPopEndPoint( new IPEndPoint( IPAddress.Parse( postOffice.settings.serverIP ), postOffice.settings.popPort ) );
				}
				catch
				{
				}
			}

            // LDAP End points
            foreach (MailStore.Domain postOffice in mailman.DomainsArr)
            {
                try
                {
                    // LDAP endpoints reuse each domain's serverIP with its ldapPort, and never
                    // carry an SSL setting.
                    LDAP_AddEndPoint(new IPEndPoint(IPAddress.Parse(postOffice.settings.serverIP), postOffice.settings.ldapPort));
                }
                catch
                {
                }
            }

			// SSL settings come last. If an SSL endpoint matches a domain endpoint already listed,
			// the endpoint isn't added twice, but its setting is still recorded in
			// sslSettingsHash, so the Start methods then bind it with SSL.
			foreach( MailStore.SSLSetting settings in mailman.settings.sslSettings.settings )
			{
				try
				{
				// A port of zero or below means that protocol isn't offered on this SSL address.
				// One try block covers all three protocols, so a bad IP skips the whole setting.
				if( settings.SMTP > 0 )
				{
					AddSmtpEndPoint( new IPEndPoint( IPAddress.Parse( settings.IP ), settings.SMTP ), settings );
				}

				if( settings.POP > 0 )
				{
					AddPopEndPoint( new IPEndPoint( IPAddress.Parse( settings.IP ), settings.POP ), settings );
				}

				if( settings.IMAP > 0 )
				{
					AddImapEndPoint( new IPEndPoint( IPAddress.Parse( settings.IP ), settings.IMAP ), settings );
				}
				}
				catch
				{
				}
			}
		}

		/// <summary>
		/// Records the SSL setting first, then adds the endpoint only if no listed endpoint has the
		/// same address and port. A running server gets it at once; otherwise StartSMTPServer picks
		/// it up when it builds the server.
		/// </summary>
		public static void AddSmtpEndPoint( IPEndPoint ipEndPoint, MailStore.SSLSetting sslSetting )
		{
			// Validate that the end point doesn't exist
			bool shouldAdd = true;

			lock( smtpEndPoints.SyncRoot )
			{
				// This write happens before the duplicate check, so repeating an endpoint with a
				// new SSL setting changes its setting. A server that is already listening on that
				// endpoint isn't told about the change.
				sslSettingsHash[ipEndPoint] = sslSetting;

				foreach( IPEndPoint smtpEndPoints_ipEndPoint in smtpEndPoints )
				{
					if( CompareEndPoints( smtpEndPoints_ipEndPoint, ipEndPoint ) )
					{
						// Check for a match
						shouldAdd = false;
						break;
					}
				}

				if( shouldAdd )
				{
					smtpEndPoints.Add( ipEndPoint );
					// smtpServer is read inside the lock, so the endpoint reaches the live server
					// exactly when it enters the list.
					if( smtpServer != null )
					{
						smtpServer.AddEndPoint( ipEndPoint, sslSetting );
					}

					// If the endpoint's address belongs to this machine, it is also registered in
					// MessageDelivery's local IP set.
					string tempIp = ipEndPoint.Address.ToString();
					if( mailman.IsLocalIP( tempIp ) )
					{
						EvbeDex.ZallaLio.SmtpClient.MessageDelivery.AddLocalIP( tempIp );
					}
				}
			}
		}

		/// <summary>
		/// IMAP version of the SSL overload: the same record-then-deduplicate steps, without local
		/// IP registration.
		/// </summary>
		public static void AddImapEndPoint( IPEndPoint ipEndPoint, MailStore.SSLSetting sslSetting )
		{
			// Validate that the end point doesn't exist
			bool shouldAdd = true;

			lock( imapEndPoints.SyncRoot )
			{
				sslSettingsHash[ipEndPoint] = sslSetting;
				foreach( IPEndPoint imapEndPoint in imapEndPoints )
				{
					if( CompareEndPoints( imapEndPoint, ipEndPoint ) )
					{
						// Check for a match
						shouldAdd = false;
						break;
					}
				}

				if( shouldAdd )
				{
					imapEndPoints.Add( ipEndPoint );
					if( imapServer != null )
					{
						imapServer.AddEndPoint( ipEndPoint, sslSetting );
					}
				}
			}
		}

		/// <summary>
		/// POP version of the SSL overload: it follows the same order as the SMTP and IMAP
		/// versions.
		/// </summary>
		public static void AddPopEndPoint( IPEndPoint ipEndPoint, MailStore.SSLSetting sslSetting )
		{
			// Validate that the end point doesn't exist
			bool shouldAdd = true;

			lock( popEndPoints.SyncRoot )
			{
				sslSettingsHash[ipEndPoint] = sslSetting;
				foreach( IPEndPoint popEndPoint in popEndPoints )
				{
					if( CompareEndPoints( popEndPoint, ipEndPoint ) )
					{
						// Check for a match
						shouldAdd = false;
						break;
					}
				}

				if( shouldAdd )
				{
					popEndPoints.Add( ipEndPoint );
					if( popServer != null )
					{
						popServer.AddEndPoint( ipEndPoint, sslSetting );
					}
				}
			}
		}

		/// <summary>
		/// Same as the SSL overload, but it leaves sslSettingsHash untouched, so an endpoint that
		/// already has an SSL entry keeps it when the server is built.
		/// </summary>
		public static void AddSmtpEndPoint( IPEndPoint ipEndPoint )
		{
			// Validate that the end point doesn't exist
			bool shouldAdd = true;

			lock( smtpEndPoints.SyncRoot )
			{
				foreach( IPEndPoint smtpEndPoints_ipEndPoint in smtpEndPoints )
				{
					if( CompareEndPoints( smtpEndPoints_ipEndPoint, ipEndPoint ) )
					{
						// Check for a match
						shouldAdd = false;
						break;
					}
				}

				if( shouldAdd )
				{
					smtpEndPoints.Add( ipEndPoint );
					if( smtpServer != null )
					{
						smtpServer.AddEndPoint( ipEndPoint );
					}

					string tempIp = ipEndPoint.Address.ToString();
					if( mailman.IsLocalIP( tempIp ) )
					{
						EvbeDex.ZallaLio.SmtpClient.MessageDelivery.AddLocalIP( tempIp );
					}
				}
			}
		}

		/// <summary>
		/// Plain IMAP add. The start method later still checks sslSettingsHash for this endpoint.
		/// </summary>
		public static void AddImapEndPoint( IPEndPoint ipEndPoint )
		{
			// Validate that the end point doesn't exist
			bool shouldAdd = true;

			lock( imapEndPoints.SyncRoot )
			{
				foreach( IPEndPoint imapEndPoint in imapEndPoints )
				{
					if( CompareEndPoints( imapEndPoint, ipEndPoint ) )
					{
						// Check for a match
						shouldAdd = false;
						break;
					}
				}

				if( shouldAdd )
				{
					imapEndPoints.Add( ipEndPoint );
					if( imapServer != null )
					{
						imapServer.AddEndPoint( ipEndPoint );
					}
				}
			}
		}

		/// <summary>
		/// Plain POP add; it follows the same duplicate check as the others.
		/// </summary>
		public static void AddPopEndPoint( IPEndPoint ipEndPoint )
		{
			// Validate that the end point doesn't exist
			bool shouldAdd = true;

			lock( popEndPoints.SyncRoot )
			{
				foreach( IPEndPoint popEndPoint in popEndPoints )
				{
					if( CompareEndPoints( popEndPoint, ipEndPoint ) )
					{
						// Check for a match
						shouldAdd = false;
						break;
					}
				}

				if( shouldAdd )
				{
					popEndPoints.Add( ipEndPoint );
					if( popServer != null )
					{
						popServer.AddEndPoint( ipEndPoint );
					}
				}
			}
		}

		/// <summary>
		/// LDAP endpoints have no SSL variant and skip local IP registration. LDAP_StartServer adds
		/// every listed endpoint as plain.
		/// </summary>
		public static void LDAP_AddEndPoint( IPEndPoint ipEndPoint )
		{
			// Validate that the end point doesn't exist
			bool shouldAdd = true;

			lock( LDAP_EndPoints.SyncRoot )
			{
				foreach( IPEndPoint ldapEndPoint in LDAP_EndPoints )
				{
					if( CompareEndPoints( ldapEndPoint, ipEndPoint ) )
					{
						// Check for a match
						shouldAdd = false;
						break;
					}
				}

				if( shouldAdd )
				{
					LDAP_EndPoints.Add( ipEndPoint );
					if( LDAP_Server != null )
					{
						LDAP_Server.AddEndPoint( ipEndPoint );
					}
				}
			}
		}

		/// <summary>
		/// A server that was never started is null and is reported as not running. The other status
		/// checks below apply the same rule.
		/// </summary>
		public static bool IsSMTPRunning()
		{
			if( smtpServer == null )
			{
				return false;
			}
			else
			{
				return smtpServer.IsRunning;
			}
		}

		public static bool IsPOPRunning()
		{
			if( popServer == null )
			{
				return false;
			}
			else
			{
				return popServer.IsRunning;
			}
		}

		public static bool IsIMAPRunning()
		{
			if( imapServer == null )
			{
				return false;
			}
			else
			{
				return imapServer.IsRunning;
			}

		}

		public static bool IsPopRetrievalRunning()
		{
			if ( popRetrievalServer == null )
			{
				return false;
			}
			else
			{
				return popRetrievalServer.IsRunning;
			}
		}

		public static bool LDAP_IsRunning()
		{
			if( LDAP_Server == null )
			{
				return false;
			}
			else
			{
				return LDAP_Server.IsRunning;
			}

		}

		public static bool IsSpoolRunning()
		{
			if( deliveryServer == null )
			{
				return false;
			}
			else
			{
				return deliveryServer.IsRunning;
			}
		}

		/// <summary>
		/// This method does nothing
		/// Its purpose is to see if the remoting is online
		/// </summary>
		public static void DoNothing()
		{
		}

		/// <summary>
		/// Starts services in order: SMTP, POP, IMAP, LDAP, delivery, POP retrieval. Each method
		/// checks activation itself, and IMAP and LDAP also return early in the lite edition.
		/// </summary>
		public static void StartAll( bool saveState )
		{
			StartSMTPServer( saveState );
			StartPOPServer( saveState );
			StartIMAPServer( saveState );
			LDAP_StartServer( saveState );
			StartDeliveryServer( saveState );
			StartPopRetrievalServer( saveState );
		}

		/// <summary>
		/// Stops services in the same order as StartAll. With saveState false the run flags stay
		/// set, so the next launch starts the services again.
		/// </summary>
		public static void StopAll( bool saveState )
		{
			StopSMTPServer( saveState );
			StopPOPServer( saveState );
			StopIMAPServer( saveState );
			LDAP_StopServer( saveState );
			StopDeliveryServer( saveState );
			StopPopRetrievalServer( saveState );
		}

		/// <summary>
		/// Does nothing unless activated. Unlike the POP and IMAP starters, it doesn't return early
		/// when the server is already running: it still fires ServiceStarted and saves state, and
		/// only skips Start.
		/// </summary>
		public static void StartSMTPServer( bool saveState )
		{
			if( !mailman.IsActivated ) return;

			if( smtpServer == null )
			{
				PooledTcpServerSettings settings = new PooledTcpServerSettings();
				settings.name = "smtp";
				// The size of the processing thread pool comes from maxSmtpThreads. The connection
				// log and the message-ID log both go in the configured log folder.
				settings.processingThreads = mailman.settings.maxSmtpThreads;
                settings.logFilePath = System.IO.Path.Combine(mailman.settings.logPath, "smtpLog.log");
                settings.msgIDLog = System.IO.Path.Combine(mailman.settings.logPath, "messageid.log");

				smtpServer = new PooledSMTPServer( settings );
                // Size-limit events from SMTP sessions are forwarded to the delivery manager
                // through these handlers, which ignore them while deliveryServer is null.
                smtpServer.userSizeLimitExceededEvent += new UserSizeLimitExceededDelegate(UserSizeLimitExceeded);
                smtpServer.domainSizeLimitExceededEvent += new DomainSizeLimitExceededDelegate(DomainSizeLimitExceeded);
				// Endpoints that have an entry in sslSettingsHash are added with that setting; the
				// rest are added as plain listeners.
				foreach( IPEndPoint ipEndPoint in smtpEndPoints )
				{
					if( sslSettingsHash.ContainsKey( ipEndPoint ) == true )
					{
						smtpServer.AddEndPoint( ipEndPoint, sslSettingsHash[ipEndPoint] );
					}
					else
					{
						smtpServer.AddEndPoint( ipEndPoint );
					}
				}
			}

			try
			{
				// Event firing has its own try so a failing event handler can't block the start.
				// This event fires before Start is called, so it reports the attempt.
				List<EventArgument> args = new List<EventArgument>();
				args.Add( new EventArgumentString( "service", "SMTP" ) );
				args.Add( new EventArgumentString( "servername", mailman.HostName ) );
				mailman.eventManager.FireEvent( (int)EventTypes.ServiceStarted, args );
			}
			catch
			{
			}

			if( !smtpServer.IsRunning )
			{
				smtpServer.Start();
			}

			// Saving the flag makes the static constructor start SMTP again on the next launch.
			if( saveState )
			{
				mailman.settings.runSmtp = true;
				mailman.settings.Save();
			}
		}

		/// <summary>
		/// DeliveryManager2.Get supplies the instance, and it is started only if it isn't already
		/// running. Here ServiceStarted fires after Start, not before.
		/// </summary>
		public static void StartDeliveryServer( bool saveState )
		{
			if( !mailman.IsActivated ) return;

			if( deliveryServer == null )
			{
				deliveryServer = DeliveryManager2.Get();
			}

			if( !deliveryServer.IsRunning )
			{
				deliveryServer.Start();
			}

			try
			{
				List<EventArgument> args = new List<EventArgument>();
				args.Add( new EventArgumentString( "service", "Delivery" ) );
				args.Add( new EventArgumentString( "servername", mailman.HostName ) );
				mailman.eventManager.FireEvent( (int)EventTypes.ServiceStarted, args );
			}
			catch
			{
			}

			if( saveState )
			{
				mailman.settings.runSpool = true;
				mailman.settings.Save();
			}
		}

		/// <summary>
		/// Fires ServiceStopped and, if asked, saves the flag, even when SMTP wasn't running.
		/// </summary>
		public static void StopSMTPServer( bool saveState )
		{
			if( IsSMTPRunning() )
			{
				smtpServer.Stop();
			}

			try
			{
				List<EventArgument> args = new List<EventArgument>();
				args.Add( new EventArgumentString( "service", "SMTP" ) );
				args.Add( new EventArgumentString( "servername", mailman.HostName ) );
				mailman.eventManager.FireEvent( (int)EventTypes.ServiceStopped, args );
			}
			catch
			{
			}

			if( saveState )
			{
				mailman.settings.runSmtp = false;
				mailman.settings.Save();
			}
		}

		/// <summary>
		/// A stop without saveState leaves runSpool set, so CollectStats's watchdog restarts the
		/// delivery manager a little over twenty seconds later.
		/// </summary>
		public static void StopDeliveryServer( bool saveState )
		{
			if( IsSpoolRunning() )
			{
				deliveryServer.Stop();
			}

			try
			{
				List<EventArgument> args = new List<EventArgument>();
				args.Add( new EventArgumentString( "service", "Delivery" ) );
				args.Add( new EventArgumentString( "servername", mailman.HostName ) );
				mailman.eventManager.FireEvent( (int)EventTypes.ServiceStopped, args );
			}
			catch
			{
			}

			if( saveState )
			{
				mailman.settings.runSpool = false;
				mailman.settings.Save();
			}
		}

		/// <summary>
		/// Attempts to force the mail service to shutdown
		/// </summary>
		public static void Shutdown()
		{
			Shutdown( false );
		}

		public static void ShutdownFast()
		{
			Shutdown( true );
		}


		/// <summary>
		/// Order matters. Stat collection and services stop first; then the IMAP, POP and
		/// POP-retrieval sessions are killed. Unless fast, the method waits ten seconds before
		/// killing SMTP, delivery and LDAP sessions and the external scanner processes.
		/// </summary>
		private static void Shutdown( bool shutdownFast )
		{         
      runStatCollection = false;
			StopAll( false );
            mailman.KillThreads();
            // Clears isRunning. The log writer notices within 100 ms, then does one last flush
            // pass before exiting.
            KillThreads();
			KillIMAPServerThreads();
			KillPOPServerThreads();
			KillPopRetrievalThreads();
            if (reportSender != null)
			{
				// Tells the report sender to stop, so any delivery it is running can end during
				// the wait below.
				reportSender.IsRunning = false;
			}

			if ( !shutdownFast )
			{
				// Gives sessions that are still running up to ten seconds before their threads are
				// killed.
				Thread.Sleep( 10000 );
			}

			KillSMTPServerThreads();			
			KillLDAPServerThreads();
			KillClamAndSpamProcesses();
		}

		private static void KillThreads()
		{
			isRunning = false;
		}

		/// <summary>
		/// Each kill has its own try, because Process.Kill throws once a process has exited; one
		/// finished process doesn't stop the others from being killed.
		/// </summary>
		private static void KillClamAndSpamProcesses()
		{
			if( deliveryServer != null )
			{
				try 
				{
					if ( deliveryServer.freshClamProcess != null )
					{
						deliveryServer.freshClamProcess.Kill();
					}
				}
				catch {}

				try 
				{
					if ( deliveryServer.clamDProcess != null )
					{
						deliveryServer.clamDProcess.Kill();
					}
				}
				catch {}

				try 
				{
					if ( deliveryServer.spamAssassinProcess != null )
					{
						deliveryServer.spamAssassinProcess.Kill();
					}
				}
				catch {}
			}
		}

		/// <summary>
		/// Delivery sessions are killed here too, after the shutdown wait, together with inbound
		/// SMTP sessions.
		/// </summary>
		private static void KillSMTPServerThreads()
		{
			if( smtpServer != null )
			{
				smtpServer.KillSessions();
			}

			if( deliveryServer != null )
			{
				deliveryServer.KillSessions();
			}
		}

		/// <summary>
		/// Returns early when already running or not activated, so, unlike SMTP, a repeat call
		/// fires no event and saves nothing.
		/// </summary>
		public static void StartPOPServer( bool saveState )
		{
			if( IsPOPRunning() || !mailman.IsActivated ) return;

			if( popServer == null )
			{
				PooledTcpServerSettings settings = new PooledTcpServerSettings();
				settings.name = "pop";
				// Thread count comes from maxPopThreads. POP has no message-ID log, only the
				// connection log.
				settings.processingThreads = mailman.settings.maxPopThreads;
				settings.logFilePath = System.IO.Path.Combine( mailman.settings.logPath, "popLog.log" );

				popServer = new PooledPOPServer( settings );

				// Whitelisting is a server level setting, so don't try to white list or black list in pop3
				foreach( IPEndPoint ipEndpoint in popEndPoints )
				{
					if( sslSettingsHash.ContainsKey( ipEndpoint ) == true )
					{
						popServer.AddEndPoint( ipEndpoint, sslSettingsHash[ipEndpoint] );
					}
					else
					{
						popServer.AddEndPoint( ipEndpoint );
					}
				}
			}


			try
			{
				List<EventArgument> args = new List<EventArgument>();
				args.Add( new EventArgumentString( "service", "POP" ) );
				args.Add( new EventArgumentString( "servername", mailman.HostName ) );
				mailman.eventManager.FireEvent( (int)EventTypes.ServiceStarted, args );
			}
			catch
			{
			}

			// The server is started after the event fires, so a failing event handler can't
			// prevent it.
			popServer.Start();

			if( saveState )
			{
				mailman.settings.runPop = true;
				mailman.settings.Save();
			}
		}

		/// <summary>
		/// Returns early when POP isn't running, so in that case neither the stop event nor the
		/// saved flag happens.
		/// </summary>
		public static void StopPOPServer( bool saveState )
		{
			if( !IsPOPRunning() ) return;
			popServer.Stop();

			try
			{
				List<EventArgument> args = new List<EventArgument>();
				args.Add( new EventArgumentString( "service", "POP" ) );
				args.Add( new EventArgumentString( "servername", mailman.HostName ) );
				mailman.eventManager.FireEvent( (int)EventTypes.ServiceStopped, args );
			}
			catch
			{
			}

			if( saveState )
			{
				mailman.settings.runPop = false;
				mailman.settings.Save();
			}
		}

		private static void KillPOPServerThreads()
		{
			if( popServer != null )
			{
				popServer.KillSessions();
			}
		}

		public static void StartIMAPServer( bool saveState )
		{
			// The lite edition returns before the activation check, so nothing is built, fired or
			// saved.
			if (mailman.IsLiteVersion)
				return;

			if( IsIMAPRunning() || !mailman.IsActivated ) return;

			if( imapServer == null )
			{
				PooledTcpServerSettings settings = new PooledTcpServerSettings();
				settings.name = "imap";
				// Unlike SMTP and POP, the IMAP thread count comes from the imapConnections
				// setting.
				settings.processingThreads = mailman.settings.imapConnections;
				settings.logFilePath = System.IO.Path.Combine( mailman.settings.logPath, "imapLog.log" );

				imapServer = new PooledIMAPServer( settings );

				foreach( IPEndPoint ipEndpoint in imapEndPoints )
				{
					if( sslSettingsHash.ContainsKey( ipEndpoint ) == true )
					{
						imapServer.AddEndPoint( ipEndpoint, sslSettingsHash[ipEndpoint] );
					}
					else
					{
						imapServer.AddEndPoint( ipEndpoint );
					}
				}
			}


			try
			{
				List<EventArgument> args = new List<EventArgument>();
				args.Add( new EventArgumentString( "service", "IMAP" ) );
				args.Add( new EventArgumentString( "servername", mailman.HostName ) );
				mailman.eventManager.FireEvent( (int)EventTypes.ServiceStarted, args );
			}
			catch
			{
			}

			// Start is reached only when the server isn't running, because of the early return
			// above.
			imapServer.Start();

			if( saveState )
			{
				mailman.settings.runImap = true;
				mailman.settings.Save();
			}
		}

		/// <summary>
		/// Like POP, this stops, fires an event and saves only when IMAP was running.
		/// </summary>
		public static void StopIMAPServer( bool saveState )
		{
			if( !IsIMAPRunning() ) return;
			imapServer.Stop();


			try
			{
				List<EventArgument> args = new List<EventArgument>();
				args.Add( new EventArgumentString( "service", "IMAP" ) );
				args.Add( new EventArgumentString( "servername", mailman.HostName ) );
				mailman.eventManager.FireEvent( (int)EventTypes.ServiceStopped, args );
			}
			catch
			{
			}

			if( saveState )
			{
				mailman.settings.runImap = false;
				mailman.settings.Save();
			}
		}

		private static void KillIMAPServerThreads()
		{
			if( imapServer != null )
			{
				imapServer.KillSessions();
			}
		}

		/// <summary>
		/// Returns early when already running or not activated. The log level is set only when the
		/// manager is first built; after that only UpdateLogLevels changes it.
		/// </summary>
		public static void StartPopRetrievalServer( bool saveState )
		{
			if (IsPopRetrievalRunning() || !mailman.IsActivated)
			{
				return;
			}

			if (popRetrievalServer == null)
			{
				popRetrievalServer = new PopRetrievalManager();
				// The retrieval log goes in the same log folder as the other services.
				popRetrievalServer.Log = new Log(System.IO.Path.Combine(mailman.settings.logPath, "popRetrieval.log"),
					mailman.settings.popRetrievalLogLevel);
			}

			// Start the server
			popRetrievalServer.Start();

			// Log Event
			try
			{
				List<EventArgument> args = new List<EventArgument>();
				args.Add(new EventArgumentString("service", "POPRetrieval"));
				args.Add(new EventArgumentString("servername", mailman.HostName));
				mailman.eventManager.FireEvent((int)EventTypes.ServiceStarted, args);
			}
			catch { }

			// Save the state?
			if (saveState)
			{
				mailman.settings.runPopRetrieval = true;
				mailman.settings.Save();
			}
		}

		/// <summary>
		/// Stops, fires an event and saves only when retrieval was running.
		/// </summary>
		public static void StopPopRetrievalServer( bool saveState )
		{
			if ( !IsPopRetrievalRunning() )
			{
				return;
			}

			// Stop the server
			popRetrievalServer.Stop();

			// Log Event
			try
			{
				List<EventArgument> args = new List<EventArgument>();
				args.Add( new EventArgumentString( "service", "POPRetrieval" ) );
				args.Add( new EventArgumentString( "servername", mailman.HostName ) );
				mailman.eventManager.FireEvent( (int)EventTypes.ServiceStopped, args );
			}
			catch { }

			// Save the state?
			if ( saveState )
			{
				mailman.settings.runPopRetrieval = false;
				mailman.settings.Save();
			}
		}

		private static void KillPopRetrievalThreads()
		{
			if( popRetrievalServer != null )
			{
				popRetrievalServer.KillSessions();
			}
		}

		/// <summary>
		/// Lite edition and activation checks match IMAP. Unlike the other services, LDAP fires no
		/// ServiceStarted event.
		/// </summary>
		public static void LDAP_StartServer( bool saveState )
		{
			if (mailman.IsLiteVersion)
				return;

			if( LDAP_IsRunning() || !mailman.IsActivated ) return;

			if( LDAP_Server == null )
			{
				TcpServerLib.LDAP.ServerSettings settings = new TcpServerLib.LDAP.ServerSettings();
				settings.Name = "ldap";
				settings.MaxSockets = -1; // infinite connections
				settings.LogFilePath = System.IO.Path.Combine( mailman.settings.logPath, "ldapLog.log" );
				settings.SetLogging( true, (LogLevels)mailman.settings.LDAP_LogLevel, System.IO.Path.Combine( mailman.settings.logPath, "ldapLog.log" ), true, 10 );

				// Set the options for timeout
				settings.CommandTimeoutInSeconds = mailman.settings.LDAP_CommandIdleTimeout;
				// Idle limits for a single command and for a whole session come straight from
				// settings, in seconds.
				settings.SessionTimeoutInSeconds = mailman.settings.LDAP_SessionIdleTimeout;

				LDAP_Server = new LDAPServer( settings );

				// Every listed LDAP endpoint is added as plain, since LDAP_AddEndPoint never
				// records SSL settings.
				foreach( IPEndPoint ipEndpoint in LDAP_EndPoints )
				{
					LDAP_Server.AddEndPoint( ipEndpoint );
				}
			}

			LDAP_Server.Start();

			if( saveState )
			{
				mailman.settings.LDAP_RunService = true;
				mailman.settings.Save();
			}
		}

		/// <summary>
		/// Stops and saves only when running; no ServiceStopped event is fired for LDAP.
		/// </summary>
		public static void LDAP_StopServer( bool saveState )
		{
			if( !LDAP_IsRunning() ) return;
			LDAP_Server.Stop();

			if( saveState )
			{
				mailman.settings.LDAP_RunService = false;
				mailman.settings.Save();
			}
		}

		private static void KillLDAPServerThreads()
		{
			if( LDAP_Server != null )
			{
				LDAP_Server.KillSessions();
			}
		}

		/// <summary>
		/// Log writer thread
		/// </summary>
		private static void WriteLogs()
		{
			// Sleeps in 100 ms steps, up to 150 × 100 ms = 15 seconds, checking isRunning each
			// step so shutdown isn't held up by the full wait. Then it flushes each log that
			// exists. One try covers all flushes, so an exception skips the rest until the next
			// pass.
			while( isRunning )
			{
				for( int x = 0; x < 150; x++ )
				{
					if( isRunning )
					{
						Thread.Sleep( 100 );
					}
				}

				try
				{
					if( mailman != null && mailman.activationLog != null )
					{
						mailman.activationLog.Flush();
					}

					if( mailman != null && mailman.eventLog != null )
					{
						mailman.eventLog.Flush();
					}

					if( mailman != null && mailman.syncMLLog != null )
					{
						mailman.syncMLLog.Flush();
					}

					if( smtpServer != null && smtpServer.Log != null )
					{
						smtpServer.Log.Flush();
					}

					if( popServer != null && popServer.Log != null )
					{
						popServer.Log.Flush();
					}

					if( imapServer != null && imapServer.Log != null )
					{
						imapServer.Log.Flush();
					}

					if( deliveryServer != null && deliveryServer.Log != null )
					{
						deliveryServer.Log.Flush();
					}

					if( popRetrievalServer != null && popRetrievalServer.Log != null )
					{
						popRetrievalServer.Log.Flush();
					}

					if( LDAP_Server != null && LDAP_Server.Log != null )
					{
						LDAP_Server.Log.Flush();
					}

					if (archiveZipper != null && archiveZipper.debugLog != null)
					{
						archiveZipper.debugLog.Flush();
					}

                    if (reportSender != null && reportSender.Log != null)
                    {
						reportSender.Log.Flush();
                    }
				}
				catch
				{
				}
			}
		}

		/// <summary>
		/// Applies levels only to logs that exist right now. A server built later uses whatever
		/// level its construction sets. The activation and archive logs are not changed here.
		/// </summary>
		public static void UpdateLogLevels( int syncMLLogLevel, int eventsLogLevel, int smtpLogLevel, int imapLogLevel, int popLogLevel, int ldapLogLevel, int deliveryLogLevel, int popRetrievalLogLevel )
		{
			if( mailman != null && mailman.eventLog != null )
			{
				mailman.eventLog.logLevel = eventsLogLevel;
			}

			if( mailman != null && mailman.syncMLLog != null )
			{
				mailman.syncMLLog.logLevel = syncMLLogLevel;
			}

			if( smtpServer != null && smtpServer.Log != null )
			{
				smtpServer.Log.logLevel = smtpLogLevel;
			}

			if( imapServer != null && imapServer.Log != null )
			{
				imapServer.Log.logLevel = imapLogLevel;
			}

			if( popServer != null && popServer.Log != null )
			{
				popServer.Log.logLevel = popLogLevel;
			}

			if( LDAP_Server != null && LDAP_Server.Log != null )
			{
				LDAP_Server.Log.logLevel = ldapLogLevel;
			}

			if( deliveryServer != null && deliveryServer.Log != null )
			{
				deliveryServer.Log.logLevel = deliveryLogLevel;
			}

			if( popRetrievalServer != null && popRetrievalServer.Log != null )
			{
				popRetrievalServer.Log.logLevel = popRetrievalLogLevel;
			}
		}

		/// <summary>
		/// Returns an empty array rather than null when the server was never created, so callers
		/// can iterate without checking for null. The three methods below follow the same rule.
		/// </summary>
		public static MailSessionInfo[] GetImapIpConnections()
		{
			MailSessionInfo[] ipList = new MailSessionInfo[0];
			if( imapServer != null )
			{
				ipList = imapServer.GetConnectionInfo();
			}
			return ipList;
		}

		public static MailSessionInfo[] GetPopIpConnections()
		{
			MailSessionInfo[] ipList = new MailSessionInfo[0];
			if( popServer != null )
			{
				ipList = popServer.GetConnectionInfo();
			}
			return ipList;
		}

		public static MailSessionInfo[] GetSmtpIpConnections()
		{
			MailSessionInfo[] ipList = new MailSessionInfo[0];
			if( smtpServer != null )
			{
				ipList = smtpServer.GetConnectionInfo();
			}
			return ipList;
		}

		public static MailSessionInfo[] GetLdapIpConnections()
		{
			MailSessionInfo[] ipList = new MailSessionInfo[0];
			if( LDAP_Server != null )
			{
				ipList = LDAP_Server.GetConnectionInfo();
			}
			return ipList;
		}

		/// <summary>
		/// Does nothing when IMAP was never started; a session ID the server doesn't know is
		/// handled by the server's KillSession.
		/// </summary>
		public static void KillImapSession( string sessionid )
		{
			if( imapServer != null )
			{
				imapServer.KillSession( sessionid );
			}
		}

		/// <summary>
		/// Copies the server's logged-in user list into a new array, or returns an empty one when
		/// IMAP doesn't exist.
		/// </summary>
		public static LoggedInUserInfo[] GetImapLoggedInUsers()
		{
			LoggedInUserInfo[] userList = new LoggedInUserInfo[0];
			if( imapServer != null )
			{
				userList = imapServer.GetLoggedInUsers().ToArray();
			}
			return userList;
		}

		/// <summary>
		/// Forwarded from SMTP sessions. It is dropped while the delivery manager is null, for
		/// example when spool delivery was never started.
		/// </summary>
		private static void UserSizeLimitExceeded( string userName )
		{
			if( deliveryServer != null )
			{
				deliveryServer.UserSizeLimitExceeded( userName );
			}
		}

		private static void DomainSizeLimitExceeded( string domainName )
		{
			if ( deliveryServer != null )
			{
				deliveryServer.DomainSizeLimitExceeded( domainName );
			}
		}

		/// <summary>
		/// Interlocked keeps the 64-bit increment atomic when several callers report at once. On
		/// enterprise installs the incoming-messages performance counter is increased as well.
		/// </summary>
		public static void ReportNewWebmailMessage()
		{
			Interlocked.Increment( ref webMailMessageSubmissions );

			if (mailman.IsEnterprise)
			{
				PerfCounterHelper.IncrementCounter("Incoming Messages");
			}
		}

		/// <summary>
		/// Two endpoints match only when both the address and the port are equal, so the same IP on
		/// ports 25 and 587 counts as two entries.
		/// </summary>
		private static bool CompareEndPoints( IPEndPoint endPoint1, IPEndPoint endPoint2 )
		{
			return ((endPoint1.Address.Equals( endPoint2.Address )) && (endPoint1.Port == endPoint2.Port));
		}

		/// <summary>
		/// Overload with the timer handler signature; it forwards to the parameterless cleaner.
		/// </summary>
		private static void CleanLogFiles( object sender, ElapsedEventArgs eea )
		{
			CleanLogFiles();
		}

		/// <summary>
		/// Deletes *.log files directly in logPath, not in subfolders, whose creation time is older
		/// than logCleaningInterval days. For example, with an interval of 30, any log created more
		/// than 720 hours ago is removed, even if it was written to recently.
		/// </summary>
		private static void CleanLogFiles()
		{
			if( mailman.settings.logCleaningEnabled )
			{
				try
				{
					// The interval is taken as whole days, with hours, minutes and seconds all
					// zero.
					TimeSpan tsDeleteOld = new TimeSpan( mailman.settings.logCleaningInterval, 0, 0, 0 );
					DateTime dtRemoveBefore = DateTime.Now - tsDeleteOld;

					string[] logpathFiles = Directory.GetFiles( mailman.settings.logPath, "*.log" );
					foreach( string path in logpathFiles )
					{
						try
						{
							FileInfo file = new FileInfo( path );
							// A file that can't be read or deleted is skipped by the inner catch,
							// so the remaining files are still checked.
							if( file.CreationTime < dtRemoveBefore )
								File.Delete( path );
						}
						catch
						{
						}
					}
				}
				catch
				{
				}
				finally
				{
					// Set in finally, so the time is recorded even when listing the folder fails.
					lastLogCleaning = DateTime.Now;
				}
			}
		}

		#region Stats


		/// <summary>
		/// Only the online user count is kept; UpdateRealTimeStats publishes it on its next pass.
		/// </summary>
		public static void ReportWebStatistics( WebStatistics webStat )
		{
			webUserCount = webStat.onlineUsers;
		}


        /// <summary>
        /// Each pass sleeps about 2 seconds (40 × 50 ms) plus the time the work takes.
        /// Environment.TickCount wraps to negative after about 24.9 days. For example, with a stamp
        /// of 2,000,000,000 and a count of −2,000,000,000, the first test fails, the else branch
        /// resets the stamp, and updates resume one interval later.
        /// </summary>
        private static void CollectStats()
        {
            while (runStatCollection)
            {
                try
                {
                    currentTickCount = Environment.TickCount;
                    // Runs on every pass, so gauges are about two seconds old when the six-second
                    // and minute updates read them. If it throws, the rest of this try, including
                    // both updates, is skipped for that pass.
                    UpdateRealTimeStats();
                    if (currentTickCount > lastSixSecondUpdateTicks + 6000)
                    {
                        UpdateSixSecondStats();
                        lastSixSecondUpdateTicks = currentTickCount;
                    }
                    else if (lastSixSecondUpdateTicks > currentTickCount)
                    {
                        lastSixSecondUpdateTicks = currentTickCount;
                    }
                    if (currentTickCount > lastMinuteUpdateTicks + 60000)
                    {
                        UpdateMinuteCounterStats();
                        lastMinuteUpdateTicks = currentTickCount;
                        List<EventArgument> eventArguments = new List<EventArgument>();
                        // A total of zero is replaced by 1 so the percentage division below can't
                        // divide by zero. For example, 512 MB used of 2048 MB gives 512 × 100 /
                        // 2048 = 25.
                        int totalSystemMemoryMB = ((int)ServerStatData2.TotalSystemMemory);
                        if (totalSystemMemoryMB == 0)
                            totalSystemMemoryMB = 1;
                        try
                        {
                            eventArguments.Clear();
                            // MemoryWarning, ThreadCountWarning and SpoolWarning are fired every
                            // minute with the current values; no threshold is checked here.
                            eventArguments.Add(new EventArgumentInt("memorymbused", serverStats.memory));
                            eventArguments.Add(new EventArgumentInt("memorymbmax", totalSystemMemoryMB));
                            eventArguments.Add(new EventArgumentInt("memorypercent", serverStats.memory * 100 / totalSystemMemoryMB));
                            eventArguments.Add(new EventArgumentString("servername", mailman.HostName));
                            mailman.eventManager.FireEvent((int)EventTypes.MemoryWarning, eventArguments);
                        }
                        catch { }
                        try
                        {
                            eventArguments.Clear();
                            eventArguments.Add(new EventArgumentInt("threads", serverStats.processThreadCount));
                            eventArguments.Add(new EventArgumentString("servername", mailman.HostName));
                            mailman.eventManager.FireEvent((int)EventTypes.ThreadCountWarning, eventArguments);
                        }
                        catch { }
                        try
                        {
                            eventArguments.Clear();
                            eventArguments.Add(new EventArgumentInt("spoolcount", serverStats.spoolCount));
                            eventArguments.Add(new EventArgumentString("servername", mailman.HostName));
                            mailman.eventManager.FireEvent((int)EventTypes.SpoolWarning, eventArguments);
                        }
                        catch { }
                    }
                    else if (lastMinuteUpdateTicks > currentTickCount)
                    {
                        lastMinuteUpdateTicks = currentTickCount;
                    }
                }
                catch { }
                try
                {
                    // Watchdog: while the delivery manager is stopped but runSpool is set, the
                    // counter rises once per pass. On the eleventh pass it restarts the manager
                    // and resets to 0, about 22 seconds in all. A null deliveryServer throws here
                    // and is ignored.
                    if (!deliveryServer.IsRunning && mailman.settings.runSpool)
                    {
                        if (++deliveryServerRestartCounter > 10)
                        {
                            deliveryServerRestartCounter = 0;
                            deliveryServer.Start();
                        }
                    }
                }
                catch { }
                try
                {
                    // Sleeps in small steps so that clearing runStatCollection ends the wait
                    // within about 50 ms instead of 2 seconds.
                    for (int iSleep = 0; iSleep < 40; iSleep++)
                    {
                        if (runStatCollection)
                        {
                            Thread.Sleep(50);
                        }
                    }
                }
                catch { }
            }
        }

        /// <summary>
        /// The CPU counter and the process reads each have their own try. The thread counts, spool
        /// size and access-manager reads after them have none, so an exception there ends this
        /// method early and CollectStats's catch skips the rest of its pass.
        /// </summary>
        private static void UpdateRealTimeStats()
        {
            try
            {
                float cpuPercent = 0;
                if (PerfCounter != null)
                {
                    // This process counter isn't divided by the number of cores, so the value can
                    // exceed 100 on a multi-core machine. Casting to int drops the fraction.
                    cpuPercent = PerfCounter.NextValue();
                    serverStats.cpu = (int)cpuPercent;
                    if (mailman.IsEnterprise)
                    {
                        PerfCounterHelper.SetCounter("CPU", serverStats.cpu);
                    }
                }
            }
            catch { }
            try
            {
                long mem = Process.GetCurrentProcess().WorkingSet64;
                // Working set in bytes divided down to megabytes with integer division; for
                // example, 1,610,612,736 bytes becomes 1536.
                serverStats.memory = (int)(mem / 1024 / 1024);
                if (mailman.IsEnterprise)
                {
                    PerfCounterHelper.SetCounter("Memory", serverStats.memory);
                }
            }
            catch { }
            try
            {
                Process currProc = Process.GetCurrentProcess();
                serverStats.processThreadCount = currProc.Threads.Count;
                if (mailman.IsEnterprise)
                {
                    PerfCounterHelper.SetCounter("SmarterMail Process Threads", serverStats.processThreadCount);
                }
            }
            catch { }
            // The total sums only SMTP, POP and IMAP sessions. Delivery, retrieval and LDAP
            // threads are recorded separately and left out.
            int totalThreads = 0;
            if (smtpServer != null)
            {
                serverStats.smtpThreads = smtpServer.ThreadCount;
                if (mailman.IsEnterprise)
                {
                    PerfCounterHelper.SetCounter("SMTP In Active Sessions", serverStats.smtpThreads);
                }
                totalThreads += serverStats.smtpThreads;
            }
            if (popServer != null)
            {
                serverStats.popThreads = popServer.ThreadCount;
                if (mailman.IsEnterprise)
                {
                    PerfCounterHelper.SetCounter("POP Active Sessions", serverStats.popThreads);
                }
                totalThreads += serverStats.popThreads;
            }
            if (imapServer != null)
            {
                serverStats.imapThreads = imapServer.ThreadCount;
                if (mailman.IsEnterprise)
                {
                    PerfCounterHelper.SetCounter("IMAP Active Sessions", serverStats.imapThreads);
                }
                totalThreads += serverStats.imapThreads;
            }
            if (popRetrievalServer != null)
            {
                serverStats.popRetrievalThreads = popRetrievalServer.ThreadCount;
            }
            if (deliveryServer != null)
            {
                serverStats.deliveryThreads = deliveryServer.ThreadCount;
                if (mailman.IsEnterprise)
                {
                    PerfCounterHelper.SetCounter("SMTP Out Active Sessions", serverStats.deliveryThreads);
                }
            }
            if (LDAP_Server != null)
            {
                serverStats.ldapThreads = LDAP_Server.ThreadCount;
            }
            if (deliveryServer != null)
            {
                // The spool count is read only when the delivery manager exists; otherwise the
                // previous value stays in serverStats.
                serverStats.spoolCount = deliveryServer.GetMessageCount(false);
                if (mailman.IsEnterprise)
                {
                    PerfCounterHelper.SetCounter("Messages In Spool", serverStats.spoolCount);
                    PerfCounterHelper.SetCounter("ClamAV Active Connections", deliveryServer.ClamActiveConnections);
                }
            }
            if (mailman.IsEnterprise)
            {
                PerfCounterHelper.SetCounter("Total Active Tcp Connections", totalThreads);
                PerfCounterHelper.SetCounter("SpamAssassin Active Connections", MailStore.Spam1.SpamAssassinClient.ActiveSpamAssassinConnections);
            }
            serverStats.onlineUsers = webUserCount;
            // Blocked-connection totals come from each protocol's access manager, not from the
            // servers. The fifteen-minute handler calls ClearHash on those managers.
            serverStats.blockedSMTPConnections = (uint)mailman.settings.AccessManagers_Smtp.BlockedConnections;
            serverStats.blockedPOPConnections = (uint)mailman.settings.AccessManagers_Pop.BlockedConnections;
            serverStats.blockedIMAPConnections = (uint)mailman.settings.AccessManagers_Imap.BlockedConnections;
        }

        /// <summary>
        /// Builds a ServerStatData of changes since the last six-second update, using the
        /// _SixSeconds baselines, and passes it to sst. Thread counts and spool size are copied
        /// from serverStats instead of being differenced. For example, RemoteDeliveryCount 1,250
        /// now and 1,200 before gives remoteDeliveryCount 50.
        /// </summary>
        private static void UpdateSixSecondStats()
        {
            ServerStatData temp = new ServerStatData();
            // When the delivery manager is null, the previous value is reused, so the delta is 0
            // and the baseline stays unchanged.
            long deliveryCount = deliveryServer != null ? deliveryServer.DeliveryCount : lastDeliveryCount_SixSeconds;
            temp.deliveryCount = (int)(deliveryCount - lastDeliveryCount_SixSeconds);
            lastDeliveryCount_SixSeconds = deliveryCount;
            temp.totalDnsCacheHits = DnsManager.totalCacheHits;
            temp.itemsInDnsCache = DnsManager.totalItemsInCache;
            temp.totalDnsCacheMisses = DnsManager.totalCacheMisses;
            temp.imapThreadCount = serverStats.imapThreads;
            temp.ldapThreadCount = serverStats.ldapThreads;
            temp.popThreadCount = serverStats.popThreads;
            temp.popRetThreadCount = serverStats.popRetrievalThreads;
            temp.relayThreadCount = serverStats.deliveryThreads;
            temp.smtpThreadCount = serverStats.smtpThreads;
            temp.spoolMessageCount = serverStats.spoolCount;
            // These two start from serverStats and are replaced below by six-second deltas when
            // the SMTP and delivery servers exist.
            temp.outgoingBlocked = (int)serverStats.outgoingSMTPSpamBlocks;
            temp.incomingBlocked = (int)serverStats.incomingSMTPSpamBlocks;
            if (smtpServer != null)
            {
                // Counts are narrowed to uint, differenced against the ulong baselines, then cast
                // to int. incomingBlocked here is the change in spam-blocked SMTP connections.
                uint currentGreyListingBlockCount = (uint)smtpServer.GreyListBlockedConnectionCount;
                uint currentGreyListingAllowCount = (uint)smtpServer.GreyListAllowedConnectionCount;
                uint currentIncomingCount = (uint)smtpServer.SpamBlockedConnectionCount;
                temp.greylistingBlocked = (int)(currentGreyListingBlockCount - lastSpamIncomingGreyListBlockCount_SixSeconds);
                temp.greylistingAllowed = (int)(currentGreyListingAllowCount - lastSpamIncomingGreyListAllowCount_SixSeconds);
                temp.incomingBlocked = (int)(currentIncomingCount - lastIncomingCount_SixSeconds);
                lastIncomingCount_SixSeconds = currentIncomingCount;
                lastSpamIncomingGreyListBlockCount_SixSeconds = currentGreyListingBlockCount;
                lastSpamIncomingGreyListAllowCount_SixSeconds = currentGreyListingAllowCount;
            }
            if (deliveryServer != null)
            {
                long currentSpamLowCount = deliveryServer.SpamLowMessageCount;
                long currentSpamMedCount = deliveryServer.SpamMedMessageCount;
                long currentSpamHighCount = deliveryServer.SpamHighMessageCount;
                long currentOutgoingSpamCount = deliveryServer.OutgoingSpamCount;
                long currentVirusCount = deliveryServer.VirusCount;
                long currentRemoteDeliveryCount = deliveryServer.RemoteDeliveryCount;
                long currentLocalDeliveryCount = deliveryServer.LocalDeliveryCount;
                temp.spamLowCount = (int)(currentSpamLowCount - lastSpamLowCount_SixSeconds);
                temp.spamMedCount = (int)(currentSpamMedCount - lastSpamMedCount_SixSeconds);
                temp.spamHighCount = (int)(currentSpamHighCount - lastSpamHighCount_SixSeconds);
                // The total is the sum of the three spam-level deltas, so it always equals the
                // parts recorded in this sample.
                temp.spamTotalCount = temp.spamLowCount + temp.spamMedCount + temp.spamHighCount;
                temp.virusCount = (int)(currentVirusCount - lastVirusCount_SixSeconds);
                temp.outgoingBlocked = (int)(currentOutgoingSpamCount - lastOutgoingCount_SixSeconds);
                temp.localDeliveryCount = (int)(currentLocalDeliveryCount - lastLocalDeliveryCount_SixSeconds);
                temp.remoteDeliveryCount = (int)(currentRemoteDeliveryCount - lastRemoteDeliveryCount_SixSeconds);
                lastRemoteDeliveryCount_SixSeconds = currentRemoteDeliveryCount;
                lastLocalDeliveryCount_SixSeconds = currentLocalDeliveryCount;
                lastSpamLowCount_SixSeconds = currentSpamLowCount;
                lastSpamMedCount_SixSeconds = currentSpamMedCount;
                lastSpamHighCount_SixSeconds = currentSpamHighCount;
                lastVirusCount_SixSeconds = currentVirusCount;
                lastOutgoingCount_SixSeconds = currentOutgoingSpamCount;
            }
            sst.AddStat(temp);
        }

		/// <summary>
		/// Retrieves the number of new connections since a previous call
		/// </summary>
		/// <param name="smtpConnections"></param>
		/// <param name="imapConnections"></param>
		/// <param name="popConnections"></param>
		/// <param name="totalConnections"></param>
		private static void GetNewConnectionCounts( out int smtpConnections, out int imapConnections, out int popConnections, out int totalConnections )
		{
			// A delta counts only when a server's running total has risen past its baseline. If a
			// total falls, the delta is 0 and the baseline keeps the higher value until the total
			// passes it again. For example, with baseline 100, a total of 130 gives 30 and the
			// baseline becomes 130; a later total of 90 gives 0.
			long smtpInConnectionCount = 0;
			long imapConnectionCount = 0;
			long popConnectionCount = 0;

			smtpConnections = 0;
			imapConnections = 0;
			popConnections = 0;
			totalConnections = 0;

			if( smtpServer != null )
			{
				smtpInConnectionCount = smtpServer.ConnectionsSinceStart;
			}

			if( imapServer != null )
			{
				imapConnectionCount = imapServer.ConnectionsSinceStart;
			}

			if( popServer != null )
			{
				popConnectionCount = popServer.ConnectionsSinceStart;
			}

			if( smtpInConnectionCount > lastSmtpInNewConnectionCount )
			{
				smtpConnections = (int)(smtpInConnectionCount - lastSmtpInNewConnectionCount);
				lastSmtpInNewConnectionCount = smtpInConnectionCount;
			}

			if( imapConnectionCount > lastImapNewConnectionCount )
			{
				imapConnections = (int)(imapConnectionCount - lastImapNewConnectionCount);
				lastImapNewConnectionCount = imapConnectionCount;
			}

			if( popConnectionCount > lastPopNewConnectionCount )
			{
				popConnections = (int)(popConnectionCount - lastPopNewConnectionCount);
				lastPopNewConnectionCount = popConnectionCount;
			}

			// Total new connections is the sum of the three protocol deltas computed just above.
			totalConnections = smtpConnections + imapConnections + popConnections;
		}

		/// <summary>
		/// Retrieves the number of grey listing counts since a previous call
		/// </summary>
		/// <param name="greyListingAllowed"></param>
		/// <param name="greyListingBlocked"></param>
		/// <param name="greyListingChecks"></param>
		private static void GetGreyListingCounts( out int greyListingAllowed, out int greyListingBlocked, out int greyListingChecks )
		{
			// The grey-listing counters are ints, unlike the long connection totals, and follow
			// the same rise-only baseline rule.
			int greyListingBlockCount = 0;
			int greyListingAllowCount = 0;

			greyListingAllowed = 0;
			greyListingBlocked = 0;
			greyListingChecks = 0;

			if( smtpServer != null )
			{
				greyListingAllowCount = smtpServer.GreyListAllowedConnectionCount;
				greyListingBlockCount = smtpServer.GreyListBlockedConnectionCount;
			}

			if( greyListingBlockCount > lastGreyListingBlockCount )
			{
				greyListingBlocked = greyListingBlockCount - lastGreyListingBlockCount;
				lastGreyListingBlockCount = greyListingBlockCount;
			}

			if( greyListingAllowCount > lastGreyListingPassCount )
			{
				greyListingAllowed = greyListingAllowCount - lastGreyListingPassCount;
				lastGreyListingPassCount = greyListingAllowCount;
			}

			greyListingChecks = greyListingBlocked + greyListingAllowed;
		}

		/// <summary>
		/// Retrieves the SpamAssassin connection counts since a previous call
		/// </summary>
		/// <param name="activeConnections"></param>
		/// <param name="newConnections"></param>
		/// <param name="failedConnections"></param>
		private static void GetSpamAssassinConnectionCounts( out int activeConnections, out int newConnections, out int failedConnections )
		{
			long totalConnections = 0;
			long totalFailedConnections = 0;

			newConnections = 0;
			failedConnections = 0;
			// The active connection count is a current snapshot reported as-is; only the new and
			// failed totals are turned into deltas.
			activeConnections = MailStore.Spam1.SpamAssassinClient.ActiveSpamAssassinConnections;
			totalConnections = MailStore.Spam1.SpamAssassinClient.TotalSpamAssassinConnections;
			totalFailedConnections = MailStore.Spam1.SpamAssassinClient.TotalSpamAssassinFailedConnections;

			if( totalConnections > lastSpamAssassinNewConnections )
			{
				newConnections = (int)(totalConnections - lastSpamAssassinNewConnections);
				lastSpamAssassinNewConnections = totalConnections;
			}

			if( totalFailedConnections > lastSpamAssassinFailedConnections )
			{
				failedConnections = (int)(totalFailedConnections - lastSpamAssassinFailedConnections);
				lastSpamAssassinFailedConnections = totalFailedConnections;
			}
		}

		/// <summary>
		/// Retrieves the ClamAV connection counts since a previous call
		/// </summary>
		/// <param name="activeConnections"></param>
		/// <param name="newConnections"></param>
		/// <param name="failedConnections"></param>

		private static void GetClamConnectionCounts( out int activeConnections, out int newConnections, out int failedConnections )
		{
			long clamNewConnections = 0;
			long clamFailedConnections = 0;

			activeConnections = 0;
			newConnections = 0;
			failedConnections = 0;

			if( deliveryServer != null )
			{
				// The values come from static SpamCheckQueueWorkSession members, but they are read
				// only while the delivery manager exists; otherwise every output stays 0.
				activeConnections = (int)EvbeDex.ZallaLio.RelayServer.SpamCheckQueueWorkSession.ClamActiveConnections;
				clamNewConnections = EvbeDex.ZallaLio.RelayServer.SpamCheckQueueWorkSession.ClamNewConnections;
				clamFailedConnections = EvbeDex.ZallaLio.RelayServer.SpamCheckQueueWorkSession.ClamFailedConnections;
			}

			if( clamNewConnections > lastClamNewConnections )
			{
				newConnections = (int)(clamNewConnections - lastClamNewConnections);
				lastClamNewConnections = clamNewConnections;
			}

			if( clamFailedConnections > lastClamFailedConnections )
			{
				failedConnections = (int)(clamFailedConnections - lastClamFailedConnections);
				lastClamFailedConnections = clamFailedConnections;
			}
		}

		/// <summary>
		/// Retrieves the SmtpOut connection counts since a previous call
		/// </summary>
		/// <param name="bandwidth"></param>
		/// <param name="newConnections"></param>
		/// <param name="failedConnections"></param>
		/// <param name="terminatedConnections"></param>
		private static void GetSmtpOutCounts( out long bandwidth, out int newConnections, out int failedConnections, out int terminatedConnections )
		{
			// Bandwidth is returned as a long, while the three connection deltas are narrowed to
			// int.
			long smtpOutBandwidth = 0;
			long smtpOutNewConnections = 0;
			long smtpOutFailedConnections = 0;
			long smtpOutTerminatedConnections = 0;

			bandwidth = 0;
			newConnections = 0;
			failedConnections = 0;
			terminatedConnections = 0;

			if( deliveryServer != null )
			{
				smtpOutBandwidth = deliveryServer.SmtpOutBandwidth;
				smtpOutNewConnections = deliveryServer.SmtpOutNewConnections;
				smtpOutFailedConnections = deliveryServer.SmtpOutFailedConnections;
				smtpOutTerminatedConnections = deliveryServer.SmtpOutTerminatedConnections;
			}

			if( smtpOutBandwidth > lastSmtpOutBandwidth )
			{
				bandwidth = smtpOutBandwidth - lastSmtpOutBandwidth;
				lastSmtpOutBandwidth = smtpOutBandwidth;
			}

			if( smtpOutFailedConnections > lastSmtpOutFailedConnections )
			{
				failedConnections = (int)(smtpOutFailedConnections - lastSmtpOutFailedConnections);
				lastSmtpOutFailedConnections = smtpOutFailedConnections;
			}

			if( smtpOutNewConnections > lastSmtpOutNewConnections )
			{
				newConnections = (int)(smtpOutNewConnections - lastSmtpOutNewConnections);
				lastSmtpOutNewConnections = smtpOutNewConnections;
			}

			if( smtpOutTerminatedConnections > lastSmtpOutTerminatedConnections )
			{
				terminatedConnections = (int)(smtpOutTerminatedConnections - lastSmtpOutTerminatedConnections);
				lastSmtpOutTerminatedConnections = smtpOutTerminatedConnections;
			}
		}

		/// <summary>
		/// Retrieves the total number of dos or harvesting blocks and # since last check
		/// </summary>
		/// <param name="count"></param>
		private static void GetIntrusionDetectionCount( IntrusionDetectionType type, out int count )
		{
			// A current count of 0 returns before the baseline is touched, and so does a type
			// whose number falls outside the array. Otherwise the delta is current minus baseline;
			// for example, baseline 40 and current 55 gives 15, and 55 becomes the new baseline.
			count = 0;

			int typeNumber = (int)type;
			long currentCount = mailman.GetIntrusionDetectionBlockCount( type );
			if ( currentCount == 0 )
			{
				return;
			}

			if ( typeNumber >= lastIntrusionDetectionBlockCounts.Length )
			{
				return;
			}

			count = (int)(currentCount - lastIntrusionDetectionBlockCounts[typeNumber]);
			lastIntrusionDetectionBlockCounts[typeNumber] = currentCount;
		}

		/// <summary>
		/// Retrieves the message using counts of smtp and webmail
		/// </summary>
		/// <param name="newMessagesFromSmtp"></param>
		/// <param name="newMessagesFromWebMail"></param>
		/// <param name="totalNewMessages"></param>
		private static void GetNewMessageCounts( out int newMessagesFromSmtp, out int newMessagesFromWebMail, out int totalNewMessages )
		{
			// SMTP messages come from the server's running total and webmail messages from the
			// local Interlocked counter; both follow the rise-only baseline rule.
			long messagesReceivedFromSmtpSinceStart = 0;
			long currentWebMailMessageCount = 0;

			newMessagesFromSmtp = 0;
			newMessagesFromWebMail = 0;
			totalNewMessages = 0;

			if( smtpServer != null )
			{
				messagesReceivedFromSmtpSinceStart = smtpServer.MessagesReceived;
			}
			currentWebMailMessageCount = webMailMessageSubmissions;

			if( messagesReceivedFromSmtpSinceStart > lastSmtpInMessageCount )
			{
				newMessagesFromSmtp = (int)(messagesReceivedFromSmtpSinceStart - lastSmtpInMessageCount);
				lastSmtpInMessageCount = messagesReceivedFromSmtpSinceStart;
			}

			if( currentWebMailMessageCount > lastWebMailMessageCount )
			{
				newMessagesFromWebMail = (int)(currentWebMailMessageCount - lastWebMailMessageCount);
				lastWebMailMessageCount = currentWebMailMessageCount;
			}

			totalNewMessages = newMessagesFromSmtp + newMessagesFromWebMail;
		}

		/// <summary>
		/// Retrieves the Tcp bandwidth, bad commands, and terminations since a previous call
		/// </summary>
		/// <param name="smtpBandwidth"></param>
		/// <param name="smtpBadCommands"></param>
		/// <param name="smtpTerminations"></param>
		/// <param name="imapBandwidth"></param>
		/// <param name="imapBadCommands"></param>
		/// <param name="imapTerminations"></param>
		/// <param name="popBandwidth"></param>
		/// <param name="popBadCommands"></param>
		/// <param name="popTerminations"></param>
		private static void GetTcpSessionStats( out long smtpBandwidth, out int smtpBadCommands, out int smtpTerminations, out long imapBandwidth, out int imapBadCommands, out int imapTerminations, out long popBandwidth, out int popBadCommands, out int popTerminations )
		{
			// SMTP, IMAP and POP each have a bandwidth, bad-command and termination total. A
			// missing server contributes 0 without moving its baselines.
			long smtpTotalBandwidth = 0;
			long smtpTotalBadCommands = 0;
			long smtpTotalTerminations = 0;
			long imapTotalBandwidth = 0;
			long imapTotalBadCommands = 0;
			long imapTotalTerminations = 0;
			long popTotalBandwidth = 0;
			long popTotalBadCommands = 0;
			long popTotalTerminations = 0;

			smtpBandwidth = 0;
			smtpBadCommands = 0;
			smtpTerminations = 0;
			imapBandwidth = 0;
			imapBadCommands = 0;
			imapTerminations = 0;
			popBandwidth = 0;
			popBadCommands = 0;
			popTerminations = 0;

			if( smtpServer != null )
			{
				smtpTotalBandwidth = smtpServer.TotalBandwidth;
				smtpTotalBadCommands = smtpServer.BadCommandCount;
				smtpTotalTerminations = smtpServer.TerminationCount;
			}

			if( imapServer != null )
			{
				imapTotalBandwidth = imapServer.TotalBandwidth;
				imapTotalBadCommands = imapServer.BadCommandCount;
				imapTotalTerminations = imapServer.TerminationCount;
			}

			if( popServer != null )
			{
				popTotalBandwidth = popServer.TotalBandwidth;
				popTotalBadCommands = popServer.BadCommandCount;
				popTotalTerminations = popServer.TerminationCount;
			}

			if( smtpTotalBandwidth > lastSmtpBandwidth )
			{
				smtpBandwidth = smtpTotalBandwidth - lastSmtpBandwidth;
				lastSmtpBandwidth = smtpTotalBandwidth;
			}

			if( smtpTotalBadCommands > lastSmtpBadCommandCount )
			{
				smtpBadCommands = (int)(smtpTotalBadCommands - lastSmtpBadCommandCount);
				lastSmtpBadCommandCount = smtpTotalBadCommands;
			}

			if( smtpTotalTerminations > lastSmtpTerminationCount )
			{
				smtpTerminations = (int)(smtpTotalTerminations - lastSmtpTerminationCount);
				lastSmtpTerminationCount = smtpTotalTerminations;
			}

			if( imapTotalBandwidth > lastImapBandwidth )
			{
				imapBandwidth = imapTotalBandwidth - lastImapBandwidth;
				lastImapBandwidth = imapTotalBandwidth;
			}

			if( imapTotalBadCommands > lastImapBadCommandCount )
			{
				imapBadCommands = (int)(imapTotalBadCommands - lastImapBadCommandCount);
				lastImapBadCommandCount = imapTotalBadCommands;
			}

			if( imapTotalTerminations > lastImapTerminationCount )
			{
				imapTerminations = (int)(imapTotalTerminations - lastImapTerminationCount);
				lastImapTerminationCount = imapTotalTerminations;
			}

			if( popTotalBandwidth > lastPopBandwidth )
			{
				popBandwidth = popTotalBandwidth - lastPopBandwidth;
				lastPopBandwidth = popTotalBandwidth;
			}

			if( popTotalBadCommands > lastPopBadCommandCount )
			{
				popBadCommands = (int)(popTotalBadCommands - lastPopBadCommandCount);
				lastPopBadCommandCount = popTotalBadCommands;
			}

			if( popTotalTerminations > lastPopTerminationCount )
			{
				popTerminations = (int)(popTotalTerminations - lastPopTerminationCount);
				lastPopTerminationCount = popTotalTerminations;
			}
		}

		/// <summary>
		/// Retrieves the number of new blacklisted and whitelisted connections since a previous call.
		/// </summary>
		/// <param name="newWhiteListConnections"></param>
		/// <param name="newBlackListConnections"></param>
		private static void GetBlackListWhiteListCounts ( out int newWhiteListConnections, out int newBlackListConnections )
		{
			// The whitelist delta counts SMTP only. The blacklist delta sums SMTP, POP and IMAP
			// into one total and compares it with a single combined baseline.
			long smtpWhiteListCount = 0;
			long smtpBlackListCount = 0;
			long imapServerBlackListCount = 0;
			long popServerBlackListCount = 0;
			long serverBlackListCount = 0;

			newWhiteListConnections = 0;
			newBlackListConnections = 0;

			if ( smtpServer != null )
			{
				smtpWhiteListCount = smtpServer.WhiteListedConnectionCount;
				smtpBlackListCount = smtpServer.BlackListedConnectionCount;
			}

			if ( popServer != null )
			{
				popServerBlackListCount = popServer.BlackListedConnectionCount;
			}

			if ( imapServer != null )
			{
				imapServerBlackListCount = imapServer.BlackListedConnectionCount;
			}

			if ( smtpWhiteListCount > lastWhiteListCount )
			{
				newWhiteListConnections = (int)(smtpWhiteListCount - lastWhiteListCount);
				lastWhiteListCount = smtpWhiteListCount;
			}

			serverBlackListCount = smtpBlackListCount + imapServerBlackListCount + popServerBlackListCount;

			if ( serverBlackListCount > lastBlackListCount )
			{
				newBlackListConnections = (int)(serverBlackListCount - lastBlackListCount);
				lastBlackListCount = serverBlackListCount;
			}
		}

		/// <summary>
		/// Retrieves the number of blocked connections since last calls.
		/// </summary>
		/// <param name="newSmtpInBlockedConnections"></param>
		/// <param name="newImapBlockedConnections"></param>
		/// <param name="newPopBlockedConnections"></param>
		private static void GetTcpBlockedConnectionCounts( out int newSmtpInBlockedConnections, out int newImapBlockedConnections, out int newPopBlockedConnections )
		{
			// Blocked counts come from the servers themselves, separate from the access-manager
			// totals copied into serverStats.
			long smtpBlockedCount = 0;
			long imapBlockedCount = 0;
			long popBlockedCount = 0;

			newSmtpInBlockedConnections = 0;
			newImapBlockedConnections = 0;
			newPopBlockedConnections = 0;

			if ( smtpServer != null )
			{
				smtpBlockedCount = smtpServer.BlockedConnectionCount;
			}

			if ( imapServer != null )
			{
				imapBlockedCount = imapServer.BlockedConnectionCount;
			}

			if ( popServer != null )
			{
				popBlockedCount = popServer.BlockedConnectionCount;
			}

			if ( smtpBlockedCount > lastSmtpInBlockedConnectionCount )
			{
				newSmtpInBlockedConnections = (int)(smtpBlockedCount - lastSmtpInBlockedConnectionCount);
				lastSmtpInBlockedConnectionCount = smtpBlockedCount;
			}

			if ( imapBlockedCount > lastImapBlockedConnectionCount )
			{
				newImapBlockedConnections = (int)(imapBlockedCount - lastImapBlockedConnectionCount);
				lastImapBlockedConnectionCount = imapBlockedCount;
			}

			if ( popBlockedCount > lastPopBlockedConnectionCount )
			{
				newPopBlockedConnections = (int)(popBlockedCount - lastPopBlockedConnectionCount);
				lastPopBlockedConnectionCount = popBlockedCount;
			}
		}

		/// <summary>
		/// Retrieves information about the message data received/sent since the last call
		/// </summary>
		/// <param name="messageDataReceived"></param>
		/// <param name="messageDataSent"></param>
		private static void GetMessageDataInfo( out long messageDataReceived, out long messageDataSent )
		{
			// Received and sent byte totals come from mailman and follow the same rise-only
			// baseline rule.
			long totalMessageDataReceived = 0;
			long totalMessageDataSent = 0;

			messageDataReceived = 0;
			messageDataSent = 0;

			totalMessageDataReceived = mailman.MessageDataReceivedSinceStart;
			totalMessageDataSent = mailman.MessageDataSentSinceStart;

			if ( totalMessageDataReceived > lastMessageDataReceived )
			{
				messageDataReceived = totalMessageDataReceived - lastMessageDataReceived;
				lastMessageDataReceived = totalMessageDataReceived;
			}

			if ( totalMessageDataSent > lastMessageDataSent )
			{
				messageDataSent = totalMessageDataSent - lastMessageDataSent;
				lastMessageDataSent = totalMessageDataSent;
			}
		}

		/// <summary>
		/// Retrieves information on SmtpOut by priority since last call
		/// </summary>
		/// <param name="priority"></param>
		/// <param name="remoteDeliveryCount"></param>
		/// <param name="smtpOutBandwidth"></param>
		private static void GetPriorityDeliveryInfo( int priority, out int remoteDeliveryCount, out long smtpOutBandwidth )
		{
			// Priorities 1 to 10 map to indexes 0 to 9; any other priority returns zeros and
			// leaves the baselines alone. For example, priority 3 uses index 2.
			long priorityRemoteDeliveries = 0;
			long priorityOutBandwidth = 0;

			remoteDeliveryCount = 0;
			smtpOutBandwidth = 0;

			int arrIndex = priority - 1;
			if( arrIndex < 0 || arrIndex >= lastRemoteDeliveryCountsByPriority.Length )
			{
				return;
			}

			if ( deliveryServer != null )
			{
				priorityRemoteDeliveries = deliveryServer.GetRemoteDeliveryCountByPriority( priority );
				priorityOutBandwidth = deliveryServer.GetSmtpOutBandwidthByPriority( priority );
			}

			if( priorityRemoteDeliveries > lastRemoteDeliveryCountsByPriority[arrIndex] )
			{
				remoteDeliveryCount = (int)(priorityRemoteDeliveries - lastRemoteDeliveryCountsByPriority[arrIndex]);
				lastRemoteDeliveryCountsByPriority[arrIndex] = priorityRemoteDeliveries;
			}

			if( priorityOutBandwidth > lastSmtpOutBandwidthByPriority[arrIndex] )
			{
				smtpOutBandwidth = priorityOutBandwidth - lastSmtpOutBandwidthByPriority[arrIndex];
				lastSmtpOutBandwidthByPriority[arrIndex] = priorityOutBandwidth;
			}
		}

		/// <summary>
		/// Retrieves the throttle info since the last calls
		/// </summary>
		/// <param name="throttledMessages"></param>
		/// <param name="throttledMessages_MessagesSent"></param>
		/// <param name="throttledMessages_Bandwidth"></param>
		/// <param name="throttledConnections_Bounces"></param>
		/// <param name="throttleViolations"></param>
		/// <param name="throttleViolations_MessagesSent"></param>
		/// <param name="throttleViolations_Bandwidth"></param>
		/// <param name="throttleViolations_Bounces"></param>
		private static void GetThrottleInfo( out int throttledMessages, out int throttledMessages_MessagesSent, out int throttledMessages_Bandwidth, out int throttledConnections_Bounces, out int throttleViolations, out int throttleViolations_MessagesSent, out int throttleViolations_Bandwidth, out int throttleViolations_Bounces )
		{
			// Reads the static ThrottleHelper totals. Every delta, including bandwidth, is
			// narrowed to int.
			long totalThrottledMessages = TcpServerLib.ThrottleHelper.ThrottledMessages;
			long totalThrottledMessages_MessagesSent = TcpServerLib.ThrottleHelper.ThrottledMessages_MessagesSent;
			long totalThrottledMessages_Bandwidth = TcpServerLib.ThrottleHelper.ThrottledMessages_Bandwidth;
			long totalThrottleViolations = TcpServerLib.ThrottleHelper.ThrottleViolations;
			long totalThrottleViolations_MessagesSent = TcpServerLib.ThrottleHelper.ThrottleViolations_MessagesSent;
			long totalThrottleViolations_Bandwidth = TcpServerLib.ThrottleHelper.ThrottleViolations_SmtpOutBandwidth;
			long totalThrottledConnections_Bounces = TcpServerLib.ThrottleHelper.ThrottledConnections_BouncesReceived;
			long totalThrottleViolations_Bounces = TcpServerLib.ThrottleHelper.ThrottleViolations_BouncesReceived;

			throttledMessages = 0;
			throttledMessages_MessagesSent = 0;
			throttledMessages_Bandwidth = 0;
			throttleViolations = 0;
			throttleViolations_MessagesSent = 0;
			throttleViolations_Bandwidth = 0;
			throttledConnections_Bounces = 0;
			throttleViolations_Bounces = 0;

			if( totalThrottledMessages > lastThrottledMessages )
			{
				throttledMessages = (int)(totalThrottledMessages - lastThrottledMessages);
				lastThrottledMessages = totalThrottledMessages;
			}

			if( totalThrottledMessages_MessagesSent > lastThrottledMessages_MessagesSent )
			{
				throttledMessages_MessagesSent = (int)(totalThrottledMessages_MessagesSent - lastThrottledMessages_MessagesSent);
				lastThrottledMessages_MessagesSent = totalThrottledMessages_MessagesSent;
			}

			if( totalThrottledMessages_Bandwidth > lastThrottledMessages_Bandwidth )
			{
				throttledMessages_Bandwidth = (int)(totalThrottledMessages_Bandwidth - lastThrottledMessages_Bandwidth);
				lastThrottledMessages_Bandwidth = totalThrottledMessages_Bandwidth;
			}

			if( totalThrottledConnections_Bounces > lastThrottledConnections_Bounces )
			{
				throttledConnections_Bounces = (int)(totalThrottledConnections_Bounces - lastThrottledConnections_Bounces);
				lastThrottledConnections_Bounces = totalThrottledConnections_Bounces;
			}

			if( totalThrottleViolations > lastThrottleViolations )
			{
				throttleViolations = (int)(totalThrottleViolations - lastThrottleViolations);
				lastThrottleViolations = totalThrottleViolations;
			}

			if( totalThrottleViolations_MessagesSent > lastThrottleViolations_MessagesSent )
			{
				throttleViolations_MessagesSent = (int)(totalThrottleViolations_MessagesSent - lastThrottleViolations_MessagesSent);
				lastThrottleViolations_MessagesSent = totalThrottleViolations_MessagesSent;
			}

			if( totalThrottleViolations_Bandwidth > lastThrottleViolations_Bandwidth )
			{
				throttleViolations_Bandwidth = (int)(totalThrottleViolations_Bandwidth - lastThrottleViolations_Bandwidth);
				lastThrottleViolations_Bandwidth = totalThrottleViolations_Bandwidth;
			}

			if( totalThrottleViolations_Bounces > lastThrottleViolations_Bounces )
			{
				throttleViolations_Bounces = (int)(totalThrottleViolations_Bounces - lastThrottleViolations_Bounces);
				lastThrottleViolations_Bounces = totalThrottleViolations_Bounces;
			}
		}

		/// <summary>
		/// Updates stats that occur every minute and sends them to the stat tracker and log
		/// </summary>
		private static void UpdateMinuteCounterStats()
		{
            // The frame is first written under its stored year, month and slot. If the UTC slot
            // has moved on, the frame is reset for the new slot; then this minute's samples and
            // deltas are added. So each write saves the totals so far, and the last write before a
            // change saves that slot's final figures.
            int newSmtpInConnections = 0;
            int newImapConnections = 0;
            int newPopConnections = 0;
            int newTotalConnections = 0;
            DateTime utcNow = DateTime.UtcNow;
            int year = utcNow.Year;
            int month = utcNow.Month;
            int day = utcNow.Day;
            int hour = utcNow.Hour;
            int minute = utcNow.Minute;
            // The slot offset is computed from the UTC day, hour and minute, the same way the
            // static constructor computed it.
            int newSlot = ServerStatManager.CalculateSlotOffset(day, hour, minute);
            // Falls back to the new slot if the keys were never seeded, so the first write has a
            // valid slot.
            if (statSlot == -1)
                statSlot = newSlot;
            statManager.WriteStats(currentStatsFrame, statYear, statMonth, statSlot);
            if (statSlot != newSlot)
            {
                currentStatsFrame.Reset(year, month, newSlot);
                statYear = year;
                statMonth = month;
                statSlot = newSlot;
            }
            // Gauges such as CPU, memory and active connections go into the frame's sample
            // aggregators. The counters below are added up as deltas.
            currentStatsFrame.cpu.AddSample(serverStats.cpu);
            currentStatsFrame.memory.AddSample(serverStats.memory);
            currentStatsFrame.processThreads.AddSample(serverStats.processThreadCount);
            currentStatsFrame.spoolCount.AddSample(serverStats.spoolCount);
            currentStatsFrame.smtpIn_ActiveConnections.AddSample(serverStats.smtpThreads);
            currentStatsFrame.imap_ActiveConnections.AddSample(serverStats.imapThreads);
            currentStatsFrame.pop_ActiveConnections.AddSample(serverStats.popThreads);
            int tcpTotalActive = serverStats.smtpThreads + serverStats.imapThreads + serverStats.popThreads;
            currentStatsFrame.activeConnections.AddSample(tcpTotalActive);
            currentStatsFrame.smtpOut_ActiveConnections.AddSample(serverStats.deliveryThreads);
            // Each group has its own try, so a failing source loses only its own figures; the
            // groups after it still run.
            try
            {
                GetNewConnectionCounts(out newSmtpInConnections, out newImapConnections, out newPopConnections, out newTotalConnections);
                currentStatsFrame.smtpIn_NewConnections += newSmtpInConnections;
                currentStatsFrame.imap_NewConnections += newImapConnections;
                currentStatsFrame.pop_NewConnections += newPopConnections;
                currentStatsFrame.newConnections += newTotalConnections;
            }
            catch { }
            try
            {
                int newSmtpMessages = 0;
                int newWebmailMessages = 0;
                int totalNewMessages = 0;
                GetNewMessageCounts(out newSmtpMessages, out newWebmailMessages, out totalNewMessages);
                currentStatsFrame.messagesIncoming += totalNewMessages;
            }
            catch { }
            try
            {
                int greyListAllowed = 0;
                int greyListBlocked = 0;
                int greyListChecks = 0;
                GetGreyListingCounts(out greyListAllowed, out greyListBlocked, out greyListChecks);
                currentStatsFrame.greyListing_Allowed += greyListAllowed;
                currentStatsFrame.greyListing_Blocked += greyListBlocked;
                currentStatsFrame.greyListing_Total += greyListChecks;
            }
            catch { }
            try
            {
                int harvestingBlockCount = 0;
                int dosBlockCount = 0;
                GetIntrusionDetectionCount(IntrusionDetectionType.EmailHarvestingAttempt, out harvestingBlockCount);
                GetIntrusionDetectionCount(IntrusionDetectionType.DenialOfServiceAttempt, out dosBlockCount);
                currentStatsFrame.harvestingViolations += harvestingBlockCount;
                currentStatsFrame.dosViolations += dosBlockCount;
            }
            catch { }
            try
            {
                int whiteListCount = 0;
                int blackListCount = 0;
                GetBlackListWhiteListCounts(out whiteListCount, out blackListCount);
                currentStatsFrame.blackListedConnections += blackListCount;
                currentStatsFrame.whiteListedConnections += whiteListCount;
            }
            catch { }
            try
            {
                int newSmtpInBlockedConnections = 0;
                int newImapBlockedConnections = 0;
                int newPopBlockedConnections = 0;
                GetTcpBlockedConnectionCounts(out newSmtpInBlockedConnections, out newImapBlockedConnections, out newPopBlockedConnections);
                currentStatsFrame.smtpIn_BlockedConnections += newSmtpInBlockedConnections;
                currentStatsFrame.imap_BlockedConnections += newImapBlockedConnections;
                currentStatsFrame.pop_BlockedConnections += newPopBlockedConnections;
            }
            catch { }
            try
            {
                long smtpOutBandwidth = 0;
                int smtpOutNewConnections = 0;
                int smtpOutFailedConnections = 0;
                int smtpOutTerminatedConnections = 0;
                GetSmtpOutCounts(out smtpOutBandwidth, out smtpOutNewConnections, out smtpOutFailedConnections, out smtpOutTerminatedConnections);
                currentStatsFrame.smtpOut_Bandwidth += smtpOutBandwidth;
                currentStatsFrame.smtpOut_NewConnections += smtpOutNewConnections;
                currentStatsFrame.smtpOut_Terminations += smtpOutTerminatedConnections;
                currentStatsFrame.smtpOut_FailedConnections += smtpOutFailedConnections;
            }
            catch { }
            try
            {
                long smtpInTotalBandwidth_Prev;
                long imapTotalBandwidth_Prev;
                long popTotalBandwidth_Prev;
                int smtpInBadCommandCount_Prev;
                int imapTotalBadCommands_Prev;
                int popTotalBadCommands_Prev;
                int smtpInTotalTerminations_Prev;
                int imapTotalTerminations_Prev;
                int popTotalTerminations_Prev;
                GetTcpSessionStats(out smtpInTotalBandwidth_Prev, out smtpInBadCommandCount_Prev, out smtpInTotalTerminations_Prev,
                    out imapTotalBandwidth_Prev, out imapTotalBadCommands_Prev, out imapTotalTerminations_Prev,
                    out popTotalBandwidth_Prev, out popTotalBadCommands_Prev, out popTotalTerminations_Prev);
                currentStatsFrame.smtpIn_Bandwidth += smtpInTotalBandwidth_Prev;
                currentStatsFrame.smtpIn_BadCommands += smtpInBadCommandCount_Prev;
                currentStatsFrame.smtpIn_Terminations += smtpInTotalTerminations_Prev;
                currentStatsFrame.imap_Bandwidth += imapTotalBandwidth_Prev;
                currentStatsFrame.imap_BadCommands += imapTotalBadCommands_Prev;
                currentStatsFrame.imap_Terminations += imapTotalTerminations_Prev;
                currentStatsFrame.pop_Bandwidth += popTotalBandwidth_Prev;
                currentStatsFrame.pop_BadCommands += popTotalBadCommands_Prev;
                currentStatsFrame.pop_Terminations += popTotalTerminations_Prev;
            }
            catch { }
            try
            {
                int spamAssassinActiveConnections = 0;
                int spamAssassinNewConnections = 0;
                int spamAssassinFailedConnections = 0;
                GetSpamAssassinConnectionCounts(out spamAssassinActiveConnections, out spamAssassinNewConnections, out spamAssassinFailedConnections);
                currentStatsFrame.spamAssassin_ActiveConnections.AddSample(spamAssassinActiveConnections);
                currentStatsFrame.spamAssassin_NewConnections += spamAssassinNewConnections;
                currentStatsFrame.spamAssassin_FailedConnections += spamAssassinFailedConnections;
            }
            catch { }
            try
            {
                int clamActiveConnections = 0;
                int clamNewConnections = 0;
                int clamFailedConnections = 0;
                GetClamConnectionCounts(out clamActiveConnections, out clamNewConnections, out clamFailedConnections);
                currentStatsFrame.clamAv_ActiveConnections.AddSample(clamActiveConnections);
                currentStatsFrame.clamAv_NewConnections += clamNewConnections;
                currentStatsFrame.clamAv_FailedConnections += clamFailedConnections;
            }
            catch { }
            try
            {
                long messageDataReceived = 0;
                long messageDataSent = 0;
                GetMessageDataInfo(out messageDataReceived, out messageDataSent);
                currentStatsFrame.messageDataReceived += messageDataReceived;
                currentStatsFrame.messageDataSent += messageDataSent;
            }
            catch { }
            try
            {
                int newThrottledMessages = 0;
                int newThrottledMessages_MessagesSent = 0;
                int newThrottledMessages_Bandwidth = 0;
                int newThrottledConnections_Bounces = 0;
                int newThrottleViolations = 0;
                int newThrottleViolations_MessagesSent = 0;
                int newThrottleViolations_Bandwidth = 0;
                int newThrottleViolations_Bounces = 0;
                GetThrottleInfo(out newThrottledMessages, out newThrottledMessages_MessagesSent, out newThrottledMessages_Bandwidth, out newThrottledConnections_Bounces, out newThrottleViolations, out newThrottleViolations_MessagesSent, out newThrottleViolations_Bandwidth, out newThrottleViolations_Bounces);
                currentStatsFrame.throttledMessages_MessagesSent += newThrottledMessages_MessagesSent;
                currentStatsFrame.throttledMessages_SmtpOutBandwidth += newThrottledMessages_Bandwidth;
                currentStatsFrame.throttledConnections_BouncesReceived += newThrottledConnections_Bounces;
                currentStatsFrame.throttleViolations_MessagesSent += newThrottleViolations_MessagesSent;
                currentStatsFrame.throttleViolations_SmtpOutBandwidth += newThrottleViolations_Bandwidth;
                currentStatsFrame.throttleViolations_BouncesReceived += newThrottleViolations_Bounces;
            }
            catch { }
            try
            {
                int priorityRemoteDeliveries = 0;
                long priorityOutBandwidth = 0;
                // Priorities 1 to 10 are read one at a time, each adding to its own pair of fields
                // in the frame.
                GetPriorityDeliveryInfo(1, out priorityRemoteDeliveries, out priorityOutBandwidth);
                currentStatsFrame.priority1_MessagesSent += priorityRemoteDeliveries;
                currentStatsFrame.priority1_SmtpOutBandwidth += priorityOutBandwidth;
                GetPriorityDeliveryInfo(2, out priorityRemoteDeliveries, out priorityOutBandwidth);
                currentStatsFrame.priority2_MessagesSent += priorityRemoteDeliveries;
                currentStatsFrame.priority2_SmtpOutBandwidth += priorityOutBandwidth;
                GetPriorityDeliveryInfo(3, out priorityRemoteDeliveries, out priorityOutBandwidth);
                currentStatsFrame.priority3_MessagesSent += priorityRemoteDeliveries;
                currentStatsFrame.priority3_SmtpOutBandwidth += priorityOutBandwidth;
                GetPriorityDeliveryInfo(4, out priorityRemoteDeliveries, out priorityOutBandwidth);
                currentStatsFrame.priority4_MessagesSent += priorityRemoteDeliveries;
                currentStatsFrame.priority4_SmtpOutBandwidth += priorityOutBandwidth;
                GetPriorityDeliveryInfo(5, out priorityRemoteDeliveries, out priorityOutBandwidth);
                currentStatsFrame.priority5_MessagesSent += priorityRemoteDeliveries;
                currentStatsFrame.priority5_SmtpOutBandwidth += priorityOutBandwidth;
                GetPriorityDeliveryInfo(6, out priorityRemoteDeliveries, out priorityOutBandwidth);
                currentStatsFrame.priority6_MessagesSent += priorityRemoteDeliveries;
                currentStatsFrame.priority6_SmtpOutBandwidth += priorityOutBandwidth;
                GetPriorityDeliveryInfo(7, out priorityRemoteDeliveries, out priorityOutBandwidth);
                currentStatsFrame.priority7_MessagesSent += priorityRemoteDeliveries;
                currentStatsFrame.priority7_SmtpOutBandwidth += priorityOutBandwidth;
                GetPriorityDeliveryInfo(8, out priorityRemoteDeliveries, out priorityOutBandwidth);
                currentStatsFrame.priority8_MessagesSent += priorityRemoteDeliveries;
                currentStatsFrame.priority8_SmtpOutBandwidth += priorityOutBandwidth;
                GetPriorityDeliveryInfo(9, out priorityRemoteDeliveries, out priorityOutBandwidth);
                currentStatsFrame.priority9_MessagesSent += priorityRemoteDeliveries;
                currentStatsFrame.priority9_SmtpOutBandwidth += priorityOutBandwidth;
                GetPriorityDeliveryInfo(10, out priorityRemoteDeliveries, out priorityOutBandwidth);
                currentStatsFrame.priority10_MessagesSent += priorityRemoteDeliveries;
                currentStatsFrame.priority10_SmtpOutBandwidth += priorityOutBandwidth;
            }
            catch { }
            // Uses the public last* baselines, which are separate from the _SixSeconds ones, so
            // minute and six-second figures each see the full change. For example, a high-spam
            // total of 18 now and 15 a minute ago adds 3 to spamIn_High.
            if (deliveryServer != null)
            {
                long deliverySpamLow = deliveryServer.SpamLowMessageCount;
                long deliverySpamMedium = deliveryServer.SpamMedMessageCount;
                long deliverySpamHigh = deliveryServer.SpamHighMessageCount;
                long deliverySpamOutBlock = deliveryServer.OutgoingSpamCount;
                long deliveryVirusCount = deliveryServer.VirusCount;
                int deliveryInternalSpamViolations = deliveryServer.InternalSpamViolationCount;
                long deliveryRemoteDeliveryCount = deliveryServer.RemoteDeliveryCount;
                int spamLowDelta = (int)(deliverySpamLow - lastSpamLowCount);
                int spamMediumDelta = (int)(deliverySpamMedium - lastSpamMediumCount);
                int spamHighDelta = (int)(deliverySpamHigh - lastSpamHighCount);
                int spamTotalDelta = spamLowDelta + spamMediumDelta + spamHighDelta;
                currentStatsFrame.spamIn_Low += spamLowDelta;
                currentStatsFrame.spamIn_Medium += spamMediumDelta;
                currentStatsFrame.spamIn_High += spamHighDelta;
                currentStatsFrame.spamIn_Total += spamTotalDelta;
                currentStatsFrame.spamOut_Blocked += (int)(deliverySpamOutBlock - lastSpamOutBlockCount);
                currentStatsFrame.virusCount += (int)(deliveryVirusCount - lastVirusCount);
                currentStatsFrame.internalSpammerViolations += (deliveryInternalSpamViolations - lastInternalSpammerViolationCount);
                // messagesOutgoing count
                currentStatsFrame.messagesOutgoing += (int)(deliveryRemoteDeliveryCount - lastRemoteDeliveriesCount);
                // update last values
                lastSpamLowCount = deliverySpamLow;
                lastSpamMediumCount = deliverySpamMedium;
                lastSpamHighCount = deliverySpamHigh;
                lastSpamOutBlockCount = deliverySpamOutBlock;
                lastVirusCount = deliveryVirusCount;
                lastInternalSpammerViolationCount = deliveryInternalSpamViolations;
                lastRemoteDeliveriesCount = deliveryRemoteDeliveryCount;
            }
		}

		/// <summary>
		/// Runs on a timer thread every six seconds with ulong baselines of its own. For example,
		/// DeliveryCount 500 now and 480 at the last tick gives deliveryCount 20. When the delivery
		/// manager is null, an empty DeliveryStatData is still added.
		/// </summary>
		private static void WriteDeliveryStats( object sender, ElapsedEventArgs eea )
        {
            try
            {
                DeliveryStatData temp = new DeliveryStatData();
                if (deliveryServer != null)
                {
                    ulong deliveryCount = ((ulong)deliveryServer.DeliveryCount);
                    temp.deliveryCount = (deliveryCount - lastNonVirusCount);
                    lastNonVirusCount = (ulong)deliveryServer.DeliveryCount;
                    ulong virusCount = ((ulong)deliveryServer.VirusCount);
                    temp.virusCount = (virusCount - lastVirusCount2);
                    lastVirusCount2 = (ulong)deliveryServer.VirusCount;
                }
                ssd.AddStat(temp);
            }
            catch { }
		}


		private static void fifteenMinuteTimer_Elapsed( object sender, ElapsedEventArgs e )
		{
			// Compares the local clock's hour with the stored value and runs HourChanged on any
			// change; the day check below runs after it.
			int dtHour = System.DateTime.Now.Hour;
			if ( dtHour != hour )
			{
				hour = System.DateTime.Now.Hour;
				HourChanged();
			}

			int dtDay = System.DateTime.Now.Day;
			if ( dtDay != day )
			{
				day = System.DateTime.Now.Day;
				DayChanged();
			}

			// We need to disable the server if the beta is expired
			if( mailman.settings.BetaVersion && mailman.settings.isBeta )
			{
				DateTime betaExpirationDate = mailman.settings.BetaExpiration;
				if( DateTime.Now > betaExpirationDate )
				{
					mailman.settings.Deactivate();
					mailman.settings.Activation = mailman.settings.Activation;

					if ( mailman.activationLog != null )
					{
						mailman.activationLog.Add( "License deactivated due to beta expiration on " + betaExpirationDate.ToString(), LogLevels.SoftwareOperation );
					}
				}
			}

			try
			{
                mailman.ProcessEmailReminders();
			}
			catch
			{
			}

			// These calls sit outside any try, so an exception here ends the handler before the
			// grey-list write and before the first-pass flag is cleared.
			mailman.settings.AccessManagers_Imap.ClearHash();
			mailman.settings.AccessManagers_Ldap.ClearHash();
			mailman.settings.AccessManagers_Pop.ClearHash();
			mailman.settings.AccessManagers_Smtp.ClearHash();
			mailman.settings.AccessManagers_EmailHarvesting.ClearHash();

			try
			{
				if( !fifteenMinuteTimerFirstPass ) // don't write on mailservice start
				{
					mailman.greyListManager.Write( DataManager.GreyListFilePath );
				}
				// Last login times are saved on every tick, including the first; only the
				// grey-list write waits for the second tick.
				mailman.LastLoginTimes.Save();
			}
			catch
			{
			}

			fifteenMinuteTimerFirstPass = false;
		}

		/// <summary>
		/// Builds the reader on first access from the local cache path and the feed address, then
		/// returns its items. Any failure gives an empty array, and the next read tries again.
		/// </summary>
		public static RSSItem[] VersionRSSFeed
		{
			get 
			{
				RSSItem[] versions = new RSSItem[0];
				try
				{
					if( versionRSSFeed == null )
					{
						string tempFile = DataManager.SMVersionsPath;
						string url = VersionUpdateURL;
						versionRSSFeed = new RSS( tempFile, url );
					}
					versions = versionRSSFeed.Items;
				}
				catch
				{
					// Ignore
				}

				return versions;
			}
		}

		/// <summary>
		/// Checks the version RSS feed and returns a true/false response if it needs to be updated
		/// </summary>
		/// <param name="latestItem"></param>
		/// <param name="latestItemMatchingThisVersion"></param>
		/// <returns></returns>
		private static bool CheckForNewVersion( ref RSSItem latestItem, ref RSSItem latestItemMatchingThisVersion )
		{
			// Walks the feed from last to first; each title must parse as a Version, or the whole
			// check returns false. It tracks the highest title at or above the running version and
			// the highest within the same major version. For example, running X.2 with titles X.3
			// and (X+1).0 gives latestItem (X+1).0, match X.3, and returns true.
			try
			{
				Version latestVersion = null;
				Version latestVersionMatchingThisVersion = null;
				Version thisVersion = Assembly.GetExecutingAssembly().GetName( false ).Version;

				// Checking version feed
				int currentOpenSourceMajorVersion = thisVersion.Major;
				RSSItem[] availableVersions = MailServer.VersionRSSFeed;
				for( int reverseItemIndex = availableVersions.Length - 1; reverseItemIndex >= 0; reverseItemIndex-- )
				{
					Version titleVersion = new Version( availableVersions[reverseItemIndex].Title );
					// Check both the title must be greater than the version we are looking to alert of
					if( titleVersion >= thisVersion )
					{
						// Check that the title must be greater than any version we've already found
						if( latestVersion == null || latestVersion < titleVersion )
						{
							// Store the item for later use
							latestItem = availableVersions[reverseItemIndex];
							latestVersion = titleVersion;
						}

						// Only titles with the running major version can become the match, so a
						// new major release alone doesn't make the method return true.
						if( titleVersion.Major == currentOpenSourceMajorVersion )
						{
							// Check that the title must be greater than any version we've already found
							if( latestVersionMatchingThisVersion == null || latestVersionMatchingThisVersion < titleVersion )
							{
								// Store the item for later use
								latestItemMatchingThisVersion = availableVersions[reverseItemIndex];
								latestVersionMatchingThisVersion = titleVersion;
							}
						}
					}
				}

				// Determine if we should alert new version
				if( latestVersionMatchingThisVersion != null && latestVersionMatchingThisVersion > thisVersion )
				{
					return true;
				}

				// No new versions available
				return false;
			}
			catch
			{
				return false;
			}
		}

		/// <summary>
		/// Each daily job has its own try: version alert, uptime event, monthly stat cleanup, log
		/// cleaning, archive zipping, then activation tasks. A failure in one doesn't stop the
		/// rest.
		/// </summary>
		private static void DayChanged()
		{
			try
			{
				RSSItem latestItem = null;
				RSSItem latestItemMatchingThisVersion = null;
				if( CheckForNewVersion( ref latestItem, ref latestItemMatchingThisVersion ) )
				{
					// An empty stored value counts as 1.0.0. The new version is saved as three
					// parts before the event fires, so a version is announced once across
					// restarts.
					string lastAlertedVersionString = mailman.settings.lastAlertedVersion;
					if( String.IsNullOrEmpty( lastAlertedVersionString ) )
					{
						lastAlertedVersionString = new Version( 1, 0, 0 ).ToString();
					}

					Version lastAlertedVersion = new Version( lastAlertedVersionString );
					// latestItemMatchingThisVersion is non-null here, because CheckForNewVersion
					// returns true only after finding that match.
					Version newVersion = new Version( latestItemMatchingThisVersion.Title );

					if( newVersion > lastAlertedVersion )
					{
						mailman.settings.lastAlertedVersion = newVersion.ToString( 3 );
						mailman.settings.Save();

						List<EventArgument> args = new List<EventArgument>();
						args.Add( new EventArgumentString( "version", newVersion.ToString( 3 ) ) );
						args.Add( new EventArgumentString( "description", latestItemMatchingThisVersion.Description ) );
						args.Add( new EventArgumentString( "link", latestItemMatchingThisVersion.Link ) );

                        mailman.eventManager.FireEvent((int)EventTypes.NewVersionSMAvailable, args);
					}
				}
			}
			catch
			{
			}

			try
			{
				DateTime dtNow = DateTime.Now;
				// Uptime is measured from lastStartTime and truncated to whole days; for example,
				// 3.9 days is reported as 3.
				TimeSpan tsDayRunning = dtNow.Subtract( lastStartTime );

				List<EventArgument> args = new List<EventArgument>();
				args.Add( new EventArgumentInt( "uptimedays", (int)tsDayRunning.TotalDays ) );
				args.Add( new EventArgumentString( "servername", mailman.HostName ) );

                mailman.eventManager.FireEvent((int)EventTypes.Uptime, args);
			}
			catch
			{
			}

			// stat cleaner check
			try
			{
				// Runs when the stored completion date is in a different month or year from now.
				// Old stat files are then removed when auto-delete is on; for example, with 6
				// months, files older than six months ago are removed.
				if ( mailman.settings.statCleanerLastCompletionDate.Month != System.DateTime.Now.Month ||
					 mailman.settings.statCleanerLastCompletionDate.Year != System.DateTime.Now.Year )
				{
					mailman.RunStatCleaner();

					if ( mailman.settings.statCleanerAutoDeleteServerStats )
					{
						statManager.CleanStatFiles( DateTime.Now.AddMonths( -mailman.settings.statCleanerAutoDeleteServerStatsMonths ) );
					}
				}
			}
			catch { }

			try
			{
				CleanLogFiles();
			}
			catch
			{
			}




			// Archive zipping stuff
			try
			{
				if ( archiveZipper == null )
				{
					archiveZipper = new ArchiveZipper( 52428800 );

					string archiveDebugFile = System.IO.Path.Combine( mailman.settings.logPath, "archive.log" );
					archiveZipper.debugLog = new Log( archiveDebugFile, -1000 );
				}

				archiveZipper.Run();
			}
			catch
			{
			}


			// Tasks based on someone having just activating Sm
			try
			{
				// Reminders, demo reactivation, the expiry event, usage reporting, the revocation
				// lookup and license checks all run from here once a day.
				DailyActivationTasks();
			}
			catch
			{
			}
		}

		/// <summary>
		/// Hands the scheduled reports to the sender; nothing happens while reportSender is null.
		/// </summary>
		private static void HourChanged()
		{
			if ( reportSender != null )
			{
				reportSender.StartReportDelivery( reportManager );
			}
		}
		#endregion

		#region Activation

		/// <summary>
		/// Builds a blank License and copies the identifying fields from the request, setting the
		/// sqlserver entry to an empty string.
		/// </summary>
		private static License SetupLicense( License request )
		{
			License license = new License( "" );
			license.CustomerEmail = request.CustomerEmail;
			license.LicenseKey = request.LicenseKey;
			license.MachineName = request.MachineName;
			license.MasterProductName = request.MasterProductName;
			license.MasterVersion = request.MasterProductName;
			license["sqlserver"] = "";

			return license;
		}

		/// <summary>
		/// Returns false when the activation key or the license key is empty, or when the
		/// lower-cased activation key equals a fixed placeholder string; otherwise returns true.
		/// </summary>
		public static bool ActivationSuccess( License lic )
		{
			if( lic.activationKey.ToString().Length == 0 || lic.LicenseKey.Length == 0 || lic.activationKey.ToString().ToLower(System.Globalization.CultureInfo.InvariantCulture) == "evbedexactivation," )
			{
				return false;
			}
			else
			{
				return true;
			}
		}

		/// <summary>
		/// Called through License's log delegate. It drops messages while the activation log is
		/// null.
		/// </summary>
		public static void ActivationLogger( string operationLog )
		{
			if( mailman.activationLog != null )
			{
				mailman.activationLog.Add( operationLog, LogLevels.SoftwareOperation );
			}
		}

		/// <summary>
		/// Random.Next(0, 50) returns 0 to 49, so the service host number is one of fifty.
		/// Reminders are added only for IDs not already used, and settings are saved only after a
		/// successful response.
		/// </summary>
		public static void GetNewReminders()
		{
			try
			{
				string licenseWebService = "https://a" + new Random().Next( 0, 50 ) + ".vendor.example/Activation.asmx";
				string versionString = System.Reflection.Assembly.GetExecutingAssembly().GetName( false ).Version.ToString( 3 );
				GetData.GetDataResult getData = GetData.GetMailData( licenseWebService, mailman.settings.licenseKey, Environment.MachineName, versionString, mailman.settings.IsLiteVersion );
				if ( getData.IsSuccessful == true )
				{
					foreach ( GetData.GetDataReminder reminder in getData.Reminders )
					{
						// Each reminder ID is recorded once it is shown, so the same reminder
						// doesn't pop up on later days.
						if ( mailman.settings.usedReminderIDs.Contains( reminder.ReminderID ) == false )
						{
							mailman.settings.popupAlerts.Add( new EvbeDex.Events.PopupAlertItem( reminder.subject, reminder.body, DateTime.UtcNow ) );
							mailman.settings.usedReminderIDs.Add( reminder.ReminderID );
						}
					}

					mailman.settings.popupAlertTimeUTC = DateTime.UtcNow;
					mailman.settings.Save();
				}
			}
			catch
			{

			}
		}

		// Runs one time a day based on a new activation of SM
		public static void DailyActivationTasks()
		{
			GetNewReminders();

			string webService;
			bool success = true;

			License license = new License( mailman.settings.Activation );
			// Only an activated demo license is reactivated, with up to three attempts, each on a
			// newly chosen host. The first success stores the key and activation string and ends
			// the loop; if all three fail, nothing is saved.
			if( license.IsActivated && license.LicensePurchaseType == LicensePurchaseType.Demo )
			{
				for( int i = 0; i < 3; i++ )
				{
					webService = "https://a" + new Random().Next( 0, 50 ) + ".vendor.example/Activation.asmx";
					license = new License( mailman.settings.Activation );
					license.Activate( webService, "xxxxxx" );
					success = ActivationSuccess( license );

					// if success, store the reactivated license in the db
					if( success )
					{
						mailman.settings.licenseKey = license.LicenseKey;
						mailman.settings.Activation = license.ActivationString;
						mailman.settings.Save();
						break;
					}
				}
			}

			try
			{
				// Fires LicenseExpire when the expiry year is below 3000 and the truncated days
				// left plus one is zero or more. For example, 2.4 days remaining gives 2 + 1 = 3.
				if ( license.ExpirationDate.Year < 3000 && (int)license.ExpirationDate.Subtract( DateTime.Now ).TotalDays + 1 >= 0 )
				{
					List<EventArgument> args = new List<EventArgument>();
					args.Add( new EventArgumentInt( "daysleft", (int)license.ExpirationDate.Subtract( DateTime.Now ).TotalDays + 1 ) );
					args.Add( new EventArgumentString( "licensetype", license.LicensePurchaseType.ToString() ) );
                    mailman.eventManager.FireEvent((int)EventTypes.LicenseExpire, args);
				}
			}
			catch
			{
			}

			// Reloads the license from settings, since the reactivation above may have replaced
			// the activation string.
			license = new License( mailman.settings.Activation );
			try
			{
				webService = "https://a" + new Random().Next( 0, 50 ) + ".vendor.example/Activation.asmx";
				string dotNetPanelString = "";

				// The panel string is set from LiteDetection's two flags, checked in order, and
				// stays empty when neither is set.
				if ( LiteDetection.ControlPanelDetected )
				{
					dotNetPanelString = "cPanel";
				}
				else if ( LiteDetection.DotNetPanelDetected )
				{
					dotNetPanelString = "DotNetPanel";
				}

				// Reports domain and user counts, key, machine, version and edition to the chosen
				// host; the returned string isn't checked.
				string sendMailResult = DailyStats.SendMailData( webService, mailman.DomainsArr.Count, mailman.UserCount, license.LicenseKey, Environment.MachineName, Assembly.GetExecutingAssembly().GetName( false ).Version.ToString( 3 ), mailman.settings.Activation, mailman.settings.IsLiteVersion, dotNetPanelString );
			}
			catch
			{
			}

			// TXT Revocation check
			try
			{
				// Looks up TXT records on a name built from the license key, and checks each with
				// Encryption.Verify against WARN- and REVOKE-prefixed keys. A WARN match only
				// alerts. A REVOKE match alerts, deactivates, moves the key to oldLicenseKey,
				// clears key and activation, saves, and returns before the checks below run.
				string dns = "LK" + mailman.settings.licenseKey + ".LKRL.vendor.example";
				string[] records = TXTLookup.Lookup( dns );
				foreach( string record in records )
				{
					if( EvbeDex.Common.Text.Encryption.Verify( "WARN" + mailman.settings.licenseKey, record ) )
					{
						AlertAdmin( false );
					}
					if( EvbeDex.Common.Text.Encryption.Verify( "REVOKE" + mailman.settings.licenseKey, record ) )
					{
						AlertAdmin( true );
						mailman.settings.Deactivate();
						mailman.settings.oldLicenseKey = mailman.settings.licenseKey;
						mailman.settings.licenseKey = "";
						mailman.settings.Activation = "";
						mailman.settings.Save();

						if ( mailman.activationLog != null )
						{
							mailman.activationLog.Add( "License deactivated due to revocation", LogLevels.SoftwareOperation );
						}

						return;
					}
				}
			}
			catch
			{
			}

			// Determine license state
			if( !license.IsExpired && license.IsActivated )
			{
				// License is kosher
			}
			else
			{
				// deactivate and stop the server from running on the next start
				mailman.settings.Deactivate();
				// An expired or unactivated license is cleared the same way as a revoked one,
				// keeping the old key, and the method returns.
				mailman.settings.oldLicenseKey = mailman.settings.licenseKey;
				mailman.settings.licenseKey = "";
				mailman.settings.Activation = "";
				mailman.settings.Save();

				if ( mailman.activationLog != null )
				{
					mailman.activationLog.Add( "License deactivated due to license expiration on " + license.ExpirationDate.ToString(), LogLevels.SoftwareOperation );
				}

				return;
			}

			// key missing?
			if( mailman.settings.functionality != 0 && ( mailman.settings.licenseKey == "" || mailman.settings.Activation == "" ) )
			{
				// deactivate and stop the server from running on the next start
				mailman.settings.Deactivate();
				// Reached only by a valid license. A nonzero functionality with an empty key or
				// activation clears and saves; with functionality 0, missing values are left as
				// they are.
				mailman.settings.oldLicenseKey = mailman.settings.licenseKey;
				mailman.settings.licenseKey = "";
				mailman.settings.Activation = "";
				mailman.settings.Save();

				if ( mailman.activationLog != null )
				{
					mailman.activationLog.Add( "License deactivated due to missing license information", LogLevels.SoftwareOperation );
				}
			}
		}

		private static void AlertAdmin( bool severe )
		{
			// The subject and message come from global resources, with the contact line added
			// after a blank line, and are saved as one popup alert.
			string userSubject = ResourceManager.GetGlobalResourceString( "@LicenseConflictSubject" );
			string eMessage = ResourceManager.GetGlobalResourceString( "@LicenseConflictMessage" );
			eMessage += "\r\n\r\n" + ResourceManager.GetGlobalResourceString( "@ContactEvbeDex" );

			mailman.settings.popupAlerts.Add( new EvbeDex.Events.PopupAlertItem( userSubject, eMessage, DateTime.UtcNow ) );
			mailman.settings.popupAlertTimeUTC = DateTime.UtcNow;
			mailman.settings.Save();
		}

        /// <summary>
        /// Groups the stats together in the passed in step
        /// </summary>
        /// <param name="startDateUtc">The datetime to start at</param>
        /// <param name="srcValuesUtc">The values to group together</param>
        /// <param name="step">The step to group the stats by</param>
        /// <param name="timeZoneIndex">The index of the timezone in the configured time zone list to use for grouping days/weeks/months as appropriate</param>
        /// <param name="dateListLocal">The dates that the data starts for each step</param>
        public static int[] GroupStatResultsByStep(DateTime startDateUtc, int[] srcValuesUtc, StatisticData2Step step, int timeZoneIndex, bool averageResults, List<DateTime> dateListLocal)
        {
            //Each sample is expected to be a 10 minute average slot.
            EvbeDex.Common.TimeZone.TimeZoneInfo tZoneInfo = TimeZoneImporter.GetValidTimeZone(timeZoneIndex, true);

            // Samples are consecutive ten-minute UTC slots starting at startDateUtc. Each is
            // converted to the chosen time zone and grouped by the end returned by
            // GetEndOfCurrentStep. TenMinutes returns the input as is and leaves dateListLocal
            // untouched.
            int[] retVal = null;
            if (step == StatisticData2Step.TenMinutes)
            {
                retVal = srcValuesUtc;
            }
            else
            {
                List<int> grouped = new List<int>();

                long totalStatValue = 0;
                int itemCount = 0;

                DateTime currUtcTime = startDateUtc;

                // The first sample's local time opens the first bin. currBinStartUtc holds that
                // converted local time, and it is what goes into dateListLocal.
                DateTime currentLocalTimeWrapper = tZoneInfo.ConvertFromUtc(currUtcTime);

                DateTime currBinStartUtc = currentLocalTimeWrapper;

                DateTime currBinEndLocal = GetEndOfCurrentStep(currentLocalTimeWrapper, step);

                for (int i = 0; i < srcValuesUtc.Length; i++)
                {
                    currentLocalTimeWrapper = tZoneInfo.ConvertFromUtc(currUtcTime);
                    DateTime endOfCurrentStep = GetEndOfCurrentStep(currentLocalTimeWrapper, step);
                    // A new end means the sample belongs to the next period, so the finished bin
                    // is emitted. The first sample never triggers this, because its end was
                    // computed from the same local time, so itemCount is at least 1 when dividing.
                    if (endOfCurrentStep != currBinEndLocal)
                    {
                        int endingValue = 0;

                        if (averageResults)
                        {
                            // The average uses integer division; for example, a sum of 21 over 6
                            // samples gives 3.
                            endingValue = (int)(totalStatValue / itemCount);
                        }
                        else
                        {
                            endingValue = (int)(totalStatValue); //Will be a sum
                        }
                        grouped.Add(endingValue);
                        dateListLocal.Add(currBinStartUtc); //Return the bin start for the list

                        //Reset values and move to the next step.
                        itemCount = 0;
                        totalStatValue = 0;
                        currBinStartUtc = currentLocalTimeWrapper;
                        currBinEndLocal = endOfCurrentStep;
                    }
                    // The sample is added after any bin change, so it starts the new bin rather
                    // than closing the old one.
                    totalStatValue += srcValuesUtc[i];
                    itemCount++;

                    //These values were UTC to start - and we want to know about stats stored during daylight savings time in the future.
                    currUtcTime = currUtcTime.AddMinutes(10);
                }
                // Emits the last bin, which the loop never closes. For example, Hourly values 1 to
                // 6 starting at local 09:00 share one end and give a single entry: sum 21, or
                // average 3.
                if (itemCount > 0)
                {
                    if (averageResults)
                    {
                        grouped.Add((int)(totalStatValue / itemCount));
                    }
                    else
                    {
                        grouped.Add((int)(totalStatValue)); //Will be a sum
                    }
                    dateListLocal.Add(currBinStartUtc); //Return the bin start for the list
                }
                retVal = grouped.ToArray();
            }
            return retVal;
        }

        /// <summary>
        /// Gets the next date that should be switched to in order to group to the next step. Example - if passing in 
        /// grouping by minute, then the return date would be on the next minute.
        /// </summary>
        /// <param name="includedDate">The date that is passed in and should be grouped up in the current step</param>
        /// <param name="step">The grouping name</param>
        /// <returns>The next datetime that you should start grouping on</returns>
        private static DateTime GetEndOfCurrentStep(DateTime includedDate, StatisticData2Step step)
        {
            // GroupStatResultsByStep only checks returned values for equality, so each step needs
            // one distinct value per period, not an exact end time.
            DateTime retVal;
            switch (step)
            {
                case StatisticData2Step.Hourly:
                    // Hourly ends at minute 59, second 59 of the same hour; Daily ends at 23:59:59
                    // of the same day.
                    retVal = new DateTime(includedDate.Year, includedDate.Month, includedDate.Day, includedDate.Hour, 59, 59);
                    break;

                case StatisticData2Step.Daily:
                    retVal = new DateTime(includedDate.Year, includedDate.Month, includedDate.Day, 23, 59, 59);
                    break;

                case StatisticData2Step.Weekly:
                    // end of saturday date is the last item in the period
                    retVal = includedDate;
                    // Walks forward day by day to Saturday, so all days from Sunday through
                    // Saturday share one value; a Saturday input stays on the same day.
                    while (retVal.DayOfWeek != DayOfWeek.Saturday)
                    {
                        retVal = retVal.AddDays(1);
                    }
                    retVal = new DateTime(retVal.Year, retVal.Month, retVal.Day, 23, 59, 5);
                    break;

                case StatisticData2Step.Monthly:
                    // end of month is the last item in the period
                    retVal = new DateTime(includedDate.Year, includedDate.Month, 1, 0, 0, 0);
                        // Moves to the first of the next month and steps back one second, giving
                        // the last second of the input's month.
                        retVal = retVal.AddMonths(1);
                        retVal = retVal.AddSeconds(-1);
                    break;

                case StatisticData2Step.Quarterly:
                    // end month of the quarter is the last item in the period
                    retVal = new DateTime(includedDate.Year, includedDate.Month, 1, 0, 0, 0);
                    // Advances to March, June, September or December (months divisible by 3), then
                    // ends at the last second of that month. For example, August moves to
                    // September and ends at September's last second.
                    while (retVal.Month % 3 != 0)
                    {
                        retVal = retVal.AddMonths(1);
                    }
                    retVal = retVal.AddMonths(1);
                    retVal = retVal.AddSeconds(-1);
                    break;
                default:
                    // Any other step groups by day, as Daily does.
                    retVal = new DateTime(includedDate.Year, includedDate.Month, includedDate.Day, 23, 59, 59);
                    break;
            }
            return retVal;
        }

        /// <summary>
        /// Looks up the time zone by index the same way GroupStatResultsByStep does and converts
        /// one UTC value to that zone.
        /// </summary>
        private static DateTime ConvertFromUtc(DateTime utcDate, int timeZoneIndex)
        {
            EvbeDex.Common.TimeZone.TimeZoneInfo tZoneInfo = TimeZoneImporter.GetValidTimeZone(timeZoneIndex, true);
            return tZoneInfo.ConvertFromUtc(utcDate);
        }
		#endregion
	}
}
