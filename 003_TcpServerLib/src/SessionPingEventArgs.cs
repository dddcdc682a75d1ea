using System;

namespace TcpServerLib
{
	/// <summary>
	/// Arguments of a mailbox manager's ping asking its sessions to check in
	/// </summary>
	public class SessionPingEventArgs : EventArgs
	{
	}
}
