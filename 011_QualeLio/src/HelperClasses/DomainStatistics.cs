namespace QualeLio.HelperClasses
{
	/// <summary>
	/// A domain's statistics over a period, as SystemCache's search by domain lists them.
	/// </summary>
	public class DomainStatistics
	{
		public string Name = "";
		public DomainStatisticsData StatData = new DomainStatisticsData();
	}
}
