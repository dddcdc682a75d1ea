using System;

namespace EvbeDex.ZallaLio.MailStore
{
	/// <summary>
	/// How mail to remote addresses may be relayed or sent on.
	/// </summary>
	public enum RelayOption
	{
		only_with_authentication,
		any,
		none,
		smtp_auth_to_ip,
		SendDirectly,
		UseGateway,
		UseGatewayIP,
		UseGatewayWhenAvailable
	}
}
