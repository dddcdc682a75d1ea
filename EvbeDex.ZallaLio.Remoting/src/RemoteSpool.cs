namespace EvbeDex.ZallaLio.Remoting
{
	using System;

	/// <summary>
	/// Client side of ISpool: static calls forwarded to the mail service's "Spool" object over
	/// TCP remoting (port 17001). Connect names the service's host; the first call connects to the
	/// local service when Connect was not called.
	/// </summary>
	public class RemoteSpool
	{
		static ISpool spool;

		private static ISpool Proxy
		{
			get
			{
				if (spool == null)
					Connect(null);
				if (spool == null)
					throw new Exception("Not connected to remote server.");
				return spool;
			}
		}

		public static void Connect(string webServerAddress)
		{
			if (webServerAddress == "IPC")
				spool = (ISpool)Activator.GetObject(typeof(ISpool), "ipc://ZallaLio/Spool");
			else if (string.IsNullOrEmpty(webServerAddress))
				spool = (ISpool)Activator.GetObject(typeof(ISpool), "tcp://127.0.0.1:17001/Spool");
			else
				spool = (ISpool)Activator.GetObject(typeof(ISpool), "tcp://" + webServerAddress + ":17001/Spool");
		}

		public static SpoolListData GetSpoolMessages(string sessionStr, int count)
		{
			return Proxy.GetSpoolMessages(sessionStr, count);
		}

		public static SpoolListData GetSpoolMessages(string sessionStr, int count, string sortStr, string search, string filter)
		{
			return Proxy.GetSpoolMessages(sessionStr, count, sortStr, search, filter);
		}

		public static void RemoveMessage(string sessionStr, string fileName, string spoolName)
		{
			Proxy.RemoveMessage(sessionStr, fileName, spoolName);
		}

		public static void RemoveAllMessages(string sessionStr)
		{
			Proxy.RemoveAllMessages(sessionStr);
		}

		public static void ResetAllMessages(string sessionStr)
		{
			Proxy.ResetAllMessages(sessionStr);
		}

		public static void PushMessageDelivery(string sessionStr, string fileName, string spoolName)
		{
			Proxy.PushMessageDelivery(sessionStr, fileName, spoolName);
		}

		public static void SetMessagePriority(string sessionStr, string fileName, string spoolName, int priority)
		{
			Proxy.SetMessagePriority(sessionStr, fileName, spoolName, priority);
		}

		public static SpoolMessageRecipient[] ListRecipients(string sessionStr, string fileName, string spoolName)
		{
			return Proxy.ListRecipients(sessionStr, fileName, spoolName);
		}

		public static MessageData GetSpoolMessage(string sessionStr, string fileName, string spoolName)
		{
			return Proxy.GetSpoolMessage(sessionStr, fileName, spoolName);
		}

		public static void SendMailListDigest(string sessionStr, string listAddress)
		{
			Proxy.SendMailListDigest(sessionStr, listAddress);
		}

		public static int GetSpoolMessageCount(string sessionStr, bool reload)
		{
			return Proxy.GetSpoolMessageCount(sessionStr, reload);
		}

		public static int GetDecludeMessageCount(string sessionStr, bool reload)
		{
			return Proxy.GetDecludeMessageCount(sessionStr, reload);
		}

		public static GatewayStats[] GetGatewaySpoolCounts(string sessionStr)
		{
			return Proxy.GetGatewaySpoolCounts(sessionStr);
		}
	}
}
