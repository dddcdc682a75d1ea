using System;
using System.Runtime.Serialization;

namespace EvbeDex.ZallaLio.Remoting
{
	/// <summary>
	/// Thrown by the mail service when a requested name is reserved.
	/// </summary>
	[Serializable]
	public class NameReservedException : Exception
	{
		public NameReservedException() : base("The name is reserved")
		{
		}

		protected NameReservedException(SerializationInfo info, StreamingContext context) : base(info, context)
		{
		}
	}
}
