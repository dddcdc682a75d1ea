using System;
using System.Web;
using System.Security.Principal;
using System.Collections;
using System.Text;
using System.Xml.Serialization;

using EvbeDex.ZallaLio.Remoting.DataClasses;
using EvbeDex.ZallaLio.Remoting;
using EvbeDex.Common;

namespace EvbeDex.ZallaLio.Remoting
{
	/// <summary>
	/// The data representation of a user
	/// </summary>
	[Serializable]
	public class UserData : System.IComparable
	{
		/// <summary>
		/// Security flags for the user.  Incompatible with skin settings.
		/// </summary>
		public SecurityFlagsData securityFlags;
		/// <summary>
		/// The full name belonging to the user
		/// </summary>
		public string fullName;
		/// <summary>
		/// The username belonging to the user
		/// </summary>
		public string userName;
		/// <summary>
		/// The domain belonging to the user
		/// </summary>
		public string domain;
		/// <summary>
		/// The password belonging to the user
		/// </summary>
		public string password;
		/// <summary>
		/// Whether the user is a list moderator
		/// </summary>
		public bool isListModerator;
		/// <summary>
		/// Whether the user's password is locked
		/// </summary>
		public bool passwordLocked;
		/// <summary>
		/// The consturctor for the UserData class
		/// </summary>
		public UserData()
		{
			// A new user never has null flags, since Roles and operator == read securityFlags
			// without a null check.
			securityFlags = new SecurityFlagsData();
			// Empty strings, not null, so EmailAddress and GetHashCode work on a blank user; an
			// empty user gives "@".
			userName = domain = fullName = password = string.Empty;
		}
		/// <summary>
		/// The overloaded constructor that initializes all public members
		/// </summary>
		/// <param name="securityFlags">The securityFlags for this User</param>
		/// <param name="fullName">The fullName for this User</param>
		/// <param name="userName">The userName for this User</param>
		/// <param name="domain">The domain for this User</param>
		/// <param name="password">The password for this User</param>
		public UserData(SecurityFlagsData securityFlags, string fullName, string userName, string domain, string password) : this(securityFlags, fullName, userName, domain, password, 0)
		{
		}


		/// <summary>
		/// The overloaded constructor that initializes all public members
		/// </summary>
		/// <param name="securityFlags">The securityFlags for this User</param>
		/// <param name="fullName">The fullName for this User</param>
		/// <param name="userName">The userName for this User</param>
		/// <param name="domain">The domain for this User</param>
		/// <param name="password">The password for this User</param>
		/// <param name="maxMailboxSize">The MaxMailboxSize for this user</param>
		public UserData(SecurityFlagsData securityFlags, string fullName, string userName, string domain, string password, int maxMailboxSize)
		{
			// Flags are stored as given; a null here makes Roles and operator == throw later.
			this.securityFlags = securityFlags;
			this.fullName = fullName;
			this.userName = userName;
			this.password = password;
			this.domain = domain;
			this.maxMailboxSize = maxMailboxSize;
		}

		/// <summary>
		/// Overrides the Equals and GetHashCode functions, to ensure that logins are only once per session.
		/// </summary>
		public override bool Equals(object obj)
		{
			// Any object that is not a UserData, and null, returns false.
			UserData userObj = obj as UserData;
			if (userObj == null) return false;
			// Equals compares only user name, domain and password, while operator == also compares
			// admin flags, full name and animations, so the two can disagree.
			if (userObj.userName == userName && userObj.domain == domain && userObj.password == password)
				return true;
			return false;
		}

		/// <summary>
		/// Overrides the Equals and GetHashCode functions, to ensure that logins are only once per session.
		/// </summary>
		public override int GetHashCode()
		{
			// Hash uses the same three fields as Equals, so equal users hash alike; any null among
			// them is concatenated as empty.
			string combinedCreds = userName + domain + password;
			return combinedCreds.GetHashCode();
		}

		/// <summary>
		/// The empty UserData class (used for comparison)
		/// </summary>
		public static UserData Empty = new UserData(new SecurityFlagsData(), "Empty", "Empty", "Empty", "Empty");

		/// <summary>
		/// Tells if the check is equal
		/// </summary>
		public static bool operator == (UserData lhs, UserData rhs)
		{
			// Reference check first lets two nulls compare equal before any field is read.
			if ((object)rhs == (object)lhs) return true;
			if ((object)rhs == null || (object)lhs == null) return false;
			if(lhs.userName == rhs.userName && lhs.domain == rhs.domain && lhs.password == rhs.password && lhs.securityFlags.IsDomainAdmin == rhs.securityFlags.IsDomainAdmin && lhs.securityFlags.IsSystemAdmin == rhs.securityFlags.IsSystemAdmin && lhs.fullName == rhs.fullName && lhs.enableAnimations == rhs.enableAnimations) return true;
			return false;
		}

		/// <summary>
		/// Tells if the check is not equal
		/// </summary>
		public static bool operator != (UserData lhs, UserData rhs)
		{
			return !(lhs == rhs);
		}

		/// <summary>
		/// The username portion of this email address
		/// </summary>
		public string UserName
		{
			get { return userName; }
			set { userName = value; }
		}

		/// <summary>
		/// Used for comparison, not for display.  Compares the email addresses of the users
		/// </summary>
		public int CompareTo(object obj)
		{
			// Compares by email address text; a null argument throws on obj.ToString().
			return this.ToString().CompareTo(obj.ToString());
		}

		/// <summary>
		/// Returns the email address for this user
		/// </summary>
		public override string ToString()
		{
			return EmailAddress;
		}

		/// <summary>
		/// The roles that this user is allowed to access (User, DomainAdmin, SystemAdmin)  
		/// </summary>
		public string[] Roles
		{
			get
			{
				ArrayList tmp = new ArrayList();
				// A system admin gets only "SystemAdmin"; other users always get "User", plus
				// "DomainAdmin" when flagged.
				if (securityFlags.IsSystemAdmin)
				{
					tmp.Add("SystemAdmin");
				}
				else
				{
					tmp.Add("User");
					if (securityFlags.IsDomainAdmin)
						tmp.Add("DomainAdmin");
				}
				return (string[]) tmp.ToArray(typeof(string));
			}
		}

		/// <summary>
		/// The amount of MB this user is allowed to have total in their mailbox's
		/// </summary>
		public int MaxMailboxSize
		{
			// Read-only wrapper; the public maxMailboxSize field can still be changed directly.
			get { return maxMailboxSize; }
		}

		/// <summary>
		/// Gets the roles this user has access to in string format, comma seperated (User, DomainAdmin, SystemAdmin)
		/// </summary>
		/// <returns>The roles this user has access to, in comma seperated format String</returns>
		public string GetRoleString()
		{
			StringBuilder sb = new StringBuilder();
			string[] roles = this.Roles;
			for ( int i = 0; i < roles.Length; i++ )
			{
				sb.Append(roles[i]);
				// Commas go only between entries, e.g. "User,DomainAdmin" with no trailing comma.
				if ( i < roles.Length - 1 ) sb.Append(",");
			}
			return sb.ToString();
		}

		/// <summary>
		/// Gets the email address of this user in the format username@domain
		/// </summary>
		/// <returns>The email address of this user in format username@domain</returns>
		public string EmailAddress
		{
			get { return string.Format("{0}@{1}", userName, domain); }
		}
		
		/// <summary>
		/// Not compared by Equals or operator ==, so two users with different sessions still
		/// compare equal.
		/// </summary>
		public string sessionStr = string.Empty;

		/// <summary>
		/// Tells whether this user's session is animated or not
		/// </summary>
		public bool enableAnimations = true;

		/// <summary>
		/// Whether or not to allow POP retrieval capability
		/// </summary>
		public bool enablePopRetrieval = true;

		/// <summary>
		/// The maximum size allowed for the user's mailbox
		/// </summary>
		public int maxMailboxSize = 0;

		/// <summary>
		/// The date this user was created
		/// </summary>
		public string CreateDate = string.Empty;

		/// <summary>
		/// The description for this user
		/// </summary>
		public string Description = string.Empty;
	}
}
