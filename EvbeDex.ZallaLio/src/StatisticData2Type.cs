namespace EvbeDex.ZallaLio
{
    /// <summary>
    /// The server statistics under the names the email report queries give them, each the
    /// contract's StatisticData2Type member it stands for.
    /// </summary>
    public static class StatisticData2Type
    {
        public const Remoting.StatisticData2Type AvailableMemory = Remoting.StatisticData2Type.Memory;
        public const Remoting.StatisticData2Type CPU = Remoting.StatisticData2Type.CPU;
        public const Remoting.StatisticData2Type OpenFiles = Remoting.StatisticData2Type.OpenFiles;
        public const Remoting.StatisticData2Type Processes = Remoting.StatisticData2Type.ProcessThreads;
        public const Remoting.StatisticData2Type MessagesReceived = Remoting.StatisticData2Type.MessagesReceived;
        public const Remoting.StatisticData2Type MessagesSent = Remoting.StatisticData2Type.MessagesSent;
        public const Remoting.StatisticData2Type IncomingPercentageMessagesBlocked = Remoting.StatisticData2Type.IncomingPercentageMessagesBlocked;
        public const Remoting.StatisticData2Type OutMessagesBlocked = Remoting.StatisticData2Type.OutMessagesBlocked;
        public const Remoting.StatisticData2Type MessageAttachmentDataReceived = Remoting.StatisticData2Type.MessageAttachmentDataReceived;
        public const Remoting.StatisticData2Type MessageBodyDataReceived = Remoting.StatisticData2Type.MessageDataReceived;
        public const Remoting.StatisticData2Type MessagesThrottled = Remoting.StatisticData2Type.ThrottledMessages_MessagesSent;
        public const Remoting.StatisticData2Type ThrottledConnections = Remoting.StatisticData2Type.ThrottledConnections_BouncesReceived;
        public const Remoting.StatisticData2Type QuarantinedConnections = Remoting.StatisticData2Type.QuarantinedConnections;
        public const Remoting.StatisticData2Type ThrottleViolations = Remoting.StatisticData2Type.ThrottleViolations_MessagesSent;
        public const Remoting.StatisticData2Type HourlyConnectionThrottleViolations = Remoting.StatisticData2Type.HourlyConnectionThrottleViolations;
        public const Remoting.StatisticData2Type HourlyMessageThrottleViolations = Remoting.StatisticData2Type.HourlyMessageThrottleViolations;
        public const Remoting.StatisticData2Type BandwidthAllocatedLow = Remoting.StatisticData2Type.BandwidthAllocatedLow;
        public const Remoting.StatisticData2Type BandwidthUsedLow = Remoting.StatisticData2Type.BandwidthUsedLow;
        public const Remoting.StatisticData2Type BandwidthAllocatedMed = Remoting.StatisticData2Type.BandwidthAllocatedMed;
        public const Remoting.StatisticData2Type BandwidthUsedMed = Remoting.StatisticData2Type.BandwidthUsedMed;
        public const Remoting.StatisticData2Type BandwidthAllocatedHigh = Remoting.StatisticData2Type.BandwidthAllocatedHigh;
        public const Remoting.StatisticData2Type BandwidthUsedHigh = Remoting.StatisticData2Type.BandwidthUsedHigh;
        public const Remoting.StatisticData2Type BandwidthAllocatedMax = Remoting.StatisticData2Type.BandwidthAllocatedMax;
        public const Remoting.StatisticData2Type BandwidthUsedMax = Remoting.StatisticData2Type.BandwidthUsedMax;
        public const Remoting.StatisticData2Type BandwidthAvailable = Remoting.StatisticData2Type.BandwidthAvailable;
        public const Remoting.StatisticData2Type BandwidthAllocatedTotal = Remoting.StatisticData2Type.BandwidthAllocatedTotal;
        public const Remoting.StatisticData2Type SSLAllocatedLow = Remoting.StatisticData2Type.SSLAllocatedLow;
        public const Remoting.StatisticData2Type SSLTotalLow = Remoting.StatisticData2Type.SSLTotalLow;
        public const Remoting.StatisticData2Type SSLAllocatedMed = Remoting.StatisticData2Type.SSLAllocatedMed;
        public const Remoting.StatisticData2Type SSLTotalMed = Remoting.StatisticData2Type.SSLTotalMed;
        public const Remoting.StatisticData2Type SSLAllocatedHigh = Remoting.StatisticData2Type.SSLAllocatedHigh;
        public const Remoting.StatisticData2Type SSLTotalHigh = Remoting.StatisticData2Type.SSLTotalHigh;
        public const Remoting.StatisticData2Type SSLAllocatedMax = Remoting.StatisticData2Type.SSLAllocatedMax;
        public const Remoting.StatisticData2Type SSLTotalMax = Remoting.StatisticData2Type.SSLTotalMax;
        public const Remoting.StatisticData2Type SSLAvailable = Remoting.StatisticData2Type.SSLAvailable;
        public const Remoting.StatisticData2Type SSLAllocatedTotal = Remoting.StatisticData2Type.SSLAllocatedTotal;
        public const Remoting.StatisticData2Type SMTPInConnections = Remoting.StatisticData2Type.SmtpIn_NewConnections;
        public const Remoting.StatisticData2Type SMTPInPeakConnections = Remoting.StatisticData2Type.SmtpIn_ActiveConnections;
        public const Remoting.StatisticData2Type SMTPInTimedOutConnections = Remoting.StatisticData2Type.SmtpIn_Terminations;
        public const Remoting.StatisticData2Type SMTPInThrottledConnections = Remoting.StatisticData2Type.SmtpIn_BlockedConnections;
        public const Remoting.StatisticData2Type SMTPInRefusedConnections = Remoting.StatisticData2Type.SMTPInRefusedConnections;
        public const Remoting.StatisticData2Type SMTPInUnhandledExceptions = Remoting.StatisticData2Type.SMTPInUnhandledExceptions;
        public const Remoting.StatisticData2Type SMTPOutConnections = Remoting.StatisticData2Type.SmtpOut_NewConnections;
        public const Remoting.StatisticData2Type SMTPOutPeakConnections = Remoting.StatisticData2Type.SmtpOut_ActiveConnections;
        public const Remoting.StatisticData2Type SMTPOutQueueEntries = Remoting.StatisticData2Type.SpoolCount;
        public const Remoting.StatisticData2Type SMTPOutRefusedConnections = Remoting.StatisticData2Type.SmtpOut_FailedConnections;
        public const Remoting.StatisticData2Type SMTPOutTimedOutConnections = Remoting.StatisticData2Type.SmtpOut_Terminations;
        public const Remoting.StatisticData2Type SMTPOutTotalConnections = Remoting.StatisticData2Type.SMTPOutTotalConnections;
        public const Remoting.StatisticData2Type POPInConnections = Remoting.StatisticData2Type.Pop_NewConnections;
        public const Remoting.StatisticData2Type POPInPeakConnections = Remoting.StatisticData2Type.Pop_ActiveConnections;
        public const Remoting.StatisticData2Type POPInRefusedConnections = Remoting.StatisticData2Type.Pop_BlockedConnections;
        public const Remoting.StatisticData2Type POPInThrottledConnections = Remoting.StatisticData2Type.POPInThrottledConnections;
        public const Remoting.StatisticData2Type POPInTimedOutConnections = Remoting.StatisticData2Type.Pop_Terminations;
        public const Remoting.StatisticData2Type POPInUnhandledExceptions = Remoting.StatisticData2Type.POPInUnhandledExceptions;
        public const Remoting.StatisticData2Type IMAPInConnections = Remoting.StatisticData2Type.Imap_NewConnections;
        public const Remoting.StatisticData2Type IMAPInPeakConnections = Remoting.StatisticData2Type.Imap_ActiveConnections;
        public const Remoting.StatisticData2Type IMAPInRefusedConnections = Remoting.StatisticData2Type.Imap_BlockedConnections;
        public const Remoting.StatisticData2Type IMAPInThrottledConnections = Remoting.StatisticData2Type.IMAPInThrottledConnections;
        public const Remoting.StatisticData2Type IMAPInTimedOutConnections = Remoting.StatisticData2Type.Imap_Terminations;
        public const Remoting.StatisticData2Type IMAPInUnhandledExceptions = Remoting.StatisticData2Type.IMAPInUnhandledExceptions;
        public const Remoting.StatisticData2Type IncAddressBlacklisted = Remoting.StatisticData2Type.BlackListedConnections;
        public const Remoting.StatisticData2Type IncAddressWhitelisted = Remoting.StatisticData2Type.WhiteListedConnections;
        public const Remoting.StatisticData2Type IncBadClamStatsReceived = Remoting.StatisticData2Type.IncBadClamStatsReceived;
        public const Remoting.StatisticData2Type IncCleanClamStatsReceived = Remoting.StatisticData2Type.IncCleanClamStatsReceived;
        public const Remoting.StatisticData2Type IncErrorClamStatsReceived = Remoting.StatisticData2Type.ClamAv_FailedConnections;
        public const Remoting.StatisticData2Type IncGreyListed = Remoting.StatisticData2Type.GreyListing_Total;
        public const Remoting.StatisticData2Type IncGreyListAllowed = Remoting.StatisticData2Type.GreyListing_Passed;
        public const Remoting.StatisticData2Type IncGreyListBlocked = Remoting.StatisticData2Type.GreyListing_Blocked;
        public const Remoting.StatisticData2Type IncHighSpamAssassinScores = Remoting.StatisticData2Type.SpamIn_High;
        public const Remoting.StatisticData2Type IncLowSpamAssassinScores = Remoting.StatisticData2Type.SpamIn_Low;
        public const Remoting.StatisticData2Type IncModSpamAssassinScores = Remoting.StatisticData2Type.SpamIn_Medium;
        public const Remoting.StatisticData2Type IncHighSpamScores = Remoting.StatisticData2Type.IncHighSpamScores;
        public const Remoting.StatisticData2Type IncLowSpamScores = Remoting.StatisticData2Type.IncLowSpamScores;
        public const Remoting.StatisticData2Type IncModSpamScores = Remoting.StatisticData2Type.IncModSpamScores;
        public const Remoting.StatisticData2Type IncIdsDomainSmtpConnectionsBanned = Remoting.StatisticData2Type.IncIdsDomainSmtpConnectionsBanned;
        public const Remoting.StatisticData2Type IncIdsDomainHourlyConnectionsBanned = Remoting.StatisticData2Type.IncIdsDomainHourlyConnectionsBanned;
        public const Remoting.StatisticData2Type IncIdsTotalDomainConnectionsBanned = Remoting.StatisticData2Type.IncIdsTotalDomainConnectionsBanned;
        public const Remoting.StatisticData2Type IncVirusMessagesCaught = Remoting.StatisticData2Type.VirusCount;
    }
}
