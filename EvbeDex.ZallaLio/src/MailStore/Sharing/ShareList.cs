using System;
using System.Collections.Generic;

namespace EvbeDex.ZallaLio.MailStore.Sharing
{
	/// <summary>
	/// The shares of a calendar or task list as their files hold them: "G|id|permission" for a
	/// group, "U|id|permission" for a user.
	/// </summary>
	public static class ShareList
	{
		public static Share[] ToShares(List<string> list)
		{
			List<Share> shares = new List<Share>();
			lock (list)
				foreach (string entry in list)
				{
					string[] parts = entry.Split(new char[] { '|' }, 3);
					if (parts.Length == 3)
						shares.Add(new Share(parts[1], parts[0] == "G", (SharingPermission)Enum.Parse(typeof(SharingPermission), parts[2])));
				}
			return shares.ToArray();
		}

		/// <summary>
		/// Adds a share, replacing one with the same id.
		/// </summary>
		public static void Add(List<string> list, Share share)
		{
			Remove(list, share.ID);
			lock (list)
				list.Add((share.IsShareuserUserGroup ? "G|" : "U|") + share.ID + "|" + share.Permission);
		}

		public static void Remove(List<string> list, string id)
		{
			lock (list)
				list.RemoveAll(delegate(string entry) { string[] parts = entry.Split('|'); return parts.Length == 3 && string.Equals(parts[1], id, StringComparison.OrdinalIgnoreCase); });
		}
	}
}
