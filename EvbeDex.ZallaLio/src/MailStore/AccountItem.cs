using System;

namespace EvbeDex.ZallaLio.MailStore
{
	/// <summary>
	/// One name in a domain's AccountList with its kind.
	/// </summary>
	public class AccountItem
	{
		public string name;
		public AccountType type;

		public AccountItem(string name, AccountType type)
		{
			this.name = name;
			this.type = type;
		}

		public string GetHashKey()
		{
			return GetHashKey(name);
		}

		/// <summary>
		/// Names are looked up without regard to case or surrounding blanks.
		/// </summary>
		public static string GetHashKey(string name)
		{
			return name.Trim().ToUpperInvariant();
		}

		public override string ToString()
		{
			return string.Format("{0}: {1}", type, name);
		}
	}
}
