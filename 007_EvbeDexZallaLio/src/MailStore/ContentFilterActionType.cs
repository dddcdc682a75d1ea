using System;

namespace EvbeDex.ZallaLio.MailStore
{
	/// <summary>
	/// What a content filter or spam level does with a message.
	/// </summary>
	public enum ContentFilterActionType
	{
		None,
		Delete,
		Forward,
		Bounce,
		MoveToFolder,
		AddHeader,
		PrefixSubject,
		CopyToAddress
	}
}
