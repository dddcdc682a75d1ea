/*
 * Enumerations describing spool messages: why a message bounced, how its handling ended, which
 * delivery stage it is in, its queue state, whether a recipient is local or remote, and what kind
 * of message it is.
 */
namespace EvbeDex.ZallaLio.RelayServer
{
/// <summary>
/// BounceReason and SpoolMessageType carry explicit numbers, so each member keeps its value.
/// </summary>
public enum BounceReason
{
RejectedByRecipient = 0,
FailedAllAttempts = 1,
RecipientRefusedBySmtpServer = 2,
SizeLimitExceeded = 3,
MailboxSizeLimitExceeded = 4,
DomainSizeLimitExceeded = 5,
RecipientDoesNotExist = 6
}
public enum CompletionResult
{
Bounced,
Deleted,
Delivered,
Forwarded
}
public enum DeliveryStatus
{
Writing,
Delay,
Preprocess,
ClamD,
AVExecutable,
SpoolExecutable,
SpamCheck,
SpamCheckProcessing,
LocalDelivery,
RemoteDelivery,
RemoteDeliveryProcessing,
Failed,
None,
SendReceipt,
Processing,
Relaying,
ProcessingSuccessful,
ProcessingFailed,
RelayFailed,
Undelivered,
Retry,
Complete
}
public enum MessageQueueProcessState
{
Pending,
Processing
}
public enum RecipientType
{
Local,
Remote
}
public enum SpoolMessageType
{
Normal = 0,
AutoResponse = 1,
Bounce = 2,
EmailReport = 3,
EventEmail = 4,
MailingList = 5
}
}
