using System;

namespace EvbeDex.ZallaLio.MailStore
{
	public enum MailboxAccessType { None, Shared, Exclusive }
}
