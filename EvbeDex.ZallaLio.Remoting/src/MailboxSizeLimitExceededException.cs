using System;
using System.Runtime.Serialization;

namespace EvbeDex.ZallaLio.Remoting
{
	/// <summary>
	/// Thrown by the mail service when a message would make a mailbox larger than the user may have.
	/// </summary>
	[Serializable]
	public class MailboxSizeLimitExceededException : Exception
	{
		public MailboxSizeLimitExceededException() : base("The mailbox size limit has been reached.")
		{
		}

		protected MailboxSizeLimitExceededException(SerializationInfo info, StreamingContext context) : base(info, context)
		{
		}
	}
}
