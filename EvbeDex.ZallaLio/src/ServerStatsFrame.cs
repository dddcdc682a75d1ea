using System;

namespace EvbeDex.ZallaLio
{
    /// <summary>
    /// Keeps track of all the stats at a given time period
    /// </summary>
    public class ServerStatsFrame
    {
        /// <summary>
        /// The year this frame corresponds to, in UTC
        /// </summary>
        public int year;
        /// <summary>
        /// The month this frame corresponds to, in UTC
        /// </summary>
        public int month;
        /// <summary>
        /// The unique time slot this frame corresponds to, in UTC
        /// </summary>
        public int slot;

        /// <summary>
        /// Processor load
        /// </summary>
        public AveragedStat cpu = new AveragedStat();
        /// <summary>
        /// Memory load
        /// </summary>
        public AveragedStat memory = new AveragedStat();
        /// <summary>
        /// Process threads
        /// </summary>
        public AveragedStat processThreads = new AveragedStat();
        /// <summary>
        /// Active connections
        /// </summary>
        public AveragedStat activeConnections = new AveragedStat();
        /// <summary>
        /// New connections
        /// </summary>
        public int newConnections = -1;
        /// <summary>
        /// Spool count
        /// </summary>
        public AveragedStat spoolCount = new AveragedStat();
        /// <summary>
        /// Messages Incoming
        /// </summary>
        public int messagesIncoming = -1;
        /// <summary>
        /// Messages Outgoing
        /// </summary>
        public int messagesOutgoing = -1;

        /// <summary>
        /// SMTP In Bandwidth (Bytes)
        /// </summary>
        public long smtpIn_Bandwidth = -1;
        /// <summary>
        /// SMTP In Active connections
        /// </summary>
        public AveragedStat smtpIn_ActiveConnections = new AveragedStat();
        /// <summary>
        /// SMTP In New connections
        /// </summary>
        public int smtpIn_NewConnections = -1;
        /// <summary>
        /// SMTP In Blocked connections
        /// </summary>
        public int smtpIn_BlockedConnections = -1;
        /// <summary>
        /// SMTP In Bad commands
        /// </summary>
        public int smtpIn_BadCommands = -1;
        /// <summary>
        /// SMTP In Terminations
        /// </summary>
        public int smtpIn_Terminations = -1;

        /// <summary>
        /// SMTP Out Bandwidth (Bytes)
        /// </summary>
        public long smtpOut_Bandwidth = -1;
        /// <summary>
        /// SMTP Out Active connections
        /// </summary>
        public AveragedStat smtpOut_ActiveConnections = new AveragedStat();
        /// <summary>
        /// SMTP Out Failed connections
        /// </summary>
        public int smtpOut_FailedConnections = -1;
        /// <summary>
        /// SMTP Out New connections
        /// </summary>
        public int smtpOut_NewConnections = -1;
        /// <summary>
        /// SMTP Out Terminations
        /// </summary>
        public int smtpOut_Terminations = -1;

        /// <summary>
        /// IMAP Bandwidth (Bytes)
        /// </summary>
        public long imap_Bandwidth = -1;
        /// <summary>
        /// IMAP Active connections
        /// </summary>
        public AveragedStat imap_ActiveConnections = new AveragedStat();
        /// <summary>
        /// IMAP New connections
        /// </summary>
        public int imap_NewConnections = -1;
        /// <summary>
        /// IMAP Blocked connections
        /// </summary>
        public int imap_BlockedConnections = -1;
        /// <summary>
        /// IMAP Bad commands
        /// </summary>
        public int imap_BadCommands = -1;
        /// <summary>
        /// IMAP Terminations
        /// </summary>
        public int imap_Terminations = -1;

        /// <summary>
        /// POP Bandwidth (Bytes)
        /// </summary>
        public long pop_Bandwidth = -1;
        /// <summary>
        /// POP Active connections
        /// </summary>
        public AveragedStat pop_ActiveConnections = new AveragedStat();
        /// <summary>
        /// POP New connections
        /// </summary>
        public int pop_NewConnections = -1;
        /// <summary>
        /// POP Blocked connections
        /// </summary>
        public int pop_BlockedConnections = -1;
        /// <summary>
        /// POP Bad commands
        /// </summary>
        public int pop_BadCommands = -1;
        /// <summary>
        /// POP Terminations
        /// </summary>
        public int pop_Terminations = -1;

        /// <summary>
        /// SpamAssassin Active connections
        /// </summary>
        public AveragedStat spamAssassin_ActiveConnections = new AveragedStat();
        /// <summary>
        /// SpamAssassin new connections
        /// </summary>
        public int spamAssassin_NewConnections = -1;
        /// <summary>
        /// SpamAssassin Failed connections
        /// </summary>
        public int spamAssassin_FailedConnections = -1;

        /// <summary>
        /// ClamAv Active connections
        /// </summary>
        public AveragedStat clamAv_ActiveConnections = new AveragedStat();
        /// <summary>
        /// ClamAv new connections
        /// </summary>
        public int clamAv_NewConnections = -1;
        /// <summary>
        /// ClamAv Failed connections
        /// </summary>
        public int clamAv_FailedConnections = -1;

        /// <summary>
        /// Low spam messages received
        /// </summary>
        public int spamIn_Low = -1;
        /// <summary>
        /// Medium spam messages received
        /// </summary>
        public int spamIn_Medium = -1;
        /// <summary>
        /// High spam messages received
        /// </summary>
        public int spamIn_High = -1;
        /// <summary>
        /// Total spam messages received
        /// </summary>
        public int spamIn_Total = -1;

        /// <summary>
        /// Spam messages blocked
        /// </summary>
        public int spamOut_Blocked = -1;

        /// <summary>
        /// Grey-listing response allowed
        /// </summary>
        public int greyListing_Allowed = -1;
        /// <summary>
        /// Grey-listing response blocked
        /// </summary>
        public int greyListing_Blocked = -1;
        /// <summary>
        /// Grey-listing response total
        /// </summary>
        public int greyListing_Total = -1;

        /// <summary>
        /// Virus Blocked message count
        /// </summary>
        public int virusCount = -1;

        /// <summary>
        /// DOS violations
        /// </summary>
        public int dosViolations = -1;
        /// <summary>
        /// Email harvesting violations
        /// </summary>
        public int harvestingViolations = -1;
        /// <summary>
        /// Internal spammer violations
        /// </summary>
        public int internalSpammerViolations = -1;
        /// <summary>
        /// BlackList connections
        /// </summary>
        public int blackListedConnections = -1;
        /// <summary>
        /// White-listed connections
        /// </summary>
        public int whiteListedConnections = -1;

        /// <summary>
        /// Message data received
        /// </summary>
        public long messageDataReceived = -1;
        /// <summary>
        /// Message data sent
        /// </summary>
        public long messageDataSent = -1;

        /// <summary>
        /// Messages sent w/ 10 priority
        /// </summary>
        public int priority10_MessagesSent = -1;
        /// <summary>
        /// Messages sent w/ 1 priority
        /// </summary>
        public int priority1_MessagesSent = -1;
        /// <summary>
        /// Messages sent w/ 2 priority
        /// </summary>
        public int priority2_MessagesSent = -1;
        /// <summary>
        /// Messages sent w/ 3 priority
        /// </summary>
        public int priority3_MessagesSent = -1;
        /// <summary>
        /// Messages sent w/ 4 priority
        /// </summary>
        public int priority4_MessagesSent = -1;
        /// <summary>
        /// Messages sent w/ 5 priority
        /// </summary>
        public int priority5_MessagesSent = -1;
        /// <summary>
        /// Messages sent w/ 6 priority
        /// </summary>
        public int priority6_MessagesSent = -1;
        /// <summary>
        /// Messages sent w/ 7 priority
        /// </summary>
        public int priority7_MessagesSent = -1;
        /// <summary>
        /// Messages sent w/ 8 priority
        /// </summary>
        public int priority8_MessagesSent = -1;
        /// <summary>
        /// Messages sent w/ 9 priority
        /// </summary>
        public int priority9_MessagesSent = -1;

        /// <summary>
        /// SMTP Out Bytes sent w/ 10 priority
        /// </summary>
        public long priority10_SmtpOutBandwidth = -1;
        /// <summary>
        /// SMTP Out Bytes sent w/ 1 priority
        /// </summary>
        public long priority1_SmtpOutBandwidth = -1;
        /// <summary>
        /// SMTP Out Bytes sent w/ 2 priority
        /// </summary>
        public long priority2_SmtpOutBandwidth = -1;
        /// <summary>
        /// SMTP Out Bytes sent w/ 3 priority
        /// </summary>
        public long priority3_SmtpOutBandwidth = -1;
        /// <summary>
        /// SMTP Out Bytes sent w/ 4 priority
        /// </summary>
        public long priority4_SmtpOutBandwidth = -1;
        /// <summary>
        /// SMTP Out Bytes sent w/ 5 priority
        /// </summary>
        public long priority5_SmtpOutBandwidth = -1;
        /// <summary>
        /// SMTP Out Bytes sent w/ 6 priority
        /// </summary>
        public long priority6_SmtpOutBandwidth = -1;
        /// <summary>
        /// SMTP Out Bytes sent w/ 7 priority
        /// </summary>
        public long priority7_SmtpOutBandwidth = -1;
        /// <summary>
        /// SMTP Out Bytes sent w/ 8 priority
        /// </summary>
        public long priority8_SmtpOutBandwidth = -1;
        /// <summary>
        /// SMTP Out Bytes sent w/ 9 priority
        /// </summary>
        public long priority9_SmtpOutBandwidth = -1;

        /// <summary>
        /// Throttle violations (Messages Sent)
        /// </summary>
        public int throttleViolations_MessagesSent = -1;
        /// <summary>
        /// Throttle violations (SMTP Out Bandwidth)
        /// </summary>
        public int throttleViolations_SmtpOutBandwidth = -1;
        /// <summary>
        /// Throttle violations (Bounces Received)
        /// </summary>
        public int throttleViolations_BouncesReceived = -1;

        /// <summary>
        /// Throttled messages (Messages Sent)
        /// </summary>
        public int throttledMessages_MessagesSent = -1;
        /// <summary>
        /// Throttled messages (SMTP Out Bandwidth)
        /// </summary>
        public int throttledMessages_SmtpOutBandwidth = -1;

        /// <summary>
        /// Throttled Connections (Bounces Received)
        /// </summary>
        public int throttledConnections_BouncesReceived = -1;

        /// <summary>
        /// Create a new frame
        /// </summary>
        /// <param name="year">The year this frame corresponds to, in UTC</param>
        /// <param name="month">The month this frame corresponds to, in UTC</param>
        /// <param name="slot">The unique time slot this frame corresponds to, in UTC</param>
        public ServerStatsFrame(int year, int month, int slot)
        {
            // Only the slot identity is set here; every counter keeps its field initializer of -1
            // and every averaged stat starts fresh, so a new frame and a reset frame begin in the
            // same state.
            this.year = year;
            this.month = month;
            this.slot = slot;
        }

        /// <summary>
        /// Resets a frame
        /// </summary>
        /// <param name="year">The year this frame corresponds to, in UTC</param>
        /// <param name="month">The month this frame corresponds to, in UTC</param>
        /// <param name="slot">The unique time slot this frame corresponds to, in UTC</param>
        public void Reset(int year, int month, int slot)
        {
            // Reset reuses an existing frame for a new slot instead of allocating one. Every field
            // that has an initializer must be restored here as well, or values from the previous
            // slot would leak into the new one.
            this.year = year;
            this.month = month;
            this.slot = slot;

            // Averaged stats are reset in place rather than replaced, so any reference held to one
            // of these objects stays attached to this frame.
            this.cpu.Reset();
            this.memory.Reset();
            this.processThreads.Reset();
            this.activeConnections.Reset();
            // -1 is the starting value for every plain counter and byte total, matching the field
            // initializers. It is therefore distinct from a recorded 0.
            this.newConnections = -1;
            this.spoolCount.Reset();
            this.messagesIncoming = -1;
            this.messagesOutgoing = -1;
            // Bandwidth and byte totals are long while message and connection counts are int. The
            // -1 starting value applies to both.
            this.smtpIn_Bandwidth = -1;
            this.smtpIn_ActiveConnections.Reset();
            this.smtpIn_NewConnections = -1;
            this.smtpIn_BlockedConnections = -1;
            this.smtpIn_BadCommands = -1;
            this.smtpIn_Terminations = -1;

            // SMTP out has a failed-connections counter where the inbound protocols have blocked
            // connections and bad commands. Its set of fields differs from SMTP in, IMAP and POP.
            this.smtpOut_Bandwidth = -1;
            this.smtpOut_ActiveConnections.Reset();
            this.smtpOut_FailedConnections = -1;
            this.smtpOut_NewConnections = -1;
            this.smtpOut_Terminations = -1;

            // These four SMTP in counters were already set to -1 above. Setting them again leaves
            // the result unchanged.
            this.smtpIn_NewConnections = -1;
            this.smtpIn_BlockedConnections = -1;
            this.smtpIn_BadCommands = -1;
            this.smtpIn_Terminations = -1;

            this.imap_Bandwidth = -1;
            this.imap_ActiveConnections.Reset();
            this.imap_NewConnections = -1;
            this.imap_BlockedConnections = -1;
            this.imap_BadCommands = -1;
            this.imap_Terminations = -1;

            this.pop_Bandwidth = -1;
            this.pop_ActiveConnections.Reset();
            this.pop_NewConnections = -1;
            this.pop_BlockedConnections = -1;
            this.pop_BadCommands = -1;
            this.pop_Terminations = -1;

            // SpamAssassin and ClamAv keep only active, new and failed connection figures, with no
            // bandwidth total.
            this.spamAssassin_ActiveConnections.Reset();
            this.spamAssassin_NewConnections = -1;
            this.spamAssassin_FailedConnections = -1;

            this.clamAv_ActiveConnections.Reset();
            this.clamAv_NewConnections = -1;
            this.clamAv_FailedConnections = -1;

            // spamIn_Total is a separate field that is reset on its own. Nothing in this class
            // derives it from the low, medium and high counts.
            this.spamIn_Low = -1;
            this.spamIn_Medium = -1;
            this.spamIn_High = -1;
            this.spamIn_Total = -1;

            this.spamOut_Blocked = -1;

            // greyListing_Total is also stored independently of the allowed and blocked counts.
            this.greyListing_Allowed = -1;
            this.greyListing_Blocked = -1;
            this.greyListing_Total = -1;

            this.virusCount = -1;

            this.dosViolations = -1;
            this.harvestingViolations = -1;
            this.internalSpammerViolations = -1;
            this.blackListedConnections = -1;
            this.whiteListedConnections = -1;

            this.messageDataReceived = -1;
            this.messageDataSent = -1;

            // Priority 10 is listed before priorities 1 to 9 here, the same order used in the
            // field declarations. A new priority level needs a field, an initializer and a line in
            // this method.
            this.priority10_MessagesSent = -1;
            this.priority1_MessagesSent = -1;
            this.priority2_MessagesSent = -1;
            this.priority3_MessagesSent = -1;
            this.priority4_MessagesSent = -1;
            this.priority5_MessagesSent = -1;
            this.priority6_MessagesSent = -1;
            this.priority7_MessagesSent = -1;
            this.priority8_MessagesSent = -1;
            this.priority9_MessagesSent = -1;

            // Per-priority SMTP out byte totals follow the same order and the same -1 start as the
            // per-priority message counts.
            this.priority10_SmtpOutBandwidth = -1;
            this.priority1_SmtpOutBandwidth = -1;
            this.priority2_SmtpOutBandwidth = -1;
            this.priority3_SmtpOutBandwidth = -1;
            this.priority4_SmtpOutBandwidth = -1;
            this.priority5_SmtpOutBandwidth = -1;
            this.priority6_SmtpOutBandwidth = -1;
            this.priority7_SmtpOutBandwidth = -1;
            this.priority8_SmtpOutBandwidth = -1;
            this.priority9_SmtpOutBandwidth = -1;

            // Throttle violation counts and throttled message or connection counts are kept as
            // separate fields for each throttle kind.
            this.throttleViolations_MessagesSent = -1;
            this.throttleViolations_SmtpOutBandwidth = -1;
            this.throttleViolations_BouncesReceived = -1;
            this.throttledMessages_MessagesSent = -1;
            this.throttledMessages_SmtpOutBandwidth = -1;
            this.throttledConnections_BouncesReceived = -1;
        }
    }
}
