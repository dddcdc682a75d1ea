namespace TcpServerLib.LDAP.ClientApplications.Common
{
	/// <summary>
	/// The result codes of an LDAPResult (RFC 4511, 4.1.9)
	/// </summary>
	internal enum ResultCode
	{
		Success = 0,
		OperationsError = 1,
		ProtocolError = 2,
		TimeLimitExceeded = 3,
		SizeLimitExceeded = 4,
		AuthMethodNotSupported = 7,
		NoSuchObject = 32,
		InappropriateAuthentication = 48,
		InvalidCredentials = 49,
		InsufficientAccessRights = 50,
		Busy = 51,
		Unavailable = 52,
		UnwillingToPerform = 53,
		Other = 80
	}
}
