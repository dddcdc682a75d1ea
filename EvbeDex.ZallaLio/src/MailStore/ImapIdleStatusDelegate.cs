using System;

namespace EvbeDex.ZallaLio.MailStore
{
	public delegate bool ImapIdleStatusDelegate(MessageID[] messageSet);
}
