using System;

namespace EvbeDex.ZallaLio.Mime
{
	public class MimeReader { }
}
