/*
 * Holds two relay enums; RelayOptionType's lowercase any (8) and none (9) are distinct members,
 * not aliases of Anyone (1) or Noone (0).
 */
namespace EvbeDex.ZallaLio.Remoting
{
	public enum RelayOptionType		{ Noone, Anyone, LocalHosts, LocalUsers, SendDirectly, UseGateway, UseGatewayIP, UseGatewayWhenAvailable, any, none, only_with_authentication, smtp_auth_to_ip }
	public enum RelayForwardSpamType	{ None, Low, Medium, High, Bounce, Default, Delete, Deliver, LowAndNone, LowMedHighNone, LowMedNone, OverrideUser, ForwardNoSpam, ForwardAllMail, ForwardSpamOnly }
}
