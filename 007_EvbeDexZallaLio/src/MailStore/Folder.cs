using System;

namespace EvbeDex.ZallaLio.MailStore
{
	public class Folder { }
}
