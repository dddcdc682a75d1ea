/*
 * Plain holder for a mail session's port, SSL flag, client IP and user.
 */
namespace TcpServerLib
{
	public class MailSessionInfo
	{
		public bool isSSL;
		public int port;
		public string connectedIP = "";
		public string connectedUser = "";

		public MailSessionInfo()
		{
		}
	}
}
