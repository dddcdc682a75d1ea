/*
 * Defines user groups as a guid, a name, a type and an array of user names, plus a collection
 * holding an admin group, an everyone group and custom groups. Membership checks and edits compare
 * names case-insensitively under a per-instance lock, and edits build a new array that replaces
 * userNames.
 */
using System;
using System.Collections;
using System.Threading;
using EvbeDex.Common;

namespace EvbeDex.ZallaLio.Remoting
{
	[Serializable()]
	public class UserGroupCollection
	{
		public UserGroup adminGroup;
		
		public UserGroup everyoneGroup;

		public UserGroup[] customUserGroups = new UserGroup[0];
	} // end UserGroupCollection

	[Serializable()]
	public class UserGroup
	{
		private bool m_IsProtected = false;
		private object Lock = new object();
		/// <summary>
		/// User group constructor.
		/// </summary>
		public UserGroup(string guid, string name, string[] userNames, bool isProtected)
		{
			this.guid = guid;
			this.name = name;
			this.userNames = userNames;
			this.m_IsProtected = isProtected;
		}

		public bool Contains(string username)
		{
			// Lower-casing both sides makes "Admin" match a stored "admin".
			username = username.ToLowerInvariant();

			lock (Lock)
			{
				foreach (string s in userNames)
					if (s.ToLowerInvariant() == username)
					{
						return true;
					} // end if
			} // end lock
			return false;
		} // end method

		/// <summary>
		/// determines whether the group is protected. Only custom groups should have this flag as true.
		/// </summary>
		public bool IsProtected
		{
			get
			{
				return m_IsProtected;
			}
		}

		public void RemoveUser(string username)
		{
			username = username.ToLowerInvariant();
			lock (Lock)
			{
				// Scans from the end and stops at the first match, so if a name appears twice only
				// its last occurrence is removed.
				ArrayList res = new ArrayList(userNames);

				for (int i = res.Count - 1; i >= 0; i--)
					if (((string)res[i]).ToLowerInvariant() == username)
					{
						res.RemoveAt(i);
						break;
					}

				// A new array replaces userNames instead of the old one being edited, so an array
				// a caller already holds keeps its old contents.
				userNames = res.ToArray(typeof(string)) as string[];
			}// end lock

		} // end method

		public void AddUser(string username)
		{
			// Names are stored lower-cased, and a name already present in any case is not added
			// again.
			username = username.ToLowerInvariant();
			bool exists = false;

			lock (Lock)
			{
				ArrayList res = new ArrayList(userNames);

				foreach (string u in userNames)
					if (u.ToLowerInvariant() == username)
					{
						exists = true;
						break;
					}

				if (exists == false)
					res.Add(username);

				userNames = res.ToArray(typeof(string)) as string[];
			}// end lock
		} // end method

		public string guid = "";

		public string name = "";

		public string[] userNames = new string[0];

		public UserGroupType type = UserGroupType.Custom;
	} // end UserGroup
}
