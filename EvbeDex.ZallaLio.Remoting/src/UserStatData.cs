using System;

namespace EvbeDex.ZallaLio.Remoting
{
	/// <summary>
	/// The values of one user statistic type, one a step.
	/// </summary>
	[Serializable]
	public class UserStatData
	{
		public UserStatType type;

		public int[] values = new int[0];
	}
}
