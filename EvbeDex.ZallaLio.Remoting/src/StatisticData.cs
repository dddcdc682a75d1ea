using System;

namespace EvbeDex.ZallaLio.Remoting
{
	/// <summary>
	/// The totals of a user, an alias or a domain over a period: disk use and traffic in bytes, and messages.
	/// </summary>
	[Serializable]
	public class StatisticData
	{
		public long Size;
		public long BytesReceived;
		public long BytesSent;
		public long MessagesReceived;
		public long MessagesSent;

		public static StatisticData operator +(StatisticData a, StatisticData b)
		{
			StatisticData sum = new StatisticData();
			sum.Size = a.Size + b.Size;
			sum.BytesReceived = a.BytesReceived + b.BytesReceived;
			sum.BytesSent = a.BytesSent + b.BytesSent;
			sum.MessagesReceived = a.MessagesReceived + b.MessagesReceived;
			sum.MessagesSent = a.MessagesSent + b.MessagesSent;
			return sum;
		}
	}
}
