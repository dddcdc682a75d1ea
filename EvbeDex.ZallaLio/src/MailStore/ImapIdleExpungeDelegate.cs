using System;

namespace EvbeDex.ZallaLio.MailStore
{
	public delegate bool ImapIdleExpungeDelegate(System.Collections.ArrayList expungedIndices);
}
