using System;

namespace EvbeDex.ZallaLio.Dk
{
	/// <summary>
	/// DomainKeys verification settings: whether incoming mail is checked and the spam weights
	/// added for a passing, failing or missing signature.
	/// </summary>
	[Serializable]
	public class DK_Settings
	{
		public bool enabled = false;
		public int wtPass = 0;
		public int wtFail = 0;
		public int wtNone = 0;
	}
}
