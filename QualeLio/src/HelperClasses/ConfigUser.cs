/*
 * Fetches mail users through RemoteMail with the current user's session and wraps each result in a
 * ConfigUser tagged with the domain it was requested for.
 */
using System;
using EvbeDex.ZallaLio.Remoting;

namespace QualeLio.HelperClasses
{
	/// <summary>
	/// User data as used by the configuration pages.
	/// </summary>
	public class ConfigUser : UserData
	{
		public ConfigUser()
		{
		}

		/// <summary>
		/// Copies name, both admin flags, password and user name. The domain is not copied here, so
		/// GetOne and GetAll assign it afterwards.
		/// </summary>
		public ConfigUser(EvbeDex.ZallaLio.Remoting.UserData user)
		{
			fullName = user.fullName;
			securityFlags.IsDomainAdmin = user.securityFlags.IsDomainAdmin;
			securityFlags.IsSystemAdmin = user.securityFlags.IsSystemAdmin;
			password = user.password;
			userName = user.userName;
		}

		public static ConfigUser GetOne(string domainName, string userName)
		{
			string emailAddress = userName + "@" + domainName;
            UserData user = RemoteMail.GetUser(Global.CurrentUser.sessionStr, emailAddress);
			ConfigUser ret = new ConfigUser(user);
			ret.domain = domainName;
			return ret;
		}

		public static ConfigUser GetOne(string emailAddress)
		{
			// Splits at the first '@' only, so "a@b@c" gives user "a" and domain "b@c". An address
			// without '@' throws IndexOutOfRangeException at x[1].
			string[] x = emailAddress.Split(new char[] {'@'}, 2);
			return GetOne(x[1], x[0]);
		}

		public static ConfigUser[] GetAll(string domainName)
		{
			return GetAll(domainName, "");
		}

		public static ConfigUser[] GetAll(string domainName, string searchString)
		{
			// An empty searchString lists every user in the domain.
			UserData[] users = RemoteMail.ListUsers(Global.CurrentUser.sessionStr, domainName, searchString);
			// Each UserData is copied into a new ConfigUser.
			ConfigUser[] ret = new ConfigUser[users.Length];
			for (int i = 0; i < users.Length; i++)
			{
				ret[i] = new ConfigUser(users[i]);
				ret[i].domain = domainName;
			}
			return ret;
		}
	}
}
