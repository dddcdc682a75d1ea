using System;

namespace EvbeDex.ZallaLio.MailStore
{
	/// <summary>
	/// A user's address with the time (UTC) of the last login.
	/// </summary>
	[Serializable]
	public class LastLoginUser
	{
		public string user = "";
		public DateTime time;

		public LastLoginUser() { }

		public LastLoginUser(string user, DateTime time)
		{
			this.user = user;
			this.time = time;
		}
	}
}
