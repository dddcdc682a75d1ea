namespace TcpServerLib
{
	/// <summary>
	/// Raised by an SMTP session when the connected address is white listed
	/// </summary>
	public delegate void WhiteListedIpDelegate();
}
