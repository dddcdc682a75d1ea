using System;

namespace EvbeDex.ZallaLio.Remoting
{
	/// <summary>
	/// The connections a server holds from one address on one port.
	/// </summary>
	[Serializable]
	public class ServerConnection
	{
		public string connectedName = "";
		public int port;
		public bool isSSL;
		public int count;
	}
}
