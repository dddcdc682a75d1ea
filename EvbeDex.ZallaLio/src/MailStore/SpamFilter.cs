using System;

namespace EvbeDex.ZallaLio.MailStore
{
	/// <summary>
	/// A spam check with the weight a domain gives it.
	/// </summary>
	[Serializable]
	public class SpamFilter
	{
		public SpamCheck check = new SpamCheck();
		public int Weight;

		public SpamFilter() { }

		public SpamFilter(SpamCheck check, int weight)
		{
			this.check = check;
			this.Weight = weight;
		}
	}
}
