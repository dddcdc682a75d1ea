using System;

namespace EvbeDex.ZallaLio.MailStore
{
	/// <summary>
	/// A user group of a domain with its own list of member names.
	/// </summary>
	[Serializable]
	public class CustomUserGroup : UserGroup
	{
		private string guid = "";
		private string name = "";
		private string[] userNames = new string[0];

		public CustomUserGroup() { }

		public CustomUserGroup(string name, string[] userNames)
			: this(System.Guid.NewGuid().ToString("N").ToLowerInvariant(), name, userNames)
		{
		}

		public CustomUserGroup(string guid, string name, string[] userNames)
		{
			this.guid = guid;
			this.name = name;
			this.UserNames = userNames;
		}

		public override string Guid
		{
			get { return guid; }
			set { guid = value; }
		}

		public override string Name
		{
			get { return name; }
			set { name = value; }
		}

		public override UserGroupType Type { get { return UserGroupType.Custom; } }

		public override bool IsProtected { get { return false; } }

		public override string[] UserNames
		{
			get { return userNames; }
			set { userNames = value == null ? new string[0] : value; }
		}

		private static string UserPart(string name)
		{
			int at = name.IndexOf('@');
			return (at < 0 ? name : name.Substring(0, at)).Trim().ToLowerInvariant();
		}

		/// <summary>
		/// Member names compare without case and without a domain part.
		/// </summary>
		public override bool Contains(string userName, bool isDomainAdmin)
		{
			if (userName == null)
				return false;
			foreach (string member in userNames)
				if (member != null && UserPart(member) == UserPart(userName))
					return true;
			return false;
		}
	}
}
