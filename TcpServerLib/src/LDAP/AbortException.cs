using System;

namespace TcpServerLib.LDAP
{
	/// <summary>
	/// Ends the LDAP session (unbind, or a request before authentication)
	/// </summary>
	internal class AbortException : Exception
	{
		public AbortException(string message) : base(message)
		{
		}
	}
}
