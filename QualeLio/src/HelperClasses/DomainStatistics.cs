using EvbeDex.ZallaLio.Remoting;

namespace QualeLio.HelperClasses
{
	/// <summary>
	/// A domain's statistics over a period, as SystemCache's search by domain lists them.
	/// </summary>
	public class DomainStatistics
	{
		public string Name = "";
		public StatisticData StatData = new StatisticData();
	}
}
