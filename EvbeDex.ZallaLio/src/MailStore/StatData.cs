using System;

namespace EvbeDex.ZallaLio.MailStore
{
	/// <summary>
	/// Traffic totals of a period: bytes and messages received and sent.
	/// </summary>
	public class StatData
	{
		public long bytesReceived;
		public long bytesSent;
		public long messagesReceived;
		public long messagesSent;

		public void Reset()
		{
			bytesReceived = bytesSent = messagesReceived = messagesSent = 0;
		}

		public static StatData operator +(StatData a, StatData b)
		{
			StatData sum = new StatData();
			sum.bytesReceived = a.bytesReceived + b.bytesReceived;
			sum.bytesSent = a.bytesSent + b.bytesSent;
			sum.messagesReceived = a.messagesReceived + b.messagesReceived;
			sum.messagesSent = a.messagesSent + b.messagesSent;
			return sum;
		}
	}
}
