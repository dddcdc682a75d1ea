using System;

namespace EvbeDex.ZallaLio.MailStore
{
	/// <summary>
	/// What a content filter or spam level does with a message.
	/// </summary>
	public enum ContentFilterActionType2
	{
		None,
		Accept,
		Delete,
		Bounce,
		Forward,
		ForwardOriginal,
		MoveToFolder,
		HeaderAdd,
		PreFixSubject,
		CopyToAddress,
		AddHeader = HeaderAdd
	}
}
