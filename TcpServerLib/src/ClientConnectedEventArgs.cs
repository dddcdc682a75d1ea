/*
 * Carries the session ID and client IP reported when a client connects.
 */
namespace TcpServerLib
{
	public struct ClientConnectedEventArgs
	{
		public string sessionID;
		public string clientIP;

		public ClientConnectedEventArgs(string sessionID, string clientIP)
		{
			this.sessionID = sessionID;
			this.clientIP = clientIP;
		}
	}
}
