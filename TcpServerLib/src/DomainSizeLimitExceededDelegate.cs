namespace TcpServerLib
{
	/// <summary>
	/// Raised when a message is refused because its domain is over its disk size limit
	/// </summary>
	public delegate void DomainSizeLimitExceededDelegate(string domainName);
}
