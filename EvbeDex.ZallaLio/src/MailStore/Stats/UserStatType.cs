using System;

namespace EvbeDex.ZallaLio.MailStore.Stats
{
	/// <summary>
	/// The counters kept per user; Nothing counts nowhere.
	/// </summary>
	public enum UserStatType
	{
		Nothing,
		BandwidthIn,
		BandwidthOut,
		Connections,
		DataSent,
		FailedConnections,
		GreyListing_Blocked,
		GreyListing_Passed,
		GreyListing_Total,
		ImapBadCommands,
		ImapInBandwidth,
		ImapTerminations,
		InternetBandwidthOut,
		MessageDataSent,
		MessagesIn,
		MessagesOut,
		OutgoingSpamConnectionsBlocked,
		POPBadCommands,
		POPConnections,
		POPIn,
		POPTerminatedConnections,
		Received,
		RecipientsSent,
		Sent,
		SessionReceived,
		SessionSent,
		SmtpConnections,
		SmtpDataSent,
		SmtpInboundBadCommands,
		SmtpInboundBandwidth,
		SmtpInboundTerminatedConnections,
		SpamHighMessagesReceived,
		SpamLowMessagesReceived,
		SpamMedMessagesReceived,
		TerminatedConnections,
		TotalRemoteBandwidthUsageKB,
		TotalSpamReceived,
		UserConnections,
		VirusedConnections,
		WhiteListedConnections
	}
}
