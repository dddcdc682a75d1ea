using System;
using System.Runtime.Serialization;

namespace EvbeDex.ZallaLio.Remoting
{
	/// <summary>
	/// Thrown by the mail service when a requested name is already taken.
	/// </summary>
	[Serializable]
	public class NameInUseException : Exception
	{
		public NameInUseException() : base("The name is already in use")
		{
		}

		protected NameInUseException(SerializationInfo info, StreamingContext context) : base(info, context)
		{
		}
	}
}
