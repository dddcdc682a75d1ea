using System;

namespace EvbeDex.ZallaLio.MailStore
{
	/// <summary>
	/// What is done with a message found to carry a virus.
	/// </summary>
	public enum VirusActionOption
	{
		None,
		Delete,
		bounceSender
	}
}
