namespace TcpServerLib.LDAP
{
	/// <summary>
	/// Handles one kind of LDAP request
	/// </summary>
	internal abstract class LdapProcess
	{
		/// <summary>
		/// Gives the reply to the request; its Data is null when there is nothing to send
		/// </summary>
		public abstract ServerMessage Process(ClientMessage message);
	}
}
