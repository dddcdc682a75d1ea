using System;

namespace TcpServerLib
{
	/// <summary>
	/// Raised by a session when processing fails
	/// </summary>
	public delegate void SessionErrorDelegate(Exception ex);
}
