using System;

namespace EvbeDex.ZallaLio.MailStore
{
	/// <summary>
	/// A spam rule: a header holding the value adds the weight to a message's spam score.
	/// </summary>
	[Serializable]
	public class CustomHeaderRule
	{
		public int Weight = 0;
		public string Header = "";
		public string Value = "";
		public string Guid = "";

		public CustomHeaderRule() { }
	}
}
