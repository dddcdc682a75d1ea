using System;
using System.Web;

namespace EvbeDex.ZallaLio.Remoting
{
    /// <summary>
    /// The options for the time span of reporting
    /// </summary>
    [Serializable]
    public enum ReportingTimeSpan : int
    {
        /// <summary>
        /// One Day
        /// </summary>
        OneDay = 0,

        /// <summary>
        /// One Week
        /// </summary>
        OneWeek = 1,

        /// <summary>
        /// 30 Days
        /// </summary>
        ThirtyDays = 2,

        /// <summary>
        /// One Month
        /// </summary>
        OneMonth = 3,

        /// <summary>
        /// One Year
        /// </summary>
        OneYear = 4,

        /// <summary>
        /// Seven days
        /// </summary>
        SevenDays = 5
    }

    /// <summary>
    /// The options for the time offset for reporting
    /// </summary>
    [Serializable]
    public enum ReportingOffsetType
    {
        /// <summary>
        /// Offset by days
        /// </summary>
        Days,

        /// <summary>
        /// Offset by weeks
        /// </summary>
        Weeks,

        /// <summary>
        /// Offset by months
        /// </summary>
        Months,

        /// <summary>
        /// Offset by years
        /// </summary>
        Years
    }

    /// <summary>
    /// The options for the reporting items
    /// </summary>
    [Serializable]
    public enum ReportingItems : int
    {
        /// <summary>
        /// The CPU stat
        /// </summary>
        CPU,

        /// <summary>
        /// The memory stat
        /// </summary>
        Memory,

        /// <summary>
        /// The SMTP Thread count
        /// </summary>
        SMTPThreads,

        /// <summary>
        /// The POP Threads count
        /// </summary>
        POPThreads,

        /// <summary>
        /// The IMAP Threads count
        /// </summary>
        IMAPThreads,

        /// <summary>
        /// The delivery threads count
        /// </summary>
        DeliveryThreads,

        /// <summary>
        /// The POP retrieval threads count
        /// </summary>
        PopRetrievalThreads,

        /// <summary>
        /// Number of messages in the spool
        /// </summary>
        SpoolCount,

        /// <summary>
        /// The spam count
        /// </summary>
        SpamCount,

        /// <summary>
        /// The local message delivered count
        /// </summary>
        LocalMessagesDelivered,

        /// <summary>
        /// The remote messages delivered count
        /// </summary>
        RemoteMessagesDelivered,

        /// <summary>
        /// The total messages delivered count
        /// </summary>
        TotalMessagesDelivered,

        /// <summary>
        /// The virus count
        /// </summary>
        VirusCount,

        /// <summary>
        /// Number of users online
        /// </summary>
        OnlineUsers,

        /// <summary>
        /// The number of blocked IP addresses that have tried to connect to SMTP
        /// </summary>
        BlockedSMTPIP,

        /// <summary>
        /// The number of blocked IP addresses that have tried to connect to POP
        /// </summary>
        BlockedPOPIP,

        /// <summary>
        /// The number of blocked IP addresses that have tried to connect to IMAP
        /// </summary>
        BlockedIMAPIP,

        /// <summary>
        /// The number of blocked SMTP connections
        /// </summary>
        BlockedSMTPConnections,

        /// <summary>
        /// The number of blocked POP connections
        /// </summary>
        BlockedPOPConnections,

        /// <summary>
        /// The number of blocked IMAP conenctions
        /// </summary>
        BlockedIMAPConnections,

        /// <summary>
        /// The low spam count
        /// </summary>
        SpamLow,

        /// <summary>
        /// The medium spam count
        /// </summary>
        SpamMed,

        /// <summary>
        /// The high spam count
        /// </summary>
        SpamHigh,

        /// <summary>
        /// The number of incoming SMTP spam blocks
        /// </summary>
        IncomingSMTPSpamBlocks,

        /// <summary>
        /// The number of outgoing SMTP spam blocks
        /// </summary>
        OutgoingSMTPSpamBlocks,

        /// <summary>
        /// The LDAP thread count
        /// </summary>
        LDAPThreads,

        /// <summary>
        /// The number of messages blocked by greylisting
        /// </summary>
        GreyListBlocked,

        /// <summary>
        /// The number of messages allowed by greylisting
        /// </summary>
        GreyListAllowed
    }

    /// <summary>
    /// The options for virus actions
    /// </summary>
    public enum VirusActionOption
    {
        /// <summary>
        /// Infected messages are deleted
        /// </summary>
        Delete,

        /// <summary>
        /// The sender is notified when a virus is found
        /// </summary>
        InformSender,
        None
    }

    /// <summary>
    /// The options for virus scanners
    /// </summary>
    public enum VirusScannerType
    {
        /// <summary>
        /// No virus scanner set
        /// </summary>
        None,

        /// <summary>
        /// Trend micro
        /// </summary>
        TrendMicro,
        McAfee,
        NAV,

        /// <summary>
        /// A command-line scanner run on each message
        /// </summary>
        Executable,
        Disabled
    }


    /// <summary>
    /// Account type
    /// </summary>
    public enum StatAccountType : int
    {
        /// <summary>
        /// Unknown type
        /// </summary>
        Unknown = 0,

        /// <summary>
        /// User
        /// </summary>
        User = 1,

        /// <summary>
        /// Alias
        /// </summary>
        Alias = 2,

        /// <summary>
        /// List
        /// </summary>
        List = 3,
        LegacyUser,
        UnknownType
    }





    /// <summary>
    /// Structure that represents a ticket result, typically for a long running process
    /// </summary>
    [Serializable]
    public struct TicketResult
    {
        /// <summary>
        /// Name of the process
        /// </summary>
        public string processname;

        /// <summary>
        /// Options as a string passed to the process
        /// </summary>
        public string options;

        /// <summary>
        /// Ticket path/data
        /// </summary>
        public string ticket;

        /// <summary>
        /// Overall percentage complete of the process
        /// </summary>
        public int percentCompleteOverall;

        /// <summary>
        /// Total number of tasks the process does
        /// </summary>
        public int numTasks;

        /// <summary>
        /// Current task number the process is on
        /// </summary>
        public int currentTask;

        /// <summary>
        /// Current percentage complete of the task the process has reached
        /// </summary>
        public int percentCompleteTask;

        /// <summary>
        /// Results of the process
        /// </summary>
        public string results;

        /// <summary>
        /// Current comment
        /// </summary>
        public string currentComment;
    }

    /// <summary>
    /// Server types for running status checks
    /// </summary>
    public enum ServerType
    {
        /// <summary>
        /// SMTP types
        /// </summary>
        Smtp,

        /// <summary>
        /// IMAP type
        /// </summary>
        Imap,

        /// <summary>
        /// POP3 type
        /// </summary>
        Pop,

        /// <summary>
        /// Delivery type
        /// </summary>
        Delivery,

        /// <summary>
        /// LDAP type
        /// </summary>
        LDAP,

        /// <summary>
        /// Email harvesting type
        /// </summary>
        EmailHarvesting,

        /// <summary>
        /// Grey List type
        /// </summary>
        GreyList,
        EmailHarvest,
        Frontier,
        IMAP = Imap,
        Ldap = 10,
        MailServer,
        POP3 = Pop,
        SMTP = Smtp,
        IMAP4 = Imap,

        /// <summary>
        /// The grey list's IP access list (addresses whose recipients are not greylisted)
        /// </summary>
        GreylistDisableRcptTo = GreyList,
        PGRY = GreyList
    }
}
