namespace QualeLio.HelperClasses
{
	/// <summary>
	/// The totals of a domain over a period: disk use and traffic in kilobytes, and messages.
	/// </summary>
	public class DomainStatisticsData
	{
		public long Size;
		public long BytesReceived;
		public long BytesSent;
		public long MessagesReceived;
		public long MessagesSent;
	}
}
