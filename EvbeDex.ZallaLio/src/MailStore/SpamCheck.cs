using System;

namespace EvbeDex.ZallaLio.MailStore
{
	/// <summary>
	/// A spam test (a lookup list, Bayesian filtering, reverse DNS ...) with the weight a hit adds
	/// and where it runs.
	/// </summary>
	[Serializable]
	public class SpamCheck
	{
		public string name = "";
		public string description = "";
		public int weight;
		public bool enabled = true;
		public bool smtpEnabled;
		public bool smtpEnabledOut;

		public SpamCheck() { }

		public SpamCheck(string name, string description)
		{
			this.name = name;
			this.description = description;
		}
	}
}
