using System;

namespace EvbeDex.ZallaLio.Remoting
{
	/// <summary>
	/// DomainKeys check settings: whether the check runs and the spam weight of each result.
	/// </summary>
	[Serializable]
	public class DK_SettingsData
	{
		public bool enabled;
		public int wtPass;
		public int wtFail;
		public int wtNone;
	}
}
