/*
 * Lists, as enum members, each statistic that a domain counter can be tied to, without giving any
 * member an explicit value.
 */
using System;

namespace EvbeDex.ZallaLio.MailStore.Stats
{
	/// <summary>
	/// The counters kept per domain; Nothing counts nowhere.
	/// </summary>
	public enum DomainStatType
	{
		/// <summary>
		/// Nothing takes the implicit value zero, so a default DomainStatType is Nothing; each
		/// later member counts up by one in declaration order.
		/// </summary>
		Nothing,
		BandwidthIn,
		BandwidthOut,
		BounceThrottleConnections,
		BounceThrottleViolations,
		Connections,
		DataSent,
		DomainConnections,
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
		VirusedConnections,
		/// <summary>
		/// WhiteListedConnections is the last member, numbered 41; inserting or reordering members
		/// renumbers every member after the change.
		/// </summary>
		WhiteListedConnections
	}
}
