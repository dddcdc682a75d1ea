namespace EvbeDex.ZallaLio.SmtpClient
{
	/// <summary>
	/// Returns the host name to announce for a local IP address.
	/// </summary>
	public delegate string LookupDelegate(string ip);
}
