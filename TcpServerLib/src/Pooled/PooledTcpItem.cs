using System;
using System.IO;
using EvbeDex.ZallaLio.MailStore;

namespace TcpServerLib.Pooled
{
	/// <summary>
	/// One open connection of a PooledTcpServer: its session, the SSL setting of the endpoint it came
	/// in on, and the client data not yet handed to the session
	/// </summary>
	public class PooledTcpItem
	{
		public TcpSession session;
		public SSLSetting sslSetting;

		// Set while a processing thread serves the item, so one thread serves it at a time.
		internal int busy;
		internal MemoryStream unprocessed = new MemoryStream();

		public PooledTcpItem(SSLSetting sslSetting)
		{
			this.sslSetting = sslSetting;
		}
	}
}
