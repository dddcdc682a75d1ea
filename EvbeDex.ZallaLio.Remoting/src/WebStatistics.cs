using System;


namespace EvbeDex.ZallaLio.Remoting
{
	/// <summary>
	/// Statistics about the web interface.
	/// </summary>
	[Serializable]
	public class WebStatistics
	{
		/// <summary>
		/// Number of current web sessions
		/// </summary>
		public int onlineUsers = 0;
		/// <summary>
		/// Create a new WebStatistics
		/// </summary>
		public WebStatistics() { }
	}
}
