namespace EvbeDex.ZallaLio.Remoting
{
    /// <summary>
    /// Each statistic is addressed by its number, so existing values must stay fixed. Totals such
    /// as SpamIn_Total, at 30, come after their parts, SpamIn_Low to SpamIn_High at 22 to 24,
    /// because they were added at the end; new entries go after 39.
    /// </summary>
    public enum DomainStatType
    {
        MessagesIn = 0,
        MessagesOut = 1,
        SmtpIn_Bandwidth = 2,
        SmtpIn_NewConnections = 3,
        SmtpIn_BlockedConnections = 4,
        SmtpIn_BadCommands = 5,
        SmtpIn_Terminations = 6,
        SmtpOut_Bandwidth = 7,
        SmtpOut_NewConnections = 8,
        SmtpOut_FailedConnections = 9,
        SmtpOut_BadCommands = 10,
        SmtpOut_Terminations = 11,
        Imap_Bandwidth = 12,
        Imap_NewConnections = 13,
        Imap_BlockedConnections = 14,
        Imap_BadCommands = 15,
        Imap_Terminations = 16,
        Pop_Bandwidth = 17,
        Pop_NewConnections = 18,
        Pop_BlockedConnections = 19,
        Pop_BadCommands = 20,
        Pop_Terminations = 21,
        SpamIn_Low = 22,
        SpamIn_Medium = 23,
        SpamIn_High = 24,
        SpamOut_Blocked = 25,
        GreyListing_Passed = 26,
        GreyListing_Blocked = 27,
        MessagesIn_FromTrustedSenders = 28,
        VirusCount = 29,
        SpamIn_Total = 30,
        GreyListing_Total = 31,
        MessageDataReceived = 32,
        MessageDataSent = 33,
        ThrottleViolations_MessagesSent = 34,
        ThrottleViolations_SmtpOutBandwidth = 35,
        ThrottleViolations_BouncesReceived = 36,
        ThrottledMessages_MessagesSent = 37,
        ThrottledMessages_SmtpOutBandwidth = 38,
        ThrottledConnections_BouncesReceived = 39
    }
}
