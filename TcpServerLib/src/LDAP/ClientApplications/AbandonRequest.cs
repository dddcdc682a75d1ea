namespace TcpServerLib.LDAP.ClientApplications
{
	/// <summary>
	/// Abandon has no reply (RFC 4511, 4.11); requests are answered whole, so there is nothing to stop
	/// </summary>
	internal class AbandonRequest : LdapProcess
	{
		public override ServerMessage Process(ClientMessage message)
		{
			return new ServerMessage(message.AppID, message.AppID, null);
		}
	}
}
