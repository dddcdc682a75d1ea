namespace TcpServerLib.Pooled
{
	/// <summary>
	/// Settings of a PooledTcpServer, set by the service before the server is made
	/// </summary>
	public class PooledTcpServerSettings
	{
		public string name = "Generic";
		/// <summary>
		/// The number of threads that serve the open connections
		/// </summary>
		public int processingThreads = 10;
		public string logFilePath = "";
		public string msgIDLog = "";
		/// <summary>
		/// Connections past this many are refused with RejectSocket; -1 takes any number
		/// </summary>
		public int maxConnections = -1;
	}
}
