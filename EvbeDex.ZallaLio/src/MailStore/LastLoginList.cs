using System;
using System.Collections.Generic;
using System.IO;

namespace EvbeDex.ZallaLio.MailStore
{
	/// <summary>
	/// The last login time of each user, kept in lastLogins.xml in the data folder.
	/// </summary>
	public class LastLoginList
	{
		private Dictionary<string, LastLoginUser> users = new Dictionary<string, LastLoginUser>();

		private static string FilePath { get { return Path.Combine(DataManager.mailRootPath, "lastLogins.xml"); } }

		public LastLoginList()
		{
			LastLoginUser[] loaded = DataManager.LoadXml(FilePath, typeof(LastLoginUser[])) as LastLoginUser[];
			if (loaded != null)
				foreach (LastLoginUser user in loaded)
					users[user.user.ToLowerInvariant()] = user;
		}

		/// <summary>
		/// Records a login of the address now.
		/// </summary>
		public void UpdateUser(string address)
		{
			if (string.IsNullOrEmpty(address))
				return;
			lock (users)
				users[address.ToLowerInvariant()] = new LastLoginUser(address.ToLowerInvariant(), DateTime.UtcNow);
		}

		/// <summary>
		/// The users whose last login is before the given time (UTC).
		/// </summary>
		public LastLoginUser[] Report(DateTime before)
		{
			List<LastLoginUser> list = new List<LastLoginUser>();
			lock (users)
				foreach (LastLoginUser user in users.Values)
					if (user.time < before)
						list.Add(user);
			return list.ToArray();
		}

		public void Save()
		{
			LastLoginUser[] all;
			lock (users)
				all = new List<LastLoginUser>(users.Values).ToArray();
			DataManager.SaveXml(FilePath, all);
		}
	}
}
