using System;

namespace EvbeDex.ZallaLio.MailStore
{
	public delegate void MailboxSizeUpdateDelegate(string name, long size);
}
