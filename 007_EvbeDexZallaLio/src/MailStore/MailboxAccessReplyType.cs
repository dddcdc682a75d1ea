using System;

namespace EvbeDex.ZallaLio.MailStore
{
	public enum MailboxAccessReplyType { OK, Accessed, Locked }
}
