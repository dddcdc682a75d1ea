using System;

namespace EvbeDex.ZallaLio.MailStore
{
	/// <summary>
	/// Sent to the sessions holding a mailbox so that each live one checks in again.
	/// </summary>
	public class SessionPingEventArgs : EventArgs
	{
	}
}
