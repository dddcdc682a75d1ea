using System;

namespace EvbeDex.ZallaLio.Remoting
{
	/// <summary>
	/// One account's statistics over a period, as the domain's search by user, alias or other lists them.
	/// </summary>
	[Serializable]
	public class UserStatistics
	{
		public string Email = "";
		public StatisticData StatData = new StatisticData();

		public UserStatistics()
		{
		}

		public UserStatistics(string email, StatisticData statData)
		{
			this.Email = email;
			this.StatData = statData;
		}
	}
}
