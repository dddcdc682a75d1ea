/*
 * Delegate types for events raised around spool processing: delivery statistics, prohibited
 * forwards, outgoing spam checks, remote delivery results, spam alerts and check results, finished
 * spam-check queue items, and the completion, errors and log output of spool executables.
 */
using System;
using EvbeDex.ZallaLio.MailStore;
using EvbeDex.ZallaLio.MailStore.Spam1;
using EvbeDex.Common;

namespace EvbeDex.ZallaLio.RelayServer
{
public delegate void DeliverySessionStatDelegate(DeliverySessionStatArgs args);
public delegate void ForwardProhibitedDelegate(string localDomain, string targetAddress);
public delegate void OutgoingSpamCheckDelegate(string senderAddress);
public delegate void RemoteDeliveryResultsDelegate(RemoteDeliveryResultsEventArgs args);
public delegate void SpamAlertDelegate(object sender, SpamAlertEventArgs args);
public delegate void SpamCheckQueueWorkSessionCompletionDelegate(MessageQueueWorkItem workItem);
public delegate void SpamCheckResultsDelegate(SpoolMessage spoolMessage, SpamCheckResult[] failedChecks);
public delegate void SpoolExeCompletionDelegate(SpoolMessage spoolMessage);
public delegate void SpoolExeErrorDelegate(SpoolMessage spoolMessage, Exception ex);
public delegate void SpoolExeLogDelegate(SpoolMessage spoolMessage, string logText);
}
