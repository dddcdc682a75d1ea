namespace TcpServerLib.LDAP.BER
{
	/// <summary>
	/// The tag number (bits 4-0) of a universal BER identifier octet
	/// </summary>
	public enum DataType
	{
		EndOfContent = 0,
		Boolean = 1,
		Integer = 2,
		BitString = 3,
		OctetString = 4,
		Null = 5,
		ObjectIdentifier = 6,
		Enumerated = 10,
		Utf8String = 12,
		SequenceOrSequenceOf = 16,
		SetOrSetOf = 17
	}
}
