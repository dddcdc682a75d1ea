namespace EvbeDex.DNS
{
	/// <summary>
	/// How MX lookups find the mail hosts' addresses.
	/// </summary>
	public enum DnsLookupOption
	{
		/// <summary>Hosts file first, then DNS; a domain without MX falls back to its A record.</summary>
		normal,
		/// <summary>DNS only; a domain without MX falls back to its A record.</summary>
		byPassHostFile,
		/// <summary>DNS only, and only MX records count.</summary>
		mxOnly,
		/// <summary>Like byPassHostFile, IPv4 addresses only.</summary>
		preferIPv4
	}
}
