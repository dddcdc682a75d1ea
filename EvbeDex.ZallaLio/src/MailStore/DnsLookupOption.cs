using System;

namespace EvbeDex.ZallaLio.MailStore
{
	/// <summary>
	/// How remote delivery looks up mail hosts.
	/// </summary>
	public enum DnsLookupOption
	{
		normal,
		byPassHostFile,
		mxOnly,
		preferIPv4
	}
}
