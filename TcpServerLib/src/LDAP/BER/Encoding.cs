namespace TcpServerLib.LDAP.BER
{
	/// <summary>
	/// Bit 5 of a BER identifier octet: the content is a value or a series of elements
	/// </summary>
	public enum Encoding
	{
		Primitive = 0,
		Constructed = 1
	}
}
