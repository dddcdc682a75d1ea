using System;

namespace EvbeDex.ZallaLio.MailStore
{
	/// <summary>
	/// How a content filter compares its search arguments.
	/// </summary>
	public enum ContentFilterType2
	{
		Equals,
		DoesntEqual,
		Contains,
		DoesntContain,
		DoesNotContain
	}
}
