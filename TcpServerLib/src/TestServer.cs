
namespace TcpServerLib
{
	/// <summary>
	/// Basic TestServer class that inherits the TcpServer class
	/// </summary>
	public class TestServer : TcpServer
	{
		/// <summary>
		/// Constructor for the TestServer class
		/// </summary>
		/// <param name="tcpSettings">The Settings that are used with the overall TCP server</param>
		public TestServer(TcpServerSettings tcpSettings)
			: base(tcpSettings)
		{
		}

		/// <summary>
		/// Abstract method to create new TcpSession classes for the TcpServer
		/// </summary>
		/// <param name="sessionSettings">The settings that can be passed from the TcpServer to the TcpSession</param>
		/// <returns>The new TcpSession class that was created with these settings</returns>
		override protected TcpSession TcpSessionClassFactory(TcpSessionSettings sessionSettings)
		{
			// Every connection accepted by this server is handled by a TestSession; no block list
			// check is added, so the base AcceptSocket behaviour applies.
			return new TestSession(sessionSettings);
		}
	}
}
