using System;

namespace EvbeDex.ZallaLio.MailStore
{
	/// <summary>
	/// The outside virus scanner used, if any.
	/// </summary>
	public enum VirusScannerType
	{
		none,
		McAfee,
		NAV
	}
}
