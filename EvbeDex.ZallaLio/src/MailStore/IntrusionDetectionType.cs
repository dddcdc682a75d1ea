using System;

namespace EvbeDex.ZallaLio.MailStore
{
	/// <summary>
	/// What a temporary IP blocking rule watches for.
	/// </summary>
	public enum IntrusionDetectionType
	{
		Timeout,
		DenialOfServiceAttempt,
		EmailHarvest,
		EmailHarvestingAttempt,
		Spam,
		SMTP,
		SmartBlocker,
		Web
	}
}
