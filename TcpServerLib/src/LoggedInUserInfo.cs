using System;
using System.Xml.Serialization;

namespace TcpServerLib
{
	/// <summary>
	/// Lists user information about the logged in user
	/// </summary>
	public class LoggedInUserInfo
	{
		public string emailAddress = "";
		/// <summary>
		/// Local time at construction; Duration counts from here.
		/// </summary>
		public DateTime sessionStartDate = DateTime.Now;
		public string ipAddress = "";
		public string sessionId="";

		public LoggedInUserInfo(string emailAddress, string ipAddress, string sessionId)
		{
			this.emailAddress = emailAddress;
			this.ipAddress = ipAddress;
			this.sessionId = sessionId;
		}

		/// <summary>
		/// The duration this user has been online
		/// </summary>
		public TimeSpan Duration
		{
			get
            {
                // Recomputed on every read against the local clock, so it is never stored.
                return DateTime.Now - this.sessionStartDate;
            }
		}
	}
}
