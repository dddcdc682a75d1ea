using System;
using System.Collections.Generic;

namespace EvbeDex.ZallaLio.MailStore
{
	/// <summary>
	/// A domain's user groups: the built-in Everyone and Administrator groups, which all domains
	/// share, and the domain's custom groups (kept in userGroups.xml in the domain's folder).
	/// </summary>
	public class UserGroupCollection
	{
		public static EveryoneUserGroup everyoneGroup = new EveryoneUserGroup();
		public static AdministratorUserGroup adminGroup = new AdministratorUserGroup();

		private List<CustomUserGroup> customGroups = new List<CustomUserGroup>();

		public UserGroupCollection() { }

		public UserGroupCollection(CustomUserGroup[] groups)
		{
			if (groups != null)
				customGroups.AddRange(groups);
		}

		public CustomUserGroup[] CustomUserGroups
		{
			get { lock (customGroups) return customGroups.ToArray(); }
		}

		public void AddUserGroup(CustomUserGroup group)
		{
			lock (customGroups)
				customGroups.Add(group);
		}

		public void RemoveUserGroup(string guid)
		{
			lock (customGroups)
				customGroups.RemoveAll(delegate(CustomUserGroup g) { return SameGuid(g.Guid, guid); });
		}

		public CustomUserGroup GetCustomUserGroup(string guid)
		{
			lock (customGroups)
				foreach (CustomUserGroup group in customGroups)
					if (SameGuid(group.Guid, guid))
						return group;
			return null;
		}

		/// <summary>
		/// Any group of the domain by its guid, the built-in ones included; null when none.
		/// </summary>
		public UserGroup GetUserGroup(string guid)
		{
			if (SameGuid(everyoneGroup.Guid, guid))
				return everyoneGroup;
			if (SameGuid(adminGroup.Guid, guid))
				return adminGroup;
			return GetCustomUserGroup(guid);
		}

		/// <summary>
		/// The custom groups the user is a member of (the groups a user page can add him to or take him out of).
		/// </summary>
		public UserGroup[] GetUserGroupsContainingUser(string userName, bool isDomainAdmin)
		{
			List<UserGroup> groups = new List<UserGroup>();
			foreach (CustomUserGroup group in CustomUserGroups)
				if (group.Contains(userName, isDomainAdmin))
					groups.Add(group);
			return groups.ToArray();
		}

		private static bool SameGuid(string a, string b)
		{
			return a != null && b != null && a.Trim().ToLowerInvariant() == b.Trim().ToLowerInvariant();
		}
	}
}
