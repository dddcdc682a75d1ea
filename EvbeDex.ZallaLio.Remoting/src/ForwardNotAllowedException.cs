using System;
using System.Runtime.Serialization;

namespace EvbeDex.ZallaLio.Remoting
{
	/// <summary>
	/// Thrown when mail may not be forwarded to some of the given addresses; failedAddresses names them.
	/// </summary>
	[Serializable]
	public class ForwardNotAllowedException : Exception
	{
		public string[] failedAddresses = new string[0];

		public ForwardNotAllowedException() : base("Forwarding to this address is not allowed.")
		{
		}

		public ForwardNotAllowedException(string[] failedAddresses) : this()
		{
			this.failedAddresses = failedAddresses;
		}

		protected ForwardNotAllowedException(SerializationInfo info, StreamingContext context) : base(info, context)
		{
			failedAddresses = (string[])info.GetValue("failedAddresses", typeof(string[]));
		}

		public override void GetObjectData(SerializationInfo info, StreamingContext context)
		{
			base.GetObjectData(info, context);
			info.AddValue("failedAddresses", failedAddresses);
		}
	}
}
