using System;
using System.Runtime.Serialization;

namespace EvbeDex.ZallaLio.Remoting
{
	/// <summary>
	/// Thrown by the mail service when a message would make a domain larger than it may be.
	/// </summary>
	[Serializable]
	public class DomainSizeLimitExceededException : Exception
	{
		public DomainSizeLimitExceededException() : base("The domain size limit has been reached.")
		{
		}

		protected DomainSizeLimitExceededException(SerializationInfo info, StreamingContext context) : base(info, context)
		{
		}
	}
}
