using System;

namespace EvbeDex.ZallaLio.Remoting
{
    /// <summary>
    /// The list of available statistic types
    /// </summary>
    public enum StatisticData2Type : int
    {
        /// <summary>
        /// No values are assigned, so each member's number is its position, starting at 0 with CPU.
        /// Stored or transmitted statistics may hold these numbers, so add new members at the end
        /// and never reorder or remove one. SpamIn_Total (18) sits between SmtpOut_NewConnections
        /// and SmtpOut_BadCommands, and that position must stay.
        /// </summary>
        CPU,
        Memory,
        ProcessThreads,
        ActiveConnections,
        NewConnections,
        SpoolCount,
        MessagesIn,
        MessagesOut,
        SmtpIn_Bandwidth,
        SmtpIn_ActiveConnections,
        SmtpIn_NewConnections,
        SmtpIn_BlockedConnections,
        SmtpIn_BadCommands,
        SmtpIn_Terminations,
        SmtpOut_Bandwidth,
        SmtpOut_ActiveConnections,
        SmtpOut_FailedConnections,
        SmtpOut_NewConnections,
        SpamIn_Total,
        SmtpOut_BadCommands,
        SmtpOut_Terminations,
        Imap_Bandwidth,
        Imap_ActiveConnections,
        Imap_NewConnections,
        Imap_BlockedConnections,
        Imap_BadCommands,
        Imap_Terminations,
        Pop_Bandwidth,
        Pop_ActiveConnections,
        Pop_NewConnections,
        Pop_BlockedConnections,
        Pop_BadCommands,
        Pop_Terminations,
        SpamAssassin_ActiveConnections,
        SpamAssassin_NewConnections,
        SpamAssassin_FailedConnections,
        ClamAv_ActiveConnections,
        ClamAv_NewConnections,
        ClamAv_FailedConnections,
        SpamIn_Low,
        SpamIn_Medium,
        SpamIn_High,
        SpamOut_Blocked,
        GreyListing_Passed,
        GreyListing_Blocked,
        VirusCount,
        DosViolations,
        HarvestingViolations,
        InternalSpammerViolations,
        BlackListedConnections,
        WhiteListedConnections,
        GreyListing_Total,
        MessageDataReceived,
        MessageDataSent,
        /// <summary>
        /// Priority10 comes before Priority1 in both runs. So Priority10_MessagesSent is 54 and
        /// Priority1_MessagesSent is 55, and a priority number cannot be turned into a member by
        /// adding an offset.
        /// </summary>
        Priority10_MessagesSent,
        Priority1_MessagesSent,
        Priority2_MessagesSent,
        Priority3_MessagesSent,
        Priority4_MessagesSent,
        Priority5_MessagesSent,
        Priority6_MessagesSent,
        Priority7_MessagesSent,
        Priority8_MessagesSent,
        Priority9_MessagesSent,
        Priority10_SmtpOutBandwidth,
        Priority1_SmtpOutBandwidth,
        Priority2_SmtpOutBandwidth,
        Priority3_SmtpOutBandwidth,
        Priority4_SmtpOutBandwidth,
        Priority5_SmtpOutBandwidth,
        Priority6_SmtpOutBandwidth,
        Priority7_SmtpOutBandwidth,
        Priority8_SmtpOutBandwidth,
        Priority9_SmtpOutBandwidth,
        ThrottleViolations_MessagesSent,
        ThrottleViolations_SmtpOutBandwidth,
        ThrottleViolations_BouncesReceived,
        ThrottledMessages_MessagesSent,
        ThrottledMessages_SmtpOutBandwidth,
        ThrottledConnections_BouncesReceived
    }

    /// <summary>
    /// Enumeration of intervals for storing system statistic
    /// </summary>
    public enum StatisticData2Step : int
    {
        /// <summary>
        /// The numbers follow the listed order, 0 for TenMinutes up to 7 for Quarterly. Comparisons
        /// such as step &gt;= Daily rely on this order, so insert nothing in the middle.
        /// </summary>
        TenMinutes,
        Hourly,
        TwoHours,
        EightHours,
        Daily,
        Weekly,
        Monthly,
        Quarterly
    }

    /// <summary>
    /// The human-friendly statistic types
    /// </summary>
    public enum UserStatType
    {
        /// <summary>
        /// These members share names with StatisticData2Type but not numbers. MessagesIn is 0 here
        /// and 6 there. Convert between the two by name, never by casting the int value.
        /// </summary>
        MessagesIn,
        MessagesOut,
        SmtpIn_Bandwidth,
        SmtpIn_NewConnections,
        SmtpIn_BlockedConnections,
        SmtpIn_BadCommands,
        SmtpIn_Terminations,
        SmtpOut_Bandwidth,
        SmtpOut_NewConnections,
        SmtpOut_FailedConnections,
        SmtpOut_BadCommands,
        SmtpOut_Terminations,
        Imap_Bandwidth,
        Imap_NewConnections,
        Imap_BlockedConnections,
        Imap_BadCommands,
        Imap_Terminations,
        Pop_Bandwidth,
        Pop_NewConnections,
        Pop_BlockedConnections,
        Pop_BadCommands,
        Pop_Terminations,
        SpamIn_Low,
        SpamIn_Medium,
        SpamIn_High,
        SpamOut_Blocked,
        GreyListing_Passed,
        GreyListing_Blocked,
        /// <summary>
        /// This member has no counterpart in StatisticData2Type, so a name-based conversion from it
        /// to that enum will fail.
        /// </summary>
        MessagesIn_FromTrustedSenders,
        VirusCount,
        SpamIn_Total,
        GreyListing_Total,
        MessageDataReceived,
        MessageDataSent,
        ThrottleViolations_MessagesSent,
        ThrottleViolations_SmtpOutBandwidth,
        ThrottleViolations_BouncesReceived,
        ThrottledMessages_MessagesSent,
        ThrottledMessages_SmtpOutBandwidth,
        ThrottledConnections_BouncesReceived,
        CalendarUsage,
        NumberOfAliases,
        NumberOfForwards,
        NumberOfUsers,
        Other1,
        Other2,
        Other3,
        Other4,
        Other5,
        OtherUsage1,
        OtherUsage2,
        OtherUsage3,
        OtherUsage4,
        OtherUsage5,
        StorageUsage,
        StorageUsage2,
        TotalActiveConnections,
        TotalDomainsSharingLicense,
        TotalEmailsInQueueLocalUsers,
        TotalEmailsInQueueNewRemote,
        TotalEmailsInQueueNewUsers,
        TotalEmailsInQueueRemote,
        TotalEmailsInQueueRetryRemote,
        TotalEmailsInQueueRetryUsers,
        TotalEmailsInStagingQueue,
        TotalExternalConnectors,
        TotalIMAPConnections,
        TotalIMAPTLSConnections,
        TotalMailingListGroupEmailsInQueueLocalUsers,
        TotalMailingListGroupEmailsInQueueNewRemote,
        TotalMailingListGroupEmailsInQueueNewUsers,
        TotalMailingListGroupEmailsInQueueRemote,
        TotalMailingListGroupEmailsInQueueRetryRemote,
        TotalMailingListGroupEmailsInQueueRetryUsers,
        TotalMailingLists,
        TotalPOPConnections,
        TotalPOPTLSConnections,
        TotalSMTPConnections,
        TotalSMTPTLSConnections,
        TotalUsersSharingLicense
    }
}
