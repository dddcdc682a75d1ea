/*
 * Handles an LDAP unbind by throwing AbortException instead of returning a response message.
 */
using System.Net.Sockets;

namespace TcpServerLib.LDAP.ClientApplications
{

	internal class UnbindRequest : LdapProcess
	{
		public UnbindRequest()
		{
		}

		#region LdapProcess Members

		public override ServerMessage Process(ClientMessage message)
		{
			throw new AbortException("Client requested disconnection (unbind).");
		}

		#endregion
	}
}
