using System;

namespace EvbeDex.ZallaLio.Remoting
{
	/// <summary>
	/// A system notification of the service for the administrators (its level: 0 none, 1 information,
	/// 2 warning, 3 error).
	/// </summary>
	[Serializable]
	public class ServerNotificationData
	{
		public string ID = "";
		public string Title = "";
		public string Body = "";
		public string HelpLink = "";
		public int Level;
	}
}
