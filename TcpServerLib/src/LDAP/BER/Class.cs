namespace TcpServerLib.LDAP.BER
{
	/// <summary>
	/// The class bits (7-6) of a BER identifier octet
	/// </summary>
	public enum Class
	{
		Universal = 0,
		Application = 1,
		ContextSpecific = 2,
		Private = 3
	}
}
