using System;

namespace EvbeDex.ZallaLio.MailStore
{
	/// <summary>
	/// Handles a message the store wants sent (Mailman.newMessageEvent).
	/// </summary>
	public delegate void NewMessageDelegate(NewMessageEventArg message);
}
