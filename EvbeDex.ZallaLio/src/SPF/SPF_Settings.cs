using System;

namespace EvbeDex.ZallaLio.SPF
{
	/// <summary>
	/// Whether SPF is checked (on delivery, on SMTP in and out) and the spam weight of each result.
	/// </summary>
	[Serializable]
	public class SPF_Settings
	{
		public bool enabled = true;
		public bool smtpEnabled = false;
		public bool smtpOutEnabled = false;
		public int wtPass = -10;
		public int wtFail = 30;
		public int wtSoftFail = 10;
		public int wtNeutral = 0;
		public int wtNone = 0;
		public int wtNoRecord = 0;
		public int wtTempError = 0;
		public int wtPermError = 0;
	}
}
