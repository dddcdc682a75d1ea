using System;

namespace TcpServerLib.LDAP
{
	/// <summary>
	/// The client sent bytes that do not decode
	/// </summary>
	internal class BadDataException : Exception
	{
		public BadDataException(string message) : base(message)
		{
		}
	}
}
