namespace TcpServerLib.LDAP
{
	/// <summary>
	/// The protocol operations of an LDAP message, by their application tag (RFC 4511, 4.2-4.12)
	/// </summary>
	public enum LdapApplication
	{
		BindRequest = 0,
		BindResponse = 1,
		UnbindRequest = 2,
		SearchRequest = 3,
		SearchResultEntry = 4,
		SearchResultDone = 5,
		ModifyRequest = 6,
		ModifyResponse = 7,
		AddRequest = 8,
		AddResponse = 9,
		DelRequest = 10,
		DelResponse = 11,
		ModifyDNRequest = 12,
		ModifyDNResponse = 13,
		CompareRequest = 14,
		CompareResponse = 15,
		AbandonRequest = 16,
		SearchResultReference = 19,
		ExtendedRequest = 23,
		ExtendedResponse = 24
	}
}
