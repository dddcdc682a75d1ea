using System;

namespace EvbeDex.ZallaLio.Remoting
{
	/// <summary>
	/// This class contains login time stamps and remote client ip address information.
	/// </summary>
	[Serializable]
	public class LoggedInUserInfo
	{
        /// <summary>
        /// The session ID of this user's connection.
        /// </summary>
        public string sessionId = "";
        /// <summary>
        /// The email address of the logged in user.
        /// </summary>
		public string emailAddress = "";
        /// <summary>
        /// The date/time this login occured.
        /// </summary>
		public DateTime loginDate = DateTime.Now;
        /// <summary>
        /// The ip address that the user is connecting from
        /// </summary>
		public string ipAddress = "";

		/// <summary>
		/// Constructor with sessionId, email address, ip address, and login date.
		/// </summary>
		/// <param name="sessionId">A unique identifier of this login session, typically as text.</param>
		/// <param name="emailAddress">The email address, or username, that the user is logged in with.</param>
		/// <param name="ipAddress">The ip address that the user is connecting from.</param>
		/// <param name="loginDate">The date/time this login occured.</param>
		public LoggedInUserInfo(string sessionId, string emailAddress, string ipAddress, DateTime loginDate)
		{
			this.sessionId = sessionId;
			this.emailAddress = emailAddress;
			this.loginDate = loginDate;
			this.ipAddress = ipAddress;
		}

		/// <summary>
		/// The time span that has elapsed since the user has been logged in, computed from <see cref="LoggedInUserInfo.loginDate"/>.
		/// </summary>
		public System.TimeSpan Duration
		{
			get
			{
				// This uses local time, so the duration is off by the clock change if loginDate
				// was recorded in another time zone or across a daylight-saving change.
				return DateTime.Now - loginDate;
			}
		}
	}
}
