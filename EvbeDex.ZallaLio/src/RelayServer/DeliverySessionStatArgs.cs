using System;

namespace EvbeDex.ZallaLio.RelayServer
{
	public class DeliverySessionStatArgs
	{
		public long value;
		public int messagePriority;

		public DeliverySessionStatArgs(long value, int messagePriority)
		{
			this.value = value;
			this.messagePriority = messagePriority;
		}
	}
}
