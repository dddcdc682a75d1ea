namespace TcpServerLib
{
	/// <summary>
	/// Handler of a mailbox manager's ping to the sessions that hold it
	/// </summary>
	public delegate void SessionPingDelegate(object sender, SessionPingEventArgs args);
}
