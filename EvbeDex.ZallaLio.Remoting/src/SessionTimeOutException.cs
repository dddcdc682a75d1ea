using System;
using System.Runtime.Serialization;

namespace EvbeDex.ZallaLio.Remoting
{
	/// <summary>
	/// Thrown by the mail service when a call's session string is unknown or has expired.
	/// </summary>
	[Serializable]
	public class SessionTimeOutException : Exception
	{
		public SessionTimeOutException() : base("The session has timed out.")
		{
		}

		protected SessionTimeOutException(SerializationInfo info, StreamingContext context) : base(info, context)
		{
		}
	}
}
