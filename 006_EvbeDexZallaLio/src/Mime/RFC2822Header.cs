using System;

namespace EvbeDex.ZallaLio.Mime
{
	public class RFC2822Header { }
}
