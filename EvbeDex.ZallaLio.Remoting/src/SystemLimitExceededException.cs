using System;
using System.Runtime.Serialization;

namespace EvbeDex.ZallaLio.Remoting
{
	/// <summary>
	/// Thrown by the mail service when an addition would pass a limit of the whole server (its licence).
	/// </summary>
	[Serializable]
	public class SystemLimitExceededException : Exception
	{
		public SystemLimitExceededException() : base("The system's limit has been reached.")
		{
		}

		protected SystemLimitExceededException(SerializationInfo info, StreamingContext context) : base(info, context)
		{
		}
	}
}
