using System;

namespace EvbeDex.ZallaLio.Remoting
{
	/// <summary>
	/// A user's statistics over a date range: the dates of the steps and the values of each type.
	/// </summary>
	[Serializable]
	public class UserStatDataResult
	{
		public DateTime[] resultDates = new DateTime[0];

		public UserStatData[] results = new UserStatData[0];
	}
}
